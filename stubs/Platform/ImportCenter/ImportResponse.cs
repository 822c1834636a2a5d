// Stand-in for the platform's Import Center (Pridavex.ImportCenter), the part the service API calls: the
// answer an import gives the Import Center (its messages, by message key with their arguments), and the
// base request an import plug-in may be sent. The Import Center shell itself comes later.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Pridavex.ImportCenter
{
    public class ImportResponse
    {
        private readonly List<KeyValuePair<string, string[]>> messages = new List<KeyValuePair<string, string[]>>();

        /// <summary>The messages added, in order: the key and its arguments.</summary>
        public IList<KeyValuePair<string, string[]>> Messages { get { return messages; } }

        public void AddMessage(string key, params string[] args)
        {
            messages.Add(new KeyValuePair<string, string[]>(key, args));
        }
    }

    [XmlRoot("Request")]
    public class Request { }
}

// Stand-in for the platform's Import Center (Pridavex.ImportCenter): the answers a plug-in gives the Import Center
// (an import, its validation, an export: messages and errors, by message key with their arguments, which the
// Import Center shows through the plug-in's message map; an export also writes its file), and the requests it
// hands the plug-ins (the uploaded file or the selected items, and the form's fields).
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Pridavex.ImportCenter
{
    /// <summary>What a plug-in tells the Import Center: messages and errors, each a message key and its arguments.</summary>
    public class ImpExResponse
    {
        private readonly List<KeyValuePair<string, string[]>> messages = new List<KeyValuePair<string, string[]>>();
        private readonly List<KeyValuePair<string, string[]>> errors = new List<KeyValuePair<string, string[]>>();

        /// <summary>The messages added, in order: the key and its arguments.</summary>
        public IList<KeyValuePair<string, string[]>> Messages { get { return messages; } }

        /// <summary>The errors added, in order: the key and its arguments.</summary>
        public IList<KeyValuePair<string, string[]>> Errors { get { return errors; } }

        public void AddMessage(string key, params string[] args)
        {
            messages.Add(new KeyValuePair<string, string[]>(key, args));
        }

        public void AddError(string key, params string[] args)
        {
            errors.Add(new KeyValuePair<string, string[]>(key, args));
        }
    }

    public class ImportResponse : ImpExResponse { }

    public class ValidateResponse : ImpExResponse { }

    /// <summary>An export's answer: the writer on the export file the Import Center opened, and that file's path.</summary>
    public class ExportResponse : ImpExResponse
    {
        public XmlTextWriter XmlTextWriter { get; set; }

        public string ExportFile { get; set; }
    }

    [XmlRoot("Request")]
    public class Request { }

    /// <summary>The form's fields by name (any case, as the form posts them); a field the form lacks reads as null.</summary>
    public class FormFields : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string this[string name]
        {
            get
            {
                string value;
                return fields.TryGetValue(name, out value) ? value : null;
            }
            set { fields[name] = value; }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return fields.GetEnumerator(); }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>An import: the uploaded file and the form's fields.</summary>
    public class ImportRequest : Request
    {
        public string FileLocation { get; set; }

        public FormFields FormFields { get; set; }
    }

    /// <summary>An export: the identifiers of the grid's selected items and the form's fields.</summary>
    public class ExportRequest : Request
    {
        public List<string> ExportItems { get; set; }

        public FormFields FormFields { get; set; }
    }
}

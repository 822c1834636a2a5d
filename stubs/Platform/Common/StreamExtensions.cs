// Stand-in for the platform's stream extension methods (Pridavex.AppFoundation.Common), as 017 calls them.
using System.IO;
using System.Text;

namespace Pridavex.AppFoundation.Common
{
    public static class StreamExtensions
    {
        /// <summary>The whole content of the stream (UTF-8), wherever its position stands.</summary>
        public static string ReadToString(this MemoryStream stream)
        {
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }
}

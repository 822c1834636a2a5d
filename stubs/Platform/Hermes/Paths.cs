// Stand-in for the platform's file roots (Hermes.Util.GetPath*): each comes from a setting of the host
// (platform.settings, or an environment variable of the same name). A relative path is taken from the
// working directory (the repo root when started by run.sh).
using System.IO;

namespace Hermes
{
    public static partial class Util
    {
        private static string PathSetting(string key, string fallback)
        {
            return Path.GetFullPath(PlatformSettings.Get(key, fallback));
        }

        /// <summary>The platform's XML folder: dialog definitions, forms, templates, context screens (setting PathXML).</summary>
        public static string GetPathXML() { return PathSetting("PathXML", "Xml"); }

        /// <summary>The platform server's working folder, where drop-in files such as ignoreSubject.txt are read (setting PathKserver).</summary>
        public static string GetPathKserver() { return PathSetting("PathKserver", Path.Combine("work", "Kserver")); }

        /// <summary>The web site's managed files: uploads, ticket attachments, session folders (setting PathWebManagedFiles); there on an installed platform.</summary>
        public static string GetPathWebManagedFiles() { return Directory.CreateDirectory(PathSetting("PathWebManagedFiles", Path.Combine("work", "ManagedFiles"))).FullName; }

        /// <summary>The web site's root folder, where its pages and managed files (ManagedFiles) lie (setting PathWebRoot), with a
        /// closing separator as callers append to it.</summary>
        public static string GetPathWebRoot() { return PathSetting("PathWebRoot", "work") + Path.DirectorySeparatorChar; }

        /// <summary>The bytes of a file from that offset.</summary>
        public static byte[] ReadFile(string path, int offset)
        {
            byte[] bytes = File.ReadAllBytes(path);
            if (offset <= 0)
                return bytes;
            byte[] rest = new byte[System.Math.Max(0, bytes.Length - offset)];
            System.Array.Copy(bytes, offset, rest, 0, rest.Length);
            return rest;
        }

        /// <summary>The message's request data deserialized as the type.</summary>
        public static object GetRequestData(hermes message, System.Type type)
        {
            return DeSerializeObject(message.MTTransaction.Request.Data, type);
        }
    }
}

// Stand-in for the platform's install root (Hermes.Util.GetPathVSARoot): the folder that holds the platform's
// XML folder (as "xml"), its logs and its install files. Setting PathVSARoot; by default the folder the XML
// folder (PathXML) is in. On a case-sensitive file system a path the code writes as VSARoot\xml\... meets the
// XML folder only when that folder is named "xml".
using System.IO;

namespace Hermes
{
    public static partial class Util
    {
        public static string GetPathVSARoot() { return PathSetting("PathVSARoot", Path.GetDirectoryName(GetPathXML())); }
    }
}

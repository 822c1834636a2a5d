using System.IO;
using Hermes;

namespace Pridavex.ServiceDesk
{
    /// <summary>
    /// Export folders live under XML\Export in the VSA root, one subfolder per export type name.
    /// </summary>
    internal static class ExportHelper
    {
        /// <summary>
        /// Returns export subdirectory for the given export type.
        /// It is created if it does not exist.
        /// </summary>
        /// <param name="exportType">Export type is used to find and return subdirectory with the same name.</param>
        public static DirectoryInfo GetExportDirectory(ExportType exportType)
        {
            var parentDirInfo = new DirectoryInfo(Path.Combine(Util.GetPathVSARoot(),
                @"XML\Export"));

            if (!parentDirInfo.Exists)
            {
                parentDirInfo.Create();
            }

            // Matches the type name as a search pattern; the first match is returned.
            var subDirInfos = parentDirInfo.GetDirectories(exportType.ToString());

            if (subDirInfos != null && subDirInfos.Length > 0)
            {
                return subDirInfos[0];
            }

            // create and return subdirectory if it does not exist
            return parentDirInfo.CreateSubdirectory(exportType.ToString());
        }

        /// <summary>
        /// Builds XML file path from the given name, in the export type's subdirectory.
        /// </summary>
        public static string GetExportFileName(ExportType exportType, string name)
        {
            return Path.Combine(GetExportDirectory(exportType).FullName, name + ".xml");
        }
    }
}

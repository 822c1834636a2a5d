/*
 * Removes the folders of incidents listed in an XML request. Initialize deserializes the request
 * body into a delete command. Process then takes each incident ID in the command, resolves its
 * folder through IncidentDirectory using the command's session, partition and user IDs, and
 * deletes that folder recursively. Initialize has to run first, because Process reads the command
 * it stores.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Pridavex.AppFoundation.Common;

namespace ServiceDesk.Common {
    /// <summary>
    /// Deletes the folders of the incidents named in the request.
    /// </summary>
    public class HandleIncidentDeleteFolder : Hermes.TransactionGenericBase {
        private Models.IncidentDeleteCmnd inDeleteCmd;

        public override bool Initialize() {
            XmlSerializer serializer = typeof(Models.IncidentDeleteCmnd).GetXmlSerializer();
            XmlTextReader reader = new XmlTextReader(hermes.MTTransaction.Request.Data, XmlNodeType.Document, null);
            // DTDs are prohibited and no resolver is set, so the reader doesn't load external
            // entities or documents while parsing the request.
            reader.DtdProcessing = DtdProcessing.Prohibit;
            reader.XmlResolver = null;
            inDeleteCmd = (Models.IncidentDeleteCmnd)serializer.Deserialize(reader);
            return base.Initialize();
        }

        public override bool Process() {
            try {
                foreach (string id in inDeleteCmd.Incidents) {
                    IncidentDirectory incDir = new IncidentDirectory(id, inDeleteCmd.sessionId, inDeleteCmd.partitionId, inDeleteCmd.userId);
                    DirectoryInfo info = incDir.Directory;
                    // Folders that don't exist are skipped. An exception for any incident ends the
                    // loop and is discarded, and Process still returns true.
                    if (info.Exists) {
                        info.Delete(true);
                    }
                }
            } catch (System.Exception) {
            }
            return true;
        }
    }
}

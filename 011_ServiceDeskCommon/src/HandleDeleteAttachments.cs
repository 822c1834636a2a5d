/*
 * Deletes attachment files that are stored for ticket requests in one partition. It gets the rows
 * to remove from the data provider, passing 14, which the log text reports as a number of days. It
 * logs each file and deletes it from disk. A failure on one file is logged and the loop goes on; a
 * failure in the lookup is logged by the outer handler.
 */
using System;
using System.Linq;
using Hermes;
using ServiceDesk.Common;
using Pridavex.Model.ServiceDesk;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.ProcessEmail;
using ServiceDesk.Common.Models;
using System.IO;
using System.Net.NetworkInformation;
using Pridavex.AppFoundation;


namespace ServiceDesk.Common
{
    public class HandleDeleteAttachments : TransactionGenericBase
    {

        decimal PartitionId;

        #region HandleDeleteAttachments
        public override bool Initialize()
        {
            // Data that is not a number falls back to partition 1, so the run does not stop on bad
            // input.
            if (!decimal.TryParse(this.hermes.MTTransaction.Request.Data, out this.PartitionId))
            {
                PartitionId = 1;
            }
            return base.Initialize();
        }

        public override bool Process()
        {
            try
            {
                // Get the list of Attachments that need to deleted
                var dbTicAttachment = ProcessEmailDataProvider.GetTicRequestAttachmentsToDelete(PartitionId, 14);
                // The count logged is the number of rows returned, before any file is deleted.
                CommonFunctions.LogDebug(PartitionId, "Deleting {0} Attachments for PartitionId {1} for {2} days or older", new object[] {dbTicAttachment.DataRecord.Count.ToString(), PartitionId, 14});
                foreach (DataRecord row in dbTicAttachment.DataRecord)
                {
                    var fileName = row.FindValue("ticAttchmentName", "");
                    var path = row.FindValue("ticAttachmentLoc", "");
                    // A row with an empty display name falls back to the stored file name;
                    // displayName and mediaType only feed the log line.
                    var displayName = string.IsNullOrEmpty(row.FindValue("ticAttachmentDisplayName", "")) ? fileName : row.FindValue("ticAttachmentDisplayName", "");
                    var mediaType = row.FindValue("isImage", false) ? "image" : "file";
                    CommonFunctions.LogDebug(this.PartitionId,"Deleteted Attachement from TicRequest: File: {0}, Display {1}, MediaType {2}", new object[] { Path.Combine(path, fileName), displayName, mediaType });
                    try
                    {
                        // The folder and the stored file name are joined to form the full path of
                        // the file to delete.
                        File.Delete(Path.Combine(path, fileName));
                    }
                    catch(Exception ex)
                    {
                        CommonFunctions.LogException(1, ex, "Error Deleting TicRequest Attachment Files. AttachmentLoc {0}, AttachmentFileName {1}, full path {2} ",
                                                     path, fileName, Path.Combine(path, fileName));
                    }
                }
            }
            catch (Exception ex)
            {
                CommonFunctions.LogException(1, ex, "Error Deleting TicRequest Attachment Files. PartitionId={0} Days={1} ", PartitionId, 14);
            }
            // Returns true even when the lookup or a delete failed, since errors are only logged.
            return true;
        }
        #endregion
    }
}

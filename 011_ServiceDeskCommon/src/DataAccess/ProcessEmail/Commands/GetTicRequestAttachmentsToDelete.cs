/*
 * Lists the name, location and image flag of attachments whose ticket request falls in a seven-day
 * window that ends the given number of days ago.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetTicRequestAttachmentsToDelete : SelectCommand
    {
        public GetTicRequestAttachmentsToDelete(decimal partitionId, decimal days)
        {
            baseCommand.Parameters.AddWithValue("@days", days);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionId);

            BaseSqlStatement = @"SELECT tra.ticAttchmentName, tra.ticAttachmentLoc, tra.isImage 
                                    FROM dbo.ticRequestAttachment tra WITH(NOLOCK) 
                                    JOIN dbo.ticRequest tr WITH(NOLOCK) on tra.ticRequestFK=tr.id ";
            // For days = 30, this keeps requests stamped between 37 and 30 days before now, with
            // both bounds exclusive.
            BaseWhereSqlStatement = @"tr.partitionId=@partitionID and tr.sdTimestamp<DATEADD(day,-@days,GETDATE()) and tr.sdTimestamp>DATEADD(day,-(@days+7),getdate())";
        }
    }
}

/*
 * Lists the name, storage location and image flag of each attachment of one ticket request within
 * the given partition. The table is read WITH(NOLOCK), so uncommitted rows can appear.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetTicRequestAttachments : SelectCommand
    {
        public GetTicRequestAttachments(decimal ticRequestID, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@ticRequestID", ticRequestID);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            BaseSqlStatement = "SELECT ticAttchmentName, ticAttachmentLoc, isImage FROM dbo.ticRequestAttachment WITH(NOLOCK)";
            BaseWhereSqlStatement = "ticRequestFK = @ticRequestID and partitionID = @partitionID";
        }
    }
}

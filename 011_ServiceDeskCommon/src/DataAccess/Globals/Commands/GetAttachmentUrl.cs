/*
 * Reads the AttachmentUrl parameter from the partition's sdGlobals rows; unlike GetGlobalValue, it
 * does not require adminGroupID to be null.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Globals.Commands
{
    public class GetAttachmentUrl : SelectCommand
    {
        public GetAttachmentUrl(decimal partitionId)
        {
            this.baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
            this.baseCommand.Parameters.AddWithValue("@paramName", "AttachmentUrl");
            this.BaseSqlStatement = @"SELECT paramValue FROM kasadmin.sdGlobals WHERE partitionId=@partitionId and paramName=@paramName";
        }
    }
}

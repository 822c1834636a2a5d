/*
 * Maps a reply's message id back to at most one incident id within a partition.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetIncidentIdFromReplyTo : SelectCommand
    {
        public GetIncidentIdFromReplyTo(decimal PartitionId, string replyTo)
        {
            
            baseCommand.Parameters.AddWithValue("@partitionid", PartitionId);
            baseCommand.Parameters.AddWithValue("@MessageId", replyTo);
            // Stored ids may carry angle brackets, so both forms are tried: abc@host matches
            // either abc@host or <abc@host>.
            baseCommand.Parameters.AddWithValue("@MessageId2", "<" + replyTo + ">");
            
            BaseSqlStatement = "SELECT TOP 1 IncidentIdFK FROM kasadmin.sdEmailIncident WITH(NOLOCK) ";
            BaseWhereSqlStatement = "partitionid = @partitionid AND (MessageId = @MessageId OR MessageId = @MessageId2)";
        }
    }
}

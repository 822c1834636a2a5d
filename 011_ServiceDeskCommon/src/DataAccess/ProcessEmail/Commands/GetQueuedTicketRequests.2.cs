/*
 * Reads rows of kasadmin.sdEmailIncident whose sdIncidentFK is still negative and whose status is
 * below 2, which covers the values 0 and 1 that UpdateQueuedTicketRequest writes on error.
 */
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    /// <summary>
    /// Up to MaxTicRequests pending requests of one partition.
    /// </summary>
    public class GetQueuedTicketRequests : SelectCommand
    {
        public GetQueuedTicketRequests(decimal PartitionId, int MaxTicRequests)
        {
            baseCommand.Parameters.AddWithValue("@MaxTicRequests", MaxTicRequests);
            baseCommand.Parameters.AddWithValue("@PartitionId", PartitionId);
            BaseSqlStatement = "SELECT TOP(@MaxTicRequests) * FROM kasadmin.sdEmailIncident with (nolock) WHERE sdIncidentFK < 0 and status < 2 and partitionID = @PartitionId";
        }
    }
}

using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    /// <summary>
    /// The PartitionId parameter is added, but the statement does not filter on it.
    /// </summary>
    public class GetQueuedTicketRequests : SelectCommand
    {
        public GetQueuedTicketRequests(decimal PartitionId, int MaxTicRequests)
        {
            baseCommand.Parameters.AddWithValue("@MaxTicRequests", MaxTicRequests);
            baseCommand.Parameters.AddWithValue("@PartitionId", PartitionId);
            BaseSqlStatement = "SELECT TOP(@MaxTicRequests) * FROM kasadmin.sdEmailIncident with (nolock) WHERE sdIncidentFK < 0 and status < 2";
        }
    }
}

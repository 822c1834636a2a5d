/*
 * Counts sdEmailIncident rows linked to a given incident key under the alias ttid; an aggregate
 * without GROUP BY always returns one row, holding 0 when nothing matches.
 */
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetTicRequestTicketCount : SelectCommand
    {
        public GetTicRequestTicketCount(string Id)
        {

            baseCommand.Parameters.AddWithValue("@Id", Id);

            BaseSqlStatement = @"SELECT COUNT(*) ttid FROM kasadmin.sdEmailIncident WITH(NOLOCK)
                    WHERE sdIncidentFK= @Id";
        }
    }
}

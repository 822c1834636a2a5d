/*
 * Counts how many distinct service desks the marked tickets belong to within a partition. Each
 * marked ref is bound as its own parameter instead of being written into the SQL text.
 */
using System.Text;
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.DataAccess.Tickets.Commands
{
    public class GetCountOfServiceDesksForTicketList : SelectCommand
    {
        public GetCountOfServiceDesksForTicketList(MarkedObject mo, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            BaseSqlStatement = "select count(distinct orgServDeskDefnFK) as deskCount from kasadmin.SDIncident with (NOLOCK)";

            StringBuilder markedjobs = new StringBuilder(" and ref in (");

            // For example, marked refs A and B add @markedRef0 and @markedRef1, which gives
            // "partitionID = @partitionID and ref in (@markedRef0,@markedRef1)".
            if ((mo != null) && (mo.ID.Count > 0))
            {
                bool first = true;
                int jobIndex = 0;
                foreach (string job in mo.ID)
                {
                    if (!first)
                    {
                        markedjobs.Append(",");
                    }
                    string jobParameter = "@markedRef" + jobIndex++;
                    baseCommand.Parameters.AddWithValue(jobParameter, job);
                    markedjobs.Append(jobParameter);
                    first = false;
                }
            }
            else
            {
                // no jobs are marked, make it so the sql call is run, but no records are returned.
                markedjobs.Append("null");
            }
            markedjobs.Append(")");

            // markedjobs begins with " and ", so it is attached directly after the partition
            // condition.
            BaseWhereSqlStatement = "partitionID = @partitionID" + markedjobs;
        }
    }
}

/*
 * Checks whether any marked ticket in a partition has incidentType 3 in its joined row. A row with
 * the value 1 is returned if one does, and no row otherwise.
 */
using System.Text;
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.DataAccess.Tickets.Commands
{
    public class HasKBArticlesInIncidentList : SelectCommand
    {
        public HasKBArticlesInIncidentList(MarkedObject mo, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            // The inner join means a ticket with no SDIncidentJoined row can never count.
            BaseSqlStatement = @"select top 1 1 from kasadmin.SDIncident sdi with (NOLOCK) join kasadmin.SDIncidentJoined sdij with (NOLOCK) on sdi.id = sdij.id";

            StringBuilder markedJobs = new StringBuilder(" and sdi.ref in (");

            if ((mo != null) && (mo.ID.Count > 0))
            {
                bool first = true;
                int jobIndex = 0;
                // Each marked ref gets its own numbered parameter, in order. For example, three
                // refs bind @markedRef0, @markedRef1 and @markedRef2.
                foreach (string job in mo.ID)
                {
                    if (!first)
                    {
                        markedJobs.Append(",");
                    }
                    string jobParameter = "@markedRef" + jobIndex++;
                    baseCommand.Parameters.AddWithValue(jobParameter, job);
                    markedJobs.Append(jobParameter);
                    first = false;
                }
            }
            else
            {
                // no jobs are marked, make it so the sql call is run, but no records are returned.
                markedJobs.Append("null");
            }
            markedJobs.Append(")");

            // Any ticket that satisfies both conditions and is among the marked refs makes TOP 1
            // return a row. An empty list gives "in (null)", which matches nothing.
            BaseWhereSqlStatement = @"sdi.partitionID = @partitionID and sdij.incidentType = 3" + markedJobs;
        }
    }
}

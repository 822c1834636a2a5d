/*
 * Returns the id and note text of every activity row of one ticket by joining SDIncident to
 * SDIncidentActivity, both read with NOLOCK. Because the join is inner, a ticket with no activity
 * rows yields no rows.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Tickets.Commands
{
    public class GetTicketNotes : SelectCommand
    {
        public GetTicketNotes(decimal ticketId)
        {
            baseCommand.Parameters.AddWithValue("@ticketId", ticketId);

            BaseSqlStatement = @"SELECT a.id, a.sdnote
                                FROM kasadmin.SDIncident i WITH (NOLOCK) 
                                JOIN kasadmin.SDIncidentActivity a WITH (NOLOCK) ON i.id = a.sdIncidentFK";
            BaseWhereSqlStatement = "i.id = @ticketId";
        }
    }
}

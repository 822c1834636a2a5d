/*
 * Replaces the sdDesc text of the kasadmin.sdincident row whose id matches. The row is chosen by
 * id with no partition condition, and the previous description is not kept.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Tickets.Commands
{
    public class UpdateTicketDescription : NonQueryCommand
    {
        public UpdateTicketDescription(decimal ticketId, string sdDesc)
        {
            baseCommand.Parameters.AddWithValue("@ticketId", ticketId);
            baseCommand.Parameters.AddWithValue("@sdDesc", sdDesc);

            BaseSqlStatement = @"update kasadmin.sdincident 
                                    set sdDesc = @sdDesc";
            BaseWhereSqlStatement = "id = @ticketId";
        }
    }
}

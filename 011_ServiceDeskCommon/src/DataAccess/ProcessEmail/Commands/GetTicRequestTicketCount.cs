/*
 * Counts the dbo.ticRequestTicket rows whose ticRequestFK equals the given id and returns the
 * count in a column named cnt. A count of 0 means no such row exists yet.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetTicRequestTicketCount : SelectCommand
    {
        public GetTicRequestTicketCount(string Id)
        {
            baseCommand.Parameters.AddWithValue("@ID", Id);

            BaseSqlStatement = "SELECT COUNT(1) as cnt FROM [dbo].[ticRequestTicket] WITH(NOLOCK) ";
            BaseWhereSqlStatement = "ticRequestFK=@ID";
        }
    }
}

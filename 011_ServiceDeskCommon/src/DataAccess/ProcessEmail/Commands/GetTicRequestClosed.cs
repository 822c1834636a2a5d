
/*
 * Selects every auto-close record that has at least one matching ticRequestTicket row. There is no
 * partition or id filter, and only trc columns are returned.
 */
namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetTicRequestClosed : Pridavex.AppFoundation.Data.SelectCommand
    {
        public GetTicRequestClosed()
            : base()
        {
            // complete the SQL Statement
            BaseSqlStatement = @"select trc.* from dbo.ticRequestAutoClose trc WITH(NOLOCK) 
                                join dbo.ticRequestTicket trt WITH(NOLOCK) on trc.ticrequestfk = trt.ticRequestFK";
        }
    }
}

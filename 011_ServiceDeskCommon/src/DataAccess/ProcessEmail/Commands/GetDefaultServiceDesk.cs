/*
 * Returns the REF of every service desk definition whose sdEmailFK points at the given email
 * configuration; the inner join yields no rows when none does.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetDefaultServiceDesk : SelectCommand
    {
        public GetDefaultServiceDesk(decimal Id)
            : base()
        {

            BaseSqlStatement = @"SELECT [OrgServDeskDefn].REF FROM [kasadmin].[SDEmailConfigure] WITH(NOLOCK) INNER JOIN [kasadmin].[orgServDeskDefn] WITH(NOLOCK) ON SDEmailConfigure.ID=orgServDeskDefn.sdEmailFK";
            baseCommand.Parameters.AddWithValue("@ID", Id);
            BaseWhereSqlStatement = "SDEmailConfigure.ID=@ID";
        }
    }
}

/*
 * Reads the pollInterval column of kasadmin.SDEmailStatus for one partition; the Id argument is
 * bound as @ID and compared with partitionid, not with an id column.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetPollIntervalFromSDEmailStatus : SelectCommand
    {
        public GetPollIntervalFromSDEmailStatus(decimal Id)
        {
            baseCommand.Parameters.AddWithValue("@ID", Id);

            BaseSqlStatement = "SELECT pollInterval FROM kasadmin.SDEmailStatus WITH(NOLOCK)";
            BaseWhereSqlStatement = "partitionid=@ID";
        }
    }
}

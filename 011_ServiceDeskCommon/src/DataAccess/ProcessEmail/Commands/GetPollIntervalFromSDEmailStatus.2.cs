/*
 * Reads the pollInterval stored in kasadmin.sdEmailStatus for a reader, matched on its
 * sDEmailConfigureIdFK rather than the status row's own id.
 */
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetPollIntervalFromSDEmailStatus : SelectCommand
    {
        public GetPollIntervalFromSDEmailStatus(decimal Id)
        {
            baseCommand.Parameters.AddWithValue("@Id", Id);

            BaseSqlStatement = @"SELECT pollInterval FROM kasadmin.sdEmailStatus WITH(NOLOCK) WHERE sDEmailConfigureIdFK=@Id";
        }
    }
}

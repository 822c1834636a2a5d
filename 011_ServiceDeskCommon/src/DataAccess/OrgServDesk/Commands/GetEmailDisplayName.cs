/*
 * Builds a text query that returns the emailDisplayName of one service desk definition, read WITH
 * (NOLOCK) so it takes no shared locks.
 */
using System.Data;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.OrgServDesk.Commands
{
  internal class GetEmailDisplayName : SelectCommand
  {
      public GetEmailDisplayName(decimal partitionId, decimal deskId) 
    {
      baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
      baseCommand.Parameters.AddWithValue("@deskId", deskId);

      CommandType = CommandType.Text;
      BaseSqlStatement = "select emailDisplayName from kasadmin.orgServDeskDefn WITH (NOLOCK)";

      // Both keys must match, so a desk id from another partition returns no row.
      BaseWhereSqlStatement = "partitionId = @partitionId AND id = @deskId";

    }
  }
}

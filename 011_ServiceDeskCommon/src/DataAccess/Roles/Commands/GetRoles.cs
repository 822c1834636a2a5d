/*
 * Lists every admin group of one partition from kasadmin.vbo_AdminGroups_List, with the same
 * columns that GetRole returns for a single group.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Roles.Commands
{
    public class GetRoles : SelectCommand
    {
        public GetRoles( decimal partitionId)
        {
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);

            BaseSqlStatement = "SELECT PartitionId, adminGroupName, adminGroupId, adminGroupType, internalCode FROM kasadmin.vbo_AdminGroups_List";
            BaseWhereSqlStatement = "partitionid = @partitionId";
        }
    }
}

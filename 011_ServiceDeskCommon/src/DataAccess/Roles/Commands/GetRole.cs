/*
 * Selects the partition id, name, id, type and internalCode of one admin group from
 * kasadmin.vbo_AdminGroups_List, matched by partition and adminGroupId. It uses the same column
 * list as GetRoles.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Roles.Commands
{
    public class GetRole : SelectCommand
    {
        public GetRole(decimal partitionId, decimal roleId)
        {
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
            baseCommand.Parameters.AddWithValue("@roleId", roleId);

            BaseSqlStatement = "SELECT PartitionId, adminGroupName, adminGroupId, adminGroupType, internalCode FROM kasadmin.vbo_AdminGroups_List";
            BaseWhereSqlStatement = "partitionid = @partitionId and adminGroupId = @roleId";
        }
    }
}

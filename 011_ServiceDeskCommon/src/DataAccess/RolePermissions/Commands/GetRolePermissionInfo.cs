/*
 * Reads the columns named by permissionFlag from the role permission row for a role, partition and
 * service desk ref.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.RolePermissions.Commands
{
    class GetRolePermissionInfo : SelectCommand
    {
        public GetRolePermissionInfo(string permissionFlag, string serviceDesk, int roleId, decimal partitionId)
        {
            baseCommand.Parameters.AddWithValue("@serviceDesk", serviceDesk);
            baseCommand.Parameters.AddWithValue("@roleId", roleId);
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);

            // permissionFlag is written into the statement text as the column list, not as a
            // parameter, so it must name one or more existing SDRolePermission columns.
            BaseSqlStatement = string.Format(@"SELECT {0} FROM kasadmin.SDRolePermission WHERE adminGroupId=@roleId AND partitionID=@partitionId 
                                                    and orgServDeskDefnFK in (SELECT id FROM kasadmin.orgServDeskDefn WHERE ref=@serviceDesk) ",
                                                    permissionFlag);

        }
    }
}

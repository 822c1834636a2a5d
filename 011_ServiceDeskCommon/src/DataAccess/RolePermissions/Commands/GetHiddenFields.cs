/*
 * Returns the kasadmin.SDFieldPermission rows with accessType 2 for one role on one desk in a
 * partition. It finds the role's permission row through kasadmin.SDRolePermission. The desk is
 * given either by id or by reference.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.RolePermissions.Commands
{
    public class GetHiddenFields : SelectCommand
    {
        public GetHiddenFields( decimal roleID, decimal deskID, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@roleID", roleID);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@deskID", deskID);

            BaseSqlStatement = "select * from kasadmin.SDFieldPermission WITH(NOLOCK)";
            // The subquery is compared with =, so it must return at most one SDRolePermission row.
            // More than one row makes SQL Server raise an error, and none makes the comparison
            // NULL, so no rows come back.
            BaseWhereSqlStatement = @"sdRolePermissionFK = 
                (select id from kasadmin.SDRolePermission where adminGroupId = @roleID and orgServDeskDefnFK = @deskID and partitionid = @partitionID) 
                and accessType = 2 and partitionid = @partitionID";
        }

        /// <summary>
        /// Resolves the desk by ref; the inner desk lookup is filtered by partition, so a ref shared
        /// across partitions resolves to the desk in the given partition.
        /// </summary>
        public GetHiddenFields(decimal roleID, string deskRef, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@roleID", roleID);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@deskRef", deskRef);

            BaseSqlStatement = "select * from kasadmin.SDFieldPermission WITH(NOLOCK)";
            // Here the desk lookup is nested one level deeper. It follows the same rule: more than
            // one matching desk raises an error, and none returns no rows.
            BaseWhereSqlStatement = @"sdRolePermissionFK = 
                (select id from kasadmin.SDRolePermission where adminGroupId = @roleID and orgServDeskDefnFK = (select id from kasadmin.orgservdeskdefn where ref = @deskRef and partitionid = @partitionID) and partitionid = @partitionID) 
                and accessType = 2 and partitionid = @partitionID";
        }
    }
}

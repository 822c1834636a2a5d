/*
 * Adds a field permission row under an existing role permission. The new row copies partition,
 * tranId, effId, status and hasUserData from its parent.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.RolePermissions.Commands
{
    public class AddFieldPermissionRole : NonQueryCommand
    {
        public AddFieldPermissionRole(decimal id, string codeRef, int fieldType, int accessType, int fieldOrder, decimal sdRolePermissionFK)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@codeRef", codeRef);
            baseCommand.Parameters.AddWithValue("@fieldType", fieldType);
            baseCommand.Parameters.AddWithValue("@accessType", accessType);
            baseCommand.Parameters.AddWithValue("@fieldOrder", fieldOrder);
            baseCommand.Parameters.AddWithValue("@sdRolePermissionFK", sdRolePermissionFK);

            // The ref is the parent's ref, then '||', then codeRef. For example, parent ref Admin
            // with codeRef Priority gives "Admin||Priority". If no role permission has id
            // @sdRolePermissionFK, the SELECT finds no row and nothing is inserted.
            BaseSqlStatement = @"INSERT INTO kasadmin.SDFieldPermission(id, ref, partitionid, tranId, effId, status, hasUserData, fieldType, accessType, codeRef, fieldOrder, sdRolePermissionFK)
                                 SELECT @id, rp.ref + '||' + @codeRef, rp.partitionid, rp.tranId, rp.effId, rp.status, rp.hasUserData, @fieldType, @accessType, @codeRef, @fieldOrder, @sdRolePermissionFK
                                 FROM kasadmin.SDRolePermission rp
                                 WHERE rp.id = @sdRolePermissionFK";
        }

    }
}

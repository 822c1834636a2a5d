/*
 * Lists the role permissions that already have field permission rows but none for the given
 * codeRef.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.RolePermissions.Commands
{
    public class GetNonExistantFieldPermissionRoles : SelectCommand
    {
        public GetNonExistantFieldPermissionRoles(string codeRef)
        {
            baseCommand.Parameters.AddWithValue("@codeRef", codeRef);

            // Because the ids come from SDFieldPermission itself, a role permission with no field
            // permission rows at all never appears.
            BaseSqlStatement = @"select distinct sdrolepermissionfk 
                                 from kasadmin.SDFieldPermission";

            BaseWhereSqlStatement = @"sdRolePermissionFK not in (
                                      select sdrolepermissionfk from kasadmin.SDFieldPermission
                                      where codeRef = @codeRef)";
        }

    }
}

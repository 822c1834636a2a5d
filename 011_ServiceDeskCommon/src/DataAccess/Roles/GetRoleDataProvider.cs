/*
 * Runs GetRoles or GetRole and returns the rows as a DataObject. Both results carry the name
 * "RoleList" and the same columns, so code that reads one result can also read the other.
 */
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.Roles.Commands;

namespace ServiceDesk.Common.DataAccess.Roles
{
    public class GetRoleDataProvider
    {
        public static DataObject GetRoles(decimal partitionId)
        {
            return DataHelper.ExecuteDataObject(new GetRoles(partitionId), "RoleList", CommonStrings.ApplicationName);
        }

        public static DataObject GetRoleAsDataObject(decimal partitionId, decimal roleId)
        {
            return DataHelper.ExecuteDataObject(new GetRole(partitionId, roleId), "RoleList", CommonStrings.ApplicationName);
        }
    }
}

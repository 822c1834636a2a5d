/*
 * Fills in the missing orgRootFK of every organization using fn_GetOrgRootFK with the row's id and
 * partition; rows that already have a value are left unchanged.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Orgs.Commands
{
    public class UpdateRootOrg : NonQueryCommand
    {
        public UpdateRootOrg()
        {
            BaseSqlStatement = "UPDATE kasadmin.org SET orgRootFK= kasadmin.fn_GetOrgRootFK(id,partitionId) WHERE orgRootFK IS NULL";
        }
    }
}

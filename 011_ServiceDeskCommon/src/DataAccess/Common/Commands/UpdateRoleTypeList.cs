/*
 * Touches every roleTypeList row by assigning partitionid to itself, which leaves all values
 * unchanged.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{
    public class UpdateRoleTypeList : NonQueryCommand
    {
        public UpdateRoleTypeList()
        {
            BaseSqlStatement = "UPDATE dbo.roleTypeList set partitionid=partitionid";
        }
    }
}

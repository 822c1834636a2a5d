/*
 * Reads the rows of kasadmin.fn_GetSDPermissions() for one role and partition whose accessCode is
 * 4, 10 or 11. The desk is matched either by its id (ServDeskDefnId) or by its reference
 * (ServDeskDefnRef). Both constructors bind the same role and partition parameters and differ only
 * in the desk column they compare.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.RolePermissions.Commands
{
    public class GetFieldsToHandle : SelectCommand
    {
        public GetFieldsToHandle(decimal roleID, decimal deskID, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@roleID", roleID);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@deskID", deskID);

            BaseSqlStatement = "select * from kasadmin.fn_GetSDPermissions()";
            BaseWhereSqlStatement = "accessCode in(4,10,11) and partitionid = @partitionID and adminGroupId = @roleId and ServDeskDefnId = @deskID";
        }

        public GetFieldsToHandle(decimal roleID, string deskRef, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@roleID", roleID);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@deskRef", deskRef);

            BaseSqlStatement = "select * from kasadmin.fn_GetSDPermissions()";
            BaseWhereSqlStatement = "accessCode in(4,10,11) and partitionid = @partitionID and adminGroupId = @roleId and ServDeskDefnRef = @deskRef";
        }
    }
}

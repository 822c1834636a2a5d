/*
 * Builds a display/value assignee list for one partition. It combines admins with role type 101
 * and the service desk pools whose desk the given session and scope may access according to
 * fn_ScopeCanAccessSD.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{
    public class GetAssignees : SelectCommand
    {
        public GetAssignees(decimal partitionID, decimal scopeID, decimal sessionID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@scopeID", scopeID);
            baseCommand.Parameters.AddWithValue("@sessionID", sessionID);

            // UNION drops duplicate pairs. Pool rows show text such as "Tier2 (Pool)" but keep the
            // bare pool ref as the value.
            BaseSqlStatement = @"select adminName as adminText, adminName as userName FROM adminRoleTypeMap WHERE partitionId=@partitionID AND roleTypeFK=101
                                  UNION
                                  SELECT PoolRef + ' (Pool)', poolref FROM kasadmin.SDPool inner join kasadmin.OrgServDeskDefn osdd ON SDPool.OrgServDeskDefnFK=osdd.ID
                                  Where osdd.PartitionId=@PartitionId AND
                                  dbo.fn_ScopeCanAccessSD(@SessionId, @scopeId, osdd.REF, osdd.PartitionId)=1";

            DisplayColumnName = "adminText";
            ValueColumnName = "userName";
        }
    }
}

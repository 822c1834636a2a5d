/*
 * Finds a machine group by its reverse name within a partition and returns the group's GUID and
 * name, plus the ref and orgFK of its organization.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Agents.Commands
{
    public class GetMachineGroup : SelectCommand
    {
        public GetMachineGroup(string machineGroupReverseName, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@machineGroupReverseName", machineGroupReverseName);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            // The left join keeps a group that has no matching organization row; ref and orgFK
            // then come back null.
            BaseSqlStatement = @"SELECT mg.machGroupGuid, o.ref, o.orgFK, mg.groupName from dbo.machGroup mg 
                                LEFT JOIN kasadmin.organization o ON mg.orgFK=o.orgFK";
            BaseWhereSqlStatement = "reverseName=@machineGroupReverseName AND mg.partitionID = @partitionID";
        }
    }
}

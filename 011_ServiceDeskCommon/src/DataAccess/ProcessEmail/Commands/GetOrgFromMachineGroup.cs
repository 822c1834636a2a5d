/*
 * Returns the org REF for a machine group named within one partition, by joining machGroup.orgFK
 * to kasadmin.org. A group name that is absent from that partition returns no rows.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetOrgFromMachineGroup : SelectCommand
    {
        public GetOrgFromMachineGroup(string machineGroup, decimal partitionId)
        {
            baseCommand.Parameters.AddWithValue("@MachGroup", machineGroup);
            baseCommand.Parameters.AddWithValue("@PartitionId", partitionId);

            BaseSqlStatement = @"SELECT kasadmin.org.Ref FROM machGroup WITH(NOLOCK) 
                      INNER JOIN kasadmin.org WITH(NOLOCK) ON machGroup.orgFK = kasadmin.org.id";
            BaseWhereSqlStatement = "machGroup.PartitionId=@PartitionId AND machGroup.groupName=@MachGroup";
        }
    }
}

/*
 * Looks up one machine by name within a partition and returns its display name, agent GUID,
 * machine group name and GUID, and the id and ref of the organization that owns the group.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Agents.Commands
{
    public class GetAgent : SelectCommand
    {
        public GetAgent(string machineName, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@machName", machineName);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            // Both joins are inner, so a machine whose group or whose group's organization has no
            // matching row yields no result.
            BaseSqlStatement = @"select m.displayName, mg.groupName, m.agentGuid, o.id as orgID, o.ref AS orgRef, m.machGroupGuid 
                                 from machNameTab m
                                 JOIN dbo.machGroup mg ON m.machGroupGuid = mg.machGroupGuid 
                                 JOIN kasadmin.org o on mg.orgFK = o.id";
            BaseWhereSqlStatement = "m.machName=@machName AND m.partitionID = @partitionID";
        }
    }
}

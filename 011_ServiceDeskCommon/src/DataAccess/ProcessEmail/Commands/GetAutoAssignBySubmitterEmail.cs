/*
 * Finds the machines of users whose contact email matches the sender, within one partition and
 * only where ticAssign is 1. It returns each machine's display name and agent together with its
 * group's name and org. One email address can yield several rows.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetAutoAssignBySubmitterEmail : SelectCommand
    {
        public GetAutoAssignBySubmitterEmail(string PartitionId, string emailAddr)
        {
            baseCommand.Parameters.AddWithValue("@PartitionID", PartitionId);
            baseCommand.Parameters.AddWithValue("@emailAddr", emailAddr);
            BaseSqlStatement = @"SELECT m.DisplayName, mg.orgFK, mg.groupName, m.agentGuid
                        FROM machNameTab m WITH(NOLOCK) 
                        INNER JOIN users u WITH(NOLOCK) ON m.agentGuid=u.agentGuid
                        INNER JOIN machGroup mg WITH(NOLOCK) ON m.machGroupGuid=mg.machGroupGuid";
            BaseWhereSqlStatement = "u.contactEmail=@emailAddr AND m.PartitionID=@PartitionID AND ticAssign=1";
        }
    }
}

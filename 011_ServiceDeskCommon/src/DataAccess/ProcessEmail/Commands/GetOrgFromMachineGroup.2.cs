/*
 * Finds the root organisation ref for the org location that owns a named machine group in a
 * partition, climbing from that location with core.fn_root_orgloc.
 */
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetOrgFromMachineGroup : SelectCommand
    {
        public GetOrgFromMachineGroup(string machineGroup, decimal partitionId)
        {

            baseCommand.Parameters.AddWithValue("@machineGroup", machineGroup);
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);

            BaseSqlStatement = "select rootOrg.ref org from orgLoc with(nolock) ";
            BaseSqlStatement += "\r join orgMachineGrp with(nolock) on orgMachineGrp.orgLocFK=orgLoc.ID ";
            // The LEFT JOIN keeps a matching group whose root cannot be resolved, returning it
            // with a null org.
            BaseSqlStatement += "\r left join core.orgLoc rootOrg on core.fn_root_orgloc(orgLoc.ID)=rootOrg.id";
            BaseWhereSqlStatement = @" orgMachineGrp.machGrpName=@machineGroup and orgMachineGrp.partitionID =@partitionId";

        }
    }
}

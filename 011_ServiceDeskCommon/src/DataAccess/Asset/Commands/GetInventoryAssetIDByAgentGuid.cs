/*
 * Looks up the id of one inventory asset whose agent guid matches, within a partition.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Asset.Commands
{
    public class GetInventoryAssetIDByAgentGuid : SelectCommand
    {
        public GetInventoryAssetIDByAgentGuid(decimal agentGuid, decimal partitionID)
        {
            // Inventory Asset types 
            // (aka machine types) are 1001,1002,1003,1004,1005
            baseCommand.Parameters.AddWithValue("@agentGuid", agentGuid);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            // top 1 caps the result at one id when several machine rows share the agent guid; with
            // no order by, which of them comes back is not fixed.
            BaseSqlStatement = @"select top 1 id from [JALDETRO].[vAssetsAndMachineGroups] where agentGuid = @agentGuid and assetTypeFK in (1001,1002,1003,1004,1005) and partitionID = @partitionID";
        }
    }
}

/*
 * Returns the id of the asset that represents a named machine group in a partition.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Asset.Commands
{
    public class GetInventoryAssetIDByMachineGroupName : SelectCommand
    {
        public GetInventoryAssetIDByMachineGroupName(string machineGroupName, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@machineGroupName", machineGroupName);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            // Every condition sits inside this statement, so no separate where clause is set.
            BaseSqlStatement = @"SELECT id FROM jaldetro.vAssetsAndMachineGroups WHERE assetTypeName = 'Machine Group' and machGroupName = @machineGroupName and partitionId = @partitionID";
        }
    }
}

/*
 * Backfills inventoryassetid on every incident that has a machineFK but no inventory asset yet,
 * taking the first machine-type asset whose agent guid equals that machineFK.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Asset.Commands
{
    public class UpdateInventoryAssetID : NonQueryCommand
    {
        public UpdateInventoryAssetID()
        {
            // Inventory Asset types 
            // (aka machine types) are 1001,1002,1003,1004,1005
            BaseSqlStatement = @"update kasadmin.SDIncident set inventoryassetid = (select top 1 id from [JALDETRO].[vAssetsAndMachineGroups] where agentGuid = machineFK and assetTypeFK in (1001,1002,1003,1004,1005))  
                                    where inventoryassetid is null and machinefk is not null";
        }
    }
}

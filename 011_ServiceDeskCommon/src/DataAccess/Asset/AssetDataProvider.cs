using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.Asset.Commands;

namespace ServiceDesk.Common.DataAccess.Asset
{
    /// <summary>
    /// Static entry points for the inventory assets and machine groups tickets can be linked to;
    /// each builds one command and runs it at once.
    /// </summary>
    public class AssetDataProvider
    {
        /// <summary>
        /// One page of the assets and machine groups the session may see, optionally of one
        /// organisation only.
        /// </summary>
        public static DataObject GetAssets(DataRequest request, decimal partitionID, string appSessionID, string orgRef = "")
        {
            SelectCommand command = new GetAssets(request, partitionID, appSessionID, orgRef);
            return DataHelper.ExecuteDataObject(command, "Assets", CommonStrings.ApplicationName);
        }

        /// <summary>
        /// The asset, or else the machine group, with this id; null when there is neither.
        /// </summary>
        public static DataRecord GetAssetByID(decimal id, decimal partitionID)
        {
            return DataHelper.ExecuteDataRecord(new GetAssetByID(id, partitionID), CommonStrings.ApplicationName);
        }

        /// <summary>
        /// The inventory asset of the agent's machine, 0 when the machine has none.
        /// </summary>
        public static decimal GetInventoryAssetIDByAgentGuid(decimal agentGuid, decimal partitionID)
        {
            return DataHelper.ExecuteScalar<decimal>(new GetInventoryAssetIDByAgentGuid(agentGuid, partitionID), CommonStrings.ApplicationName);
        }

        /// <summary>
        /// The asset id of the machine group with this name, null when there is none (so its text
        /// is empty, as an asset id read from a receipt that has none).
        /// </summary>
        public static decimal? GetInventoryAssetIDByMachineGroupName(string machineGroupName, decimal partitionID)
        {
            return DataHelper.ExecuteScalar<decimal?>(new GetInventoryAssetIDByMachineGroupName(machineGroupName, partitionID), CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Links every ticket that has a machine but no asset yet to the machine's inventory asset;
        /// returns the number of tickets linked.
        /// </summary>
        public static int UpdateInventoryAssetID()
        {
            return DataHelper.ExecuteNonQuery(new UpdateInventoryAssetID(), CommonStrings.ApplicationName);
        }
    }
}

/*
 * Builds an asset lookup by id within one partition, reading the combined
 * assets-and-machine-groups view.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Asset.Commands
{
    public class GetAssetByID : SelectCommand
    {
        public GetAssetByID(decimal id, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            // @@ROWCOUNT holds the first select's row count, so the second query, which reads @id
            // as a machine group guid, runs only when no asset id matched.
            BaseSqlStatement = @"select a.* from [JALDETRO].[vAssetsAndMachineGroups] a WHERE a.partitionID = @partitionID and a.id = @id
                                  IF @@ROWCOUNT=0
            select a.* from [JALDETRO].[vAssetsAndMachineGroups] a WHERE a.partitionID = @partitionID and a.machGroupGuid = @id and assetTypeName='Machine Group'";
        }
    }
}

/*
 * Sets up a paged select of the asset and machine group rows that a table function returns for one
 * session and partition, optionally narrowed to one organisation and sorted by display name unless
 * the request says otherwise.
 */
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.DataAccess.Asset.Commands
{
    public class GetAssets : PagedSelectCommand
    {
        public GetAssets(DataRequest request, decimal partitionID, string appSessionID, string orgRef = "")
            : base(request)
        {
            BaseSqlStatement = @"SELECT id, partitionId, displayName, assetTypeName, machName, machGroupName, orgRef, currentLogin, contactName, contactEmail, contactPhone 
                                 FROM JALDETRO.fn_AssetsAndMachineGroups(@appSessionID, @partitionID)";

            baseCommand.Parameters.AddWithValue("@appSessionID", appSessionID);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            // A null or empty orgRef, the default, adds no where clause, so every organisation the
            // function returns is listed.
            if (!string.IsNullOrEmpty(orgRef))
            {
                BaseWhereSqlStatement = "orgRef = @orgRef";
                baseCommand.Parameters.AddWithValue("@orgRef", orgRef);
            }

            DefaultOrderBySqlStatement = "displayName ASC";
        }
    }
}

/*
 * Recomputes the inUse flag of every category in a partition.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Categories.Commands
{
    public class UpdateCategoryInUse : NonQueryCommand
    {
        public UpdateCategoryInUse(decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            // All flags are cleared first, then set to 1 for each category that at least one
            // ticket references; running the steps in reverse order would leave every flag at 0.
            BaseSqlStatement = @"Update kasadmin.SDCategory SET inUse = 0 WHERE partitionId = @partitionId
                                Update kasadmin.SDCategory SET inUse = 1
                                where partitionID = @partitionID and id in (select distinct sdCategoryFK FROM kasadmin.sdincident WITH (NOLOCK) WHERE partitionId = @partitionId) ";
        }
    }
}

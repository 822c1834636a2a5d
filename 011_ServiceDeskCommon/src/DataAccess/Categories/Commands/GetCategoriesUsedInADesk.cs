/*
 * Lists distinct full category paths flagged inUse=1, read either from one desk's path function
 * or, given only a partition, from the partition-wide one; each path is both the shown text and
 * the value.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Categories.Commands
{
    public class GetCategoriesUsedInADesk : SelectCommand
    {
        public GetCategoriesUsedInADesk(string deskRef, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@deskRef", deskRef);
            BaseSqlStatement = @"SELECT DISTINCT CategoryPath from [kasadmin].[fnGetCategoryFullPathForDesk] (@deskRef,@partitionId)";
            // The where clause is assigned outright here, as this class has no Initialize override
            // that sets one first.
            BaseWhereSqlStatement = "inUse=1";
            DefaultOrderBySqlStatement = "CategoryPath";
            DisplayColumnName = "CategoryPath";
            ValueColumnName = "CategoryPath";
        }
        public GetCategoriesUsedInADesk( decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);			
            BaseSqlStatement = @"SELECT DISTINCT CategoryPath from [kasadmin].[fnGetCategoryFullPathForPartition] (@partitionId)";
            BaseWhereSqlStatement = "inUse=1";
            DefaultOrderBySqlStatement = "CategoryPath";
            DisplayColumnName = "CategoryPath";
            ValueColumnName = "CategoryPath";
        }
    }
}

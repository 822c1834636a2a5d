/*
 * Selects the child categories of a parent id within a partition, calling a table-valued database
 * function with both values bound as parameters.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.ContextFilters.DataAccess.Category.Commands
{
    public class GetCategoryChildren : SelectCommand
    {
        public GetCategoryChildren(decimal parentID, decimal partitionID)
        {
           baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@parentID", parentID);
            BaseSqlStatement = "SELECT * FROM [kasadmin].[fn_GetCategoryChildren](@parentID, @partitionID)";
        }
    }
}

/*
 * Asks the scalar function fn_GetMaxCategoryDepth for a desk's depth limit and returns it as one
 * row with a single maxLevels column.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Categories.Commands
{
    public class GetMaxCategoryLevelsByDesk : SelectCommand
    {
        public GetMaxCategoryLevelsByDesk(decimal deskID, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@deskID", deskID);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            BaseSqlStatement = @"select JALDETRO.fn_GetMaxCategoryDepth(@deskID, @partitionID) as maxLevels";
        }
    }
}

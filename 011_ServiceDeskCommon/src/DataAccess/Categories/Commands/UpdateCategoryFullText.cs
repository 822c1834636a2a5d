/*
 * Stores in one incident's categoryFullText the path that JALDETRO.fn_GetCategoryPath_Root builds
 * for the given category, matching the incident by id and partition.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Categories.Commands
{
    public class UpdateCategoryFullText: NonQueryCommand
    {
        public UpdateCategoryFullText(decimal id, decimal partitionID, decimal catID)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@catID", catID);
            BaseSqlStatement = @"update kasadmin.sdincident
		                            set categoryFullText = [JALDETRO].[fn_GetCategoryPath_Root](@catID, @partitionID)
		                         where id = @id and partitionid = @partitionID";
        }
    }
}

/*
 * Deletes, in one statement and within one partition, every category whose id
 * fn_GetCategoryChildrenByRef lists for the given ref.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Categories.Commands
{
    public class DeleteCategoryAndChildren : NonQueryCommand
    {
        public DeleteCategoryAndChildren(string refName, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@refName", refName);
            BaseSqlStatement = @"delete from kasadmin.SDCategory where id in (select id from kasadmin.fn_GetCategoryChildrenByRef(@refName, @partitionID))";
        }
    }
}

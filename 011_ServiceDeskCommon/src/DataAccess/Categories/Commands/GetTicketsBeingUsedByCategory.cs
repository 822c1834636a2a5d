/*
 * Counts non-archived tickets (sdArchieveFlag N) whose category is any id
 * fn_GetCategoryChildrenByRef lists for the ref, the same set DeleteCategoryAndChildren removes.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Categories.Commands
{
    public class GetTicketsBeingUsedByCategory : SelectCommand
    {
        public GetTicketsBeingUsedByCategory(string refName, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@refName", refName);
            BaseSqlStatement = @"select count(*) as cnt from kasadmin.SDIncident where sdCategoryFK in (select id from kasadmin.fn_GetCategoryChildrenByRef(@refName, @partitionID)) and sdArchieveFlag = 'N'";
        }
    }
}

/*
 * Lists the id, ref and category of every ticket whose category is the given category or one of
 * its descendants.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Categories.Commands
{
    public class GetTicketsAssignedToCategoryOrDescendants : SelectCommand
    {
        public GetTicketsAssignedToCategoryOrDescendants(string categoryRef, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@categoryRef", categoryRef);
            BaseSqlStatement = "select id, ref, sdCategoryFK from kasadmin.SDIncident";
            // fn_GetCategoryChildrenByRef supplies the category ids, and the ticket's sdCategoryFK
            // is matched against them.
            BaseWhereSqlStatement = "sdCategoryFK in (select id from kasadmin.fn_GetCategoryChildrenByRef(@categoryRef, @partitionID))";
        }

    }
}

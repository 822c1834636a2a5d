/*
 * Looks up the id of the category whose code reference matches within one partition. The select
 * and its where clause are set separately and share the bound parameters.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.ContextFilters.DataAccess.Category.Commands
{
    public class GetCategoryIDByCodeRef : SelectCommand
    {
        public GetCategoryIDByCodeRef(decimal partitionID, string codeRef)
        {    
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@codeRef", codeRef);
            BaseSqlStatement = "select id from kasadmin.sdcategory";
            BaseWhereSqlStatement = "partitionID = @partitionID and coderef = @codeRef";
        }
    }
}

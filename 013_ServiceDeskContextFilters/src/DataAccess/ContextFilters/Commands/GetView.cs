/*
 * Selects every column of the context filter instance with the given id, returning no row when
 * none matches.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.ContextFilters.DataAccess.ContextFilters.Commands
{
    public class GetView : SelectCommand
    {
        public GetView(decimal viewID)
        {
            baseCommand.Parameters.AddWithValue("@viewID", viewID);
            BaseSqlStatement = @"select * 
                                from contextFilterInstance where id = @viewID";
        }

    }
}

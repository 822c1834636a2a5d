/*
 * Selects every incident's id and partition with no filter, reporting a missing sdCategoryFK as
 * -1.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Categories.Commands
{
    public class GetTicketsWithoutCategoryFullText: SelectCommand
    {
        public GetTicketsWithoutCategoryFullText()
        {
            BaseSqlStatement = @"select id, partitionid, isNull(sdCategoryFK,-1) sdCategoryFK from kasadmin.SDIncident";
        }
    }
}

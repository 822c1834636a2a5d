/*
 * Wraps SQL text supplied by the caller as a select command, with no parameters bound.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.ContextFilters.DataAccess.ContextFilters.Commands
{
    public class GetPoolsAndAssignees : SelectCommand
    {
        public GetPoolsAndAssignees(string sql)
        {
            BaseSqlStatement = sql;
        }

    }
}

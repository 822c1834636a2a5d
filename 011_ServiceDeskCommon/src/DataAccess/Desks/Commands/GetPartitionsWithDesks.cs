/*
 * Lists each partition id that owns at least one desk definition, highest id first; no parameters
 * are needed.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Desks.Commands
{
    public class GetPartitionsWithDesks : SelectCommand
    {
        public GetPartitionsWithDesks()
        {
            this.BaseSqlStatement = @"select DISTINCT partitionId FROM kasadmin.orgServDeskDefn";
            this.DefaultOrderBySqlStatement = "partitionid desc";
        }
    }
}

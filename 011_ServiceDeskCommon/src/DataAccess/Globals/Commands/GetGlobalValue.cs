/*
 * Reads one sdGlobals value for a partition by parameter name, passed in as Value, limited to rows
 * whose adminGroupID is null.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Globals.Commands
{
    public class GetGlobalValue : SelectCommand
    {
        public GetGlobalValue(decimal partitionId, string Value)
        {
            this.baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
            this.baseCommand.Parameters.AddWithValue("@paramName", Value);
            this.BaseSqlStatement = @"SELECT paramValue FROM kasadmin.sdGlobals WHERE partitionId=@partitionId AND adminGroupID IS NULL and paramName=@paramName";
        }
    }
}

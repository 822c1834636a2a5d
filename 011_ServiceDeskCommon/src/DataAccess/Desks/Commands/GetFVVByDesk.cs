/*
 * Builds a code list for a desk from a caller-named kasadmin table, exposing codeRef as both label
 * and value.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Desks.Commands
{
    public class GetFVVByDesk : SelectCommand
    {
        public GetFVVByDesk(string tableName, string deskRef, decimal partitionID)
        {
            this.baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            this.baseCommand.Parameters.AddWithValue("@deskRef", deskRef);
            // SDPolicy rows come from a list view filtered by partition only, ignoring deskRef,
            // and alias ref as codeRef so the column names set below still resolve.
            if (tableName == "SDPolicy")
            {
                this.BaseSqlStatement = @"select id, ref, ref as codeRef from kasadmin.vbo_SDPolicies_List";
                this.BaseWhereSqlStatement = @"PartitionID = @partitionID";
                this.DefaultOrderBySqlStatement = "ref";
            }
            else
            {
                // A table name cannot be a parameter, so it is bracketed with any ] doubled, and
                // null becomes an empty name. Rows are limited to the desk whose ref matches
                // deskRef in the same partition.
                this.BaseSqlStatement = @"select id, ref, codeRef from kasadmin.[" + (tableName ?? "").Replace("]", "]]") + "]";
                this.BaseWhereSqlStatement = @"partitionID = @partitionID and orgServDeskDefnFK = (select id from kasadmin.orgServDeskDefn where ref = @deskRef AND partitionId=@partitionID)";
                this.DefaultOrderBySqlStatement = "coderef";
            }
            this.DisplayColumnName = "codeRef";
            this.ValueColumnName = "codeRef";
        }
    }
}

/*
 * Lists a caller-named kasadmin table's codeRef values for one partition, sorted by codeRef and
 * used as both display text and value.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{
    public class GetDistinctLists : SelectCommand
    {
        public GetDistinctLists(string tableName, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            // Doubling "]" keeps the name one bracketed identifier; for example "a]b" becomes
            // [a]]b], and null becomes [].
            BaseSqlStatement = "select codeRef from kasadmin.[" + (tableName ?? string.Empty).Replace("]", "]]") + "]";

            BaseWhereSqlStatement = "partitionID = @partitionID";

            DefaultOrderBySqlStatement = "codeRef";

            DisplayColumnName = "codeRef";

            ValueColumnName = "codeRef";
        }
    }
}

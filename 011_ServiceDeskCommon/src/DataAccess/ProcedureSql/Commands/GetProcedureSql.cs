using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ProcedureSql.Commands
{
    /// <summary>
    /// Class determines selects from the ProcedureSql table.
    /// </summary>
    public class GetProcedureSql : SelectCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetProcedureSql"/> class.
        /// </summary>
        /// <param name="partitionID">The partition ID.</param>
        /// <param name="queryFlag">if set to <c>true</c> [query flag].</param>
        public GetProcedureSql(decimal partitionID, bool queryFlag)
        {
            baseCommand.Parameters.AddWithValue("@partitionId", partitionID);
            baseCommand.Parameters.AddWithValue("@queryFlag", queryFlag);
            // sqlTextLowered gives callers a lower-case copy for case-insensitive matching.
            BaseSqlStatement = "select *, lower(sqltext) as sqlTextLowered from JALDETRO.ProcedureSql where partitionId = @partitionId and queryFlag = @queryFlag";
            // Sorted by the original text, so the order depends on database collation.
            DefaultOrderBySqlStatement = "sqlText";

        }
    }
}

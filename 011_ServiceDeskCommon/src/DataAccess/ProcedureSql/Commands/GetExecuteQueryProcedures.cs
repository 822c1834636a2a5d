/*
 * Builds SELECT commands that read stored procedure bodies from kasadmin.KProc whose text mentions
 * ExecuteSqlQuery or ExecuteSqlNonQuery, either for one partition or, with the parameterless
 * constructor, across all partitions with the partition ID returned.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ProcedureSql.Commands
{
    public class GetExecuteQueryProcedures : SelectCommand
    {
        public GetExecuteQueryProcedures(decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            BaseSqlStatement = @"select procBody from kasadmin.KProc";

            // The OR is parenthesised so the partition filter applies to both LIKE tests.
            BaseWhereSqlStatement = @"partitionID = @partitionID and (CAST(procbody as varchar(max)) like '%ExecuteSqlQuery%' or CAST(procbody as varchar(max)) like '%ExecuteSqlNonQuery%')";
        }
        public GetExecuteQueryProcedures()
        {
            BaseSqlStatement = @"select partitionid, procBody from kasadmin.KProc";
            BaseWhereSqlStatement = @"CAST(procbody as varchar(max)) like '%ExecuteSqlQuery%' or CAST(procbody as varchar(max)) like '%ExecuteSqlNonQuery%'";
        }
    }
}

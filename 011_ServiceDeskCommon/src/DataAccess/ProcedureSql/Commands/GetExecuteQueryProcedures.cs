using System.Data.SqlClient;
using Pridavex.AppFoundation.Data;
using Pridavex.AppFoundation.Service;
using Pridavex.AppFoundation.Validation;
using ServiceDesk.Common.DataAccess.Procedures.AgentProcedures.Commands;

namespace ServiceDesk.Common.DataAccess.ProcedureSql.Commands
{
    public class GetExecuteQueryProcedures : SelectCommand
    {
        public GetExecuteQueryProcedures(decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            BaseSqlStatement = @"select procBody from kasadmin.KProc";

            BaseWhereSqlStatement = @"partitionID = @partitionID and (CAST(procbody as varchar(max)) like '%ExecuteSqlQuery%' or CAST(procbody as varchar(max)) like '%ExecuteSqlNonQuery%')";
        }
        public GetExecuteQueryProcedures()
        {
            BaseSqlStatement = @"select partitionid, procBody from kasadmin.KProc";
            BaseWhereSqlStatement = @"CAST(procbody as varchar(max)) like '%ExecuteSqlQuery%' or CAST(procbody as varchar(max)) like '%ExecuteSqlNonQuery%'";
        }
    }
}


/*
 * Selects the id and body of procedures whose body mentions an ExecuteScriptlet name but no
 * ScriptLocation name. The body is cast to varchar(max) so LIKE can search it.
 */
namespace ServiceDesk.Common.DataAccess.Procedures.SDProcedures.Commands
{
    public class GetExecuteExternalScript : Pridavex.AppFoundation.Data.SelectCommand
    {
        public GetExecuteExternalScript()
            : base()
        {
            BaseSqlStatement = @"select id, procBody from kasadmin.KProc";
            BaseWhereSqlStatement = @"CAST(procbody as varchar(max)) like '%name=""ExecuteScriptlet""%' and CAST(procbody as varchar(max)) not like '%name=""ScriptLocation""%'";
        }
    }
}

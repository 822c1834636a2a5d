/*
 * Lists server sessions involved in blocking, together with the SQL text they are running. The
 * caller picks either the blocked sessions or the sessions that block them.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{
    public class GetBlockingProcesses : SelectCommand
    {
        public GetBlockingProcesses(string blockingOrBlocked)
        {
            baseCommand.Parameters.AddWithValue("@blocktype", blockingOrBlocked);

            // 'Blocked' rows are sessions whose blocked value is above 0. 'Blocking' rows are
            // sessions whose spid appears as some other session's blocked value. The outer filter
            // keeps the half named by @blocktype, so any other value returns no rows.
            BaseSqlStatement = @"select * from
        (select 'Blocked' block_type, st.text, sp.spid, sp.blocked, sp.status, sp.program_name, sp.loginame
        from master.dbo.sysprocesses sp
        cross apply sys.dm_exec_sql_text(sp.sql_handle) as st
        where blocked>0

        UNION

        select 'Blocking' block_type, st.text, sp.spid, sp.blocked, sp.status, sp.program_name, sp.loginame
        from master.dbo.sysprocesses sp
        cross apply sys.dm_exec_sql_text(sp.sql_handle) as st
        where spid in 
	        (select sp.blocked
        from master.dbo.sysprocesses sp
        where blocked>0)
        ) a
        WHERE a.block_Type=@blocktype";
        }

        protected override void Initialize()
        {
            base.Initialize();
        }
    }
}

/*
 * Reads the admin id, partition and admin scope for an application session, plus the agent GUID of
 * the session's machine. The left join gives 0 as agentGuid when no machine name in that partition
 * matches.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.ContextFilters.DataAccess.ContextFilters.Commands
{
    public class GetAdminIDFromSession : SelectCommand
    {
        public GetAdminIDFromSession(int sessionID)
        {
            baseCommand.Parameters.AddWithValue("@sessionID", sessionID);
            BaseSqlStatement = @"SELECT a.adminId, a.partitionID, a.adminScopeFK, coalesce(m.agentGuid, 0) as agentGuid 
                                    FROM dbo.appSession a left join dbo.machNameTab m on a.machineIdFil = m.displayName and a.partitionid = m.partitionid";
            BaseWhereSqlStatement = "appSessionId = @sessionID";
        }

    }
}

/*
 * Looks up machineIdFil for the appSession row whose appSessionId equals the given string; an
 * unknown session yields no rows.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{
    public class GetMachineByAppSession : SelectCommand
    {
        public GetMachineByAppSession(string appSessionID)
        {
            baseCommand.Parameters.AddWithValue("@sessionID", appSessionID);

            BaseSqlStatement = "SELECT machineIdFil FROM [dbo].[appSession]";
            BaseWhereSqlStatement = "appSessionId = @sessionID";
        }
    }
}

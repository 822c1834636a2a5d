/*
 * Reads the orgCred value of the kasadmin.org row with the given id; UpdateSecuredData writes the
 * same column for the same key.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{
    public class GetOrgSecuredData : SelectCommand
    {
        public GetOrgSecuredData(decimal orgID)
        {
            baseCommand.Parameters.AddWithValue("@orgID",orgID);

            BaseSqlStatement = @"select orgCred from kasadmin.org";

            BaseWhereSqlStatement = @"id = @orgID";
        }
    }
}

/*
 * Overwrites OrgCred on the kasadmin.org row with the given id using the supplied text;
 * GetOrgSecuredData reads the same column back.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{
    public class UpdateSecuredData : NonQueryCommand
    {
        public UpdateSecuredData(decimal orgID,string secData)
        {
            baseCommand.Parameters.AddWithValue("@ID", orgID);
            baseCommand.Parameters.AddWithValue("@secData", secData);
        }

        protected override void Initialize()
        {
            BaseSqlStatement = @"UPDATE kasadmin.org SET OrgCred = @secdata";

            BaseWhereSqlStatement = @"id = @ID";
        }
    }
}

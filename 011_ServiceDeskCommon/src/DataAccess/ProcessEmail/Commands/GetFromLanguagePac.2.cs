/*
 * Reads the id and ref of every row in kasadmin.orgLangPac, with no filter or parameters.
 */
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetFromLanguagePac : SelectCommand
    {
        public GetFromLanguagePac()
        {

            BaseSqlStatement = "SELECT id,ref FROM kasadmin.orgLangPac WITH(NOLOCK)";
        }
    }
}

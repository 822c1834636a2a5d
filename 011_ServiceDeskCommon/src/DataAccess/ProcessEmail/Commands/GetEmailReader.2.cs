/*
 * Loads one email reader configuration by id together with its parse settings. The LEFT JOIN keeps
 * a reader that has no CoreEmailParse row, leaving those columns null; several parse rows would
 * give several result rows.
 */
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetEmailReader : SelectCommand
    {
        public GetEmailReader(decimal Id)
        {

           baseCommand.Parameters.AddWithValue("@Id", Id);

           BaseSqlStatement = @"SELECT se.*, se.partitionID, se.emailAddress, po.ucMachineGroupAccountIdFK, po.adminUserAccountIdFK, po.role, po.profileFK
                        FROM kasadmin.sdEmailConfigure se  WITH(NOLOCK) 
                        LEFT JOIN kasadmin.CoreEmailParse po WITH(NOLOCK) ON se.Id=po.SDEmailConfigureIdFK 
                        WHERE se.Id=@Id";
        }
    }
}

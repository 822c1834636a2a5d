/*
 * Loads one email configuration row together with the name of its default service desk. The left
 * join keeps the configuration even when defaultServiceDeskFK matches no desk, in which case
 * defaultServiceDeskName is null.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetEmailReader : SelectCommand
    {
        public GetEmailReader(decimal Id)
        {    
            baseCommand.Parameters.AddWithValue("@Id", Id);
            BaseWhereSqlStatement = "SDEmailConfigure.id=@Id";
            BaseSqlStatement = @"SELECT SDEmailConfigure.*, orgServDeskDefn.REF as defaultServiceDeskName 
                        from kasadmin.SDEMailConfigure WITH(NOLOCK)  
                        LEFT JOIN kasadmin.orgServDeskDefn WITH(NOLOCK) ON defaultServiceDeskFK=orgServDeskDefn.ID";            
        }
    }
}

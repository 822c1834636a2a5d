/*
 * Builds a delete of saved filter values for one page type in a partition, aimed either at one
 * admin or at one agent.
 */
using Pridavex.AppFoundation.Data;
using ServiceDesk.ContextFilters.enums;

namespace ServiceDesk.Common.DataAccess.Desks.Commands
{
    public class DeleteAdminFilter : NonQueryCommand
    {
        public DeleteAdminFilter(decimal adminId, decimal agentGuid, decimal partitionId, PageTypes pageTypeId)
        {
            this.baseCommand.Parameters.AddWithValue("@partitionID", partitionId);
            this.baseCommand.Parameters.AddWithValue("@pageTypeId", pageTypeId);

            #region Both methods still in use
            //backward compatibility if boot call new method else boot call old one
            this.BaseSqlStatement =
                @"DELETE FROM dbo.adminFilterInstance WHERE id in 
                (SELECT afi.ID FROM dbo.adminFilterInstance afi INNER JOIN dbo.context c ON afi.contextFK=c.id WHERE afi.adminID=@adminId AND c.ref=@viewName)";

            // A nonzero adminId selects rows by admin; zero falls back to agentGuid, so passing 0
            // for both deletes rows stored under agentGuid 0. Only the parameter used by the
            // chosen branch is added.
            if(adminId != 0)
            {
                this.baseCommand.Parameters.AddWithValue("@adminId", adminId);
                this.BaseSqlStatement = @"DELETE FROM JALDETRO.FilterValues WHERE partitionid = @partitionID and adminId = @adminID and pageTypeId = @pageTypeId";
            }
            else
            {
                this.baseCommand.Parameters.AddWithValue("@agentGuid", agentGuid);
                this.BaseSqlStatement = @"DELETE FROM JALDETRO.FilterValues WHERE partitionid = @partitionID and agentGuid = @agentGuid and pageTypeId = @pageTypeId";
                
            }
            #endregion

        }
    }
}

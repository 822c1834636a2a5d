/*
 * Reads activatedFlag for one partition from the dbo.partnerApp row whose id is fixed in the
 * statement.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Globals.Commands
{
    public class GetServiceDeskActive : SelectCommand
    {
        public GetServiceDeskActive(decimal partitionId)
        {
            this.baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
            this.BaseSqlStatement = @"SELECT activatedFlag from dbo.partnerApp where id = 18 AND partitionId=@partitionId";
        }
    }
}

/*
 * Selects the full definition row of the desk with this id, limited to the partition, so an id
 * from another partition matches nothing.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Desks.Commands
{
    public class GetDesk : SelectCommand
    {
        public GetDesk(decimal partitionID, decimal deskId)
        {
            this.baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            this.baseCommand.Parameters.AddWithValue("@deskId", deskId);
            this.BaseSqlStatement = @"select * FROM kasadmin.orgServDeskDefn";
            this.BaseWhereSqlStatement = @"partitionID = @partitionID and id = @deskId";
        }
    }
}

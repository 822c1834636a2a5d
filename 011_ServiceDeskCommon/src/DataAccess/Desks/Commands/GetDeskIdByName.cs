/*
 * Looks up a desk's id by its ref within one partition; the Name argument is bound as the ref.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Desks.Commands
{
    public class GetDeskIdByName : SelectCommand
    {
        public GetDeskIdByName(decimal partitionID, string Name)
        {
            this.baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            this.baseCommand.Parameters.AddWithValue("@Ref", Name);
            this.BaseSqlStatement = @"select id FROM kasadmin.orgServDeskDefn";
            this.BaseWhereSqlStatement = @"partitionID = @partitionID and ref = @Ref";
        }
    }
}

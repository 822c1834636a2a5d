/*
 * Selects the distinct refs of template type 3 desks in a partition;
 * DesksDataProvider.GetKBDeskRef takes one of them, or "" when none exists.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Desks.Commands
{
    public class GetKBDeskRef : SelectCommand
    {
        public GetKBDeskRef(decimal partitionID)
        {
            this.baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            this.BaseSqlStatement = @"select distinct o.ref
                from kasadmin.orgServDeskDefn o";
            this.BaseWhereSqlStatement = @"o.templateType = 3 and o.partitionid = @partitionID";
        }
    }
}

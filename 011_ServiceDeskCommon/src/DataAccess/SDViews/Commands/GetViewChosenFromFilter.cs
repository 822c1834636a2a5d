/*
 * Reads the REF of the context filter instances that the user owns under the sbo_SDIncidents_List
 * context in a partition. The context subquery must yield at most one row, or SQL Server raises an
 * error.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.SDViews.Commands
{
    public class GetViewChosenFromFilter : SelectCommand
    {
        public GetViewChosenFromFilter( decimal adminID, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@adminID", adminID);

            BaseSqlStatement = @"select ref 
                                from contextFilterInstance where adminId = @adminID and 
                                contextFK = (select id from context where ref = 'sbo_SDIncidents_List' and partitionid = @partitionID) and partitionid = @partitionID";
        }
    }
}

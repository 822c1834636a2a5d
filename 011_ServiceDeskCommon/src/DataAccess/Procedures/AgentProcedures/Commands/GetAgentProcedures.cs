/*
 * Builds a query that unions three fn_SearchTree calls, with first argument 1, 2 and 3, for the
 * given admin and partition, dropping rows whose id is 0, with results ordered by itemName by
 * default.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Procedures.AgentProcedures.Commands
{
    public class GetAgentProcedures : SelectCommand
    {
        public GetAgentProcedures(decimal partitionID, decimal adminID)
        {
            baseCommand.Parameters.AddWithValue("@adminID", adminID);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            // UNION, not UNION ALL, removes rows returned by more than one of the three calls.
            BaseSqlStatement = @"SELECT * FROM (
                SELECT * from 
                AgentProcedures.fn_SearchTree(1,@adminID, @partitionID) where id <> 0 union

                --public scripts
                SELECT * from AgentProcedures.fn_SearchTree(2,@adminID, @partitionID) where id <> 0 union

                --sample scripts 
                SELECT * from AgentProcedures.fn_SearchTree(3,@adminID, @partitionID) where id <> 0 
                ) as a
                
            ";
            DefaultOrderBySqlStatement = "itemName";
        }
    }
}

using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Procedures.JALDETROProcedures.Commands
{
    /// <summary>
    /// Get general information of the proc
    /// </summary>
    public class GetProcedure : SelectCommand
    {
        /// <summary>
        /// Reads one row from JALDETRO.Procedures, matching both the id and the partition, so an id
        /// from another partition returns nothing.
        /// </summary>
        public GetProcedure(decimal id, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            BaseSqlStatement = "select * from JALDETRO.Procedures";
            BaseWhereSqlStatement = "id = @id and partitionID = @partitionID";
        }
    }
}

/*
 * Builds a delete from JALDETRO.Procedures limited to the row matching both the id and the
 * partition ID, so the same id in another partition is left untouched.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Procedures.JALDETROProcedures.Commands
{

    public class DeleteProcedure : NonQueryCommand
    {
        public DeleteProcedure(decimal id, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            BaseSqlStatement = "Delete from JALDETRO.Procedures";
            BaseWhereSqlStatement = "id = @id and partitionID = @partitionID";
        }
    }
}

/*
 * Builds an insert of one row into JALDETRO.Procedures holding the procedure text for an id and
 * partition; all three values go in as parameters rather than being spliced into the SQL.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Procedures.JALDETROProcedures.Commands
{
    public class AddProcedure : NonQueryCommand
    {
        public AddProcedure(decimal id, decimal partitionID, string procedureText)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@procedureText", procedureText);
            BaseSqlStatement = @"Insert into JALDETRO.Procedures (id, partitionID, procedureText) 
                                    Values (@id, @partitionID, @procedureText)";
        }
    }
}

/*
 * Builds a delete on JALDETRO.CustomFields that removes the row with the given ref in one
 * partition. Both values are bound as string parameters.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.CustomFields.Commands
{
    public class DeleteCustomField : NonQueryCommand
    {
        public DeleteCustomField(string REF, string partitionID)
        {
            baseCommand.Parameters.AddWithValue("@ref", REF);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            BaseSqlStatement = "delete from JALDETRO.CustomFields";
            BaseWhereSqlStatement = "partitionID = @partitionID and ref = @ref";
        }
    }
}

/*
 * Sets the fieldOrder of one custom field in a partition, finding the row either by its ref string
 * or by its numeric id.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.CustomFields.Commands
{
    public class UpdateFieldOrder : NonQueryCommand
    {
        public UpdateFieldOrder(string REF, string partitionid, decimal fieldOrder)
        {
            baseCommand.Parameters.AddWithValue("@ref", REF);
            baseCommand.Parameters.AddWithValue("@partitionId", partitionid);
            baseCommand.Parameters.AddWithValue("@fieldOrder", fieldOrder);

            BaseSqlStatement = "update JALDETRO.CustomFields set fieldOrder = @fieldOrder where ref = @ref and partitionId=@partitionId";
        }

        public UpdateFieldOrder(decimal id, decimal partitionid, decimal fieldOrder)
        {
            // The id is bound under the name @ref. This constructor's where clause compares @ref
            // with the id column, not the ref column.
            baseCommand.Parameters.AddWithValue("@ref", id);
            baseCommand.Parameters.AddWithValue("@partitionId", partitionid);
            baseCommand.Parameters.AddWithValue("@fieldOrder", fieldOrder);

            BaseSqlStatement = "update JALDETRO.CustomFields set fieldOrder = @fieldOrder where id = @ref and partitionId=@partitionId";
        }

    }
}

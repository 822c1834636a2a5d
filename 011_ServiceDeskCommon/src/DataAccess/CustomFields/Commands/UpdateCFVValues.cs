/*
 * Builds an update of one custom field, found by id and partition, that sets cfvRef and stores the
 * field's slot position. The position goes into the column that matches the field's value type.
 * The statement text is assembled in three appends, and the id, partition, position and ref are
 * bound as parameters.
 */
using Pridavex.AppFoundation.Data;
using ServiceDesk.Common.enums;

namespace ServiceDesk.Common.DataAccess.CustomFields.Commands
{
    public class UpdateCFVValues : NonQueryCommand
    {
        public UpdateCFVValues(decimal id, decimal partitionid, int position, string strRef, CustomFieldTypes cfType)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@partitionId", partitionid);
            baseCommand.Parameters.AddWithValue("@Position", position);
            baseCommand.Parameters.AddWithValue("@StrRef", strRef);

            BaseSqlStatement = "update JALDETRO.CustomFields ";
            // Only the position column chosen by cfType is written, so the other position columns
            // keep their values. For example, typeDate yields "set cfvDatePos = @Position".
            switch (cfType)
            {
                case CustomFieldTypes.typeBlob:
                    BaseSqlStatement = BaseSqlStatement + " set cfvBlobPos = @Position ";
                    break;
                case CustomFieldTypes.typeBool:
                    BaseSqlStatement = BaseSqlStatement + " set cfvBoolPos = @Position ";
                    break;
                case CustomFieldTypes.typeDate:
                    BaseSqlStatement = BaseSqlStatement + " set cfvDatePos = @Position ";
                    break;
                case CustomFieldTypes.typeInt:
                    BaseSqlStatement = BaseSqlStatement + " set cfvIntPos = @Position ";
                    break;
                case CustomFieldTypes.typeNumeric:
                    BaseSqlStatement = BaseSqlStatement + " set cfvNumericPos = @Position ";
                    break;
                case CustomFieldTypes.typeString:
                    BaseSqlStatement = BaseSqlStatement + " set cfvStringPos = @Position ";
                    break;
            }
            // Appends the cfvRef assignment and the row filter. For typeInt the result is: update
            // JALDETRO.CustomFields  set cfvIntPos = @Position , cfvRef = @StrRef where id = @id
            // and partitionId=@partitionId.
            BaseSqlStatement = BaseSqlStatement + ", cfvRef = @StrRef where id = @id and partitionId=@partitionId";
        }
    }
}

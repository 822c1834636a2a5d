/*
 * Builds a parameterised UPDATE of one JALDETRO.CustomFields row, chosen by id through
 * BaseWhereSqlStatement. The long constructor rewrites every column that AddCustomField writes
 * except id and fieldOrder. The short one sets only caption, title, fieldNameRef, fieldFormat and
 * defaultValue, leaving ref, partition, desk and the cfv* columns as they are. Both keep the SET
 * list and the filter in separate properties and only bind parameters; nothing runs in the
 * constructors.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.CustomFields.Commands
{
    /// <summary>
    /// This command updates a record in the JALDETRO.CustomFields value set
    /// </summary>
    public class UpdateCustomField : NonQueryCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateCustomField" /> class that updates all stored columns of a custom field.
        /// </summary>
        public UpdateCustomField(decimal id, string Ref, decimal partitionId, string caption, string title, string fieldNameRef, string fieldFormat, string defaultValue, decimal deskID, string cfvRef, int? cfvNumericPos, int? cfvIntPos, int? cfvBoolPos, int? cfvDatePos, int? cfvStringPos, int? cfvBlobPos)
        {
            // @id is used only by the filter; the row's id itself is never changed.
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@ref", Ref);
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
            baseCommand.Parameters.AddWithValue("@caption", caption);
            baseCommand.Parameters.AddWithValue("@title", title);
            baseCommand.Parameters.AddWithValue("@fieldNameRef", fieldNameRef);
            baseCommand.Parameters.AddWithValue("@fieldFormat", fieldFormat);
            baseCommand.Parameters.AddWithValue("@defaultValue", defaultValue);
            // Bound as @deskID here, whereas AddCustomField writes the same column through
            // @servDeskFK.
            baseCommand.Parameters.AddWithValue("@deskID", deskID);
            baseCommand.Parameters.AddWithValue("@cfvRef", cfvRef);
            // Null positions become DBNull.Value, so passing null clears a stored position to SQL
            // NULL rather than keeping the old value. To leave positions untouched, use the short
            // constructor.
            if (cfvNumericPos != null)
                baseCommand.Parameters.AddWithValue("@cfvNumericPos", cfvNumericPos);
            else
                baseCommand.Parameters.AddWithValue("@cfvNumericPos", System.DBNull.Value);
            if (cfvIntPos != null)
                baseCommand.Parameters.AddWithValue("@cfvIntPos", cfvIntPos);
            else
                baseCommand.Parameters.AddWithValue("@cfvIntPos", System.DBNull.Value);
            if (cfvBoolPos != null)
                baseCommand.Parameters.AddWithValue("@cfvBoolPos", cfvBoolPos);
            else
                baseCommand.Parameters.AddWithValue("@cfvBoolPos", System.DBNull.Value);
            if (cfvDatePos != null)
                baseCommand.Parameters.AddWithValue("@cfvDatePos", cfvDatePos);
            else
                baseCommand.Parameters.AddWithValue("@cfvDatePos", System.DBNull.Value);
            if (cfvStringPos != null)
                baseCommand.Parameters.AddWithValue("@cfvStringPos", cfvStringPos);
            else
                baseCommand.Parameters.AddWithValue("@cfvStringPos", System.DBNull.Value);
            if (cfvBlobPos != null)
                baseCommand.Parameters.AddWithValue("@cfvBlobPos", cfvBlobPos);
            else
                baseCommand.Parameters.AddWithValue("@cfvBlobPos", System.DBNull.Value);

            // fieldOrder is absent from the SET list, so the order given at insert survives this
            // update.
            this.BaseSqlStatement = @"UPDATE [JALDETRO].[CustomFields]
                                   SET
                                   [ref] = @ref
                                  ,[partitionid] = @partitionId
                                  ,[caption] = @caption
                                  ,[title] = @title
                                  ,[fieldNameRef] = @fieldNameRef
                                  ,[fieldFormat] = @fieldFormat
                                  ,[defaultValue] = @defaultValue
                                  ,[deskID] = @deskID
                                  ,[cfvRef] = @cfvRef
                                  ,[cfvNumericPos] = @cfvNumericPos
                                  ,[cfvIntPos] = @cfvIntPos
                                  ,[cfvBoolPos] = @cfvBoolPos
                                  ,[cfvDatePos] = @cfvDatePos
                                  ,[cfvStringPos] = @cfvStringPos
                                  ,[cfvBlobPos] = @cfvBlobPos";
            // The filter tests id alone. partitionid is among the columns being set, not a
            // condition, so the row is found regardless of its current partition.
            this.BaseWhereSqlStatement = "id = @id";
        }

         /// <summary>
         /// Binds only the six values its statement uses, so the parameter set and the SET list
         /// stay in step.
         /// </summary>
         public UpdateCustomField(decimal id, string caption, string title, string fieldNameRef, string fieldFormat, string defaultValue)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@caption", caption);
            baseCommand.Parameters.AddWithValue("@title", title);
            baseCommand.Parameters.AddWithValue("@fieldNameRef", fieldNameRef);
            baseCommand.Parameters.AddWithValue("@fieldFormat", fieldFormat);
            baseCommand.Parameters.AddWithValue("@defaultValue", defaultValue);

            // Only these five columns change; every other column keeps its stored value.
            this.BaseSqlStatement = @"UPDATE [JALDETRO].[CustomFields]
                                   SET
                                  [caption] = @caption
                                  ,[title] = @title
                                  ,[fieldNameRef] = @fieldNameRef
                                  ,[fieldFormat] = @fieldFormat
                                  ,[defaultValue] = @defaultValue
                                    ";
            // Uses the same single-key filter as the long constructor.
            this.BaseWhereSqlStatement = "id = @id";
        }
    }
}

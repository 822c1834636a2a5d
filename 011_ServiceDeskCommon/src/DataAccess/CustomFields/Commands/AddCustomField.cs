/*
 * Builds a parameterised INSERT that adds one row to JALDETRO.CustomFields from the constructor
 * arguments. The constructor only binds seventeen parameters and sets BaseSqlStatement, so no
 * database work happens here. The caller supplies every value, including id and fieldOrder,
 * because the statement computes neither. The six nullable cfv*Pos arguments are stored as SQL
 * NULL when absent, and UpdateCustomField rewrites the same columns with the same null handling.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.CustomFields.Commands
{
    /// <summary>
    /// Inserts a Custom Field into the JALDETRO.CustomFields value set
    /// </summary>
    public class AddCustomField : NonQueryCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AddCustomField" /> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="Ref">The ref.</param>
        /// <param name="partitionId">The partition id.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="title">The title.</param>
        /// <param name="fieldNameRef">The field name ref.</param>
        /// <param name="fieldFormat">The field format.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="fieldOrder">The field order.</param>
        /// <param name="servDeskFK">The service desk id</param>
        public AddCustomField(decimal id, string Ref, decimal partitionId, string caption, string title, string fieldNameRef, string fieldFormat, string defaultValue, int fieldOrder, decimal servDeskFK, string cfvRef, int? cfvNumericPos, int? cfvIntPos, int? cfvBoolPos, int? cfvDatePos, int? cfvStringPos, int? cfvBlobPos)
        {
            // The id is inserted exactly as passed; nothing in this command generates it or checks
            // whether it is already used.
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@ref", Ref);
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
            baseCommand.Parameters.AddWithValue("@caption", caption);
            baseCommand.Parameters.AddWithValue("@title", title);
            baseCommand.Parameters.AddWithValue("@fieldNameRef", fieldNameRef);
            baseCommand.Parameters.AddWithValue("@fieldFormat", fieldFormat);
            baseCommand.Parameters.AddWithValue("@defaultValue", defaultValue);
            // fieldOrder is stored as given. AddCustomFieldListValues differs: it derives its
            // order in SQL as MAX(fieldOrder)+1.
            baseCommand.Parameters.AddWithValue("@fieldOrder", fieldOrder);
            // The desk key is bound as @servDeskFK but lands in the deskID column; the parameter
            // name only has to match the VALUES list, not the column.
            baseCommand.Parameters.AddWithValue("@servDeskFK", servDeskFK);
            baseCommand.Parameters.AddWithValue("@cfvRef", cfvRef);
            // Each nullable position is bound to DBNull.Value when empty, because ADO.NET treats a
            // parameter whose Value is null as not supplied rather than as SQL NULL. For example,
            // cfvIntPos = 3 with every other position null stores 3 in cfvIntPos and NULL in the
            // other five position columns.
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
            // The six null checks are independent, so any combination of positions may be set, and
            // none of them is required.
            if (cfvBlobPos != null)
                baseCommand.Parameters.AddWithValue("@cfvBlobPos", cfvBlobPos);
            else
                baseCommand.Parameters.AddWithValue("@cfvBlobPos", System.DBNull.Value);

            // Columns and VALUES entries pair up by position. Adding or reordering a column means
            // editing both lists in the same order; a mismatch would write values into the wrong
            // columns or fail with a count error.
            this.BaseSqlStatement = @"INSERT INTO [JALDETRO].[CustomFields]
                                   (
                                   [id]
                                  ,[ref]
                                  ,[partitionid]
                                  ,[caption]
                                  ,[title]
                                  ,[fieldNameRef]
                                  ,[fieldFormat]
                                  ,[defaultValue]
                                  ,[fieldOrder]
                                  ,[deskID]
                                  ,[cfvRef]
                                  ,[cfvNumericPos]
                                  ,[cfvIntPos]
                                  ,[cfvBoolPos]
                                  ,[cfvDatePos]
                                  ,[cfvStringPos]
                                  ,[cfvBlobPos]
                                   )
                                   VALUES
                                   (
                                   @id
                                  ,@ref
                                  ,@partitionId
                                  ,@caption
                                  ,@title
                                  ,@fieldNameRef
                                  ,@fieldFormat
                                  ,@defaultValue
                                  ,@fieldOrder
                                  ,@servDeskFK
                                  ,@cfvRef
                                  ,@cfvNumericPos
                                  ,@cfvIntPos
                                  ,@cfvBoolPos
                                  ,@cfvDatePos
                                  ,@cfvStringPos
                                  ,@cfvBlobPos
                                   )";
        }
    }
}

using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.CustomFields.Commands
{
    /// <summary>
    /// Adds a list item to be in the drop down for a custom field list
    /// </summary>
    public class AddCustomFieldListValues : NonQueryCommand
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="AddCustomFieldListValues" /> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="Ref">The ref.</param>
        /// <param name="partitionID">The partition ID.</param>
        /// <param name="listValue">The list value.</param>
        /// <param name="fieldOrder">The field order.</param>
        /// <param name="customFieldID">The custom field ID.</param>
        public AddCustomFieldListValues(decimal id, string Ref, decimal partitionID, string listValue, int fieldOrder, decimal customFieldID)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@ref", Ref);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@listValue", listValue);
            baseCommand.Parameters.AddWithValue("@fieldOrder", fieldOrder);
            baseCommand.Parameters.AddWithValue("@customFieldID", customFieldID);

            // The insert happens only when this listValue is not already present for the same
            // field and partition, so a repeated call does nothing. The stored fieldOrder is
            // computed in SQL as the highest existing order plus one; for example, existing 1, 2,
            // 5 give 6. With no rows, MAX is NULL and ISNULL turns it into 0. The aggregate still
            // yields one row, so the first value gets 1.
            this.BaseSqlStatement = @"IF NOT EXISTS (SELECT 1 FROM JALDETRO.CustomFieldListValues WHERE partitionid = @partitionID AND customFieldID = @customFieldID AND listValue = @listValue)
            INSERT INTO JALDETRO.CustomFieldListValues
           ([id]
           ,[ref]
           ,[partitionid]
           ,[listValue]
           ,[fieldOrder]
           ,[customFieldID])
            SELECT
            @id
           ,@ref
           ,@partitionID
           ,@listValue
           ,ISNULL(MAX(fieldOrder), 0) + 1
           ,@customFieldID
            FROM JALDETRO.CustomFieldListValues
            WHERE partitionid = @partitionId AND customFieldID = @customFieldID";
        }
    }
}

using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.CustomFields.Commands
{
    /// <summary>
    /// Deletes a list value from the JALDETRO.CustomFieldLstValues value set
    /// </summary>
    public class DeleteCustomFieldListValues : NonQueryCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteCustomFieldListValues" /> class.
        /// </summary>
        /// <param name="partitionID">The partition ID.</param>
        /// <param name="itemId">The item id.</param>
        /// <param name="columnId">The column id.</param>
        public DeleteCustomFieldListValues(decimal partitionID, decimal itemId, decimal columnId)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@id", itemId);
            baseCommand.Parameters.AddWithValue("@customFieldID", columnId);
            
            this.BaseSqlStatement = @"DELETE FROM JALDETRO.CustomFieldListValues";
            // All three conditions must hold, so an item id paired with the wrong custom field or
            // partition deletes nothing. columnId is bound as @customFieldID.
            this.BaseWhereSqlStatement = "id = @id AND partitionid = @partitionID AND customFieldID = @customFieldID";
        }
    }
}

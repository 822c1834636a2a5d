using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.CustomFieldsValues.Commands
{
    /// <summary>
    /// Changes the entityId on the JALDETRO.CustomFieldsValuesBlob
    /// </summary>
    public class ChangeEntityIdOnCustomFieldValuesBlob : NonQueryCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeEntityIdOnCustomFieldValuesBlob" /> class.
        /// </summary>
        /// <param name="partitionID">The partition ID.</param>
        /// <param name="deskID">The desk id.</param>
        /// <param name="ticketID">The ticket id.</param>
        /// <param name="newTicketId">The new ticket id.</param>
        public ChangeEntityIdOnCustomFieldValuesBlob(decimal partitionID, decimal deskID, decimal ticketID, decimal newTicketId)
        {
            baseCommand.Parameters.AddWithValue("@newTicketID", newTicketId);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@deskID", deskID);
            baseCommand.Parameters.AddWithValue("@ticketID", ticketID);            

            // Moves this desk's blob values from ticketID to newTicketId; rows of other desks with
            // the same entityId are untouched. Once FixDupicateCustomFieldsValues has set the
            // (DeskId, EntityId) primary key, the update fails if newTicketId already has a blob
            // row on this desk.
            this.BaseSqlStatement = @"UPDATE JALDETRO.CustomFieldsValuesBlob
                                SET entityId = @newTicketID where @deskID = deskID and @ticketId = entityId"; 
        }
    }
}

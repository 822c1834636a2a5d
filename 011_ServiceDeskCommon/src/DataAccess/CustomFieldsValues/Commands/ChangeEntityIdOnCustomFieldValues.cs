/*
 * Moves a desk's custom field values from one ticket to another by setting entityId from ticketID
 * to newTicketId on rows of that desk; rows of other desks keep their entity ids.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.CustomFieldsValues.Commands
{
    public class ChangeEntityIdOnCustomFieldValues : NonQueryCommand
    {
        public ChangeEntityIdOnCustomFieldValues(decimal partitionID, decimal deskID, decimal ticketID, decimal newTicketId)
        {
            baseCommand.Parameters.AddWithValue("@newTicketID", newTicketId);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@deskID", deskID);
            baseCommand.Parameters.AddWithValue("@ticketID", ticketID);

            BaseSqlStatement = @"UPDATE JALDETRO.CustomFieldsValues 
                                SET entityId = @newTicketID where @deskID = deskID and @ticketId = entityId";
        }
    }
}

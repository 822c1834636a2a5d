

namespace ServiceDesk.Common.DataAccess.Notes.Commands
{
    /// <summary>
    /// Clear a specific note's override rate
    /// </summary>
    public class ClearNoteOverrideRate : Pridavex.AppFoundation.Data.NonQueryCommand
    {
        /// <summary>
        /// Sets the override rate of one note back to NULL. Only the row whose id matches is
        /// touched.
        /// </summary>
        public ClearNoteOverrideRate(decimal noteId)
            : base()
        {
            // add parameters to the data command
            baseCommand.Parameters.AddWithValue("@noteId", noteId);


            BaseSqlStatement = @"UPDATE kasadmin.sdIncidentActivity 
                        SET overrideRate = NULL";

            // the BaseWhereSqlStatement is freeform, so you can use any conditions desired
            BaseWhereSqlStatement = "id = @noteId";
        }
    }

    /// <summary>
    /// Select the notes from the table based on the ticket_id and override rate
    /// </summary>
    public class GetNoteIDbyOverrideRate : Pridavex.AppFoundation.Data.SelectCommand
    {
        /// <summary>
        /// Finds the notes on a ticket that carry exactly this override rate. NULL rates never
        /// match the equality test.
        /// </summary>
        public GetNoteIDbyOverrideRate(decimal ticketID, decimal overrideRate)
            : base()
        {
            // add parameters to the data command
            baseCommand.Parameters.AddWithValue("@ticketID", ticketID);
            baseCommand.Parameters.AddWithValue("@overrideRate", overrideRate);

            // NOLOCK reads can return uncommitted rows, so a rate cleared or set in a concurrent
            // transaction may or may not show up.
            BaseSqlStatement = "SELECT * FROM kasadmin.sdIncidentActivity WITH (NOLOCK)";

            // the BaseWhereSqlStatement is freeform, so you can use any conditions desired
            BaseWhereSqlStatement = "sdIncidentFK = @ticketID AND overrideRate = @overrideRate";
        }
    }

}

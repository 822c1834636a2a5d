/*
 * Replaces the sdNote text of one kasadmin.sdincidentActivity row chosen by its id, the same id
 * GetTicketNotes returns. Other columns of the activity are untouched.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Tickets.Commands
{
    public class UpdateTicketNote : NonQueryCommand
    {
        public UpdateTicketNote(decimal noteId, string note)
        {
            baseCommand.Parameters.AddWithValue("@noteId", noteId);
            baseCommand.Parameters.AddWithValue("@note", note);

            BaseSqlStatement = @"update kasadmin.sdincidentActivity
                                    set sdNote = @note";
            BaseWhereSqlStatement = "id = @noteId";
        }
    }
}

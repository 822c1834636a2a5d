

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class DeleteTicRequestClosed : Pridavex.AppFoundation.Data.NonQueryCommand
    {
        /// <summary>
        /// Deletes one auto-close request row by id. A missing id deletes nothing.
        /// </summary>
        public DeleteTicRequestClosed(decimal id)
            : base()
        {
            // add parameters to the data command
            baseCommand.Parameters.AddWithValue("@id", id);


            BaseSqlStatement = "delete from ticRequestAutoClose";

            // the BaseWhereSqlStatement is freeform, so you can use any conditions desired
            BaseWhereSqlStatement = "id = @id";
        }
    }
}

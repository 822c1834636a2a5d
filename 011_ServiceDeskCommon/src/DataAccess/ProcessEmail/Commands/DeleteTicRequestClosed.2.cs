/*
 * Soft-deletes one kasadmin.sdEmailIncident row by id, setting deleted to 1; GetTicRequestClosed
 * reads only rows with deleted=0, so the row drops out of it.
 */
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class DeleteTicRequestClosed : NonQueryCommand
    {
        public DeleteTicRequestClosed(decimal id)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            BaseSqlStatement = @"UPDATE kasadmin.sdEmailIncident set deleted=1 WHERE id=@id";
        }
    }
}

/*
 * Stores the incident reference and the incident key on one kasadmin.SDReceipt row, selected by
 * ID. The row ID is passed as a string and bound as given.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{    
    public class UpdateSDReceipt : NonQueryCommand 
    {
        public UpdateSDReceipt(string Id, string strref, decimal fk)
        {
            baseCommand.Parameters.AddWithValue("@ID", Id);
            baseCommand.Parameters.AddWithValue("@sdIncidentRef", strref);
            baseCommand.Parameters.AddWithValue("@sdIncidentFk", fk);

            BaseSqlStatement = "UPDATE [kasadmin].[SDReceipt] SET sdIncidentRef=@sdIncidentRef, sdIncidentFK=@sdIncidentFK";
            BaseWhereSqlStatement = "ID=@ID";
        }
    }
}

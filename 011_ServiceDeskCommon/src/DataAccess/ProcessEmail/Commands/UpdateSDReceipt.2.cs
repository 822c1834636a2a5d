/*
 * Links a kasadmin.sdReceipts row to an incident key, but only while its sdIncidentFK is still -1
 * and its sdIncidentRef matches, so repeating the call after a successful link changes nothing.
 */
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;


namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class UpdateSDReceipt : NonQueryCommand
    {
 
        public UpdateSDReceipt(string Id, string strref, decimal Fk)
        {
        

            baseCommand.Parameters.AddWithValue("@Id", Id);
            baseCommand.Parameters.AddWithValue("@strref", strref);
            baseCommand.Parameters.AddWithValue("@Fk", Fk);
            
            BaseSqlStatement = @"UPDATE kasadmin.sdReceipts SET sdIncidentFK=@Fk WHERE id=@Id AND sdIncidentFK=-1 and sdIncidentRef=@strref";


        }
       
    }
}

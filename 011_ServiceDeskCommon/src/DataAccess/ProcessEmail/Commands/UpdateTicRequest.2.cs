/*
 * Holds three updates of kasadmin.sdEmailIncident picked by constructor signature: attach an
 * incident key to a still-unlinked row, record a capped error text with Status 1 or 0, or
 * overwrite the incident key and error text of a row by id alone. ProcessEmailDataProvider exposes
 * each as an UpdateTicRequest overload.
 */
using System.Data;
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;


namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class UpdateTicRequest : NonQueryCommand
    {
 
        public UpdateTicRequest(string Id, string strref, decimal Fk)
        {
        

            baseCommand.Parameters.AddWithValue("@Id", Id);
            baseCommand.Parameters.AddWithValue("@strref", strref);
            baseCommand.Parameters.AddWithValue("@Fk", Fk);

            // A row whose sdIncidentFK is no longer -1, or whose sdIncidentRef differs from
            // strref, is left untouched.
            BaseSqlStatement = @"UPDATE kasadmin.sdEmailIncident SET sdIncidentFK=@Fk WHERE id=@Id AND sdIncidentFK=-1 and sdIncidentRef=@strref";


        }

        public UpdateTicRequest(bool bVal, string Id, string ErrorMsg, string strref)
        {
            

            baseCommand.Parameters.AddWithValue("@Id", Id);
            baseCommand.Parameters.AddWithValue("@ErrorMsg", ErrorMsg);
            baseCommand.Parameters.AddWithValue("@strref", strref);
            if (bVal)
            {

                BaseSqlStatement = @"UPDATE kasadmin.sdEmailIncident SET  errorMsg=SUBSTRING(@ErrorMsg,0,256), Status = 1 WHERE sdIncidentFK<0 and id=@Id AND sdIncidentRef=@strref";
            }
            else
            {

                BaseSqlStatement = @"UPDATE kasadmin.sdEmailIncident SET  errorMsg=SUBSTRING(@ErrorMsg,0,256), Status = 0 WHERE sdIncidentFK<0 and id=@Id AND sdIncidentRef=@strref";

            }

        }

        public UpdateTicRequest(string Id, string Value, string ErrorMessage)
        {

            CommandType = CommandType.Text;

            baseCommand.Parameters.AddWithValue("@Id", Id);
            baseCommand.Parameters.AddWithValue("@ErrorMessage", ErrorMessage);
            baseCommand.Parameters.AddWithValue("@Value", Value);
            
            // This form matches on id alone, so it replaces sdIncidentFK whatever its current
            // value; the error text is likewise cut to 255 characters.
            BaseSqlStatement = @"UPDATE kasadmin.sdEmailIncident SET sdIncidentFK=@Value, errorMsg=SUBSTRING(@ErrorMessage,0,256) WHERE id=@Id";

        }
    }
}

/*
 * Updates a queued row of kasadmin.sdEmailIncident in one of three ways: linking it to an
 * incident, recording an error with a status, or overwriting the incident key and error text. The
 * constructor is chosen by argument types, and UpdateTicRequest carries the same three statements
 * against the same table.
 */
using System.Data;
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class UpdateQueuedTicketRequest : NonQueryCommand
    {


        public UpdateQueuedTicketRequest(string Id, string strref, decimal Fk)
        {


            baseCommand.Parameters.AddWithValue("@Id", Id);
            baseCommand.Parameters.AddWithValue("@strref", strref);
            baseCommand.Parameters.AddWithValue("@Fk", Fk);

            // The guard on sdIncidentFK=-1 and the ref makes the link apply once: a second call
            // after success matches no row.
            BaseSqlStatement = @"UPDATE kasadmin.sdEmailIncident SET sdIncidentFK=@Fk WHERE id=@Id AND sdIncidentFK=-1 and sdIncidentRef=@strref";


        }

        public UpdateQueuedTicketRequest(bool bVal, string Id, string ErrorMsg, string strref)
        {


            baseCommand.Parameters.AddWithValue("@Id", Id);
            baseCommand.Parameters.AddWithValue("@ErrorMsg", ErrorMsg);
            baseCommand.Parameters.AddWithValue("@strref", strref);
            // bVal true sets Status 1 and false sets Status 0; either way only rows whose
            // sdIncidentFK is still negative are touched, and the error text is cut to 255
            // characters.
            if (bVal)
            {

                BaseSqlStatement = @"UPDATE kasadmin.sdEmailIncident SET  errorMsg=SUBSTRING(@ErrorMsg,0,256), Status = 1 WHERE sdIncidentFK<0 and id=@Id AND sdIncidentRef=@strref";
            }
            else
            {

                BaseSqlStatement = @"UPDATE kasadmin.sdEmailIncident SET  errorMsg=SUBSTRING(@ErrorMsg,0,256), Status = 0 WHERE sdIncidentFK<0 and id=@Id AND sdIncidentRef=@strref";

            }

        }

        public UpdateQueuedTicketRequest(string Id, string Value, string ErrorMessage)
        {

            CommandType = CommandType.Text;

            baseCommand.Parameters.AddWithValue("@Id", Id);
            baseCommand.Parameters.AddWithValue("@ErrorMessage", ErrorMessage);
            baseCommand.Parameters.AddWithValue("@Value", Value);

            BaseSqlStatement = @"UPDATE kasadmin.sdEmailIncident SET sdIncidentFK=@Value, errorMsg=SUBSTRING(@ErrorMessage,0,256) WHERE id=@Id";

        }
    }
}

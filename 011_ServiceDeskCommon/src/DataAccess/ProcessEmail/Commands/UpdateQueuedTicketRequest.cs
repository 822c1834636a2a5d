/*
 * Three constructors update one QueuedTicketRequest row by ID. One records the created incident's
 * ref and FK. One records a failure by decrementing the FK and saving the error text. One sets the
 * FK directly, or to NULL, along with the error text.
 */
using System;

using Pridavex.AppFoundation.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class UpdateQueuedTicketRequest : Pridavex.AppFoundation.Data.NonQueryCommand
    {
        public UpdateQueuedTicketRequest(String Id, String strref, decimal fk) : base()
        {
            // add parameters to the data command
            baseCommand.Parameters.AddWithValue("@ID", Id);
            baseCommand.Parameters.AddWithValue("@sdIncidentRef", strref);
            baseCommand.Parameters.AddWithValue("@sdIncidentFk", fk);


            BaseSqlStatement = "UPDATE [jaldetro].[QueuedTicketRequest] SET sdIncidentRef=@sdIncidentRef, sdIncidentFK=@sdIncidentFK";

            BaseWhereSqlStatement = "ID=@ID";
        }

        public UpdateQueuedTicketRequest(bool bVal, String Id, String ErrorMsg, String strref)
            : base()
        {
            // add parameters to the data command
            baseCommand.Parameters.AddWithValue("@ID", Id);
            baseCommand.Parameters.AddWithValue("@sdIncidentRef", strref);
            // ErrorMsg is cut to its first 500 characters in SQL, so longer text never reaches the
            // column whole.
            baseCommand.Parameters.AddWithValue("@ErrorMsg", ErrorMsg);


            // Each failure lowers sdIncidentFK by one, starting from -94 when it is NULL: the
            // first failure stores -95 and the next -96. A negative FK therefore counts failed
            // attempts.
            BaseSqlStatement = "UPDATE [jaldetro].[QueuedTicketRequest] SET sdIncidentFK=ISNULL(sdIncidentFK, -94) -1, ErrorMsg = LEFT(@ErrorMsg,500), sdIncidentRef=@sdIncidentRef";

            BaseWhereSqlStatement = "ID=@ID";
        }

        public UpdateQueuedTicketRequest(String Id, String Value, String ErrorMsg)
            : base()
        {
            // add parameters to the data command
            baseCommand.Parameters.AddWithValue("@ID", Id);
            baseCommand.Parameters.AddWithValue("@ErrorMsg", ErrorMsg);

            // A null or empty Value is sent as DBNull, which clears sdIncidentFK to NULL.
            if (Value.IsNullOrEmpty())
                baseCommand.Parameters.AddWithValue("@Value", DBNull.Value);
            else
                baseCommand.Parameters.AddWithValue("@Value", Value);

            BaseSqlStatement = "UPDATE [jaldetro].[QueuedTicketRequest] SET sdIncidentFK=@Value, ErrorMsg = LEFT(@ErrorMsg,500)";

            BaseWhereSqlStatement = "ID=@ID";
        }
    }
}

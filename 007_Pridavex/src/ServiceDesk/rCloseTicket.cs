using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Xml.Serialization;

using Hermes;
using Pridavex.Application;
using Pridavex.Model.ServiceDesk;
using ServiceDesk.Common;

namespace Pridavex.ServiceDesk
{

	/// <summary>
	/// Request object
	/// </summary>
	[Serializable()]
	[DebuggerStepThrough()]
	[System.ComponentModel.DesignerCategory("code")]
	[XmlType(Namespace="http://www.pridavex.com/vsa/2009/05/ServiceDesk/Internal")]
	[XmlRoot(Namespace="http://www.pridavex.com/vsa/2009/05/ServiceDesk/Internal", IsNullable=false)]
	public class CloseTicketRequest {

		public string TicketRequestID;

		public string CloseNote;

        public int AdminID;
    }

    /// <summary>
    /// Closes an existing incident, and sets its status on the Service Desk to 'closed'.
    /// </summary>
    public class rCloseTicket : GenericPluginBase 
    {
		/// <summary>
		/// The request object for CloseTicket.
		/// </summary>
		private CloseTicketRequest request;

		/// <summary>
		/// Constructs a new rCloseTicket Object.
		/// </summary>
		/// <param name="caller">The plugin that instantiated rCloseTicket object.</param>
		public rCloseTicket(TransactionPluginBase caller)
			: base(caller)
		{
		}

		/// <summary>
		/// Deserializes the CloseTicketRequest object from the XML Data Containter received from the 
		/// client.
		/// </summary>
		/// <returns>The deserialized CloseTicketRequestObject</returns>
		protected override object DeserializeRequest()
		{
            request = Deserialize<CloseTicketRequest>();
			return request;
        }

        /// <summary>
        /// Closes a ticket with a note.
        /// </summary>
        /// <param name="request">The request object</param>
        /// <returns>true if successful, false otherwise</returns>
        public bool closeTicket(CloseTicketRequest request)
        {
            string ticketId = null;

            try
            {
                rGetIncident getTicketPlugin = new rGetIncident(this);

                ADODataManager.AddParameter("@ticRequestID", SqlDbType.Decimal, ParameterDirection.Input, 26, request.TicketRequestID);
                object qResult = ADODataManager.ExecuteScalar("SELECT ticId from [dbo].[ticRequestTicket] WHERE ticRequestFK=@ticRequestID", CommandType.Text);
                // No matching row and a NULL ticId are both treated as an invalid request number.
                if (qResult == null || qResult == DBNull.Value)
                    throw new ApplicationException(string.Format("Invalid ticRequestID {0} passed to CloseTicket", request.TicketRequestID));
                // This cast assumes ticId comes back as a string; any other type throws and is
                // reported through the catch block.
                ticketId = (string)qResult;

                Incident ticket = getTicketPlugin.GetIncident(ticketId, true);

                if (ticket == null)
                {
                    CommonFunctions.LogWarn(PartitionID, "The ticket {0} could not be located.  It may have been deleted.", ticketId);
                    return false;
                }
                string statusRef = string.Empty, statusCode = null;
                // The first status whose ref ends with "Closed" or whose value is exactly "Closed"
                // is taken, so definition order decides which one is used when several match.
                foreach (RefItem status in ticket.ServiceDeskDefinition.Status)
                {
                    if (status.@ref.EndsWith("Closed") || status.Value.Equals("Closed"))
                    {
                        statusRef = status.@ref;
                        statusCode = status.Value;
                        break;
                    }
                }
                // An empty ref here means no status matched, and the ticket cannot be closed
                // without one.
                if (statusRef.Length == 0)
                    throw new ApplicationException(string.Format("Unable to locate Closed Status for  {0} passed to CloseTicket", ticket.IncidentNumber));

                // A ticket that is already closed is left untouched and no extra note is added,
                // yet the call still returns true. The ticket's status is its code, as is the
                // closed status's value.
                if (ticket.Status != statusCode)
                {


                    Note[] Notes = new Note[(ticket.Notes == null ? 0 : ticket.Notes.Length) + 1];
                    Note newNote = new Note();

                    newNote.Text = request.CloseNote;

                    // Existing notes are shifted up by one so the closing note sits at index 0,
                    // making it the newest note on the ticket.
                    if (ticket.Notes != null)
                        ticket.Notes.CopyTo(Notes, 1);
                    Notes[0] = newNote;
                    ticket.Notes = Notes;
                    ticket.Status = statusRef;
                    // The desk name is copied from the ticket's own definition before the ticket
                    // is saved.
                    ticket.ServiceDeskName = ticket.ServiceDeskDefinition.Name;
                    bool timeout;
                    rUpdateIncident updateTicketPlugin = new rUpdateIncident(this);
                    updateTicketPlugin.UpdateIncident(ticket, out timeout);
                }
                return true;
            }
            catch (Exception ex)
            {
                // ticketId is still null when the failure happened before the lookup succeeded, so
                // the message leaves out the id.
                if (ticketId == null)
                    AddSystemError("Failed to close ticket : " + ex,GetType().FullName);
                else
                    AddSystemError("Failed to close ticket " + ticketId + " : " + ex,GetType().FullName);
                return false;
            }
            finally
            {
                // The request is logged on every path, whether the ticket was closed, not found,
                // skipped or failed.
                LogRequestResponse(request, null);
            }
        }

        /// <summary>
        /// Called in the base class to process the request and build the response.
        /// </summary>
        /// <returns>Response data</returns>
        public override bool Process()
        {
            // request is only set by DeserializeRequest, so that must run before Process.
            return closeTicket(request);
        } // end of Process
	}
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using Hermes;
using Pridavex.Model.ServiceDesk;

namespace Pridavex.ServiceDesk.Web
{
    /// <summary>
    /// Base of the ticket pages. A request names its signed-in session (SessionID) and the ticket
    /// (IncidentNumber); the ticket is loaded from the service desk API (rGetIncident, with its notes and desk
    /// definition) into the ticket state, which is kept in the ASP.NET session until another ticket is asked for.
    /// </summary>
    public class TicketPage : System.Web.UI.Page
    {
        private const string StateKey = "TicketState";

        private readonly List<string> messages = new List<string>();
        private hermesHeader hermesHeader;
        private TicketState ticketState;

        public DateTime PreInitTime { get; private set; }

        /// <summary>The page's messages (errors of the service desk API), or null when there are none.</summary>
        public string[] Messages
        {
            get { return messages.Count == 0 ? null : messages.ToArray(); }
        }

        public void AddMessage(string message)
        {
            messages.Add(HttpUtility.HtmlEncode(message) + "<br/>");
        }

        /// <summary>A request without a signed-in session is refused (403).</summary>
        protected override void OnPreInit(EventArgs e)
        {
            PreInitTime = DateTime.Now;
            decimal sessionId;
            if (decimal.TryParse(Request["SessionID"], NumberStyles.Number, CultureInfo.InvariantCulture, out sessionId))
                hermesHeader = AppSession.GetHeader(sessionId);
            if (hermesHeader == null)
            {
                Response.StatusCode = 403;
                Response.Write("The session is not signed in.");
                Response.End();
            }
            base.OnPreInit(e);
        }

        /// <summary>The header of the request's signed-in session.</summary>
        public hermesHeader HermesHeader
        {
            get { return hermesHeader; }
        }

        /// <summary>The state of the requested ticket: the session's, or else the ticket newly loaded.</summary>
        public TicketState TicketState
        {
            get
            {
                if (ticketState == null)
                {
                    string incidentNumber = Request["IncidentNumber"];
                    var kept = Session[StateKey] as TicketState;
                    if (kept != null && kept.CurrentIncident != null && (string.IsNullOrEmpty(incidentNumber) || kept.CurrentIncident.IncidentNumber == incidentNumber))
                    {
                        ticketState = kept;
                    }
                    else
                    {
                        Incident incident = LoadIncident(incidentNumber);
                        ticketState = new TicketState
                        {
                            CurrentIncident = incident,
                            WorkingNotes = incident.Notes == null ? new List<Note>() : incident.Notes.ToList(),
                        };
                        SaveTicketState();
                    }
                }
                return ticketState;
            }
        }

        /// <summary>Keeps the ticket state for the session's next request.</summary>
        public void SaveTicketState()
        {
            Session[StateKey] = ticketState;
        }

        /// <summary>Forgets the kept state: the next request loads the ticket anew.</summary>
        public void ClearTicketState()
        {
            Session.Remove(StateKey);
            ticketState = null;
        }

        /// <summary>A time as the session's user reads it (the platform's plug-in formatting, through PluginProxy).</summary>
        public string FormatDateTime(DateTime when)
        {
            return new PluginProxy(HermesHeader).FormatDateTime(when);
        }

        private Incident LoadIncident(string incidentNumber)
        {
            var request = new GetIncidentRequest
            {
                IncidentNumber = incidentNumber,
                IncludeNotes = true,
                IncludeNotesSpecified = true,
                IncludeDefinition = true,
                IncludeDefinitionSpecified = true,
            };
            string data = SendMessage(Util.SerializeObject(request), "rGetIncident");
            if (string.IsNullOrEmpty(data))
                throw new HttpException(404, string.Format("Ticket '{0}' was not found.", incidentNumber));
            return (Incident)Util.DeSerializeObject(data, typeof(Incident));
        }

        /// <summary>Sends the data to the service desk API's class under the session's header; returns the response
        /// data, and throws the API's error.</summary>
        protected string SendMessage(string data, string className)
        {
            hermes message = MessageBus.Send(MessageBus.Create(HermesHeader, data, "ServiceDeskApi", "Pridavex.ServiceDesk.Core", className));
            response response = message.MTTransaction.Response;
            if (response.errors != null && response.errors.SysError != null)
                throw new InvalidOperationException(response.errors.SysError.Message);
            return response.Data;
        }
    }
}

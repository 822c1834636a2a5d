using System;
using System.Collections.Generic;
using System.Web.UI;
using Hermes;
using Pridavex.Model.ServiceDesk;
using Pridavex.ServiceDesk.Web.Controls;

namespace Pridavex.ServiceDesk.Web
{
    /// <summary>
    /// The ticket page: the ticket's fields, its custom field inputs, its promised date and its notes. A request
    /// with a Command (HideOrShowNote, DeleteNote with Value "note&lt;id&gt;", LoadNotes) goes to the notes grid and
    /// answers with what the grid writes. Apply keeps the posted promised date in the ticket state; Save also sends the
    /// pending changes to the service desk API (rUpdateIncident) and loads the ticket anew.
    /// </summary>
    public class ShowTicket : TicketPage
    {
        protected NotesGrid notesGrid;
        protected CustomFields customFields;
        protected DateTimePicker promisedDate;
        protected Division ticketFields;

        private bool commandDone;

        public Incident Incident
        {
            get { return TicketState.CurrentIncident; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            string command = Request["Command"];
            if (!string.IsNullOrEmpty(command))
            {
                commandDone = notesGrid.ProcessCommand(command);
                return;
            }
            if (!IsPostBack && Incident.PromisedDateSpecified)
            {
                promisedDate.DateTime = Incident.PromisedDate;
            }
            ticketFields.DataBind();
        }

        protected void OnApply(object sender, EventArgs e)
        {
            if (IsValid)
                KeepPromisedDate();
        }

        protected void OnSave(object sender, EventArgs e)
        {
            if (!IsValid)
                return;
            KeepPromisedDate();
            var notes = new List<Note>();
            notesGrid.UpdateNotes(notes);
            var update = new Incident
            {
                ServiceDeskName = Incident.ServiceDeskName,
                IncidentNumber = Incident.IncidentNumber,
                Summary = Incident.Summary,
                PromisedDate = Incident.PromisedDate,
                PromisedDateSpecified = Incident.PromisedDateSpecified,
                Notes = notes.ToArray(),
            };
            customFields.UpdateIncident(update);
            try
            {
                SendMessage(Util.SerializeObject(update), "rUpdateIncident");
                ClearTicketState();
                Response.Redirect(Request.RawUrl, false);
            }
            catch (InvalidOperationException ex)
            {
                AddMessage(ex.Message);
            }
        }

        /// <summary>Keeps the posted promised date in the ticket state.</summary>
        private void KeepPromisedDate()
        {
            DateTime? promised = promisedDate.DateTime;
            Incident.PromisedDate = promised ?? DateTime.MinValue;
            Incident.PromisedDateSpecified = promised.HasValue;
            SaveTicketState();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!commandDone)
                base.Render(writer);
        }
    }
}

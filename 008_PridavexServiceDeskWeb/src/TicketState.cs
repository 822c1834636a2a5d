using System;
using System.Collections.Generic;
using Pridavex.Model.ServiceDesk;

namespace Pridavex.ServiceDesk.Web
{
    /// <summary>
    /// The ticket a page works on, kept between its requests: the ticket as loaded, its notes, and the pending
    /// note changes (ids of notes to hide or show, and to delete) until the ticket is saved.
    /// </summary>
    [Serializable]
    public class TicketState
    {
        public Incident CurrentIncident { get; set; }

        public List<Note> WorkingNotes { get; set; }

        public List<decimal> NotesToHide { get; set; }

        public List<decimal> NotesToDelete { get; set; }
    }
}

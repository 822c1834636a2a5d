/*
 * Sets up the incident editor for the "Go to a Ticket" locate mode. On top of the base session
 * setup it clears the selected incidents, switches to EditLocate and stores a fixed locate marker
 * on the host. Saving is left to the base editor, and the window title follows the current edit
 * mode.
 */
using System;
using Pridavex.Model.CoreModels;
using Pridavex.ServiceDesk.Web;


namespace Pridavex.ServiceDesk
{
	public class IncidentEntryCoreLocate : IncidentEntryCoreEdit
	{
		public IncidentEntryCoreLocate(IIncidentHost host)
			: base(host)
		{
		}

		public override void CreateSessionData()
		{
			// Base setup runs first, so the assignments below take effect after it and replace
			// anything it set.
			base.CreateSessionData();

			SessionData.SelectedIncidents = null;
			SessionData.EditMode = EditMode.EditLocate;
			host.HermesPrivateSession = "||SD=FromLocate";
		}

		/// <summary>
		/// Returns the selected tickets we are working on.
		/// </summary>
		protected override String[] SelectedTickets
		{
			get
			{
				return null;
			}
		}

		protected override bool WriteTransaction(IIncidentHost host, bool close, out bool ticketDeleted)
		{
			return base.WriteTransaction(host, close, out ticketDeleted);
		}

		public override string WindowTitle
		{
			get
			{
				if (SessionData == null)
					return null;
				if (SessionData.EditMode == EditMode.EditLocate)
					return "Go to a Ticket";
				else if (SessionData.EditMode == EditMode.Edit)
					return string.Format(GetMessage("EditTicketWindowTitle"), SessionData.sIncidentNo);
				else
					return string.Format(GetMessage("ViewTicketWindowTitle"), SessionData.sIncidentNo);
			}
		}
	}
}

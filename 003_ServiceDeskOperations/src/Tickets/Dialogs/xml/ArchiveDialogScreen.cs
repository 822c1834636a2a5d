/*
 * Archives the tickets marked in the tickets grid. It rebuilds the grid from the tickets page's
 * stored filter-bar state and the marked objects, stores the result as "chosenFromArchive", then
 * chains to rIncidentArchive.
 */
using System;
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.Desks;
using ServiceDesk.Common.DataAccess.Tickets;
using ServiceDesk.ContextFilters.enums;

namespace ServiceDesk.Operations.Tickets.Dialogs.xml
{
	public class ArchiveDialogScreen : WindowlessControllerDialog
	{
        /// <summary>
        /// getChosenRecords runs first; if it throws, no chained response is set and the error is
        /// reported.
        /// </summary>
        [InteractionControllerHandler("archive", KS_REQUEST_ACTION_CMD_TYPES.INSERT)]
        private void HandleArchive()
		{
			try
			{
			    getChosenRecords();

                SetInteractionResponseAsChained("MaintServDesk", "MaintServDesk", "rIncidentArchive");
			}
			catch (Exception ex)
			{
				AddSystemError(ex);
			}
		}

	    private void getChosenRecords()
	    {
	        string viewIdChosen = "";
	        string searchElement = "";
	        string servicedeskChosen = "";
	        string ticketIdChosen = "";

            DesksDataProvider.GetLastFilterBarValues(AdminId, HermesHeader.agentGuid, PartitionId, PageTypes.TicketsContextScreen, out viewIdChosen, out ticketIdChosen, out searchElement, out servicedeskChosen);

            var marked = MarkedObjects.Find("sbo_SDIncidents_List");

	        // Passes the marked objects instead of a data request, and the scope name without
	        // lowercasing.
	        DataObject incidents = TicketsDataProvider.GetTicketGrid(marked, viewIdChosen,
	            PartitionId, HermesHeader.AdminID, HermesHeader.ScopeID, HermesHeader.ScopeName,
	            HermesHeader.RoleID, HermesHeader.PartnerUserId, 0, ticketIdChosen.ToDecimal(), searchElement, 0, HermesHeader.RoleName, HermesHeader.AppSessionId, false, HermesHeader.RoleName);

	       InteractiveObjects.Add("chosenFromArchive", incidents);
        }
    }
}

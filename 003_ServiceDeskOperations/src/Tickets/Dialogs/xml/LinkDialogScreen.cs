/*
 * Handles "link_incidents" by building a grid of the marked tickets, storing it under
 * "chosenFromLink" and chaining to "rIncidentMultiLink". getChosenRecords must run first so the
 * grid exists when the chained response is set. It takes the search results' marks and saved
 * values when the request comes from "SearchIncidents", and the incidents list's otherwise.
 * Exceptions are reported through AddSystemError.
 */
using System;
using System.Linq;
using Pridavex.Model.Interaction;
using Pridavex.AppFoundation.Presentation;
using Pridavex.AppFoundation.Common;
using ServiceDesk.Common.DataAccess.Tickets;
using ServiceDesk.Common.DataAccess.Desks;

namespace ServiceDesk.Operations.Tickets.Dialogs.xml
{
    public class LinkDialogScreen : WindowlessControllerDialog
    {
        /// <summary>
        /// Handle the link action and pass the chosen records on to the chained view
        /// </summary>
        [InteractionControllerHandler("link_incidents", KS_REQUEST_ACTION_CMD_TYPES.EXECUTE)]
        void HandleLink()
        {
            try
            {
                getChosenRecords();
                SetInteractionResponseAsChained("MaintServDesk", "MaintServDesk", "rIncidentMultiLink");
            }
            catch (Exception ex)
            {
                AddSystemError(ex);
            }
        }

        // get the last menu settings from the db to pass to the controller
        private void getChosenRecords()
        {
            string menuId = "";
            string deskId = "";
            string sortField = "";
            string sortDir = "";
            ServiceDesk.ContextFilters.enums.PageTypes pageType = ServiceDesk.ContextFilters.enums.PageTypes.incidents;
            MarkedObject marked = MarkedObjects.Find("sbo_SDIncidents_List");
            bool fromKbTab = false;
            bool fromSearch = false;
            // The search path reads the search page's saved values, takes the "SearchIncidents"
            // marks and sets both GetTicketGrid flags to true. The other path keeps the incidents
            // page defaults.
            if (this.InteractionRequest.activeObjectName == "SearchIncidents")
            {
                pageType = ServiceDesk.ContextFilters.enums.PageTypes.search;
                DesksDataProvider.GetLastFilterBarValues(this.AdminId, hermes.HermesHeader.agentGuid, this.PartitionId, pageType, out menuId, out deskId, out sortField, out sortDir);
                marked = MarkedObjects.Find("SearchIncidents");
                // On the search path the saved menu id is discarded, so GetTicketGrid gets an
                // empty menu id.
                menuId = "";
                fromKbTab = true;
                fromSearch = true;
            }
            else
            {
                DesksDataProvider.GetLastFilterBarValues(this.AdminId, hermes.HermesHeader.agentGuid, this.PartitionId, pageType, out menuId, out deskId, out sortField, out sortDir);
            }
            // The desk id string is converted with ToDecimal and passed with the saved sort field
            // and the session header values.
            DataObject chosenIncidents = TicketsDataProvider.GetTicketGrid(marked, menuId, this.PartitionId, hermes.HermesHeader.AdminID, hermes.HermesHeader.ScopeID, hermes.HermesHeader.ScopeName, hermes.HermesHeader.RoleID,
                hermes.HermesHeader.PartnerUserId, 0, deskId.ToDecimal(), sortField, 0, hermes.HermesHeader.RoleName, hermes.HermesHeader.AppSessionId, fromKbTab, hermes.HermesHeader.RoleName, fromSearch);
            // Stored under the key later steps use to find the tickets to link.
            this.InteractiveObjects.Add("chosenFromLink", chosenIncidents);
        }

    }
}

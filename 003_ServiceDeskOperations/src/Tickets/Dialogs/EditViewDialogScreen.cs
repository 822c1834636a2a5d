/*
 * Serves the "Edit" and "View" execute requests for marked tickets. It stores them as a grid under
 * "chosenFromContextScreen" and then chains to "rIncidentEdit" or "rIncidentView". For requests
 * from the search results, both handlers first call hasMarkedIncidentsFromMultipleDesks. When the
 * marks span more than one service desk, they answer with a translated error instead of chaining.
 * getChosenRecords reads the user's saved filter bar values and builds the grid with
 * GetTicketGrid, and exceptions in either handler are reported through AddSystemError.
 */
using System;
using System.Linq;
using Pridavex.Model.Interaction;
using Pridavex.AppFoundation.Presentation;
using Pridavex.AppFoundation.Common;
using ServiceDesk.Common.DataAccess.Tickets;
using ServiceDesk.Common.DataAccess.Desks;

namespace ServiceDesk.Operations.Tickets.Dialogs
{
    public class EditViewDialogScreen : WindowlessControllerDialog
    {
        /// <summary>
        /// Handle the edit action and pass the chosen records on to the chained view
        /// </summary>
        [InteractionControllerHandler("Edit", KS_REQUEST_ACTION_CMD_TYPES.EXECUTE)]
        void HandleEdit()
        {
            try
            {

                // Only search requests get the desk check, and because of && the database count
                // runs only for them; marks from the incidents list go straight to building the
                // grid.
                if (this.InteractionRequest.activeObjectName == "SearchIncidents" && hasMarkedIncidentsFromMultipleDesks("SearchIncidents"))
                {
                    
                    this.SetInteractionResponse(Pridavex.Model.Interaction.KS_RESPONSE_CODES.ERROR, this.TranslateValue("All selected Incidents must be part of the same Service Desk"));
                }
                else
                {
                    // Must run before the chained response so the grid is already in
                    // InteractiveObjects.
                    getChosenRecords();
                    SetInteractionResponseAsChained("MaintServDesk", "MaintServDesk", "rIncidentEdit");

                }
            }
            catch (Exception ex)
            {
                AddSystemError(ex);
            }
        }

                /// <summary>
        /// Handle the view action and pass the chosen records on to the chained view
        /// </summary>
        [InteractionControllerHandler("View", KS_REQUEST_ACTION_CMD_TYPES.EXECUTE)]
        void HandleView()
        {
            try
            {
                // The View handler applies the same single-desk rule as Edit, with the same
                // translated message.
                if (this.InteractionRequest.activeObjectName == "SearchIncidents" && hasMarkedIncidentsFromMultipleDesks("SearchIncidents"))
                {
                    
                    this.SetInteractionResponse(Pridavex.Model.Interaction.KS_RESPONSE_CODES.ERROR, this.TranslateValue("All selected Incidents must be part of the same Service Desk"));
                }
                else
                {
                    getChosenRecords();
                    SetInteractionResponseAsChained("MaintServDesk", "MaintServDesk", "rIncidentView");
                }
            }
            catch (Exception ex)
            {
                AddSystemError(ex);
            }

        }

              // see if any of the marked incidents have different service desks
        private bool hasMarkedIncidentsFromMultipleDesks(string markedObjectName)
        {
            Pridavex.Model.Interaction.MarkedObject markedObject = MarkedObjects.Find(markedObjectName);
            // A missing mark counts as not mixed. Otherwise a desk count of 2 or more returns
            // true, and a count of 0 or 1 returns false.
            if(markedObject != null && TicketsDataProvider.GetCountOfServiceDesksForTicketList(markedObject, this.PartitionId) > 1)
            {
                return true;
            }
            return false;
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
            // Search requests use the search page's saved values and the "SearchIncidents" marks
            // and set both GetTicketGrid flags to true. Other requests keep the incidents page and
            // "sbo_SDIncidents_List", with both flags false.
            if (this.InteractionRequest.activeObjectName == "SearchIncidents")
            {
                pageType = ServiceDesk.ContextFilters.enums.PageTypes.search;
                DesksDataProvider.GetLastFilterBarValues(this.AdminId, hermes.HermesHeader.agentGuid, this.PartitionId, pageType, out menuId, out deskId, out sortField, out sortDir);
                marked = MarkedObjects.Find("SearchIncidents");
                // The saved menu id is discarded on the search path, so the grid lookup gets an
                // empty menu id.
                menuId = "";
                fromKbTab = true;
                fromSearch = true;
            }
            else
            {
                DesksDataProvider.GetLastFilterBarValues(this.AdminId, hermes.HermesHeader.agentGuid, this.PartitionId, pageType, out menuId, out deskId, out sortField, out sortDir);
            }
            // Starts as an empty DataObject so that when no mark is found, an object is still
            // stored under the key and GetTicketGrid is not called.
            DataObject chosenIncidents = new DataObject();
            if( marked != null )
            {
                chosenIncidents = TicketsDataProvider.GetTicketGrid(marked, menuId, this.PartitionId, hermes.HermesHeader.AdminID, hermes.HermesHeader.ScopeID, hermes.HermesHeader.ScopeName, hermes.HermesHeader.RoleID,
                    hermes.HermesHeader.PartnerUserId, 0, deskId.ToDecimal(), sortField, 0, hermes.HermesHeader.RoleName, hermes.HermesHeader.AppSessionId, fromKbTab, hermes.HermesHeader.RoleName, fromSearch);
            }
            
            // Both Edit and View store their grid under this single key.
            this.InteractiveObjects.Add("chosenFromContextScreen", chosenIncidents);
        }


    }


}

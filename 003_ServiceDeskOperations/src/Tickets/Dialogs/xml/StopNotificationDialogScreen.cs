/*
 * Handles "stop_notification" by building a grid of the tickets marked in "sbo_SDIncidents_List",
 * storing it under "chosenFromStop" and chaining to "rIncidentStopNotification". getChosenRecords
 * runs before the chained response so the grid is in place first. Exceptions are reported through
 * AddSystemError.
 */
using System;
using Pridavex.Model.Interaction;
using Pridavex.AppFoundation.Presentation;
using Pridavex.AppFoundation.Common;
using ServiceDesk.Common.DataAccess.Tickets;
using ServiceDesk.Common.DataAccess.Desks;

namespace ServiceDesk.Operations.Tickets.Dialogs.xml
{

    public class StopNotificationDialogScreen : WindowlessControllerDialog
    {
        [InteractionControllerHandler("stop_notification", KS_REQUEST_ACTION_CMD_TYPES.EXECUTE)]
        void HandleStopNotification()
        {
            try
            {
                getChosenRecords();
                SetInteractionResponseAsChained("MaintServDesk", "MaintServDesk", "rIncidentStopNotification");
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
            // Unlike the search-aware dialogs, this always uses the incidents page's saved values
            // and the list marks, and both GetTicketGrid flags are false.
            DesksDataProvider.GetLastFilterBarValues(this.AdminId, hermes.HermesHeader.agentGuid, this.PartitionId, ServiceDesk.ContextFilters.enums.PageTypes.incidents, out menuId, out deskId, out sortField, out sortDir);
            DataObject chosenIncidents = TicketsDataProvider.GetTicketGrid(MarkedObjects.Find("sbo_SDIncidents_List"), menuId, this.PartitionId, hermes.HermesHeader.AdminID, hermes.HermesHeader.ScopeID, hermes.HermesHeader.ScopeName, hermes.HermesHeader.RoleID,
                hermes.HermesHeader.PartnerUserId, 0, deskId.ToDecimal(), sortField, 0, hermes.HermesHeader.RoleName, hermes.HermesHeader.AppSessionId, false , hermes.HermesHeader.RoleName, false);
            // Stored under the key later steps use to find the tickets.
            this.InteractiveObjects.Add("chosenFromStop", chosenIncidents);
        }



    }


}

/*
 * Handles "removehtml" by taking the first id of the first marked object and updating that ticket
 * through UpdateTicketRemoveHtml. It then writes an application log entry for the same ticket.
 * Exceptions from the lookup, the update or the log write are reported through AddSystemError.
 */
using System;
using Pridavex.AppFoundation.Presentation;
using Pridavex.Model.Interaction;

using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;

using System.Web;
using System.Web.Security;
using ServiceDesk.Common.DataAccess.Tickets;
using ServiceDesk.Common;

namespace ServiceDesk.Operations.Tickets.Dialogs.xml
{
    public class RemoveHtmlDialogScreen
    : WindowlessControllerDialog
    {
                        /// <summary>
                        /// Handle the remove HTML request for the marked ticket
                        /// </summary>
        [InteractionControllerHandler("removehtml", KS_REQUEST_ACTION_CMD_TYPES.EXECUTE)]
        void HandleRemoveHtml()
        {
            try
            {
                RemoveHTMLfromTicket();
            }
            catch (Exception ex)
            {
                AddSystemError(ex);
            }
        }

        private void RemoveHTMLfromTicket()
        {
            // Get the marked items from the KaGrid
            string ticketID = MarkedObjects[0].ID[0];
            TicketsDataProvider.UpdateTicketRemoveHtml(ticketID, PartitionId);
            // The log entry is written after the update, so it is skipped when the update throws.
            CommonFunctions.saveToAppLog(ServiceDesk.Common.enums.eAppLogEventId.DeleteTicket, PartitionId, hermes.HermesHeader.langId, hermes.HermesHeader.UserName, ServiceDesk.Common.enums.LoggingTypes.Ticket.ToString(), ticketID, ServiceDesk.Common.enums.LoggingActions.Deleted);
        }
    }
}

/*
 * Shows the grid that the group update handler stored under "chosenFromGroupUpdate", using the
 * dialog layout file set in the constructor. Dialog_Start renames the grid to
 * "ticketsBeingUpdatedGrid" and sets totalRecords to its DataRecord count, so three marked tickets
 * give 3. It adds the grid to the root record and only then runs the base start.
 */
using Pridavex.Model.Interaction;
using Pridavex.AppFoundation.Presentation;

using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;

namespace ServiceDesk.Operations.Tickets.Dialogs
{
    public class ListOfTicketsBeingUpdatedDialogScreen : DialogPage
    {
        public ListOfTicketsBeingUpdatedDialogScreen()
        {
            this.DialogFileName = @"ServiceDesk\Operations\Tickets\Dialogs\xml\ListOfTicketsBeingUpdatedDialogScreen.xml";
        }

        protected override void Dialog_Start()
        {

            DataObject ticketsBeingUpdated = this.InteractiveObjects.FindValue<DataObject>("chosenFromGroupUpdate");
            ticketsBeingUpdated.name = "ticketsBeingUpdatedGrid";
            ticketsBeingUpdated.totalRecords = ticketsBeingUpdated.DataRecord.Count;
            this.RootDataRecord.Add(ticketsBeingUpdated);

            base.Dialog_Start();
        }
    }
}

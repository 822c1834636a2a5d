namespace ServiceDesk.CommonConfiguration.Holidays.Dialogs {
    using Pridavex.AppFoundation.Common;
    using Pridavex.AppFoundation.Presentation;
    using Pridavex.Model.Interaction;
    using ServiceDesk.Common;

    /// <summary> Delete Holiday </summary>
    public class DeleteHoliday : WindowlessControllerDialog {

        /// <summary> Delete Handler.</summary>
        [InteractionControllerHandler("DelKHolidays", KS_REQUEST_ACTION_CMD_TYPES.KS_CMD_INIT_SCREEN)]
        private void HandleDelete() {
            try {
                // Wrap in try/catch handler to perform graceful error handling.
                string holiday = CommonFunctions.GetIdFromMarkedObjectString(this.MarkedObjects.Find("holidays"));

                //** Create instance for datamodel class and add record
                Common.Models.Holidays holidaysModel = new Common.Models.Holidays();
                holidaysModel.chosenRef = holiday;
                holidaysModel.partitionID = PartitionId;

                HolidaysManager holidaysManager = new HolidaysManager(holidaysModel);

                //** Call Delete
                holidaysManager.HandleDelete();

                // Success is set only after the delete returns; an exception skips it and goes to
                // the catch.
                this.SetInteractionResponse(KS_RESPONSE_CODES.KS_CODE_SUCCESS, true, true);
            }
            catch (System.Exception ex) {// Converts exceptions to a system error response and json message
                this.AddSystemError(ex);
            }
        }
    }
}

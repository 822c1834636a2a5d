namespace ServiceDesk.Administration.ResendTimeEntries.Dialogs
{
    using System;
    using Pridavex.AppFoundation.Common;
    using Pridavex.AppFoundation.Presentation;
    using Pridavex.Model.Interaction;

    /// <summary>
    /// This class is the Dialog Screen for Resend all Time Entries Dialog.
    /// </summary>
    public class ResendTimeEntriesDialogScreen : DialogPage
    {
        /// <summary>
        /// Initializes a new instance of the ResendTimeEntriesDialogScreen class.
        /// </summary>
        public ResendTimeEntriesDialogScreen()
        {
            this.DialogFileName = @"ServiceDesk\Administration\ResendTimeEntries\Dialogs\xml\ResendTimeEntriesDialogScreen.xml";
        }

        /// <summary>
        /// This method is called when the Dialog is invoked.
        /// </summary>
        protected override void Dialog_Start()
        {
            // Get input parameters
            var markedObjects = base.MarkedObjects;

            // Seeds the start date with today's date minus seven days, with the time cut to
            // midnight, before the base start runs.
            this.RootDataRecord.Add("DateTimeSinceWhenField", DateTime.Now.Date.AddDays(-7).ToString("dd-MMM-yy"));
            
            // Let the base class do whatever it needs to do for the Start
            base.Dialog_Start();
        }

        /// <summary>
        /// Handle Resend Time Entries interaction controller request.
        /// </summary>
        [InteractionControllerHandler("ResendTimeEntriesController", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_START)]
        [InteractionControllerHandler("ResendTimeEntriesController", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_CLOSE)]
        public void HandleResendTimeEntries()
        {
            try
            {
                // If the field is missing, the start date falls back to midnight seven days ago,
                // the same default seeded when the dialog opens.
                var dateTimeSinceWhenField = this.RootDataRecord.FindValue("DateTimeSinceWhenField", DateTime.Now.Date.AddDays(-7));
                
                // send one way message to KMAINT
                const string Module = "Pridavex.ServiceDesk.Core";
                const string Method = "RecreateTimeEntries";

                // The date is sent as text in MM/dd/yyyy form, while the field was seeded as
                // dd-MMM-yy, so a start of 10 March is sent as "03/10/2024". The call is one-way,
                // so no result or failure from the maintenance service comes back here.
                this.SendMessageOneWay(dateTimeSinceWhenField.ToString("MM/dd/yyyy"), "MaintServDesk", Module, Method);

                this.SetInteractionResponse(KS_RESPONSE_CODES.KS_RESPONSE_ACK, this.TranslateValue("Processing. Please wait."));
            }
            catch (Exception ex)
            {
                // Any failure while reading the date or sending is reported as a system error
                // instead of the acknowledgement.
                this.AddSystemError(ex);
            }
        }
    }
}

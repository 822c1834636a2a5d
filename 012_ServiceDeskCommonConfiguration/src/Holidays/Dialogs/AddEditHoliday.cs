/*
 * Runs one dialog for both adding and editing a holiday. On the first screen request, Dialog_Init
 * picks the mode from the controller name. Dialog_Return stores that mode in InteractiveObjects,
 * and Dialog_Init reads it back on later requests. In edit mode, Dialog_Start preloads the marked
 * holiday. HandleSave checks for a duplicate through HolidaysManager and saves only when the check
 * passes.
 */
namespace ServiceDesk.CommonConfiguration.Holidays.Dialogs {
    using Pridavex.AppFoundation.Common;
    using Pridavex.AppFoundation.Presentation;
    using Pridavex.Model.Interaction;
    using ServiceDesk.Common;
    using ServiceDesk.Common.Dialogs;

    // Inherits the base dialog functionality
    public class AddEditHoliday : AddEditDialog {
        // this supports a redirect from an add kholidays to a chg kholidays
        public const string EditControllerName = "chgkholidays";
        /// <summary>
        /// The match is a prefix test, so any controller not starting with this name, including
        /// "chgkholidays", opens in edit mode.
        /// </summary>
        public const string AddControllerName = "addkholidays";

        public AddEditHoliday() {
            this.DialogFileName = @"ServiceDesk\CommonConfiguration\Holidays\Dialogs\xml\AddEditHolidayDialogScreen.xml";
        }

        protected override void Dialog_Init() {
            base.Dialog_Init();

            //Determine our mode based on the screen command type 
            if (this.InteractionRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.KS_CMD_INIT_SCREEN) {
                // The controller name is lower-cased before the test, so differences in case still
                // match this lowercase constant.
                if ((this.InteractionRequest.activeController.ToLower().StartsWith(AddEditHoliday.AddControllerName))) {
                    this.Mode = AddEditMode.Add;
                }
                else {
                    this.Mode = AddEditMode.Edit;
                }
            }
            else {
                // The key is the type's full name plus "_Mode", the same key written in
                // Dialog_Return.
                this.Mode = this.InteractiveObjects.FindValue<AddEditMode>(this.GetType().FullName + "_Mode");
            }
        }

        protected override void Dialog_Start() {
            if (this.Mode == AddEditMode.Edit) {
                // The id of the holiday being edited comes from the marked "holidays" object.
                string holiday = CommonFunctions.GetIdFromMarkedObjectString(this.MarkedObjects.Find("holidays"));
                ServiceDesk.Common.DataAccess.Holidays.HolidaysDataProvider DataProvider = new ServiceDesk.Common.DataAccess.Holidays.HolidaysDataProvider();

                DataRecord row = DataProvider.SelectHoliday(holiday, this.PartitionId);
                // If no row is found, nothing is bound and the fields stay empty, but the
                // description is still locked below.
                if (row != null) {
                    // Add these values to the data record we're binding screen controls to
                    this.RootDataRecord.Add("chosenRef", holiday);
                    this.RootDataRecord.Add("description", row.FindValue<string>("rowDesc", ""));
                    // A stored row without a date shows today's date.
                    this.RootDataRecord.Add("holidayDate", row.FindValue<System.DateTime>("holidayDate", System.DateTime.Today));

                }

                // Find the description control
                ViewStringField description = this.Controls.Find<ViewStringField>("description");
                // The description is read-only when editing because HandleSaveEdit passes only the
                // ref, partition and date, so a changed description would not be saved.
                description.editable = false;
            }

            base.Dialog_Start();
        }

        protected override void Dialog_Return() {
            // Fall through to save our mode
            if ((this.Response != null) && (this.InteractionRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.KS_CMD_INIT_SCREEN)) {
                // The mode is stored only when answering the initial request, which lets
                // Dialog_Init recover it on later requests.
                this.InteractiveObjects.Add(this.GetType().FullName + "_Mode", this.Mode);
            }
            base.Dialog_Return();
        }

        [InteractionControllerHandler("Save", KS_REQUEST_ACTION_CMD_TYPES.KS_CMD_INVOKE_ACTION)]
        private void HandleSave() {
            try {// Wrap in try/catch handler to perform graceful error handling.
                // Get the root record
                string chosenHolidayRef = this.RootDataRecord.FindValue<string>("chosenRef");
                // A missing description gives null here, so Trim throws and the catch below
                // reports a system error.
                string chosenDescription = this.RootDataRecord.FindValue<string>("description").Trim();
                System.DateTime chosenHolidayDate = this.RootDataRecord.FindValue<System.DateTime>("holidayDate");

                // Create an instance of the Holidays Model            
                ServiceDesk.Common.Models.Holidays holidaysModel = new Common.Models.Holidays();
                holidaysModel.chosenRef = chosenHolidayRef;
                holidaysModel.chosenDescription = chosenDescription;
                holidaysModel.chosenHolidayDate = chosenHolidayDate;
                holidaysModel.partitionID = this.PartitionId;
                holidaysModel.tranID = hermes.HermesHeader.TranID;
                holidaysModel.effID = hermes.HermesHeader.EffectiveID;
                holidaysModel.id = this.GetKID();

                HolidaysManager holidaysManager = new HolidaysManager(holidaysModel);

                bool validationError = false;

                // Validate holidays
                if (this.Mode == AddEditMode.Edit) {
                    // Both checks return true for a duplicate. The edit check also passes the
                    // chosen ref, while the add check sends only description, date and partition.
                    validationError = holidaysManager.HandleValidationEdit();
                }
                else {
                    validationError = holidaysManager.HandleValidationAdd();
                }

                // If error return error message            
                if (validationError) {
                    DataObjectMessage message = new DataObjectMessage();

                    message.image = "ERROR";
                    message.text = this.TranslateValue("You cannot edit or add a holiday with the same name and date as an existing holiday.");
                    message.type = KS_MESSAGE_TYPES.KS_TYPE_ERROR;

                    this.RootDataObject.DataObjectMessages.Add(message);
                    // Nothing is saved on this path; the dialog answers with a validation error
                    // carrying the message.
                    this.SetInteractionResponse(KS_RESPONSE_CODES.KS_CODE_DIALOG_VALIDATION_ERROR, false, true);
                }
                else {
                    // Save holidays                
                    if (this.Mode == AddEditMode.Edit) {
                        holidaysManager.HandleSaveEdit();
                    } else {
                        // The add builds a ref from the year digits followed by the description.
                        // For example, "Boxing Day" in year YYYY gives "YYYYBoxing Day". If that
                        // ref is taken, it becomes "YYYYBoxing Day1", then "YYYYBoxing Day11",
                        // until it is unused.
                        holidaysManager.HandleSaveAdd();
                    }
                }

                holidaysManager = null;
                holidaysModel = null;
            }
            catch (System.Exception ex) {// Converts exceptions to a system error response and json message
                // Any exception from reading the record, validating or saving is turned into a
                // system error response.
                this.AddSystemError(ex);
            }
        }
    }
}

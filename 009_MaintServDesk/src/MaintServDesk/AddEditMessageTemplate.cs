/*
 * A dialog for adding or editing a message template. Dialog_Init picks Add or Edit mode on the
 * first request and reads it back on later ones. Dialog_Return stores the mode under a key built
 * from the type name. Dialog_Start copies an existing template into RootDataRecord in Edit mode
 * and sets the folder for images in the body editor. HandleSave then validates the form, rejects a
 * ref that another template already uses, cleans the body's attachments, and inserts or updates
 * the template before closing the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pridavex.Model.Interaction;
using Pridavex.AppFoundation.Common;
using Pridavex.Application;
using Hermes;
using Pridavex.AppFoundation.Presentation;
using ServiceDesk.Common;
using ServiceDesk.Common.Dialogs;
using ServiceDesk.Common.DataAccess.Templates.MessageTemplates;

namespace MaintServDesk
{
    /// <summary>
    /// Adding and Editing of Message Templates
    /// </summary>
    public class AddEditMessageTemplate : AddEditDialog
    {
        /// <summary>
        /// Both names are compared with the active controller after it is lower-cased, so they must
        /// stay lower case to match.
        /// </summary>
        public const string EditControllerName = "rchgtemplatenew";
        public const string AddControllerName = "raddtemplatenew";
        /// <summary>
        /// Image folder of the "body" rich text control, set in Dialog_Start and passed to
        /// CleanseAttachment on save; it stays null when the dialog has no "body" control.
        /// </summary>
        private string AttachmentDir;
        public AddEditMessageTemplate()
        {
            this.DialogFileName = @"SDMessageTemplates\AddEditMessageTemplatesDialogScreen.xml";
        }

        /// <summary>
        /// Mode has to be known before Dialog_Start runs. On the Initialize request it comes from
        /// the controller that opened the dialog; on later requests it is read back from the
        /// interactive object that Dialog_Return saved.
        /// </summary>
        protected override void Dialog_Init()
        {
            base.Dialog_Init();
            if (InteractionRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.Initialize)
            {
                switch (InteractionRequest.activeController.ToLower())
                {
                    // Any controller name other than the edit name, including the add name, falls
                    // into Add mode.
                    case AddEditMessageTemplate.AddControllerName:
                    default:
                        Mode = AddEditDialog.AddEditMode.Add;
                        break;

                    case AddEditMessageTemplate.EditControllerName:
                        Mode = AddEditDialog.AddEditMode.Edit;
                        break;
                }
            }
            else
            {
                // Get current values for Mode
                Mode = this.InteractiveObjects.FindValue<AddEditDialog.AddEditMode>(this.GetType().FullName + "_Mode");
            }
        }

        protected override void Dialog_Start()
        {
            if (this.Mode == AddEditDialog.AddEditMode.Edit)
            {
                // In Edit mode the template id comes from the "MessageTemplates" marked object
                // that the list screen set.
                MarkedObject ticket = MarkedObjects.Find("MessageTemplates");
                string id = CommonFunctions.GetIdFromMarkedObjectString(ticket);

                DataRecord dataRecord = MessageTemplatesDataProvider.GetMessageTemplate(id, PartitionId);
                if (dataRecord != null)
                {

                    // "originalref" keeps the ref as loaded, so HandleSave can tell whether the
                    // user changed it. The columns are renamed to the form field names that
                    // validation and save read. When no record is found, the form starts empty.
                    this.RootDataRecord.Add("id", dataRecord.FindValue("id", (decimal)0));
                    this.RootDataRecord.Add("ref", dataRecord.FindValue("ref", ""));
                    this.RootDataRecord.Add("originalref", dataRecord.FindValue("ref", ""));
                    this.RootDataRecord.Add("desc", dataRecord.FindValue("org_serv_desk_desc", ""));
                    this.RootDataRecord.Add("subject", dataRecord.FindValue("org_serv_desk_subj", ""));
                    this.RootDataRecord.Add("to_string", dataRecord.FindValue("org_serv_desk_to", ""));
                    this.RootDataRecord.Add("from_string", dataRecord.FindValue("org_serv_desk_from", ""));
                    this.RootDataRecord.Add("body", dataRecord.FindValue("org_serv_desk_body", ""));
                }
            }

            ViewRichTextField richText = this.Controls.Find<ViewRichTextField>("body");
            if (richText != null)
            {
                // The folder is per partition; for partition 7 it is
                // "ManagedFiles/ServiceDesk/7/MessageTemplates".
                this.AttachmentDir = richText.imageManagerFilePath = @"ManagedFiles/ServiceDesk/" + this.PartitionId.ToString() + @"/MessageTemplates";
            }

            base.Dialog_Start();
        }

        /// <summary>
        /// The mode is stored only on the Initialize request that has a response, under the same
        /// key that Dialog_Init reads on later requests of this dialog.
        /// </summary>
        protected override void Dialog_Return()
        {
            if(this.Response!=null)
            {
                if(this.InteractionRequest.commandType == KS_REQUEST_ACTION_CMD_TYPES.Initialize)
                {
                    this.InteractiveObjects.Add(this.GetType().FullName + "_Mode", this.Mode);
                }
            }
            base.Dialog_Return();
        }

        /// <summary>
        /// Body is not among the validated fields, so an empty body can be saved.
        /// </summary>
        [InteractionControllerHandler("Save")]
        void HandleSave()
        {
            try
            {
                // Fetch Values From Controls
                string sValue = this.RootDataRecord.FindValue("ref", "");

                // Validate Form Fields
                List<string> fieldNames = new List<string>();
                fieldNames.Add("ref");
                fieldNames.Add("desc");
                fieldNames.Add("subject");
                fieldNames.Add("to_string");
                fieldNames.Add("from_string");
                MetaObjectType metaObject = this.MetaObjects.Find("MessageTemplateForm");
                // On invalid fields an error message is added, the FORM_VALIDATION response is
                // set, and nothing is saved.
                if (!CommonFunctions.isFormFieldsValid(metaObject, this.RootDataRecord, fieldNames))
                {
                    string message = TranslateValue("There are invalid values");
                     DataObjectMessage msg = new DataObjectMessage { image = "ERROR", type = KS_MESSAGE_TYPES.ERROR, text = message };
                    this.RootDataObject.DataObjectMessages.Add(msg);
                    this.SetInteractionResponse(KS_RESPONSE_CODES.FORM_VALIDATION, false, true);
                    return;
                }


                DataRecord record = null;
                // In Add mode any existing template with this ref is a clash; in Edit mode only
                // a changed ref is checked, so saving under its own ref is allowed.
                if (this.Mode == AddEditDialog.AddEditMode.Add)
                {
                    record = MessageTemplatesDataProvider.GetMessageTemplate(sValue, PartitionId);
                }
                else
                {
                    string origIdx = this.RootDataRecord.FindValue("originalref", "");
                    if (origIdx != sValue)
                    {
                        record = MessageTemplatesDataProvider.GetMessageTemplate(sValue, PartitionId);
                    }
                }
                if (record != null)
                {
                    string message = TranslateValue("The ID you inputted has already been used. Please input another ID.");

                    DataObjectMessage msg = new DataObjectMessage { image = "ERROR", type = KS_MESSAGE_TYPES.ERROR, text = message };
                    this.RootDataObject.DataObjectMessages.Add(msg);
                    this.SetInteractionResponse(KS_RESPONSE_CODES.FORM_VALIDATION, false, true);
                    return;
                }

                // The "desc" field goes to the provider's first text argument and "subject" to the
                // later subject2 argument, in the order the insert and update calls take them.
                string subject = this.RootDataRecord.FindValue("desc", "");
                string subject2 = this.RootDataRecord.FindValue("subject", "");
                string to = this.RootDataRecord.FindValue("to_string", "");
                string from = this.RootDataRecord.FindValue("from_string", "");
                string body = this.RootDataRecord.FindValue("body", "");
                decimal id = 0;

                // The body is passed through CleanseAttachment with the partition and
                // AttachmentDir before it is stored.
                body = CommonFunctions.CleanseAttachment(this, PartitionId, AttachmentDir, body);

                // Every template saved here gets enabled 'N' and priority 1, whatever its previous
                // values were.
                char enabled = 'N';
                int priority = 1;
                if (this.Mode == AddEditDialog.AddEditMode.Add)
                {
                    // A new id comes from GetKID only in Add mode; Edit mode reuses the id loaded
                    // in Dialog_Start.
                    id = GetKID();
                    MessageTemplatesDataProvider.InsertMessageTemplate(id, sValue, PartitionId, hermes.HermesHeader.TranID, 
                          hermes.HermesHeader.EffectiveID, priority, enabled, subject ,to, from, subject2, body);

                    // For Updated Marked Items
                    MarkedObject markedObject = this.MarkedObjects.Find("MessageTemplates");
                    // Repoints the marked object at the new ref so the list reselects the template
                    // just added, when a "MessageTemplates" marked object exists.
                    if (markedObject != null)
                    {
                        markedObject.ID.Clear();
                        markedObject.ID.Add(sValue);
                        this.MarkedObjects.Add(markedObject);
                    }

                }
                else
                {
                    // The id is 0 when the record holds none.
                    id = this.RootDataRecord.FindValue("id", (decimal)0);
                    MessageTemplatesDataProvider.UpdateMessageTemplate(id, sValue, PartitionId, hermes.HermesHeader.TranID, 
                          hermes.HermesHeader.EffectiveID, priority, enabled, subject, to, from, subject2, body);
                }

                // Tell Framework to Close Dialog
                this.SetInteractionResponse(KS_RESPONSE_CODES.CLOSE_DIALOG, true, true);
            }
            catch (Exception ex)
            {
                // Any failure in validation, lookup or save is reported through AddSystemError; no
                // close response is set on this path.
                AddSystemError(ex.Message, ex);
            }
        }
    }
}

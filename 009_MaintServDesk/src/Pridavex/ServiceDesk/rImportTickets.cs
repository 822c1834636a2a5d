using System;
using System.Xml;
using System.IO;

using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.ServiceDesk;

using ServiceDesk.Common;

using Hermes;

namespace Pridavex.ServiceDesk
{
    /// <summary>
    /// Imports a Service Desk Ticket file.
    /// </summary>
    public class rImportTickets : ApplicationBase
    {
        #region Member Variables
        /// <summary>
        /// Stores the last file size
        /// </summary>
        private long FileSize;

        /// <summary>
        /// This is set only by Validate. If SaveData runs before a successful Validate, a null or
        /// stale detail is queued.
        /// </summary>
        private Pridavex.Model.ServiceDesk.ImportDetail detail;
        #endregion

        /// <summary>
        /// Just overriding the response to disable populating the InteractiveInterface
        /// control structure values.
        /// This was caused the DataObjects and other control types to be send back shifted down
        /// after being all loaded if the Respond to a None was made.
        /// </summary>
        protected override object GetResponse()
        {
            Response resp = (Response)base.GetResponse();

            // The control structure is rebuilt only for a REQUEST_NONE response. Rebuilding it
            // after other commands would send the controls back shifted down.
            if (!base.InteractionDialogRequest.commandType.Equals(KS_REQUEST_ACTION_CMD_TYPES.REQUEST_NONE))
            {
                resp.InteractiveInterface.reconstructControlStructure = false;
            }

            return resp;
        }

        /// <summary>
        /// Processes the action command
        /// </summary>
        /// <param name="actionCommand"></param>
        protected override bool OnActionCommand(string actionCommand)
        {
            bool includePostBack = true;

            //Check for the validate command
            if (actionCommand.Equals(ImportBase.UPLOADER_CHECKFILE, StringComparison.InvariantCultureIgnoreCase))
            {
                // Validate runs only when a file has been chosen, but the display fields are
                // reassigned either way, using the file name only.
                string selectedFile = base.GetValueFromUpdatedFieldCollection(ImportBase.UPLOADER_DATAFIELD);

                if (!String.IsNullOrEmpty(selectedFile))
                {
                    this.Validate();
                }

                //Established the property values from the controls.
                base.ReadDataValues();

                //Set the external filename to the value form the uploader control's path.
                DataObject uploaderDataObject = ((FormManager)this.Form).FindDataObject(ImportBase.UPLOADER_VIEWCNTRL);
                // This assumes the uploader data object exists and has at least one record.
                DataRecord dr = uploaderDataObject.DataRecord[0];
                //We need to get the correct control and set the value to be the file name.
                //First we need to search for the uploader control in the controls collection.
                ((FormManager)this.Form).AssignFieldValue(dr, ImportBase.UPLOADER_DATAFIELD.ToLower(),
                    Path.GetFileName(selectedFile));

                // SetContinue keeps the dialog open so the user can see the file details and any
                // validation error before saving.
                base.SetContinue();
            }
            //Process through default logic
            else
            {
                includePostBack = base.OnActionCommand(actionCommand);
            }

            return includePostBack;
        }

        /// <summary>
        /// Overriden the modify controls to show the correct model fields and 
        /// and set fields to the log file.
        /// </summary>
        protected override void ModifyControls()
        {
            base.ModifyControls();

            //Replaced the default uploader view path
            ViewFormContainer rootControl = (ViewFormContainer)((FormManager)this.Form).RootControl;
            ViewAttachmentContainer attachment = (ViewAttachmentContainer)((FormManager)this.Form).FindControlByFieldName(rootControl, ImportBase.UPLOADER_VIEWCNTRL);
            // Uploads go into the user's own managed folder, which is the same folder Validate
            // looks in.
            attachment.uploadPath = "ManagedFiles/" + this.UserName;

            this.ShowFileInfo();
        }

        /// <summary>
        /// Sets additional model fields for defining file info
        /// on the xml report.
        /// </summary>
        private void ShowFileInfo()
        {

            ((FormManager)this.Form).AssignFieldValue(this.RootDataObject.DataRecord[0], "txtServDesk", this.ServDesk);
            ((FormManager)this.Form).AssignFieldValue(this.RootDataObject.DataRecord[0], "txtSDPrefix", this.SDPrefix);
            ((FormManager)this.Form).AssignFieldValue(this.RootDataObject.DataRecord[0], "dtModified",
                this.Modified.Equals(DateTime.MinValue) ? string.Empty :
                XmlConvert.ToString(this.Modified, XmlDateTimeSerializationMode.Utc));

            ((FormManager)this.Form).AssignFieldValue(this.RootDataObject.DataRecord[0], "lengthFile",
                this.FileSize == 0L ? string.Empty : this.FileSize.ToString());

        }

        /// <summary>
        /// Used to Validate the uploader string
        /// </summary>
        protected override bool Validate()
        {
            string selection = base.GetValueFromUpdatedFieldCollection(ImportBase.UPLOADER_DATAFIELD);
            // Only the file name is kept from the uploader value, and the file is always looked
            // for in the user's managed folder.
            string fileName = Path.GetFileName(selection);
            string uploadDir = Path.Combine(Util.GetPathWebManagedFiles(), this.UserName);
            string file = Path.Combine(uploadDir, fileName);

            this.detail = new ImportDetail();
            this.detail.FileName = file;
            // bool.Parse throws unless the checkbox value is "True" or "False", whatever the
            // letter case.
            this.detail.Overwrite = bool.Parse(base.GetValueFromUpdatedFieldCollection("chkOverwrite"));

            bool ret = File.Exists(file); ;
            if (ret)
            {
                this.Modified = File.GetLastWriteTime(file);
                this.FileSize = new FileInfo(file).Length;
                // Load file and validate various information
                rImportIncidents rii = new rImportIncidents(this);
                string error = rii.Validate(file);
                // The prefix and desk name are shown even when validation returns an error.
                this.SDPrefix = rii.Prefix;
                this.ServDesk = rii.ServiceDeskName;
                if (error != null)
                {
                    base.AddMessage(KS_MESSAGE_TYPES.MSG_ERROR, error);
                    ret = false;
                }
            }
            else
            {
                string notFound = base.GetMessage("FileNotFound");
                base.AddMessage(KS_MESSAGE_TYPES.MSG_ERROR, notFound);
            }
            return ret;
        }

        #region Overriden Protected Methods

        protected override int SaveData()
        {
            // The import always runs in the background, using the detail built by the last
            // Validate call.
            base.SendMessageOneWay(detail, hermes.MTTransaction.Conduit, "Pridavex.ServiceDesk.Core", "rImportIncidents");

            base.SetComplete();
            base.InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.RESPONSE_MESSAGE;
            base.InteractionDialogResponse.responseMessage = base.GetMessage("BackgroundImport");

            return 1;
        }

        #endregion
        #region Properties
        /// <summary>
        /// Stores the last modified time of the file.
        /// </summary>
        private DateTime Modified = DateTime.MinValue;

        /// <summary>
        /// Stores the Service Desk prefix.
        /// </summary>
        private string SDPrefix = string.Empty;

        /// <summary>
        /// Stores the Service Desk name.
        /// </summary>
        private string ServDesk = string.Empty;
        #endregion
    }
}

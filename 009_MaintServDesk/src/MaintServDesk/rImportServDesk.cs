namespace MaintServDesk
{
    using Pridavex;
    using Pridavex.AppFoundation.DocumentEngine;
    using Pridavex.Application;
    using Pridavex.Model.Interaction;
    using Pridavex.Model.ServiceDesk;
    using Pridavex.ServiceDesk;
    using ServiceDesk.Common;
    using ServiceDesk.Common.enums;
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Text;
    using System.IO;

    /////<summary>
    /////rImportServDesk - create a Service Desk.
    /////</summary>
    public class rImportServDesk : ServiceDeskDefnBase
    {
        private bool isStart;
        /// <summary>
        /// Before any file has been read, these fields keep their sentinel values: MinValue and 0
        /// make ShowFileInfo display empty fields.
        /// </summary>
        private DateTime Modified = DateTime.MinValue;
        private string SDPrefix = string.Empty;
        private string ServDesk = string.Empty;
        private long FileSize = 0;

        rCreateServiceDesk plugin;

        /// <summary>
        /// Set when a template file arrived without a name, so the name box stays visible on the
        /// next render.
        /// </summary>
        private bool needsName = false;

        /////<summary>
        /////Default construtor
        /////</summary>
        public rImportServDesk() : base("rImportServDesk.xml") { }

        protected override void OnStart()
        {
            this.isStart = true;
            base.OnStart();
        }

        protected override void ModifyControls()
        {
            base.ModifyControls();

            if (!this.isStart)
            {
                ViewContainerBase parentUI;
                ViewStringField viewField = ((ViewStringField)((FormManager)this.Form).FindControl("txtSDPrefix", out parentUI));
                if (viewField != null)
                {
                    ////set the properties of that field to make it editable
                    viewField.editableSpecified = true;
                    viewField.editable = true;
                }

                ////only show the ServDesk Textbox if it had a value in the xml file. The user was asked for it, but did not provide it
                ////or if we needed a value but did not get one.
                Pridavex.Model.Interaction.StringField itemField = (Pridavex.Model.Interaction.StringField)((FormManager)this.Form).FindMetaField("ImportDesk", "txtServiceDesk");
                if (itemField != null)
                {
                    string value = this.GetValueFromUpdatedFieldCollection("txtServiceDesk");
                    if (needsName || !string.IsNullOrEmpty(value))
                    {
                        ////we need the name, just show it...
                        itemField.visible = true;
                        itemField.visibleSpecified = true;
                    }
                }
            }

            this.ShowFileInfo();
        }

        protected override bool OnActionCommand(string actionCommand)
        {
            bool value = true;
            // The upload check re-reads and re-validates the file because values posted earlier
            // may not survive the round trip. Errors and the resulting desk name appear before the
            // user submits.
            if (actionCommand.Equals(UPLOADER_CHECKFILE, StringComparison.InvariantCultureIgnoreCase))
            {
                ////validate current load, we will just Read it again since we might have lost some properties with the round trip
                string dataURI = this.GetValueFromUpdatedFieldCollection(UPLOADER_DATAFIELD);
                if (!string.IsNullOrEmpty(dataURI))
                {
                    ////go ahead and validate the file, to show any errors right away and to show the name the user will end up with
                    ////this is the same from ucSCFile control's workflow
                    this.Validate();
                }

                this.ReadDataValues();

                this.SetContinue();
            }
            else
            {
                value = base.OnActionCommand(actionCommand);
            }

            return value;
        }

        protected override bool Validate()
        {
            // Results from a previous validation are cleared first, so a file that is now missing
            // shows no stale date, size or name.
            this.ServDesk = string.Empty;
            this.SDPrefix = this.GetValueFromUpdatedFieldCollection("txtSDPrefix");
            this.FileSize = 0;
            this.Modified = DateTime.MinValue;

            string filePath = this.GetValueFromUpdatedFieldCollection(UPLOADER_DATAFIELD);
            string fileName = Path.GetFileName(filePath);
            string currentPath = Hermes.Util.GetPathWebRoot();
            // The path is built by plain concatenation, which assumes GetPathWebRoot returns a
            // path with a trailing separator.
            currentPath += @"ManagedFiles\ImportedDesks";

            string fileToUpload = Path.Combine(currentPath, fileName);

            bool check = File.Exists(fileToUpload);
            if (!check)
            {
                string message = this.GetMessage("FileNotFound");
                this.AddMessage(Pridavex.Model.Interaction.KS_MESSAGE_TYPES.KS_MESSAGE_SEVERITY_ERROR, message);
            }
            else
            {
                ////Reading the file to get Date and Size
                this.Modified = File.GetLastAccessTime(fileToUpload);
                this.FileSize = new System.IO.FileInfo(fileToUpload).Length;

                XmlDocument doc = new XmlDocument();
                // Setting XmlResolver to null stops the document load from fetching external
                // entities or DTDs.
                doc.XmlResolver = null;
                doc.Load(fileToUpload);

                // Both the root name and the namespace must match, so an XML file with the right
                // root name but another namespace is rejected.
                check = doc.DocumentElement.LocalName.Equals("ServiceDeskExport") && doc.DocumentElement.NamespaceURI.Equals("http://www.pridavex.com/vsa/2009/04/ServiceDesk/Export");
                if (!check)
                {
                    this.AddMessage(Pridavex.Model.Interaction.KS_MESSAGE_TYPES.KS_MESSAGE_SEVERITY_ERROR, this.GetMessage("FileNotImport"));
                }
                else
                {
                    ////6.5 text change.txt
                    ////horrible and gross - we have had to update the xml output to include the new wordings.. so rewrite the old wording...
                    if (doc.InnerXml.Contains("name=\"AddNoteToTicket\""))
                    {
                        string repairText = doc.InnerXml.Replace("name=\"AddNoteToTicket\"", "name=\"AddNote\"");

                        StreamReader readerFile = new StreamReader(fileToUpload);
                        string sText = readerFile.ReadToEnd();
                        readerFile.Close();

                        sText = repairText;
                        StreamWriter writerFile = new StreamWriter(fileToUpload);
                        writerFile.Write(sText);
                        writerFile.Close();
                    }

                    this.plugin = new rCreateServiceDesk(this);
                    this.plugin.Initialize();
                    this.plugin.Load(fileToUpload, this.SDPrefix);

                    //// there will always be a name at this point
                    this.ServDesk = this.plugin.ServiceDeskName;

                    ////6.5 category spacing.txt
                    ////before we do any checks (which could cause us to show the dialog where the user enters a new name or SD prefix, 
                    ////whill will lose the POST data and need to re-read the XML, we need to do the changes in the category caspacing..
                    ////HERE, leading to GROSS - simpler code, but there is duplicate/unreachable code used at create time in order to
                    ////handle the CreateLog and ImportLog use cases without forcing the user to re-upload the file...
                    ServiceDeskDefinition deskDef = this.plugin.GetServDesk;
                    // Each subcategory is flattened into its own top-level category with the value
                    // "Parent||Child". For example, "Hardware" with "Disk" adds "Hardware||Disk",
                    // and the subcategory array is then emptied. This has to happen before any
                    // check that could send the user back to the dialog.
                    if (deskDef != null && deskDef.Categories != null)
                    {
                        List<CategoryItem> items = new List<CategoryItem>();
                        foreach (CategoryItem item in deskDef.Categories)
                        {
                            items.Add(item);
                            if (item.SubCategory != null)
                            {
                                foreach (RefItem cat in item.SubCategory)
                                {
                                    CategoryItem newItem = new CategoryItem();
                                    newItem.Item = new RefItem();
                                    newItem.Item.id = cat.id;
                                    newItem.Item.@ref = cat.@ref;
                                    newItem.Item.Value = item.Item.Value + "||" + cat.Value;
                                    items.Add(newItem);
                                }

                                item.SubCategory = new RefItem[] { };
                            }
                        }

                        deskDef.Categories = items.ToArray();
                    }

                    #region "if creating template from xml file"
                    string loadedSDName = this.GetValueFromUpdatedFieldCollection("txtServiceDesk");
                    // A template has no usable desk name, so the user must supply one. The flag
                    // keeps the name box visible on the next render.
                    if (this.plugin.IsTemplate && string.IsNullOrEmpty(loadedSDName))
                    {
                        base.AddValidationError((string)null, base.GetMessage("NameRequired"));
                        check = false;

                        needsName = true;
                    }
                    #endregion "if creating template from xml file"

                    #region "validate the prefix if it was changed"
                    // The prefix is validated only when the user changed it from the one in the
                    // file. A valid prefix keeps an earlier failure such as the missing template
                    // name.
                    if (!this.plugin.Prefix.Equals(this.SDPrefix, StringComparison.InvariantCultureIgnoreCase))
                    {
                        check = this.ValidateServDeskPrefix(this.SDPrefix, "txtSDPrefix") && check;
                    }
                    #endregion
                }
            }

            return check;
        }

        protected override int SaveData()
        {
            // SaveData relies on Validate having built the plugin in the same request. If plugin
            // is still null, this throws.
            if (this.plugin.IsTemplate)
            {
                //// if template, use the name the user entered
                string loadedSDName = this.GetValueFromUpdatedFieldCollection("txtServiceDesk");
                this.plugin.ReplaceTemplateName(loadedSDName);
            }

            this.plugin.Process();

            string[] warnings = this.plugin.Warnings;
            if (warnings != null)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var item in warnings)
                {
                    sb.AppendLine(item);
                }

                this.InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.KS_RESPONSE_CODE_WITH_WARNING;
                this.InteractionDialogResponse.responseMessage = sb.ToString();
            }

            // Any warning, even an empty array, turns the result into -1 and sets a warning
            // response instead of success.
            return warnings == null ? 1 : -1;
        }

        private void ShowFileInfo()
        {
            string dataURI = this.GetValueFromUpdatedFieldCollection(UPLOADER_DATAFIELD);

            ((FormManager)this.Form).AssignFieldValue(base.RootDataObject.DataRecord[0], "txtUploadPath", dataURI);
            ((FormManager)this.Form).AssignFieldValue(base.RootDataObject.DataRecord[0], "txtSDPrefix", this.SDPrefix);
            ((FormManager)this.Form).AssignFieldValue(base.RootDataObject.DataRecord[0], "dtModified", this.Modified.Equals(DateTime.MinValue) ? string.Empty : XmlConvert.ToString(this.Modified, XmlDateTimeSerializationMode.Utc));
            ((FormManager)this.Form).AssignFieldValue(base.RootDataObject.DataRecord[0], "lengthFile", this.FileSize == 0 ? string.Empty : this.FileSize.ToString());
        }
    }
}

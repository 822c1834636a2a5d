/*
 * Exports the first marked service desk to an indented XML file in a per-user folder under the web
 * managed-files path. The Export action reads the dialog's checkboxes, writes the file through
 * SerializeServiceDesk, and then turns the dialog into a results view with a message naming the
 * saved file. SerializeServiceDesk gathers the optional procedure folders, the desk definition and
 * its policies into one ServiceDeskExport object and serializes it in a single call. GetPolicies
 * supplies the policy part from the definition's associated and default policies.
 */
namespace MaintServDesk
{
    using Hermes;
    using Pridavex;
    using Pridavex.AppFoundation.DocumentEngine;
    using Pridavex.Application;
    using Pridavex.Model.Interaction;
    using Pridavex.Model.ServiceDesk;
    using Pridavex.Reporting.Common;
    using Pridavex.ServiceDesk;
    using ServiceDesk.Common;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using Pridavex.AppFoundation.Common;
    using System.Linq;

    /////<summary>
    /////rExportServDesk - export a Service Desk to an XML file
    /////</summary>
    public class rExportServDesk : ApplicationBase
    {
        /// <summary>
        /// Every field starts from the base translation; only txtFileName is replaced, with a
        /// default name built from the first marked desk in vbo_OrgServDeskDefns_List. Example: a
        /// first marked item 7 gives "Service Desk 7.xml".
        /// </summary>
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            object retVal = base.TranslateFieldValue(fieldName, fromControl, value);
            string[] checkStatus = base.GetMarkedItems("vbo_OrgServDeskDefns_List");

            if (fieldName.Equals("txtFileName"))
            {
                retVal = "Service Desk " + checkStatus[0] + ".xml";
            }

            return retVal;
        }

        protected override bool OnActionCommand(string actionCommand)
        {
            if (!actionCommand.Equals("Export"))
            {
                // Every command other than Export goes to the base class.
                return base.OnActionCommand(actionCommand);
            }

            ReadDataValues();

            DataManager dm = new DataManager(CommonStrings.ApplicationName, false); 
            string[] checkStatus = base.GetMarkedItems("vbo_OrgServDeskDefns_List");
            string txtFileName = base.GetValueFromUpdatedFieldCollection("txtFileName");
            bool exportTemplates;
            bool exportProcedures;
            bool exportTickets;

            // A checkbox counts as set only when its value is exactly "Y".
            exportTemplates = base.GetValueFromUpdatedFieldCollection("chkExportTemplate") == "Y";
            exportProcedures = base.GetValueFromUpdatedFieldCollection("chkExportProcedures") == "Y";
            exportTickets = base.GetValueFromUpdatedFieldCollection("chkExportTickets") == "Y";

            // The per-user folder is created on first use.
            DirectoryInfo imageDir = new DirectoryInfo(Path.Combine(Util.GetPathWebManagedFiles(), this.UserName));

            if (!imageDir.Exists)
            {
                imageDir.Create();
            }
            
            // Path.GetFileName drops any directory part of the entered name, and a name without an
            // extension gets .xml appended. Example: an entered "dir/desk" is written as desk.xml
            // in the user's folder.
            FileInfo saveAs = new FileInfo(Path.Combine(imageDir.FullName, Path.GetFileName(txtFileName)));
            if (string.IsNullOrEmpty(saveAs.Extension))
            {
                saveAs = new FileInfo(saveAs.FullName + ".xml");
            }

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            XmlWriter writer = XmlWriter.Create(saveAs.FullName, settings);

            SerializeServiceDesk(checkStatus[0], exportTemplates, exportProcedures, exportTickets, this, writer);

            // The writer is flushed and closed only after SerializeServiceDesk has written the
            // whole document.
            writer.Flush();
            writer.Close();
            base.SetContinue();

            // The file-name field is hidden, and txtExportResults is shown with a message built
            // from the site URL, the user name and the saved file name.
            StringField strFld = ((StringField)base.FindMetaField("txtFileName"));
            strFld.hidden = true;
            strFld.hiddenSpecified = true;
            strFld.visible = false;
            strFld.visibleSpecified = true;
            strFld = ((StringField)base.FindMetaField("txtExportResults"));
            strFld.hidden = false;
            strFld.hiddenSpecified = true;
            DataField resField = base.FindOrCreateDataField("txtExportResults");
            resField.FieldValue.Clear();
            resField.FieldValue.Add(new FieldValue());
            UtilDataAware udata = new UtilDataAware();
            resField.FieldValue[0].value = base.GetMessage("ExportResults", udata.GetVsaUrl(), base.UserName, saveAs.Name);
            ViewFormContainer form = (ViewFormContainer)((FormManager)base.Form).RootControl;
            // Removes the root form's first controller reference, replaces its first data-object
            // message with ExportComplete and clears the response's dirty flag.
            form.ControllerReference.RemoveAt(0);
            ((FormManager)base.Form).RootDataObject.DataObjectMessages[0].text = base.GetMessage("ExportComplete");
            this.InteractionDialogResponse.isDirty = false;

            return true;
        }

        /// <summary>
        /// Procedures are included only when makeProcedures is set; the desk definition and its
        /// policies are exported in every case.
        /// </summary>
        public void SerializeServiceDesk(string deskID, bool makeTemplates, bool makeProcedures, bool exportTickets, TransactionPluginBase host, XmlWriter writer)
        {
            ServiceDeskExport exp = new ServiceDeskExport();

            #region ScriptExport
            if (makeProcedures)
            {

                Pridavex.Scripting.Exporter expScripts = new Pridavex.Scripting.Exporter(host);
                exp.ScriptExport = expScripts.ExportRootFolders(deskID, 10 /*RootLibraryKeyType.eScriptLibrary*/, 16 /*RootLibraryOwnerType.eServiceDesk*/);
                // For template exports every top-level ExportFolder is renamed to the literal
                // [$ID$]; items that are not folders keep their names.
                if (makeTemplates && exp.ScriptExport != null && exp.ScriptExport.Items != null)
                {
                    foreach (ExportItem folder in exp.ScriptExport.Items)
                    {
                        if (folder is ExportFolder)
                        {
                            folder.name = "[$ID$]";
                        }
                    }
                }
            }
            #endregion

            #region ServiceDeskDefinition
            rGetServiceDeskDefinition rGetSD = new rGetServiceDeskDefinition(host);
            // The definition is exported with the template flag, and its associated and default
            // policies then feed GetPolicies.
            exp.ServiceDeskDefinition = rGetSD.ExportServiceDeskDefinition(deskID, makeTemplates);

            // export the policies separately
            exp.ServiceDeskPolicyExport = this.GetPolicies(exp.ServiceDeskDefinition, host);

            #endregion

            XmlSerializer ser = typeof(ServiceDeskExport).GetXmlSerializer();
            ser.Serialize(writer, exp);
        }

        /// <summary>
        /// Collects every associated policy ref and adds the default policy when it is not already
        /// among them; repeats among the associated refs are kept. Example: associated P1, P2 with
        /// default P2 gives P1, P2, and with default P3 gives P1, P2, P3.
        /// </summary>
        private SDPolicyExport GetPolicies(ServiceDeskDefinition desk, TransactionPluginBase host)
        {
            List<string> policyRefs = null;

            if (desk.AssocPolicies != null && desk.AssocPolicies.Length > 0)
            {
                policyRefs = desk.AssocPolicies.Select(p => p.Policy).ToList();                
            }

            if (!string.IsNullOrEmpty(desk.DefaultPolicy))
            {
                if (policyRefs == null)
                {
                    policyRefs = new List<string>();
                    policyRefs.Add(desk.DefaultPolicy);
                }
                else if (!policyRefs.Contains(desk.DefaultPolicy))
                {
                    policyRefs.Add(desk.DefaultPolicy);
                }
            }

            if (policyRefs != null && policyRefs.Count > 0)
            {
                rPolicyImportExport plugin = new rPolicyImportExport(host);
                return plugin.GetAllPolicies(policyRefs.ToArray(), true);
            }

            // With no associated and no default policy, null is returned and
            // ServiceDeskPolicyExport stays unset.
            return null;
        }
    }
}

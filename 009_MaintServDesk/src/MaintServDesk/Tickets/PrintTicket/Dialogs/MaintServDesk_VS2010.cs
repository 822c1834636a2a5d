/*
 * Implements a two-step ticket print flow, plus several unrelated service-desk pieces. PrintTicket
 * shows a dialog seeded from the first marked ticket. On submit it resolves the incident ID and
 * places the chosen options into InteractiveObjects under fixed keys. PrintTicketDetails reads
 * those same keys, validates the orientation and builds a DocumentRequest for an RDL template
 * picked by orientation. It then chains to a document-creation dialog. The file also deletes
 * related ticket items, views and edits an organization's encrypted data, defines a wizard test,
 * and declares service-desk enums, delegates and the IIncidentHost contract.
 */
namespace MaintServDesk.Tickets.PrintTicket.Dialogs {
    using System;
    using Pridavex.AppFoundation.Common;
    using Pridavex.AppFoundation.DocumentEngine;
    using Pridavex.AppFoundation.Presentation;
    using Pridavex.Model.Interaction;
    using Pridavex.Reporting.Rendering.DataAccess;
    
    
    /// <summary>
    /// Windowless controller that turns the print options into a DocumentRequest and hands it to
    /// the document-creation dialog by chaining the response.
    /// </summary>
    public class PrintTicketDetails : WindowlessControllerDialog {
        
        /// <summary>
        /// Three placeholders: the XML path, the language code and the orientation. With
        /// orientation "Portrait" the path ends in Reporting/RDL/2005/Service
        /// Desk/IncidentDetail_Portrait.rdl after the XML path prefix.
        /// </summary>
        private string SOURCE_RDL = "file:///{0}Reporting/RDL/{1}/Service Desk/IncidentDetail_{2}.rdl";
        
        /// <summary>
        /// Sent as the ShowDebugInfo report parameter, where bool.ToString turns it into the string
        /// "False".
        /// </summary>
        private const bool SHOW_DEBUG_INFO = false;
        
        [InteractionControllerHandlerAttribute("submit", KS_REQUEST_ACTION_CMD_TYPES.UNKNOWN)]
        private void HandleSubmit()
        {
            try {
                // gather up the form bits
                decimal incidentID = this.InteractiveObjects.FindValue<decimal>("incidentId");
                string incidentRef = this.InteractiveObjects.FindValue<string>("incidentRef");
                string orientation = this.InteractiveObjects.FindValue<string>("orientation");
                string outputFormat = this.InteractiveObjects.FindValue<string>("outputformat");
                bool includeNotes = this.InteractiveObjects.FindValue<bool>("includeNotes");
                // Fixed value that fills the second SOURCE_RDL placeholder, choosing the folder
                // between RDL and Service Desk.
                string languageCode = "2005";
                // A null orientation skips this check and formats as empty, giving
                // IncidentDetail_.rdl.
                if (orientation != null && orientation.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0) {
                    throw new ArgumentException("Invalid orientation.");
                }
                string xmlPath = Hermes.Util.GetPathXML();
                Uri documentUri = new Uri(string.Format(SOURCE_RDL, xmlPath, languageCode, orientation));
                // Formats the template again with an empty orientation to get the expected
                // template folder. Then it checks that the real URI's folder matches it, ignoring
                // case. A mismatch throws ArgumentException, which the catch below turns into
                // FAILURE.
                string rdlFolder = System.IO.Path.GetDirectoryName(new Uri(string.Format(SOURCE_RDL, xmlPath, languageCode, string.Empty)).LocalPath);
                if (!string.Equals(System.IO.Path.GetDirectoryName(documentUri.LocalPath), rdlFolder, StringComparison.OrdinalIgnoreCase)) {
                    throw new ArgumentException("Invalid orientation.");
                }
                
                // The translated text becomes the DocumentRequest body text.
                string bodyText = this.Translate("Print Ticket");
                string bodyItemType = "ServiceDesk";
                RenderOutputType renderType = RenderOutputType.PDF;
                // Exact, case-sensitive match. "xls", "html", null or any other value leave the
                // output as PDF.
                if (outputFormat == "XLS") {
                    renderType = RenderOutputType.Excel;
                } else if (outputFormat == "HTML") {
                    renderType = RenderOutputType.HTML;
                }
                
                // The report path becomes the output directory passed to DocumentRequest.
                string reportPath = Hermes.Util.GetPathReports();
                System.IO.DirectoryInfo OutputDir = new System.IO.DirectoryInfo(reportPath);
                
                // Besides the template URI and output settings, the request carries the partition
                // and the header's language, admin ID and user name.
                DocumentRequest document = new DocumentRequest(documentUri, bodyText, bodyItemType, OutputDir, renderType, this.PartitionId, this.hermes.HermesHeader.langId, this.hermes.HermesHeader.AdminID, this.hermes.HermesHeader.UserName);
                ReportConfigProvider rcp = new ReportConfigProvider();
                document.Parameters.Add("LogoURL", rcp.LogoURL(this.PartitionId));
                // Legal page size is set whatever orientation was chosen.
                document.PageSize = PageSize.Legal;
                // The expiry is one day after the current local time.
                document.ExpirationDate = System.DateTime.Now.AddDays(1);
                document.Parameters.Add("AdminID", this.hermes.HermesHeader.AdminID.ToString());
                document.Parameters.Add("PartitionID", this.PartitionId.ToString());
                document.Parameters.Add("HideHeader", "N");
                document.Parameters.Add("ShowDebugInfo", SHOW_DEBUG_INFO.ToString());
                document.Parameters.Add("ThemeID", "0");
                document.Parameters.Add("RoleID", this.hermes.HermesHeader.RoleID.ToString());
                document.Parameters.Add("ScopeID", this.hermes.HermesHeader.ScopeID.ToString());
                document.Parameters.Add("CompanyName", this.hermes.HermesHeader.CompanyName);
                // incidentRef is appended as is, so a null reference gives "Ticket Detail - ".
                document.Parameters.Add("ReportTitle", "Ticket Detail - " + incidentRef);
                document.Parameters.Add("ViewID", "-1");
                // The "s" format gives the sortable pattern yyyy-MM-ddTHH:mm:ss. EffectiveDate and
                // ReportDate each read DateTime.Now separately, so they can differ slightly.
                document.Parameters.Add("EffectiveDate", System.DateTime.Now.ToString("s"));
                document.Parameters.Add("ReportDate", System.DateTime.Now.ToString("s"));
                // All five filter parameters are fixed to "*". Of the parameters added after this
                // point, only IncidentID and IncludeNotes vary with the ticket.
                document.Parameters.Add("OrganizationFilter", "*");
                document.Parameters.Add("DepartmentFilter", "*");
                document.Parameters.Add("ServiceDeskFilter", "*");
                document.Parameters.Add("MachineFilter", "*");
                document.Parameters.Add("MachineGroupFilter", "*");
                document.Parameters.Add("IncidentID", incidentID.ToString());
                document.Parameters.Add("IncludeNotes", includeNotes.ToString());

                // The request travels in its string form under DocumentRequest. It is added before
                // the response is set to chain to CreateDocument in CommonDialogs.
                this.InteractiveObjects.Add("DocumentRequest", document.ToString());
                this.SetInteractionResponseAsChained("AppFoundation", "Pridavex.AppFoundation.CommonDialogs", "CreateDocument");
            } catch(System.Exception ex) {
                this.AddSystemError(ex);
                this.SetInteractionResponse(KS_RESPONSE_CODES.FAILURE, ex.Message);
            }
        }
    }
}
namespace MaintServDesk.Tickets.PrintTicket {
    using System;
    using Hermes;
    using Pridavex.AppFoundation.Common;
    using Pridavex.AppFoundation.DocumentEngine;
    using Pridavex.AppFoundation.Presentation;
    using Pridavex.Model.Interaction;
    using ServiceDesk.Common;
    
    
    /// <summary>
    /// Dialog page backed by rPrintSDTicket.xml that collects the ticket print options.
    /// </summary>
    public class PrintTicket : DialogPage {
        
        public PrintTicket() {
            this.DialogFileName = "rPrintSDTicket.xml";
        }
        
        protected override void Dialog_Start()
        {
            try {
                // Only the first marked object is used. With no marked objects the index throws
                // and the catch reports FAILURE.
                string ticketRef = CommonFunctions.GetIdFromMarkedObjectString(this.MarkedObjects[0]);
                this.RootDataRecord.Add("incidentRef", ticketRef);
                // These defaults prefill the form, matching the fallbacks HandleSubmit uses.
                this.RootDataRecord.Add("PrintOrientation", "Portrait");
                this.RootDataRecord.Add("OutputFormat", "PDF");
                // The dirty flag is cleared before base.Dialog_Start runs.
                this.surpressDontSaveBox();
                base.Dialog_Start();
            } catch(Exception ex) {
                this.AddSystemError(ex);
                this.SetInteractionResponse(Pridavex.Model.Interaction.KS_RESPONSE_CODES.FAILURE, ex.Message);
            }
        }
        
        /// <summary>
        /// Casts Response to the concrete Response type and sets isDirty to false. isDirtySpecified
        /// is set to true so the false value is marked as present, and the object is then assigned
        /// back.
        /// </summary>
        private void surpressDontSaveBox() {
            Pridavex.Model.Interaction.Response res = ((Pridavex.Model.Interaction.Response)(this.Response));
            res.isDirty = false;
            res.isDirtySpecified = true;
            this.Response = res;
        }
        
        [InteractionControllerHandlerAttribute("cancel", KS_REQUEST_ACTION_CMD_TYPES.CANCEL)]
        private void HandleCancelButton()
        {
            // Cancel returns SUCCESS without reading or storing any form values.
            this.SetInteractionResponse(KS_RESPONSE_CODES.SUCCESS, true, true);
        }
        
        [InteractionControllerHandlerAttribute("submit", KS_REQUEST_ACTION_CMD_TYPES.SUBMIT)]
        private void HandleSubmit()
        {
            try {
                // Each read has a fallback, so missing fields give an empty reference, Portrait,
                // PDF and no notes.
                string ticketRef = this.RootDataRecord.FindValue<string>("incidentRef", "");
                // Converts the ticket reference to its decimal ID within this partition. A failing
                // lookup lands in the catch as FAILURE.
                decimal incidentID = ServiceDesk.Common.DataAccess.Tickets.TicketsDataProvider.GetIncidentID(ticketRef, this.PartitionId);
                string orientation = this.RootDataRecord.FindValue<string>("PrintOrientation", "Portrait");
                string outputFormat = this.RootDataRecord.FindValue<string>("OutputFormat", "PDF");
                bool includeNotes = this.RootDataRecord.FindValue<bool>("PrintNotes", false);

                // Field names are remapped for PrintTicketDetails: PrintOrientation becomes
                // orientation, OutputFormat becomes outputformat, and PrintNotes becomes
                // includeNotes.
                this.InteractiveObjects.Add("incidentId", incidentID);
                this.InteractiveObjects.Add("incidentRef", ticketRef);
                this.InteractiveObjects.Add("orientation", orientation);
                this.InteractiveObjects.Add("outputformat", outputFormat);
                this.InteractiveObjects.Add("includeNotes", includeNotes);
                this.SetInteractionResponse(Pridavex.Model.Interaction.KS_RESPONSE_CODES.PROGRESS_INDICATOR, true, true);
            } catch(Exception ex) {
                this.AddSystemError(ex);
                this.SetInteractionResponse(Pridavex.Model.Interaction.KS_RESPONSE_CODES.FAILURE, ex.Message);
            }
        }
    }
}
namespace MaintServDesk.Tickets.RelatedItem.Dialogs {
    using System;
    using Pridavex.AppFoundation.Common;
    using Pridavex.AppFoundation.Presentation;
    using Pridavex.Model.Interaction;
    using ServiceDesk.Common;
    using ServiceDesk.Common.DataAccess.Tickets;
    
    
    /// <summary>
    /// Windowless controller that removes a related item selected in the related-incident grid.
    /// </summary>
    public class DeleteRelatedItemFromTicket : WindowlessControllerDialog {
        
        [InteractionControllerHandlerAttribute("DeleteRelatedItemKB", KS_REQUEST_ACTION_CMD_TYPES.UNKNOWN)]
        private void HandleDeleteRelatedItemKB()
        {
            decimal relatedItemredId;
            // Finds the marked object for FieldRelatedIncidentGrid and extracts its numeric ID.
            MarkedObject strRelatedItemredId = MarkedObjectExtensions.Find(this.MarkedObjects, "FieldRelatedIncidentGrid");
            relatedItemredId = CommonFunctions.GetIdFromMarkedObject(strRelatedItemredId);
            deleteRelatedItem(relatedItemredId);
        }
        
        private void deleteRelatedItem(decimal relatedItemID) {
            try {
                // Only positive IDs are deleted. Zero or negative IDs skip the delete but still
                // report SUCCESS.
                if (relatedItemID > 0) {
                    TicketsDataProvider.DeleteRelatedItem(relatedItemID, this.PartitionId);
                }
                this.SetInteractionResponse(Pridavex.Model.Interaction.KS_RESPONSE_CODES.SUCCESS, true, true);
            } catch(Exception ex) {
                this.AddSystemError(ex);
            }
        }
    }
}
namespace MaintServDesk {
    using System;
    using Pridavex.AppFoundation.Common;
    using Pridavex.AppFoundation.Presentation;
    using Pridavex.Model.Interaction;
    using ServiceDesk.Common;
    using ServiceDesk.Common.DataAccess.Common;
    using ServiceDesk.Common.DataAccess.Orgs;
    
    
    /// <summary>
    /// Dialog page that shows and saves an organization's secured text, decrypting it on load and
    /// encrypting it on save.
    /// </summary>
    public class ViewEditSecuredData : DialogPage {
        
        protected override void XmlFile_Loading()
        {
            // The dialog file name is set while the XML file loads, not in a constructor.
            this.DialogFileName = "ViewEditSecuredData.xml";
        }
        
        protected override void Dialog_Start()
        {
            decimal orgID = 0;
            // Normalizes the marked ID, so "ORG12 " becomes "org12".
            string orgAbbr = CommonFunctions.GetIdFromMarkedObjectString(MarkedObjectExtensions.Find(this.MarkedObjects, "OrganizationsList")).ToLower().Trim();
            
            // "org12" gives 12 by removing "org". An "os" prefix looks up the organization by the
            // whole string in this partition, and OrgID falls back to 0 when absent. Any other
            // prefix throws, and nothing in this method catches it.
            if (orgAbbr.Substring(0, 3) == "org") {
                orgID = orgAbbr.Replace("org", string.Empty).ToDecimal();
            } else if (orgAbbr.Substring(0, 2) == "os") {
                Pridavex.Model.Interaction.DataRecord org = OrgsDataProvider.SelectOrgByID(orgAbbr, this.hermes.HermesHeader.PartitionId.ToDecimal());
                orgID = org.FindValue<decimal>("OrgID", 0);
            } else {
                throw new System.Exception("The marked object does not follow the proper format of either ORG### or OS###");
            }
            
            // Non-empty data is decrypted with the organization ID's string form as the second
            // argument. Empty or null data is passed through unchanged.
            string secData = CommonDataProvider.GetOrgSecuredData(orgID);
            
            if (!string.IsNullOrEmpty(secData)) {
                secData = Security.DecryptFromDB(secData, orgID.ToString());     
            }
            
            // SecData and OrgID are stored in the root record for the dialog.
            this.RootDataRecord.Add("SecData", secData);
            this.RootDataRecord.Add("OrgID", orgID);

            base.Dialog_Start();
        }
        
        /// <summary>
        /// Save is bound with the SAVE command type.
        /// </summary>
        [InteractionControllerHandlerAttribute("Save", KS_REQUEST_ACTION_CMD_TYPES.SAVE)]
        public void HandleSave()
        {
            try {
                string encryptedSecData;
                
                // The fallbacks are an empty string and 0 when the fields are missing.
                string secData = RootDataRecord.FindValue<string>("secData", "");
                decimal orgID = RootDataRecord.FindValue<decimal>("orgID", 0);

                // This mirrors the load step, encrypting with the same organization ID string.
                // Empty text is saved unencrypted as is.
                if (!string.IsNullOrEmpty(secData)) {
                    encryptedSecData = Security.EncryptToDB(secData, orgID.ToString());
                } else {
                    encryptedSecData = secData;
                }
                
                CommonDataProvider.UpdateSecuredData(orgID, encryptedSecData);
                this.SetInteractionResponse(Pridavex.Model.Interaction.KS_RESPONSE_CODES.SUCCESS, true, true);
            } catch (Exception ex) {
                // The client gets only this fixed message, while the full exception goes to
                // AddSystemError.
                string message = "Failed to Save Secured Data. Error: ";
                this.AddSystemError(message, ex);
                this.SetInteractionResponse(Pridavex.Model.Interaction.KS_RESPONSE_CODES.FAILURE, message);
            }
        }
    }
}
namespace Pridavex.Test {
    using System;
    using Hermes;
    using Pridavex.AppFoundation.Presentation;
    using Pridavex.Application;
    
    
    /// <summary>
    /// Wizard built solely from the Testing\WizardTester.xml definition handed to WizardBase.
    /// </summary>
    public class WizardTester : WizardBase {
        
        public WizardTester() : 
                base("Testing\\WizardTester.xml") {
        }
    }
}
namespace Pridavex.ServiceDesk {
    using System;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Serializable enum with explicit values 0 to 2.
    /// </summary>
    [System.SerializableAttribute()]
    public enum WorkOrderType {
        
        None = 0,
        
        Basic = 1,
        
        Detail = 2,
    }
    
    /// <summary>
    /// Callback taking a field mapping and the binding context, with no return value.
    /// </summary>
    public delegate void ValidationHandler(FieldMap mapItem, DataBindingContext context);
    
    /// <summary>
    /// Callback that returns RefItem entries for a binding context.
    /// </summary>
    public delegate Pridavex.Model.ServiceDesk.RefItem[] GetItemsHandler(DataBindingContext context);
    
    /// <summary>
    /// Internal, so visible only inside this assembly.
    /// </summary>
    internal enum ExportType {
        
        Tickets = 0,
        
        Procedures = 1,
        
        ServiceDesks = 2,
    }
    
    /// <summary>
    /// Explicit values 0 to 4 returned from form commands.
    /// </summary>
    public enum FormCommandResponse {
        
        None = 0,
        
        Repaint = 1,
        
        CompleteAndCloseWindow = 2,
        
        CancelAndCloseWindow = 3,
        
        LocateContact = 4,
    }
    
    /// <summary>
    /// Contract an incident host implements for service-desk lookups, incident changes, session
    /// data and form loading.
    /// </summary>
    public interface IIncidentHost {
        
        /// <summary>
        /// Returns the service desk items and also sets, through out parameters, a default desk
        /// name and a desk type.
        /// </summary>
        Pridavex.Model.Interaction.Item[] GetServiceDesks(out string defaultServiceDesk, out Pridavex.Model.ServiceDesk.ServiceDeskType serviceDeskType);
        
        Pridavex.Model.ServiceDesk.ServiceDeskDefinition GetServiceDeskDefinition(string serviceDeskName);
        
        Pridavex.Model.ServiceDesk.AccessRights GetDefaultAccessRights(string serviceDeskName);
        
        string[] GetSelectedIncidents();
        
        /// <summary>
        /// Overloaded to look up an incident by string number or by decimal ID, each with a flag
        /// for loading the desk definition.
        /// </summary>
        Pridavex.Model.ServiceDesk.Incident GetIncident(string incidentNumber, bool LoadServiceDeskDef);

        Pridavex.Model.ServiceDesk.Incident GetIncident(decimal incidentID, bool LoadServiceDeskDef);

        Pridavex.Model.ServiceDesk.CreateIncidentResponse CreateIncident(Pridavex.Model.ServiceDesk.Incident incident);
        
        /// <summary>
        /// Implementers must assign the out flag ticketDeleted before returning.
        /// </summary>
        void UpdateIncident(Pridavex.Model.ServiceDesk.Incident incident, out bool ticketDeleted, string NotesDelete);
        
        string CurrentUserName { get; }
        
        string CurrentUserEmail { get; }
        
        decimal PartitionID { get; }
        
        int AdminID { get; }
        
        string HermesPrivateSession { get; set; }
        
        int HermesLangID { get; }
        
        string SessionID { get; }
        
        int LanguageID { get; }
        
        Pridavex.Model.Interaction.SelectedMachine CurrentMachine { get; }
        
        SubmitterInfo SubmitterInfo { get; }
        
        bool IsServiceBillingInstalled();
        
        Pridavex.Model.ServiceDesk.RefItem[] GetWorkOrdersFromOrg(string OrganizationRef, out bool isCustomer);
        
        ResourceType[] GetResourceTypesForUser(string OrganizationId);
        
        ActivityType[] GetActivityTypes();
        
        WorkOrderDetails GetWorkOrder(decimal id);

        WorkOrderDetails GetWorkOrder(string workOrderNumber);
        
        string GetRolePermissionInfo(decimal serviceDeskID, string permissionFlag);

        string GetTaskStatusCodeRef(string sTaskStatusRef);

        string GetTaskAssignees(string sTaskID);

        bool GetTaskNotes(string sTaskID);

        void RecordSessionTimer(string IncidentId, string SessionTimerId);
        
        string GetNoteTemplate(string name);
        
        object GetActionArgument(string name, System.Type t);

        string[] GetMarkedObjects(string fieldName);

        void SplitIncident(string incidentNumber, decimal noteID);

        void SetTicketStatus(string ticketNumber, Pridavex.Model.ServiceDesk.TicketStatus ticketStatus);

        Pridavex.Application.FormManager LoadForm(string fileName);
        
        string GetMessage(string key);

        void SerializeOutput(string name, object value);

        /// <summary>
        /// Returns an int and must also assign the out parameter _badgeId_.
        /// </summary>
        int GetAgentStatus(decimal machineID, out string _badgeId_);

        string FormatRelativeTime(DateTime when);
        
        GlobalSettings GlobalSettings { get; }
    }
    
    /// <summary>
    /// Explicit values 0 to 5.
    /// </summary>
    public enum EditMode {
        
        View = 0,
        
        EditRequest = 1,
        
        Edit = 2,
        
        EditLocate = 3,
        
        FormSelect = 4,
        
        Create = 5,
    }
}

using System;
using System.Data;
using System.IO;
using System.Xml;

using Hermes;
using Pridavex.Model;
using Pridavex.Model.Interaction;
using Pridavex.AppFoundation.DocumentEngine;
using Pridavex.Reporting.Rendering.DataAccess;
using System.Data.SqlClient;

namespace MaintServDesk
{
    /// <summary>
    /// Prints a PDF format of a Service Desk Incident Detail.
    /// </summary>
    public class rPrintSDTicket : Pridavex.Application.ApplicationBase
    {
        #region Constants
        private const bool SHOW_DEBUG_INFO = false;
        private const string sqlGetIncidentId = "SELECT ID FROM kasadmin.SDIncident WHERE ref = @Ref;";

        /// <summary>
        /// Picks which RDL folder is used; a missing row or a non-boolean value keeps the 2005
        /// reports.
        /// </summary>
        private const string sqlReportVersion = "SELECT UseSSRS2k8rpts FROM dbo.InfoCenterConfig WHERE partitionid = @PartitionId;";
        #endregion

        #region Fields

        /// <summary>
        /// Tells whether the status line call has been already performed.
        /// </summary>
        private bool isStart = false;

        /// <summary>
        /// Document expiration date.
        /// </summary>
        DateTime EXPIRATION_DATE = DateTime.Now.AddDays(1);

        /// <summary>
        /// Reports RDL directory
        /// </summary>
        string SOURCE_RDL = @"file:///{0}Reporting/RDL/{1}/Service Desk/IncidentDetail_{2}.rdl";
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public rPrintSDTicket() : base("rPrintSDTicket.xml")
        {
        }

        #endregion

        #region Methods
        /// <summary>
        /// Gets the Incident ID using it's reference.
        /// </summary>
        /// <param name="incidentRef">Incident reference.</param>
        private decimal GetIncidentId(string incidentRef)
        {
            // Zero means "not found"; the caller treats any value of zero or less as no ticket to
            // print.
            decimal retVal = 0;

            if (string.IsNullOrEmpty(incidentRef))
            {
                return retVal;
            }

            ADODataManager.ClearParameterCache();
            // The reference is sent as a VarChar of size 26.
            ADODataManager.AddParameter("@Ref", System.Data.SqlDbType.VarChar, ParameterDirection.Input, 26, incidentRef);

            object objValue = ADODataManager.ExecuteScalar(sqlGetIncidentId, System.Data.CommandType.Text);
            if (objValue != null)
            {
                // A non-numeric result leaves retVal at zero instead of throwing.
                decimal.TryParse(objValue.ToString(), out retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Reads the Logo file URL from the RenderConfig table.
        /// </summary>
        private string GetLogoURL()
        {
            Pridavex.Reporting.Rendering.DataAccess.ReportConfigProvider configProvider = new ReportConfigProvider();
            return configProvider.LogoURL(this.PartitionID);
        }

        /// <summary>
        /// Gets the output format requested by the argument.
        /// </summary>
        /// <param name="argument">Output format argument.</param>
        private Pridavex.AppFoundation.DocumentEngine.RenderOutputType GetOutputFormat(string argument)
        {
            Pridavex.AppFoundation.DocumentEngine.RenderOutputType retVal = RenderOutputType.Pdf;
            // Only the suffix is checked, so any argument ending in "XLS" or "HTML" in any case
            // selects that format; everything else, including empty, gives PDF.
            if (argument.EndsWith("XLS", StringComparison.InvariantCultureIgnoreCase))
            {
                retVal = RenderOutputType.Excel;
            }
            else if (argument.EndsWith("HTML", StringComparison.InvariantCultureIgnoreCase))
            {
                retVal = RenderOutputType.Html;
            }

            return retVal;
        }

        /// <summary>
        /// Gets the print orientation requested by the argument.
        /// </summary>
        /// <param name="argument">Orientation argument.</param>
        private string GetPrintOrientation(string argument)
        {
            string retVal = "Portrait";
            // Any other value, including empty, gives Portrait; the result is part of the RDL file
            // name.
            if (argument.EndsWith("Landscape", StringComparison.InvariantCultureIgnoreCase))
            {
                retVal = "Landscape";
            }
            return retVal;
        }

        /// <summary>
        /// Gets the Reports Data Base version by reading the Configuration file.
        /// </summary>
        private string GetReportDBVersion()
        {
            bool UseSSRS2k8rpts = false;
            string DBversion = "2005";

            ADODataManager.ClearParameterCache();
            ADODataManager.AddParameter("@PartitionId", SqlDbType.Decimal, ParameterDirection.Input, 0, this.PartitionID);

            object value = ADODataManager.ExecuteScalar(sqlReportVersion, System.Data.CommandType.Text);

            // The value is converted via ToString, so a bit column reading "True" or "False"
            // parses; anything else leaves 2005.
            if (value != null && bool.TryParse(value.ToString(), out UseSSRS2k8rpts))
            {
                if (UseSSRS2k8rpts)
                {
                    DBversion = "2008";
                }
            }

            return DBversion;
        }

        /// <summary>
        /// Generates Print by Version.
        /// </summary>
        private bool Print()
        {
            bool retVal = false;

            try
            {
                // generate common response
                this.InteractionDialogResponse = this.GenerateResponseCommon(this.InteractionDialogRequest);

                // Required, creates a new Interactive Interface with the controller properties as root
                this.InteractionDialogResponse.InteractiveInterface.topLevelObjectName = this.RootDataObject.name;
                // Items are rebuilt from the controller's meta objects so the forwarded dialog
                // keeps the same fields.
                this.InteractionDialogResponse.InteractiveInterface.Items = new AbstractMetaObjectCollection();

                // need to include the controller's metaobjects in the response
                foreach (MetaComponent mC in this.MetaObjects)
                {
                    AbstractMetaObject ams = (AbstractMetaObject)mC;
                    this.InteractionDialogResponse.InteractiveInterface.Items.Add(ams);
                }

                // switch the action to the next controller
                this.InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.KS_NAV_FORWARD;
                // Hands the request to the common CreateDocument dialog, which renders the
                // document request attached below.
                this.InteractionDialogResponse.conduit = "AppFoundation";
                this.InteractionDialogResponse.plugin = "Pridavex.AppFoundation.CommonDialogs";
                this.InteractionDialogResponse.className = "CreateDocument";
                this.InteractionDialogRequest.commandType = KS_REQUEST_ACTION_CMD_TYPES.FORWARD;

                // make current controller action active to trigger re-query
                this.InteractionDialogResponse.activeAction = this.InteractionDialogRequest.activeController;

                // Service Desks have the center filtering required, they are on view, so all Service Desks can be printed.
                // The functionality will be by the Activity History tab, there might be many tickets per Service Desk.
                DocumentRequest PDFRequest = PrintRequest();

                //Generates the request with the currently selected incidents.
                if (PDFRequest != null)
                {
                    XmlDocument aXD = new XmlDocument();
                    // The request's string form is serialized to XML and embedded as the
                    // "DocumentRequest" interactive output.
                    aXD.LoadXml(Util.SerializeObject(PDFRequest.ToString()));

                    InteractiveObject aOutput = new InteractiveObject();
                    aOutput.name = "DocumentRequest";
                    aOutput.Any = aXD.DocumentElement;
                    this.InteractionDialogResponse.InteractiveOutput_.Add(aOutput);

                    // Returns false, with the forward response still set, when there is no valid
                    // incident to print.
                    retVal = true;
                }
            }
            catch (System.Exception)
            {
                // Rethrown unchanged, so exceptions reach the caller with their stack intact.
                throw;
            }

            return retVal;
        }

        /// <summary>
        /// Creates a DocumentRequest based on the incidents selected.
        /// </summary>
        private DocumentRequest PrintRequest()
        {
            DocumentRequest PDFRequest = null;
            string printOrientation = "Portrait";
            RenderOutputType outputFormat = RenderOutputType.Pdf;
            string includeNoteDetails = "N";

            string incidentRef = this.GetValueFromUpdatedFieldCollection("incidentRef");
            // An empty reference skips the database lookup and yields zero.
            decimal incidentId = string.IsNullOrEmpty(incidentRef) ? 0 : this.GetIncidentId(incidentRef);

            //Get the Report arguments
            if (incidentId <= 0)
            {
                // Returns null when the reference does not resolve to an incident id above zero.
                return null;
            }

            printOrientation = this.GetPrintOrientation(this.GetValueFromUpdatedFieldCollection("PrintOrientation"));
            outputFormat = this.GetOutputFormat(this.GetValueFromUpdatedFieldCollection("OutputFormat"));
            includeNoteDetails = this.GetValueFromUpdatedFieldCollection("PrintNotes");

            string reportDBVersion = this.GetReportDBVersion();

            //If the Report is a 2008 version, make sure the file exists.
            //Otherwise fall back to 2005 version.
            if (reportDBVersion == "2008")
            {

                // The 2008 RDL must exist for the chosen orientation, e.g. "...\\2008\\Service
                // Desk\\IncidentDetail_Landscape.rdl"; if it is missing the 2005 report is used.
                string rdlFileName = string.Format(@"{0}Reporting\RDL\{1}\Service Desk\IncidentDetail_{2}.rdl", Util.GetPathXML(), reportDBVersion, printOrientation);
                if (!System.IO.File.Exists(rdlFileName))
                {
                    reportDBVersion = "2005";
                }

            }

            //Creates.
            Uri aUri = new Uri(string.Format(SOURCE_RDL, Util.GetPathXML(), reportDBVersion, printOrientation));

            //Format.
            string ticket = string.Format("TicketDetail{0}", incidentId);

            // The output file is named "TicketDetail" plus the incident id, e.g. "TicketDetail42".
            string outputKind = "ServiceDesk";

            // to store the results in the right PORTAL_HOME folder, where the IIS agent will know where to find this upon
            DirectoryInfo DI = new DirectoryInfo(Util.GetPathReports());

            //Creates a new request schema.
            PDFRequest = new DocumentRequest(aUri, ticket, outputKind, DI, outputFormat, this.PartitionID, hermes.HermesHeader.langId, hermes.HermesHeader.AdminID, hermes.HermesHeader.UserName);
            // The document expires one day after this object was created, not after the print.
            PDFRequest.ExpirationDate = EXPIRATION_DATE;
            PDFRequest.Parameters.Add("AdminID", hermes.HermesHeader.AdminID.ToString());
            PDFRequest.Parameters.Add("PartitionID", this.PartitionID.ToString());
            PDFRequest.Parameters.Add("HideHeader", "N");
            PDFRequest.Parameters.Add("LogoURL", this.GetLogoURL());
            PDFRequest.Parameters.Add("ShowDebugInfo", false.ToString());
            PDFRequest.Parameters.Add("ThemeID", "0");
            PDFRequest.Parameters.Add("RoleID", hermes.HermesHeader.RoleID.ToString());
            PDFRequest.Parameters.Add("ScopeID", hermes.HermesHeader.ScopeID.ToString());
            PDFRequest.Parameters.Add("CompanyName", hermes.HermesHeader.CompanyName);
            PDFRequest.Parameters.Add("ReportTitle", string.Format("Ticket Detail - {0}", incidentRef));
            PDFRequest.Parameters.Add("ViewID", "-1");
            // Both dates use the sortable "s" pattern, e.g. "2000-01-31T13:45:00".
            PDFRequest.Parameters.Add("EffectiveDate", DateTime.Now.ToString(@"s"));
            PDFRequest.Parameters.Add("ReportDate", DateTime.Now.ToString(@"s"));
            // "*" is passed for every filter so that only IncidentID limits the report.
            PDFRequest.Parameters.Add("OrganizationFilter", "*");
            PDFRequest.Parameters.Add("DepartmentFilter", "*");
            PDFRequest.Parameters.Add("ServiceDeskFilter", "*");
            PDFRequest.Parameters.Add("MachineFilter", "*");
            PDFRequest.Parameters.Add("MachineGroupFilter", "*");
            PDFRequest.Parameters.Add("IncidentID", incidentId.ToString());
            // The PrintNotes value is passed on as given, without a default.
            PDFRequest.Parameters.Add("IncludeNotes", includeNoteDetails);

            return PDFRequest;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Command Type Override Fuction.
        /// </summary>
        /// <param name="actionCommand">Action command name.</param>
        protected override bool OnActionCommand(string actionCommand)
        {
            // Only "PrintTicket", compared case-sensitively, prints; other commands go to the base
            // class.
            if (actionCommand.Equals("PrintTicket"))
            {
                return this.Print();
            }

            return base.OnActionCommand(actionCommand);
        }

        /// <summary>
        /// Overrides the function that handles the application
        /// initialization.
        /// </summary>
        protected override void OnStart()
        {
            // Set before the base start so TranslateFieldValue can fill incidentRef during
            // initialization.
            isStart = true;
            base.OnStart();
        }

        /// <summary>
        /// Override the set and get functions for the control variables.	
        /// </summary>
        /// <param name="fieldName">Field name.</param>
        /// <param name="fromControl">Whether the value comes from the control.</param>
        /// <param name="value">Field value.</param>
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            //Select the value for the filterbar.
            if (isStart && fieldName.Equals("incidentRef", StringComparison.InvariantCultureIgnoreCase))
            {
                //Try to get the data passed from workbench
                if (this.InteractionDialogRequest.MarkedObjects != null &&
                    this.InteractionDialogRequest.MarkedObjects.Count > 0 &&
                    this.InteractionDialogRequest.MarkedObjects[0] != null &&
                    this.InteractionDialogRequest.MarkedObjects[0].ID != null &&
                    this.InteractionDialogRequest.MarkedObjects[0].ID.Count > 0)
                {
                    // A marked object from the workbench takes precedence over the request
                    // argument.
                    return this.InteractionDialogRequest.MarkedObjects[0].ID[0];
                }
                //Pick it from the Argument.
                else if (this.InteractionDialogRequest.argument != null)
                {
                    return this.InteractionDialogRequest.argument;
                }
            }

            // When neither source has a value, the base translation is used.
            return base.TranslateFieldValue(fieldName, fromControl, value);
        }
        #endregion
    }
}

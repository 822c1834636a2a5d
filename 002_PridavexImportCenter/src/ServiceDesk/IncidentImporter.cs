using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Text;
using System.IO;
using System.Data.SqlClient;
using Hermes;
using Pridavex.Model.Interaction;
using Pridavex.Module;
using ServiceDesk.Common;
using Pridavex.ServiceDesk;

namespace Pridavex.ImportCenter.ServiceDesk
{
    //The Importer entry point: The Import Center will look for this class.
    [PridavexImporter(Name = "SDIncidentImporter",
        DisplayName = "Service Desk tickets",
        MessageMapFile = "SDIncidentsMessages.xml",
        DialogDefinitionFile = "SDIncidentsImportMessages.xml")]
    [PridavexModule(AssociatedModuleId = 18)]//Service Desk module
    class IncidentImporter : ImporterUI, IPridavexImporter
    {
        private Pridavex.Model.Interaction.State _state;
        private const string INCIDENT_ROOTNODE = "TicketExport";
        private const string INCIDENT_NAMESPACE = "http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd";

        public Pridavex.Model.Interaction.State SessionState
        {
            set { _state = value; }
        }

        #region ImporterUI Members

        /// <summary>
        /// Confirm the file selected by user is the ticket export document.
        /// </summary>
        /// <param name="fullPath"></param>
        /// <param name="response">ImportResponse that the out reader is associated with.</param>
        /// <param name="reader">An xml reader over the file.</param>
        /// <returns>Value true, if the file is the ticket export document.
        /// if false, errors are added to response</returns>
        private bool IsValid(string fullPath, ImportResponse response, out XmlReader reader)
        {
            bool retVal = false;
            reader = null;
            if (string.IsNullOrEmpty(fullPath))
            {
                response.AddError("NoFile");
            }
            else
            {
                if (!File.Exists(fullPath))
                {
                    response.AddError("FileNotFound", Path.GetFileName(fullPath));
                }
                else
                {
                    // Only the first entry of the dictionary is checked; today it holds exactly
                    // one root name and namespace.
                    KeyValuePair<string, string> root = RootElementNamesAndNamespaces.FirstOrDefault();
                    // The reader is handed back to the caller without being disposed here, and it
                    // is not closed on the failure path either.
                    reader = XmlReader.Create(fullPath);
                    reader.MoveToContent();
                    // Only the root element's name and namespace are compared. Attributes and
                    // content are not validated at this point.
                    if (reader.IsStartElement(root.Key, root.Value)) //Not caring attributes
                    {
                        retVal = true;
                    }
                    else
                    {
                        response.AddError("LoadFailed", Path.GetFileName(fullPath));
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Function used to import service desk tickets. 
        /// </summary>
        /// <param name="request">The import request.</param>
        /// <param name="response">The import response.</param>
        public void ProcessImport(ImportRequest request, ImportResponse response)
        {
            Pridavex.ServiceDesk.rImportIncidents t;
            XmlReader reader = null;
            List<string> skippedMachines = null;
            try
            {
                if (IsValid(request.FileLocation, response, out reader) && reader != null)
                {
                    // Steps past the root start element before ticket creation begins reading.
                    reader.Read();
                    
                    // Overwriting happens only when the form value is exactly "1".
                    bool bOverExistingTickets = request.FormFields["OverExistingTickets"] == "1";

                    t = new Pridavex.ServiceDesk.rImportIncidents(new Pridavex.ImportCenter.ProxyTransactionHost(_state));

                    // The transaction and its response are created when they are missing, so that
                    // CreateTickets can record results on them.
                    if (t.hermes.MTTransaction == null)
                    {
                        t.hermes.MTTransaction = new mTTransaction();
                    }

                    if (t.hermes.MTTransaction.Response == null)
                    {
                        t.hermes.MTTransaction.Response = new response();
                    }

                    skippedMachines = t.CreateTickets(bOverExistingTickets, reader, response);
                }
            }
            catch (Exception exp)
            {
                response.AddError("Exception: " + exp.Message + " Stack Trace: " + exp.StackTrace);
                CommonFunctions.InternalAddSystemError("Incidents Import : " + exp, this.GetType().FullName);
            }
            finally
            {
                // Runs in finally, so machines skipped before a failure are still reported.
                if (skippedMachines != null && skippedMachines.Count > 0)
                {
                    // More than 50 skipped machines produce a summary message instead of a list.
                    if (skippedMachines.Count > 50)
                    {
                        response.AddMessage("TicketImportManySkipped");
                    }
                    else
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (string ss in skippedMachines)
                        {
                            // The list ends with a trailing comma, for example "m1,m2,".
                            sb.AppendFormat("{0},", ss);
                        }
                        response.AddMessage("TicketImportSomeSkipped", sb.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Create and return the root element names and the namespaces which the file must have
        /// </summary>
        public Dictionary<string, string> RootElementNamesAndNamespaces
        {
            get
            {
                // root element and namespace of the ticket export file
                Dictionary<string, string> func8Dic = new Dictionary<string,string>();
                func8Dic.Add(INCIDENT_ROOTNODE, INCIDENT_NAMESPACE);
                return func8Dic;
            }
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        public void ValidateImport(ImportRequest request, ValidateResponse response)
        {

        }

        #endregion

        // UI-facing Hooks/Events
        public override void Initialize()
        {
            // Nothing to do               
        }
    }
}

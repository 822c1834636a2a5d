/*
 * Wraps many single database operations behind static methods: each builds a command object and
 * runs it through DataHelper under CommonStrings.ApplicationName, so callers never handle SQL or
 * connections. Several methods that read one record use FindValue with a default and fall back to
 * a fixed value when no record comes back. No state is kept between calls. SaveAdminFilterInstance
 * and fixSendEmailMapDeDup do more work: the first reads, merges and writes back a filter XML
 * document, and the second rewrites stored procedure XML and saves each changed procedure.
 */
using System;
using System.Collections.Generic;
using Pridavex.AppFoundation.Data;

using ServiceDesk.Common.DataAccess.Common.Commands;
using System.Xml;
using ServiceDesk.ContextFilters.DataAccess.Desks;
using ServiceDesk.ContextFilters.enums;
using ServiceDesk.Common.DataAccess.Procedures.SDProcedures;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.Models;


namespace ServiceDesk.Common.DataAccess.Common
{
    public class CommonDataProvider
    {
        /// <summary>
        /// Passes all five arguments unchanged to the AddHermesEvent command; the delay and the
        /// expiry are counts of minutes, and nothing is read back.
        /// </summary>
        public static void AddHermesEvent(string EventDesc, string EventEndpoint, string Data, int TimeDelayInMinutes,
                                          int TimeToExpirationInMinutes)
        {
            DataHelper.ExecuteNonQuery(new ServiceDesk.Common.DataAccess.Common.Commands.AddHermesEvent(EventDesc, EventEndpoint,
                                                               Data, TimeDelayInMinutes, TimeToExpirationInMinutes), CommonStrings.ApplicationName);
        }

        public static DateTime GetVSAAdminTime(DateTime dtToConvert, decimal adminId)
        {
            DataRecord dr = DataHelper.ExecuteDataRecord(new ServiceDesk.Common.DataAccess.Common.Commands.GetVSAAdminTime(dtToConvert, adminId), CommonStrings.ApplicationName);

            // When no record comes back, or the record has no dtConverted value, the input time is
            // returned unchanged, so a caller always gets a DateTime.
            if (dr != null)
            {
                return dr.FindValue<DateTime>("dtConverted", dtToConvert);
            }

            return dtToConvert;
           
        }

        /// <summary>
        /// Runs AddArchiverSchedule with the five ids as given and reads nothing back.
        /// </summary>
        public static void AddArchiverSchedule(decimal partitionId, int adminId, int langID, decimal tranId, decimal effId)
        {
            DataHelper.ExecuteNonQuery(new ServiceDesk.Common.DataAccess.Common.Commands.AddArchiverSchedule(partitionId, adminId, langID, tranId, effId), CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Obtains all custom fields ready to be used in mapping the incoming email with the Ticket
        /// </summary>
        /// <param name="deskId"></param>
        /// <returns></returns>
        public static DataObject GetCustomFieldsForMapping(decimal deskId)
        {
		    // Returns the whole result set wrapped in a DataObject named customFieldMapping, not a
		    // single record or scalar.
		    return DataHelper.ExecuteDataObject(new ServiceDesk.Common.DataAccess.Common.Commands.GetCustomFieldsForMapping(deskId),
		                                                 "customFieldMapping", CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Returns the command string for the list of CF
        /// </summary>
        /// <param name="deskId"></param>
        /// <returns></returns>
        public static string GetCustomFieldsSelect(decimal deskId)
        {
            return DataHelper.ExecuteScalar<string>(new ServiceDesk.Common.DataAccess.Common.Commands.GetCustomFieldsSelect(deskId), CommonStrings.ApplicationName);
        }

        /// <summary>
        /// GetDeskId and GetDeskRef are inverse lookups between a desk's reference text and its
        /// numeric id, both scoped to a partition.
        /// </summary>
        public static decimal GetDeskId(string deskRef, decimal partitionID)
        {
            return DataHelper.ExecuteScalar<decimal>(new ServiceDesk.Common.DataAccess.Common.Commands.GetDeskId(deskRef, partitionID), CommonStrings.ApplicationName);
        }

        public static string GetDeskRef(decimal deskID, decimal partitionID)
        {
            return DataHelper.ExecuteScalar<string>(new ServiceDesk.Common.DataAccess.Common.Commands.GetDeskRef(deskID, partitionID), CommonStrings.ApplicationName);
        }
        
        public static decimal GetOrgStaffId(decimal partnerUserId, decimal partitionID)
        {
            return DataHelper.ExecuteScalar<decimal>(new ServiceDesk.Common.DataAccess.Common.Commands.GetOrgStaffId(partnerUserId, partitionID), CommonStrings.ApplicationName);
        }

        public static SDAdminPreferences GetSDAdminPreferences(decimal partitionId, int adminID, string adminGroup)
        {
            SDAdminPreferences sdAdminPreferences;
            DataRecord dr = DataHelper.ExecuteDataRecord(new ServiceDesk.Common.DataAccess.Common.Commands.GetSDAdminPreferences(partitionId, adminID, adminGroup), CommonStrings.ApplicationName);
            // Never returns null: a missing record yields a default-constructed
            // SDAdminPreferences, and otherwise the record is handed to its constructor.
            if (dr != null)
            {
                sdAdminPreferences = new SDAdminPreferences(dr);
            }
            else
            {
                sdAdminPreferences = new SDAdminPreferences();
            }
            return sdAdminPreferences;
        }

		/// <summary>
		/// Obtains all Domain Items
		/// </summary>
		/// <param name="partitionId">Partition Id</param>
        /// <param name="domainRef">Domain ref</param>
        /// <param name="langID">Language Id</param>
		/// <returns>Domain Items</returns>
		public static DataObject GetDomainItems(decimal partitionId, string domainRef, Int32 langID)
		{
			// Returns every matching row wrapped in a DataObject named DI.
			return DataHelper.ExecuteDataObject(new ServiceDesk.Common.DataAccess.Common.Commands.GetDomainItems(partitionId,domainRef,langID),
		                                                "DI", CommonStrings.ApplicationName);
		}

		public static DataRecord GetHermesEvent(decimal partitionId, string eventDesc)
		{
			// The raw record is returned, and it may be null when nothing matches, so callers must
			// check it.
			return DataHelper.ExecuteDataRecord(new ServiceDesk.Common.DataAccess.Common.Commands.GetHermesEvent(partitionId, eventDesc), CommonStrings.ApplicationName);
		}

		public static string GetProcedureName(decimal Id)
		{
			string ProcedureName = string.Empty;

			DataRecord dataRec = DataHelper.ExecuteDataRecord(new GetProcedureName(Id), CommonStrings.ApplicationName);

			if (dataRec != null)
			{
                string procName = dataRec.FindValue<string>("ref", string.Empty);
                string parentFolder = dataRec.FindValue<string>("treeFullPath", string.Empty);
				// The result joins treeFullPath and ref with a dot: treeFullPath Root.Sub and ref
				// Close give Root.Sub.Close, an empty path gives just Close, and no record gives
				// an empty string.
				if (!string.IsNullOrEmpty(parentFolder))
				{
					ProcedureName = parentFolder + "." + procName;
				}
				else
				{
					ProcedureName = procName;
				}
			}

			return ProcedureName;
		}

        public static void UpdateHermesEvent_Endpoint(decimal partitionId, String eventDesc, String eventEndpoint)
        {
            // The event is located by partition and description, and only the endpoint is passed
            // for change.
            DataHelper.ExecuteNonQuery(new ServiceDesk.Common.DataAccess.Common.Commands.UpdateHermesEvent_Endpoint(partitionId, eventDesc, eventEndpoint), CommonStrings.ApplicationName);
        }

        public static void SendMessageOneWay(String EventDesc, String EventEndPoint, String Data)
        {
            // Runs SendMessageOneWay with the event description, endpoint and payload; no reply is
            // read.
            DataHelper.ExecuteNonQuery(new ServiceDesk.Common.DataAccess.Common.Commands.SendMessageOneWay(EventDesc, EventEndPoint, Data), CommonStrings.ApplicationName);

        }

        public static string GetOrgSecuredData(decimal orgID)
        {
            String res = "";
            DataRecord dr = DataHelper.ExecuteDataRecord(new ServiceDesk.Common.DataAccess.Common.Commands.GetOrgSecuredData(orgID), CommonStrings.ApplicationName);
            // An empty string, not null, is returned when there is no record or the orgCred column
            // is empty.
            if (dr != null)
            {
                res = dr.FindValue<string>("orgCred", "");
            }
            return res;
        }

        public static void UpdateSecuredData(decimal orgID, string secData)
        {
            // Writes secData for the organization exactly as given, with no transformation here.
            DataHelper.ExecuteNonQuery(new ServiceDesk.Common.DataAccess.Common.Commands.UpdateSecuredData(orgID, secData), CommonStrings.ApplicationName);
        }

        public static string GetSQLReportVersion(decimal partitionID)
        {
            bool bUseSSRS2k8 = false;
            // The default 2005 is kept when no record exists or UseSSRS2k8rpts is false; only a
            // true flag switches the result to 2008.
            string res = "2005";

            DataRecord dr = DataHelper.ExecuteDataRecord(new ServiceDesk.Common.DataAccess.Common.Commands.GetSQLReportVersion(partitionID), CommonStrings.ApplicationName);
            if (dr != null)
            {
                bUseSSRS2k8 = dr.FindValue<bool>("UseSSRS2k8rpts", false);
                if (bUseSSRS2k8)
                {
                    res = "2008";
                }
                
            }
            return res;
        }

        public static void AddAdminLogEntry(string msg)
        {
            DataHelper.ExecuteNonQuery(new ServiceDesk.Common.DataAccess.Common.Commands.AddAdminLogEntry(msg), CommonStrings.ApplicationName);
        }

        public static bool AllowMasterAdminsToExecuteSQLInProcs(decimal partitionID)
        {
            bool allowMasterAdmin = false;

            // Passed to GetSystemPreferenceValue to pick which system preference is read.
            int AllowSQLExecution = 11;

            // Check if master admins can execute SQL directly.
            DataRecord dr = DataHelper.ExecuteDataRecord(new ServiceDesk.Common.DataAccess.Common.Commands.GetSystemPreferenceValue(partitionID, AllowSQLExecution), CommonStrings.ApplicationName);
            if (dr != null)
            {
                // Only the exact string Y allows it; a missing record, a null value read as N, or
                // any other text such as lowercase y gives false.
                string valueStr = dr.FindValue<string>("prefValue", "N");
                allowMasterAdmin = (valueStr == "Y");
            }

            return allowMasterAdmin;
        }

        /// <summary>
        /// Saves the admin's filter bar state for a page type. It reads the last saved filter XML;
        /// if there is none it builds a new FilterInstance with only the supplied values, otherwise
        /// it updates or appends the desk, view and search elements in the existing XML. A null
        /// newDesk, viewID or searchText leaves that part out or untouched, while an empty string
        /// is still written.
        /// </summary>
        public static void SaveAdminFilterInstance(decimal adminID, string agentGuidStr, decimal partitionID, PageTypes pageTypeId,
                                                   string newDesk, string viewID, string searchText = null)
        {
            decimal adminAgentGuid = 0;
            // An agent id that does not parse as a decimal leaves adminAgentGuid at 0, and that 0
            // is used both for the lookup and for the save below.
            decimal.TryParse(agentGuidStr, out adminAgentGuid);

            string contextAgentGroupList = "";
            string deskIdList = "";
            string deskGroupsList = "";
            string assigneeIdList = "";

            string filterValues = DesksDataProvider.GetLastFilterBarValues(adminID, adminAgentGuid, partitionID, pageTypeId, 
                                                                            out contextAgentGroupList, out deskIdList, out deskGroupsList, out assigneeIdList);

            
            string onlyGlobalFilters = "";

            // A null or empty saved value sends control to building a fresh document instead of
            // merging.
            if (String.IsNullOrEmpty(filterValues))
            {
                // Values are concatenated into raw XML text here, so each goes through
                // SecurityElement.Escape; an ampersand or angle bracket would otherwise break the
                // markup.
                onlyGlobalFilters = "<FilterInstance xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.pridavex.com/vsa/2008/09/PresentationServices\">";
                    
                if (viewID != null)
                {
                    onlyGlobalFilters += "<CurrentFilterName>" + System.Security.SecurityElement.Escape(viewID) + "</CurrentFilterName>";
                }

                if (newDesk != null)
                {
                    // The new desk is written as a Field named ServiceDeskName with choice
                    // EqualTo, whose first child is the Value element that the merge branch
                    // overwrites.
                    onlyGlobalFilters += "<Field name=\"ServiceDeskName\" choice=\"EqualTo\">\r\n                                        <Value>" + System.Security.SecurityElement.Escape(newDesk) + "</Value>\r\n                                      </Field>";
                }

                if (searchText != null)
                {
                    onlyGlobalFilters += "<Search>" + System.Security.SecurityElement.Escape(searchText) + "</Search>";
                }
                    
                onlyGlobalFilters += "</FilterInstance>";

            }
            
            else
            {              
                
                XmlDocument xDoc = new XmlDocument();
                // LoadXml throws on malformed saved XML and nothing here catches it, so in that
                // case no save happens.
                xDoc.LoadXml(filterValues);
                XmlNodeList itemNodes;
                
                if (newDesk != null)
                {
                    bool bFoundDesk = false;

                    itemNodes = xDoc.GetElementsByTagName("Field");

                    foreach (XmlNode itemGlobalFilter in itemNodes)
                    {
                        // Fields are matched by their name attribute ignoring case, and only the
                        // first match changes; each Field must carry a name attribute and a first
                        // child, or this throws.
                        if (itemGlobalFilter.Attributes["name"].Value.ToLower() == "servicedeskname")
                        {
                            XmlNode fNode;
                            fNode = itemGlobalFilter.FirstChild;
                            // InnerText escapes the text itself, so no SecurityElement.Escape is
                            // needed in this branch.
                            fNode.InnerText = newDesk;

                            bFoundDesk = true;
                            break;
                        }

                    }


                    if (!bFoundDesk)
                    {
                        //Create a field for the Desk that does not exist
                        XmlElement fTag = xDoc.CreateElement("Field", xDoc.DocumentElement.NamespaceURI);
                        XmlAttribute fAttrib = xDoc.CreateAttribute("name");
                        fAttrib.Value = "ServiceDeskName";
                        fTag.Attributes.Append(fAttrib);

                        XmlElement fValue = xDoc.CreateElement("Value", xDoc.DocumentElement.NamespaceURI);
                        fValue.InnerText = newDesk;

                        fTag.AppendChild(fValue);

                        xDoc.DocumentElement.AppendChild(fTag);
                    }
                }

                if (viewID != null)
                {
                    bool foundView = false;
                     
                    // GetElementsByTagName searches the whole document, so a CurrentFilterName at
                    // any depth counts, and only the first one is overwritten.
                    itemNodes = xDoc.GetElementsByTagName("CurrentFilterName");
                    if (itemNodes != null && itemNodes.Count > 0)
                    {
                        itemNodes[0].InnerText = viewID;
                        foundView = true;
                    }

                    if (!foundView)
                    {
                        XmlElement viewBarItem = xDoc.CreateElement("CurrentFilterName", xDoc.DocumentElement.NamespaceURI);
                        viewBarItem.InnerText = viewID;
                        xDoc.DocumentElement.AppendChild(viewBarItem);
                    }
                    
                }

                if (searchText != null)
                {
                    bool foundSearch = false;

                    // As with the view, only the first Search element anywhere in the document is
                    // overwritten, and one is appended to the root when none exists.
                    itemNodes = xDoc.GetElementsByTagName("Search");
                    if (itemNodes != null && itemNodes.Count > 0)
                    {
                        itemNodes[0].InnerText = searchText;
                        foundSearch = true;
                    }

                    if (!foundSearch)
                    {
                        XmlElement searchBarItem = xDoc.CreateElement("Search", xDoc.DocumentElement.NamespaceURI);
                        searchBarItem.InnerText = searchText;
                        xDoc.DocumentElement.AppendChild(searchBarItem);
                    }
                    
                }

                // InnerXml serializes the whole updated document, including elements not touched
                // above.
                onlyGlobalFilters = xDoc.InnerXml;

            }

            // Both branches reach this single save, so the stored filter is replaced by the fresh
            // or merged XML.
            DataHelper.ExecuteNonQuery(new ServiceDesk.Common.DataAccess.Common.Commands.SaveFilterValues(adminID, adminAgentGuid, partitionID, pageTypeId, onlyGlobalFilters), CommonStrings.ApplicationName);
        }

        public static FieldValidValueCollection GetDistinctLists(string tableName, decimal partitionID) {
            return DataHelper.ExecuteFieldValidValues(new ServiceDesk.Common.DataAccess.Common.Commands.GetDistinctLists(tableName, partitionID), CommonStrings.ApplicationName);
        }

        public static FieldValidValueCollection GetAssignees(decimal partitionID, decimal scopeID, decimal sessionID) {
             return DataHelper.ExecuteFieldValidValues(new ServiceDesk.Common.DataAccess.Common.Commands.GetAssignees(partitionID, scopeID, sessionID), CommonStrings.ApplicationName);
        }

		public static void UpdateNoteCreationDateDefaultValue()
		{
            DataHelper.ExecuteNonQuery(new UpdateNoteCreationDateDefaultValue(), CommonStrings.ApplicationName);
		}

        /// <summary>
        /// Returns an empty string when no record comes back or the machineIdFil column is empty.
        /// </summary>
        public static string GetMachineByAppSession(string appSessionID) {
        string machineGuid = "";
            DataRecord dr = DataHelper.ExecuteDataRecord(new ServiceDesk.Common.DataAccess.Common.Commands.GetMachineByAppSession(appSessionID), CommonStrings.ApplicationName);
            if (dr != null)
            {
                machineGuid = dr.FindValue<string>("machineIdFil", "");
            }

            return machineGuid;
        }

        public static void UpdateRoleTypeList()
        {
            DataHelper.ExecuteNonQuery(new ServiceDesk.Common.DataAccess.Common.Commands.UpdateRoleTypeList(), CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Strips the IncludePrivateNotes, MessageTemplate and Bcc parameters from every SendEmail
        /// statement of the procedures the FixSendEmailMapDedup query returns, then saves each
        /// changed procedure through SDProceduresDataProvider.AddEditProcedure.
        /// </summary>
        public static void fixSendEmailMapDeDup(decimal partitionID) {
            DataObject dObj = DataHelper.ExecuteDataObject(new FixSendEmailMapDedup(partitionID), "Fix", CommonStrings.ApplicationName);

            if (dObj.DataRecord.Count > 0) {

                // One XmlDocument is reused; LoadXml replaces its whole content for each row.
                XmlDocument xDoc = new XmlDocument();

                foreach (DataRecord row in dObj.DataRecord) {

                    decimal id = row.FindValue<decimal>("id");
                    String procName = row.FindValue<string>("procBody");

                    xDoc.LoadXml(row.FindValue<string>("procBody"));
                    XmlNodeList statements = xDoc.GetElementsByTagName("Statement");
                    bool modifyXml = false;
                    // Nodes are gathered first and removed afterwards because ChildNodes is a live
                    // list, and removing from it during the foreach would skip nodes.
                    List<XmlNode> toRemove = new List<XmlNode>();

                    for (int i = 0; i < statements.Count; i++) {
                        var xNode = statements[i];
                        if (xNode.Attributes["name"].Value == "SendEmail")
                        {
                            foreach (XmlNode par in xNode.ChildNodes)
                            {
                                if (par.Attributes["name"].Value == "IncludePrivateNotes" || par.Attributes["name"].Value == "MessageTemplate" ||
                                    par.Attributes["name"].Value == "Bcc")
                                {
                                    toRemove.Add(par);
                                    modifyXml = true;
                                }

                            }

                            foreach (XmlNode xRemove in toRemove) {
                                // A failed removal is logged with the procedure id and does not
                                // stop the run.
                                try { xNode.RemoveChild(xRemove); }
                                catch (Exception ex) {
                                    CommonFunctions.LogError(partitionID, ex.Message + " Error converting procedure. ID= " + id);
                                }
                            }
                        } 
                    }

                    // Procedures without any matching parameter are not written back.
                    if (modifyXml) {
                        String newXml = xDoc.InnerXml;
                        SDProceduresDataProvider.AddEditProcedure(id, newXml);
                    }
                }
            }
        }

        public static void removeEmails(string ticketRef, decimal partitionId) {
            DataHelper.ExecuteNonQuery(new RemoveEmails(ticketRef, partitionId), CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Starts with a heading and appends one block per row on new lines, so an empty result
        /// returns just the heading. Each block has Login Name, Program Name, a Spid and Blocked By
        /// line, then the SQL text on its own line.
        /// </summary>
        public static String GetBlockedProcesses() {
            String toReturn = "Blocked Processes";
            DataObject dObj = DataHelper.ExecuteDataObject(new ServiceDesk.Common.DataAccess.Common.Commands.GetBlockingProcesses("Blocked"), "Blocking", CommonStrings.ApplicationName);
            
            foreach (DataRecord row in dObj.DataRecord) {
                toReturn += String.Format("{0}Login Name: {1}{0}Program Name: {2}{0}Spid: {3}, Blocked By: {4}{0}SQL:{0}{5}", Environment.NewLine,
                                                                                                                     row.FindValue<string>("loginame",""),
                                                                                                                     row.FindValue<string>("program_name", ""),
                                                                                                                     row.FindValue<string>("spid", ""),
                                                                                                                     row.FindValue<string>("blocked", ""),
                                                                                                                     row.FindValue<string>("text", ""));
                
            }
            return toReturn;
        }

        /// <summary>
        /// Same format as GetBlockedProcesses; only the mode string passed to the command and the
        /// heading differ, and both use the object name Blocking.
        /// </summary>
        public static String GetBlockingProcesses()
        {
            String toReturn = "Blocking Processes";
            DataObject dObj = DataHelper.ExecuteDataObject(new ServiceDesk.Common.DataAccess.Common.Commands.GetBlockingProcesses("Blocking"), "Blocking", CommonStrings.ApplicationName);
            foreach (DataRecord row in dObj.DataRecord)
            {
                toReturn += String.Format("{0}Login Name: {1}{0}Program Name: {2}{0}Spid: {3}, Blocked By: {4}{0}SQL:{0}{5}", Environment.NewLine,
                                                                                                                     row.FindValue<string>("loginame", ""),
                                                                                                                     row.FindValue<string>("program_name", ""),
                                                                                                                     row.FindValue<string>("spid", ""),
                                                                                                                     row.FindValue<string>("blocked", ""),
                                                                                                                     row.FindValue<string>("text", ""));

            }
            return toReturn;
        }

        public static void FullTextIndexing() {
            DataHelper.ExecuteNonQuery(new FullTextIndexing(), CommonStrings.ApplicationName);
        }
    }
}

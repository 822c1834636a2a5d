using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Security;
using System.IO;
using Hermes;
using Pridavex.Application;
using Pridavex.KID;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;
using Pridavex.Model.ViewDefinition;
using Pridavex.Model.ServiceDesk;
using Field = Pridavex.Model.ViewDefinition.Field;
using FieldInstance = Pridavex.Model.ViewDefinition.FieldInstance;
using StringField = Pridavex.Model.ViewDefinition.StringField;
using DateTimeField = Pridavex.Model.ViewDefinition.DateTimeField;
using BooleanField = Pridavex.Model.ViewDefinition.BooleanField;
using ConstrainedStringField = Pridavex.Model.ViewDefinition.ConstrainedStringField;
using ServiceDesk.Common;

namespace Pridavex.ServiceDesk
{
    // Our custom document provider. 
    // 
    // This class provides all members required to implement IViewDocumentParameterHost, IDataRecordHost, and IDataFilterHost.
	public class GetIncidentList : ViewDocumentPlugin, IViewDocumentParameterHost, IDataRecordHost, Pridavex.Application.IDataFilterHost, IDisposable
    {
        DateTime now;
        string calcMethod;
        string color1;
        string color2;
        string color3;
        int highThresholdDays;
        int medThresholdDays;
        /// <summary>
        /// Set at the end of the first GetParameter call; the cached fields above depend on it.
        /// </summary>
        bool initialized;
        decimal? orgStaff;
        bool isSDAdmin;
        decimal partnerUserID;
        string machineFilter;
        /// <summary>
        /// Incremented once per record in CreateDataRecord; Dispose reads zero as "no tickets were
        /// listed".
        /// </summary>
        int recordCount;
        string sViewName;
        DataRecordHost recordHost;

        /// <summary>
        /// The parameter host for the filter query components.
        /// </summary>
        public IFilterParameterHost filterHost;
        private decimal? orgID;
        /// <summary>
        /// Filled on first use by GetCustomViewDefnFields; see there for the caching rule.
        /// </summary>
        private List<Field> listCustomFields;
        /// <summary>
        /// Loaded once by GetServiceDeskDefinition and never reloaded.
        /// </summary>
        private ServiceDeskDefinition osddCurrent;
        private string currentServiceDeskName;
        private FilterInstance currentFilter;

        /// <summary>
        /// The default constructor used by Hermes.
        /// </summary>
		public GetIncidentList()
        {
        }

        /// <summary>
        /// Constructs a new instance of <see cref="GetIncidentList"/> with the specified TransactionPluginBase instance.
        /// </summary>
        /// <param name="caller">The calling Transaction Plugin instance.</param>
        public GetIncidentList(TransactionPluginBase caller)
        {
            // Creating the host before SetContext lets the Host property return this instance
            // instead of building another.
            this.filterHost = new FilterParameterHost(caller);
            SetContext(caller, null, filterHost);
        }

        /// <summary>
        /// Constructs a new instance of <see cref="GetIncidentList"/> with the specified 
        /// ViewDocument, TransactionPluginBase, and FilterParameterHost instances.
        /// </summary>
        /// <param name="caller">The calling Transaction Plugin instance.</param>
        /// <param name="viewDoc">The calling view document interface instance.</param>
        /// <param name="filterHost">The parameter host for the query parameters.</param>
        public GetIncidentList(TransactionPluginBase caller, ViewDocument viewDoc, FilterParameterHost filterHost)
        {
            this.filterHost = filterHost;
            SetContext(caller, viewDoc, filterHost);
        }

        private List<Field> GetCustomViewDefnFields(IFilterParameterHost host)
        {
            // The list is loaded once, for whatever currentServiceDeskName holds at that moment. A
            // later change of desk name does not reload it, and an empty result is cached as well.
            if (listCustomFields == null)
                listCustomFields = GetCustomFieldDefinitions(host, currentServiceDeskName, PartitionID);
            return listCustomFields;
        }

        /// <summary>
        /// Returns the first field of the current filter whose name matches case-insensitively, or
        /// null when no filter is loaded.
        /// </summary>
        private FieldInstance GetAdminFilterFieldInstance(IFilterParameterHost myHost, string sViewName, string sFieldName)
        {
            CommonFunctions.LogDebug(PartitionID, "ViewName='{0}', FieldName='{1}'", sViewName, sFieldName);

            FieldInstance theFilter = null;
            if (currentFilter != null && currentFilter.Field != null)
            {
                foreach (FieldInstance fld in currentFilter.Field)
                {
                    if (fld.name.Equals(sFieldName, StringComparison.OrdinalIgnoreCase))
                    {
                        theFilter = fld;
                        break;
                    }
                }
            }

            return theFilter;
        }

        private ServiceDeskDefinition GetServiceDeskDefinition(string serviceDeskName)
        {
            // The lookup happens once, and only for a non-empty name. Otherwise the cached value,
            // possibly null, is returned.
            if (!string.IsNullOrEmpty(serviceDeskName) && osddCurrent == null)
            {
                rGetServiceDeskDefinition lGetSD = new rGetServiceDeskDefinition(Plugin);
                osddCurrent = lGetSD.GetServiceDeskDefinition(serviceDeskName);
            }

            return osddCurrent;
        }

        private CustomField FindCustomField(CustomFieldValueCollection theCustomFields, string sFieldName)
        {
            CustomField lFoundField = null;
            if (theCustomFields != null && theCustomFields.Field != null)
            {
                foreach (CustomField fld in theCustomFields.Field)
                {
                    // Entries without a name are logged and skipped rather than ending the search.
                    if (string.IsNullOrEmpty(fld.fieldName))
                    {
                        Log.Warning("No Field Name for Custom Field");
                        continue;
                    }

                    if (fld.fieldName.Equals(sFieldName, StringComparison.OrdinalIgnoreCase))
                    {
                        lFoundField = fld;
                        break;
                    }
                }
            }

            return lFoundField;
        }

        /// <summary>
        /// Fields must not be null. The first case-insensitive match is returned, or null if there
        /// is none.
        /// </summary>
        private Field FindCustomField(Field[] Fields, string sFieldName)
        {
            Field lFoundField = null;
            foreach (Field fld in Fields)
            {
                if (fld.name.Equals(sFieldName, StringComparison.OrdinalIgnoreCase))
                {
                    lFoundField = fld;
                    break;
                }
            }
            return lFoundField;
        }

        private Field FindCustomField(List<Field> listFields, string sFieldName)
        {
            return FindCustomField(listFields.ToArray(), sFieldName);
        }

        /// <summary>
        /// Returns the custom fields of a service desk as view definition fields, in custom display
        /// order.
        /// </summary>
        internal static List<Field> GetCustomFieldDefinitions(
            IFilterParameterHost myHost, 
            string sCurrentSD, 
            decimal PartitionId)
        {
            CommonFunctions.LogDebug(PartitionId, sCurrentSD);

            List<Field> lListFlds = new List<Field>();

            // Clears parameters left on the shared data manager so they do not reach this query.
            myHost.DataManager.ClearParameterCache();
            // The partition value is taken from the host; the PartitionId argument is only used
            // for logging.
            myHost.DataManager.AddParameter("@PartitionId", SqlDbType.Decimal, ParameterDirection.Input, 26, myHost.GetParameter(ParameterType.PartitionID));
            myHost.DataManager.AddParameter("@ServiceDeskRef", SqlDbType.NVarChar, ParameterDirection.Input, 100, sCurrentSD);
            DataTable dtFieldDetails = myHost.DataManager.ExecuteDataSet(
                "SELECT field_Name, field_Caption, field_Title, field_Format " +
                "FROM kasadmin.vbo_OrgServDeskDefns_DefnCustomFields WHERE PartitionId = @PartitionId AND base_Ref = @ServiceDeskRef " +
                "ORDER BY org_serv_desk_custom_order", 
                CommandType.Text).Tables[0];
            foreach (DataRow row in dtFieldDetails.Rows)
            {
                Field lField;
                string sFormat = row["field_Format"] as string;
                // Date fields cannot be filtered. Numeric formats are exposed as strings. Unknown
                // formats fall back to an optional-filter string.
                switch (sFormat.ToLower())
                {
                    case "date":
                    case "datetime":
                        lField = new DateTimeField();
                        lField.filterable = FilterChoice.None;
                        break;
                    case "amt": 
                    case "integer": 
                    case "quantity": 
                    case "rate": 
                        lField = new StringField();
                        lField.filterable = FilterChoice.Optional;
                        break;
                    case "list":
                        lField = new ConstrainedStringField();
                        lField.filterable = FilterChoice.Optional;
                        break;
                    case "boolean":
                        // Booleans use lowercase "true" and "false"; CreateDataRecord lowercases
                        // stored values to match these.
                        lField = new BooleanField() { trueValue="true", falseValue="false"};
                        lField.filterable = FilterChoice.Optional;
                        break;
                    case "multilinestring":
                    case "string":
                        lField = new StringField();
                        lField.filterable = FilterChoice.Optional;
                        break;
                    case "richtext":
                        // Rich text fields are skipped entirely, never added to the list.
                        continue;
                    default:
                        lField = new StringField();
                        lField.filterable = FilterChoice.Optional;
                        break;
                }

                lField.caption = row["field_Caption"] as string;
                // The *Specified flags must be true, or XmlSerializer omits the matching
                // value-typed members.
                lField.filterableSpecified = true;
                lField.hidden = false;
                lField.hiddenSpecified = true;
                // The "cf" prefix is what lets CreateDataRecord and GetParameter tell custom
                // fields from standard columns; both strip it with Substring(2). For example,
                // field_Name "Color" becomes "cfColor".
                lField.name = "cf" + row["field_Name"];
                lField.required = false;
                lField.requiredSpecified = true;
                lField.sortable = false;
                lField.sortableSpecified = true;

                lListFlds.Add(lField);
            }

            CommonFunctions.LogDebug(PartitionId, lListFlds.Count.ToString());
            return lListFlds;
        } // GetCustomFieldDefinitions

        /// <summary>
        /// Iterates the filter to find the ServiceDeskName so that we can look up the custom fields
        /// </summary>
        /// <param name="filter"></param>
        private void FindServiceDeskName(FilterInstance filter)
        {
            // Matches "ServiceDeskName" case-sensitively and stops at the first match. A match
            // with no value leaves currentServiceDeskName unchanged.
            if (filter != null && filter.Field != null)
            {
                foreach (FieldInstance fld in filter.Field)
                {
                    if (fld.name.Equals("ServiceDeskName"))
                    {
                        if (fld.Value != null && fld.Value.Length > 0)
                            currentServiceDeskName = fld.Value[0];
                        break;
                    }
                }
            }
        }

        #region Helper Properties

        DataRecordHost DataRecordHost
        {
            get
            {
                if (recordHost == null)
                {
                    recordHost = new DataRecordHost();
                }
                return recordHost;
            }
        }

        /// <summary>
        /// Created on demand from Plugin when the default constructor left filterHost unset.
        /// </summary>
        IFilterParameterHost Host
        {
            get
            {
                if (filterHost == null)
                {
                    filterHost = new FilterParameterHost(Plugin);
                }
                return filterHost;
            }
        }

        #endregion

        #region IFilterProvider Members

        /// <summary>
        /// Retrieves the persisted Filter for the view.
        /// </summary>
        /// <param name="host">The parameter host for the query parameters.</param>
        /// <param name="viewName">The name of the view for which a Filter is to be retrieved.</param>
        /// <returns>The persisted <see cref="FilterInstance"/>, if any; otherwise null.</returns>
        public FilterInstance GetAdminFilter(IFilterParameterHost host, string viewName)
        {
            DataManager adoBase = this.ADODataManager;
            // A UserID of zero is handled as an anonymous user.
            if (UserID != 0)
            {
                currentFilter = ViewDocument.GetAdminFilter(host, viewName);

                FindServiceDeskName(currentFilter);
                // A stored filter consisting only of ServiceDeskName = (no value) is rewritten to
                // NotNull and saved back, so later loads already carry the changed operator.
                if (currentFilter != null && currentFilter.Field != null &&
                    currentFilter.Field.Length == 1 &&
                    currentFilter.Field[0].name.Equals("ServiceDeskName") &&
                    currentFilter.Field[0].Value == null && currentFilter.Field[0].choice == Operator.Equal)
                {
                    currentFilter.Field[0].choice = Operator.NotNull;
                    ViewDocument.UpdateAdminFilter(host, viewName, currentFilter);
                }

                if (currentServiceDeskName == null)
                {
                    // Ok, asp.net didn't specify the servicedeskname
                    // Why? Who knows, but we need it so let's search the request object.
                    // Basically a site master in the custom field filter sets the serviceDeskName, 
                    // but the EoA builds the query before the page loads.  
                    // Friggin .Net OOTB grid

                    DataRequest request = Plugin.Request as DataRequest;
                    if (request != null)
                    {
                        // When several specifications match, the last one wins. Only
                        // specifications with at least one value are used.
                        foreach (FilterSpecification fld in request.FilterSpecification)
                        {
                            if (fld.fieldName.Equals("servicedeskname", StringComparison.InvariantCultureIgnoreCase)
                                && fld.Value.Count > 0)
                            {
                                currentServiceDeskName = fld.Value[0];
                            }
                        }
                    }
                }
            }
            else
            {
                // Anonymous user
                if (viewName.Equals("KnowledgeBase_List.xml", StringComparison.InvariantCultureIgnoreCase))
                {
                    // If the administrator wants to hide pending or other non-end staged items we must 
                    // create a specific filter for the knowledge base
                    currentFilter = new FilterInstance();
                    FieldInstance stageFlt = new FieldInstance();
                    stageFlt.choice = Operator.Equal;
                    stageFlt.choiceSpecified = true;
                    stageFlt.dynamic = false;
                    stageFlt.dynamicSpecified = true;
                    stageFlt.filterable = FilterChoice.None;
                    stageFlt.filterableSpecified = true;
                    stageFlt.name = "Stage";
                    List<string> stageCodes = new List<string>();
                    // The parameter cache is cleared after each query so these parameters do not
                    // carry into the next one.
                    adoBase.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                    using (SqlDataReader rdr = adoBase.ExecuteDataReader("SELECT CodeRef FROM [kasadmin].[vbo_OrgServDeskDefns_StdStage] WHERE template_type=3 AND org_serv_deskstage_type='End' AND PartitionID=@PartitionID", CommandType.Text))
                    {
                        while (rdr.Read())
                            stageCodes.Add(rdr.GetString(0));
                        rdr.Close();
                    }
                    adoBase.ClearParameterCache();
                    if (stageCodes.Count == 0)
                        stageFlt.Value = new string[] { "zzzzzzzzzzzzzzzzzzzzzzzzzz" }; // This avoids null in a datarecordhost.createdatafield
                    else
                        stageFlt.Value = stageCodes.ToArray();
                    currentFilter.Field = new FieldInstance[] { stageFlt };
                }
                else
                {
                    // An anonymous caller outside the knowledge base is limited to its session's
                    // machine filter. With no session row, or a NULL filter, the method throws
                    // rather than returning an unfiltered list.
                    adoBase.AddParameter("@SessionID", SqlDbType.Int, ParameterDirection.Input, 16, HermesHeader.AppSessionId);
                    object val = adoBase.ExecuteScalar("SELECT machineIdFil FROM [dbo].[appSession] WHERE appSessionId = @sessionID", CommandType.Text);
                    adoBase.ClearParameterCache();
                    if (val == null || val == DBNull.Value)
                        throw new ApplicationException("There is no matching session for the anonymous user");
                    currentFilter = new FilterInstance();
                    FieldInstance machFlt = new FieldInstance();
                    machFlt.choice = Operator.Equal;
                    machFlt.choiceSpecified = true;
                    machFlt.dynamic = false;
                    machFlt.dynamicSpecified = true;
                    machFlt.filterable = FilterChoice.None;
                    machFlt.filterableSpecified = true;
                    machFlt.name = "MachineName";
                    machFlt.Value = new string[] { val.ToString() };
                    currentFilter.Field = new FieldInstance[] { machFlt };
                }
            }
            return currentFilter;
        }

        /// <summary>
        /// Persists a Filter.
        /// </summary>
        /// <param name="host">The parameter host for the query parameters.</param>
        /// <param name="viewName">The name of the view with which the Filter is to be associated.</param>
        /// <param name="filterInstance">The filter instance to persist.</param>
        public void UpdateAdminFilter(IFilterParameterHost host, string viewName, FilterInstance filterInstance)
        {
            // Replaced even when filterInstance is null.
            currentFilter = filterInstance;
            if (filterInstance != null && filterInstance.Field != null)
            {
                // The desk name is taken from this filter only when it is not already known. When
                // several fields match, the last one wins.
                if (currentServiceDeskName == null)
                {
                    foreach (FieldInstance fld in filterInstance.Field)
                    {
                        if (fld.name.Equals("ServiceDeskName", StringComparison.InvariantCultureIgnoreCase)
                            && fld.Value != null && fld.Value.Length > 0)
                        {
                            currentServiceDeskName = fld.Value[0];
                        }
                    }
                }

                // Every field that matches a custom field definition is switched to _Expression,
                // so GetWhereForFieldInstance renders it as a CustomFieldFilter Evaluate call
                // instead of a plain column comparison. The desk name must be resolved just above
                // before the first GetCustomViewDefnFields call, because that list is cached on
                // first use.
                foreach (FieldInstance fld in filterInstance.Field)
                {
                    if (FindCustomField(GetCustomViewDefnFields(host), fld.name) != null)
                        fld.choice = Operator._Expression;
                }
            }

            ViewDocument.UpdateAdminFilter(host, viewName, filterInstance);
        }

        /// <summary>
        /// Removes any persisted filter.
        /// </summary>
        /// <param name="host">The parameter host for the datamanager query parameters.</param>
        /// <param name="viewName">The name of the view to remove</param>
        public void DeleteAdminFilter(IFilterParameterHost host, string viewName)
        {
        }

        #endregion

        #region IDataRecordHost Members

        /// <summary>
        /// Creates a property from the specified metadata and value.
        /// </summary>
        /// <param name="field">The field instance which provides the name fo the component.</param>
        /// <returns>The property.</returns>
        public DataField CreateDataField(Field field, object value)
        {
            return DataRecordHost.CreateDataField(field, value);
        }

        /// <summary>
        /// Creates a property from the specified metadata and value.
        /// </summary>
        /// <param name="reader">The data reader to be processed.</param>
        /// <param name="fieldIndexMap">Mapping of the data reader field indexes to fields.</param>
        /// <param name="fields">The view definition fields</param>
        /// <returns>The data record.</returns>
        /// <remarks>See <see cref="Pridavex.Application.IDataRecordHost.CreateDataRecord"/> for implementation details.</remarks>
        public DataRecord CreateDataRecord(SqlDataReader reader, int[] fieldIndexMap, Field[]fields, out string key)
        {
            // Counted before the record is built; Dispose relies on this count.
            recordCount++;
            DataRecord CurrentRecord = DataRecordHost.CreateDataRecord(reader, fieldIndexMap, fields, out key);

            // Custom columns are added only once the desk is known. In that case the reader must
            // expose a CustomFields column, since GetOrdinal throws IndexOutOfRangeException when
            // it is absent.
            if (currentServiceDeskName != null)
            {
                int iOrd = reader.GetOrdinal("CustomFields");
                if (!reader.IsDBNull(iOrd))
                {
                    XmlReader customFieldReader = reader.GetSqlXml(iOrd).CreateReader();
                    XmlSerializer xs = typeof(CustomFieldValueCollection).GetXmlSerializer();
                    CustomFieldValueCollection lCustomFldVal = (CustomFieldValueCollection)xs.Deserialize(customFieldReader);

                    // One item is added per defined field, in definition order. A missing value
                    // becomes an empty string, or "false" for booleans. When CustomFields is NULL,
                    // no custom items are added to that record at all.
                    foreach (Field fld in GetCustomViewDefnFields(Host))
                    {
                        // Strips the "cf" prefix added in GetCustomFieldDefinitions, so "cfColor"
                        // becomes "Color".
                        String sFldName = fld.name.Substring(2);
                        CustomField lCustomFld = FindCustomField(lCustomFldVal, sFldName);
                        string sValue = (lCustomFld == null) ? (fld is BooleanField) ? "false" : string.Empty : lCustomFld.Value;
                        if (fld is BooleanField && !string.IsNullOrEmpty(sValue))
                        {
                            // Lowercased to match the trueValue and falseValue set in
                            // GetCustomFieldDefinitions, so "True" becomes "true".
                            sValue = sValue.ToLower();
                        }
                        CurrentRecord.Items.Add(CreateDataField(fld, sValue));
                    }
                }
            }

            return CurrentRecord;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Creates the certification ticket when the standard service desk has no tickets yet.
        /// </summary>
        public void Dispose()
        {

            // Runs only when this instance produced no records and the desk name is exactly
            // "Standard" (case-sensitive).
            if (recordCount == 0 && currentServiceDeskName != null && currentServiceDeskName.Equals("Standard"))
            {
                // There are no tickets in the standard service desk.  Let's check if we need to create the certification ticket

                // check if there standard ticket number in sequence detail is set to zero.
                DataManager lMgr = ADODataManager;
                lMgr.ClearParameterCache();
                lMgr.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                object seq = lMgr.ExecuteScalar(
                    "SELECT nextSequence FROM sequenceDetail sd INNER JOIN kasadmin.orgServDeskDefn osdd ON osdd.sequenceName=sd.ref " +
                    "WHERE osdd.ref='Standard' AND osdd.partitionid=@PartitionID",
                    CommandType.Text);
                lMgr.ClearParameterCache();
                // The cast requires nextSequence to come back as decimal. Only a value of 0
                // continues.
                if (seq != null && seq != DBNull.Value && (decimal)seq == 0)
                {
                    // next standard ticket is 1, check that the certifcation ticket logic has not run.
                    object cert = lMgr.ExecuteScalar(
                        "SELECT tempValue FROM tempData WHERE tempName='usageType-18'",
                        CommandType.Text);
                    // Proceeds when the tempData row is absent, NULL or "0".
                    if (cert == null || cert == DBNull.Value || cert.ToString() == "0")
                    {
                        // Create the certification ticket
                        string sFullFilePath = Path.Combine(Hermes.Util.GetPathXML(), @"Transactions\ServiceDesk\CertificationTicket.xml");
                        XmlSerializer xs = typeof(Pridavex.Model.ServiceDesk.Incident).GetXmlSerializer();
                        XmlReader insFile = XmlReader.Create(sFullFilePath);
                        Incident lIncident = (Pridavex.Model.ServiceDesk.Incident)xs.Deserialize(insFile);
                        rCreateIncident lCreateInc = new rCreateIncident(Plugin);
                        lCreateInc.CreateIncident(lIncident, false);
                    }
                }
            }
        }
        #endregion

        #region IViewDocumentPlugin Members

        /// <summary>
        /// The view being hosted.
        /// </summary>
        public string ViewName
        {
            get
            {
                return this.sViewName;
            }
            set
            {
                this.sViewName = value;
            }
        }


        /// <summary>
        /// Retrieves system generated and custom query parameters for use by the IViewDocumentPlugin query.
        /// </summary>
        /// <param name="name">The name of the parameter to retrieve</param>
        /// <returns>A parameter which may be resolved through the Query or Select query components.</returns>
        public SqlParameter GetParameter(string name)
        {
            // Enterprise Operations (EO) is responsible for ensuring that all references parmeter
            // requests contain one of the parameters listed in the DataManagerQueryParameterType
            // enumeration.  This function should accept all of the parameters from DataManagerQueryParameterType
            // at a minimum and potentially create a parameter if it can.  It should not generate an error

            // Custom parameters are created from settings to the transaction plugin 
            // properties, arguments to the query, or other mechanisms.  If the 
            // transaction plugin cannot create or resolve the parameter, it should return null.

            DataRequest DataRequest = Plugin.Request as DataRequest;

            // Initialization runs once per instance, so every parameter reflects the state at the
            // first call. Capturing DateTime.Now once means every "now" in the query shares the
            // same instant.
            if (!initialized)
            {
                now = DateTime.Now;

                // Get the person's preferences
                DataTable dt = IncidentPreferences.GetIncidentPreferences(ADODataManager, HermesHeader, UserID, HermesHeader.RoleName);

                // Only the first preferences row is used. Missing columns fall back to the same
                // defaults as the else branch.
                if (dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];
                    color1 = ApplicationDataHelper.SafeParse(dr["Color1"], "#FF0000");
                    color2 = ApplicationDataHelper.SafeParse(dr["Color2"], "#FFC000");
                    color3 = ApplicationDataHelper.SafeParse(dr["Color3"], "#92D050");
                    calcMethod = ApplicationDataHelper.SafeParse(dr["incCalcMethod"], "CreationDate");
                    highThresholdDays = ApplicationDataHelper.SafeParse(dr["incCalcParam1"], 7);
                    medThresholdDays = ApplicationDataHelper.SafeParse(dr["incCalcParam2"], 4);
                }
                else
                {
                    // Some reasonable defaults
                    color1 = "#FF0000";
                    color2 = "#FFC000";
                    color3 = "#92D050";
                    calcMethod = "CreationDate";
                    highThresholdDays = 7;
                    medThresholdDays = 4;
                }

                // See if the current session is a partner or system (master) role.  In this case
                // The machines or orgs should not be filtered
                DataManager ado = ADODataManager;
                ado.ClearParameterCache();
                // Returns a value only for sessions whose admin group has type 1, or that have a
                // parent session. Otherwise, and for DBNull, the "as string" cast leaves
                // machineFilter null.
                ado.AddParameter("@sessionID", SqlDbType.Int, ParameterDirection.Input, 0, HermesHeader.AppSessionId);
                this.machineFilter = ado.ExecuteScalar("SELECT machineIdFil " +
                    "FROM appSession " +
                    "INNER JOIN adminGroup ON appSession.adminGroupID=adminGroup.adminGroupID " +
                    "WHERE (adminGroup.adminGroupType=1 OR appSession.parentAppSessionID IS NOT NULL) " +
                    "AND appSessionId=@SessionID", CommandType.Text) as string;
                // If the machine filter is an empty string or an asterisk then it doesn't help us.
                if (machineFilter != null)
                {
                    // An empty string or "*" is treated as no filter and later sent as DBNull.
                    if (machineFilter.Length == 0 || machineFilter == "*")
                        machineFilter = null;
                }

                // Also retrieve the admin's orgStaff id if we need to filter
                this.partnerUserID = 0;
                if (UserID != 0)
                {
                    // Zero is allowed
                    ado.ClearParameterCache();
                    ado.AddParameter("@adminID", SqlDbType.Int, ParameterDirection.Input, 0, UserID);
                    ado.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                    object val = ado.ExecuteScalar("SELECT ID FROM dbo.partnerUser WHERE adminID=@adminID AND partitionID=@PartitionID", CommandType.Text);
                    if (val != null && val != DBNull.Value)
                    {
                        this.partnerUserID = (decimal)val;
                    }
                }
                else
                {
                    CommonFunctions.LogWarn(PartitionID, "GetIncidentList: UserId is Zero");
                }

                // If the session is master or system, we will allow them to see everything
                if (HermesHeader.ScopeID == 2 || HermesHeader.ScopeName.Equals("system", StringComparison.InvariantCultureIgnoreCase))
                {
                    this.isSDAdmin = true;
                }
                else
                {
                    // Check the adminGroup for Operator type roles and limit the view based on viewAllTicketsFlag if we find one
                    ado.ClearParameterCache();
                    ado.AddParameter("@adminGroupID", SqlDbType.Int, ParameterDirection.Input, 0, HermesHeader.RoleID);
                    ado.AddParameter("@partitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                    bool isOper = false;
                    using (SqlDataReader reader = ADODataManager.ExecuteDataReader("SELECT roleTypeFK FROM roleTypeList WHERE adminGroupID=@adminGroupID AND partitionID=@PartitionID AND roleTypeFK IN (100,101)", CommandType.Text))
                    {
                        while (reader.Read())
                        {
                            // GetDecimal requires roleTypeFK to be a decimal column. Type 100 sets
                            // isSDAdmin and 101 sets isOper; both may be present.
                            decimal roleType = reader.GetDecimal(0);
                            if (roleType == 100)
                            {
                                this.isSDAdmin = true;
                            }
                            else if (roleType == 101)
                            {
                                isOper = true;
                            }
                        }
                        reader.Close();
                    }
                    // orgStaff is set only for users with neither role but a partner user record,
                    // and only when a staff row has viewAllTicketsFlag 'N'. ExecuteScalar takes
                    // the first such row.
                    if (!isSDAdmin && !isOper && this.partnerUserID != 0)
                    {
                        // This is just an agent, not a partner, so let's check viewAllTicketsFlag for orgs they are staff of
                        ado.ClearParameterCache();
                        ado.AddParameter("@partitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                        ado.AddParameter("@partnerUserID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.partnerUserID);
                        object val = ado.ExecuteScalar("SELECT orgStaff.ID FROM kasadmin.orgStaff WHERE partitionID=@PartitionID AND partnerUserFK=@partnerUserID AND viewAllTicketsFlag='N'", CommandType.Text);
                        if (val != null && val != DBNull.Value)
                        {
                            this.orgStaff = (decimal)val;
                        }
                    }
                }

                if (DataRequest != null && DataRequest.MarkedObjects != null)
                {
                    // If we are in the context of an organization, we need to filter the grid
                    // so display only the items that belong to the organization
                    //
                    // Note: Do not use Plugin.Context.SelectContext.ContextRecord, 
                    // because it only contains the ID and RefCode not the name.
                    foreach (MarkedObject marked in DataRequest.MarkedObjects)
                    {
                        if (marked.objectName.Equals("orgs", StringComparison.InvariantCultureIgnoreCase)
                            && marked.ID.Count > 0)
                        {
                            // When several "orgs" entries are marked, the last one wins, and its
                            // first ID is used. decimal.Parse throws FormatException on a
                            // non-numeric ID.
                            this.orgID = decimal.Parse(marked.ID[0]);
                        }
                    }
                }

                ado.ClearParameterCache();

                // Only initialize one time
                initialized = true;
            }

            // Parameter names are matched case-insensitively.
            switch (name.ToLower())
            {
                case "now": return new SqlParameter("@Now", now);

                case "color1": return new SqlParameter("@Color1", color1);

                case "color2": return new SqlParameter("@Color2", color2);

                case "color3": return new SqlParameter("@Color3", color3);

                case "calcmethod": return new SqlParameter("@CalcMethod", calcMethod);

                case "highthresholddays": return new SqlParameter("@HighThresholdDays", highThresholdDays);

                case "medthresholddays": return new SqlParameter("@MedThresholdDays", medThresholdDays);

                // The organization of the selection context, or NULL when there is none
                case "sborgid": 
                    // DBNull.Value is used so SQL receives NULL; a parameter whose Value is null
                    // is not sent at all.
                    if (this.orgID != null) 
                        return new SqlParameter("@sbOrgID", this.orgID.Value); 
                    else 
                        return new SqlParameter("@sbOrgID", DBNull.Value);

                // OrgStaff is a parameter used when the querying user is a tech with organization
                // view restrictions
                case "orgstaff":
                    if (this.orgStaff.HasValue)
                        return new SqlParameter("@OrgStaff", this.orgStaff.Value);
                    else
                        return new SqlParameter("@OrgStaff", DBNull.Value);

                // IsSDAdmin is set up above for ticket restrictions
                case "issdadmin":
                    return new SqlParameter("@IsSDAdmin", this.isSDAdmin);

                // PartnerUser is the Tech partner user id
                case "partneruser":
                    return new SqlParameter("@PartnerUser", this.partnerUserID);

                // MachineFilter contians the machine id filter to determine what
                // agents are available to the user being logged in
                case "machinefilter":
                    // The type and size are set explicitly because the value may be DBNull, which
                    // gives nothing to infer from. Longer values are cut to 100 characters.
                    SqlParameter sqlParam = new SqlParameter("@MachineFilter", SqlDbType.NVarChar, 100);
                    if(machineFilter != null)
                        sqlParam.Value = machineFilter;
                    else
                        sqlParam.Value = DBNull.Value;
                    return sqlParam;

                case "customfilter":
                    if (DataRequest == null || string.IsNullOrEmpty(DataRequest.searchElement))
                        return null;
                    string sFilter = DataRequest.searchElement;
                    // Strips one pair of matching outer quotes, so "abc" or 'abc' becomes abc.
                    // Mixed quotes, or a single quote character alone, are kept.
                    if (sFilter.Length > 1 &&
                        (sFilter[0] == '\"' && sFilter[sFilter.Length - 1] == '\"' ||
                        sFilter[0] == '\'' && sFilter[sFilter.Length - 1] == '\''))
                    {
                        sFilter = sFilter.Substring(1, sFilter.Length - 2);
                    }
                    // Search text abc becomes matches(/k:CustomFields/k:Field, "abc").
                    SqlString customFieldPredicate = new SqlString(
                                "matches(/k:CustomFields/k:Field, \"" +
                                sFilter + "\")");
                    CustomFieldFilter cff = CustomFieldFilter.Parse(customFieldPredicate);
                    SqlParameter cffSqlParameter = new SqlParameter("@customFilter", cff);
                    cffSqlParameter.UdtTypeName = "CustomFieldFilter";
                    return cffSqlParameter;

                default:
                    {
                        // The request's view name wins over the document's because it is assigned
                        // second.
                        if (ViewDocument != null)
                            this.sViewName = ViewDocument.ViewName;
                        if (DataRequest != null)
                            this.sViewName = DataRequest.viewName;
                        if (string.IsNullOrEmpty(this.sViewName))
                            return null;

                        // Loading the filter here also sets currentServiceDeskName, which must be
                        // known before GetCustomViewDefnFields caches the field list below.
                        if (currentFilter == null)
                            GetAdminFilter(Host, this.sViewName);

                        string[] value = null;
                        FieldInstance fi = GetAdminFilterFieldInstance(Host, this.sViewName, name); 
                        if (fi != null)
                        {
                            value = fi.Value;
                        }
                        else if (DataRequest != null)
                        {
                            // Exact case-sensitive name match, and the last matching specification
                            // wins.
                            foreach (FilterSpecification fld in DataRequest.FilterSpecification)
                            {
                                if (fld.fieldName == name) value = fld._Value;
                            }
                        }
                        Field fld2 = FindCustomField(GetCustomViewDefnFields(Host), name);
                        // Returns null for names that are not custom fields, or that have no
                        // value, so such parameters stay unresolved.
                        if (fld2 == null || value == null)
                            return null;

                        StringBuilder sb = new StringBuilder();
                        // For field cfColor with values red and blue this builds ' or
                        // /k:CustomFields/k:Field[@fieldName="Color"]="red" or
                        // /k:CustomFields/k:Field[@fieldName="Color"]="blue"'. Substring(4) then
                        // drops the leading " or ". An empty value array gives an empty predicate.
                        foreach (string val in value)
                            sb.AppendFormat(" or /k:CustomFields/k:Field[@fieldName=\"{0}\"]=\"{1}\"", fld2.name.Substring(2), val);
                        SqlString customFieldPredicate2 = new SqlString(sb.Length > 0 ? sb.ToString().Substring(4) : string.Empty);
                        string sName = "@" + name;
                        CustomFieldFilter cff2 = CustomFieldFilter.Parse(customFieldPredicate2);
                        SqlParameter customFieldParameter = new SqlParameter(sName, cff2);
                        customFieldParameter.UdtTypeName = "CustomFieldFilter";
                        return customFieldParameter;

                    } // default
            } //switch
        } // GetParameter

        #endregion

        #region IViewDocument Members

        public string GetWhereForFieldInstance(FieldInstance fieldInstance)
        {
            string sWhereClause = null;
            // Only _Expression fields produce a clause; all others return null. The text "@" +
            // name must match the parameter name built in the default branch of GetParameter. For
            // example, cfColor becomes "@cfColor.Evaluate(CustomFields)=1".
            if (fieldInstance.choice == Operator._Expression)
                sWhereClause = string.Format("@{0}.Evaluate(CustomFields)=1", fieldInstance.name);
            return sWhereClause;
        }

        #endregion
    } // End of class
} // End of namespace

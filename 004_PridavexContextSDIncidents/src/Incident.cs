namespace Pridavex.Context.SDIncidents
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;
    using Hermes;
    using Hermes.Transport;
    using Pridavex.AppFoundation.Common;
    using Pridavex.Application;
    using Pridavex.KID;
    using Pridavex.Model;
    using Pridavex.Model.Interaction;
    using Pridavex.Model.ServiceDesk;
    using Pridavex.Model.TimeEvent;
    using Pridavex.Scripting;
    using global::ServiceDesk.Common;
    using global::ServiceDesk.Common.DataAccess.CustomFields;
    using global::ServiceDesk.Common.DataAccess.CustomFieldsValues;
    using global::ServiceDesk.Common.DataAccess.Globals;
    using global::ServiceDesk.Common.DataAccess.OrgServDesk;
    using global::ServiceDesk.Common.DataAccess.Users;
    using System.Data.SqlClient;

    /// <summary>
    /// Incident context class -- supplies service desk variables and freedom
    /// functions for access to an incident.
    /// </summary>
    public class Incident : IDisposable, IScriptContextInitializer, IScriptProperty
    {
        #region Data
        /// <summary>
        /// The data set that we use to work with the incident
        /// </summary>
        public dsSDIncidents dsIncidents;

        /// <summary>
        /// The current incident, included here directly for ease in referencing
        /// </summary>
        [Browsable(false)]
        public dsSDIncidents.SDIncidentRow currentIncident;

        /// <summary>
        /// The owning service desk template (set after deserialization)
        /// </summary>
        private decimal serviceDeskTemplateId;

        /// <summary>
        /// The context we are communicating through.
        /// </summary>
        public cxSDIncidents context;

        /// <summary>
        /// The transaction engine used by the context
        /// </summary>
        public txIncidentBase xactEngine;

        /// <summary>
        /// True if we created the engine and are responsible for it. In auto-
        /// mated processing we create our own engine to flush changes out.
        /// </summary>
        private bool ownsEngine;

        // Cached values
        /// <summary>
        /// Machine name (cached)
        /// </summary>
        private string machineId = null;

        /// <summary>
        /// Machine group name (cached)
        /// </summary>
        private string machineGroup = null;

        /// <summary>
        /// Set of values that have been changed.
        /// </summary>
        public List<IncidentChanges> ChangedValues = new List<IncidentChanges>();
        #endregion

        #region Special properties
        /// <summary>
        /// True if the incident has been deleted.
        /// </summary>
        public bool IncidentDeleted;

        /// <summary>
        /// True if the incident has been closed.
        /// </summary>
        public bool IncidentClosed;
        #endregion

        private Dictionary<string, SD_CustomFields> newCFValues;

        private dsSDIncidents.OrgServDeskDefnRow serviceDeskRow;

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public Incident()
        {
        }

        /// <summary>
        /// Constructor -- define an incident context object with everything
        /// committed.
        /// </summary>
        /// <param name="engine"> Engine to use to access the database</param>
        /// <param name="context">Context through which to access the database</param>
        /// <param name="currentIncident">The actual row being referenced in the current incident.</param>
        public Incident(txIncidentBase engine, cxSDIncidents context, dsSDIncidents.SDIncidentRow currentIncident)
        {
            this.context = context;
            this.xactEngine = engine;
            ownsEngine = false;
            dsIncidents = (dsSDIncidents)context.ContextContents;
            this.currentIncident = currentIncident;
            serviceDeskTemplateId = currentIncident.orgServDeskDefnFK;
        }

        /// <summary>
        /// Constructor for an existing incident
        /// </summary>
        /// <param name="id">ID of the incident to be opened</param>
        /// <param name="partitionID">Partition under which the incident lies</param>
        public Incident(decimal id, decimal partitionID)
        {
            // Retrieve the current header, so we can access the user and scope
            // and keep track of the transaction.
            KContextUtility.HermesHeader = Scripting.Context.HermesHeader;
            // The ids in the Hermes header are captured so that the new engine and context run
            // under the caller's transaction.
            KPartitionID aPartitionID = new KPartitionID(partitionID.ToString());
            decimal originalTranID = KContextUtility.HermesHeader.TranID;
            decimal originalEffectiveID = KContextUtility.HermesHeader.EffectiveID;

            // Mark the engine as owned by us and create a data manager
            ownsEngine = true;
            // The engine and context share one data manager and therefore one connection, which
            // Dispose closes.
            DataManager dataManager = new DataManager(CommonStrings.ApplicationName, false);
            KContextUtility.DataManager = dataManager;

            // Establish engine and context up and ready to go
            xactEngine = new txIncidentBase(originalEffectiveID, aPartitionID.PartitionId, originalTranID);
            xactEngine.DataManager = dataManager;
            context = new cxSDIncidents(originalEffectiveID, partitionID, originalTranID);
            context.DataManager = dataManager;
            dsIncidents = (dsSDIncidents)context.ContextContents;

            // Retrieve the incident 
            currentIncident =  (dsSDIncidents.SDIncidentRow)
                xactEngine.LocateFirst(dsIncidents.SDIncident, "ID", id.ToString(), partitionID);
            // A missing incident throws, so currentIncident is never null after construction.
            if (currentIncident == null)
                throw new ApplicationException(string.Format("Unable to locate incident where ID={0}", id));
            serviceDeskTemplateId = currentIncident.orgServDeskDefnFK;
        }
        #endregion

        #region Helper functions
        /// <summary>
        /// Given a value for the coderef field like "myCodeRef", return the id of 
        /// the corresponding row -- for example, the ID of "myCodeRef".
        /// </summary>
        /// <param name="table">Table we are looking in</param>
        /// <param name="value">coderef value to look for</param>
        /// <returns>The ID field of the corresponinng row</returns>
        private decimal GetIdOfCodeRef(DataTable table, string value)
        {
            // Codes are looked up within this ticket's desk template only. Zero is returned when
            // nothing is found, and setters treat zero as "not found".
            DataRow row = xactEngine.LocateFirst(table, "CodeRef", value,
                "OrgServDeskDefnFK", currentIncident.orgServDeskDefnFK.ToString(), context.PartitionId);
            if (row == null)
                return 0;
            return (decimal)row["ID"];
        }

        /// <summary>
        /// Given a header line for an object return the id.
        /// </summary>
        /// <param name="table">Table we are looking in</param>
        /// <param name="value">ref value to look for</param>
        /// <returns>The ID field of the corresponinng row</returns>
        private decimal GetIdOfRef(DataTable table, string value)
        {
            DataRow row = xactEngine.LocateFirst(table, "Ref", value, context.PartitionId);
            if (row == null)
                return 0;
            return (decimal)row["ID"];
        }

        /// <summary>
        /// Given a value for a row which has a coderef field, return the
        /// coderef field for the specified id. If there is none, return null.
        /// </summary>
        /// <param name="table">Table we are looking in</param>
        /// <param name="keyId">ID value</param>
        /// <returns>The coderef value of the corresponding row, or null</returns>
        private string GetValueForCodeRef(DataTable table, decimal keyId)
        {
            DataRow row = xactEngine.LocateFirst(table, "Id", keyId.ToString(), context.PartitionId);
            if (row == null)
                return null;
            return (string)row["CodeRef"];
        }

        /// <summary>
        /// Given a value for a row which has a ref field, return the
        /// header value for the specified id. If there is none, return null.
        /// </summary>
        /// <param name="table">Table we are looking in</param>
        /// <param name="keyId">ID value</param>
        /// <returns>The ref value of the corresponding row, or null</returns>
        private string GetValueForRef(DataTable table, decimal keyId)
        {
            DataRow row = xactEngine.LocateFirst(table, "Id", keyId.ToString(), context.PartitionId);
            if (row == null)
                return null;
            return (string)row["Ref"];
        }

        /// <summary>
        /// Get the list of related tickets within the context of this ticket.
        /// </summary>
        /// <returns>
        /// A list of related tickets. May be null, if there are no tickets, otherwise
        /// guaranteed to be valid (and of count > 0)
        /// </returns>
        private List<RelatedIncident> GetRelatedTickets()
        {
            // The method returns null rather than an empty list when there are no associations.
            // Callers must check for null.
            List<RelatedIncident> relatedIncidentList = null;

            DataManager dataManager = KContextUtility.DataManager;
            dataManager.ClearParameterCache();
            dataManager.AddParameter("@AdminID", SqlDbType.Int, ParameterDirection.Input, 0, KContextUtility.HermesHeader.AdminID);
            dataManager.AddParameter("@PArtitionID", SqlDbType.Decimal, ParameterDirection.Input, 0, currentIncident.partitionid);
            dataManager.AddParameter("@IncidentID", SqlDbType.Decimal, ParameterDirection.Input, 26, currentIncident.id);
            dataManager.AddParameter("@ScopeID", SqlDbType.Decimal, ParameterDirection.Input, 26, KContextUtility.HermesHeader.ScopeID);
            List<decimal> idList = new List<decimal>();
            using (SqlDataReader reader = dataManager.ExecuteDataReader("kasadmin.sp_GetIncidentAssociations", CommandType.StoredProcedure))
            {
                while (reader.Read())
                {
                    decimal id = (decimal)reader["ID"];
                    // The procedure can return the same ticket more than once, and later rows with
                    // a seen id are skipped.
                    if (idList.Contains(id))
                        continue;

                    idList.Add(id);
                    RelatedIncident incident = new RelatedIncident();
                    incident.id = id;
                    incident.idSpecified = true;
                    incident.IncidentNumber = reader["REF"].ToString();
                    incident.Summary = reader["Summary"].ToString();

                    if (relatedIncidentList == null)
                    {
                        relatedIncidentList = new List<RelatedIncident>();
                    }
                    relatedIncidentList.Add(incident);
                }

                reader.Close();
            }

            return relatedIncidentList;
        }
        #endregion

        #region Access to the top level agent templates
        /// <summary>
        /// Retrieve the row of the current stage
        /// </summary>
        private dsSDIncidents.SDStageRow CurrentStageRow
        {
            get
            {
                return (dsSDIncidents.SDStageRow)xactEngine.LocateFirst(dsIncidents.SDStage,
                    "Id", currentIncident.sdStageFK.ToString(), context.PartitionId);
            }
        }

        /// <summary>
        /// Retrieve the OrgServDeskDefn information 
        /// </summary>
        public dsSDIncidents.OrgServDeskDefnRow ServiceDeskRow
        {
            get 
            {
                // The desk row is cached on first access. It is not refreshed if the template
                // changes later.
                if (this.serviceDeskRow == null)
                    this.serviceDeskRow = (dsSDIncidents.OrgServDeskDefnRow)xactEngine.LocateFirst(dsIncidents.OrgServDeskDefn,
                    "ID", currentIncident.orgServDeskDefnFK.ToString(), context.PartitionId);
                return this.serviceDeskRow;
            }
        }

        /// <summary>
        /// Get the email address of the owning administrator
        /// </summary>
        /// <param name="partnerUserID">Partner1 id</param>
        /// <returns>Email address of the specified id, or null</returns>
        private string GetAdminEmailAddress(decimal partnerUserID)
        {
            string adminEmail = null;

            using (this.context.ConnAcquire())
            {
                string sql = "SELECT * FROM kasadmin.vbo_PartnerUser_Email WHERE partner_ID=@partnerID";
                SqlCommand command = new SqlCommand(sql, this.context.ConnAsHdm);
                command.CommandType = CommandType.Text;
                command.Parameters.AddWithValue("@partnerID", partnerUserID);

                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                        adminEmail = (string)reader["adminEmail"];

                    reader.Close();
                }
            }

            return adminEmail;
        }
        #endregion

        #region Set policies based on helper data
        /// <summary>
        /// Set the policies specified by the policy proc. These are variables that should always be
        /// set when a policy causes a change to a ticket
        /// </summary>
        /// <param name="policyName"></param>
        /// <param name="context"></param>
        private void SetPolicy(string policyName, Context context)
        {
            using (this.context.ConnAcquire())
            {
                string sql = "SELECT * FROM kasadmin.vbo_SDPolicies_Vars WHERE PartitionId=@partitionID AND pol_ref=@policyName";
                SqlCommand command = new SqlCommand(sql, this.context.ConnAsHdm);
                command.CommandType = CommandType.Text;
                command.Parameters.AddWithValue("@partitionID", Scripting.Context.HermesHeader.PartitionId);
                command.Parameters.AddWithValue("@policyName", (object)policyName ?? DBNull.Value);

                using (SqlDataReader reader = command.ExecuteReader())
                {
                    int valueOrdinal = reader.GetOrdinal("pValue");

                    while (reader.Read())
                    {
                        string name = (string)reader["pVariable"];
                        string value;
                        // A null pValue is passed on as null rather than as an empty string.
                        if (!reader.IsDBNull(valueOrdinal))
                            value = (string)reader[valueOrdinal];
                        else
                            value = null;

                        // Only variables already declared in the script are set. Other policy
                        // variables are ignored.
                        if (context.GetScriptVariable(name) != null)
                            context.SetScriptVariable(name, value);
                    }
                    reader.Close();
                }
            }
        }
        #endregion

        #region Boolean vs. character flag conversions
        /// <summary>
        /// Convert a character flag into a boolean.
        /// </summary>
        /// <param name="flag">Flag like "Y" or "N"</param>
        /// <returns>True if flag was "Y", otherwise false</returns>
        private bool BoolFromFlag(string flag)
        {
            return flag == "Y";
        }

        /// <summary>
        /// Convert a boolean into a character flag.
        /// </summary>
        /// <param name="flag">The boolean to convert</param>
        /// <returns>"Y" if flag is true, otherwise "N"</returns>
        private string FlagFromBool(bool flag)
        {
            return flag ? "Y" : "N";
        }
        #endregion

        #region Custom field persistence
        /// <summary>
        /// Deserialize the XML containing custom fields from the customFields field on the incident
        /// into the newCFValues dictionary.
        /// </summary>
        private void DeserializeIncidentCustomFields()
        {
            // A null customFields column leaves every field at the default created by
            // LoadCustomFields.
            if (!currentIncident.IscustomFieldsNull())
            {
                XmlSerializer ser = typeof(CustomFieldValueCollection).GetXmlSerializer();

                XmlTextReader reader = new XmlTextReader(currentIncident.customFields, XmlNodeType.Document, null);
                // DTD processing is prohibited and no resolver is used while the stored XML is
                // parsed.
                reader.DtdProcessing = DtdProcessing.Prohibit;
                reader.XmlResolver = null;
                CustomFieldValueCollection values = (CustomFieldValueCollection)ser.Deserialize(reader);
                
                if (values.Field != null)
                {
                    foreach (CustomField customField in values.Field)
                    {
                        // A field no longer in the desk's definition is skipped.
                        SD_CustomFields field;
                        if (!string.IsNullOrEmpty(customField.fieldName) && newCFValues.TryGetValue(customField.fieldName.ToLower(), out field))
                            field.value = customField.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Take the custom field values in the newCFValues dictionary and serialize them as XML
        /// back into the incident's custom field. Handle the mirroring of that information into
        /// the custom field values table/blob tables as well.
        /// </summary>
        public void SerializeIncidentCustomFields()
        {
            // Do nothing if nothing was loaded or the row is deleted
            if (this.newCFValues == null || this.currentIncident.RowState == DataRowState.Deleted || this.currentIncident.customFields == null)
                return;

            // Create two lists -- one for non-blob custom fields and one for blobs.
            List<KeyValuePair<string,string>> customFieldValues = new List<KeyValuePair<string, string>>();
            List<KeyValuePair<string, string>> customFieldBlobValues = new List<KeyValuePair<string, string>>();

            // Create a collection of custom fields to serialize later back to the main
            // table for convenience
            CustomFieldValueCollection serializedCFs = new CustomFieldValueCollection();
            serializedCFs.Field = new CustomField[newCFValues.Count];

            // Iterate over the custom fields that were loaded and sort them.
            int index = 0;
            foreach (KeyValuePair<string, SD_CustomFields> pair in newCFValues)
            {
                CustomField field = new CustomField();
                field.fieldName = pair.Value.fieldName;
                // A null value is written to the XML as an empty string, while only non-null
                // values go to the value tables below.
                field.Value = string.IsNullOrEmpty(pair.Value.value) ? string.Empty : pair.Value.value;
                serializedCFs.Field[index++] = field;

                if (pair.Value.value != null)
                {
                    string value = pair.Value.value;
                    // If it is a string custom field, then make sure the value stored
                    // is no more than the stringfields actual length. Otherwise
                    // a SQL truncation error can occur
                    if (pair.Value.cfvRef.StartsWith("String"))
                        value = value.Substring(0, Math.Min(pair.Value.value.Length, 200));

                    if (pair.Value.cfvRef.StartsWith("Blob"))
                    {
                        customFieldBlobValues.Add(new KeyValuePair<string, string>(pair.Value.cfvRef, value));
                    }
                    else
                    {
                        // Date values are reparsed, marked as UTC without shifting the clock time,
                        // and stored in a sortable form. For example, "3/4/2020 5:06 PM" becomes
                        // "2020-03-04T17:06:00", with month and day read according to the current
                        // culture. A value that does not parse throws here.
                        if (pair.Value.propertyType == typeof(DateTime))
                        {
                            DateTime dt = System.DateTime.Parse(value);
                            dt = DateTime.SpecifyKind(dt, DateTimeKind.Utc);
                            value = dt.ToString("yyyy-MM-ddTHH:mm:ss");
                        }
                        customFieldValues.Add(new KeyValuePair<string, string>(pair.Value.cfvRef, value));
                    }
                }
            }

            decimal randomId = this.currentIncident.id;
            // A failure to write the value tables is only logged, so the XML on the row is still
            // updated below.
            try
            {
                if (customFieldValues.Count > 0)
                    CustomFieldsValuesDataProvider.AddCustomFieldsValues(randomId, this.currentIncident.partitionid,
                        this.currentIncident.orgServDeskDefnFK.ToString(), this.currentIncident.id,
                        customFieldValues);
            }
            catch (Exception eMetaLayerPrepPopulate)
            {
                CommonFunctions.LogException(this.currentIncident.partitionid, eMetaLayerPrepPopulate,
                                             "Error updating custom fields for ticketid {0} DeskId {1}", this.currentIncident.id,
                                             this.currentIncident.orgServDeskDefnFK);
            }

            try
            {
                if (customFieldBlobValues.Count > 0)
                    CustomFieldsValuesDataProvider.AddCustomFieldsValuesBlob(randomId, this.currentIncident.partitionid,
                        this.currentIncident.orgServDeskDefnFK.ToString(), this.currentIncident.id, customFieldBlobValues);
            }
            catch (Exception eMetaLayerPrepPopulate)
            {
                CommonFunctions.LogException(this.currentIncident.partitionid, eMetaLayerPrepPopulate,
                                             "Error updating blobs for ticketid {0} DeskId {1}", this.currentIncident.id,
                                             this.currentIncident.orgServDeskDefnFK);
            }

            // Serialize the resulting custom field values to XML and save them in the incident
            StringBuilder sb = new StringBuilder();
            XmlSerializer ser = typeof(CustomFieldValueCollection).GetXmlSerializer();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;

            using (XmlWriter xmlWriter = XmlWriter.Create(sb, settings))
            {
                ser.Serialize(xmlWriter, serializedCFs);
                xmlWriter.Close();
            }

            this.currentIncident.customFields = sb.ToString();
        }

        /// <summary>
        /// Load the custom fields associated with this incident. First we locate all the custom
        /// fields of the service desk and load up the values in the newCFValues
        /// dictionary, then load any existing values from the incident row using the
        /// DeserializeIncidentCustomFields() method.
        /// </summary>
        private void LoadCustomFields()
        {
            // If we have already done this once
            // no need to do it again!
            if (this.newCFValues != null)
                return;

            newCFValues = new Dictionary<string, SD_CustomFields>();

            DataObject dataObject = CustomFieldsDataProvider.GetCustomFieldsByOrgServDesk(this.currentIncident.partitionid,
                this.currentIncident.orgServDeskDefnFK.ToString());

            // Create a new custom field object for each one and populate the
            // return datatype based on the fields format
            if (dataObject != null)
            {
                foreach (var record in dataObject.DataRecord)
                {
                    SD_CustomFields customField = new SD_CustomFields();
                    string fieldFormat = record.FindValue("fieldFormat", string.Empty);
                    string fieldName = record.FindValue("fieldNameRef", string.Empty).ToLower();
                    customField.cfvRef = record.FindValue("cfvRef", string.Empty);
                    decimal CustomFieldId = record.FindValue("id", new decimal(-1));

                    if (!string.IsNullOrEmpty(fieldName))
                    {
                        customField.fieldName = fieldName;
                        customField.propertyType = typeof(string);

                        // Check to ensure that this CF type exists in the enumeration.
                        // Unsupported types are logged and kept as strings.
                        if (!Enum.IsDefined(typeof(FieldFormat), fieldFormat))
                        {
                            CommonFunctions.LogDebug(this.currentIncident.partitionid,
                                "Incident procedure: custom field type " + fieldFormat + " is not supported");
                        }
                        else
                        {
                            FieldFormat fieldTypeEnum = (FieldFormat)Enum.Parse(typeof(FieldFormat), fieldFormat);
                            switch (fieldTypeEnum)
                            {
                                case FieldFormat.TrueFalseField:
                                    customField.propertyType = typeof(bool);
                                    break;
                                case FieldFormat.FloatingPointField:
                                    customField.propertyType = typeof(decimal);
                                    break;
                                case FieldFormat.ShortDateField:
                                    customField.propertyType = typeof(DateTime);
                                    break;
                                case FieldFormat.DateTimeField:
                                    customField.propertyType = typeof(DateTime);
                                    break;
                                case FieldFormat.IntegerField:
                                    customField.propertyType = typeof(int);
                                    break;
                                case FieldFormat.DoubleField:
                                    customField.propertyType = typeof(double);
                                    break;
                                case FieldFormat.CurrencyField:
                                    customField.propertyType = typeof(double);
                                    break;
                                case FieldFormat.ListField:
                                    if (!string.IsNullOrEmpty(fieldName))
                                    {
                                        // The list values table is cleared before each fill so
                                        // that one list field never picks up another field's
                                        // values.
                                        dsIncidents.CustomFieldListValues.Clear();
                                        xactEngine.FillRelatedTable(dsIncidents.CustomFieldListValues, "CustomFieldID", CustomFieldId.ToString(), context.PartitionId, false);
                                        customField.FieldListValues = new List<string>();
                                        
                                        foreach (dsSDIncidents.CustomFieldListValuesRow row in dsIncidents.CustomFieldListValues.Rows)
                                        {
                                            if(!row.IslistValueNull())
                                                customField.FieldListValues.Add(row.listValue);
                                        }
                                    }
                                    break;
                            }
                        }

                        // A repeated field name in the definitions keeps the last definition.
                        newCFValues[fieldName] = customField;
                    }
                }
            }

            // Load the custom fields as found in the incident.
            DeserializeIncidentCustomFields();
        }
        #endregion
        #region Notes
        /// <summary>
        /// Given the set of service desk activities generate a list of fresh notes
        /// that were the result of the automatic code.
        /// </summary>
        /// <param name="publicOnly">True if only the public notes should be included</param>
        /// <param name="allNotes">True if all notes (database history) should be included</param>
        /// <param name="asHtml">True if we should add horizontal rulers between each note</param>
        /// <returns>String containing the list of notes</returns>
        private string GetNotes(bool publicOnly, bool allNotes, bool asHtml)
        {
            StringBuilder sb = new StringBuilder();

            // If we need to add the summary note as a result of a change,
            // plug it in at the top here.
            dsSDIncidents.OrgServDeskDefnRow serviceDesk = ServiceDeskRow;
            // The automatic summary note is put at the top only when the desk inserts it
            // automatically and does not hide it.
            if (serviceDesk.autoInsertNoteFlag == "Y" && serviceDesk.autoHiddenNoteFlag == "N")
                sb.Append(xactEngine.NewActivityNote(currentIncident));

            // Fetch everything the first time if that is requested
            DataTable table;
            if (allNotes)
            {
                xactEngine.FillRelatedTable(dsIncidents.SDIncidentActivity, "SDIncidentFK", 
                    currentIncident.id.ToString(), currentIncident.partitionid, false);
                table = dsIncidents.SDIncidentActivity;
            }
            else
            {
                // Without allNotes only the activity rows added in this session are included.
                // GetChanges returns null when there are none, and the check below allows for
                // that.
                table = dsIncidents.SDIncidentActivity.GetChanges(DataRowState.Added);
            }

            if (table != null && table.Rows != null)
            {
                // Build a sorted list by date
                SortedList<DateTime, List<dsSDIncidents.SDIncidentActivityRow>> rowsByDate =
                            new SortedList<DateTime, List<dsSDIncidents.SDIncidentActivityRow>>(new DescendingDateComparer());
                List<dsSDIncidents.SDIncidentActivityRow> list;

                foreach (dsSDIncidents.SDIncidentActivityRow activityRow in table.Rows)
                {
                    if (activityRow.RowState == DataRowState.Deleted)
                        continue;

                    // Do not include notes that have "suppress notifications" set to true
                    if (!activityRow.IssuppressNotifyFlagNull() && activityRow.suppressNotifyFlag != "N")
                        continue;

                    // Do not include the entry if only the public ones are desired and
                    // this one is not public.
                    if (publicOnly && !activityRow.IshiddenFlagNull() && !activityRow.hiddenFlag.Equals("N"))
                        continue;

                    // Locate the rows with the proper editing time.
                    DateTime editingTime;
                    if (activityRow.IsincidentEditDateTimeNull())
                        editingTime = DateTime.Now;
                    else
                        editingTime = activityRow.incidentEditDateTime;

                    // Rows with the same edit time share one bucket, so equal times do not cause a
                    // duplicate-key error in the sorted list.
                    if (!rowsByDate.TryGetValue(editingTime, out list))
                    {
                        list = new List<dsSDIncidents.SDIncidentActivityRow>();
                        rowsByDate.Add(editingTime, list);
                    }
                    list.Add(activityRow);
                }

                // Now for each row that is in the dates, add to the notes
                foreach (KeyValuePair<DateTime, List<dsSDIncidents.SDIncidentActivityRow>> pair in rowsByDate)
                {
                    list = pair.Value;
                    foreach (dsSDIncidents.SDIncidentActivityRow activityRow in list)
                    {
                        // Cannot include deleted rows
                        if (activityRow.RowState == DataRowState.Deleted)
                            continue;

                        // Do not include notes that have "suppress notifications" set to true
                        if (!activityRow.IssuppressNotifyFlagNull() && activityRow.suppressNotifyFlag != "N")
                            continue;

                        // Do not include the entry if only the public ones are desired and
                        // this one is not public.
                        if (publicOnly && !activityRow.IshiddenFlagNull() && !activityRow.hiddenFlag.Equals("N"))
                            continue;

                        // Place a ruler between entries
                        if (sb.Length > 0)
                        {
                            if (asHtml)
                                sb.Append("<br/><hr/><br/>");
                            else
                                sb.Append("\r\n----------------------------------\r\n");
                        }

                        // Append this entry using the appropriate approach
                        if (!activityRow.IssdNoteNull())
                        {
                            string noteText = activityRow.sdNote;
                            if (asHtml)
                                noteText = noteText.Replace("\t", "&nbsp;&nbsp;&nbsp;&nbsp");
                            sb.Append(noteText);
                        }
                    }
                }
            }

            return sb.ToString();
        }
        #endregion

        #region Changes
        /// <summary>
        /// Get the list of related tickets within the context of this ticket.
        /// </summary>
        /// <param name="asList">
        /// True if the list should be a HTML bulleted list, and 
        /// false if it should be a comma-separated list of TicketIds.
        /// </param>
        /// <returns>
        /// The list of related tickets, or an empty string if there are none.
        /// </returns>
        private string GetRelatedTickets(bool asList)
        {
            List<RelatedIncident> relatedIncidentList = GetRelatedTickets();
            StringBuilder sb = new StringBuilder();
            if (relatedIncidentList != null)
            {
                foreach (RelatedIncident incident in relatedIncidentList)
                {
                    // The opening tag is written before the first item and the comma before every
                    // later item, so there is no leading separator.
                    if (sb.Length == 0)
                    {
                        if (asList)
                            sb.AppendLine("<UL>");
                    }
                    else if (!asList)
                        sb.Append(", ");

                    sb.AppendLine(Util.GetMessage(asList ? "RelatedTicketAsLI" : "RelatedTicketAsString", 
                        incident.IncidentNumber, incident.Summary));
                }
                // The closing tag is added only if an opening tag was written.
                if (sb.Length > 0)
                {
                    if (asList)
                        sb.AppendLine("</UL>");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Return true if service billing is intalled, false otherwise
        /// </summary>
        private bool IsServiceBillingInstalled
        {
            get
            {
                Hermes.DataManager dataManager = this.xactEngine.DataManager;
                // A non-null object id means the work order table exists.
                object objResult = dataManager.ExecuteScalar("SELECT OBJECT_ID from sys.tables where object_id=object_id('ksb.workOrders')", CommandType.Text);
                return objResult != null &&  objResult != DBNull.Value;
            }
        }
        #endregion

        #region Completion
        /// <summary>
        /// Destruction -- if we are the owner, push the data out to the disk. 
        /// </summary>
        public void Dispose()
        {
            // Only an object that created its own engine writes the summary note, saves the
            // context and closes the connection. When the engine was passed in, the caller does
            // this.
            if (ownsEngine)
            {
                // Make a final note summarizing changes
                xactEngine.AddNotes(ServiceDeskRow, currentIncident, dsIncidents, DateTime.Now, false);
                context.ContextSave();
                xactEngine.DataManager.CloseConnection();
            }
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Apply the fixed variables to the current situation.
        /// </summary>
        /// <param name="context">Context of the script doing the initializing</param>
        public void Initialize(Pridavex.Scripting.Context context)
        {
            // PolicyName returns an empty string, never null, when no policy is set, so SetPolicy
            // still runs with an empty name.
            string policy = this.PolicyName;
            if (policy != null)
                 SetPolicy(policy, context);
        }
        #endregion

        #region IScriptProperty implementation
        /// <summary>
        /// Returns the type of the property
        /// </summary>
        /// <param name="propertyName">Name of a custom field, with any letters allowed</param>
        /// <returns>Type associated with that property, or null</returns>
        public Type GetPropertyType(string propertyName)
        {
            LoadCustomFields();
            if (newCFValues == null)
                return null;

            SD_CustomFields obj;
            // Property names are matched without regard to case.
            if (!newCFValues.TryGetValue(propertyName.ToLower(), out obj))
                return null;

            return obj.propertyType;
        }

        /// <summary>
        /// Retrieves a custom field from the internal dictionary
        /// </summary>
        /// <param name="propertyName">Name of the custom field</param>
        /// <returns>The value in the custom field</returns>
        public object GetValue(string propertyName)
        {
            object obj = null;

            LoadCustomFields();
            if (newCFValues == null)
                return null;

            SD_CustomFields field;
            if (!newCFValues.TryGetValue(propertyName.ToLower(), out field))
                return null;

            // A null stored value comes back as zero for numeric types and as an empty string for
            // strings, while dates and booleans stay null. An integer field returns a decimal zero
            // rather than an int when its text is empty or does not parse.
            if (field.propertyType != null)
            {
                if (field.value != null)
                {
                    if (field.propertyType == typeof(decimal))
                    {
                        // Decimal, date and double values are parsed with the current culture, and
                        // text that does not parse throws.
                        obj = decimal.Parse(field.value);
                    }
                    else if (field.propertyType == typeof(DateTime))
                    {
                        obj = DateTime.Parse(field.value);
                    }
                    else if (field.propertyType == typeof(int))
                    {
                        try
                        {
                            if (!string.IsNullOrEmpty(field.value))
                                obj = int.Parse(field.value);
                            else
                                obj = decimal.Parse("0");
                        }
                        catch (Exception ex)
                        {
                            CommonFunctions.LogException(1, ex, "Exception handling int");
                            obj = decimal.Parse("0");
                        }
                    }
                    else if (field.propertyType == typeof(double))
                    {
                        obj = double.Parse(field.value);
                    }
                    else
                    {
                        obj = field.value;
                    }
                }
                else // resolved null --
                {
                    if (field.propertyType == typeof(decimal))
                    {
                        obj = decimal.Parse("0");
                    }
                    else if (field.propertyType == typeof(int))
                    {
                        obj = decimal.Parse("0");
                    }
                    else if (field.propertyType == typeof(double))
                    {
                        obj = double.Parse("0");
                    }
                    else if (field.propertyType == typeof(string))
                    {
                        obj = string.Empty;
                    }
                }
            }
            return obj;
        }

        /// <summary>
        /// Sets a custom field in the internal dictionary
        /// </summary>
        /// <param name="propertyName">Name of the custom field</param>
        /// <param name="value">The value in the custom field</param>
        public void SetValue(string propertyName, object value)
        {
            string fieldKey = propertyName.ToLower();
            // value must not be null, because ToString is called before any lookup.
            string strValue = value.ToString();

            LoadCustomFields();
            if (newCFValues == null)
                return;

            SD_CustomFields field;
            if (!newCFValues.TryGetValue(fieldKey, out field))
                return;

            // Look up the value in cache if it is a list
            if (field.FieldListValues != null)
            {
                try
                {
                    // List fields accept only one of their defined values, matched without regard
                    // to case, and the stored spelling is the one from the list. A value not in
                    // the list makes Find return null, which clears the field.
                    string strActualValue = field.FieldListValues.Find(item => string.Compare(item, strValue, true) == 0);
                    field.value = strActualValue;

                    // Each assignment reserialises every custom field straight away, so the XML
                    // column on the row always matches the dictionary.
                    SerializeIncidentCustomFields();
                }
                catch (Exception)
                {
                    throw new ApplicationException(Util.GetMessage("InvalidCustomFieldValue", strValue, propertyName));
                }
            }
            else
            {
                field.value = strValue;

                SerializeIncidentCustomFields();
            }
        }
        #endregion

        #region Service desk variables
        #region SDTimeZoneOffset
        /// <summary>
        /// Time zone in use by this service desk
        /// </summary>
        [MemberColumnNameAttribute("SDTimeZoneOffset")]
        public string SDTimeZoneOffset
        {
            get
            {
                TimeZoneInfo tzi = TimeZoneTools.GetTimeZoneInfo(currentIncident.partitionid,
                    this.SDProcedureTZName);
                return tzi.DisplayName;
            }
        }
        #endregion

        [MemberColumnNameAttribute("StaffPhoneNumber")]
        public string StaffPhoneNumber
        {
            get
            {
                // Only a positive staff key is looked up, and an empty string is returned
                // otherwise.
                if (!currentIncident.IsorgStaffFKNull() && currentIncident.orgStaffFK > 0)
                {
                    Hermes.DataManager dataManager = this.xactEngine.DataManager;
                    dataManager.ClearParameterCache();
                    dataManager.AddParameter("@orgStaffFK", SqlDbType.Decimal, ParameterDirection.Input, 0, this.currentIncident.orgStaffFK);
                    object phoneNumber = string.Empty;
                    phoneNumber = dataManager.ExecuteScalar("select top 1 ph.eaddressNo from kasadmin.orgStaff AS staff join kasadmin.eaddress AS ph ON staff.primaryPhoneFK = ph.id where staff.id = @orgStaffFK", CommandType.Text);
                    return (string)phoneNumber;
                }
                return "";
            }
        }

        #region PartitionID
        [MemberColumnNameAttribute("partitionid")]
        public decimal partitionid
        {
            get
            {             
                return currentIncident.partitionid;
            }
        }
        #endregion
        #region SDProcedureTZName
        /// <summary>
        /// Returns a string representing the time zone in effect for this service desk 
        /// template at "sdProcedureTZName", or an empty string if there is none.
        /// </summary>
        [MemberColumnNameAttribute("sdProcedureTZName")]
        public string SDProcedureTZName
        {
            get
            {
                Hermes.DataManager dataManager = this.xactEngine.DataManager;
                dataManager.ClearParameterCache();
                dataManager.AddParameter("@orgServDeskDefnFK", SqlDbType.Decimal, ParameterDirection.Input, 0, currentIncident.orgServDeskDefnFK);
                
                object objResult = dataManager.ExecuteScalar("SELECT TOP 1 sdProcedureTZName FROM kasadmin.orgServDeskDefn " + 
                                                                "WITH (NOLOCK) WHERE id=@orgServDeskDefnFK", CommandType.Text);
                // ExecuteScalar returns null when there is no row, and DBNull for a null name; an
                // empty string is returned then.
                if (objResult != null && objResult != DBNull.Value)
                {
                    return (string)objResult;
                }

                return "";
            }
        }
        #endregion

        #region SDProcedureAutoDST
        /// <summary>
        /// Returns a bool indicating whether daylight savings should be taken into account when calculting 
        /// dates and times for this service desk
        /// </summary>
        [MemberColumnNameAttribute("sdProcedureAutoDST")]
        public bool SDProcedureAutoDST
        {
            get
            {
                Hermes.DataManager dataManager = this.xactEngine.DataManager;
                dataManager.ClearParameterCache();
                dataManager.AddParameter("@orgServDeskDefnFK", SqlDbType.Decimal, ParameterDirection.Input, 0, currentIncident.orgServDeskDefnFK);
                string strDaylightSavings = "Y";
                
                object objResult = dataManager.ExecuteScalar("SELECT TOP 1 ISNULL(sdProcedureAutoDST,'Y') FROM kasadmin.orgServDeskDefn " +
                                                                "WITH (NOLOCK) WHERE id=@orgServDeskDefnFK", CommandType.Text);
                if (objResult == null)
                {
                    return false;
                }
                else
                {
                    strDaylightSavings = (string)objResult;
                    // A null column is read as "Y". If no template row exists at all, the result
                    // is false.
                    return (strDaylightSavings == "Y");
                }
            }
        }
        #endregion

        #region ServiceDeskId
        /// <summary>
        /// Returns an decimal representing the primary key of the service desk template in effect at 
        /// "orgServDeskDefnFK".
        /// </summary>
        [MemberColumnNameAttribute("orgServDeskDefnFK")]
        public decimal ServiceDeskId
        {
            get
            {
                return currentIncident.orgServDeskDefnFK;
            }
        }
        #endregion

        #region ServiceDesk
        /// <summary>
        /// Returns a string representing the name of the service desk template in effect at 
        /// "orgServDeskDefnFK".
        /// </summary>
        [MemberColumnNameAttribute("orgServDeskDefnFK")]
        public string ServiceDesk
        {
            get
            {
                return GetValueForRef(dsIncidents.OrgServDeskDefn, currentIncident.orgServDeskDefnFK);
            }
        }
        #endregion

        #region TicketId
        /// <summary>
        /// Returns the ticket id associated with the current ticket at "ref".
        /// </summary>
        [MemberColumnNameAttribute("ref")]
        public string TicketId
        {
            get
            {
                return currentIncident._ref;
            }
        }
        #endregion

        #region Summary
        /// <summary>
        /// Returns or replaces the summary text associated with the current ticket at "sdSummary", 
        /// which cannot be a null or empty value when specified.
        /// </summary>
        [MemberColumnNameAttribute("sdSummary")]
        public string Summary
        {
            get
            {
                return currentIncident.sdSummary;
            }

            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    currentIncident.sdSummary = value;
                }
                else
                {
                    // An empty or null summary is replaced by fixed text, so the summary is never
                    // left empty.
                    currentIncident.sdSummary = "Auto summary from procedure";
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns the description of the current ticket at "sdDesc".
        /// </summary>
        [MemberColumnNameAttribute("sdDesc")]
        public string Description
        {
            get
            {
                if (currentIncident.IssdDescNull())
                    return "";
                return currentIncident.sdDesc;
            }
        }

        /// <summary>
        /// Returns the User Name associated with partner1ID specified in the parameters of the
        /// procedure, or "System User" if this information is not available.
        /// </summary>
        public string EditingUserName
        {
            get
            {
                string userName = KContextUtility.HermesHeader.UserName;
                if (string.IsNullOrEmpty(userName))
                    userName = Util.GetMessage("SystemUser");
                return userName;
            }
        }

        /// <summary>
        /// Available as "submitterType". This field contains a string
        /// representing the current submitter type. Either "PARTICIPANT" or "END_USER".
        /// </summary>
        public string SubmitterType
        {
            get
            {
                return currentIncident.submitterType;
            }
        }

        /// <summary>
        /// Available as "submitterName". This field contains a string
        /// representing the current submitter name. If there is no submitter 
        /// name available an empty string is returned.
        /// </summary>
        [MemberColumnNameAttribute("submitterName")]
        public string SubmitterName
        {
            get
            {
                if (currentIncident.IssubmitterNameNull())
                    return "";
                return currentIncident.submitterName;
            }
        }

        /// <summary>
        /// Available as "submitterEmailAddr". This field contains a string representing
        /// the current submitter's email address. If there is no email address
        /// available null is returned.
        /// </summary>
        [MemberColumnNameAttribute("submitterEmailAddr")]
        public string SubmitterEmailAddress
        {
            get
            {
                string submitterEmail = null;
                if (!currentIncident.IssubmitterEmailAddrNull())
                {
                    submitterEmail = currentIncident.submitterEmailAddr;
                }
                else if (currentIncident.submitterType.Equals("PARTICIPANT"))
                {
                    using (this.context.ConnAcquire())
                    {
                        using (SqlCommand command = new SqlCommand("SELECT adminEmail FROM adminDefaults WHERE adminName=@adminName", this.context.ConnAsHdm))
                        {
                            command.CommandType = CommandType.Text;
                            command.Parameters.AddWithValue("@adminName", currentIncident.submitterName);
                            submitterEmail = command.ExecuteScalar() as string;
                        }
                    }
                }

                return submitterEmail;
            }
        }

        /// <summary>
        /// The owner user's email address, or the empty string if there is none
        /// </summary>
        public string OwnerEmailAddress
        {
            get
            {
                if (currentIncident.IspartnerUserFKNull())
                    return "";
                return GetAdminEmailAddress(currentIncident.partnerUserFK);
            }
        }

        /// <summary>
        /// Returns the email address for the assignee partner user
        /// </summary>
        public string AssigneeEmailAddress
        {
            get
            {
                if (currentIncident.IsassigneePartnerUserFKNull())
                    return "";
                return GetAdminEmailAddress(currentIncident.assigneePartnerUserFK);
            }
        }

        /// <summary>
        /// True if the engine is currently processing a ticket merge
        /// </summary>
        public bool InMergeTicket
        {
            get
            {
                return xactEngine.InMergeTicket;
            }
        }

        /// <summary>
        /// Available as "creationDateTime". This field contains a datetime stamp in
        /// the ISO 8601 format representing when this ticket was created.
        /// </summary>
        [MemberColumnNameAttribute("creationDateTime")]
        public DateTime CreateDateTime
        {
            get
            {
                return currentIncident.creationDateTime;
            }
        }

        /// <summary>
        /// Available as "incidentEditDateTime". This field contains a datetime stamp in the ISO 8601 format 
        /// representing when this ticket was last edited, or null if the ticket has not yet been edited.
        /// </summary>
        [MemberColumnNameAttribute("incidentEditDateTime")]
        public DateTime LastEditDateTime
        {
            get
            {
                if (currentIncident.IsincidentEditDateTimeNull())
                    return DateTime.MinValue;
                return currentIncident.incidentEditDateTime;
            }
        }

        /// <summary>
        /// Available as "closedDateTime". This field contains a datetime stamp in the ISO 8601 format 
        /// representing when this ticket was last closed, or null if the ticket has never been closed.
        /// </summary>
        [MemberColumnNameAttribute("closedDateTime")]
        public DateTime ClosedDateTime
        {
            get
            {
                if (currentIncident.IsclosedDateTimeNull())
                    return DateTime.MinValue;
                return currentIncident.closedDateTime;
            }
        }

        /// <summary>
        /// Available as "actualResolutionDate". This field contains a datetime stamp in the ISO 8601 format 
        /// representing the time when this ticket was last resolved, or null if the ticket has never been resolved.
        /// </summary>
        [MemberColumnNameAttribute("actualResolutionDate")]
        public DateTime ResolutionDateTime
        {
            get
            {
                if (currentIncident.IsactualResolutionDateNull())
                    return DateTime.MinValue;
                return currentIncident.actualResolutionDate;
            }
        }

        /// <summary>
        /// Available as "promiseDateTime". This field contains a datetime 
        /// stamp in the ISO 8601 format when this ticket is promised to be resolved/completed 
        /// or null if no date has been set.
        /// </summary>
        [MemberColumnNameAttribute("promiseDateTime")]
        public DateTime ProjectedDate
        {
            get
            {
                if (currentIncident.IspromiseDateTimeNull())
                    return DateTime.MinValue;
                return currentIncident.promiseDateTime;
            }
            set
            {
                currentIncident.promiseDateTime = value;
            }
        }

        /// <summary>
        /// Available as "workPerformedDateTime". This field contains a datetime 
        /// stamp in the ISO 8601 format when work was performed on this ticket 
        /// or null no work has been performed.
        /// </summary>
        [MemberColumnNameAttribute("workPerformedDateTime")]
        public DateTime WorkPerformedDateTime
        {
            get
            {
                if (currentIncident.IsworkPerformedDateTimeNull())
                    return DateTime.MinValue;
                return currentIncident.workPerformedDateTime;
            }
            set
            {
                currentIncident.workPerformedDateTime = value;
            }
        }

        /// <summary>
        /// Available as "escDateTime" This field contains a datetime stamp in the ISO 8601 format 
        /// representing the next escalation level for this ticket, or null if the ticket has 
        /// been escalated to its final level.
        /// </summary>
        [MemberColumnNameAttribute("currentStageEscDateTime")]
        public DateTime EscalationDateTime
        {
            get
            {
                if (currentIncident.IscurrentStageEscDateTimeNull())
                    return DateTime.MinValue;
                return currentIncident.currentStageEscDateTime;
            }
        }

        /// <summary>
        /// Available as "goalDateTime" This field contains a datetime stamp in the ISO 8601 
        /// format representing the time when the next goal action will be performed, or 
        /// null if all goals have been met for the stage.
        /// </summary>
        [MemberColumnNameAttribute("expectedDueDate")]
        public DateTime ExpectedDueDate
        {
            get
            {
                if (currentIncident.IsexpectedDueDateNull())
                    return DateTime.MinValue;
                return currentIncident.expectedDueDate;
            }
        }

        [MemberColumnNameAttribute("currentStageGoalDateTime")]
        public DateTime GoalDateTime
        {
            get
            {
                if (currentIncident.IscurrentStageGoalDateTimeNull())
                    return DateTime.MinValue;
                return currentIncident.currentStageGoalDateTime;
            }
        }

        /// <summary>
        /// Available as "currentStageStartDateTime" This field contains a datetime stamp in the ISO 8601 
        /// format representing the start time for the current stage without any pause actions applied, 
        /// or null if no pause actions have been performed.
        /// </summary>
        [MemberColumnNameAttribute("currentStageStartDateTime")]
        public DateTime StageStartDateTime
        {
            get
            {
                if (currentIncident.IscurrentStageStartDateTimeNull())
                    return DateTime.MinValue;
                return currentIncident.currentStageStartDateTime;
            }
        }

        /// <summary>
        /// The latest public update. Not available as a script variable.
        /// </summary>
        [MemberColumnNameAttribute("lastPublicUpdate")]
        public DateTime LastPublicUpdate
        {
            get
            {
                if (currentIncident.IslastPublicUpdateNull())
                    return DateTime.MinValue;
                return currentIncident.lastPublicUpdate;
            }
        }

        /// <summary>
        /// Available as "machineFK". This field contains a string representing the GUID of the machine associated with this ticket,
        /// or 0 if there is none.
        /// </summary>
        [MemberColumnNameAttribute("machineFK")]
        public decimal AgentGuid
        {
            get
            {
                if (currentIncident.IsmachineFKNull())
                    return 0;
                return currentIncident.machineFK;
            }
        }

        /// <summary>
        /// True if the ticket resulted from a merge
        /// </summary>
        [MemberColumnNameAttribute("merged")]
        public bool Merged
        {
            get
            {
                return currentIncident.merged;
            }
        }

        /// <summary>
        /// Available as "machineFK". This field contains a string representing the 
        /// machine associated with this ticket, or null if there is none.
        /// </summary>
        [MemberColumnNameAttribute("machineFK")]
        public string Machine
        {
            get
            {
                // The name is fetched once and cached. A machine without a name row is queried
                // again on every read, because the cache stays null.
                if (machineId == null && !currentIncident.IsmachineFKNull())
                {
                    // Fetch the machine name -- uses DbSource upon return
                    DataManager dataManager = context.DataManager;
                    dataManager.ClearParameterCache();
                    dataManager.AddParameter("@agentGuid", SqlDbType.Decimal, ParameterDirection.Input, 26, currentIncident.machineFK);
                    using (SqlDataReader reader = dataManager.ExecuteDataReader(
                        "SELECT machName from dbo.machNameTab WHERE agentGuid=@agentGuid", CommandType.Text))
                    {
                        if (reader.Read())
                            machineId = (string)reader[0];
                        reader.Close();
                    }
                }
                return machineId;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    // Clearing the machine also clears its inventory asset, so the two are never
                    // left out of step.
                    currentIncident.SetmachineFKNull();
                    currentIncident.SetinventoryAssetIDNull();
                }
                else
                {
                    // A machine name is only unique within a group, so a group must be set before
                    // a machine can be chosen by name.
                    if (currentIncident.IsmachineGroupFKNull())
                    {
                        throw new ApplicationException(Util.GetMessage("NoMachineGroup"));
                    }

                    bool machineFound = false;
                    DataManager dataManager = context.DataManager;
                    dataManager.ClearParameterCache();
                    dataManager.AddParameter("@name", SqlDbType.NVarChar, ParameterDirection.Input, 100, value);
                    dataManager.AddParameter("@group", SqlDbType.Decimal, ParameterDirection.Input, 26, currentIncident.machineGroupFK);
                    using (SqlDataReader reader = dataManager.ExecuteDataReader(
                         "SELECT AgentGuid FROM machNameTab WHERE machName=@name AND machGroupGuid=@group", CommandType.Text))
                    {
                        if (reader.Read())
                        {
                            currentIncident.machineFK = reader.GetDecimal(0);
                        }
                        reader.Close();
                    }

                    // machineFK may still hold an earlier machine when no row matched. The asset
                    // lookup and machineFound then decide whether the name is accepted.
                    if (!currentIncident.IsmachineFKNull())
                    {
                        dataManager.ClearParameterCache();
                        dataManager.AddParameter("@agentGuid", SqlDbType.Decimal, ParameterDirection.Input, 26, currentIncident.machineFK);
                        using (SqlDataReader reader = dataManager.ExecuteDataReader(
                            "SELECT TOP 1 id FROM Inventory.asset WHERE agentGuid = @agentGuid and assetTypeFK in (1001,1002,1003,1004,1005)", CommandType.Text))
                        {
                            if (reader.Read())
                            {
                                currentIncident.inventoryAssetID = reader.GetDecimal(0);
                                machineFound = true;
                            }
                            reader.Close();
                        }
                    }

                    // The name is rejected unless a matching inventory asset was found as well.
                    // machineFK may already have been changed before this throws.
                    if (!machineFound)
                    {
                        throw new ApplicationException(Util.GetMessage("InvalidMachine", value, MachineGroup));
                    }
                }
            }
        }

        /// <summary>
        /// Available as "machineGroupID". This field contains a string representing
        /// the machine group associated with this ticket, or null if there is none.
        /// </summary>
        [MemberColumnNameAttribute("machineGroupID")]
        public string MachineGroup
        {
            get
            {
                if (machineGroup == null && !currentIncident.IsmachineGroupFKNull())
                {
                    // Fetch the machine group name -- uses DbSource upon return
                    DataManager dataManager = context.DataManager;
                    dataManager.ClearParameterCache();
                    dataManager.AddParameter("@groupGuid", SqlDbType.Decimal, ParameterDirection.Input, 26, currentIncident.machineGroupFK);
                    using (SqlDataReader reader = dataManager.ExecuteDataReader(
                        "SELECT reverseName from dbo.machGroup WHERE machGroupGuid=@groupGuid", CommandType.Text))
                    {
                        if (reader.Read())
                            machineGroup = (string)reader[0];
                        reader.Close();
                    }
                }
                return machineGroup;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    currentIncident.SetmachineGroupFKNull();
                    currentIncident.SetinventoryAssetIDNull();
                }
                else
                {

                    decimal? id = null;
                    decimal? orgID = null;
                    decimal? orgFk = null;

                    DataManager dataManager = context.DataManager;
                    dataManager.AddParameter("@name", SqlDbType.NVarChar, ParameterDirection.Input, 100, value);
                    using (SqlDataReader reader = context.DataManager.ExecuteDataReader(
                     "SELECT mg.machGroupGuid, o.ID, o.orgFK from dbo.machGroup mg LEFT JOIN kasadmin.organization o ON mg.orgFK=o.orgFK WHERE reverseName=@name", 
                        CommandType.Text))
                    {
                        if (reader.Read())
                        {
                            id = reader.GetDecimal(0);
                            if (!reader.IsDBNull(1))
                            {
                                orgID = reader.GetDecimal(1);
                                orgFk = reader.GetDecimal(2);
                            }
                        }

                        reader.Close();
                        dataManager.ClearParameterCache();
                    }

                    // An unknown group name throws before the ticket row is touched.
                    if (id == null)
                    {
                        throw new ApplicationException(Util.GetMessage("InvalidMachineGroup", value));
                    }

                    if (!currentIncident.IsorganizationFKNull())
                    {
                        // This walks up the organisation tree of the machine group until it
                        // reaches the ticket's organisation or runs out of parents. The group is
                        // accepted only if the ticket's organisation is the group's own
                        // organisation or one of its ancestors.
                        while (orgID != null && currentIncident.organizationFK != orgID)
                        {
                            dataManager.AddParameter("@orgID", SqlDbType.Decimal, ParameterDirection.Input, 26, orgFk.Value);
                            using (SqlDataReader reader = context.DataManager.ExecuteDataReader(
                               "SELECT o.ID,o.orgFK from kasadmin.org org INNER JOIN kasadmin.organization o ON o.orgFK=org.parentOrgFK WHERE org.ID=@orgID", CommandType.Text))
                            {
                                if (reader.Read())
                                {
                                    orgID = reader.GetDecimal(0);
                                    orgFk = reader.GetDecimal(1);
                                }
                                else
                                {
                                    orgID = null;
                                    orgFk = null;
                                }
                                reader.Close();
                            }
                        }
                        // A null orgID here means no ancestor matched. It also happens when the
                        // group has no organisation at all.
                        if (orgID == null)
                        {
                            throw new ApplicationException(Util.GetMessage("InconsistentMachineGroup", value, Organization));
                        }
                    }

                    currentIncident.machineGroupFK = id.Value;
                    currentIncident.SetinventoryAssetIDNull();
                    // A machine belongs to one group, so any machine previously set is cleared
                    // when the group changes.
                    currentIncident.SetmachineFKNull();
                    // The cache is updated directly, so the getter does not query again for the
                    // name just set.
                    machineGroup = value;
                }
            }
        }

        /// <summary>
        /// Returns a string representing machine.organization where machine is
        /// the name of the machine associated with this ticket, and where organization
        /// is the name of the organization.
        /// </summary>
        public string FullMachineName
        {
            get
            {
                // With no machine or group the missing part is null and drops out of the
                // concatenation, so the result can be ".group" or "machine.".
                return this.Machine + "." + this.MachineGroup;
            }
            set
            {
                if(string.IsNullOrEmpty(value))
                {
                    currentIncident.SetmachineFKNull();
                    currentIncident.SetmachineGroupFKNull();
                }
                else
                {
                    DataManager dataManager = context.DataManager;
                    dataManager.ClearParameterCache();
                    dataManager.AddParameter("@name", SqlDbType.NVarChar, ParameterDirection.Input, 200, value);
                    dataManager.AddParameter("@partitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, currentIncident.partitionid);

                    bool machineFound = false;

                    decimal machineFK = 0;
                    decimal machineGroupFK = 0;
                    decimal organizationFK = 0;
                    string machineGroup = null;

                    using (SqlDataReader reader = dataManager.ExecuteDataReader(
                         "select m.agentGuid, m.groupName, m.machGroupGuid, o.id as orgFK, o.ref as orgName from machnametab m inner join machGroup g on m.machGroupGuid=g.machGroupGuid inner join kasadmin.organization o on g.orgFK=o.orgFK WHERE displayName=@name AND m.partitionID=@partitionID", 
                         CommandType.Text))
                    {
                        if (reader.Read())
                        {
                            machineFK = reader.GetDecimal(0);
                            machineGroup = reader.GetString(1);
                            machineGroupFK = reader.GetDecimal(2);
                            organizationFK = reader.GetDecimal(3);

                            machineFound = true;
                        }

                        reader.Close();
                    }

                    if (!machineFound)
                    {
                        throw new ApplicationException(Util.GetMessage("InvalidMachineFull", value));
                    }
                    
                    // A machine from another organisation is refused when the ticket already has
                    // an organisation. With no organisation on the ticket, the machine's
                    // organisation is adopted.
                    if (!currentIncident.IsorganizationFKNull() && organizationFK != currentIncident.organizationFK)
                    {
                        throw new ApplicationException(Util.GetMessage("InconsistentMachineGroup", machineGroup, Organization));
                    }

                    // Machine, group and organisation are set together from a single row, so they
                    // stay consistent with each other.
                    currentIncident.machineFK = machineFK;
                    currentIncident.machineGroupFK = machineGroupFK;
                    currentIncident.organizationFK = organizationFK;
                }
            }
        }

        /// <summary>
        /// Returns the symbolic name of the previous stage associated with this ticket at "previousStageFK".
        /// </summary>
        [MemberColumnNameAttribute("previousStageFK")]
        public string PreviousStage
        {
            get
            {
                if (this.currentIncident.IspreviousStageFKNull())
                    return "";
                return GetValueForCodeRef(this.dsIncidents.SDStage, this.currentIncident.previousStageFK);
            }
        }

        /// <summary>
        /// Returns or replaces the symbolic name of the policy associated with this ticket
        /// at "policyRuleFK", or empty string if there is no policy. Setting the policy name also
        /// applies the policy variables to the current script context.
        /// </summary>
        [MemberColumnNameAttribute("policyRuleFK")]
        public string PolicyName
        {
            get
            {
                if (currentIncident.IspolicyRuleFKNull())
                    return "";
                return GetValueForRef(dsIncidents.SDPolicy, currentIncident.policyRuleFK);
            }
            set
            {
                decimal id = GetIdOfRef(dsIncidents.SDPolicy, value);
                // The policy variables are applied to the running script only when the name
                // resolves to a policy.
                if (id != 0)
                {
                    currentIncident.policyRuleFK = id;
                    SetPolicy(value, Scripting.Context.Current);
                }
            }
        }

        /// <summary>
        /// Returns or replaces the symbolic name of the organization associated with this ticket
        /// at "organizationFK". Returns empty string if there is no organization. 
        /// </summary>
        [MemberColumnNameAttribute("organizationFK")]
        public string Organization
        {
            get
            {
                if (currentIncident.IsorganizationFKNull())
                    return "";
                return GetValueForRef(dsIncidents.Organization, currentIncident.organizationFK);
            }
            set
            {
                decimal id = GetIdOfRef(dsIncidents.Organization, value);
                // An unknown organisation name is ignored silently and leaves the row unchanged.
                // The Owner, Assignee, Status, Priority, Severity, Resolution and Category setters
                // behave the same way with an unknown name.
                if (id != 0)
                {
                    // If the organization ID changes, clear everything out that is dependent on the org is set to null -- machine info and org staff info
                    if (currentIncident.IsorganizationFKNull() || (!currentIncident.IsorganizationFKNull() && currentIncident.organizationFK != id))
                    {
                        currentIncident.SetmachineFKNull();
                        currentIncident.SetmachineGroupFKNull();
                        currentIncident.SetorgStaffFKNull();
                        currentIncident.SetinventoryAssetIDNull();
                    }
                    currentIncident.organizationFK = id;
                }
            }
        }

        /// <summary>
        /// Returns the symbolic name of the user that owns this ticket at "partnerUserFK", 
        /// or an empty string if there is no owner. 
        /// </summary>
        [MemberColumnNameAttribute("partnerUserFK")]
        public string Owner
        {
            get
            {
                if (currentIncident.IspartnerUserFKNull())
                    return "";
                return GetValueForRef(dsIncidents.partnerUser, currentIncident.partnerUserFK);
            }
            set
            {
                decimal id = GetIdOfRef(dsIncidents.partnerUser, value);
                if (id != 0)
                {
                    currentIncident.partnerUserFK = id;
                }
            }
        }

        /// <summary>
        /// Returns the symbolic name of the user that is associated with the assignee for this ticket 
        /// at "assigneePartnerUserFK", or an empty string if there is no assignee. 
        /// </summary>
        [MemberColumnNameAttribute("assigneePartnerUserFK")]
        public string Assignee
        {
            get
            {
                if (currentIncident.IsassigneePartnerUserFKNull())
                    return "";
                return GetValueForRef(dsIncidents.partnerUser, currentIncident.assigneePartnerUserFK);
            }
            set
            {
                decimal id = GetIdOfRef(dsIncidents.partnerUser, value);
                if (id != 0)
                {
                    currentIncident.assigneePartnerUserFK = id;
                    currentIncident.assigneeType = "PARTICIPANT";
                }
            }
        }

        /// <summary>
        /// Returns the symbolic name of the pool which is responsible for this ticket 
        /// at "assigneePoolFK", or "" if there is no assignee. 
        /// </summary>
        [MemberColumnNameAttribute("assigneePoolFK")]
        public string Pool
        {
            get
            {
                if (currentIncident.IsassigneePoolFKNull())
                    return "";
                DataRow row =  xactEngine.LocateFirst(dsIncidents.SDPool, "ID", 
                        currentIncident.assigneePoolFK.ToString(), string.Format("orgServDeskDefnFK={0}", 
                        currentIncident.orgServDeskDefnFK.ToString()), currentIncident.partitionid);
                if (row == null)
                    return "";
                return row["poolRef"].ToString();
            }
            set
            {
                DataRow row = xactEngine.LocateFirst(dsIncidents.SDPool, "poolRef", value, 
                    string.Format("orgServDeskDefnFK={0}", currentIncident.orgServDeskDefnFK.ToString()), currentIncident.partitionid);
                if (row != null)
                {
                    currentIncident.assigneePoolFK = (decimal) row["ID"];
                    // Setting a pool or a participant switches assigneeType, so that only the most
                    // recent kind of assignee counts.
                    currentIncident.assigneeType = "POOL";
                }
            }
        }

        /// <summary>
        /// Returns the full name of the manager of the staff member this ticket is associated with."
        /// </summary>
        public string Manager
        {
            get
            {
                string name = null;
                if (!currentIncident.IsorgStaffFKNull())
                {
                    dsSDIncidents.OrgStaffRow staffRow = (dsSDIncidents.OrgStaffRow)xactEngine.LocateFirst(dsIncidents.OrgStaff, "id",
                        currentIncident.orgStaffFK.ToString(), currentIncident.partitionid);
                    if (staffRow != null && !staffRow.IsorgStaffManagerFKNull())
                    {
                        // Manager is also in the staff table
                        dsSDIncidents.OrgStaffRow managerRow = (dsSDIncidents.OrgStaffRow)xactEngine.LocateFirst(dsIncidents.OrgStaff, "ID",
                            staffRow.orgStaffManagerFK.ToString(), currentIncident.partitionid);
                        if (managerRow != null)
                            name = managerRow.staffFullName;
                    }
                }
                return name;
            }
        }

        /// <summary>
        /// Returns the symbolic name of the staff member associated with this ticket at 
        /// "orgStaffFK", or null if there is no staff member. 
        /// </summary>
        [MemberColumnNameAttribute("orgStaffFK")]
        public string Staff
        {
            get
            {
                string name = null;
                if (!currentIncident.IsorgStaffFKNull())
                {
                    dsSDIncidents.OrgStaffRow staffRow = (dsSDIncidents.OrgStaffRow)xactEngine.LocateFirst(dsIncidents.OrgStaff, "id",
                        currentIncident.orgStaffFK.ToString(), currentIncident.partitionid);
                    if (staffRow != null)
                        name = staffRow.staffFullName;
                }
                return name;
            }
        }

        /// <summary>
        /// Returns the phone number associated with this ticket at "submitterPhone", or an empty
        /// string if there is none.
        /// </summary>
        [MemberColumnNameAttribute("submitterPhone")]
        public string StaffPhone
        {
            get
            {
                if (currentIncident.IssubmitterPhoneNull())
                    return "";
                return currentIncident.submitterPhone;
            }
        }

        /// <summary>
        /// Returns the primary email address of the staff member associated with this ticket, 
        /// or null if there is no staff member or email address associated with the staff member.
        /// </summary>
        public string StaffEmail
        {
            get
            {
                string email = null;
                if (!currentIncident.IsorgStaffFKNull())
                {
                    dsSDIncidents.OrgStaffRow staffRow = (dsSDIncidents.OrgStaffRow)xactEngine.LocateFirst(dsIncidents.OrgStaff, "id",
                        currentIncident.orgStaffFK.ToString(), currentIncident.partitionid);
                    if (staffRow != null && !staffRow.IsprimaryEmailFKNull())
                    {
                        SqlCommand command = new SqlCommand("SELECT eaddressNo FROM kasadmin.eAddress WHERE ID=@ID", 
                            this.context.ConnAsHdm);
                        command.CommandType = CommandType.Text;
                        command.Parameters.AddWithValue("@ID", staffRow.primaryEmailFK);
                        object obj = command.ExecuteScalar();
                        if (obj != null && obj != DBNull.Value)
                        {
                            email = obj.ToString();
                            if (email.Length == 0)
                                email = null;
                        }
                    }
                }
                return email;
            }
        }

        /// <summary>
        /// Returns or replaces the symbolic name of the status associated with this ticket 
        /// at "sdStatusFK". Cannot be empty string.
        /// </summary>
        [MemberColumnNameAttribute("sdStatusFK")]
        public string Status
        {
            get
            {
                if (currentIncident.IssdStatusFKNull())
                    return "";
                return GetValueForCodeRef(dsIncidents.SDStatus, currentIncident.sdStatusFK);
            }
            set
            {
                decimal id = GetIdOfCodeRef(dsIncidents.SDStatus, value);
                if (id != 0)
                {
                    currentIncident.sdStatusFK = id;
                }
            }
        }

        /// <summary>
        /// Returns or replaces the symbolic name of the stage associated with this ticket 
        /// at "sdStageFK". Changing the stage invokes the procedure associated with the stage.
        /// </summary>
        [MemberColumnNameAttribute("sdStageFK")]
        public string Stage
        {
            get
            {
                if (currentIncident.IssdStageFKNull())
                    return "";
                return GetValueForCodeRef(dsIncidents.SDStage, currentIncident.sdStageFK);
            }
            set
            {
                decimal id = GetIdOfCodeRef(dsIncidents.SDStage, value);
                // The stage change runs only when the code resolves to a stage, differs from the
                // stored stage and differs from any proposed value still pending on the row.
                // Otherwise a repeated assignment inside the same edit would run the stage
                // procedure a second time.
                if (id != 0 && (currentIncident.IssdStageFKNull() || id != currentIncident.sdStageFK)
                    && (!currentIncident.HasVersion(DataRowVersion.Proposed) || 
                        (decimal)currentIncident["sdStageFK", DataRowVersion.Proposed] != id))
                {
                    // Pending custom field edits are written to the row first, because the stage
                    // change can switch the template and the dictionary is dropped next.
                    SerializeIncidentCustomFields();

                    // Reset the custom fields since they may have changed as a result of a different service desk template
                    this.newCFValues = null;

                    // Establish the processing parameters
                    decimal? oldStageId = currentIncident.IssdStageFKNull() ? (decimal?)null : currentIncident.sdStageFK;
                    bool deletedFlag = false, closedFlag = false;

                    // The stage change may delete or close the ticket. It reports that through the
                    // two ref flags rather than through the row.
                    xactEngine.ProcessStageChange(null, context, currentIncident, oldStageId, id, ref deletedFlag, ref closedFlag);

                    // Record whether the stage change deleted or closed the ticket
                    if (deletedFlag)
                        IncidentDeleted = true;
                    if (closedFlag)
                        IncidentClosed = true;
                }
            }
        }

        /// <summary>
        /// Returns or replaces the symbolic name of the priority associated with this ticket 
        /// at "sdPriorityFK", or empty string if there is no priority. 
        /// </summary>
        [MemberColumnNameAttribute("sdPriorityFK")]
        public string Priority
        {
            get
            {
                if (currentIncident.IssdPriorityFKNull())
                    return "";
                return GetValueForCodeRef(dsIncidents.SDPriority, currentIncident.sdPriorityFK);
            }
            set
            {
                decimal id = GetIdOfCodeRef(dsIncidents.SDPriority, value);
                if (id != 0)
                {
                    currentIncident.sdPriorityFK = id;
                }
            }
        }

        /// <summary>
        /// Returns or replaces the symbolic name of the severity associated with this ticket 
        /// at "sdSeverityFK", or empty string if there is no severity. 
        /// </summary>
        [MemberColumnNameAttribute("sdSeverityFK")]
        public string Severity
        {
            get
            {
                if (currentIncident.IssdSeverityFKNull())
                    return "";
                return GetValueForCodeRef(dsIncidents.SDSeverity, currentIncident.sdSeverityFK);
            }
            set
            {
                decimal id = GetIdOfCodeRef(dsIncidents.SDSeverity, value);
                if (id != 0)
                {
                    currentIncident.sdSeverityFK = id;
                }
            }
        }

        /// <summary>
        /// Returns or replaces the symbolic name of the resolution associated with this ticket 
        /// at "sdSolutionTypeFK". If the solution type is not yet set returns empty string. 
        /// </summary>
        [MemberColumnNameAttribute("sdSolutionTypeFK")]
        public string Resolution
        {
            get
            {
                if (currentIncident.IssdSolutionTypeFKNull())
                    return "";
                return GetValueForCodeRef(dsIncidents.SDSolutionType, currentIncident.sdSolutionTypeFK);
            }
            set
            {
                decimal id = GetIdOfCodeRef(dsIncidents.SDSolutionType, value);
                if (id != 0)
                {
                    currentIncident.sdSolutionTypeFK = id;
                }
            }
        }

        /// <summary>
        /// Returns or replaces the resolution text associated with this ticket at "solutionNote", or empty
        /// string if no resolution text is specified.
        /// </summary>
        [MemberColumnNameAttribute("solutionNote")]
        public string ResolutionText
        {
            get
            {
                if (currentIncident.IssolutionNoteNull())
                    return "";
                return currentIncident.solutionNote;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    currentIncident.SetsolutionNoteNull();
                }
                else
                {
                    currentIncident.solutionNote = value;
                }
            }
        }

        /// <summary>
        /// Returns or replaces the symbolic name of the category associated with this ticket 
        /// at "sdCategoryFK", or empty string if there is no category. 
        /// </summary>
        [MemberColumnNameAttribute("sdCategoryFK")]
        public string Category
        {
            get
            {
                if (currentIncident.IssdCategoryFKNull())
                    return "";
                return CommonFunctions.LocateCategoryFullPathWithPipes(currentIncident.OrgServDeskDefnRow._ref, 
                    currentIncident.partitionid, currentIncident.sdCategoryFK);
            }
            set
            {
                decimal id = CommonFunctions.LocateCategoryIdUsingFullPathWithPipes(currentIncident.OrgServDeskDefnRow._ref, 
                    currentIncident.partitionid, value);
                if (id != 0)
                {
                    currentIncident.sdCategoryFK = id;
                }
            }
        }

        /// <summary>
        /// Returns or replaces the "Mark as Read/Unread" state of the current ticket 
        /// at "markUnreadFlag"
        /// </summary>
        [MemberColumnNameAttribute("markUnreadFlag")]
        public bool ReadFlag
        {
            get
            {
                if (currentIncident.IsmarkUnreadFLAGNull())
                    return false;
                // The column stores the unread state, so this returns its inverse. A null column
                // counts as unread, so the property returns false.
                return !BoolFromFlag(currentIncident.markUnreadFLAG);
            }
            set
            {
                // The column stores the unread state, so the value is stored inverted.
                currentIncident.markUnreadFLAG = FlagFromBool(!value);
            }
        }

        /// <summary>
        /// Returns or replaces the archived state of the current ticket 
        /// at "sdArchieveFlag"
        /// </summary>
        [MemberColumnNameAttribute("sdArchieveFlag")]
        public bool ArchiveFlag
        {
            get
            {
                if (currentIncident.IssdArchieveFlagNull())
                    return false;
                return BoolFromFlag(currentIncident.sdArchieveFlag);
            }
            set
            {
                currentIncident.sdArchieveFlag = FlagFromBool(value);
            }
        }
        #endregion
        #region Service desk API

        /// <summary>
        /// Not available as a script variable.
        /// </summary>
        public string Changes
        {
            get
            {
                return GetNotes(true, false, false);
            }
        }

        /// <summary>
        /// Not available as a script variable.
        /// </summary>
        public string ChangesAsHtml
        {
            get
            {
                return GetNotes(true, false, true);
            }
        }

        /// <summary>
        /// Returns a string containing all notes associated with this ticket, separated by horizontal rulers.
        /// </summary>
        public string AllNotes
        {
            get
            {
                return GetNotes(false, true, true);
            }
        }

        /// <summary>
        /// Returns a string containing all public notes associated with this ticket, separated by horizontal rulers.
        /// </summary>
        public string AllPublicNotes
        {
            get
            {
                return GetNotes(true, true, true);
            }
        }

        /// <summary>
        /// Available as "escLevel". This field contains an integer representing 
        /// the current escalation level of this ticket, or 0 if to escalation has been performed.
        /// </summary>
        [MemberColumnNameAttribute("escLevel")]
        public int EscalationLevel
        {
            get
            {
                int escLevel;
            
                if (this.currentIncident.IsescLevelNull())
                    escLevel = 0;
                else
                    escLevel = this.currentIncident.escLevel;
                return escLevel;
            }
        }

        /// <summary>
        /// Returns an HTML anchor tag containing a link to the associated ticket using the current
        /// URL of the VSA as a basis.
        /// </summary>
        public string TicketURL
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("<a href='");
                Hermes.UtilDataAware genUtil = new Hermes.UtilDataAware();
                sb.Append(genUtil.GetVsaUrl());
                sb.Append("/home.asp?firstIn=true&activeId=18010&activeAction=View&recordId=");
                sb.Append(currentIncident._ref);
                sb.Append("' target='_blank'>");
                sb.Append(currentIncident._ref);
                sb.Append("</a>");
                return sb.ToString();
            }
        }

        /// <summary>
        /// Available as "RelatedTicketsAsString". This field contains a string representing related tickets formatted as a 
        /// comma separated list of TicketIds, or empty string.
        /// </summary>
        public string RelatedTicketsAsString
        {
            get
            {
                return GetRelatedTickets(false);
            }
        }

        /// <summary>
        /// Available as "RelatedTicketsAsBulletedList". This field contains a string representing related tickets formatted as a 
        /// unordered HTML list, or empty string.
        /// </summary>
        public string RelatedTicketsAsBulletList
        {
            get
            {
                return GetRelatedTickets(true);
            }
        }

        /// <summary>
        /// Returns the "Source Type" for this ticket in the "sdSourceType" 
        /// field, one of Admin,Portal,EMail,Alert, or blank if not present.
        /// </summary>
        [MemberColumnNameAttribute("sdSourceType")]
        public string SourceType
        {
            get
            {
                if (currentIncident.IssourceTypeNull())
                    return "";
                return this.currentIncident.sourceType;
            }
        }

        /// <summary>
        /// Available as "hoursWorked". This field contains a floating 
        /// point number reflecting the accumulated hours worked in the
        /// ticket thus far.
        /// </summary>
        public decimal TotalHoursWorked
        {
            get
            {
                decimal hours = 0;
                // Hours added in this session and not yet saved are summed first. The database sum
                // adds the saved ones, and rounding gives two decimal places, so 1.005 becomes
                // 1.00 under the default banker's rounding.
                foreach (dsSDIncidents.SDIncidentActivityHoursRow record in dsIncidents.SDIncidentActivityHours)
                    if (!record.IssdHoursWorkedNull())
                        hours += record.sdHoursWorked;

                // Add the existing hours, too
                DataManager dataManager = KContextUtility.DataManager;
                dataManager.ClearParameterCache();
                dataManager.AddParameter("@IncidentID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.currentIncident.id);
                object obj = dataManager.ExecuteScalar(
                    "select SUM(sdHoursWorked) from kasadmin.SDIncidentActivityHours h inner join kasadmin.SDIncidentActivity a on h.sdIncidentActivityFK=a.id where a.sdIncidentFK=@IncidentID", CommandType.Text);
                if (obj != null && obj != DBNull.Value)
                    hours += (decimal)obj;

                return Math.Round(hours, 2);
            }
        }

        /// <summary>
        /// Available as "billableHoursWorked". This field contains a floating point number reflecting 
        /// the hours worked for this ticket that have been marked as billable.
        /// </summary>
        public decimal TotalBillableHours
        {
            get
            {
                decimal hours = 0;
                foreach (dsSDIncidents.SDIncidentActivityHoursRow record in dsIncidents.SDIncidentActivityHours)
                {
                    dsSDIncidents.SDIncidentActivityRow parentActivity = record.SDIncidentActivityRow;
                    // Only hours whose parent activity is marked billable with "Y" are counted.
                    if (!parentActivity.IsbillableNull() && parentActivity.billable == "Y" && !record.IssdHoursWorkedNull())
                        hours += record.sdHoursWorked;
                }

                // Add to the billable hours
                DataManager dataManager = KContextUtility.DataManager;
                dataManager.ClearParameterCache();
                dataManager.AddParameter("@IncidentID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.currentIncident.id);
                object obj = dataManager.ExecuteScalar(
                    "select SUM(sdHoursWorked) FROM kasadmin.SDIncidentActivityHours h inner join kasadmin.SDIncidentActivity a on h.sdIncidentActivityFK=a.id WHERE a.billable='Y' AND a.sdIncidentFK=@IncidentID", CommandType.Text);
                if (obj != null && obj != DBNull.Value)
                    hours += (decimal)obj;

                return Math.Round(hours, 2);
            }
        }

        /// <summary>
        /// Available as "estHoursWorked". This field contains a floating point number reflecting 
        /// the accumulated estimated hours worked in the ticket thus far.
        /// </summary>
        public decimal EstimatedTaskHours
        {
            get
            {
                decimal hours = 0;
                foreach (dsSDIncidents.sdTaskDetailRow record in dsIncidents.sdTaskDetail)
                    if (!record.IsestHoursNull())
                        hours += record.estHours;

                // Add in ones loaded before now
                DataManager dataManager = KContextUtility.DataManager;
                dataManager.ClearParameterCache();
                dataManager.AddParameter("@IncidentID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.currentIncident.id);
                object obj = dataManager.ExecuteScalar(
                    "select sum(estHours) from kasadmin.sdTaskDetail d where sdIncidentFK=@IncidentID", CommandType.Text);
                if (obj != null && obj != DBNull.Value)
                    hours += (decimal)obj;

                return Math.Round(hours, 2);
            }
        }

        /// <summary>
        /// Available as "actualTaskHours". This field contains a floating 
        /// point number reflecting the accumulated task hours worked in the
        /// ticket thus far.
        /// </summary>
        public decimal ActualTaskHours
        {
            get
            {
                decimal hours = 0;
                foreach (dsSDIncidents.SDIncidentActivityHoursRow record in dsIncidents.SDIncidentActivityHours)
                {
                    dsSDIncidents.SDIncidentActivityRow parentActivity = record.SDIncidentActivityRow;
                    // Only hours whose parent activity is tied to a task detail count as task
                    // hours.
                    if (!parentActivity.IssdTaskDetailFKNull() && !record.IssdHoursWorkedNull())
                        hours += record.sdHoursWorked;
                }

                // Add in ones loaded before now
                DataManager dataManager = KContextUtility.DataManager;
                dataManager.ClearParameterCache();
                dataManager.AddParameter("@IncidentID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.currentIncident.id);
                object obj = dataManager.ExecuteScalar(
                    "select SUM(sdHoursWorked) from kasadmin.SDIncidentActivityHours h inner join kasadmin.SDIncidentActivity a on h.sdIncidentActivityFK=a.id where a.sdIncidentFK=@IncidentID and a.sdTaskDetailFK IS NOT NULL", CommandType.Text);
                if (obj != null && obj != DBNull.Value)
                    hours += (decimal)obj;

                return Math.Round(hours, 2);
            }
        }

        /// <summary>
        /// Available as "WorkOrderNumber". This field contains the work order number
        /// that is associated with the ticket or null if it is not available.
        /// </summary>
        public string WorkOrderNumber
        {
            get
            {
                string workOrderNumber = null;

                // The work order table exists only when service billing is installed, so it is
                // checked before querying.
                if (this.IsServiceBillingInstalled && !currentIncident.IsworkOrderDetailFKNull())
                {
                    Hermes.DataManager dataManager = this.xactEngine.DataManager;
                    dataManager.AddParameter("@workOrderID", SqlDbType.Decimal, ParameterDirection.Input, 26, currentIncident.workOrderDetailFK);
                    object objResult = dataManager.ExecuteScalar(
                        "SELECT workOrderNumber FROM ksb.workOrders WHERE id=@workOrderID", CommandType.Text);
                    if (objResult != null  && objResult != DBNull.Value)
                    {
                        workOrderNumber = objResult.ToString();
                    }
                }

                return workOrderNumber;
            }
        }

        /// <summary>
        /// Available as "WorkOrderName". This field contains the work order name
        /// that is associated with the ticket or null if it is not available.
        /// </summary>
        public string WorkOrderName
        {
            get
            {
                string workOrderName = null;
                if (this.IsServiceBillingInstalled && !currentIncident.IsworkOrderDetailFKNull())
                {
                    Hermes.DataManager dataManager = this.xactEngine.DataManager;
                    dataManager.AddParameter("@workOrderID", SqlDbType.Decimal, ParameterDirection.Input, 26, currentIncident.workOrderDetailFK);
                    object objResult = dataManager.ExecuteScalar(
                       "SELECT workOrderName FROM ksb.workOrders WHERE id=@workOrderID", CommandType.Text);
                    if (objResult != null && objResult != DBNull.Value)
                    {
                        workOrderName = objResult.ToString();
                    }
                }
                return workOrderName;
            }
        }

        /// <summary>
        /// Available as "WorkOrder". This field contains the work order number  
        /// and the Work Order Name that is associated with the ticket
        /// </summary>
        public string WorkOrder
        {
            get
            {
                string workOrder = null;
                string workOrderNumber = this.WorkOrderNumber;
                // A null number means no work order, and the name is then not queried.
                if (workOrderNumber != null)
                {
                    workOrder = workOrderNumber + " - " + this.WorkOrderName;
                }

                return workOrder;
            }
        }

        /// <summary>
        /// Override of the ToString() method.
        /// </summary>
        /// <returns>Incident string</returns>
        public override string ToString()
        {
            return "Incident " + this.TicketId;
        }
        #endregion

        #region Contextual operations
        /// <summary>
        /// Add a note to the current ticket, with the given note text and flags indicating whether it
        /// is hidden or billable and how long the note took in minutes.
        /// </summary>
        /// <param name="text">The note text to add.</param>
        /// <param name="hidden">True if the note is hidden, otherwise false.</param>
        /// <param name="noteMinutes">Not null if there is a time associated with this note.</param>
        /// <param name="billable">True if the note is billable</param>
        /// <param name="defaultUser">The user to record for the notes if the editing user is not set</param>
        /// <param name="useEditingUser">Whether to use the editing user if it is set</param>
        public void AddNote(string text, bool hidden, int noteMinutes, bool billable, string defaultUser, bool useEditingUser)
        {
            DateTime now = DateTime.Now;
            
            // Create a new activity for this
            dsSDIncidents.SDIncidentActivityRow activityRow = this.dsIncidents.SDIncidentActivity.NewSDIncidentActivityRow();
            this.xactEngine.DefaultDataRowFields(activityRow);
            activityRow.creationDateTIME = now;
            activityRow.hiddenFlag = hidden ? "Y" : "N";

            activityRow.incidentEditDateTime = now;

            if (!hidden)
            {
                if (this.currentIncident.IslastPublicUpdateNull() || this.currentIncident.lastPublicUpdate < now)
                {
                    currentIncident.lastPublicUpdate = now;
                }
            }

            if (!currentIncident.IsincidentEditorFKNull())
            {
                activityRow.incidentEditorFK = currentIncident.incidentEditorFK;
            }

            if (this.xactEngine.CurrentUserID != 0)
            {
                activityRow.editingPartnerUserFK = this.xactEngine.CurrentUserID;
            }
            
            activityRow.participantFlag = currentIncident.participantFlag;

            if (!currentIncident.IssdCategoryFKNull())
            {
                activityRow.sdCategoryFK = currentIncident.sdCategoryFK;
            }

            activityRow.sdIncidentFK = currentIncident.id;
            activityRow.sdNote = text;

            if (!currentIncident.IssdPriorityFKNull())
            {
                activityRow.sdPriorityFK = currentIncident.sdPriorityFK;
            }

            if (!currentIncident.IssdSeverityFKNull())
            {
                activityRow.sdSeverityFK = currentIncident.sdSeverityFK;
            }

            if (!currentIncident.IssdSolutionTypeFKNull())
            {
                activityRow.sdSolutionTypeFK = currentIncident.sdSolutionTypeFK;
            }

            if (!currentIncident.IssdStageFKNull())
            {
                activityRow.sdStageFK = currentIncident.sdStageFK;
            }

            if (!currentIncident.IssdStageTranFKNull())
            {
                activityRow.sdStageTranFK = currentIncident.sdStageTranFK;
            }

            if (!currentIncident.IssdStatusFKNull())
            {
                activityRow.sdStatusFK = currentIncident.sdStatusFK;
            }

            // Hardcoded, used to be editable
            activityRow.status = 1;
            activityRow.systemFlag = true;
            activityRow.billable = billable ? "Y" : "N";
            this.dsIncidents.SDIncidentActivity.AddSDIncidentActivityRow(activityRow);

            // If the passed in note time isn't zero, then
            // create a new corresponding hours record
            if (noteMinutes >= 1)
            {
                dsSDIncidents.SDIncidentActivityHoursRow hoursRow = dsIncidents.SDIncidentActivityHours.NewSDIncidentActivityHoursRow();
                this.xactEngine.DefaultDataRowFields(hoursRow);
                // Minutes become fractional hours, so 90 minutes is stored as 1.5. The division is
                // done in double, so the result is not truncated to whole hours.
                hoursRow.sdHoursWorked = (decimal)(noteMinutes / 60.0);
                hoursRow.status = 1;
                hoursRow.hasUserData = "N";
                // The hours row points at the activity row created above, so that row must be
                // given its id before this point.
                hoursRow.sdIncidentActivityFK = activityRow.id;
                hoursRow.sdIncidentFK = activityRow.sdIncidentFK;
                dsIncidents.SDIncidentActivityHours.AddSDIncidentActivityHoursRow(hoursRow);

                // Figure out the editor who is to receive credit for this change
                decimal editingUser = xactEngine.CurrentUserID;
                // Credit goes to the current user only when one is set and useEditingUser is true.
                // Otherwise it goes to the user named by defaultUser.
                if (xactEngine.CurrentUserID == 0 || !useEditingUser)
                {
                    editingUser = UsersDataProvider.GetPartnerUserIdFromName(partitionid, defaultUser);
                }

                SendTimeEvent(activityRow, hoursRow, editingUser);
            }
        }
        #endregion

        #region Send Time Event
        /// <summary>
        /// If necessary sends a time event to the time tracking plugin to 
        /// record the time event associated with the note that was added.
        /// </summary>
        /// <param name="activityRow">Row in SDIncidentActivity</param>
        /// <param name="hoursRow">Coresponding Row in SDIncidentActivityHours</param>
        /// <param name="editingUser">User Id of the user editing the Ticket</param>
        private void SendTimeEvent(
            dsSDIncidents.SDIncidentActivityRow activityRow,
            dsSDIncidents.SDIncidentActivityHoursRow hoursRow,
            decimal editingUser)
        {
            CommonFunctions.LogDebug(partitionid, "Incident.SendTimeEvent - Sending note text to time tracking");

            // construct payload
            IncidentTimeEvent timeEvent = new IncidentTimeEvent();
            
            bool blnWorkOrderEnabled = false;
            DataRecord serviceDesk = OrgServDeskDataProvider.GetSDInfoByTicket(activityRow.sdIncidentFK);
            if (serviceDesk != null)
                blnWorkOrderEnabled = serviceDesk.FindValue("workOrdersFlag", "N") == "Y" ? true : false;

            timeEvent.serviceBillingIntergration = blnWorkOrderEnabled;
            
            // Time bases on tasktable
            timeEvent.incidentActivityId = activityRow.id;
            timeEvent.incidentActivityIdSpecified = true;

            // Time bases on tasktable
            timeEvent.billable = (activityRow.billable == "Y" ? true : false);
            timeEvent.billableSpecified = true;

            // Time bases on tasktable
            if (hoursRow.sdHoursWorked > 0)
                timeEvent.durationInMinutes = hoursRow.sdHoursWorked * 60;

            // Time bases on tasktable
            if (!string.IsNullOrEmpty(activityRow.sdNote))
            {
                // The note text is HTML-encoded before it is placed in the time event.
                timeEvent.Note = System.Web.HttpUtility.HtmlEncode(activityRow.sdNote);
            }
            else
            {
                timeEvent.Note = string.Empty;
            }

            // UI -- for now we are only sending the data from the UI
            timeEvent.source = TimeSenderSource.UI;

            // TimeBases on SDTask -- manual events only for calls to AddNote in a Procedure
            timeEvent.eventType = TimeEventType.UIEvent;
            timeEvent.eventTypeSpecified = true;

            // Time bases on tasktable
            timeEvent.startDate = activityRow.incidentEditDateTime;
            
            // This is the real active note
            timeEvent.incidentId = activityRow.sdIncidentFK;            
            timeEvent.@ref = this.TicketId;
            
            // Get the details of the ticket
            if (!string.IsNullOrEmpty(this.Organization))
            {
                DataRecord sbRecord = GlobalsDataProvider.GetServiceBillingActive(this.partitionid);

                string sbEnabled = "N";
                string sbStatus = "N";
                if (sbRecord != null)
                {
                    sbEnabled = sbRecord.FindValue("activatedFlag", "N");
                    sbStatus = sbRecord.FindValue("status", "N");
                }

                if (sbStatus.Equals("Installed") && sbEnabled.Equals("Y"))
                {
                    decimal orgCustomerFK = GlobalsDataProvider.GetCustomerId(this.Organization, this.partitionid);
                    // A customer id of zero or less means none was found, and it is left
                    // unspecified.
                    if (orgCustomerFK > 0)   // no impact
                    {
                        timeEvent.orgCustomerFK = orgCustomerFK;
                        timeEvent.orgCustomerFKSpecified = true;
                    }
                }
            }

            // Set work order id if the service desk allows it and we can retrieve it from workorders table
            if (!string.IsNullOrEmpty(this.WorkOrder))
            {
                decimal workOrderId = GlobalsDataProvider.GetWorkOrderId(this.WorkOrder, this.partitionid);
                if (workOrderId > 0)
                {
                    timeEvent.workOrderId = workOrderId;
                    timeEvent.workOrderIdSpecified = true;
                }
                else
                {
                    CommonFunctions.LogDebug(this.partitionid, "Failed to find a work order '{0}' for incident '{1}'",
                        this.WorkOrder, this.TicketId);
                }
            }

            string timeEventString = SerializeToString<TimeEvent>(timeEvent);
            CommonFunctions.LogDebug(partitionid, "Incident - Send Time Event, editingUser: {0}, Payload: {1}", editingUser, CommonFunctions.PrintXML(timeEventString));

            // send the thing
            try
            {
                xactEngine.SendToTimeTracking(timeEventString, editingUser);
            }
            catch (Exception eTimeTrackingPlugin)
            {
                CommonFunctions.LogException(partitionid, eTimeTrackingPlugin, "Failed to send time tracking event");
            }
        }

        /// <summary>
        /// Serialize a given object to it's string representation
        /// </summary>
        /// <param name="objectToSerialize">Object to be serialized</param>
        /// <returns>String representing the original object it's passed</returns>
        private string SerializeToString<T>(T objectToSerialize)
        {
            StringBuilder sb = new StringBuilder();
            XmlSerializer serializer = typeof(T).GetXmlSerializer();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                serializer.Serialize(writer, objectToSerialize);
                writer.Close();
            }

            return sb.ToString();
        }
        #endregion

        #region Notes to Related Incidents
        /// <summary>
        /// Add a note to a related ticket
        /// </summary>
        /// <param name="text">Text of the note</param>
        /// <param name="hidden">Whether the note is hidden or not</param>
        public void AddNoteToRelatedTickets(string text, bool hidden)
        {
            List<RelatedIncident> relatedIncidentList = GetRelatedTickets();
            if (relatedIncidentList != null)
            {
                RelatedNote note = new RelatedNote();

                // Fill in all the things
                note.UserName = KContextUtility.HermesHeader.UserName;
                note.NoteText = text;
                note.Hidden = hidden;
                note.EditTime = DateTime.Now;

                ObjectDataSource source = new ObjectDataSource();

                Broker broker = new Broker();
                hermes message = new hermes();
                message.HermesHeader = (hermesHeader)ApplicationBase.Clone(KContextUtility.HermesHeader);
                message.MTTransaction = new mTTransaction();
                message.MTTransaction.Plugin = "Common";
                message.MTTransaction.Conduit = "BackendTransaction";
                message.MTTransaction.Class = "Write";
                message.MTTransaction.Request = new request();

                // One message is sent without waiting for each related ticket. The note data is
                // bound again each time and replaces the previous request data.
                foreach (RelatedIncident incident in relatedIncidentList)
                {
                    note.IncidentNumber = incident.IncidentNumber;
                    Transaction transaction = new Transaction("tAddRelatedNote.xml");
                    System.Xml.XmlElement data = transaction.DataBind(source, note);
                    message.MTTransaction.Request.Data = data.OuterXml;
                    broker.SendOneWay(message);
                }
            }
        }

        #endregion

        #region Other operations
        /// <summary>
        /// Make a call to set the escalation time to a given value. The underlying system is dirtied as a 
        /// result but is not really updated until the procedure terminates. Normally this operation is
        /// performed by adding a note and informing the system what things have been updated.
        /// </summary>
        /// <param name="timeValue">Time value</param>
        /// <param name="timeUnit">Time unit, one of the TimeInterval enumerations.</param>
        public void SetEscalationTime(int timeValue, TimeInterval timeUnit)
        {
            xactEngine.SetEscalationTime(currentIncident, timeValue, timeUnit);
            CommonFunctions.LogDebug(xactEngine.PartitionId, "Setting escalation to {0} {1}", timeValue, timeUnit);
        }

        /// <summary>
        /// Make a call to set the goal time to a given value. The underlying system is dirtied as a 
        /// result but is not really updated until the procedure terminates. Normally this operation is
        /// performed by adding a note and informing the system what things have been updated.
        /// </summary>
        /// <param name="timeValue">Time value</param>
        /// <param name="timeUnit">Time unit, one of the TimeInterval enumerations</param>
        public void SetGoalTime(int timeValue, TimeInterval timeUnit)
        {
            xactEngine.SetGoalTime(currentIncident, timeValue, timeUnit);
            CommonFunctions.LogDebug(xactEngine.PartitionId, "Setting stage goal to {0} {1}", timeValue, timeUnit);
        }

        /// <summary>
        /// Make a call to set the ticket goal time to a given value. The underlying system is dirtied as a 
        /// result but is not really updated until the procedure terminates. Normally this operation is
        /// performed by adding a note and informing the system what things have been updated.
        /// </summary>
        /// <param name="timeValue">Time value</param>
        /// <param name="timeUnit">Time unit, one of the TimeInterval enumerations</param>
        public void SetTicketGoalTime(int timeValue, TimeInterval timeUnit)
        {
            xactEngine.SetTicketGoalTime(currentIncident, timeValue, timeUnit, false);
            CommonFunctions.LogDebug(xactEngine.PartitionId, "Setting ticket goal to {0} {1}", timeValue, timeUnit);
        }

        /// <summary>
        /// Sets the stage goal time remaining to the seconds remaining.
        /// </summary>
        public void SetStageGoalRemainingTime()
        {
            // The incident is taken from the running script context, while currentIncident of this
            // object is also used below. Both are expected to refer to the same ticket.
            Incident incident = (Incident)Context.Current.Instance;

            // If the stage had a goal
            DateTime currentStageGoalDateTime = incident.GoalDateTime;
            // A DateTime.MinValue goal (zero ticks) means no goal is set, and nothing is paused.
            if (currentStageGoalDateTime.Ticks != 0)
            {
                DateTime timeNow = DateTime.Now;
                TimeSpan timeDiff = currentStageGoalDateTime - timeNow;
                // The difference is truncated to whole seconds. It is negative once the goal has
                // passed, and this method stores it unchanged.
                int seconds = (int)timeDiff.TotalSeconds;

                // Compensate for policy coverage
                if (currentIncident.IspolicyRuleFKNull() == false)
                {
                    int coveredSeconds = xactEngine.CalculateRemainingTimeInCoverage(currentIncident, currentStageGoalDateTime);
                    // With a policy, the remaining time counted only inside covered hours replaces
                    // the wall-clock difference, unless that count comes back as zero.
                    if (coveredSeconds != 0)
                        seconds = coveredSeconds;
                }

                //clear out goal date
                incident.currentIncident.SetcurrentStageGoalDateTimeNull();

                //set new time remaining
                incident.currentIncident.stageGoalTimeRemaining = seconds;

                //cancel upcoming Goal missed event
                txIncidentBase.CancelProcedure(incident.context, typeof(StageGoalMissed));
            }
        }

        /// <summary>
        /// Sets the ticket goal time remaining to the seconds remaining.
        /// </summary>
        public void SetTicketGoalRemainingTime()
        {
            Incident incident = (Incident)Context.Current.Instance;

            // If the ticket had a goal
            // ticket goal date is renamed to expectedDueDate
            DateTime expectedDueDate = incident.ExpectedDueDate;
            if (expectedDueDate.Ticks != 0)
            {
                DateTime timeNow = DateTime.Now;
                TimeSpan timeDiff = expectedDueDate - timeNow;
                int seconds = (int)timeDiff.TotalSeconds;
                // A ticket goal that is already due or overdue is never paused. The fact is only
                // logged.
                if (seconds > 0)
                {
                    // Compensate for policy coverage
                    if (currentIncident.IspolicyRuleFKNull() == false)
                    {
                        int coveredSeconds = xactEngine.CalculateRemainingTimeInCoverage(currentIncident, expectedDueDate);
                        // Under a policy the pause happens only if some covered time remains
                        // before the due date. Otherwise the ticket goal is left running.
                        if (coveredSeconds > 0)
                        {
                            incident.currentIncident.ticketGoalTimeRemaining = coveredSeconds;

                            //cancel upcoming Goal missed event
                            txIncidentBase.CancelProcedure(incident.context, typeof(TicketGoalMissed));
                            //clear out goal date
                            currentIncident.SetexpectedDueDateNull();

                            // Clearing this flag goes with clearing the due date, so that a goal
                            // procedure can be assigned again when the timer resumes.
                            incident.currentIncident.goalProcAssignedFlag = "N";
                        }
                        else
                        {
                            CommonFunctions.LogDebug(currentIncident.partitionid, "Tried to pause, but there is no time remaining within the coverage before the expected due date");
                        }
                    }
                    else
                    {
                        incident.currentIncident.ticketGoalTimeRemaining = seconds;

                        //cancel upcoming Goal missed event
                        txIncidentBase.CancelProcedure(incident.context, typeof(TicketGoalMissed));
                        //clear out goal date
                        currentIncident.SetexpectedDueDateNull();

                        incident.currentIncident.goalProcAssignedFlag = "N";
                    }
                }
                else
                {
                    CommonFunctions.LogDebug(currentIncident.partitionid, "Tried to pause, but the due date has already been exceeded");
                }
            }
        }

        /// <summary>
        /// Marks the local incident row as deleted.
        /// </summary>
        public void Delete()
        {
            currentIncident.Delete();
        }

        /// <summary>
        /// Link the current ticket to the specified table.
        /// </summary>
        /// <param name="ticketID">Ticket ID to link to</param>
        public void LinkToTicket(string ticketID)
        {
            dsSDIncidents.SDIncidentRow row = (dsSDIncidents.SDIncidentRow)
                xactEngine.LocateFirst(dsIncidents.SDIncident, "REF", ticketID, currentIncident.partitionid);
            // A ticket reference that cannot be found throws instead of creating a dangling link.
            if (row == null)
                throw new ApplicationException(Util.GetMessage("LinkTicketInvalid"));

            // Determine if they are already linked
            xactEngine.FillRelatedTable(dsIncidents.SDIncidentAssoc, "sdIncident1FK", currentIncident.id.ToString(), currentIncident.partitionid, false);
            xactEngine.FillRelatedTable(dsIncidents.SDIncidentAssoc, "sdIncident2FK", currentIncident.id.ToString(), currentIncident.partitionid, false);
            foreach (DataRow assocRow in dsIncidents.SDIncidentAssoc.Rows)
            {
                decimal id1 = (decimal)assocRow["sdIncident1FK"];
                decimal id2 = (decimal)assocRow["sdIncident2FK"];
                // A link in either direction counts as an existing link, so the same pair is never
                // linked twice.
                if (id1 == currentIncident.id && id2 == row.id
                    || id1 == row.id && id2 == currentIncident.id)
                    throw new ApplicationException(Util.GetMessage("AlreadyLinked", currentIncident._ref, ticketID));
            }

            // Create the association
            decimal aid = Hermes.Util.GetKID();
            dsSDIncidents.SDIncidentAssocRow assocNew =
                (dsSDIncidents.SDIncidentAssocRow)xactEngine.CreateDataRow(dsIncidents.SDIncidentAssoc, aid.ToString(), aid.ToString());
            assocNew.sdIncident1FK = currentIncident.id;
            assocNew.sdIncident2FK = row.id;
            dsIncidents.SDIncidentAssoc.AddSDIncidentAssocRow(assocNew);
        }

        /// <summary>
        /// Returns true if the current ticket at the current time is within coverage.
        /// </summary>
        /// <returns>True if the ticket is within coverage.</returns>
        public bool IsInCoverageSchedule()
        {
            // No coverage = always in schedule
            if (currentIncident.IspolicyRuleFKNull())
                return true;

            // Get a SQL connection
            SqlConnection connection = KContextUtility.DataManager.ADOConnection;

            // Retrieve the coverage map for the policy
            bool coverageExists = false;
            CoverageMap coverageMap = xactEngine.GetCoverageMap(connection, currentIncident.policyRuleFK, out coverageExists);

            // Get the current time stamp adjusted for coverage
            DateTime now = DateTime.Now;
            // The local clock is converted into the time zone of the coverage map before the day
            // and hours are looked up. For example, 17:00 local in a zone two hours ahead is
            // checked as 19:00.
            DateTime nowWithCoverageOffset = TimeZoneInfo.ConvertTime(now, TimeZoneInfo.Local, coverageMap.tziCoverageOffset);

            // Figure out if the covered hours for this coverage schedule for the given day are configured
            HoursCovered coveredHoursForPolicy = coverageMap.GetHoursCovered(nowWithCoverageOffset, true);

            // If specified as the special "not covered" times they are never covered
            if (coveredHoursForPolicy.IsNotCovered)
                return false;

            CommonFunctions.LogDebug(System.Convert.ToDecimal(Scripting.Context.HermesHeader.PartitionId), "InCoverage Schedule: TimeEnd: {0}, nowWithCoverageOffset.TimeOfDay: {1}, coveredHoursforPolicy.TimeStart: {2}, PolicyRuleFK: {3}",
                   coveredHoursForPolicy.TimeEnd, nowWithCoverageOffset.TimeOfDay, coveredHoursForPolicy.TimeStart, currentIncident.policyRuleFK);

            // Compare the time in this timezone with the time for the corresponding day range, if configured
            if (coveredHoursForPolicy.TimeEnd == TimeSpan.Zero ||
                (nowWithCoverageOffset.TimeOfDay > coveredHoursForPolicy.TimeEnd ||
                nowWithCoverageOffset.TimeOfDay < coveredHoursForPolicy.TimeStart))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Add a reference to email messageID to this ticket.
        /// </summary>
        /// <param name="messageID">Message ID referencing this plugin</param>
        public void AddEmailReference(string messageID)
        {
            dsSDIncidents.SDEmailIncidentRow newRow = dsIncidents.SDEmailIncident.NewSDEmailIncidentRow();
            // The email reference row uses the ticket reference rather than its numeric id.
            newRow.id = xactEngine.RandomId;
            newRow.IncidentIdFK = currentIncident._ref;
            newRow.MessageId = messageID;
            newRow.partitionid = currentIncident.partitionid;
            newRow.DTStamp = DateTime.Now;
            dsIncidents.SDEmailIncident.AddSDEmailIncidentRow(newRow);
        }
        #endregion

        #region Create Incident
        /// <summary>
        /// Create a new incident based on the current incident  
        /// </summary>
        /// <param name="serviceDeskName">OrgServDeskDefn ref</param>
        /// <param name="summary">Summary of the new ticket</param>
        /// <param name="description">Description of the new ticket</param>
        /// <returns>The created incident</returns>
        public dsSDIncidents.SDIncidentRow CreateIncident(string serviceDeskName, string summary, string description)
        {
            dsSDIncidents.SDIncidentRow row;

            // Locate the appropriate service desk record and create a service desk ticket for it, if it exists
            dsSDIncidents.OrgServDeskDefnRow serviceDesk = (dsSDIncidents.OrgServDeskDefnRow)this.xactEngine.LocateFirst(this.dsIncidents.OrgServDeskDefn, "REF", serviceDeskName, this.xactEngine.PartitionId);
            // An unknown desk name returns null and creates nothing.
            if (serviceDesk != null)
            {
                // Figure out the sequence for the new ticket
                string newId = this.xactEngine.GetSequence(serviceDesk);

                // Create the new ticket and fill in all its details
                row = (dsSDIncidents.SDIncidentRow)this.xactEngine.CreateDataRow(this.dsIncidents.SDIncident, null, newId);
                row.OrgServDeskDefnRow = serviceDesk;
                row.sdSummary = summary;
                row.sdDesc = description;
                if (!currentIncident.IssubmitterNameNull())
                    row.submitterName = currentIncident.submitterName;
                if (!currentIncident.IssubmitterPhoneNull())
                    row.submitterPhone = currentIncident.submitterPhone;
                row.submitterType = currentIncident.submitterType;
                row.creationDateTime = DateTime.Now;
                row.incidentEditDateTime = row.creationDateTime;

                if (!currentIncident.IsorganizationFKNull())
                    row.organizationFK = currentIncident.organizationFK;
                if (!currentIncident.IsorgStaffFKNull())
                    row.orgStaffFK = currentIncident.orgStaffFK;

                // The new ticket starts unassigned and copies only the submitter, organisation and
                // staff from this ticket.
                row.assigneeType = "NONE";
                row.systemGenFlag = "N";

                // Fill in the default fields
                this.xactEngine.InitializeIncident(row);

                // Add to the table directly
                this.dsIncidents.SDIncident.AddSDIncidentRow(row);

                // Now add the incident -- don't change anything about the ticket per se.
                this.xactEngine.AsynchronousUpdate(row, typeof(txAddIncident));
            }
            else
                row = null;

            return row;
        }
        #endregion

        /// <summary>
        /// Comparer for reverse sort order by date
        /// </summary>
        private class DescendingDateComparer : IComparer<DateTime>
        {
            /// <summary>
            /// Retrieve the comparison values.
            /// </summary>
            /// <param name="x">x time</param>
            /// <param name="y">y time</param>
            /// <returns>-1, 0, or 1 based on which is greater</returns>
            public int Compare(DateTime x, DateTime y)
            {
                // Comparing y with x gives a descending order, newest first.
                return y.CompareTo(x);
            }
        }
    }
}

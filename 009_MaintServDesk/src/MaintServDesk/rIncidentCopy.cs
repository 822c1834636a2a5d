/*
 * Copies one service desk ticket into a new ticket on a chosen target desk, and can then close,
 * archive or delete the original and link the two. OnStart sets isStart, and ReadDataValues reads
 * the source rows' foreign keys into shared nullable fields before it caches the desk definition
 * and the incident. ModifyControls then applies the desk's field rights to the target_ dropdowns,
 * ReadDataList fills those dropdowns from the selected target desk, and TranslateFieldValue maps
 * each source value to a matching target entry. SaveData and ExecuteTransaction act on the
 * original ticket, and FillTemplateDataTable supplies the copied notes and the link row to the
 * base class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using Hermes;
using Pridavex.Model.Interaction;
using Pridavex.Application;
using System.Text;
using Pridavex.Model.ServiceDesk;
using Pridavex.ServiceDesk;

namespace MaintServDesk
{
    /// <summary>
    /// Form handler tied to the rIncidentCopy.xml layout. Several fields cache loaded objects
    /// across calls, so the order in which the overrides run decides which desk definition and
    /// incident they see.
    /// </summary>
    public class rIncidentCopy : IncidentCopyBase
    {
        /// <summary>
        /// Rows from the incidents list view for the current ticket reference. LoadIncident and
        /// TranslateFieldValue both overwrite it.
        /// </summary>
        protected DataTable dtIncidents;

        /// <summary>
        /// Foreign keys shared by every source row that was read. SetValue clears a key to null as
        /// soon as two rows disagree, so after a multi-row read a value is set only if all rows
        /// agree.
        /// </summary>
        private decimal? owner = null;
        private decimal? assignee = null;
        private decimal? pool = null;
        private decimal? status = null;
        private decimal? priority = null;
        private decimal? severity = null;
        private decimal? category = null;
        private decimal? resolution = null;
        private decimal? stage = null;
        private decimal? servDeskId = null;
        /// <summary>
        /// Reference of the ticket being copied. LoadIncident resets it and fills it again, and
        /// TranslateFieldValue reuses it for its own query.
        /// </summary>
        private string incidentRef = "";

        /// <summary>
        /// Loaded once by LoadIncident. Later calls reuse it and do not reload it.
        /// </summary>
        private Incident incidentDef = null;
        /// <summary>
        /// Cached after the first load. Both LoadServiceDeskDefinition overloads do nothing once it
        /// is set, so it stays pointed at the first desk loaded.
        /// </summary>
        private ServiceDeskDefinition serviceDeskDef = null;

        private Pridavex.ServiceDesk.PrivateSessionData sessionData;

        /// <summary>
        /// Set by OnStart and not cleared in this class. While it is true, field values come from
        /// the stored ticket and session input rather than from posted form fields.
        /// </summary>
        private bool isStart = false;

        /// <summary>
        /// Keyed by the lower-cased field name (for example "status"), so "target_" + key gives the
        /// control name.
        /// </summary>
        protected Dictionary<string, AccessType> accessRights;
        protected AccessRights rights;

        /// <summary>
        /// Passes the form layout file name to the base class.
        /// </summary>
        public rIncidentCopy()
            : base("rIncidentCopy.xml")
        {
        }

        /// <summary>
        /// Builds a dropdown list from RefItems. A null array gives an empty list.
        /// </summary>
        private LIST MakeList(RefItem[] items)
        {
            LIST list = new LIST();

            if (items != null)
            {
                foreach (RefItem item in items)
                {
                    // The display text goes in as the item name and the ref as the item value.
                    list.AddItem(item.Value, item.@ref);
                }
            }

            return list;
        }

        /// <summary>
        /// Plain wrapper over the sessionData field.
        /// </summary>
        private Pridavex.ServiceDesk.PrivateSessionData SessionData
        {
            get
            {
                return sessionData;
            }
            set
            {
                sessionData = value;
            }
        }

        /// <summary>
        /// Reads the user name from the request header on each access.
        /// </summary>
        private string CurrentUserName
        {
            get
            {
                return hermes.HermesHeader.UserName;
            }
        }

        /// <summary>
        /// Returns the ref of the first item whose id equals currentValue. It returns null when
        /// currentValue is null, items is null or nothing matches. Example: items with ids 4 and 9
        /// and currentValue 9 give the second item's ref.
        /// </summary>
        private string GetSelectedValue(RefItem[] items, decimal? currentValue)
        {
            string selected = null;

            if (currentValue != null && items != null)
            {
                System.Collections.IEnumerator en = items.GetEnumerator();

                // The loop stops at the first match because selected is no longer null.
                while (selected == null && en.MoveNext())
                {
                    RefItem refItem = (RefItem)en.Current;

                    if (refItem.id == currentValue.Value)
                    {
                        selected = refItem.@ref;
                    }
                }
            }

            return selected;
        }

        /// <summary>
        /// Looks up the desk by servDeskId, so servDeskId must have a value when the definition is
        /// not yet cached.
        /// </summary>
        private void LoadServiceDeskDefinition()
        {
            if (serviceDeskDef == null)
            {
                Pridavex.ServiceDesk.rGetServiceDeskDefinition getServiceDesk = new Pridavex.ServiceDesk.rGetServiceDeskDefinition(this);

                // .Value throws if servDeskId is null.
                serviceDeskDef = getServiceDesk.GetServiceDeskDefinition(servDeskId.Value);
            }
        }

        /// <summary>
        /// Same as the overload above, but looks the desk up by its name or reference string. A
        /// cached definition still wins over the argument.
        /// </summary>
        private void LoadServiceDeskDefinition(string serviceDesk)
        {
            if (serviceDeskDef == null)
            {
                Pridavex.ServiceDesk.rGetServiceDeskDefinition getServiceDesk = new Pridavex.ServiceDesk.rGetServiceDeskDefinition(this);

                serviceDeskDef = getServiceDesk.GetServiceDeskDefinition(serviceDesk);
            }
        }

        /// <summary>
        /// Finds the ticket reference, reads its row from the list view into dtIncidents, and loads
        /// the full Incident on the first call only. Every call repeats the query, so dtIncidents
        /// always reflects the current reference.
        /// </summary>
        private void LoadIncident()
        {
            incidentRef = "";

            DataManager datamanager = new DataManager(hermes.HermesHeader.ConnString);

            MarkedObject markedObject = this.GetActiveMarkedObject();

            // With no marked object, the reference comes from session input on the start request
            // and from the posted ticket_number field afterwards.
            if (markedObject == null)
            {
                if (isStart)
                {
                    incidentRef = this.DeserializeResponseInput<string>("sessiondata");
                }
                else
                {
                    incidentRef = GetValueFromUpdatedFieldCollection("ticket_number");
                }
            }
            else
            {
                // Only the first marked ID is used here, even when several tickets are marked.
                incidentRef = markedObject.ID[0];
            }

            datamanager.AddParameter("@Incident1", System.Data.SqlDbType.VarChar, System.Data.ParameterDirection.Input, 100, incidentRef);
            datamanager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);

            // Both the reference and the partition must match. An empty result makes the Rows[0]
            // access below throw.
            DataSet ds = datamanager.ExecuteDataSet("SELECT * FROM kasadmin.vbo_SDIncidents_List WHERE REF=@Incident1 AND PartitionID=@PartitionID", CommandType.Text);

            dtIncidents = ds.Tables[0];

            // The stored REF from the view is what gets passed on to the incident loader.
            string refValue = dtIncidents.Rows[0]["REF"].ToString();

            // The incident is fetched once and cached for the life of this object.
            if (incidentDef == null)
            {
                // Closes the shared ADO connection before the nested loader, which is built on
                // this object, runs its own queries.
                ADODataManager.CloseConnection();

                Pridavex.ServiceDesk.rGetIncident getIncident = new Pridavex.ServiceDesk.rGetIncident(this);

                // The loader fetches the desk definition only when none is cached. Otherwise the
                // cached one is attached below, so the incident and the form share one definition
                // object.
                bool getServDef = (serviceDeskDef == null);

                incidentDef = getIncident.GetIncident(refValue, getServDef);

                if (!getServDef)
                {
                    incidentDef.ServiceDeskDefinition = serviceDeskDef;
                }
            }
        }

        /// <summary>
        /// Folds one row's column value into a value shared across rows. Row 0 sets it when the
        /// cell is a decimal. A later row clears it when its decimal differs or when its cell is
        /// not a decimal, such as DBNull. Example: rows holding 5, 5, 7 give 5, then 5, then null.
        /// A DBNull on row 0 leaves the prior value untouched.
        /// </summary>
        private void SetValue(int rowNumber, object value, ref decimal? commonValue)
        {
            if (value is decimal)
            {
                // On the first row a decimal always replaces the current value, whatever it held.
                if (rowNumber == 0)
                {
                    commonValue = (decimal)value;
                }
                else if (commonValue != null && commonValue.Value != (decimal)value)
                {
                    commonValue = null;
                }
            }
            else
            {
                // A non-decimal cell after the first row means the rows cannot share a value.
                if (rowNumber > 0 && commonValue != null)
                {
                    commonValue = null;
                }
            }
        }

        /// <summary>
        /// Reads SDIncident rows for the source ticket or tickets and folds their foreign keys into
        /// the shared fields. It then caches the desk definition and incident before the base class
        /// reads its own values. OnActionCommand also calls it again when the target desk changes.
        /// </summary>
        protected override void ReadDataValues()
        {
            DataTable dt;
            DataRow dr;

            int rowIndex = 0;

            DataManager datamanager = new DataManager(hermes.HermesHeader.ConnString);

            MarkedObject markedObject = this.GetActiveMarkedObject();

            // Single-ticket path: the reference is resolved the same way as in LoadIncident, and
            // rowIndex stays 0.
            if (markedObject == null)
            {
                if (isStart)
                {
                    incidentRef = this.DeserializeResponseInput<string>("sessiondata");
                }
                else
                {
                    incidentRef = GetValueFromUpdatedFieldCollection("ticket_number");
                }

                datamanager.AddParameter("@incidentID", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, incidentRef);


                datamanager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);

                // Same reference and partition filter as LoadIncident, but on the base table,
                // which has the raw foreign key columns.
                DataSet ds = datamanager.ExecuteDataSet("SELECT * FROM kasadmin.SDIncident WHERE REF=@incidentID AND PartitionID=@PartitionID", CommandType.Text);

                dt = ds.Tables[0];

                // Assumes the reference matched a row. An empty table makes this throw.
                dr = dt.Rows[0];

                // The same ten columns are folded in both branches. Each target field must receive
                // the value read from the column paired with it.
                SetValue(rowIndex, dr["ORGSERVDESKDEFNFK"], ref servDeskId);
                SetValue(rowIndex, dr["SDSTAGEFK"], ref stage);
                SetValue(rowIndex, dr["PARTNERUSERFK"], ref owner);
                SetValue(rowIndex, dr["ASSIGNEEPARTNERUSERFK"], ref assignee);
                SetValue(rowIndex, dr["ASSIGNEEPOOLFK"], ref pool);
                SetValue(rowIndex, dr["SDSTATUSFK"], ref status);
                SetValue(rowIndex, dr["SDPRIORITYFK"], ref priority);
                SetValue(rowIndex, dr["SDSEVERITYFK"], ref severity);
                SetValue(rowIndex, dr["SDSOLUTIONTYPEFK"], ref resolution);
                SetValue(rowIndex, dr["SDCATEGORYFK"], ref category);
            }
            else
            {
                // Multi-ticket path: each non-empty marked ID is queried in turn, and the shared
                // fields end up holding only keys common to all of them.
                foreach (string sid in markedObject.ID)
                {
                    // Empty IDs are skipped and do not advance rowIndex, so the first non-empty ID
                    // is still treated as row 0.
                    if (!string.IsNullOrEmpty(sid))
                    {
                        datamanager.AddParameter("@incidentID", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, sid);

                        datamanager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);

                        DataSet ds = datamanager.ExecuteDataSet("SELECT * FROM kasadmin.SDIncident WHERE REF=@incidentID AND PartitionID=@PartitionID", CommandType.Text);

                        dt = ds.Tables[0];

                        dr = dt.Rows[0];

                        SetValue(rowIndex, dr["ORGSERVDESKDEFNFK"], ref servDeskId);
                        SetValue(rowIndex, dr["SDSTAGEFK"], ref stage);
                        SetValue(rowIndex, dr["PARTNERUSERFK"], ref owner);
                        SetValue(rowIndex, dr["ASSIGNEEPARTNERUSERFK"], ref assignee);
                        SetValue(rowIndex, dr["ASSIGNEEPOOLFK"], ref pool);
                        SetValue(rowIndex, dr["SDSTATUSFK"], ref status);
                        SetValue(rowIndex, dr["SDPRIORITYFK"], ref priority);
                        SetValue(rowIndex, dr["SDSEVERITYFK"], ref severity);
                        SetValue(rowIndex, dr["SDSOLUTIONTYPEFK"], ref resolution);
                        SetValue(rowIndex, dr["SDCATEGORYFK"], ref category);
                        // Advancing the index makes SetValue compare later rows with the first
                        // instead of overwriting.
                        rowIndex++;
                    }
                }
            }

            // The desk must be loaded before LoadIncident so that the incident loader is told not
            // to fetch the desk again and the cached definition is attached to the incident.
            LoadServiceDeskDefinition();
            LoadIncident();

            // Runs last so the base class sees the incident and desk already loaded.
            base.ReadDataValues();
        }

        /// <summary>
        /// The targetServDesk command re-reads all data values, so the form is rebuilt after a new
        /// target desk is chosen. It returns true instead of passing the command to the base class.
        /// </summary>
        protected override bool OnActionCommand(string actionCommand)
        {
            if (actionCommand.Equals("targetServDesk"))
            {
                ReadDataValues();
                return true;
            }

            return base.OnActionCommand(actionCommand);
        }

        /// <summary>
        /// Marks the start request before the base start logic runs, because that logic may call
        /// the overrides that check isStart.
        /// </summary>
        protected override void OnStart()
        {
            isStart = true;

            base.OnStart(); 
        }

        /// <summary>
        /// Shows which ticket is being copied, then turns the desk's field rights into control
        /// settings on the target_ dropdowns before the base class applies its own changes.
        /// </summary>
        protected override void ModifyControls()
        {
            // Relies on incidentDef and serviceDeskDef having been loaded by ReadDataValues.
            AddMessage(KS_MESSAGE_TYPES.KS_MESSAGE_INFORMATION, this.GetMessage("CopyTicketLabel", incidentDef.IncidentNumber));

            accessRights = new Dictionary<string, AccessType>();

            // Only the first access rights entry of the desk is used. If the desk has none, the
            // default rights for the desk name are fetched instead.
            if (serviceDeskDef.AccessRights != null)
            {
                rights = serviceDeskDef.AccessRights[0];
            }
            else
            {
                Pridavex.ServiceDesk.rGetServiceDeskDefinition getServiceDesk = new Pridavex.ServiceDesk.rGetServiceDeskDefinition(this);

                rights = getServiceDesk.GetDefaultAccessRights(serviceDeskDef.Name);
            }

            if (rights != null)
            {
                foreach (FieldRight right in rights.FieldRights)
                {
                    // Only these seven fields have target_ dropdowns that the switch below
                    // adjusts. Other field rights are ignored.
                    if (right.FieldName.Equals("Status") || right.FieldName.Equals("Priority") || right.FieldName.Equals("Severity") || right.FieldName.Equals("Category") ||
                        right.FieldName.Equals("Assignee") || right.FieldName.Equals("Resolution") || right.FieldName.Equals("Stage"))
                    {
                        // A second right with the same field name would make Dictionary.Add throw.
                        accessRights.Add(right.FieldName.ToLower(), right.AccessType);
                    }
                }
            }

            //Remove row from target ticket form based on access rights defined.
            if (accessRights != null && accessRights.Count > 0)
            {
                foreach (KeyValuePair<string, AccessType> pair in accessRights)
                {
                    // The cast throws if the control exists but is not a combo box. A missing
                    // control or meta field skips that entry.
                    ViewComboboxField comboField = (ViewComboboxField)FindControlByName("target_" + pair.Key);

                    Field metaField = FindMetaField("target_" + pair.Key);

                    // Both the control and its metadata are needed because visibility and required
                    // flags live on the metadata while edit and disable flags live on the control.
                    if (comboField != null && metaField != null)
                    {
                        switch (pair.Value)
                        {
                            // Edit makes the combo editable and leaves its other flags as they
                            // are.
                            case AccessType.Edit:
                                {
                                    comboField.editable = true;
                                }
                                break;
                            // Hidden disables the combo and also hides the field and drops its
                            // required flag, so a hidden field cannot block saving.
                            case AccessType.Hidden:
                                {
                                    comboField.disabled = true;

                                    metaField.hidden = true;
                                    metaField.visible = false;
                                    metaField.required = false;

                                    // The resolution text box belongs with the resolution
                                    // dropdown, so it is hidden and disabled along with it.
                                    if (pair.Key == "resolution")
                                    {
                                        Field metaField2 = FindMetaField("target_" + "resolutiontext");

                                        metaField2.hidden = true;
                                        metaField2.visible = false;
                                        metaField2.required = false;

                                        ViewMultiLineStringField multiField1 = (ViewMultiLineStringField)FindControlByName("target_" + "resolutiontext");

                                        multiField1.disabled = true;
                                    }
                                }
                                break;
                            // Required only sets the flag and leaves the control enabled.
                            case AccessType.Required:
                                {
                                    metaField.required = true;
                                }
                                break;
                            // Visible and any unknown access type show the field read-only by
                            // disabling the combo. For resolution, the text box is disabled too.
                            case AccessType.Visible:
                            default:
                                {
                                    comboField.disabled = true;

                                    if (pair.Key == "resolution")
                                    {
                                        ViewMultiLineStringField multiField2 = (ViewMultiLineStringField)FindControlByName("target_" + "resolutiontext");

                                        multiField2.disabled = true;
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            
            // The base changes run after the rights-based ones, so the base class has the final
            // say on these controls.
            base.ModifyControls();
        }

        /// <summary>
        /// Builds the options for one dropdown. Desk-specific lists are read for the posted target
        /// desk, assignee options come from the cached desk's participants, and note_handling
        /// returns a fixed list. All lists except note_handling are then de-duplicated by name,
        /// sorted, and given a leading "Unspecified" entry where the field allows one.
        /// </summary>
        protected override LIST ReadDataList(string fieldName, string sDataSourceName, string dataSourceNameColumn, string dataSourceValueColumn, bool usePartitionId, ref string currentValue)
        {
            LIST list = new LIST();

            LIST finalList = new LIST();

            // Target desks are read on every request, including the start request, so a desk can
            // be chosen before the other target lists can be filled.
            if ((fieldName.Equals("target_service_desk")))
            {
                ADODataManager.ClearParameterCache();

                ADODataManager.AddParameter("@PartitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 0, this.PartitionID);
                ADODataManager.AddParameter("@TemplateType", System.Data.SqlDbType.Int, System.Data.ParameterDirection.Input, 0, incidentDef.ServiceDeskDefinition.TemplateType);
                ADODataManager.AddParameter("@name", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, incidentDef.ServiceDeskDefinition.Name);
                // Session and scope IDs feed the scope function, so only desks the current scope
                // can access are listed.
                ADODataManager.AddParameter("@sessionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, this.SessionID);
                ADODataManager.AddParameter("@scopeID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, this.CurrentScopeID);

                // Item name is the desk REF and item value is the desk ID as text. That ID is what
                // later comes back as the posted target_service_desk value.
                using (SqlDataReader reader = ADODataManager.ExecuteDataReader("SELECT ID, REF FROM kasadmin.OrgservDeskDefn WHERE PartitionID=@PartitionID AND dbo.fn_ScopeCanAccessSD(@sessionID, @scopeID, ref, @partitionID)=1", CommandType.Text))
                {
                    while (reader.Read())
                    {
                        list.AddItem(reader.GetString(1), reader.GetDecimal(0).ToString());
                    }

                    reader.Close();
                }

                ADODataManager.ClearParameterCache();

                // With no accessible desk the copy cannot proceed, so a fatal error is raised
                // instead of showing an empty list.
                if (list.Count == 0)
                {
                    AddFatalError(GetMessage("NoOtherDesks"));
                }

            }

            // Other target lists depend on a posted target desk, so they stay empty on the start
            // request, and later ones stay empty until a desk is selected.
            if (!isStart)
            {
                // Holds the selected desk ID, or nothing if none has been chosen. Each
                // desk-specific branch below skips the lookup when it is empty.
                string descRef = GetValueFromUpdatedFieldCollection("target_service_desk");

                if (fieldName.Equals("target_status"))
                {
                    if (!string.IsNullOrEmpty(descRef))
                    {
                        // The same reader serves each field, with only the lookup table name
                        // changing: SDStatus, SDPriority, SDCategory, SDSeverity, SDStage,
                        // SDSolutionType.
                        LIST myList = ReadDataLists.ReadDataListServDeskField(hermes, hermes.HermesHeader.PartitionId, "SDStatus", descRef);
                        foreach (Item newItem in myList)
                        {
                            list.Add(newItem);
                        }
                    }
                }
                else if (fieldName.Equals("target_priority"))
                {
                    if (!string.IsNullOrEmpty(descRef))
                    {
                        LIST myList2 = ReadDataLists.ReadDataListServDeskField(hermes, hermes.HermesHeader.PartitionId, "SDPriority", descRef);
                        foreach (Item newItem in myList2)
                        {
                            list.Add(newItem);
                        }
                    }
                }
                else if (fieldName.Equals("target_category"))
                {
                    if (!string.IsNullOrEmpty(descRef))
                    {
                        LIST myList3 = ReadDataLists.ReadDataListServDeskField(hermes, hermes.HermesHeader.PartitionId, "SDCategory", descRef);
                        foreach (Item newItem in myList3)
                        {
                            list.Add(newItem);
                        }
                    }
                }
                else if (fieldName.Equals("target_severity"))
                {
                    if (!string.IsNullOrEmpty(descRef))
                    {
                        LIST myList4 = ReadDataLists.ReadDataListServDeskField(hermes, hermes.HermesHeader.PartitionId, "SDSeverity", descRef);
                        foreach (Item newItem in myList4)
                        {
                            list.Add(newItem);
                        }
                    }
                }
                else if (fieldName.Equals("target_stage"))
                {
                    if (!string.IsNullOrEmpty(descRef))
                    {
                        LIST myList5 = ReadDataLists.ReadDataListServDeskField(hermes, hermes.HermesHeader.PartitionId, "SDStage", descRef);
                        foreach (Item newItem in myList5)
                        {
                            list.Add(newItem);
                        }
                    }
                }
                else if (fieldName.Equals("target_resolution"))
                {
                    if (!string.IsNullOrEmpty(descRef))
                    {
                        LIST myList6 = ReadDataLists.ReadDataListServDeskField(hermes, hermes.HermesHeader.PartitionId, "SDSolutionType", descRef);
                        foreach (Item newItem in myList6)
                        {
                            list.Add(newItem);
                        }
                    }
                }
                else if (fieldName.Equals("target_assignee"))
                {
                    // The empty-value prompt is sorted with the participants below, so it is not
                    // guaranteed to stay first.
                    list.AddItem(GetMessage("SelectAssignee"), "");

                    if (serviceDeskDef != null && serviceDeskDef.Participants != null && serviceDeskDef.Participants.Length > 0)
                    {
                        foreach (Participant participant in serviceDeskDef.Participants)
                        {
                            // Values carry a U prefix for users and P for pools.
                            // TranslateFieldValue reads that first character to set the assignee
                            // type and strips it to get the ref.
                            if (participant.isPool == false)
                            {
                                list.AddItem(participant.Value, "U" + participant.@ref);
                            }
                            else
                            {
                                list.AddItem(participant.Value, "P" + participant.@ref);
                            }
                        }
                    }
                }
            }
            // Returned before sorting, so this list keeps its fixed order and gets no Unspecified
            // entry.
            if (fieldName.Equals("note_handling"))
            {
				LIST myList7 = new LIST();

                myList7.AddItem(GetMessage("DontCopyNotes"), "1");
                myList7.AddItem(GetMessage("CopyNotes"), "2");

                return myList7;
            }

            // Names are de-duplicated, and the first item with a given name keeps its value. The
            // SortedList orders the rest by name with the default string comparer. Example:
            // High→3, Low→1, High→7 becomes High→3, Low→1.
            SortedList<string, string> tempList = new SortedList<string, string>();
            Dictionary<string, string> sortHelper = new Dictionary<string, string>();

            foreach (Item item in list)
            {
                if (!sortHelper.ContainsKey(item.Name))
                {
                    tempList.Add(item.Name, item.Value);
                    sortHelper.Add(item.Name, item.Value);
                }
            }
            // The "!NULL!" entry goes first, ahead of the sorted items. TranslateFieldValue
            // returns the same value when the source value has no match on the target desk.
            if (fieldName.Equals("target_status"))
            {
                finalList.AddItem(GetMessage("UnspecifiedStatus"), "!NULL!");
            }
            else if (fieldName.Equals("target_priority"))
            {
                finalList.AddItem(GetMessage("UnspecifiedPriority"), "!NULL!");
            }
            else if (fieldName.Equals("target_category"))
            {
                finalList.AddItem(GetMessage("UnspecifiedCategory"), "!NULL!");
            }
            else if (fieldName.Equals("target_severity"))
            {
                finalList.AddItem(GetMessage("UnspecifiedSeverity"), "!NULL!");
            }
            else if (fieldName.Equals("target_stage"))
            {
                finalList.AddItem(GetMessage("UnspecifiedStage"), "!NULL!");
            }
            else if (fieldName.Equals("target_resolution"))
            {
                finalList.AddItem(GetMessage("UnspecifiedResolution"), "!NULL!");
            }
            // Sorted items follow any Unspecified entry. For target_assignee and
            // target_service_desk there is no such entry.
            foreach (KeyValuePair<string, string> kvp in tempList)
            {
                finalList.AddItem(kvp.Key, kvp.Value);
            }
            return finalList;
        }

        /// <summary>
        /// Closes, and optionally archives, the original ticket when the user asked for it, then
        /// lets the base class save the copy. The new response ID, the link choice and the chosen
        /// action are stored as output for later steps.
        /// </summary>
        protected override int SaveData()
        {
            // Expected values here are close, close_archive, delete and do_nothing. A null value
            // makes Equals throw.
            string action = GetValueFromUpdatedFieldCollection("ticket_action_radio");

            if (action.Equals("close") || action.Equals("close_archive"))
            {
                // Uses the status whose display text is exactly "Closed" on the original desk. If
                // none matches, the status stays as it was, but the ticket is still flagged
                // closed.
                foreach (RefItem refItem in incidentDef.ServiceDeskDefinition.Status)
                {
                    if (refItem.Value.Equals("Closed"))
                    {
                        incidentDef.Status = refItem.@ref;
                        break;
                    }
                }

                // The Specified flags go with each value so the update includes it.
                incidentDef.IsClosed = true;
                incidentDef.IsClosedSpecified = true;

                // Archiving is only reached inside the close branch, so an archived original is
                // always closed as well.
                if (action.Equals("close_archive"))
                {
                    incidentDef.IsArchived = true;
                    incidentDef.IsArchivedSpecified = true;
                }

                Pridavex.ServiceDesk.rUpdateIncident updateIncident = new Pridavex.ServiceDesk.rUpdateIncident(this);

                bool isArchived = false;

                // The original is updated before the copy is saved. The returned archive flag is
                // not used here.
                updateIncident.UpdateIncident(incidentDef, out isArchived);
            }

            // The result of the base save is not checked, and this method returns 0 in either
            // case.
            base.SaveData();

            // decimal.Parse throws if the response ID is not numeric.
            decimal articleID = decimal.Parse(this.ResponseId);

            string link = GetValueFromUpdatedFieldCollection("link_ticket_checkbox");

            this.SerializeResponseOutput("kbArticleID", articleID);
            this.SerializeResponseOutput("linkIncidents", link);

            // The raw action string is stored, not a yes or no value. Any reader has to compare it
            // with "delete" and the other action values.
            this.SerializeResponseOutput("deleteOriginalIncident", action);

            SetComplete();

            // Marks the request complete before returning.
            return 0;
        }

        /// <summary>
        /// For the delete action, deletes the original ticket here before the base transaction
        /// runs. Close and archive are handled in SaveData instead.
        /// </summary>
        protected override int ExecuteTransaction(XmlElement transactionElement)
        {
            string action = GetValueFromUpdatedFieldCollection("ticket_action_radio");

            if (action.Equals("delete"))
            {
                Pridavex.ServiceDesk.rDeleteIncident deleteIncident = new Pridavex.ServiceDesk.rDeleteIncident(this);
                
                deleteIncident.DeleteIncident(incidentDef);
            }

            return base.ExecuteTransaction(transactionElement);
        }

        /// <summary>
        /// Supplies the value of each form field by name. It reloads the source row each time, maps
        /// the stored display names onto entries of the selected target desk, and reads posted
        /// target_ values back for the _save fields. Fields not matched here fall through to the
        /// base class.
        /// </summary>
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            // Runs on every call, which refreshes incidentRef and dtIncidents before the query
            // below reuses them.
            LoadIncident();
            
            string statusdef = string.Empty;
            string prioritydef = string.Empty;
            string categorydef = string.Empty;
            string severitydef = string.Empty;
            string stagedef = string.Empty;
            string resolutiondef = string.Empty;
            DataManager datamanager2 = new DataManager(hermes.HermesHeader.ConnString);

            datamanager2.AddParameter("@Incident1", System.Data.SqlDbType.VarChar, System.Data.ParameterDirection.Input, 100, incidentRef);
            datamanager2.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);

            // The view returns display names rather than keys. Those names are matched against the
            // target desk lists below.
            DataSet ds2 = datamanager2.ExecuteDataSet("SELECT * FROM kasadmin.vbo_SDIncidents_List WHERE REF=@Incident1 AND PartitionID=@PartitionID", CommandType.Text);

            dtIncidents = ds2.Tables[0];

            statusdef = dtIncidents.Rows[0]["status"].ToString();
            prioritydef = dtIncidents.Rows[0]["priority"].ToString();
            categorydef = dtIncidents.Rows[0]["category"].ToString();
            severitydef = dtIncidents.Rows[0]["severity"].ToString();
            stagedef = dtIncidents.Rows[0]["stage"].ToString();
            // resolution comes from ReadDataValues. When it is null, Nullable.ToString passes an
            // empty string.
            resolutiondef = ReadDataLists.ReadDataListResolutionIDtoCodeRef(hermes, hermes.HermesHeader.PartitionId, resolution.ToString());

            // Empty on the start request and until a target desk is selected. Every target_ branch
            // checks this value.
            string targetdesk = GetValueFromUpdatedFieldCollection("target_service_desk");

            string assigneefield = GetValueFromUpdatedFieldCollection("target_assignee");

            // Only when nothing cached a desk definition does the posted target desk become
            // servDeskId and get loaded. After that the cache holds it for all later fields.
            if (serviceDeskDef == null)
            {
                servDeskId = Convert.ToDecimal(targetdesk);

                LoadServiceDeskDefinition();
            }

            string selected = String.Empty;

            // On start the stored summary is shown. Afterwards the user's edited summary is
            // carried through.
            if (fieldName.Equals("summary"))
            {
                if (isStart)
                {
                    return incidentDef.Summary;
                }
                else
                {
                    return GetValueFromUpdatedFieldCollection("summary");
                }
            }

            if (fieldName.Equals("ticket_number"))
            {
                return incidentDef.IncidentNumber;
            }

            if (fieldName.Equals("source_service_desk"))
            {
                return incidentDef.ServiceDeskDefinition.Name;
            }

            // The source-side fields return the view's display names unchanged. They only show the
            // original values.
            if (fieldName.Equals("status"))
            {
                return statusdef;
            }

            if (fieldName.Equals("priority"))
            {
                return prioritydef;

            }

            if (fieldName.Equals("category"))
            {
                return categorydef;

            }

            if (fieldName.Equals("severity"))
            {
                return severitydef;

            }

            if (fieldName.Equals("stage"))
            {
                return stagedef;

            }

            if (fieldName.Equals("resolution"))
            {
                return resolutiondef;

            }

            if (fieldName.Equals("resolutiontext"))
            {
                return incidentDef.ResolutionNote;

            }

            // Returns the display name of the participant matching the source pool or user key.
            // The pool check is tried first for pool participants.
            if (fieldName.Equals("assignee"))
            {
                if (serviceDeskDef != null && serviceDeskDef.Participants != null && serviceDeskDef.Participants.Length > 0)
                {
                    foreach (Participant participant in serviceDeskDef.Participants)
                    {
                        // Pools are compared with the pool key and users with the assignee key,
                        // because the two kinds of key share the participant id field.
                        if (participant.isPool)
                        {
                            if (pool != null)
                            {
                                if (participant.id == pool.Value)
                                {
                                    return participant.Value;
                                }
                            }
                        }
                        else
                        {
                            if (assignee != null)
                            {
                                if (participant.id == assignee.Value)
                                {
                                    return participant.Value;
                                }
                            }
                        }
                    }

                    // When nothing matched above, this returns the ref of any participant whose id
                    // equals the assignee key, or null if there is none.
                    selected = GetSelectedValue(serviceDeskDef.Participants, assignee);
                }
                else
                {
                    selected = "";
                }

                return selected;
            }

            // Same matching as for assignee, but it returns the prefixed value used by the
            // target_assignee dropdown, so the source assignee is preselected.
            if (fieldName.Equals("target_assignee"))
            {
                if (serviceDeskDef != null && serviceDeskDef.Participants != null && serviceDeskDef.Participants.Length > 0)
                {
                    foreach (Participant participant in serviceDeskDef.Participants)
                    {
                        if (participant.isPool)
                        {
                            if (pool != null)
                            {
                                if (participant.id == pool.Value)
                                {
                                    // The prefix must match the format ReadDataList gives this
                                    // dropdown's values, or no item would be selected.
                                    selected = "P" + participant.@ref;

                                    return selected;
                                }
                            }
                        }
                        else
                        {
                            if (assignee != null)
                            {
                                if (participant.id == assignee.Value)
                                {
                                    selected = "U" + participant.@ref;

                                    return selected;
                                }
                            }
                        }
                    }

                    selected = GetSelectedValue(serviceDeskDef.Participants, assignee);
                }
                else
                {
                    selected = "";
                }

                return selected;

            }

            // Preselects the target desk status whose name matches the source status. Example:
            // source "Open" and a target list with Open→42 give "42". With no match after start,
            // "!NULL!" selects the Unspecified entry. On start with no match the result is an
            // empty string. The priority, category, severity, resolution and stage branches below
            // work the same way on their own lists.
            if (fieldName.Equals("target_status"))
            {
                int found = 0;

                // No target desk means no list to search, so selected stays empty.
                if (!string.IsNullOrEmpty(targetdesk))
                {
                    LIST myList = ReadDataLists.ReadDataListServDeskField(hermes, hermes.HermesHeader.PartitionId, "SDStatus", targetdesk);

                    foreach (Item myItem in myList)
                    {
                        if (myItem.Name.Equals(statusdef))
                        {
                            found = 1;
                            selected = myItem.Value;
                            break;
                        }
                    }
                }

                // The fallback needs a chosen desk, because only then does ReadDataList put the
                // "!NULL!" entry in the list.
                if (!isStart)
                {
                    if (found.Equals(0))
                    {
                        if (!string.IsNullOrEmpty(targetdesk))
                        {
                            selected = "!NULL!";
                        }
                    }
                }

                return selected;

            }

            // Same name-matching as target_status, using the SDPriority list and the source
            // priority name.
            if (fieldName.Equals("target_priority"))
            {
                int found2 = 0;

                if (!string.IsNullOrEmpty(targetdesk))
                {
                    LIST myList = ReadDataLists.ReadDataListServDeskField(hermes, hermes.HermesHeader.PartitionId, "SDPriority", targetdesk);

                    foreach (Item myItem in myList)
                    {
                        if (myItem.Name.Equals(prioritydef))
                        {
                            found2 = 1;
                            selected = myItem.Value;
                            break;
                        }
                    }
                }

                if (!isStart)
                {
                    if (found2.Equals(0))
                    {
                        if (!string.IsNullOrEmpty(targetdesk))
                        {
                            selected = "!NULL!";
                        }
                    }
                }

                return selected;

            }

            if (fieldName.Equals("target_category"))
            {
                int found2 = 0;

                if (!string.IsNullOrEmpty(targetdesk))
                {
                    LIST myList = ReadDataLists.ReadDataListServDeskField(hermes, hermes.HermesHeader.PartitionId, "SDCategory", targetdesk);

                    foreach (Item myItem in myList)
                    {
                        if (myItem.Name.Equals(categorydef))
                        {
                            found2 = 1;
                            selected = myItem.Value;
                            break;
                        }
                    }
                }

                if (!isStart)
                {
                    if (found2.Equals(0))
                    {
                        if (!string.IsNullOrEmpty(targetdesk))
                        {
                            selected = "!NULL!";
                        }
                    }
                }

                return selected;

            }

            if (fieldName.Equals("target_severity"))
            {
                int found6 = 0;

                if (!string.IsNullOrEmpty(targetdesk))
                {
                    LIST myList = ReadDataLists.ReadDataListServDeskField(hermes, hermes.HermesHeader.PartitionId, "SDSeverity", targetdesk);

                    foreach (Item myItem in myList)
                    {
                        if (myItem.Name.Equals(severitydef))
                        {
                            found6 = 1;
                            selected = myItem.Value;
                            break;
                        }
                    }
                }

                if (!isStart)
                {
                    if (found6.Equals(0))
                    {
                        if (!string.IsNullOrEmpty(targetdesk))
                        {
                            selected = "!NULL!";
                        }
                    }
                }

                return selected;

            }

            if (fieldName.Equals("target_resolution"))
            {
                int found3 = 0;

                if (!string.IsNullOrEmpty(targetdesk))
                {
                    LIST myList = ReadDataLists.ReadDataListServDeskField(hermes, hermes.HermesHeader.PartitionId, "SDSolutionType", targetdesk);

                    foreach (Item myItem in myList)
                    {
                        if (myItem.Name.Equals(resolutiondef))
                        {
                            found3 = 1;
                            selected = myItem.Value;
                            break;
                        }
                    }
                }

                if (!isStart)
                {
                    if (found3.Equals(0))
                    {
                        if (!string.IsNullOrEmpty(targetdesk))
                        {
                            selected = "!NULL!";
                        }
                    }
                }
                
                return selected;
            }

            // The resolution note is only carried over once a target desk has been chosen.
            if (fieldName.Equals("target_resolutiontext"))
            {
                if (!string.IsNullOrEmpty(targetdesk))
                {
                    return incidentDef.ResolutionNote;
                }
                else
                {
                    return string.Empty;
                }
            }

            if (fieldName.Equals("target_stage"))
            {
                int found4 = 0;

                if (!string.IsNullOrEmpty(targetdesk))
                {
                    LIST myList = ReadDataLists.ReadDataListServDeskField(hermes, hermes.HermesHeader.PartitionId, "SDStage", targetdesk);

                    foreach (Item myItem in myList)
                    {
                        if (myItem.Name.Equals(stagedef))
                        {
                            found4 = 1;
                            selected = myItem.Value;
                            break;
                        }
                    }
                }

                if (!isStart)
                {
                    if (found4.Equals(0))
                    {
                        if (!string.IsNullOrEmpty(targetdesk))
                        {
                            selected = "!NULL!";
                        }
                    }
                }

                return selected;

            }

            // The _save fields pass the user's posted choices through, so the values stored are
            // the edited target_ selections and not the preselections above.
            if (fieldName.Equals("summary_save"))
            {
                selected = GetValueFromUpdatedFieldCollection("summary");

                return selected;
            }

            if (fieldName.Equals("status_save"))
            {
                selected = GetValueFromUpdatedFieldCollection("target_status");

                return selected;
            }

            if (fieldName.Equals("priority_save"))
            {
                selected = GetValueFromUpdatedFieldCollection("target_priority");

                return selected;
            }

            if (fieldName.Equals("stage_save"))
            {
                selected = GetValueFromUpdatedFieldCollection("target_stage");

                return selected;
            }

            if (fieldName.Equals("resolution_save"))
            {
                selected = GetValueFromUpdatedFieldCollection("target_resolution");

                return selected;
            }

            if (fieldName.Equals("resolutiontext_save"))
            {
                selected = GetValueFromUpdatedFieldCollection("target_resolutiontext");

                return selected;
            }

            if (fieldName.Equals("category_save"))
            {
                selected = GetValueFromUpdatedFieldCollection("target_category");

                return selected;
            }

            if (fieldName.Equals("severity_save"))
            {
                selected = GetValueFromUpdatedFieldCollection("target_severity");

                return selected;
            }

            if (fieldName.Equals("SubmitterType"))
            {
                return incidentDef.SubmitterType;
            }

            if (fieldName.Equals("Submitter"))
            {
                return incidentDef.Submitter;
            }

            // note_handling "3" joins labelled sections into one string. Any other value returns
            // the original description unchanged.
            if (fieldName.Equals("Description"))
            {
                string noteDef = GetValueFromUpdatedFieldCollection("note_handling");

                if (noteDef.Equals("3"))
                {
                    StringBuilder sb1 = new StringBuilder();
                    if (!string.IsNullOrEmpty(incidentDef.Description))
                    {

                        sb1.Append("[Copied Ticket Description]: ");

                        // A text that already ends in a period gets a space, and otherwise ". " is
                        // added, so joined sections read as sentences.
                        if (incidentDef.Description.EndsWith("."))
                        { 
                            sb1.Append(" "); 
                        }
                        else
                        {
                            sb1.Append(". ");
                        }
                    }
                    if (incidentDef.Notes != null && incidentDef.Notes.Length > 0)
                    {

                        sb1.Append("[Copied Ticket Notes]: ");

                        if (incidentDef.Notes != null)
                        {

                            // Each note text is added in order with the same period rule. Example:
                            // "Rebooted" then "Done." gives "Rebooted. Done. ".
                            foreach (Note note in incidentDef.Notes)
                            {
                                sb1.Append(note.Text);

                                if (note.Text.EndsWith("."))
                                { 
                                    sb1.Append(" "); 
                                }
                                else
                                {
                                    sb1.Append(". ");
                                }
                            }
                        }
                    }
                    return sb1.ToString();
                }
                else
                {
                    return incidentDef.Description;
                }
            }

            if (fieldName.Equals("IsParticipant"))
            {
                return incidentDef.IsParticipant;
            }

            if (fieldName.Equals("SubmitterEmail"))
            {
                return incidentDef.SubmitterEmail;
            }

            if (fieldName.Equals("SubmitterPhone"))
            {
                return incidentDef.SubmitterPhone;
            }

            // Reads the prefix of the posted assignee value: U means a user, P means a pool, and
            // an empty value or any other character means unassigned.
            if (fieldName.Equals("AssigneeType"))
            {
                if (assigneefield.Length > 0)
                {
                    if (assigneefield[0] == 'U')
                    {
                        return AssigneeType.User;
                    }
                    else if (assigneefield[0] == 'P')
                    {
                        return AssigneeType.Pool;
                    }
                }
                return AssigneeType.Unassigned;
            }

            // Strips the P prefix to get the pool ref. Example: "PTier2" gives "Tier2", and a user
            // value gives an empty string.
            if (fieldName.Equals("AssigneeGroup"))
            {
                if (assigneefield.Length > 0)
                {
                    if (assigneefield[0] == 'P')
                    {
                        return assigneefield.Substring(1);
                    }
                }
                return string.Empty;
            }

            if (fieldName.Equals("Assignee"))
            {
                if (assigneefield.Length > 0)
                {
                    if (assigneefield[0] == 'U')
                    {
                        return assigneefield.Substring(1);
                    }
                }
                return string.Empty;
            }

            if (fieldName.Equals("Owner"))
            {
                return incidentDef.Owner;
            }

            if (fieldName.Equals("organization_id"))
            {
                return incidentDef.Organization;
            }

            if (fieldName.Equals("org_staff_id"))
            {
                return incidentDef.OrganizationStaff;
            }

            if (fieldName.Equals("machine_group_id"))
            {
                return incidentDef.MachineGroup;
            }

            if (fieldName.Equals("machine_fk"))
            {
                return incidentDef.Machine;
            }

            if (fieldName == "inventory_asset_id")
            {
                return incidentDef.InventoryAssetID;
            }

            // On start the radio defaults to do_nothing, so the original ticket is left alone
            // unless the user picks another action.
            if (fieldName.Equals("ticket_action_radio"))
            {
                if (isStart)
                {
                    return "do_nothing";
                }
                else
                {
                    return base.TranslateFieldValue(fieldName, fromControl, value);
                }
            }

            // Every field not matched above is resolved by the base class.
            return base.TranslateFieldValue(fieldName, fromControl, value);
       }

        /// <summary>
        /// Supplies rows for the form's Notes and Related templates. It returns null when there is
        /// nothing to add, and for any other template name.
        /// </summary>
        protected override System.Data.DataTable FillTemplateDataTable(string templateName, TemplateAction action)
        {
            if (templateName.Equals("Notes"))
             {
                TemplateDataTable table = new TemplateDataTable(templateName);

                string noteDef = GetValueFromUpdatedFieldCollection("note_handling");

                // Notes are copied only when note_handling is "2", the CopyNotes option.
                if (noteDef.Equals("2"))
                {
                    table.Columns.Add("SuppressNotify", typeof(bool));
                    table.Columns.Add("Hidden", typeof(bool));
                    table.Columns.Add("Text", typeof(string));
                    table.Columns.Add("Hours", typeof(decimal));
                    table.Columns.Add("User", typeof(string));
                    table.Columns.Add("NoteTime", typeof(DateTime));

                    // The header row sets only the first four columns, so User and NoteTime stay
                    // empty in it.
                    table.Rows.Add(new object[] { false, false, "[Copied Notes from ticket " + incidentDef.IncidentNumber + "]", 0});

                    // If the original has no notes, null is returned and the header row built
                    // above is discarded.
                    if (incidentDef.Notes != null && incidentDef.Notes.Length > 0)
                    {
                        object datevalue;
                        foreach (Note note in incidentDef.Notes)
                        {
                            // A note without a timestamp gets DBNull, so the NoteTime column is
                            // left empty for that row.
                            if (note.TimestampSpecified)
                            {
                                datevalue = note.Timestamp;
                            }
                            else
                            {
                                datevalue = System.DBNull.Value;
                            }

                            table.Rows.Add(new object[] { note.SuppressNotify, note.Hidden, note.Text, note.HoursWorked, note.User, datevalue });
                        }
                    }
                    else
                    {
                        return null;
                    }

                    return table;
                }

                return null;
            }
            else if (templateName.Equals("Related"))
            {
                // One row holding the original ticket number, returned only when the link checkbox
                // was ticked.
                TemplateDataTable table = new TemplateDataTable(templateName);

                string link = GetValueFromUpdatedFieldCollection("link_ticket_checkbox");

                table.Columns.Add("RelatedIncident", typeof(string));

                table.Rows.Add(new object[] { incidentDef.IncidentNumber });

                // The checkbox posts "Y" when ticked. Any other value means the two tickets are
                // not linked.
                if (link.Equals("Y"))
                {
                    return table;
                }

                return null;
            }

            return null;
        }
    }
}

/*
 * Builds the per-field access-code editor for one admin group and service desk pair. It collects
 * permission items, turns each into a combobox field with its own list of allowed access codes,
 * writes the current value into the form's first data record, and adds the field to the
 * "sectControls" section. Subclasses supply the item list through GetFieldPermissionList and a
 * clock value through GetServiceDeskClockAccessCode; CreatePermissions and
 * ReadDataListViewPermissions are helpers that build items from the database. OnStart sets
 * isStart, and OnActionCommand records the command and snapshots the form's current values into
 * CurrentPermissionsDict. ModifyControls reads both to decide which work-order related fields stay
 * editable and which value each field shows.
 */
using System;
using System.Collections.Generic;
using Hermes;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.ServiceDesk;
using ServiceDesk.Common;
using System.Data.SqlClient;
using System.Data;

namespace MaintServDesk
{
    /// <summary>
    /// Subclasses pick the dialog through the constructor, and ModifyControls branches on that
    /// dialog file name to find the admin group name and internal code.
    /// </summary>
    public abstract class AdminGroupBase : ApplicationBase
    {
        /// <summary>
        /// Internal code used by ModifyControls for "rAddAdminGroup.xml". With the default of 1,
        /// every field is made non-editable and the NumHoursWorked clock default is skipped.
        /// </summary>
        protected int m_iInternalCodeAddAdminGroup = 1;
        /// <summary>
        /// Admin group name used by ModifyControls for "rAddAdminGroup.xml". A value of "Master"
        /// hides and disables every field.
        /// </summary>
        protected string m_sAdminGroupNameAddAdminGroup;
        /// <summary>
        /// Last action command passed to OnActionCommand. ModifyControls compares it with
        /// "servdesk", "WorkOrderControl" and "ResourceTypeControl" to choose the editability rules
        /// and the field values.
        /// </summary>
        protected string sCurrentActionCommand = "";
        /// <summary>
        /// Set to true in OnStart. While it is true, the change dialogs take editability from the
        /// loaded permission items, not from the form snapshot.
        /// </summary>
        protected bool isStart = false;

        /// <summary>
        /// Value shown for NumHoursWorked when the "servdesk" command runs in the assign or add
        /// dialogs, for a group whose internal code is not 1.
        /// </summary>
        protected abstract string GetServiceDeskClockAccessCode();
        /// <summary>
        /// Items that ModifyControls turns into fields and that CurrentFieldPermissions reads back
        /// from the form. ModifyControls iterates the result without a null check.
        /// </summary>
        protected abstract PermissionItem[] GetFieldPermissionList();
        /// <summary>
        /// Keyed by field name, with "cf" prefixed for field type 4. It is replaced on every action
        /// command, and ModifyControls may overwrite dependent entries with "2".
        /// </summary>
        protected Dictionary<string, string> CurrentPermissionsDict = new Dictionary<string, string>();

        #region class PermissionItem
        /// <summary>
        /// One field's access setting for an admin group. Each of the three constructors fills it
        /// from a different source: a custom field definition, a stored-procedure row, or a row of
        /// the permissions view.
        /// </summary>
        protected class PermissionItem
        {
            /// <summary>
            /// Compound of admin group, service desk name and field name. It stays null for reader
            /// items built with newItem true and for view rows whose REF is null.
            /// </summary>
            public readonly string Ref;
            public readonly string Name;
            public readonly int AccessCode;
            public readonly int FieldType;
            /// <summary>
            /// Set only for field type 4 items; it combines the service desk name and the field
            /// name without the admin group.
            /// </summary>
            public readonly string CustomFieldRef;
            public readonly string CustomFieldID;
            public readonly string Caption;

            /// <summary>
            /// Builds an item from a custom field definition. It always gets field type 4 and
            /// access code 0, so it starts with the lowest code until the user changes it.
            /// </summary>
            public PermissionItem(Pridavex.Model.ServiceDesk.CustomFieldType customField, string serviceDeskName, string adminGroup)
            {
                this.Ref = ApplicationBase.CompoundRef(adminGroup, serviceDeskName, customField.FieldName);
                this.Name = customField.FieldName;
                this.CustomFieldRef = ApplicationBase.CompoundRef(serviceDeskName, customField.FieldName);
                this.Caption = customField.Caption;
                this.AccessCode = 0;
                this.FieldType = 4;
                this.CustomFieldID = customField.id.ToString();
            }

            /// <summary>
            /// Builds an item from the current row of the incident-fields stored procedure. With
            /// newItem true, Ref is left null, which ReadDataListViewPermissions uses for fields
            /// that have no stored permission yet.
            /// </summary>
            public PermissionItem(SqlDataReader reader, string adminGroup, bool newItem)
            {
                string serviceDeskName = (string)reader["ServDeskDefnRef"];
                // FieldCode is read as a string and parsed with Int32.Parse, so a non-numeric code
                // throws here. ReadDataListViewPermissions parses the same column with TryParse
                // and a default of 0.
                this.FieldType = Int32.Parse((string)reader["FieldCode"]);
                this.Name = (string)reader["REF"];  
                if (!newItem)
                {
                    this.Ref = ApplicationBase.CompoundRef(adminGroup, serviceDeskName, (string)reader["REF"]); 
                }
                this.Caption = (string)reader["Value"];
                // Only field type 4 rows get a CustomFieldRef and an id; other items leave both
                // null.
                if (this.FieldType == 4)
                {
                    this.CustomFieldRef = ApplicationBase.CompoundRef(serviceDeskName, (string)reader["REF"]); 
                    this.CustomFieldID = reader["id"].ToString();
                }
                // Chooses the default code: a "Required" field gets 3, the five listed fields get
                // 1, and every other field gets 0. Required is tested first, so a required
                // "DueDtTm" gets 3, not 1.
                if(reader["FieldType"].Equals("Required"))
                    this.AccessCode=3;
                else if (Name.Equals("CreationDtTm") || Name.Equals("ClosedDtTm") || Name.Equals("DueDtTm") || Name.Equals("OrgAddress")|| Name.Equals("ContactEmail"))
                    this.AccessCode = 1;
                else
                    this.AccessCode = 0; 
            }

            /// <summary>
            /// Builds an item from a row of the permissions view. AccessCode and FieldType are cast
            /// straight to int, so those columns must hold non-null integers.
            /// </summary>
            public PermissionItem(DataRow dr)
            {
                if (!dr.IsNull("REF"))
                    this.Ref = (string)dr["REF"];
                this.Name = (string)dr["Field"];
                this.AccessCode = (int)dr["AccessCode"];
                this.FieldType = (int)dr["FieldType"];
                // If the caption is null, the field name is used so the combobox always has a
                // label.
                if (dr.IsNull("Caption"))
                    this.Caption = this.Name;
                else
                    this.Caption = (string)dr["Caption"];
                if (!dr.IsNull("CustomFieldRef"))
                    this.CustomFieldRef = (string)dr["CustomFieldRef"];
                if (!dr.IsNull("id"))
                {
                    // The view returns id as a decimal; the item stores it as a string so it
                    // matches the other two constructors.
                    decimal aa = (decimal)dr["id"];
                    this.CustomFieldID = aa.ToString();
                }
            }
        }
        #endregion
    

        protected AdminGroupBase(string dialogFileName)
            : base(dialogFileName)
        {
        }

        #region GetServDeskFieldAccessCode common methods
        /// <summary>
        /// Used when assigning a serviceDesk to an AdminGroup.
        /// </summary>
        protected PermissionItem[] CreatePermissions( decimal serviceDeskId, string adminGroupId)
        {
            // Returns an empty array when the desk id is 0 or the group id is empty. In that case
            // it only logs a debug line and raises no error.
            List<PermissionItem> permissions = new List<PermissionItem>();

            if (serviceDeskId == 0 || string.IsNullOrEmpty(adminGroupId))
            {
                CommonFunctions.LogDebug(PartitionID,
                    "Can not create permissions due to invalid ServiceDeskId or AdminGroupId (occurs in Add/Assign OnStart)"); 
            }
            else
            {
                // The desk id is passed as a Decimal with precision 26 and scale 0, so it must be
                // a whole number.
                SqlParameter param =
                    new SqlParameter("@ServDeskDefnId", SqlDbType.Decimal, 26,
                                     ParameterDirection.Input, false, 26, 0,
                                     null, DataRowVersion.Default, serviceDeskId);
                using (
                    SqlDataReader reader =
                        ADODataManager.ExecuteDataReader("[kasadmin].[sp_OrgServDeskDefn_IncidentFields]", param)
                    )
                {
                    while (reader.Read())
                    {
                        // newItem is false, so every item gets a Ref that starts with the
                        // adminGroupId string passed in.
                        permissions.Add(new PermissionItem(reader, adminGroupId, false));
                    }
                }
            }
            return permissions.ToArray();
        }

        /// <summary>
        /// Merges stored permission rows with the desk's incident field list, giving one item per
        /// incident field in the procedure's order. Any exception is logged as a system error, and
        /// the items gathered up to that point are still returned.
        /// </summary>
        protected PermissionItem[] ReadDataListViewPermissions(string adminGroupName, string serviceDeskName)
        {
            List<PermissionItem> permissions = new List<PermissionItem>();
            try
            {
                // Get all permissions in the vbo_ServDeskDefns_Permissions view that are not already a part
                // of the permissions list for an admin group and service desk name.
                DataTable permissionsTable =
                    ApplicationDataHelper.ExecuteDataTable(this.hermes.HermesHeader,
                                              string.Format(
                                                  "SELECT Ref, CustomFieldRef, Field, FieldType, AccessCode, Caption, id " +
                                                  "FROM kasadmin.vbo_OrgServDeskDefns_Permissions WHERE " +
                                                  " PartitionID IS NULL OR (adminGroupName='{0}' AND ServDeskDefnRef='{1}' AND PartitionID={2}) " +
                                                  "ORDER BY FieldType, FieldOrder",
                                                  (adminGroupName ?? string.Empty).Replace("'", "''"),
                                                  (serviceDeskName ?? string.Empty).Replace("'", "''"),
                                                  this.PartitionID));
                // The parameter cache is cleared before each parameter set is added, and again
                // after the reader closes, so each command carries only its own parameters.
                ADODataManager.ClearParameterCache();
                ADODataManager.AddParameter("@AdminGroupName", SqlDbType.NVarChar,ParameterDirection.Input, 100, adminGroupName );
                object adminGroupIdTemp = ADODataManager.ExecuteScalar("SELECT adminGroupId FROM dbo.adminGroup WHERE " +
                    "adminGroupName=@AdminGroupName AND partitionId=" + this.PartitionID, CommandType.Text);
                // If no admin group with this name exists in the partition, no fields are read and
                // the result is empty.
                if (adminGroupIdTemp != null)
                {
                    string adminGroupId = adminGroupIdTemp.ToString();

                    // Get all the fields for a service desk and then match them to the items
                    // in the permission table.
                    ADODataManager.ClearParameterCache();
                    ADODataManager.AddParameter("@PartitionId", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
                    ADODataManager.AddParameter("@ServDeskDefnRef", SqlDbType.NVarChar, ParameterDirection.Input, 100, serviceDeskName);
                    // Unlike CreatePermissions, this call identifies the desk by partition id and
                    // desk ref, not by desk id.
                    using (SqlDataReader fieldsReader = ADODataManager.ExecuteDataReader("kasadmin.sp_OrgServDeskDefn_IncidentFields", CommandType.StoredProcedure))
                    {
                        while (fieldsReader.Read())
                        {
                            bool fieldExists = false;
                            string field = fieldsReader["REF"].ToString();
                            string fieldCode = fieldsReader["FIELDCODE"].ToString();
                            int fieldCodeInt;
                            // A field code that is not a number is treated as 0, so that field is
                            // matched by name only.
                            if(!Int32.TryParse(fieldCode, out fieldCodeInt))
                            {
                                fieldCodeInt=0;
                            }

                            // Linear scan of the stored rows for each incident field. The first
                            // matching row wins and the scan stops there.
                            foreach (DataRow permission in permissionsTable.Rows)
                            {
                                string fieldName = permission["Field"].ToString();

                                // Custom Fields ref name needs to be created from table and the 
                                // Custom Fields refNameVariable.
                                if (fieldCodeInt == 4)
                                {
                                    string accessCode = permission["FieldType"].ToString();
                                    int accessCodeInt;
                                    if (!Int32.TryParse(accessCode, out accessCodeInt))
                                    {
                                        accessCodeInt = 0;
                                    }
                                    if (!fieldName.Equals(field) || accessCodeInt != fieldCodeInt)
                                    {
                                        continue;
                                    }
                                    fieldExists = true;
                                    permissions.Add(new PermissionItem(permission));
                                    break;
                                }
                                else if (!fieldName.Equals(field))
                                {
                                    continue;
                                }
                                fieldExists = true;

                                // The stored code is adjusted before the item is built. OrgAddress
                                // and ContactEmail stored as 0 or 3 become 1, and Note stored as 1
                                // becomes 0; for example, ContactEmail stored as 3 shows as 1. The
                                // change is also written into the DataTable row.
                                if (fieldName.Equals("OrgAddress") || fieldName.Equals("ContactEmail"))
                                {
                                    if ((int)permission["AccessCode"] == 0 || (int)permission["AccessCode"] == 3)
                                        permission["AccessCode"] = 1;
                                }
                                else if (fieldName.Equals("Note"))
                                {
                                    if ((int)permission["AccessCode"] == 1)
                                        permission["AccessCode"] = 0;
                                }
                                permissions.Add(new PermissionItem(permission));
                                break;
                            }

                            // If this admin group + service desk combination has not been assigned yet then
                            // the field name will not exist.  In this scenario create a new field with 
                            // default values.
                            if (!fieldExists)
                            {
                                permissions.Add(new PermissionItem(fieldsReader, adminGroupId, true));
                            }
                        }
                    }
                    ADODataManager.ClearParameterCache();
                }
            }
            catch (Exception e)
            {
                this.AddSystemError(("Error reading field permissions: " + e.ToString()), this.GetType().Name);
                CommonFunctions.LogDebug(this.PartitionID, "Failed to get permissions for service desk name " + serviceDeskName + " and group " + adminGroupName);
            }

            return permissions.ToArray();
        }

        /// <summary>
        /// Reads the value each permission item currently holds in the submitted form. Field type 4
        /// items are read under the "cf" prefix, matching the names given in ModifyControls.
        /// </summary>
        protected Dictionary<string, string> CurrentFieldPermissions()
        {
            Dictionary<string, string> fieldPermissions = new Dictionary<string, string>();
            PermissionItem[] itemList = this.GetFieldPermissionList();
            // A null or empty item list gives an empty dictionary, and the callers then skip their
            // snapshot checks.
            if (itemList != null && itemList.Length > 0)
            {
                foreach (PermissionItem item in itemList)
                {
                    try
                    {
                        if (item.FieldType == 4)
                            fieldPermissions.Add("cf" + item.Name, this.GetValueFromUpdatedFieldCollection("cf" + item.Name));
                        else
                            fieldPermissions.Add(item.Name, this.GetValueFromUpdatedFieldCollection(item.Name));
                    }
                    catch (ArgumentException e)  // item.Name can contain multiple items so even if it throws an exception that is OK.
                    {
                        Log.Exception("CurrentFieldPermissions add failure", e);
                    }
                }
            }
            return fieldPermissions;
        }

        /// <summary>
        /// Maps the desk's clock settings to an access code. AutoSaveClock gives "2", otherwise
        /// RequireTime gives "3", otherwise "0". A missing definition also gives "0", and "2" wins
        /// when both flags are set.
        /// </summary>
        protected string GetServiceDeskClockAccessCodeFromServDesk(decimal ServiceDeskId)
        {
            string retValue = "0";
            rGetServiceDeskDefinition definitionGetter = new rGetServiceDeskDefinition(this);
            Pridavex.Model.ServiceDesk.ServiceDeskDefinition servDesk = definitionGetter.GetServiceDeskDefinition(ServiceDeskId);
            if (servDesk != null)
            {
                if(servDesk.AutoSaveClock)
                    retValue = "2";
                else if(servDesk.RequireTime)
                    retValue = "3";
            }
            return retValue;
        }


        #endregion
 
        protected override void OnStart()
        {
            // The flag is set before base.OnStart runs, so anything run from there already sees
            // isStart as true.
            isStart = true;
            base.OnStart();
        }

        protected override bool OnActionCommand(string actionCommand)
        {
            // The command and the form snapshot are updated before any branch, so commands handled
            // by the base class also refresh CurrentPermissionsDict.
            sCurrentActionCommand = actionCommand;
            CurrentPermissionsDict = CurrentFieldPermissions();
            if (actionCommand.Equals("servdesk"))
            {
                // "servdesk" is handled here by re-reading the data values and is not passed to
                // the base class.
                ReadDataValues();
                return true;
            }
            return base.OnActionCommand(actionCommand);
        }

        /// <summary>
        /// Adds one combobox field and one meta field per permission item to "sectControls", and
        /// one value to the first data record. It stops with a fatal error if that section is
        /// missing.
        /// </summary>
        protected override void ModifyControls()
        {
            PermissionItem[] permissions = this.GetFieldPermissionList();

            ViewFormContainer mainSection = (ViewFormContainer)FindControlByName("sectControls");
            if (mainSection == null)
            {
                AddFatalError("The form does not contain a SECTION with the fieldName of sectControls");
                return;
            }
            string adminGroupName= string.Empty;
            int internalCode=0;
            // The admin group name and internal code come from a different source for each dialog.
            // Any other dialog name leaves them as an empty string and 0.
            if (dialogFileName.Equals("rAssignAdminGroup.xml") ||
                dialogFileName.Equals("rChangeAdminGroup.xml"))
            {
                DataRow adminGroup= GetDataRow(hermes, "adminGroup", "kasadmin.vbo_AdminGroups_List", "vbo_AdminGroups_List");
                adminGroupName = adminGroup["adminGroupName"].ToString();
                // SafeParse falls back to 0 when the internal code cannot be read, so that group's
                // fields stay editable.
                internalCode = ApplicationDataHelper.SafeParse(adminGroup["internalCode"], 0);
            }
            else if (dialogFileName.Equals("rAddAdminGroup.xml"))
            {
                adminGroupName=m_sAdminGroupNameAddAdminGroup;
                internalCode = m_iInternalCodeAddAdminGroup;
            }
            else if (dialogFileName.Equals("rChgAdminGroup.xml"))
            {
                DataRow row = GetDataRow(hermes, "SDFieldPermission", "kasadmin.vbo_OrgServDeskDefns_AssocAdminGroups", "vbo_OrgServDeskDefns_AssocAdminGroups");
                adminGroupName = row["adminGroupName"].ToString();
                internalCode = ApplicationDataHelper.SafeParse(row["internalCode"], 0);
            }
            // An empty name counts as not Master, so no message is added and the fields stay
            // visible.
            bool isMaster = false;
            if (!string.IsNullOrEmpty(adminGroupName))
            {
               isMaster= adminGroupName.Equals("Master");
            }
            if (isMaster)
            {
                DataObjectMessage msg = new DataObjectMessage();
                msg.text = TranslateText("Master role always has access to all columns");
                RootDataObject.DataObjectMessages.Add(msg);

            }
            // Each access type from the domain list is sent to a subset of the per-field
            // valid-value lists below; codes not handled below appear in none of them.
            LIST accessCodes;
            accessCodes = Hermes.DomainData.GetAccessTypesList(hermes.HermesHeader);
            FieldValidValueCollection accessIdValidValues = new FieldValidValueCollection();
            FieldValidValueCollection summaryValidValues = new FieldValidValueCollection();
            FieldValidValueCollection dateTimeValidValues = new FieldValidValueCollection();
            FieldValidValueCollection idValidValues = new FieldValidValueCollection();
            FieldValidValueCollection noteNotesValidValues = new FieldValidValueCollection();
            FieldValidValueCollection hiddenNotevalidValues = new FieldValidValueCollection();
            FieldValidValueCollection orgAdValidValues = new FieldValidValueCollection();
            FieldValidValueCollection orgIdValidValues = new FieldValidValueCollection();
            FieldValidValueCollection noteOptionsValidValues = new FieldValidValueCollection();
            FieldValidValueCollection gridNoteValidValues = new FieldValidValueCollection();
            FieldValidValueCollection billableValidValues = new FieldValidValueCollection();
            FieldValidValueCollection workOrderValidValues = new FieldValidValueCollection();
            // The hidden-note list starts with a "NoHiddenNotes" entry with value "2" before the
            // loop runs. Because code "2" from the domain list is never added to that list, the
            // value "2" appears there only once.
            FieldValidValue fieldValidValue = new FieldValidValue();

            fieldValidValue.name = GetMessage("NoHiddenNotes");
            fieldValidValue.value = "2";
            hiddenNotevalidValues.Add(fieldValidValue);

            // Routing of codes to lists: "0" goes everywhere except the date-time, id and
            // org-address lists; "1" skips the notes, note-options and billable lists; "2" skips
            // the summary, id, hidden-note and grid-note lists; "3" goes only to the access,
            // summary, date-time, id, notes and work-order lists. "4" goes only to the work-order
            // list, and "10" and "11" only to the billable list. So WorkOrder offers codes 0 to 4.
            foreach (Item accessCode in accessCodes)
            {
                FieldValidValue tempvalidvalue = new FieldValidValue();
                tempvalidvalue.name = this.Translate(accessCode.Name);
                tempvalidvalue.value = accessCode.Value;
                if (accessCode.Value.Equals("0"))
                {
                    accessIdValidValues.Add(tempvalidvalue);
                    summaryValidValues.Add(tempvalidvalue);
                    noteNotesValidValues.Add(tempvalidvalue);
                    hiddenNotevalidValues.Add(tempvalidvalue);
                    orgIdValidValues.Add(tempvalidvalue);
                    noteOptionsValidValues.Add(tempvalidvalue);
                    gridNoteValidValues.Add(tempvalidvalue);
                    billableValidValues.Add(tempvalidvalue);
                    workOrderValidValues.Add(tempvalidvalue);
                }
                else if (accessCode.Value.Equals("1"))
                {
                    accessIdValidValues.Add(tempvalidvalue);
                    summaryValidValues.Add(tempvalidvalue);
                    dateTimeValidValues.Add(tempvalidvalue);
                    idValidValues.Add(tempvalidvalue);
                    hiddenNotevalidValues.Add(tempvalidvalue);
                    orgAdValidValues.Add(tempvalidvalue);
                    orgIdValidValues.Add(tempvalidvalue);
                    gridNoteValidValues.Add(tempvalidvalue);
                    workOrderValidValues.Add(tempvalidvalue);
                }
                else if (accessCode.Value.Equals("2"))
                {
                    accessIdValidValues.Add(tempvalidvalue);
                    dateTimeValidValues.Add(tempvalidvalue);
                    noteNotesValidValues.Add(tempvalidvalue);
                    orgAdValidValues.Add(tempvalidvalue);
                    orgIdValidValues.Add(tempvalidvalue);
                    noteOptionsValidValues.Add(tempvalidvalue);
                    billableValidValues.Add(tempvalidvalue);
                    workOrderValidValues.Add(tempvalidvalue);
                }
                else if (accessCode.Value.Equals("3"))
                {
                    accessIdValidValues.Add(tempvalidvalue);
                    summaryValidValues.Add(tempvalidvalue);
                    dateTimeValidValues.Add(tempvalidvalue);
                    idValidValues.Add(tempvalidvalue);
                    noteNotesValidValues.Add(tempvalidvalue);
                    workOrderValidValues.Add(tempvalidvalue);
                }
                else if (accessCode.Value.Equals("4"))
                {
                    workOrderValidValues.Add(tempvalidvalue);
                }
                else if (accessCode.Value.Equals("10") || accessCode.Value.Equals("11"))
                {
                    billableValidValues.Add(tempvalidvalue);
                }
            }
            // Only the first data record receives values; one DataField per item is added to it.
            DataRecord record = RootDataObject.DataRecord[0];
            foreach (PermissionItem item in permissions)
            {
                // The combobox, the DataField and the meta field all use the same name, with "cf"
                // prefixed for field type 4, so they bind to each other.
                ViewComboboxField viewfield1 = new ViewComboboxField();
                if (item.FieldType == 4)
                    viewfield1.fieldName = "cf" + item.Name;
                else
                    viewfield1.fieldName = item.Name;
                // The "View" controller makes every field read-only and skips all the work-order
                // rules. Internal code 1 and Master can still change the field further below.
                if (InteractionDialogRequest.activeController.Equals("View"))
                {
                    viewfield1.editable = false;
                }
                else
                {
                    bool editableHandled = false;
                    // The results will be assigned just below the results have to be calculated after assinged so that
                    // The altered access codes can be counted.
                    if (isStart == true)
                    {
                        // On start, the change dialogs lock WorkOrderActivity and ResourceType
                        // when WorkOrder is stored as 2. They lock BillRate and OverrideRate when
                        // WorkOrder or ResourceType is stored as 2. For example, ResourceType
                        // stored as 2 locks BillRate but leaves WorkOrderActivity editable.
                        if(dialogFileName.Equals("rChangeAdminGroup.xml") 
                            || dialogFileName.Equals("rChgAdminGroup.xml"))
                        {
                            bool succeded=true;
                            if(item.Name.Equals("WorkOrderActivity")
                                || item.Name.Equals("ResourceType"))
                            {
                                foreach (PermissionItem item1 in permissions)
                                {
                                    if(item1.Name.Equals("WorkOrder")
                                        && item1.AccessCode==2)
                                    {
                                        succeded=false;
                                    }
                                }
                            }
                            else if(item.Name.Equals("BillRate")
                                || item.Name.Equals("OverrideRate"))
                            {
                                foreach (PermissionItem item1 in permissions)
                                {
                                    if(item1.Name.Equals("WorkOrder")
                                        || item1.Name.Equals("ResourceType"))
                                    {
                                        if (item1.AccessCode == 2)
                                        {
                                            succeded = false;
                                        }
                                    }
                                }
                            }
                            viewfield1.editable = succeded;
                            editableHandled = true;
                        }
                    }
                    // After a WorkOrderControl or ResourceTypeControl command, the same locks are
                    // taken from the submitted form values instead. The dependent entries are
                    // forced to "2" in the snapshot so the value shown further below is 2 as well.
                    if (!editableHandled)
                    {
                        if(item.Name.Equals("WorkOrderActivity")
                            || item.Name.Equals("ResourceType"))
                        {
                            if(sCurrentActionCommand.Equals("WorkOrderControl"))
                            {
                                if (CurrentPermissionsDict != null && CurrentPermissionsDict.Count > 0)
                                {
                                    if(CurrentPermissionsDict.ContainsKey("WorkOrder")
                                        && CurrentPermissionsDict["WorkOrder"].Equals("2"))
                                    {
                                        viewfield1.editable = false;
                                        CurrentPermissionsDict["WorkOrderActivity"] = "2";
                                        CurrentPermissionsDict["ResourceType"] = "2";
                                        editableHandled = true;
                                    }
                                }
                            }
                        }
                        else if(item.Name.Equals("BillRate")
                            || item.Name.Equals("OverrideRate"))
                        {
                            if(sCurrentActionCommand.Equals("WorkOrderControl")
                                || sCurrentActionCommand.Equals("ResourceTypeControl"))
                            {
                                if (CurrentPermissionsDict != null && CurrentPermissionsDict.Count > 0)
                                {
                                    // An entry forced earlier in this loop counts here. When
                                    // WorkOrder is "2", a ResourceType item processed before
                                    // BillRate has already set ResourceType to "2".
                                    if((CurrentPermissionsDict.ContainsKey("ResourceType")
                                        && CurrentPermissionsDict["ResourceType"].Equals("2"))
                                        || (CurrentPermissionsDict.ContainsKey("WorkOrder")
                                        && CurrentPermissionsDict["WorkOrder"].Equals("2")))
                                    {
                                        viewfield1.editable = false;
                                        CurrentPermissionsDict["BillRate"] = "2";
                                        CurrentPermissionsDict["OverrideRate"] = "2";
                                        editableHandled = true;
                                    }
                                }
                            }
                        }
                    }
                    // A field that no rule has locked is enabled and editable.
                    if (!editableHandled)
                    {
                        viewfield1.disabled = false;
                        viewfield1.editable = true;
                    }
                }

                // WorkOrder and ResourceType get controllers named like the action commands this
                // class checks, because the other fields' locks depend on their values.
                if (item.Name.Equals("WorkOrder"))
                {
                    ControllerReference controlRef = new ControllerReference();
                    controlRef.name = "WorkOrderControl";
                    viewfield1.ControllerReference = controlRef;
                }
                else if (item.Name.Equals("ResourceType"))
                {
                    ControllerReference controlRef = new ControllerReference();
                    controlRef.name = "ResourceTypeControl";
                    viewfield1.ControllerReference = controlRef;
                }
                // Internal code 1 makes the field read-only after all the rules above, whatever
                // they decided.
                if (internalCode == 1)
                {
                    viewfield1.editable = false;
                }
                viewfield1.widthUnit = KS_UNIT_TYPE.PERCENT;

                DataField datafield = new DataField();
                if (item.FieldType == 4)
                    datafield.name = "cf" + item.Name;
                else
                    datafield.name = item.Name;
                FieldValue fieldValue = new FieldValue();
                // The value is chosen in this order: the desk clock code for NumHoursWorked on
                // "servdesk" in the assign or add dialogs, then the submitted or forced snapshot
                // value after a WorkOrder or ResourceType command, and otherwise the item's stored
                // AccessCode.
                if (sCurrentActionCommand.Equals("servdesk")
                    && item.Name.Equals("NumHoursWorked")
                    && (internalCode != 1)
                    && (dialogFileName.Equals("rAssignAdminGroup.xml") || dialogFileName.Equals("rAddAdminGroup.xml")))
                {
                    fieldValue.value = GetServiceDeskClockAccessCode();
                }
                else if ((sCurrentActionCommand.Equals("WorkOrderControl")
                    || sCurrentActionCommand.Equals("ResourceTypeControl"))
                    && CurrentPermissionsDict != null && CurrentPermissionsDict.Count > 0
                    && CurrentPermissionsDict.ContainsKey(datafield.name))
                {
                    fieldValue.value = CurrentPermissionsDict[datafield.name];
                }
                else
                {
                    fieldValue.value = item.AccessCode.ToString();
                }

                datafield.FieldValue.Add(fieldValue);

                record.Items.Add(datafield);
                // The meta field's allowed values come from the list that matches the field name.
                // Any name not listed, including every "cf" field, uses the general access list.
                ConstrainedStringField field = new ConstrainedStringField();
                if (item.Name.Equals("ID"))
                {
                    field.FieldValidValue = idValidValues;
                }
                else if (item.Name.Equals("Summary"))
                {
                    field.FieldValidValue = summaryValidValues;
                }
                else if (item.Name.Equals("CreationDtTm") || item.Name.Equals("ClosedDtTm") || item.Name.Equals("DueDtTm"))
                {
                    field.FieldValidValue = dateTimeValidValues;
                }
                else if (item.Name.Equals("HiddenNote"))
                {
                    field.FieldValidValue = hiddenNotevalidValues;
                }
                else if (item.Name.Equals("OrgAddress") || item.Name.Equals("ContactEmail")|| item.Name.Equals("Policy"))
                {
                    field.FieldValidValue = orgAdValidValues;
                }
                else if (item.Name.Equals("OrgID"))
                {
                    field.FieldValidValue = orgIdValidValues;
                }
                else if (item.Name.Equals("NumHoursWorked") || item.Name.Equals("Note"))
                {
                    field.FieldValidValue = noteNotesValidValues;
                }
                else if (item.Name.Equals("Billable"))
                {
                    field.FieldValidValue = billableValidValues;
                }
                else if (item.Name.Equals("NoteHidden") || item.Name.Equals("NoteSuppressed") || item.Name.Equals("NoteTemplate"))
                {
                    field.FieldValidValue = noteOptionsValidValues;
                }
                else if (item.Name.Equals("GridNotes"))
                {
                    field.FieldValidValue = gridNoteValidValues;
                }
                else if (item.Name.Equals("WorkOrder"))
                {
                    field.FieldValidValue = workOrderValidValues;
                }
                else
                {
                    field.FieldValidValue = accessIdValidValues;
                }
                if (item.FieldType == 4)
                    field.name = "cf" + item.Name;
                else
                    field.name = item.Name;
                // An item captioned "Machine ID" is shown as "Inventory Asset". Every other
                // caption is translated as it stands.
                if (item.Caption == "Machine ID")
                {
                    field.caption = Translate("Inventory Asset");
                }
                else
                {
                    field.caption = this.Translate(item.Caption);
                }
                // For Master, the combobox is disabled and read-only and the meta field is hidden,
                // whatever was decided above.
                if (isMaster)
                {
                    viewfield1.disabled = true;
                    viewfield1.editable = false;
                    field.visible = false;
                }
                else
                {
                    field.visible = true;
                }
                AddMetaField(field);
                mainSection.Items.Add(viewfield1);
            }
        }
    }
}

/*
 * Adds a note to the incident picked in the active marked object. The note can be tied to a work
 * order line, billing types and one of the incident's tasks. OnDataLoaded reads the incident's
 * keys, the linked work order, whether the organization is a service-billing customer, and the
 * chosen task's status, percent complete and reference. ModifyControls, ReadDataList and
 * TranslateFieldValue then read those fields to hide, lock or require controls, fill combos and
 * supply field values. Two postback handlers keep the chosen line, resource type and activity type
 * in fields so that rates and combos follow the user. Validate checks the line item, note length,
 * hours and time, and SaveData writes a Note or WorkOrderNote through rUpdateIncident before
 * saving the task through the base class.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using Hermes;

using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;

using Pridavex.ServiceDesk;

using ServiceDesk.Common.DataAccess.Defaults;

namespace MaintServDesk
{
    /// <summary>
    /// Overrides TaskBase hooks and keeps per-screen state in fields. OnDataLoaded fills most of
    /// them, and the later hooks and postback handlers read them.
    /// </summary>
    public class rAddTaskNoteContextScreen : TaskBase
    {
        #region member variables
        /// <summary>
        /// Assigned only by ReadDataList, and only when the incident has at least one task. While
        /// it is null, ModifyControls hides the task combo.
        /// </summary>
        LIST taskList;
        /// <summary>
        /// Service desk key of the incident, read in OnDataLoaded. It stays 0 until then. It is
        /// returned by ServiceDeskID and used to filter task statuses.
        /// </summary>
        decimal serviceDeskID = 0;
        /// <summary>
        /// Primary key of the incident, used to list its tasks in ReadDataList. It stays 0 if no
        /// incident row matched.
        /// </summary>
        decimal incidentID = 0;

        /// <summary>
        /// Incident reference taken from the marked object. It is shown in txtIncidentNo and used
        /// to look up the incident row.
        /// </summary>
        string incidentNumber = null;
        /// <summary>
        /// Stored as text. It is null when no task was selected or its status column is DB null,
        /// and null hides the status and percent-complete fields.
        /// </summary>
        string taskStatus = null; // holds the current status of the currently selected task

        //Needed for saving the task
        string taskRef = null;
        /// <summary>
        /// Loaded from sdTaskDetail and replaced in SaveData by a posted whole number.
        /// TranslateFieldValue shows 0 while it is null.
        /// </summary>
        int? percentComplete = null;

        /// <summary>
        /// True only when the partner-app row is installed and activated and the organization maps
        /// to an unarchived PSA customer. It turns on the billing combos and the WorkOrderNote
        /// path.
        /// </summary>
        bool isServiceBillingCustomer = false;

        /// <summary>
        /// Work order linked to the incident, or null when the incident has none or no incident row
        /// matched.
        /// </summary>
        WorkOrderDetails workOrder = null;
        /// <summary>
        /// Work order line chosen in cboActivity, set only by LineItemChanged.
        /// </summary>
        WorkOrderActivity lineItem = null;
        /// <summary>
        /// Lazy caches, filled on first access by the ResourceTypes and ActivityTypes properties.
        /// </summary>
        ResourceType[] resourceTypes;
        ActivityType[] activityTypes;

        /// <summary>
        /// Currently selected types. They drive the combo values and the rate shown when no Detail
        /// line applies.
        /// </summary>
        ResourceType currentResourceType = null;
        ActivityType currentActivityType = null;

        /// <summary>
        /// Set by OnStart so that TranslateFieldValue can prefill dtStarted with the current time.
        /// </summary>
        bool isStart = false;
        #endregion

        public rAddTaskNoteContextScreen()
            : base("rAddTaskNote.xml")
        {
        }

        /// <summary>
        /// Raises isStart before calling the base start, so anything the base start triggers
        /// already sees it.
        /// </summary>
        protected override void OnStart()
        {
            isStart = true;

            base.OnStart();
        }

        /// <summary>
        /// Returns the key read in OnDataLoaded, which is 0 if it is read before then or no
        /// incident matched.
        /// </summary>
        protected override decimal ServiceDeskID
        {
            get
            {
                return serviceDeskID;
            }
        }

        /// <summary>
        /// Runs after the base data load. It reads the incident row, then the work order, the
        /// billing status and the selected task, in that order, because later steps use values the
        /// earlier ones set.
        /// </summary>
        protected override void OnDataLoaded()
        {
            base.OnDataLoaded();

            MarkedObject mo = GetActiveMarkedObject();
            // The first element of the marked object's ID is the incident reference.
            incidentNumber = mo.ID[0];
            ADODataManager.AddParameter("@IncidentNumber", SqlDbType.NVarChar, ParameterDirection.Input, 100, incidentNumber);
            ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);

            decimal? workOrderID = null;
            decimal? organizationID = null;

            string sql = "SELECT ID, orgServDeskDefnFK, workOrderDetailFK, organizationFK FROM kasadmin.sdIncident WHERE ref=@IncidentNumber AND partitionID=@partitionID";

            using (System.Data.SqlClient.SqlDataReader r = ADODataManager.ExecuteDataReader(sql, CommandType.Text))
            {
                // If no row matches, incidentID and serviceDeskID stay 0 and both nullable keys
                // stay null, so the work order and billing lookups below are skipped.
                if (r.Read())
                { // only read 1st one.
                    incidentID = r.GetDecimal(0);
                    serviceDeskID = r.GetDecimal(1);
                    // Nullable columns are tested first because GetDecimal throws on DB null.
                    if (!r.IsDBNull(2))
                        workOrderID = r.GetDecimal(2);
                    if (!r.IsDBNull(3))
                        organizationID = r.GetDecimal(3);
                }
            }

            if (workOrderID.HasValue)
            {
                // SessionID is held as a string and parsed to the decimal the lookup takes.
                // decimal.Parse throws if the text is not numeric.
                workOrder = WorkOrderDetails.GetWorkOrderDetails(ADODataManager, decimal.Parse(SessionID), workOrderID.Value);
            }

            if (organizationID.HasValue)
            {
                // Drops the incident query's parameters so the partner-app query runs with the
                // partition parameter only.
                ADODataManager.ClearParameterCache();
                ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                // Both flags start as "N". When no partner-app row is returned, the customer
                // lookup below does not run.
                string activated = "N";
                string securedLiabilityStatus = "N";
                using (System.Data.SqlClient.SqlDataReader sdr = ADODataManager.ExecuteDataReader(
                    "SELECT activatedFlag, status FROM dbo.partnerApp WHERE partitionId=@PartitionID AND id=42"
                        , CommandType.Text))
                {
                    // If several rows come back, the last one read sets both flags.
                    while (sdr.Read())
                    {
                        activated = (string)sdr["activatedFlag"];
                        securedLiabilityStatus = (string)sdr["status"];
                    }
                    sdr.Close();
                }

                // The customer lookup runs only for an installed and activated partner app. Any
                // non-null CustomerId then marks the organization as a service-billing customer.
                if (securedLiabilityStatus.Equals("Installed") && activated.Equals("Y"))
                {
                    // Added next to the partition parameter that is still cached from the query
                    // above.
                    ADODataManager.AddParameter("@OrganizationID", SqlDbType.Decimal, ParameterDirection.Input, 26, organizationID.Value);
                    object c = ADODataManager.ExecuteScalar(
                        "SELECT CustomerId FROM PSA.Customer c INNER JOIN kasadmin.org o ON c.orgid=o.id INNER JOIN kasadmin.organization org ON o.id=org.orgFK WHERE org.id=@OrganizationID AND org.partitionId=@PartitionID and c.Archived = 0"
                        , CommandType.Text);
                    if (c != null)
                    {
                        isServiceBillingCustomer = true;
                    }
                }
                // Cleared so the organization parameters do not reach the task query below.
                ADODataManager.ClearParameterCache();
            }


            // see if task record is around
            decimal taskId;
            // The task combo posts the task row ID. An empty or non-numeric value leaves
            // taskStatus, percentComplete and taskRef null. That later hides the status fields and
            // skips the task save.
            string selText = GetValueFromUpdatedFieldCollection("cboTaskNo");
            if (decimal.TryParse(selText, out taskId))
            {
                ADODataManager.AddParameter("@TaskID", SqlDbType.Decimal, ParameterDirection.Input, 26, taskId);

                using (System.Data.SqlClient.SqlDataReader r = ADODataManager.ExecuteDataReader("SELECT sdTaskStatusFK, percentComplete, ref FROM kasadmin.sdTaskDetail WHERE id=@TaskID"
                    , CommandType.Text))
                {
                    if (r.Read())
                    { // only read 1st one.
                        if (!r.IsDBNull(0))
                            taskStatus = r.GetDecimal(0).ToString();
                        if (!r.IsDBNull(1))
                            percentComplete = r.GetInt32(1);
                        // taskRef is what SaveData checks before running the base task save.
                        taskRef = r.GetString(2);
                    }
                }
            }

        }


        /// <summary>
        /// Loaded once per instance for the partition with an empty filter. The postback handlers,
        /// ReadDataList and LineItemChanged reuse it.
        /// </summary>
        private ResourceType[] ResourceTypes
        {
            get
            {
                if (resourceTypes == null)
                    resourceTypes = ResourceType.GetResourceTypes(ADODataManager, PartitionID, string.Empty);

                return resourceTypes;
            }
        }

        /// <summary>
        /// Loaded once per instance for the session, and reused in the same places as
        /// ResourceTypes.
        /// </summary>
        private ActivityType[] ActivityTypes
        {
            get
            {
                if (activityTypes == null)
                    activityTypes = ActivityType.GetActivityTypes(ADODataManager, decimal.Parse(SessionID));

                return activityTypes;
            }
        }

        /// <summary>
        /// Handles the LineItemChanged postback. It finds the work order line whose ID matches
        /// cboActivity, then sets the current resource and activity types from that line. The loops
        /// have no break, so if IDs repeat, the last match wins. lineItem is never cleared, so when
        /// nothing matches, an earlier selection stays in effect.
        /// </summary>
        [PostbackHandlerAttribute("LineItemChanged")]
        private void LineItemChanged(PostbackEventArgs args)
        {
            decimal selectedId;
            string selText = GetValueFromUpdatedFieldCollection("cboActivity");
            if (decimal.TryParse(selText, out selectedId) && workOrder!=null)
            {
                foreach (WorkOrderActivity item in workOrder.Lines)
                {
                    if (item.ID == selectedId)
                    {
                        lineItem = item;
                    }
                }
            }

            if (lineItem != null)
            {
                if (ResourceTypes != null)
                {
                    foreach (ResourceType item in ResourceTypes)
                    {
                        if (item.ID == lineItem.ResourceTypeID)
                        {
                            currentResourceType = item;
                        }
                    }
                }

                if (ActivityTypes != null)
                {
                    foreach (ActivityType item in ActivityTypes)
                    {
                        // A line without an activity type leaves currentActivityType unchanged.
                        if (lineItem.ActivityTypeID.HasValue)
                        {
                            if (item.ID == lineItem.ActivityTypeID.Value)
                            {
                                currentActivityType = item;
                            }
                        }
                    }
                }
            }
            
            // Set on every path, including when nothing matched.
            args.Response = PostbackResponse.PostbackPartial;
        }

        /// <summary>
        /// Handles a change to either combo. Both posted values are read each time, so one handler
        /// covers resource type and activity type. An empty value, or one matching no cached type,
        /// leaves that selection as it was.
        /// </summary>
        [PostbackHandlerAttribute("ResourceTypeChanged")]
        private void ResourceTypeChanged(PostbackEventArgs args)
        {
            decimal selectedId;
            string selText = GetValueFromUpdatedFieldCollection("cboResourceType");
            if (decimal.TryParse(selText, out selectedId))
            {
                if (ResourceTypes != null)
                {
                    foreach (ResourceType item in ResourceTypes)
                    {
                        if (item.ID == selectedId)
                        {
                            currentResourceType = item;
                        }
                    }
                }
            }

            string selActT = GetValueFromUpdatedFieldCollection("cboActivityType");
            if (decimal.TryParse(selActT, out selectedId))
            {
                if (ActivityTypes != null)
                {
                    if (ActivityTypes != null)
                    {
                        foreach (ActivityType item in ActivityTypes)
                        {
                            if (item.ID == selectedId)
                            {
                                currentActivityType = item;
                            }
                        }
                    }
                }
            }

            args.Response = PostbackResponse.PostbackPartial;
        }

        protected override void ModifyControls()
        {
            MarkedObject mo = GetActiveMarkedObject();
            // sCurrentIncidentNo is refreshed from the marked object before the layout is
            // adjusted.
            sCurrentIncidentNo = mo.ID[0].ToString();

            ViewField tf = (ViewField)FindControlByName("txtNote");
            if (tf != null)
            {
                // Only a rich-text note control gets the attachment directory as its image path. A
                // plain field is left as it is.
                ViewRichTextField rt = tf as ViewRichTextField;
                if (rt != null)
                    rt.imageManagerFilePath = AttachmentDirectory;
            }

            // remove task number when task number services not licensed
            Field fld = FindMetaField("txtTaskNo");
            // The free-text task number is always hidden; only the task combo can show a task.
            fld.visible = false;
            GlobalSettings glset = new GlobalSettings(ADODataManager, PartitionID);
            // The task combo needs both the TaskManagement feature and a non-null taskList.
            // ReadDataList sets taskList only when the incident has tasks.
            if (!glset.HasFeature(ServiceDeskFeature.TaskManagement) || taskList == null)
            {
                fld = FindMetaField("cboTaskNo");
                fld.visible = false;
            }

            // With no loaded task status there is no task to update, so the status and
            // percent-complete fields are hidden.
            if (taskStatus == null)
            {
                fld = FindMetaField("cboStatus");
                fld.visible = false;

                fld = FindMetaField("percentComplete");
                fld.visible = false;
            }

            // Without a work order, a service-billing customer keeps the work order section but
            // loses the line combo and work order text, so types can still be picked. Other
            // customers lose the whole section.
            if (workOrder == null)
            {
                if (isServiceBillingCustomer)
                {
                    ViewComponent c = Form.FindControl("cboActivity", out ViewContainerBase cb);
                    if (c != null)
                    {
                        ViewSectionContainer csb = cb as ViewSectionContainer;
                        // The control is removed from the container that FindControl returned, not
                        // just hidden.
                        csb.Items.Remove(c);
                    }

                    c = Form.FindControl("txtWorkOrder", out cb);
                    if (c != null)
                    {
                        ViewSectionContainer csb = cb as ViewSectionContainer;
                        csb.Items.Remove(c);
                    }
                }
                else
                {
                    // remove work order section for non service billing customer
                    ViewComponent c = Form.FindControl("secWorkOrder", out ViewContainerBase cb);
                    if (c != null)
                    {
                        ViewSectionContainer csb = cb as ViewSectionContainer;
                        csb.Items.Remove(c);
                    }
                }
            }
            else if (workOrder.WorkOrderType == WorkOrderType.Detail)
            {
                // Detail work orders take their types from the chosen line. Both type combos are
                // made read-only and disabled, and the override rate controls are hidden. Each
                // Specified flag is set so that its value takes effect.
                ViewComboboxField f = (ViewComboboxField)FindControlByName("cboActivityType");
                if (f != null)
                {
                    f.editable = false;
                    f.editableSpecified = true;
                    f.disabled = true;
                    f.disabledSpecified = true;
                }

                f = (ViewComboboxField)FindControlByName("cboResourceType");
                if (f != null)
                {
                    f.editable = false;
                    f.editableSpecified = true;
                    f.disabled = true;
                    f.disabledSpecified = true;
                }

                fld = FindMetaField("txtOverrideRate");
                if (fld != null)
                {
                    fld.visible = false;
                    fld.visibleSpecified = true;
                }

                fld = FindMetaField("chkOverride");
                if (fld != null)
                {
                    fld.visible = false;
                    fld.visibleSpecified = true;
                }
            }

            // Field rights come only from the first access-rights entry of the service desk. Each
            // entry names a field and an access type that can hide it, require it or leave it
            // unchanged.
            ServiceDeskDefinition serviceDesk = this.ServiceDesk;
            if (serviceDesk.AccessRights != null && serviceDesk.AccessRights[0].FieldRights != null && serviceDesk.AccessRights[0].FieldRights.Length > 0)
            {
                foreach (FieldRight entry in serviceDesk.AccessRights[0].FieldRights)
                {
                    if (entry.FieldName.Equals("Billable"))
                    {
                        if (entry.AccessType == AccessType.Hidden)
                        {
                            fld = FindMetaField("chkBillable");
                            fld.visible = false;
                        }
                    }
                    else if (entry.FieldName.Equals("NoteSuppressed"))
                    {
                        if (entry.AccessType == AccessType.Hidden)
                        {
                            fld = FindMetaField("chkNoteSuppressed");
                            fld.visible = false;
                        }
                    }
                    else if (entry.FieldName.Equals("NoteHidden"))
                    {
                        if (entry.AccessType == AccessType.Hidden)
                        {
                            fld = FindMetaField("chkNoteHidden");
                            fld.visible = false;
                        }
                    }
                    else if (entry.FieldName.Equals("NoteTemplate"))
                    {
                        // For the note template, ReadOnly hides the dropdown just as Hidden does.
                        if (entry.AccessType == AccessType.Hidden || entry.AccessType == AccessType.ReadOnly)
                        {
                            fld = FindMetaField("ddlNoteTemplate");
                            fld.visible = false;
                        }
                    }
                    else if (entry.FieldName.Equals("WorkOrder"))
                    {
                        // WorkOrder, WorkOrderActivity, ResourceType and Note follow one pattern.
                        // Hidden or ReadOnly hides the field, Required makes it mandatory, and any
                        // other type leaves it unchanged.
                        fld = FindMetaField("cboActivity");
                        if (entry.AccessType == AccessType.Hidden || entry.AccessType == AccessType.ReadOnly)
                        {
                            fld.visible = false;
                        }
                        else if (entry.AccessType == AccessType.Required)
                        {
                            fld.required = true;
                        }
                    }
                    else if (entry.FieldName.Equals("WorkOrderActivity"))
                    {
                        fld = FindMetaField("cboActivityType");
                        if (entry.AccessType == AccessType.Hidden || entry.AccessType == AccessType.ReadOnly)
                        {
                            fld.visible = false;
                        }
                        else if (entry.AccessType == AccessType.Required)
                        {
                            fld.required = true;
                        }
                    }
                    else if (entry.FieldName.Equals("ResourceType"))
                    {
                        fld = FindMetaField("cboResourceType");
                        if (entry.AccessType == AccessType.Hidden || entry.AccessType == AccessType.ReadOnly)
                        {
                            fld.visible = false;
                        }
                        else if (entry.AccessType == AccessType.Required)
                        {
                            fld.required = true;
                        }
                    }
                    else if (entry.FieldName.Equals("BillRate"))
                    {
                        // The bill rate is hidden only on Hidden; ReadOnly leaves it visible.
                        fld = FindMetaField("txtDefaultRate");
                        if (entry.AccessType == AccessType.Hidden)
                        {
                            fld.visible = false;
                        }
                    }
                    else if (entry.FieldName.Equals("OverrideRate"))
                    {
                        fld = FindMetaField("chkOverride");
                        if (entry.AccessType == AccessType.Hidden || entry.AccessType == AccessType.ReadOnly)
                        {
                            fld.visible = false;
                        }
                    }
                    else if (entry.FieldName.Equals("Note"))
                    {
                        fld = FindMetaField("txtNote");
                        if (entry.AccessType == AccessType.Hidden || entry.AccessType == AccessType.ReadOnly)
                        {
                            fld.visible = false;
                        }
                        else if (entry.AccessType == AccessType.Required)
                        {
                            fld.required = true;
                        }
                    }
                }
            }

            Field fldHoursWorked = FindMetaField("actHours");
            Field fldNoteTime = FindMetaField("dtStarted");

            // With the auto-save clock, SaveData computes hours and the timestamp itself, so both
            // inputs are hidden.
            if (ServiceDesk.AutoSaveClock)
            {
                fldHoursWorked.visible = false;
                fldNoteTime.visible = false;
            }
            else
            {
                // Role permission governs the hours field. Hidden hides it, Required marks it
                // mandatory without changing visibility, and any other type shows it as optional.
                AccessType work = HoursWorkedRolePermissionInfo;
                if (work == AccessType.Hidden)
                {
                    fldHoursWorked.visible = false;
                }
                else
                {
                    if (work == AccessType.Required)
                    {
                        fldHoursWorked.required = true;
                    }
                    else
                    {
                        fldHoursWorked.visible = true;
                        fldHoursWorked.required = false;
                    }
                }

                // The note time field follows the same three rules, using its own role permission.
                AccessType clock = NoteTimeRolePermissionInfo;
                if (clock == AccessType.Hidden)
                {
                    fldNoteTime.visible = false;
                }
                else
                {
                    if (clock == AccessType.Required)
                    {
                        fldNoteTime.required = true;
                    }
                    else
                    {
                        fldNoteTime.visible = true;
                        fldNoteTime.required = false;
                    }
                }
            }
        }

        /// <summary>
        /// Maps screen field names to values held in this class. Names not handled here, and
        /// dtStarted once isStart is false, fall through to the base translation.
        /// </summary>
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            if (fieldName.Equals("txtIncidentNo"))
            {
                return incidentNumber;
            }
            else if (fieldName.Equals("txtDefaultRate")
                || fieldName.Equals("txtStandardRate"))
            {
                // On a Detail work order with a chosen line, the line's default resource rate
                // wins. Otherwise the current resource type's bill rate is used, or 0 when none is
                // selected. For example, a Detail line rated 120 shows 120 even when its resource
                // type bills 100.
                if(lineItem != null && workOrder.WorkOrderType == WorkOrderType.Detail)
                {
                    return lineItem.DefaultResourceRate;
                }
                return currentResourceType != null ? currentResourceType.BillRate : 0;
            }
            else if (fieldName.Equals("txtWorkOrder"))
            {
                if (workOrder == null)
                    return null;

                // Number and name are joined by a dash. For example, number 1001 and name Setup
                // give "1001 - Setup".
                return string.Format("{0} - {1}", workOrder.Number, workOrder.Name);
            }
            else if (fieldName.Equals("cboStatus"))
            {
                return taskStatus;
            }
            else if (fieldName.Equals("cboActivityType"))
            {
                // Util.XmlNullValue, not null, is returned when no type is selected.
                if (currentActivityType == null)
                    return Util.XmlNullValue;

                decimal id = currentActivityType.ID;
                return id.ToString();
            }
            else if (fieldName.Equals("cboResourceType"))
            {
                if (currentResourceType == null)
                    return Util.XmlNullValue;

                return currentResourceType.ID.ToString();
            }
            else if (fieldName.Equals("percentComplete"))
            {
                // A null percentComplete is displayed as 0.
                return (percentComplete.HasValue) ? percentComplete.Value : 0;
            }
            else if (fieldName.Equals("TaskRef"))
            {
                return taskRef;
            }
            else if (fieldName.Equals("TaskStatusFK"))
            {
                // TaskStatusFK takes the status the user posted, not the taskStatus loaded
                // earlier.
                return GetValueFromUpdatedFieldCollection("cboStatus");
            }
            else if (fieldName.Equals("dtStarted"))
            {
                // isStart is set by OnStart. When it is false, the base value is used.
                if (isStart)
                {
                    return DateTime.Now;
                }
            }

            return base.TranslateFieldValue(fieldName, fromControl, value);
        }

        /// <summary>
        /// Builds the option list for a combo. Five task, status and billing combos are filled here
        /// and every other field comes from the base. currentValue is passed by reference so that a
        /// default type can become the selected value.
        /// </summary>
        protected override LIST ReadDataList(string fieldName, string sDataSourceName
                                                                , string dataSourceNameColumn
                                                                , string dataSourceValueColumn
                                                                , bool usePartitionId, ref string currentValue)
        {
            LIST list = new LIST();

            MarkedObject mo = GetActiveMarkedObject();
            string incident = mo.ID[0].ToString();

            if (fieldName.Equals("cboTaskNo"))
            {
                ADODataManager.AddParameter("@IncidentID", SqlDbType.Decimal, ParameterDirection.Input, 26, incidentID);

                // Each task is listed as its reference and description joined by a dash, with the
                // row ID as the value. For example, ref T3 with description Backup becomes "T3 -
                // Backup".
                DataSet ds = ADODataManager.ExecuteDataSet("SELECT ref, id, description FROM kasadmin.sdTaskDetail WHERE sdIncidentFK=@incidentID"
                                                    , CommandType.Text);

                if (ds != null)
                {
                    DataTable dt = ds.Tables[0];

                    foreach (DataRow r in dt.Rows)
                    {
                        list.AddItem(r["ref"].ToString() + " - " + r["description"].ToString(), r["id"].ToString());
                    }

                    // An empty result leaves taskList as it was, which is what hides the task
                    // combo in ModifyControls.
                    if (list.Count != 0)
                        taskList = list; // save to member
                }
            }
            else if (fieldName.Equals("cboStatus"))
            {
                ADODataManager.AddParameter("@serviceDeskID", SqlDbType.Decimal, ParameterDirection.Input, 26, serviceDeskID);

                // Statuses belong to the incident's service desk, so serviceDeskID must already be
                // loaded here.
                DataSet ds = ADODataManager.ExecuteDataSet("SELECT codeRef, id FROM kasadmin.sdTaskStatus WHERE orgServDeskDefnFK=@ServiceDeskID"
                                                , CommandType.Text);

                if (ds != null)
                {
                    DataTable dt = ds.Tables[0];

                    foreach (DataRow r in dt.Rows)
                    {
                        list.AddItem(r["codeRef"].ToString(), r["id"].ToString());
                    }
                }
            }
            else if (fieldName.Equals("cboActivity"))
            {
                // Lines are listed only when the incident has a work order with lines.
                if (workOrder != null && workOrder.Lines != null)
                {
                    foreach (WorkOrderActivity value in workOrder.Lines)
                    {
                        list.AddItem(value.Summary, value.ID.ToString());
                    }
                }
            }
            else if (fieldName.Equals("cboResourceType"))
            {
                // Resource and activity types are offered only to service-billing customers;
                // others get an empty list.
                if (isServiceBillingCustomer)
                {
                    if (ResourceTypes != null)
                    {
                        foreach (ResourceType value in ResourceTypes)
                        {
                            list.AddItem(value.Name, value.ID.ToString());
                            // While nothing is selected (currentValue equals Util.XmlNullValue),
                            // the first type flagged default becomes both the selected value and
                            // currentResourceType. After that, currentValue no longer matches, so
                            // later defaults are ignored.
                            if (value.IsDefault && currentValue != null && currentValue.Equals(Util.XmlNullValue))
                            {
                                currentValue = value.ID.ToString();
                                currentResourceType = value;
                            }
                        }
                    }
                }
            }
            else if (fieldName.Equals("cboActivityType"))
            {
                if (isServiceBillingCustomer)
                {
                    if (ActivityTypes != null)
                    {
                        foreach (ActivityType value in ActivityTypes)
                        {
                            list.AddItem(value.Name, value.ID.ToString());
                            // Uses the same first-default selection rule as resource types,
                            // setting currentActivityType.
                            if (value.IsDefault && currentValue != null && currentValue.Equals(Util.XmlNullValue))
                            {
                                currentValue = value.ID.ToString();
                                currentActivityType = value;
                            }
                        }
                    }
                }
            }
            else
            {
                list = base.ReadDataList(fieldName, sDataSourceName, dataSourceNameColumn, dataSourceValueColumn, usePartitionId, ref currentValue);
            }

            return list;
        }

        /// <summary>
        /// Starts from the base result and can only turn it false. It adds one error per failed
        /// rule, so all failures are reported together.
        /// </summary>
        protected override bool Validate()
        {
            bool valResult = base.Validate();

            bool validResult;
            decimal hoursWorked;
            // If actHours does not parse, hoursWorked is 0 and validResult is false.
            validResult = decimal.TryParse(GetValueFromUpdatedFieldCollection("actHours"), out hoursWorked);

            String selActivity = GetValueFromUpdatedFieldCollection("cboActivity");
            // Line-item rules apply only with a work order, and then only when the note shows on
            // the invoice or the hours are numeric. For example, hours "1.5" with no line picked
            // gives LineItemRequired.
            if (workOrder != null && (GetValueFromUpdatedFieldCollection("chkShowOnInvoice").Equals("Y") || validResult))
            {
                if (string.IsNullOrEmpty(selActivity) || selActivity.Equals(Util.XmlNullValue))
                {
                    AddValidationError("cboActivity", GetMessage("LineItemRequired"));
                    valResult = false;
                }

                String strNote = GetValueFromUpdatedFieldCollection("txtNote");
                //Check to see if show on invoice is checked.  We require a note when show on invoice is checked.
                if (GetValueFromUpdatedFieldCollection("chkShowOnInvoice").Equals("Y"))
                {
                    if (string.IsNullOrEmpty(strNote))
                    {
                        AddValidationError("txtNote", GetMessage("NoteTextRequired"));
                        valResult = false;
                    }
                }
                else
                {
                    // Without show-on-invoice, a non-empty note is checked against the partition's
                    // rich-text maximum length.
                    if (!string.IsNullOrEmpty(strNote))
                    {
                        decimal defaultMaxLength = DefaultsDataProvider.GetDefaultRTEMaxLengthAllowed(PartitionID);
                        if (strNote.Length > defaultMaxLength)
                        {
                            AddValidationError("txtNote", string.Format(GetMessage("NoteMaxLengthError"), defaultMaxLength.ToString()));
                            valResult = false;
                        }
                    }
                }
            }
            else
            {
                //Check the txtNote value
                String strNote = GetValueFromUpdatedFieldCollection("txtNote");
                // The same length check applies when the line-item rules do not; an empty note
                // passes.
                if (!string.IsNullOrEmpty(strNote))
                {
                    decimal defaultMaxLength = DefaultsDataProvider.GetDefaultRTEMaxLengthAllowed(PartitionID);
                    if (strNote.Length > defaultMaxLength)
                    {
                        AddValidationError("txtNote", string.Format(GetMessage("NoteMaxLengthError"), defaultMaxLength.ToString()));
                        valResult = false;
                    }
                }
            }

            Field fldHoursWorked = FindMetaField("actHours");
            Field fldNoteTime = FindMetaField("dtStarted");
            // Hours rules apply only while the field is visible, which ModifyControls decides.
            if (fldHoursWorked.visible)
            {
                if (GetValueFromUpdatedFieldCollection("chkBillable").Equals("Y"))
                {
                    // Billable notes need non-zero hours. Unparsable text counts as 0, so "abc"
                    // fails here as well.
                    if (hoursWorked == 0)
                    {
                        AddValidationError("actHours", GetMessage("BillingTimeRequired"));
                        valResult = false;
                    }
                }

                AccessType work = HoursWorkedRolePermissionInfo;
                if (work == AccessType.Required)
                {
                    if (hoursWorked == 0)
                    {
                        AddValidationError("actHours", GetMessage("HoursWorkedRequired"));
                        valResult = false;
                    }
                }
            }

            // A visible start time must parse as a date and time.
            if (fldNoteTime.visible)
            {
                DateTime dt;
                if (!DateTime.TryParse(GetValueFromUpdatedFieldCollection("dtStarted"), out dt))
                {
                    AddValidationError("dtStarted", GetMessage("InvalidTime"));
                    valResult = false;
                }
            }

            return valResult;
        }

        /// <summary>
        /// Adds the note to the incident first, then saves task changes through the base only when
        /// OnDataLoaded found a task. It returns 1 when there is no task to save.
        /// </summary>
        protected override int SaveData()
        {
            string selText;
            decimal tempDecimal;

            //From table
            MarkedObject mo = GetActiveMarkedObject();
            string incident = mo.ID[0].ToString();
            // The incident is fetched by reference through rGetIncident. If it comes back null, no
            // note is written, but the task step below still runs.
            rGetIncident getInc = new rGetIncident(this);
            Incident inc = getInc.GetIncident(incident, true);
            if (inc != null)
            {
                // now update the incident
                Note n;
                // A WorkOrderNote carrying the line, activity type, resource type, override rate
                // and invoice flag is built when there is a work order or a service-billing
                // customer. Otherwise a plain Note is used.
                if (workOrder != null || isServiceBillingCustomer)
                {
                    WorkOrderNote wn = new WorkOrderNote();
                    selText = GetValueFromUpdatedFieldCollection("cboActivity");
                    if (decimal.TryParse(selText, out tempDecimal))
                    {
                        wn.WorkOrderActivityID = tempDecimal;
                        wn.WorkOrderActivityIDSpecified = true;
                    }

                    selText = GetValueFromUpdatedFieldCollection("cboActivityType");
                    if (decimal.TryParse(selText, out tempDecimal))
                    {
                        wn.ActivityTypeID = tempDecimal;
                        wn.ActivityTypeIDSpecified = true;
                    }

                    // The override rate is sent only when the box is checked and the rate parses;
                    // a checked box with unparsable text sends none.
                    if (GetValueFromUpdatedFieldCollection("chkOverride").Equals("Y"))
                    {
                        decimal price;
                        if (decimal.TryParse(GetValueFromUpdatedFieldCollection("txtOverrideRate"), out price))
                        {
                            wn.OverrideBillRate = price;
                            wn.OverrideBillRateSpecified = true;
                        }
                    }

                    wn.IncludeOnInvoice = GetValueFromUpdatedFieldCollection("chkShowOnInvoice").Equals("Y");
                    wn.IncludeOnInvoiceSpecified = true;

                    selText = GetValueFromUpdatedFieldCollection("cboResourceType");
                    if (decimal.TryParse(selText, out tempDecimal))
                    {
                        wn.ResourceTypeID = tempDecimal;
                        wn.ResourceTypeIDSpecified = true;
                    }
                    n = wn;
                }
                else
                {
                    n = new Note();
                }

                n.Text = GetValueFromUpdatedFieldCollection("txtNote");
                if (GetValueFromUpdatedFieldCollection("chkNoteSuppressed").Equals("Y"))
                {
                    n.SuppressNotify = true;
                }
                else
                {
                    n.SuppressNotify = false;
                }

                // Each value is paired with its Specified flag set to true.
                n.SuppressNotifySpecified = true;
                if (GetValueFromUpdatedFieldCollection("chkNoteHidden").Equals("Y"))
                {
                    n.Hidden = true;
                }
                else
                {
                    n.Hidden = false;
                }

                DateTime clockStart = DateTime.Parse(GetValueFromUpdatedFieldCollection("dtStarted"));
                if (inc.ServiceDeskDefinition.AutoSaveClock)
                {
                    // With the auto-save clock, hours are the time since the start and the note is
                    // stamped with the save time. For example, a start at 09:00 saved at 10:30
                    // gives 1.5.
                    n.HoursWorked = (decimal)DateTime.Now.Subtract(clockStart).TotalHours;
                    n.Timestamp = DateTime.Now;
                }
                else
                {
                    // Otherwise the typed hours are used if they parse, and the note is stamped
                    // with the entered start time.
                    if (!string.IsNullOrEmpty(GetValueFromUpdatedFieldCollection("actHours")))
                    {
                        if (decimal.TryParse(GetValueFromUpdatedFieldCollection("actHours"), out tempDecimal))
                            n.HoursWorked = tempDecimal;
                    }
                    n.Timestamp = clockStart;
                }
                n.HoursWorkedSpecified = true;
                n.TimestampSpecified = true;

                // A user name is attached only when a user ID is set.
                if (UserID != 0)
                {
                    n.User = UserName;
                }

                if (GetValueFromUpdatedFieldCollection("chkBillable").Equals("Y"))
                {
                    n.Billable = true;
                }
                else
                {
                    n.Billable = false;
                }
                n.BillableSpecified = true;

                // The task number is the selected task's taskSequence, not its row ID. With no
                // task selected or no row found, it stays unspecified.
                n.TaskNumberSpecified = false;
                if (decimal.TryParse(GetValueFromUpdatedFieldCollection("cboTaskNo"), out tempDecimal))
                {
                    ADODataManager.AddParameter("@TaskID", SqlDbType.Decimal, ParameterDirection.Input, 26, tempDecimal);

                    object o = ADODataManager.ExecuteScalar("SELECT taskSequence FROM kasadmin.sdTaskDetail WHERE id=@TaskID"
                                                        , CommandType.Text);
                    if (o != null)
                    {
                        n.TaskNumber = (int)o;
                        n.TaskNumberSpecified = true;
                    }
                }
                Note[] notes = new Note[] { n };

                // The incident carries only this new note, replacing any Notes it held, and is
                // then passed to rUpdateIncident.
                inc.Notes = notes;

                rUpdateIncident upd = new rUpdateIncident(this);
                bool queueComm = false;
                upd.UpdateIncident(inc, out queueComm);
            }

            // Save Task -----------------------
            if (!string.IsNullOrEmpty(GetValueFromUpdatedFieldCollection("percentComplete")))
            {
                // This overwrites the value loaded from sdTaskDetail with the posted one so the
                // base save stores what the user entered. If the field is empty, the loaded value
                // is kept, as it is for text that is not a whole number.
                if (Int32.TryParse(GetValueFromUpdatedFieldCollection("percentComplete"), out int parsedPercent))
                    percentComplete = parsedPercent;
            }
            // do udpate only if task is around
            if (taskRef != null)
            {
                // Runs only when OnDataLoaded found a task row and therefore set taskRef.
                return base.SaveData();
            }

            return 1;
        }
    }
}

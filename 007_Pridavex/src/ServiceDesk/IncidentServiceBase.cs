/*
 * Reads a service desk definition and its field access rights from the database and turns them
 * into model objects for derived plugin classes. GetServiceDeskDefinition runs one stored
 * procedure and walks its result sets in a fixed order: the header row, then lookup lists,
 * categories, stages with their transitions, participants, custom fields, the current contact,
 * note templates, task lists, policies and the user editing template. Each private reader helper
 * works on the shared reader and safeReader fields and advances to the next result set itself, so
 * the order of helper calls must match the order of the procedure's result sets. Access rights
 * come from CreateAccessRights, which groups permission rows by role, either for all roles of a
 * desk or for the current user. Administrators and system callers instead get rights built from
 * the desk's field list. Custom field XML is parsed by GetIncidentCustomFields, and GetMessage
 * lazily loads a message map.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using System.Web;
using System.Web.Routing;
using System.Xml;
using System.Xml.Serialization;
using System.Data;
using System.Data.SqlClient;
using FieldTypes = Pridavex.Model.ServiceDesk.CustomFieldFieldKeys.FieldTypes;
using Pridavex.Application;
using Pridavex.AppFoundation.Common;
using Pridavex.Model;
using Pridavex.Model.ServiceDesk;

namespace Pridavex.ServiceDesk
{
    /// <summary>
    /// Each instance keeps the query it is reading in the reader and safeReader fields, so one
    /// instance works through one query at a time. Opening another query through
    /// ExecuteStoredProcedure or the rights methods replaces the fields that the helpers read from.
    /// </summary>
    public abstract class IncidentServiceBase : GenericPluginBase
    {
        /// <summary>
        /// The raw reader of the latest query. The last step of GetServiceDeskDefinition reads the
        /// user editing template through it directly rather than through safeReader.
        /// </summary>
        private SqlDataReader reader;
        /// <summary>
        /// This is the wrapper that every private Get* helper reads from. Because each helper
        /// starts with NextResult, the helpers consume result sets strictly in the order they are
        /// called.
        /// </summary>
        private SafeDataReader safeReader;
        /// <summary>
        /// Built on the first GetMessage call and reused by every later call on this instance.
        /// </summary>
        private MessageMap messages;

        protected IncidentServiceBase() { }
        protected IncidentServiceBase(Hermes.TransactionPluginBase caller)
            : base(caller)
        {
        }

        /// <summary>
        /// Reads the column's string from the current row and accepts it only if it exactly matches
        /// a TransitionType member name. Enum.IsDefined with a string compares names
        /// case-sensitively and does not accept numeric text. A null, an unknown name such as
        /// "xyz", or a number written as text all fall back to Opn.
        /// </summary>
        private TransitionType GetTransitionType(string columnName) {
            string tranType = safeReader.GetString(columnName);
            if ((tranType != null) && Enum.IsDefined(typeof(TransitionType),
                tranType)) {
                return (TransitionType)Enum.Parse(typeof(
                    TransitionType), tranType);
            }
            return TransitionType.Opn;
        }

        /// <summary>
        /// Maps one result set of code/ref/id rows to RefItems: CodeRef becomes Value, Ref becomes
        /// ref and ID becomes id. When the set is missing or has no rows, the caller gets null
        /// rather than an empty array.
        /// </summary>
        private RefItem[] GetList() {
            List<RefItem> values = new List<RefItem>();
            // The helper moves past the previous set before reading. A helper called out of step
            // with the procedure's result sets would look up columns that set may not have.
            if (safeReader.NextResult()) {
                while (safeReader.Read()) {
                    RefItem item = new RefItem();
                    item.Value = safeReader.GetString("CodeRef");
                    item.@ref = safeReader.GetString("Ref");
                    item.id = safeReader.GetDecimal("ID");
                    values.Add(item);
                }
            }
            if (values.Count == 0) return null;
            return values.ToArray();
        }

        /// <summary>
        /// Has the same shape as GetList, but the note Subject becomes Value and rowDesc becomes
        /// description. It returns null when the set is absent or empty.
        /// </summary>
        private RefItem[] GetNoteTemplate() {
            List<RefItem> values = new List<RefItem>();
            if (safeReader.NextResult()) {
                while (safeReader.Read()) {
                    RefItem item = new RefItem();
                    item.Value = safeReader.GetString("Subject");
                    item.@ref = safeReader.GetString("Ref");
                    item.id = safeReader.GetDecimal("ID");
                    item.description = safeReader.GetString("rowDesc");
                    values.Add(item);
                }
            }
            if (values.Count == 0) return null;
            return values.ToArray();
        }

        /// <summary>
        /// Builds task definitions from the next result set. idSpecified is always set, while each
        /// nullable column drives its matching *Specified flag. If a column is null, the flag is
        /// false and the value is left at its default.
        /// </summary>
        private TaskDefinition[] GetTaskDefinitions() {
            List<TaskDefinition> values = new List<TaskDefinition>();
            if (safeReader.NextResult()) {
                while (safeReader.Read()) {
                    TaskDefinition taskDefinition = new TaskDefinition();
                    taskDefinition.id = safeReader.GetDecimal("id");
                    taskDefinition.idSpecified = true;
                    taskDefinition.Summary = safeReader.GetString("summary");
                    taskDefinition.Description = safeReader.GetString("description");
                    taskDefinition.taskNumber = safeReader.GetInt("taskSequence");
                    taskDefinition.TaskType = safeReader.GetString("taskType");
                    // A null billable column leaves Billable at false with BillableSpecified
                    // false, so an absent value can be told apart from an explicit false.
                    bool? billable = safeReader.GetBooleanOrNull("billable");
                    taskDefinition.BillableSpecified = billable.HasValue;
                    if (billable != null)
                        taskDefinition.Billable = billable.Value;
                    decimal? estHours = safeReader.GetDecimalOrNull("estHours");
                    decimal? taskStatusID = safeReader.GetDecimalOrNull("TaskStatusID");
                    taskDefinition.DefaultTaskStatusSpecified = taskStatusID.HasValue;
                    if (taskStatusID != null)
                        taskDefinition.DefaultTaskStatus = taskStatusID.Value;
                    taskDefinition.Approver = safeReader.GetString("ApproverRef");
                    decimal? resourceTypeID = safeReader.GetDecimalOrNull("ResourceTypeID");
                    taskDefinition.DefaultResourceTypeSpecified = resourceTypeID.HasValue;
                    if (resourceTypeID != null)
                        taskDefinition.DefaultResourceType = resourceTypeID.Value;
                    values.Add(taskDefinition);
                }
            }
            if (values.Count == 0) return null;
            return values.ToArray();
        }

        /// <summary>
        /// Maps each row of the next result set to an AssocPolicy by copying the policy's type,
        /// group, organization, org type, policy id and OS columns as strings. It returns null when
        /// there are no rows.
        /// </summary>
        private AssocPolicy[] GetAssocPolicies() {
            List<AssocPolicy> values = new List<AssocPolicy>();
            if (safeReader.NextResult()) {
                while (safeReader.Read()) {
                    AssocPolicy assocPolicy = new AssocPolicy();
                    assocPolicy.@ref = safeReader.GetString("Ref");
                    assocPolicy.AssocType = safeReader.GetString("org_serv_desk_policy_type");
                    assocPolicy.MachineGroup = safeReader.GetString("org_serv_desk_policy_group_ref");
                    assocPolicy.Organization = safeReader.GetString("org_serv_desk_policy_org_id");
                    assocPolicy.OrgType = safeReader.GetString("org_serv_desk_policy_org_type");
                    assocPolicy.Policy = safeReader.GetString("org_serv_desk_policy_id");
                    assocPolicy.OSType = safeReader.GetString("org_serv_desk_policy_os");
                    values.Add(assocPolicy);
                }
            }
            if (values.Count == 0) return null;
            return values.ToArray();
        }

        /// <summary>
        /// Reads a procedure name plus its time and unit from three columns of the current row.
        /// When the name is null, the time and unit columns are not read at all and the result is
        /// null. Otherwise the unit integer is cast straight to TimeInterval, so a name "X" with
        /// time 30 and unit 2 gives Value "X", time 30, unit (TimeInterval)2.
        /// </summary>
        private TimedProcedure GetTimedProcedure(
            string nameColumn,
            string timeColumn, string unitColumn) {
            string procedureName = safeReader.GetString(nameColumn);
            TimedProcedure ret;
            if (procedureName != null) {
                ret = new TimedProcedure();
                ret.Value = procedureName;
                ret.time = safeReader.GetInt(timeColumn);
                ret.unit = (TimeInterval)safeReader.GetInt(unitColumn);
            }
            else ret = null;
            return ret;
        }

        /// <summary>
        /// Reads two consecutive result sets: the stage rows, then the stage-to-stage transitions.
        /// Stages are indexed by id in dict so that transition rows can be resolved to the stage
        /// RefItems already built. It returns null when no stage rows exist.
        /// </summary>
        private StageItem[] GetStages() {
            List<StageItem> stages = new List<StageItem>();
            Dictionary<decimal, StageItem> dict = new Dictionary<decimal, StageItem>();
            if (safeReader.NextResult()) {
                while (safeReader.Read()) {
                    StageItem stage = new StageItem();
                    stage.Item = new RefItem();
                    stage.Item.Value = safeReader.GetString("CodeRef");
                    stage.Item.@ref = safeReader.GetString("Ref");
                    stage.Item.id = safeReader.GetDecimal("ID");
                    stage.Item.description = safeReader.GetString("rowDesc");
                    stage.stageType = GetTransitionType("stageTranType");
                    stage.Initialization = safeReader.GetString("stageKProcRef");
                    stage.Exit = safeReader.GetString("exitKProcRef");
                    stage.Escalation = GetTimedProcedure("EscKProcRef",
                        "escTime", "escTimeUnit");
                    stage.Goal = GetTimedProcedure("GoalKProcRef", "goalTime",
                        "goalTimeUnit");
                    stages.Add(stage);
                    // Dictionary.Add throws ArgumentException if two stage rows share the same ID.
                    dict.Add(stage.Item.id, stage);
                }
            }
            // Transition rows are grouped by fromStageFK. To-stages are collected until the
            // from-id changes, and the collected list is then stored as that stage's NextStage.
            // For example, rows (1,2),(1,3),(2,3) give stage 1 the next stages [2,3] and stage 2
            // the next stage [3]. A from-id that shows up again in a later, separate run replaces
            // the earlier array. An id with no stage row throws KeyNotFoundException.
            if (safeReader.NextResult()) {
                RefItem fromStage = null;
                List<RefItem> toStages = new List<RefItem>();
                while (safeReader.Read()) {
                    decimal fromStageId = safeReader.GetDecimal("fromStageFK");
                    decimal toStageId = safeReader.GetDecimal("toStageFK");
                    if (fromStage != null && fromStageId != fromStage.id) {
                        dict[fromStage.id].NextStage = toStages.ToArray();
                        toStages.Clear();
                    }
                    fromStage = dict[fromStageId].Item;
                    RefItem toStage = dict[toStageId].Item;
                    toStages.Add(toStage);
                }
                // Stores the last group, which is never followed by an id change inside the loop.
                if ((fromStage != null) && (toStages.Count > 0)) {
                    dict[fromStage.id].NextStage = toStages.ToArray();
                }
            }

            if (stages.Count == 0) return null;
            return stages.ToArray();
        }

        /// <summary>
        /// Each row yields either a user participant, when PartnerUserID is present and not yet
        /// seen, or a pool participant from poolID. User ids are tracked in userIds, which serves
        /// only as a set. A row whose user id was already seen falls through to the pool check, and
        /// pool entries are not deduplicated. A row that has both a new user id and a pool id
        /// produces only the user entry.
        /// </summary>
        private Participant[] GetParticipants() {
            Dictionary<decimal, Object> userIds = new Dictionary<decimal, object>();
            List<Participant> values = new List<Participant>();
            if (safeReader.NextResult()) {
                while (safeReader.Read()) {
                    decimal? decId = safeReader.GetDecimalOrNull("PartnerUserID");
                    if (decId != null && !userIds.ContainsKey(decId.Value)) {
                        userIds.Add(decId.Value, null);
                        // For a user, both Value and ref are the admin name.
                        Participant particip = new Participant() { isPool = false };
                        particip.Value = safeReader.GetString("adminName");
                        particip.@ref = particip.Value;
                        particip.id = decId.Value;
                        values.Add(particip);
                    }
                    else {
                        decId = safeReader.GetDecimalOrNull("poolID");
                        if (decId != null) {
                            // For a pool, Value is adminText and ref is adminName.
                            Participant particip = new Participant() { isPool = true };
                            particip.Value = safeReader.GetString("adminText");
                            particip.@ref = safeReader.GetString("adminName");
                            particip.id = decId.Value;
                            values.Add(particip);
                        }
                    }
                }
            }
            if (values.Count == 0) return null;
            return values.ToArray();
        }

        /// <summary>
        /// Each row carries a parent category and at most one subcategory, and a new parent starts
        /// whenever the ID differs from the previous row's. For example, rows (1, sub a), (1, sub
        /// b), (2, no sub) give category 1 the subcategories [a, b] and leave SubCategory unset on
        /// category 2. A parent is added to the output only if both its ref and fullpath are
        /// non-empty, but its subcategories are still collected onto the object.
        /// </summary>
        private CategoryItem[] GetCategories() {
            List<CategoryItem> values = new List<CategoryItem>();
            if (safeReader.NextResult()) {
                CategoryItem parent = null;
                List<RefItem> subList = null;
                while (safeReader.Read()) {
                    decimal id = safeReader.GetDecimal("ID");
                    // The change is detected only against the previous row. An ID that reappears
                    // after another ID therefore starts a second parent entry.
                    if (parent == null || parent.Item.id != id) {
                        // new parent found
                        if ((parent != null) && (subList != null)) {
                            parent.SubCategory = subList.ToArray();
                            subList = null;
                        }
                        parent = new CategoryItem();
                        parent.Item = new RefItem();
                        parent.Item.id = id;
                        parent.Item.@ref = safeReader.GetString("ref");
                        parent.Item.Value = safeReader.GetString("fullpath");
                        if (!string.IsNullOrEmpty(parent.Item.Value) && !string.IsNullOrEmpty(parent.Item.@ref))
                            values.Add(parent);
                    }
                    string subRef = safeReader.GetString("subRef");
                    if (!string.IsNullOrEmpty(subRef)) {
                        if (subList == null)
                            subList = new List<RefItem>();
                        subList.Add(new RefItem { id = safeReader.GetDecimal("subID"), @ref = subRef, Value = safeReader.GetString("subCategory") });
                    }
                }
                // Attaches the subcategories collected for the final parent, since no later ID
                // change triggers that step.
                if (subList != null) {
                    parent.SubCategory = subList.ToArray();
                    subList = null;
                }
            }
            if (values.Count == 0) return null;
            return values.ToArray();
        }

        /// <summary>
        /// Groups rows by custom field ID, and a row may also carry one listValue for list-type
        /// fields. A new CustomFieldType starts whenever the ID changes. A field closed by an ID
        /// change gets a Values array, which may be empty. The last field gets Values only if it
        /// has at least one list value. It returns null when there are no rows.
        /// </summary>
        private CustomFieldType[] GetCustomFields() {
            List<CustomFieldType> values = new List<CustomFieldType>();
            if (safeReader.NextResult()) {
                CustomFieldType customField = null;
                List<RefItem> enumValues = new List<RefItem>();

                while (safeReader.Read()) {
                    decimal id = safeReader.GetDecimal("ID");
                    string listValue = safeReader.GetString("listValue");
                    if (customField == null || customField.id != id) {
                        if (customField != null && enumValues != null) {
                            // ToArray copies the collected values, so clearing the list afterwards
                            // does not affect the array just assigned.
                            customField.Values = enumValues.ToArray();
                            enumValues.Clear();
                        }
                        customField = new CustomFieldType();
                        customField.Caption = safeReader.GetString("Caption");
                        customField.DefaultValue = safeReader.GetString("DefaultValue");
                        string fieldFormat = safeReader.GetString("FieldFormat");
                        // A null or unrecognized format name is logged at debug level and stored
                        // as NVarChar. Enum.IsDefined matches the name case-sensitively.
                        if (fieldFormat == null || !Enum.IsDefined(typeof(FieldFormat), fieldFormat)) {
                            global::ServiceDesk.Common.CommonFunctions.LogDebug(PartitionID, "Unrecognized field format " + fieldFormat);
                            customField.FieldFormat = FieldFormat.NVarChar;
                        }
                        else
                            customField.FieldFormat = (FieldFormat)Enum.Parse(
                                typeof(FieldFormat),
                                fieldFormat);
                        customField.FieldName = safeReader.GetString("FieldNameRef");
                        customField.id = id;
                        customField.Title = safeReader.GetString("Title");

                        values.Add(customField);
                    }
                    // Each list value is used as both the ref and the display Value of its
                    // RefItem.
                    if (listValue != null) {
                        RefItem item = new RefItem() { @ref = listValue, Value = listValue };
                        enumValues.Add(item);
                    }
                }
                if (enumValues.Count > 0) {
                    customField.Values = enumValues.ToArray();
                    enumValues = null;
                }
            }
            if (values.Count == 0) return null;
            return values.ToArray();
        }

        /// <summary>
        /// Translates a stored access code into an AccessType. NoAccess becomes Disabled and
        /// AllowChangeReview becomes ChangeReview. A code that matches no case keeps the initial
        /// Allow.
        /// </summary>
        private FieldRight CreateFieldRight(string fieldName, int accessCode) {
            AccessType access = AccessType.Allow;
            switch (accessCode) {
                case (int)AccessCodes.Hidden :
                    access = AccessType.Hidden;
                    break;
                case (int)AccessCodes.NoAccess:
                    access = AccessType.Disabled;
                    break;
                case (int)AccessCodes.ReadOnly:
                    access = AccessType.ReadOnly;
                    break;
                case (int)AccessCodes.Allow:
                    access = AccessType.Allow;
                    break;
                case (int)AccessCodes.AllowChangeReview:
                    access = AccessType.ChangeReview;
                    break;
                case (int)AccessCodes.Mandatory:
                    access = AccessType.Mandatory;
                    break;
                case (int)AccessCodes.OptionalSkill:
                    access = AccessType.OptionalSkill;
                    break;
            }
            return new FieldRight { FieldName = fieldName, AccessType = access };
        }

        /// <summary>
        /// Turns permission rows into one AccessRights per role, grouped by adminGroupName in row
        /// order, so each role's rows must be contiguous. Rows with a null role are skipped. Column
        /// ordinals are looked up once before the loop, and GetOrdinal throws if a column is
        /// missing. The result is an empty array when no rows qualify, never null.
        /// </summary>
        private AccessRights[] CreateAccessRights(SqlDataReader reader) {
            List<AccessRights> rights = new List<AccessRights>();
            List<FieldRight> fieldRights = null;
            AccessRights curPerm = null;
            string curRole = null;
            string fieldName;

            int colField = reader.GetOrdinal("Field");
            int colType = reader.GetOrdinal("FieldType");
            int colAccess = reader.GetOrdinal("AccessCode");
            int colAdmin = reader.GetOrdinal("adminGroupName");
            int colEditConfig = reader.GetOrdinal("roleEditingTemplate");
            while (reader.Read()) {
                if (!reader.IsDBNull(colAdmin)) {
                    string role = reader.GetString(colAdmin);
                    // string.Equals is an ordinal, case-sensitive comparison. Names that differ
                    // only in case, or a role that reappears after another role, start a separate
                    // AccessRights entry.
                    if (!role.Equals(curRole)) {
                        curRole = role;
                        if (curPerm != null) {
                            // Closes the previous role by storing its collected field rights
                            // before the new role starts.
                            curPerm.FieldRights = fieldRights.ToArray();
                        }
                        curPerm = new AccessRights();
                        curPerm.RoleName = role;
                        if (!reader.IsDBNull(colEditConfig))
                            curPerm.RoleEditingTemplate = reader.GetString(colEditConfig);
                        rights.Add(curPerm);
                        fieldRights = new List<FieldRight>();
                    }
                    int type = reader.GetInt32(colType);
                    // Custom field names get the "cf" prefix, which keeps them apart from system
                    // field names. GetServiceDeskRightsForUser applies the same prefix.
                    if (type == (int)FieldTypes.CustomField) {
                        fieldName = "cf" + reader.GetString(colField);
                    } else {
                        fieldName = reader.GetString(colField);
                    }
                    FieldRight fieldRight = CreateFieldRight(fieldName, reader.GetInt32(colAccess));
                    // The HiddenNote row is not stored as a field right; it only sets the two note
                    // flags. For example, ReadOnly gives ChangeHiddenNotes false and
                    // ViewHiddenNotes true, while Hidden gives false for both.
                    if (fieldName == "HiddenNote") {
                        curPerm.ChangeHiddenNotes = fieldRight.AccessType == AccessType.Allow;
                        curPerm.ViewHiddenNotes = fieldRight.AccessType != AccessType.Hidden;
                    }
                    else
                        fieldRights.Add(fieldRight);
                }
            }
            // Stores the field rights of the last role read.
            if (fieldRights != null) {
                curPerm.FieldRights = fieldRights.ToArray();
            }
            return rights.ToArray();
        }
        /// <summary>
        /// Loads the rights of every role of a desk, looked up either by ID or by name within the
        /// current partition. It throws when both are null. Ordering by adminGroupID keeps each
        /// group's rows together, which the grouping in CreateAccessRights depends on. After that,
        /// one extra query per role fetches its role types.
        /// </summary>
        private AccessRights[] GetAllServiceDeskRights(decimal? serviceDeskID, string serviceDeskName) {
            ADODataManager.ClearParameterCache();
            
            string query;
            if (serviceDeskID != null) {
                ADODataManager.AddParameter("@ServiceDesk", SqlDbType.Decimal, ParameterDirection.Input, 26,
                                            serviceDeskID.Value);
                query = "select * from kasadmin.vbo_OrgServDeskDefns_Permissions WITH(NOLOCK) where ServDeskDefnID=@ServiceDesk order by adminGroupID, fieldType, fieldOrder";
            } else if (serviceDeskName != null) {
                ADODataManager.AddParameter("@ServiceDesk", SqlDbType.NVarChar, ParameterDirection.Input, 100,
                                            serviceDeskName);
                ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26,
                    hermes.HermesHeader.PartitionId);
                query = "select * from kasadmin.vbo_OrgServDeskDefns_Permissions WITH(NOLOCK) where ServDeskDefnRef=@ServiceDesk AND PartitionID=@PartitionID order by adminGroupID, fieldType, fieldOrder";
            } else {
                throw new Exception("Either the document ID or document name must be specified");
            }
            AccessRights[] rights;
            using (SqlDataReader reader = ADODataManager.ExecuteDataReader(query, CommandType.Text)) {
                rights = CreateAccessRights(reader);
                reader.Close();
            }
            // The parameters are cleared and added again before each role's query. RoleType is
            // assigned only when at least one type is found, and otherwise stays unset.
            foreach (AccessRights current in rights) {
                ADODataManager.ClearParameterCache();
                ADODataManager.AddParameter("@roleName", SqlDbType.NVarChar, ParameterDirection.Input, 100, current.RoleName);
                ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26,
                    hermes.HermesHeader.PartitionId);
                List<string> roleTypes = new List<string>();
                using (
                    SqlDataReader roleReader =
                        ADODataManager.ExecuteDataReader("SELECT rt.REF FROM dbo.roleType rt WITH(NOLOCK) INNER JOIN dbo.roleTypeList rtl WITH(NOLOCK) ON rt.ID=rtl.roleTypeFK INNER JOIN dbo.adminGroup ag ON rtl.adminGroupID=ag.adminGroupID WHERE ag.adminGroupName=@roleName AND ag.PartitionID=@PartitionID", CommandType.Text)) {
                    while (roleReader.Read()) {
                        roleTypes.Add(roleReader.GetString(0));
                    }
                    roleReader.Close();
                }
                if (roleTypes.Count > 0) {
                    current.RoleType = roleTypes.ToArray();
                }
            }
            return rights;
        }
        /// <summary>
        /// Runs the named stored procedure and stores both the reader and its wrapper, so the
        /// private helpers read from this query. The caller gets back the same reader the helpers
        /// use.
        /// </summary>
        protected SqlDataReader ExecuteStoredProcedure(string procedureName) {
            reader = ADODataManager.ExecuteDataReader(procedureName, CommandType.StoredProcedure);
            safeReader = new SafeDataReader(reader);
            return reader;
        }

        /// <summary>
        /// Uses allRights false, so the definition carries only the current user's rights.
        /// </summary>
        protected ServiceDeskDefinition GetServiceDeskDefinition(decimal? serviceDeskDefinitionID, string serviceDeskDefinitionName) {
            return GetServiceDeskDefinition(serviceDeskDefinitionID,
                serviceDeskDefinitionName, false);
        }

        /// <summary>
        /// Builds the full definition from sp_GetServiceDeskDefinition, looked up by ID when one is
        /// given and otherwise by name. It throws when both are null. When the procedure returns no
        /// header row, the result is null and no rights are loaded. The stopwatch is created only
        /// when plugin debug logging is on for the partition, and only then is the elapsed time
        /// logged.
        /// </summary>
        protected ServiceDeskDefinition GetServiceDeskDefinition(decimal? serviceDeskDefinitionID,
            string serviceDeskDefinitionName, bool allRights) {
            Stopwatch sw = null;
            if (Pridavex.AppFoundation.Common.SysLog.IsDebugEnabled(global::ServiceDesk.Common.ServiceDeskLogs.Plugin, decimal.Parse(hermes.HermesHeader.PartitionId)))
            {
                sw = new Stopwatch();
                sw.Start();
            }
            SqlParameter sqlServiceDeskId;
            if (serviceDeskDefinitionID != null) {
                sqlServiceDeskId = new SqlParameter("@ServiceDeskID",
                    serviceDeskDefinitionID.Value);
            } else if (serviceDeskDefinitionName != null) {
                sqlServiceDeskId = new SqlParameter("@ServiceDeskName",
                    serviceDeskDefinitionName);
            } else {
                throw new Exception("Either the document ID or document name must be specified");
            }
            var paramCurrUser = new SqlParameter("CurrentAdminName", UserName);
            var paramPartID = new SqlParameter("PArtitionID", decimal.Parse(hermes.HermesHeader.PartitionId));
            var paramScopeID = new SqlParameter("ScopeID", base.CurrentScopeID);
            var paramPoolLabel = new SqlParameter("poolLabel", "{0} (Pool)");

            ServiceDeskDefinition definition = null;
            // The reader is also stored in the reader field, because the final editing-template
            // step reads through this.reader. The using block disposes the reader when it ends.
            using (SqlDataReader reader = this.reader = ADODataManager.ExecuteDataReader("kasadmin.sp_GetServiceDeskDefinition",
                                         sqlServiceDeskId,
                                         paramCurrUser, paramPartID, paramScopeID, paramPoolLabel))
            {
                safeReader = new SafeDataReader(reader);
                if (safeReader.Read())
                {
                    sqlServiceDeskId = new SqlParameter("@ServiceDeskID", safeReader.GetDecimal("ID"));
                    definition = new ServiceDeskDefinition();
                    definition.id = safeReader.GetDecimal("ID");
                    definition.idSpecified = true;
                    definition.AllowDeleteNote = safeReader.GetBoolean("noteDeleteFlag");
                    definition.AllAdmins = safeReader.GetBoolean("AllAdminsFlag");
                    definition.AutoInsertNote = safeReader.GetBoolean("AutoInsertNoteFlag");
                    definition.AutoInsertNoteHidden = safeReader.GetBoolean("AutoHiddenNoteFlag");
                    definition.AutoSaveClock = safeReader.GetBoolean("AutoSaveClockFlag");
                    definition.AutoStartClock = safeReader.GetBoolean("AutoStartClockFlag");
                    definition.DefaultCategory = safeReader.GetDecimal("SDCategoryFK");
                    definition.DefaultPriority = safeReader.GetDecimal("SDPriorityFK");
                    definition.DefaultServiceDesk = safeReader.GetBoolean("DefaultServDeskDefnFlag");
                    definition.DefaultSeverity = safeReader.GetDecimal("SDSeverityFK");
                    definition.DefaultResolution = safeReader.GetDecimal("SDSolutionTypeFK");
                    definition.DefaultStage = safeReader.GetDecimal("SDStageFK");
                    definition.DefaultPolicy = safeReader.GetString("defaultPolicyRef");
                    definition.DefaultStatus = safeReader.GetDecimal("SDStatusFK");
                    definition.DefaultSubCategory = safeReader.GetDecimal("SDSubCategoryFK");
                    definition.Description = safeReader.GetString("RowDesc");
                    definition.DisplayCI = safeReader.GetBoolean("DisplayCIFlag");
                    definition.DisplayMachineInfo = safeReader.GetBoolean("DisplayMachineInfoFlag");
                    definition.DisplayOrgInfo = safeReader.GetBoolean("DisplayOrgInfoFlag");
                    definition.EditingTemplate = safeReader.GetString("editingTemplate");
                    // Only a null template is replaced with the default file name.
                    if (definition.EditingTemplate == null)
                        definition.EditingTemplate = "Default Ticket Entry.xml";
                    definition.Name = safeReader.GetString("Ref");
                    definition.NeedStatusNote = safeReader.GetBoolean("NeedStatusNoteFlag");
                    definition.RequireCI = safeReader.GetBoolean("RequireCIFlag");
                    definition.RequireMachineInfo = safeReader.GetBoolean("RequireMachineInfoFlag");
                    definition.RequireOrgInfo = safeReader.GetBoolean("RequireOrgInfoFlag");
                    definition.RequireTime = safeReader.GetBoolean("RequireTimeFlag");
                    definition.ShowNotesPane = safeReader.GetBoolean("showNotesPaneFlag");
                    definition.ShowWorkOrders = safeReader.GetBoolean("workOrdersFlag");
                    definition.ShowSessionTimers = safeReader.GetBoolean("sessionTimersFlag");
                    definition.ShowTasks = safeReader.GetBoolean("tasksFlag");
                    definition.SDPrefix = safeReader.GetString("SDPrefix");
                    definition.SequenceName = safeReader.GetString("SequenceName");
                    definition.TemplateName = safeReader.GetString("templateName");
                    // TemplateType is read as a decimal and cast to int. 2 maps to Change, 3 to
                    // Problem and 4 to Request; any other value, 1 included, maps to Incident.
                    int tempType = (int)safeReader.GetDecimal("TemplateType");
                    switch (tempType) {
                        case 2:
                            definition.ServiceDeskType = ServiceDeskType.Change;
                            break;
                        case 3:
                            definition.ServiceDeskType = ServiceDeskType.Problem;
                            break;
                        case 4:
                            definition.ServiceDeskType = ServiceDeskType.Request;
                            break;
                        default:
                            definition.ServiceDeskType = ServiceDeskType.Incident;
                            break;
                    }
                    definition.ServiceDeskTypeSpecified = true;
                    definition.ChangeProcedure = safeReader.GetString("ChangeKProcRef");
                    definition.GoalProcedure = GetTimedProcedure("GoalKProcRef",
                        "goalTime", "goalTimeUnit");
                    // From here on, each call consumes the next result set. Status, priority,
                    // severity and resolution are four GetList sets in exactly this order, and
                    // reordering these calls would attach lists to the wrong properties.
                    definition.Status = GetList();
                    definition.Priority = GetList();
                    definition.Severity = GetList();
                    definition.Resolution = GetList();
                    definition.Categories = GetCategories();
                    definition.Stages = GetStages();
                    definition.Participants = GetParticipants();
                    definition.SubmitterTypes = GetList();
                    definition.CustomFields = GetCustomFields();
                    // This result set holds at most one current-contact row. When the staff id is
                    // null or the set has no row, CurrentContact stays unset, and the following
                    // helpers still advance to their own sets.
                    if (safeReader.NextResult() && safeReader.Read()) {
                        decimal? currStaffId = safeReader.GetDecimalOrNull("CurrentStaffID");
                        if (currStaffId != null) {
                            SelectedContact currentContact = new SelectedContact();
                            currentContact.ContactName = new RefItem();
                            currentContact.ContactName.id = currStaffId.Value;
                            // The contact's ref holds the staff id as text, and the organization
                            // name serves as both the ref and the Value.
                            currentContact.ContactName.@ref = currStaffId.Value.ToString();
                            currentContact.ContactName.Value = safeReader.GetString("OrgStaffName");

                            currentContact.Organization = new RefItem();
                            currentContact.Organization.id = safeReader.GetDecimal("OrganizationID");
                            currentContact.Organization.@ref = safeReader.GetString("OrganizationName");
                            currentContact.Organization.Value = currentContact.Organization.@ref;
                            currentContact.PhoneNumber = safeReader.GetString("PhoneNumber");

                            definition.CurrentContact = currentContact;
                        }
                    }
                    definition.NoteTemplates = GetNoteTemplate();
                    // Task status and resource type lists use the same row shape as the earlier
                    // lookup lists.
                    definition.TaskStatus = this.GetList();
                    definition.ResourceTypes = this.GetList();
                    definition.TaskDefinitions = this.GetTaskDefinitions();

                    definition.AssocPolicies = this.GetAssocPolicies();

                    // retrieve user defined editing configuration
                    if (this.reader.NextResult() && this.reader.Read()) {
                        if (!this.reader.IsDBNull(0)) {
                            definition.UserEditingTemplate = this.reader.GetString(0);
                        }
                    }
                }
                // Closes the wrapper while the using block still holds the reader.
                safeReader.Close();
            }
            // The rights queries open their own readers and replace the shared fields, so they run
            // only after the definition reader is done. They are looked up with the ID or name the
            // caller passed.
            if (definition != null) {
                if (allRights) {
                    definition.AccessRights = GetAllServiceDeskRights(serviceDeskDefinitionID, serviceDeskDefinitionName);
                } else {
                    AccessRights singleRight = GetServiceDeskRightsForUser(serviceDeskDefinitionID, serviceDeskDefinitionName);
                    if (singleRight != null)
                        definition.AccessRights = new AccessRights[] { singleRight };
                }
            }
            if (sw != null)
                global::ServiceDesk.Common.CommonFunctions.LogDebug(global::ServiceDesk.Common.ServiceDeskLogs.Plugin, decimal.Parse(hermes.HermesHeader.PartitionId), "IncidentServiceBase::GetServiceDeskDefinition  '{0}'", sw.Elapsed);
            return definition;
        }

        /// <summary>
        /// Loads the rights of the "Default" role, with no user name, through
        /// sp_GetIncidentPermissions. It returns the first AccessRights built, or null when no role
        /// rows come back. It throws when both the ID and the name are null.
        /// </summary>
        protected AccessRights GetDefaultRights(decimal? serviceDeskID, string serviceDeskName) {
            SqlParameter sqlServiceDeskId;
            if (serviceDeskID != null) {
                sqlServiceDeskId = new SqlParameter("@ServiceDeskID", serviceDeskID.Value);
            } else if (serviceDeskName != null) {
                sqlServiceDeskId = new SqlParameter("@ServiceDeskName", serviceDeskName);
            } else {
                throw new Exception("Either the document ID or document name must be specified");
            }
            SqlParameter paramUserName = new SqlParameter("@UserName", null);
            SqlParameter paramRoleName = new SqlParameter("@RoleName", "Default");
            var paramPartID = new SqlParameter("@PartitionID", decimal.Parse(hermes.HermesHeader.PartitionId));

            AccessRights defaultRights;
            using (SqlDataReader reader = ADODataManager.ExecuteDataReader("kasadmin.sp_GetIncidentPermissions",
                sqlServiceDeskId,
                paramUserName, paramRoleName, paramPartID)) {
                AccessRights[] rights;
                // The field is pointed at this reader, which is closed before the method returns.
                this.reader = reader;
                rights = CreateAccessRights(reader);
                if (rights != null && rights.Length > 0) {
                    defaultRights = rights[0];
                }
                else
                    defaultRights = null;
                reader.Close();
            }
            return defaultRights;

        }

        /// <summary>
        /// Administrators, callers with no user name and "*System*" get rights built from the
        /// desk's full field list. All other users get the first AccessRights that
        /// sp_GetIncidentPermissions returns for their user and role name, or null if there is
        /// none. Whether the desk is matched by ID or by name depends on which argument is
        /// non-null, and the method throws when both are null.
        /// </summary>
        protected AccessRights GetServiceDeskRightsForUser(decimal? serviceDeskID, string serviceDeskName) {
            SqlParameter sqlServiceDeskID;
            AccessRights rights;

            if (CurrentRoleID == (int)Pridavex.Model.ServiceDesk.Enumerations.Roles.Administrator ||
                UserName == null || UserName.Equals("*System*")) {
                Dictionary<string, int> roleRightsDict = null;
                SqlParameter sqlDeskRef;
                if (serviceDeskID != null) {
                    sqlServiceDeskID = new SqlParameter("@ServDeskDefnID", serviceDeskID.Value);
                    // For an ID lookup the partition parameter is sent as DBNull. For a name
                    // lookup the current partition id is sent, so the name is resolved within it.
                    sqlDeskRef = new SqlParameter("@PartitionId", DBNull.Value);
                    roleRightsDict = global::ServiceDesk.Common.DataAccess.RolePermissions.RolePermissionsDataProvider.
                        GetFieldsToHandleArray(this.CurrentRoleID, serviceDeskID.Value, decimal.Parse(hermes.HermesHeader.PartitionId));
                }
                else if (serviceDeskName != null) {
                    sqlServiceDeskID = new SqlParameter("@ServDeskDefnRef", serviceDeskName);
                    sqlDeskRef = new SqlParameter("@PartitionId", decimal.Parse(hermes.HermesHeader.PartitionId));
                    roleRightsDict = global::ServiceDesk.Common.DataAccess.RolePermissions.RolePermissionsDataProvider.
                        GetFieldsToHandleArray(this.CurrentRoleID, serviceDeskName, decimal.Parse(hermes.HermesHeader.PartitionId));
                }
                else
                    throw new Exception("Either the document ID or document name must be specified");


                using (var safeReader = new SafeDataReader(ADODataManager.ExecuteDataReader("kasadmin.sp_OrgServDeskDefn_IncidentFields", sqlServiceDeskID,
                    sqlDeskRef))) {
                    this.safeReader = safeReader;
                    List<FieldRight> fieldList = new List<FieldRight>();
                    rights = new AccessRights();
                    // In this branch the caller may both view and change hidden notes.
                    rights.ViewHiddenNotes = rights.ChangeHiddenNotes = true;
                    while (safeReader.Read()) {
                        String fieldName = safeReader.GetString("Ref");
                        // int.Parse throws when FieldCode is null or not numeric.
                        int typeCode = int.Parse(safeReader.GetString("FieldCode"));
                        AccessType accessType = AccessType.Allow;
                        // Checks run in order: System fields are Disabled, the four listed date
                        // fields of Pool type are ReadOnly, and only after that do role overrides
                        // apply. For example, a Pool field "DueDtTm" stays ReadOnly even if the
                        // role marks it Mandatory. A role value other than the three cases listed
                        // keeps Allow. In this branch ChangeReview maps to OptionalSkill.
                        if (typeCode == (int)FieldType.System) {
                            accessType = AccessType.Disabled;
                        } else if (typeCode == (int)FieldType.Pool &&
                                   (fieldName.Equals("CreationDtTm") ||
                                    fieldName.Equals("ClosedDtTm") ||
                                    fieldName.Equals("ActualCompletedDate") ||
                                    fieldName.Equals("DueDtTm"))) {
                            accessType = AccessType.ReadOnly;
                        } else if (roleRightsDict.Count > 0 && roleRightsDict.ContainsKey(fieldName)) {
                            switch (roleRightsDict[fieldName]) {
                                case (int)CustomFieldAccessRightKeys.Mandatory:
                                    accessType = AccessType.Mandatory;
                                    break;
                                case (int)CustomFieldAccessRightKeys.ChangeReview:
                                case (int)CustomFieldAccessRightKeys.OptionalSkill:
                                    accessType = AccessType.OptionalSkill;
                                    break;
                            }
                        }
                        FieldRight fieldRight = new FieldRight();
                        // The "cf" prefix makes custom field names match those produced by
                        // CreateAccessRights.
                        if (typeCode == (int)FieldTypes.CustomField) {
                            fieldRight.FieldName = "cf" + fieldName;
                        } else {
                            fieldRight.FieldName = fieldName;
                        }
                        fieldRight.AccessType = accessType;
                        fieldList.Add(fieldRight);
                    }

                    rights.FieldRights = fieldList.ToArray();
                }
            }
            else {
                if (serviceDeskID != null) {
                    sqlServiceDeskID = new SqlParameter("@ServiceDeskID", serviceDeskID.Value);
                    global::ServiceDesk.Common.DataAccess.RolePermissions.RolePermissionsDataProvider.
                        GetFieldsToHandleArray(this.CurrentRoleID, serviceDeskID.Value, decimal.Parse(hermes.HermesHeader.PartitionId));
                }
                else if (serviceDeskName != null) {
                    sqlServiceDeskID = new SqlParameter("@ServiceDeskName", serviceDeskName);
                    global::ServiceDesk.Common.DataAccess.RolePermissions.RolePermissionsDataProvider.
                        GetFieldsToHandleArray(this.CurrentRoleID, serviceDeskName, decimal.Parse(hermes.HermesHeader.PartitionId));
                }
                else
                    throw new Exception("Either the document ID or document name must be specified");


                // This branch passes the user's own name and current role name, and the
                // procedure's rows are grouped by CreateAccessRights.
                var paramUserName = new SqlParameter("@UserName", UserName);
                var paramRoleName = new SqlParameter("@RoleName", CurrentRoleName);
                var paramPartID = new SqlParameter("@PartitionID", decimal.Parse(hermes.HermesHeader.PartitionId));
                // The reader is stored in the field and then disposed by the using block below.
                this.reader = ADODataManager.ExecuteDataReader("kasadmin.sp_GetIncidentPermissions",
                    sqlServiceDeskID,
                    paramUserName, paramRoleName, paramPartID);
                using (SqlDataReader reader = this.reader) {
                    AccessRights[] rightsa = CreateAccessRights(reader);
                    if (rightsa != null && rightsa.Length > 0) {
                        rights = rightsa[0];
                    }
                    else
                        rights = null;
                    reader.Close();
                }
            }
            return rights;
        }

        /// <summary>
        /// Parses the custom field XML held in a column of the given reader, which can be a
        /// different reader from the safeReader field. A null or empty column gives null, and
        /// LoadXml throws XmlException on malformed text. Because XmlResolver is null, external
        /// resources are not resolved. When the root has a namespace, the whole document is
        /// deserialized as a CustomFieldValueCollection and its Field array is returned as is.
        /// Without a namespace, each child element becomes one field.
        /// </summary>
        protected CustomField[] GetIncidentCustomFields(SafeDataReader reader, string columnName) {
            List<CustomField> values = null;
            string customLayout = reader.GetString(columnName);
            if (!string.IsNullOrEmpty(customLayout)) {
                XmlDocument customXmlDoc = new XmlDocument();
                customXmlDoc.XmlResolver = null;
                customXmlDoc.LoadXml(customLayout);
                XmlElement root = customXmlDoc.DocumentElement;
                if(root != null){
                    if(!string.IsNullOrEmpty(root.NamespaceURI))
                    {
                        XmlSerializer ser = typeof(Pridavex.Model.ServiceDesk.CustomFieldValueCollection).GetXmlSerializer();
                        XmlNodeReader nodeReader = new XmlNodeReader(root);
                        Pridavex.Model.ServiceDesk.CustomFieldValueCollection incidentCustomFields =
                            (Pridavex.Model.ServiceDesk.CustomFieldValueCollection)ser.Deserialize(nodeReader);
                        return incidentCustomFields.Field;
                    }
                    else
                    {
                        values = new List<CustomField>();
                        // Only element children count. Text and comment nodes are skipped, so
                        // <Fields><Priority>High</Priority><!--x--><Owner>tier2</Owner></Fields>
                        // yields two fields, Priority=High and Owner=tier2, and a root with no
                        // elements yields null.
                        for (XmlNode curField = root.FirstChild; curField != null; curField = curField.NextSibling)
                        {
                            if(curField.NodeType == XmlNodeType.Element)
                            {
                                XmlElement elmField = (XmlElement)(curField);
                                CustomField field = new CustomField();
                                field.fieldName = elmField.LocalName;
                                field.Value = elmField.InnerText;
                                values.Add(field);
                            }
                        }
                    }
                }
            }
            if (values == null || values.Count == 0) return null;
            return values.ToArray();
        }

        /// <summary>
        /// The message map is created on the first call using that call's header language id, and
        /// every later call on this instance reuses it.
        /// </summary>
        protected string GetMessage(string key) {
            if (messages == null) {
                messages = new MessageMap("IncidentEntryErrors.xml", hermes.HermesHeader.langId);
            }
            return messages.GetMessage(key);
        }
    }
}

/*
 * Creates a new service desk from an XML service desk definition, or from an export bundle that
 * can also carry script folders and policies. A Load overload, LoadXML or DeserializeRequest fills
 * the shared serviceDesk and import fields and picks a unique prefix. ReplaceTemplateName can then
 * swap the placeholder name into every ref. Process imports scripts and policies, stops with a
 * warning if the desk already exists, resolves machine groups and roles, reads the incident field
 * list, sets defaults and calls CreateTransaction with the add-desk template.
 * FillTemplateDataTable and GetFieldValue turn the definition's arrays and default ids into
 * DataTables and refs, relying on state left by Process and by earlier requests, so the order of
 * those requests matters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Pridavex.AppFoundation.Common;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using Pridavex.Scripting;
using ServiceDesk.Common;
using Hermes;
using System.Security;
using ServiceDesk.Common.DataAccess.Desks;

namespace Pridavex.ServiceDesk
{
    public class rCreateServiceDesk : Pridavex.Application.GenericPluginBase
    {
        /// <summary>
        /// Sanitized desk name, used as the desk part of compound refs for custom fields, roles and
        /// subcategories. ReplaceTemplateName sets it, and Process derives it from serviceDesk.Name
        /// only if it is still null.
        /// </summary>
        private string cleanName;
        /// <summary>
        /// Set only when the input's root was ServiceDeskExport. Process uses it to decide whether
        /// to run the script and policy imports before creating the desk.
        /// </summary>
        private ServiceDeskExport import;
        /// <summary>
        /// The definition being created. Load, LoadXML, DeserializeRequest and ReplaceTemplateName
        /// replace it; Process and the template methods read and adjust it.
        /// </summary>
        private ServiceDeskDefinition serviceDesk;
        /// <summary>
        /// Built as a side effect of filling the CategoryItem[] template and returned later under
        /// "AddSubCategory". It is null until the categories table has been built.
        /// </summary>
        private DataTable subCategories;
        /// <summary>
        /// Queue with one entry per custom field, in the order of serviceDesk.CustomFields. An
        /// entry is null when the field has no list values; "CustomFieldValues" requests take
        /// entries from the front.
        /// </summary>
        private List<DataTable> customFieldValues = null;
        /// <summary>
        /// Queue with one entry per role that had an ID in roleIDs when the AccessRights table was
        /// built. The entry is null for a role without FieldRights; "fieldPerms" requests take
        /// entries from the front.
        /// </summary>
        private List<DataTable> fieldPermissions = null;
        /// <summary>
        /// Unique prefix chosen at load time and also written back into serviceDesk.SDPrefix.
        /// </summary>
        private string prefix = string.Empty;
        /// <summary>
        /// Desk name captured at load time, exposed through ServiceDeskName.
        /// </summary>
        private string servDesk = string.Empty;
        /// <summary>
        /// Maps each incident field REF from the stored procedure to its integer field code. Filled
        /// in Process only when the definition has AccessRights.
        /// </summary>
        private Dictionary<string, int> fieldCodes = null;
        /// <summary>
        /// Ordered list of field names that permission rows follow. Process appends the incident
        /// fields first, and the custom fields branch appends custom field names later. The list is
        /// never cleared, so a name present when the AccessRights table is built gets exactly one
        /// row per role.
        /// </summary>
        private List<string> fieldOrder = new List<string>();
        /// <summary>
        /// Role name mapped to adminGroupID, holding only roles that were found or created in
        /// Process. Roles missing from it get no permission table.
        /// </summary>
        private Dictionary<string, int> roleIDs = null;
        /// <summary>
        /// Custom FieldName mapped to its compound ref. A permission row uses it to mark a name as
        /// a custom field (type 4) and to fill CustomFieldID.
        /// </summary>
        private Dictionary<string, string> customFieldsRefs = null;
        /// <summary>
        /// Built together with the stages table and returned later under "StageTransitions".
        /// </summary>
        private DataTable stageTransitions = null;
        /// <summary>
        /// Set as a side effect of asking GetFieldValue for "DefaultCategory". It stays null if
        /// "DefaultSubCategory" is asked first.
        /// </summary>
        private string defaultSubCategory = null;
        /// <summary>
        /// Created lazily on the first warning, so null means nothing was reported.
        /// </summary>
        private List<string> warnings = null;
        /// <summary>
        /// Created on the first HasFeature call and reused afterwards.
        /// </summary>
        private GlobalSettings globalSettings = null;
        #region properties
        /// <summary>
        /// Returns a copy of the collected warnings, or null when none were recorded.
        /// </summary>
        public string[] Warnings
        {
            get
            {
                if (this.warnings == null)
                    return null;
                return this.warnings.ToArray();
            }
        }
        public ServiceDeskDefinition GetServDesk
        {
            get { return serviceDesk; }
        }

        /// <summary>
        /// Replaces the definition object as it stands. The import field is left unchanged, so a
        /// later Process still runs any script or policy import from an earlier load.
        /// </summary>
        public void SetServDesk(ServiceDeskDefinition servDesk)
        {
            serviceDesk = servDesk;
        }

        /// <summary>
        /// True only for "Master" or "System", compared case-insensitively under the current
        /// culture. Null or empty gives false. Process uses this to avoid creating those roles.
        /// </summary>
        public static bool IsSuperName(string sName)
        {
            bool retValue = false;

            //first check for "Master" and "System"
            if (!string.IsNullOrEmpty(sName))
                retValue = (sName.Equals("Master", StringComparison.CurrentCultureIgnoreCase)
                            || sName.Equals("System", StringComparison.CurrentCultureIgnoreCase));

            return retValue;
        }

        /// <summary>
        /// Asks the database function fn_IsSuperRoleName. The parameter cache and collection are
        /// cleared first so parameters from earlier calls on the shared manager are not sent too.
        /// Any result that is not a bool, such as null or DBNull, yields false. A null name is sent
        /// as an empty string.
        /// </summary>
        public static bool IsSuperRoleName(string sRoleName, decimal PartitionId, DataManager anHDM)
        {
            bool retValue = false;
            anHDM.ClearParameterCache();
            anHDM.GetParameterCollection.Clear();
            anHDM.AddParameter("@roleName", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, sRoleName ?? string.Empty);
            anHDM.AddParameter("@partitionId", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, PartitionId);
            object o = anHDM.ExecuteScalar("SELECT dbo.fn_IsSuperRoleName(@roleName, @partitionId)", System.Data.CommandType.Text);
            if (o is bool)
                retValue = (bool)o;
            return retValue;
        }

        /// <summary>
        /// Same pattern as IsSuperRoleName, but calls fn_IsSuperScopeName with the scope name. A
        /// non-bool result gives false.
        /// </summary>
        public static bool IsSuperScopeName(string sScopeName, decimal PartitionId, DataManager anHDM)
        {
            bool retValue = false;
            anHDM.ClearParameterCache();
            anHDM.GetParameterCollection.Clear();
            anHDM.AddParameter("@scopeName", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, sScopeName ?? string.Empty);
            anHDM.AddParameter("@partitionId", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, PartitionId);
            object o = anHDM.ExecuteScalar("SELECT dbo.fn_IsSuperScopeName(@scopeName, @partitionId)", System.Data.CommandType.Text);
            if (o is bool)
                retValue = (bool)o;
            return retValue;
        }

        #endregion
        #region constructor
        public rCreateServiceDesk()
            : base("IncidentEntryErrors.xml")
        { }
        public rCreateServiceDesk(Hermes.TransactionPluginBase plugin)
            : base(plugin, "IncidentEntryErrors.xml")
        { }
        /// <summary>
        /// Sets PartitionID after the base constructor, so every partition-scoped query in this
        /// class, including UniquePrefix during Load, uses pid.
        /// </summary>
        public rCreateServiceDesk(Hermes.TransactionPluginBase plugin, decimal pid)
            : base(plugin, "IncidentEntryErrors.xml")
        {
            this.PartitionID = pid;
        }
        #endregion
        #region helper methods
        /// <summary>
        /// Three-column layout shared by the ref-item, category, subcategory, stage and transition
        /// tables. Callers append any extra columns after these three.
        /// </summary>
        private DataTable CreateRefItemTable(string tableName)
        {
            DataTable dt = new DataTable(tableName);
            dt.Columns.Add("ref", typeof(string));
            dt.Columns.Add("codeRef", typeof(string));
            dt.Columns.Add("description", typeof(string));
            return dt;
        }
        /// <summary>
        /// Rows are added by position in FillTemplateDataTable, so the column order here must match
        /// the order of the policy values there.
        /// </summary>
        private DataTable CreateAssocPolicyTable(string tableName)
        {
            DataTable dt = new DataTable(tableName);
            dt.Columns.Add("ref", typeof(string));
            dt.Columns.Add("osType", typeof(string));
            dt.Columns.Add("MachineGroup", typeof(string));
            dt.Columns.Add("Organization", typeof(string));
            dt.Columns.Add("OrgType", typeof(string));
            dt.Columns.Add("AssocType", typeof(string));
            dt.Columns.Add("Policy", typeof(string));
            return dt;
        }
        private void AddRefItem(DataTable table, RefItem item)
        {
            table.Rows.Add(item.@ref, item.Value, item.description);
        }
        /// <summary>
        /// Linear search that returns the ref of the first item whose id matches. It returns null
        /// when items is null or nothing matches. For example, with DefaultStatus 2 and Status
        /// items with ids 1 and 2, the second item's ref is returned.
        /// </summary>
        private string FindRefItem(decimal id, RefItem[] items)
        {
            RefItem foundItem = null;
            if (items != null)
            {
                foreach (RefItem curItem in items)
                {
                    if (curItem.id == id)
                    {
                        foundItem = curItem;
                        break;
                    }
                }
            }
            if (foundItem == null)
                return null;
            return foundItem.@ref;
        }
        /// <summary>
        /// Maps the access enum to the stored integer: Write 0, Hidden 2, Sanitized 3, and Read or
        /// any other value 1.
        /// </summary>
        private int GetAccessType(AccessType fieldAccess)
        {
            switch (fieldAccess)
            {
                case AccessType.Write:
                    return 0;
                case AccessType.Hidden:
                    return 2;
                case AccessType.Sanitized:
                    return 3;
                default:
                    return 1;
            }
        }
        /// <summary>
        /// GlobalSettings is built once with the ADODataManager and PartitionID current at the
        /// first call. Later changes to PartitionID do not reach it.
        /// </summary>
        private bool HasFeature(ServiceDeskFeature feature)
        {
            if (globalSettings == null)
                globalSettings = new GlobalSettings(this.ADODataManager, PartitionID);
            return globalSettings.HasFeature(feature);
        }
        #endregion
        /// <summary>
        /// For an export request, the embedded definition becomes serviceDesk and import is kept so
        /// Process also runs the script and policy imports. For any other request type, the
        /// previous serviceDesk is returned unchanged, possibly null.
        /// </summary>
        protected override object DeserializeRequest()
        {
            if (IsRequestType("ServiceDeskDefinition"))
            {
                serviceDesk = Deserialize<ServiceDeskDefinition>();
            }
            else if (IsRequestType("ServiceDeskExport"))
            {
                import = Deserialize<ServiceDeskExport>();
                serviceDesk = import.ServiceDeskDefinition;
            }
            return serviceDesk;
        }
        /// <summary>
        /// Returns the table for a template name. Names backed by prepared state (subcategories,
        /// custom field values, field permissions, stage transitions) return that state. Otherwise
        /// the named value is read from dataInstance and a table is built according to its runtime
        /// array type. Some branches also prepare state for later names.
        /// </summary>
        public override DataTable FillTemplateDataTable(object dataInstance, string templateName, Pridavex.Application.TemplateAction action)
        {
            // Returns what the CategoryItem[] branch last built, or null if that branch has not
            // run.
            if (templateName == "AddSubCategory")
                return subCategories;
            if (templateName == "CustomFieldValues")
            {
                // Each request removes the first entry, so the nth request gets the values table
                // of the nth custom field, which may be null.
                if (customFieldValues != null)
                {
                    DataTable dtReturn = customFieldValues[0];
                    customFieldValues.RemoveAt(0);
                    return dtReturn;
                }
                return null;
            }
            // The nth request returns the permissions of the nth role that was in roleIDs. Roles
            // skipped in the AccessRights branch take no slot.
            if (templateName == "fieldPerms")
            {
                if (fieldPermissions == null)
                    return null;
                DataTable dtReturn = fieldPermissions[0];
                fieldPermissions.RemoveAt(0);
                return dtReturn;
            }
            // Returns what the StageItem[] branch last built, or null if it has not run.
            if (templateName == "StageTransitions")
                return stageTransitions;

            DataTable dt;
            // Builds one row per policy. By this point MachineGroup holds the numeric text that
            // UpdateMachineGroup stored in place of the group name.
            if (templateName == "AssocPolicies")
            {
                dt = CreateAssocPolicyTable(templateName);
                AssocPolicy[] policies = Pridavex.Application.ApplicationDataHelper.GetFieldValue(dataInstance, templateName) as AssocPolicy[];
                if (policies != null && policies.Count() > 0)
                    foreach (AssocPolicy policy in policies)
                        dt.Rows.Add(policy.@ref, policy.OSType, policy.MachineGroup, policy.Organization, policy.OrgType, policy.AssocType, policy.Policy);
            }
            else
            {
                // The value's runtime type selects the branch, tried in order: Participant,
                // RefItem, CategoryItem, StageItem, CustomFieldType, then AccessRights. Any other
                // value, including null, returns null.
                object val = Pridavex.Application.ApplicationDataHelper.GetFieldValue(dataInstance, templateName);
                dt = null;
                Participant[] participants = val as Participant[];
                // Only pool participants produce rows. The table is created at the first pool, so
                // a list with no pools returns null rather than an empty table.
                if (participants != null)
                {
                    foreach (Participant participant in participants)
                    {
                        if (participant.isPool)
                        {
                            if (dt == null)
                            {
                                dt = new DataTable(templateName);
                                dt.Columns.Add("ref", typeof(string));
                                dt.Columns.Add("poolRef", typeof(string));
                            }
                            // Drops a trailing parenthesized part. For "Tier 1 (pool)", '(' is at
                            // index 7, so the result is "Tier 1" after trimming. A '(' at index 0,
                            // or none, keeps the whole value.
                            int pos = participant.Value.LastIndexOf('(');
                            string showName;
                            if (pos > 0)
                                showName = participant.Value.Substring(0, pos).TrimEnd();
                            else
                                showName = participant.Value;
                            dt.Rows.Add(participant.@ref, showName);
                        }
                    }
                }
                else
                {
                    RefItem[] refItemArray = val as RefItem[];
                    if (refItemArray != null)
                    {
                        dt = CreateRefItemTable(templateName);
                        foreach (RefItem item in refItemArray)
                            AddRefItem(dt, item);
                    }
                    else
                    {
                        // One row per category goes into dt. Every subcategory goes into a newly
                        // created subCategories table with its parent's ref and cleanName
                        // appended, replacing any table built by an earlier call.
                        CategoryItem[] catItemArray = val as CategoryItem[];
                        if (catItemArray != null)
                        {
                            dt = CreateRefItemTable(templateName);
                            subCategories = CreateRefItemTable("AddSubCategory");
                            subCategories.Columns.Add("categoryRef", typeof(string));
                            subCategories.Columns.Add("ServiceDesk", typeof(string));
                            foreach (CategoryItem catItem in catItemArray)
                            {
                                AddRefItem(dt, catItem.Item);
                                if (catItem.SubCategory != null)
                                {
                                    foreach (RefItem subCat in catItem.SubCategory)
                                        subCategories.Rows.Add(subCat.@ref, subCat.Value, subCat.description, catItem.Item.@ref, cleanName);
                                }
                            }
                        }
                        else
                        {
                            // The stage table adds the stage type, init/exit procedures and
                            // escalation and goal settings. Transitions go into a separate table
                            // built in the same pass.
                            StageItem[] stageArray = val as StageItem[];
                            if (stageArray != null)
                            {
                                dt = CreateRefItemTable(templateName);
                                dt.Columns.Add("stageType", typeof(string));
                                dt.Columns.Add("Initialization", typeof(string));
                                dt.Columns.Add("Exit", typeof(string));
                                dt.Columns.Add("escKProc", typeof(string));
                                dt.Columns.Add("escTime", typeof(int));
                                dt.Columns.Add("escTimeUnit", typeof(int));
                                dt.Columns.Add("goalProc", typeof(string));
                                dt.Columns.Add("goalTime", typeof(int));
                                dt.Columns.Add("goalTimeUnit", typeof(int));
                                Dictionary<string, StageItem> myStages = new Dictionary<string, StageItem>();

                                stageTransitions = CreateRefItemTable("StageTransitions");
                                stageTransitions.Columns.Add("FromStage", typeof(string));
                                stageTransitions.Columns.Add("ToStage", typeof(string));

                                // The first pass adds every stage by ref, so two stages with the
                                // same ref raise an ArgumentException before any row is written.
                                foreach (StageItem curStage in stageArray)
                                    myStages.Add(curStage.Item.@ref, curStage);

                                foreach (StageItem curStage in stageArray)
                                {
                                    // A missing Escalation or Goal leaves its three cells null.
                                    // The time units are cast to int to fit the int columns.
                                    dt.Rows.Add(curStage.Item.@ref, curStage.Item.Value, curStage.Item.description,
                                        curStage.stageType.ToString(), curStage.Initialization, curStage.Exit,
                                        curStage.Escalation == null ? null : curStage.Escalation.Value,
                                        curStage.Escalation == null ? null : (object)curStage.Escalation.time,
                                        curStage.Escalation == null ? null : (object)(int)curStage.Escalation.unit,
                                        curStage.Goal == null ? null : curStage.Goal.Value,
                                        curStage.Goal == null ? null : (object)curStage.Goal.time,
                                        curStage.Goal == null ? null : (object)(int)curStage.Goal.unit);

                                    // Each transition's ref joins the source stage ref and the
                                    // sanitized name of the target. The caption is "Source -
                                    // Target", the description is null, and FromStage/ToStage hold
                                    // the two stage refs.
                                    if (curStage.NextStage != null)
                                        foreach (RefItem nextStage in curStage.NextStage)
                                        {
                                            string realref = curStage.Item.@ref + "||"
                                                    + ApplicationBase.SanitizeName(nextStage.Value);
                                            stageTransitions.Rows.Add(realref, curStage.Item.Value + " - " + nextStage.Value, null, curStage.Item.@ref, nextStage.@ref);
                                        }
                                }
                            }
                            else
                            {
                                // The fetched array only selects this branch; rows are built from
                                // serviceDesk.CustomFields. Each field gets a compound ref from
                                // cleanName and FieldName, an order starting at 1, and its name
                                // appended to fieldOrder.
                                CustomFieldType[] fieldArray = val as CustomFieldType[];
                                if (fieldArray != null)
                                {
                                    customFieldsRefs = new Dictionary<string, string>();
                                    dt = new DataTable(templateName);
                                    customFieldValues = new List<DataTable>();
                                    dt.Columns.Add("ref", typeof(string));
                                    dt.Columns.Add("Caption", typeof(string));
                                    dt.Columns.Add("Title", typeof(string));
                                    dt.Columns.Add("FieldName", typeof(string));
                                    dt.Columns.Add("FieldFormat", typeof(string));
                                    dt.Columns.Add("DefaultValue", typeof(string));
                                    dt.Columns.Add("order", typeof(int));
                                    int valueNum = 1;
                                    foreach (CustomFieldType curField in serviceDesk.CustomFields)
                                    {
                                        string fieldRef = ApplicationBase.CompoundRef(cleanName, curField.FieldName);
                                        // A FieldName used twice throws here, because the
                                        // dictionary rejects duplicate keys.
                                        customFieldsRefs.Add(curField.FieldName, fieldRef);
                                        fieldOrder.Add(curField.FieldName);
                                        dt.Rows.Add(fieldRef, curField.Caption, curField.Title, curField.FieldName, curField.FieldFormat.StoredName(),
                                            curField.DefaultValue, valueNum++);
                                        // A values table or a null is queued for every field, so
                                        // the nth queue entry always belongs to the nth field.
                                        if (curField.Values != null)
                                        {
                                            // Value refs are fieldRef + "||" + value ref, with
                                            // valueOrder restarting at 1 for each field.
                                            int valueOrder = 1;
                                            DataTable valueTable = new DataTable("CustomFieldListValues");
                                            valueTable.Columns.Add("ref", typeof(string));
                                            valueTable.Columns.Add("Value", typeof(string));
                                            valueTable.Columns.Add("valueOrder", typeof(int));
                                            foreach (RefItem curValue in curField.Values)
                                                valueTable.Rows.Add(fieldRef + "||" + curValue.@ref,
                                                    curValue.Value, valueOrder++);
                                            customFieldValues.Add(valueTable);
                                        }
                                        else
                                            customFieldValues.Add(null);
                                    }
                                }
                                else
                                {
                                    // One row per role found in roleIDs, so Process must have
                                    // filled roleIDs before this template is requested. A role not
                                    // in roleIDs adds neither a row nor a permissions queue entry.
                                    AccessRights[] roleArray = val as AccessRights[];
                                    if (roleArray != null)
                                    {
                                        dt = new DataTable(templateName);
                                        fieldPermissions = new List<DataTable>();
                                        dt.Columns.Add("permission_ref", typeof(string));
                                        dt.Columns.Add("admin_group_id", typeof(int));
                                        dt.Columns.Add("editing_template", typeof(string));
                                        foreach (AccessRights curRole in roleArray)
                                        {
                                            if (roleIDs.ContainsKey(curRole.RoleName))
                                            {
                                                // The role name comes first in this compound ref,
                                                // the reverse of the custom field refs, which put
                                                // cleanName first.
                                                string roleRef = ApplicationBase.CompoundRef(curRole.RoleName, cleanName);
                                                dt.Rows.Add(roleRef, roleIDs[curRole.RoleName], curRole.RoleEditingTemplate);
                                                DataTable dtPermissions = new DataTable("fieldPerms");
                                                // A role without FieldRights queues a null, so that
                                                // role gets no per-field permission rows.
                                                if (curRole.FieldRights != null)
                                                {
                                                    int sortOrder = 1;
                                                    dtPermissions.Columns.Add("REF", typeof(string));
                                                    dtPermissions.Columns.Add("FieldType", typeof(int));
                                                    dtPermissions.Columns.Add("AccessType", typeof(int));
                                                    dtPermissions.Columns.Add("CodeRef", typeof(string));
                                                    dtPermissions.Columns.Add("FieldOrder", typeof(int));
                                                    dtPermissions.Columns.Add("CustomFieldID", typeof(string));
                                                    Dictionary<string, AccessType> myFields = new Dictionary<string, AccessType>();
                                                    foreach (FieldRight curField in curRole.FieldRights)
                                                    {
                                                        // A leading "custom" is stripped so names match the
                                                        // custom FieldNames stored in fieldOrder. For
                                                        // example, "customRiskLevel" becomes "RiskLevel".
                                                        // Two rights that are equal after stripping throw on
                                                        // Add.
                                                        if (curField.FieldName.StartsWith("custom"))
                                                            myFields.Add(curField.FieldName.Substring(6), curField.AccessType);
                                                        else
                                                            myFields.Add(curField.FieldName, curField.AccessType);
                                                    }
                                                    // When HiddenNote is not listed explicitly, it is
                                                    // derived from the role flags: no view gives Hidden,
                                                    // view with change gives Write, and view only gives
                                                    // Read.
                                                    if (!myFields.ContainsKey("HiddenNote"))
                                                    {
                                                        AccessType noteAccess;
                                                        if (!curRole.ViewHiddenNotes)
                                                            noteAccess = AccessType.Hidden;
                                                        else if (curRole.ChangeHiddenNotes)
                                                            noteAccess = AccessType.Write;
                                                        else
                                                            noteAccess = AccessType.Read;
                                                        myFields.Add("HiddenNote", noteAccess);
                                                    }
                                                    // Rows follow fieldOrder, not the role's list. Names
                                                    // the role omits default to Write, and names the
                                                    // role gives that are absent from fieldOrder produce
                                                    // no row. For example, with fieldOrder [Status,
                                                    // RiskLevel] and only customRiskLevel=Read, Status
                                                    // gets access 0 and sort 1, and RiskLevel gets
                                                    // access 1 and sort 2.
                                                    foreach (string curFieldName in fieldOrder)
                                                    {
                                                        string customField = null;
                                                        int fieldType;
                                                        // A name found in fieldCodes uses its incident code.
                                                        // Otherwise a custom field gets type 4 and
                                                        // CustomFieldID set to its compound ref. Anything
                                                        // else gets type 0 with a null CustomFieldID.
                                                        if (!fieldCodes.TryGetValue(curFieldName, out fieldType))
                                                            if (customFieldsRefs.TryGetValue(curFieldName, out customField))
                                                                fieldType = 4;      // custom field
                                                            else
                                                                fieldType = 0;      // invalid field (should never occur as all new fields are listed in field array
                                                        AccessType curAccessType;                    // find the field access type
                                                        if (!myFields.TryGetValue(curFieldName, out curAccessType))
                                                            curAccessType = AccessType.Write;        // no field given for this field; default will be Write
                                                        // Each permission ref is the role ref plus "||" and
                                                        // the field name, so it is unique per role and
                                                        // field.
                                                        dtPermissions.Rows.Add(roleRef + "||" + curFieldName,
                                                                                fieldType, GetAccessType(curAccessType),
                                                                                curFieldName, sortOrder++,
                                                                                customField);
                                                    }
                                                }
                                                else
                                                    dtPermissions = null;
                                                // Queued whether or not it is null, so the queue
                                                // stays aligned with the role rows added above.
                                                fieldPermissions.Add(dtPermissions);
                                            }
                                        }
                                    }
                                    else
                                        dt = null; // probably should not be here
                                }
                            }
                        }
                    }
                }
            }//if
            return dt;
        }
        /// <summary>
        /// Resolves default ids stored on the definition into the refs of the matching items. The
        /// goal procedure fields are read from GoalProcedure. Every other name goes to the base
        /// implementation.
        /// </summary>
        public override object GetFieldValue(object data, string fieldName)
        {
            object value;
            switch (fieldName)
            {
                case "DefaultStatus":
                    // Each default id is looked up in its own list, so a default that matches no
                    // item yields null.
                    value = FindRefItem(serviceDesk.DefaultStatus, serviceDesk.Status);
                    break;
                case "DefaultPriority":
                    value = FindRefItem(serviceDesk.DefaultPriority, serviceDesk.Priority);
                    break;
                case "DefaultSeverity":
                    value = FindRefItem(serviceDesk.DefaultSeverity, serviceDesk.Severity);
                    break;
                case "DefaultResolution":
                    value = FindRefItem(serviceDesk.DefaultResolution, serviceDesk.Resolution);
                    break;
                // Takes the first stage whose item id equals DefaultStage, or null when there are
                // no stages or no match.
                case "DefaultStage":
                    value = null;
                    if (serviceDesk.Stages != null)
                        foreach (StageItem curStage in serviceDesk.Stages)
                        {
                            if (curStage.Item.id == serviceDesk.DefaultStage)
                            {
                                value = curStage.Item.@ref;
                                break;
                            }
                        }
                    break;
                // Besides returning the category ref, this records the default subcategory ref for
                // a later "DefaultSubCategory" request.
                case "DefaultCategory":
                    value = null;
                    if (serviceDesk.Categories != null)
                        foreach (CategoryItem curCat in serviceDesk.Categories)
                        {
                            if (curCat.Item.id == serviceDesk.DefaultCategory)
                            {
                                value = curCat.Item.@ref;
                                // Scans all subcategories without stopping, so if several share
                                // the id, the last one wins.
                                if (curCat.SubCategory != null)
                                    foreach (RefItem subCat in curCat.SubCategory)
                                        if (subCat.id == serviceDesk.DefaultSubCategory)
                                            defaultSubCategory = subCat.@ref;
                                break;
                            }
                        }
                    break;
                // Null unless "DefaultCategory" was asked first and a matching subcategory was
                // found under the default category.
                case "DefaultSubCategory":
                    value = defaultSubCategory;
                    break;
                // All three goal values are null when GoalProcedure is null. The unit is returned
                // as its int value.
                case "GoalProcedure":
                    value = serviceDesk.GoalProcedure == null ? null : serviceDesk.GoalProcedure.Value;
                    break;
                case "GoalTime":
                    value = serviceDesk.GoalProcedure == null ? null : (object)serviceDesk.GoalProcedure.time;
                    break;
                case "GoalTimeUnit":
                    value = serviceDesk.GoalProcedure == null ? null : (object)(int)serviceDesk.GoalProcedure.unit;
                    break;
                default:
                    value = base.GetFieldValue(data, fieldName);
                    break;
            }
            return value;
        }

        /// <summary>
        /// Looks up each policy's named machine group in the partition and replaces the name with
        /// the numeric value read back. A missing or non-numeric result adds a warning and makes
        /// the result false, but the loop continues so every missing group is reported. Policies
        /// resolved before a failure keep their replaced values.
        /// </summary>
        private bool UpdateMachineGroup()
        {
            bool vret = true;

            string sql = "SELECT machGroupGuid FROM dbo.machGroup WHERE GroupName = @GroupName AND PartitionID = @PartitionID";

            if (serviceDesk != null && serviceDesk.AssocPolicies != null)
            {
                // Policies with no machine group are neither checked nor changed.
                IEnumerable<AssocPolicy> list = serviceDesk.AssocPolicies.Where(p => !string.IsNullOrEmpty(p.MachineGroup));

                foreach (AssocPolicy policy in list)
                {
                    // The cache is cleared on each pass so the two parameters are not added twice
                    // on the shared manager.
                    ADODataManager.ClearParameterCache();
                    ADODataManager.AddParameter("@GroupName", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, policy.MachineGroup);
                    ADODataManager.AddParameter("@PartitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, PartitionID);

                    // Submit the query
                    object exr = ADODataManager.ExecuteScalar(sql, System.Data.CommandType.Text);

                    decimal groupID;

                    // decimal.TryParse on the scalar's text decides success. A null, DBNull or
                    // unparsable value counts as a missing group.
                    if (exr == null || exr is System.DBNull || !decimal.TryParse(exr.ToString(), out groupID))
                    {
                        if (warnings == null)
                            warnings = new List<string>();

                        warnings.Add(GetMessage("MachineGroupNotExist", policy.MachineGroup));
                        vret = false;
                    }
                    else
                    {
                        // From here on MachineGroup holds the looked-up value in invariant-free
                        // ToString form, and the AssocPolicies table sends that value.
                        policy.MachineGroup = groupID.ToString();
                    }
                }
            }

            return vret;
        }

        /// <summary>
        /// Support for manipulating condition values.
        /// </summary>
        /// <param name="ifCmnd"></param>
        private void HandleIf(ExportIf ifCmnd)
        {
            // Rewrites the condition's parameters first, then walks the Then and Else token lists.
            // It recurses into nested Ifs at any depth, and tokens that are neither statements nor
            // Ifs are ignored.
            if (ifCmnd.Item is Condition)
            {
                Condition condition;
                condition = ifCmnd.Item as Condition;
                HandleParameters(condition.Parameter);
            }

            // A missing branch, or a branch with no items, is skipped.
            if (ifCmnd.Then != null && ifCmnd.Then.Items != null)
            {
                foreach (ProcToken token in ifCmnd.Then.Items)
                {
                    if (token is ExportStatement)
                    {
                        ExportStatement statement = token as ExportStatement;
                        HandleParameters(statement.Parameter);
                    }
                    else if (token is ExportIf)
                    {
                        ExportIf anIf = token as ExportIf;
                        HandleIf(anIf);
                    }
                }
            }

            if (ifCmnd.Else != null && ifCmnd.Else.Items != null)
            {
                foreach (ProcToken token in ifCmnd.Else.Items)
                {
                    if (token is ExportStatement)
                    {
                        ExportStatement statement = token as ExportStatement;
                        HandleParameters(statement.Parameter);
                    }
                    else if (token is ExportIf)
                    {
                        ExportIf anIf = token as ExportIf;
                        HandleIf(anIf);
                    }
                }
            }
        }

        /// <summary>
        /// Support for manipulating property values.
        /// </summary>
        /// <param name="parmArray"></param>
        private void HandleParameters(Parameter[] parmArray)
        {
            // Scans the parameters in array order. A "PropertyName" of "SubCategory" is rewritten
            // to "Category", and later "Value" parameters are replaced with the full category
            // value they match. "Category" also enables the replacement. The flags are not reset,
            // so every later Value in the same array is rewritten.
            if (parmArray != null)
            {
                bool subcategory = false;
                bool subcat = false;
                foreach (Parameter param in parmArray)
                {
                    // The PropertyName must come before its Value in the array; a Value seen first
                    // is left as it is.
                    if (param.name.Equals("PropertyName"))
                    {
                        if (param.value.Equals("SubCategory"))
                        {
                            subcat = subcategory = true;
                            param.value = "Category";
                        }
                        else if (param.value.Equals("Category"))
                            subcategory = true;
                    }

                    else if (subcategory && param.name.Equals("Value"))
                    {
                        // The categories are copied into a list for FindAll, and the Value is
                        // matched against each category item's Value.
                        List<CategoryItem> items = serviceDesk.Categories.ToList<Pridavex.Model.ServiceDesk.CategoryItem>();
                        List<Pridavex.Model.ServiceDesk.CategoryItem> categories = new List<CategoryItem>();
                        if (subcat)
                        {
                            // For a subcategory, the match must end with "||" plus the value. For
                            // example, "Printer" matches "Hardware||Printer" but not "Hardware||3D
                            // Printer".
                            categories = items.FindAll(ci => ci.Item.Value.EndsWith("||" + param.value));
                        }
                        else
                        {
                            categories = items.FindAll(ci => ci.Item.Value.EndsWith(param.value));
                        }
                        // No match leaves the value unchanged. One or more matches take the first
                        // in category order.
                        if (categories.Count == 1)
                        {
                            param.value = categories[0].Item.Value;
                        }
                        else if (categories.Count > 0)
                        {
                            // because there are duplicate values we will use the first approach 
                            // and insert the full name.
                            param.value = categories[0].Item.Value;
                        }

                    }

                }
            }
        }
        /// <summary>
        /// Steps run in a fixed order: import scripts and policies, stop if the desk exists or a
        /// machine group is missing, resolve roles and incident fields, apply feature checks and
        /// defaults, then create the desk. Any exception is logged and rethrown as an
        /// ApplicationException, so the method either throws or returns true.
        /// </summary>
        public override bool Process()
        {
            bool retVal = true;
            try
            {

                // The script import comes first. Category references in the procedures are
                // rewritten against this definition's categories before the Importer receives
                // them.
                if (import != null)
                {
                    // The walk covers only procedures placed directly inside top-level folders.
                    // Their statements and If trees are rewritten through HandleParameters and
                    // HandleIf.
                    Importer importer = new Importer(this);
                    if (import.ScriptExport != null)
                    {
                        if (import.ScriptExport.Items != null)
                        {
                            List<Pridavex.Model.Interaction.ExportItem> items = import.ScriptExport.Items.ToList<Pridavex.Model.Interaction.ExportItem>();
                            foreach (Pridavex.Model.Interaction.ExportItem item in items)
                            {
                                if (item is ExportFolder)

                                {
                                    Pridavex.Model.Interaction.ExportFolder aFolder = item as Pridavex.Model.Interaction.ExportFolder;
                                    if (aFolder.Items != null)
                                    {
                                        foreach (Pridavex.Model.Interaction.ExportItem folderItem in aFolder.Items)
                                        {
                                            if (folderItem is ExportProcedure)
                                            {
                                                ExportProcedure aProcedure = folderItem as ExportProcedure;
                                                if (aProcedure.Body != null && aProcedure.Body.Items != null)
                                                {
                                                    foreach (ProcToken token in aProcedure.Body.Items)
                                                    {
                                                        if (token is ExportStatement)
                                                        {
                                                            ExportStatement statement = token as ExportStatement;
                                                            HandleParameters(statement.Parameter);
                                                        }
                                                        else if (token is ExportIf)
                                                        {
                                                            ExportIf anIf = token as ExportIf;
                                                            HandleIf(anIf);
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }

                            }
                        }
                        // After the import, the importer's warnings replace the warnings list when
                        // there are any.
                        importer.Import(import.ScriptExport, null, 3, UserID);
                        string[] warns = importer.Warnings;
                        if (warns != null)
                            this.warnings = new List<string>(warns);
                    }
                    // Policy warnings are returned as a dictionary. Only its values are appended
                    // to the warnings list, after any script warnings.
                    if (import.ServiceDeskPolicyExport != null)
                    {
                        rPolicyImportExport plugin = new rPolicyImportExport(this);
                        Dictionary<string, string> warns = plugin.CreatePolicies(false, import.ServiceDeskPolicyExport);
                        if (warns != null && warns.Count > 0)
                        {
                            if (warnings == null)
                                warnings = new List<string>();
                            // Concat builds a new list, so warnings is reassigned rather than
                            // extended in place.
                            warnings = warnings.Concat<string>(warns.Select<KeyValuePair<string, string>, string>(p => p.Value)).ToList<string>();
                        }
                    }
                }
                // The desk name is checked against REF in the partition. An existing desk only
                // adds a warning and nothing is created, yet Process still returns true. A failed
                // UpdateMachineGroup likewise skips creation, leaving its own warnings.
                if (serviceDesk != null)
                {
                    ADODataManager.AddParameter("@name", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, serviceDesk.Name);
                    ADODataManager.AddParameter("@PartitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, PartitionID);
                    object exists = ADODataManager.ExecuteScalar("SELECT ID FROM kasadmin.OrgServDeskDefn WHERE REF=@name AND PartitionID=@PartitionID", System.Data.CommandType.Text);
                    if (exists != null && exists != DBNull.Value)
                    {
                        if (warnings == null)
                            warnings = new List<string>();
                        warnings.Add(GetMessage("ServiceDeskExists"));
                    }
                    else if (UpdateMachineGroup())
                    {
                        // A name set by ReplaceTemplateName is kept; otherwise the desk name is
                        // sanitized here.
                        if (cleanName == null)
                            cleanName = ApplicationBase.SanitizeName(serviceDesk.Name);
                        if (serviceDesk.AccessRights != null)
                        {
                            // A single unnamed access right is given the role "SD Admin". With
                            // several entries, unnamed ones are skipped by the loop below.
                            if (serviceDesk.AccessRights.Length == 1 && serviceDesk.AccessRights[0].RoleName == null)
                                serviceDesk.AccessRights[0].RoleName = "SD Admin";
                            // For each named role: look it up, create it through sp_addKRole
                            // unless it is Master or System, read its ID again, and when it has
                            // more than one role type assign each one. A role still without an ID
                            // is left out of roleIDs.
                            roleIDs = new Dictionary<string, int>();
                            foreach (AccessRights curRole in serviceDesk.AccessRights)
                                if (curRole.RoleName != null)
                                {
                                    // The lookup and the later calls share one data manager, so
                                    // each call clears the parameter cache before adding its own
                                    // parameters.
                                    ADODataManager.ClearParameterCache();
                                    ADODataManager.AddParameter("@roleName", SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, curRole.RoleName);
                                    ADODataManager.AddParameter("@partitionID", SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, this.PartitionID);

                                    // Submit the query
                                    object curRoleID = ADODataManager.ExecuteScalar("SELECT adminGroupID FROM adminGroup WHERE adminGroupName=@roleName AND partitionID=@PartitionID", System.Data.CommandType.Text);
                                    // If the role doesn't exist and it is NOT Master or System then add it
                                    if ((curRoleID == null || curRoleID == DBNull.Value) && !IsSuperName(curRole.RoleName))
                                    {
                                        // Creation passes a null parent role and only the first
                                        // role type, or null when there are no types.
                                        ADODataManager.ClearParameterCache();
                                        ADODataManager.AddParameter("@roleName", SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, curRole.RoleName);
                                        ADODataManager.AddParameter("@partitionID", SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, this.PartitionID);
                                        // we allow a null for the parent role, the default is "Master" from the SP
                                        ADODataManager.AddParameter("@parentRoleName", SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, null);
                                        // roleType allows null as well, we to get a specific just in case it is passed as null we pass dbNull.
                                        if (curRole.RoleType != null)
                                            ADODataManager.AddParameter("@roleType", SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, curRole.RoleType[0]);
                                        else
                                            ADODataManager.AddParameter("@roleType", SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, null);
                                        ADODataManager.AddParameter("@sessionAdmin", SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, "*System*");
                                        // Submit the query
                                        ADODataManager.ExecuteNonQuery("sp_addKRole", System.Data.CommandType.StoredProcedure);
                                        ADODataManager.ClearParameterCache();
                                        ADODataManager.AddParameter("@roleName", SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, curRole.RoleName);
                                        ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, this.PartitionID);
                                        // The ID is read again after creation, because
                                        // sp_addKRole's result is not used.
                                        curRoleID = ADODataManager.ExecuteScalar("SELECT adminGroupID FROM adminGroup WHERE adminGroupName=@roleName AND PartitionID=@PartitionID", System.Data.CommandType.Text);

                                        // add all the role types
                                        if (curRole.RoleType != null && curRole.RoleType.Length > 1)
                                        {
                                            // With two or more types, every type, including the
                                            // first one already passed at creation, is assigned
                                            // through sp_AssignRoleType.
                                            for (int loop = 0; loop < curRole.RoleType.Length; loop++)
                                            {
                                                ADODataManager.ClearParameterCache();
                                                ADODataManager.AddParameter("@partitionID", SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, PartitionID);
                                                ADODataManager.AddParameter("@role_ref", SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, curRole.RoleName);
                                                ADODataManager.AddParameter("@type_ref", SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, curRole.RoleType[loop]);
                                                ADODataManager.AddParameter("@sessionAdmin", SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, "*System*");
                                                // Submit the query
                                                ADODataManager.ExecuteNonQuery("sp_AssignRoleType", System.Data.CommandType.StoredProcedure);
                                            }
                                        }//if loop

                                    }//if curroleid
                                    // A duplicate role name in AccessRights throws here, because
                                    // the dictionary rejects repeated keys.
                                    if (curRoleID != null && curRoleID != DBNull.Value)
                                        roleIDs.Add(curRole.RoleName, (int)curRoleID);
                                }
                            // Loads the incident field list with an empty desk ref. Each REF is
                            // appended to fieldOrder in reader order, ahead of any custom fields
                            // added later, and mapped to its FieldCode.
                            ADODataManager.ClearParameterCache();
                            ADODataManager.AddParameter("@partitionID", SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, this.PartitionID);
                            ADODataManager.AddParameter("@ServDeskDefnRef", SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, string.Empty);
                            // Submit the query
                            using (IDataReader dr = this.ADODataManager.ExecuteDataReader("kasadmin.sp_OrgServDeskDefn_IncidentFields", System.Data.CommandType.StoredProcedure))
                            {
                                fieldCodes = new Dictionary<string, int>();
                                int refOrdinal = dr.GetOrdinal("REF");
                                int codeOrdinal = dr.GetOrdinal("FieldCode");
                                while (dr.Read())
                                {
                                    string fieldRef = dr.GetString(refOrdinal);
                                    fieldOrder.Add(fieldRef);
                                    // The code is read as a string and parsed with int.Parse, so a
                                    // non-numeric code throws and is reported through the catch
                                    // below.
                                    fieldCodes.Add(fieldRef, int.Parse(dr.GetString(codeOrdinal)));
                                }
                                dr.Close();
                            }
                        }
                        // Without the ServiceBilling feature, work orders are switched off
                        // silently. A change request desk without its feature throws NoFeature,
                        // which the catch turns into ServDeskNotCreated.
                        if (serviceDesk.ShowWorkOrders && !HasFeature(ServiceDeskFeature.ServiceBilling))
                            serviceDesk.ShowWorkOrders = false;
                        if (serviceDesk.ServiceDeskTypeSpecified && serviceDesk.ServiceDeskType == ServiceDeskType.ChangeRequest
                                && !HasFeature(ServiceDeskFeature.ChangeRequest))
                            throw new ApplicationException(GetMessage("NoFeature"));
                        if (serviceDesk.ServiceDeskTypeSpecified)
                        {
                            // TemplateType is the desk type's underlying value plus one. For
                            // example, an enum value of 2 gives TemplateType 3.
                            serviceDesk.TemplateType = (int)serviceDesk.ServiceDeskType + 1; // No need for this fix but keeping for existing sd files importing.
                            serviceDesk.TemplateTypeSpecified = true;
                        }
                        // The procedure time zone and daylight-saving flag come from the local
                        // time zone of the machine running this code.
                        TimeZoneInfo tzi = TimeZoneInfo.Local;
                        serviceDesk.sdProcedureAutoDST = tzi.SupportsDaylightSavingTime;
                        serviceDesk.sdProcedureTZName = tzi.StandardName;
                        serviceDesk.emailDisplayName = CommonStrings.Default_EmailDisplayName;
                        serviceDesk.autoArchiveTime = CommonStrings.Default_AutoArchiveTime;
                        // Only the exact, case-sensitive template name "ITIL KnowledgeBase" sets
                        // the archive time to 0.
                        if(!string.IsNullOrEmpty(serviceDesk.TemplateName) && serviceDesk.TemplateName.Equals("ITIL KnowledgeBase")){
                            serviceDesk.autoArchiveTime = 0;
                        }

                        // Set default desk flag if needed
                        DataRecord defaultDesk = DesksDataProvider.GetDefaultDesk(this.PartitionID);

                        // The desk becomes the partition's default only when no default desk
                        // exists yet.
                        if (defaultDesk == null)
                            serviceDesk.DefaultServiceDesk = true;
                        else
                            serviceDesk.DefaultServiceDesk = false;

                        // Create ServiceDsk
                        TransactionContextResponse response = CreateTransaction(@"ServiceDesk\tAddServiceDesk.xml", serviceDesk);

                        // The two one-way messages carry "partitionID|uniqueId". For example,
                        // partition 12 and record "abc" give "12|abc". They are sent only when
                        // CreateTransaction returned a response.
                        if (response != null)
                        {
                            // Send xml to messageLibrary to be sent as a message when transaction is committed.
                            string message = string.Format("{0}|{1}", this.PartitionID, response.RecordCurrent.uniqueId);
                            SendMessageOneWay(message, "ServiceDesk", "ServiceDesk.Common", "HandleCustomFields");
                            SendMessageOneWay(message, "ServiceDesk", "ServiceDesk.Common", "HandleContextScreens");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The full exception text is logged, but the caller sees only ex.Message wrapped
                // in the ServDeskNotCreated message.
                AddSystemError("Failed to create a service desk : " + ex, this.GetType().FullName);
                throw new ApplicationException(GetMessage("ServDeskNotCreated", ex.Message));
            }
            return retVal;
        }

        /// <summary>
        /// True only when Name is exactly "[$ID$]" under ordinal, case-sensitive comparison.
        /// </summary>
        public bool IsTemplate
        {
            get { return serviceDesk.Name.Equals("[$ID$]"); }
        }

        /// <summary>
        /// Round-trips the definition through XML to rename placeholder refs in one pass over every
        /// element with a ref attribute. The deserialized copy becomes serviceDesk, so references
        /// to the old object no longer reflect the current definition, and
        /// import.ServiceDeskDefinition keeps pointing at the old one.
        /// </summary>
        public void ReplaceTemplateName(string name)
        {
            XmlDocument doc = new XmlDocument();
            XmlNodeWriter writer = new XmlNodeWriter(doc, false);
            XmlSerializer serializer = SerializationExtensions.GetXmlSerializer(typeof(ServiceDeskDefinition));
            serializer.Serialize(writer, serviceDesk);
            // Only refs that start with "[$ID$]||" are changed. For example, with name "IT Desk",
            // "[$ID$]||Open" becomes SanitizeName("IT Desk") + "||Open".
            string replaceText = @"[$ID$]||";
            cleanName = ApplicationBase.SanitizeName(name);
            // The XPath finds elements at any depth, so nested items are renamed as well.
            XmlNodeList refList = doc.DocumentElement.SelectNodes("//*[@ref]");
            if (refList != null)
                foreach (XmlElement el in refList)
                {
                    XmlAttribute refAttr = el.GetAttributeNode("ref");
                    if (refAttr.InnerText.StartsWith(replaceText))
                        refAttr.InnerText = cleanName + "||" + refAttr.InnerText.Substring(replaceText.Length);
                }
            XmlNodeReader reader = new XmlNodeReader(doc.DocumentElement);
            this.serviceDesk = (ServiceDeskDefinition)serializer.Deserialize(reader);
            // The desk name is replaced only when it is exactly the placeholder, and it receives
            // the sanitized form.
            if (serviceDesk.Name.Equals("[$ID$]"))
                serviceDesk.Name = cleanName;
            // Top-level script folders named "[$ID$]" get the raw name, not the sanitized one.
            if (import != null && import.ScriptExport != null && 
                import.ScriptExport.Items != null && import.ScriptExport.Items.Length > 0)
                foreach (ExportItem item in import.ScriptExport.Items)
                {
                    ExportFolder  folder = item as ExportFolder;
                    if (folder != null && folder.name.Equals("[$ID$]"))
                        folder.name = name;
                }
        }

        /// <summary>
        /// The root element name picks the type to deserialize. A non-empty screen prefix takes
        /// precedence over the file's prefix, and either is passed through UniquePrefix, which
        /// queries the database, before being stored in both prefix and the definition.
        /// </summary>
        public void Load(string fileName, string prefixFromScreen)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            XmlNodeReader reader = new XmlNodeReader(doc.DocumentElement);
            XmlSerializer serializer;
            if (doc.DocumentElement.LocalName.Equals("ServiceDeskExport"))
            {
                serializer = SerializationExtensions.GetXmlSerializer(typeof(ServiceDeskExport));
                this.import = (ServiceDeskExport)serializer.Deserialize(reader);
                serviceDesk = import.ServiceDeskDefinition;
            }
            else
            {
                serializer = SerializationExtensions.GetXmlSerializer(typeof(ServiceDeskDefinition));
                serviceDesk = (ServiceDeskDefinition)serializer.Deserialize(reader);
            }
            prefix = this.serviceDesk.SDPrefix = string.IsNullOrEmpty(prefixFromScreen) ? this.UniquePrefix(serviceDesk.SDPrefix) : UniquePrefix(prefixFromScreen);
            servDesk = serviceDesk.Name;
        }

        /// <summary>
        /// Same as the two-argument overload, but always starts from the prefix stored in the file.
        /// </summary>
        public void Load(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            XmlNodeReader reader = new XmlNodeReader(doc.DocumentElement);
            XmlSerializer serializer;
            if (doc.DocumentElement.LocalName.Equals("ServiceDeskExport"))
            {
                serializer = SerializationExtensions.GetXmlSerializer(typeof(ServiceDeskExport));
                this.import = (ServiceDeskExport)serializer.Deserialize(reader);
                serviceDesk = import.ServiceDeskDefinition;
            }
            else
            {
                serializer = SerializationExtensions.GetXmlSerializer(typeof(ServiceDeskDefinition));
                serviceDesk = (ServiceDeskDefinition)serializer.Deserialize(reader);
            }
            prefix = this.serviceDesk.SDPrefix = this.UniquePrefix(serviceDesk.SDPrefix);
            servDesk = serviceDesk.Name;

        }

        /// <summary>
        /// Loads from an XML node the way Load does, then checks whether the desk type's feature is
        /// enabled. Only ChangeRequest and WorkOrder types are checked; other types, or no type,
        /// return true.
        /// </summary>
        public bool LoadXML(XmlNode node)
        {
            bool result = true;
            XmlNodeReader reader = new XmlNodeReader(node);
            XmlSerializer serializer;

            if (node.LocalName.Equals("ServiceDeskExport"))
            {
                serializer = SerializationExtensions.GetXmlSerializer(typeof(ServiceDeskExport));
                this.import = (ServiceDeskExport)serializer.Deserialize(reader);
                serviceDesk = import.ServiceDeskDefinition;
            }
            else
            {
                serializer = SerializationExtensions.GetXmlSerializer(typeof(ServiceDeskDefinition));
                serviceDesk = (ServiceDeskDefinition)serializer.Deserialize(reader);
            }
            prefix = this.serviceDesk.SDPrefix = this.UniquePrefix(serviceDesk.SDPrefix);
            servDesk = serviceDesk.Name;

            if (serviceDesk.ServiceDeskTypeSpecified)
            {
                int? features = null;
                if (serviceDesk.ServiceDeskType == ServiceDeskType.ChangeRequest)
                    features = (int)ServiceDeskFeature.ChangeRequest;
                else if (serviceDesk.ServiceDeskType == ServiceDeskType.WorkOrder)
                    features = (int)ServiceDeskFeature.ServiceBilling;
                if (features != null)
                {
                    // The tempData name is "zzval" followed by the feature's integer value. The
                    // parameter cache is cleared after the query rather than before it.
                    ADODataManager.AddParameter("@tempName", SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, ("zzval" + features.ToString()));
                    object o = ADODataManager.ExecuteScalar("SELECT tempValue FROM tempData WHERE tempName=@tempName", CommandType.Text);
                    // Only the string "Y" counts as enabled. A missing row, or any other value or
                    // type, makes the result false.
                    if (o == null || !o.Equals("Y"))
                        result = false;
                    ADODataManager.ClearParameterCache();
                }
            }
            return result;
        }

        public string Prefix
        {
            get { return prefix; }
            set { prefix = value; }
        }

        public string ServiceDeskName
        {
            get { return servDesk; }
        }

        /// <summary>
        /// Takes the first three characters of sPrefix as the candidate, then repeatedly looks for
        /// the highest existing prefix (in descending string order) that starts with the candidate.
        /// Each match lengthens the candidate until nothing matches. If it grows past 32
        /// characters, NonUniquePrefix is thrown.
        /// </summary>
        protected string UniquePrefix(string sPrefix)
        {
            // Holds the last match and drives the loop; it is empty or null when no existing
            // prefix starts with the candidate.
            string rdr = string.Empty;
            int nextPrefix;
            int count = 0;
            string subStr = null;

            // Get possible prefixes
            string prefix = sPrefix.Substring(0, Math.Min(3, sPrefix.Length));

            // Cycle thru till we no longer get records back
            do
            {
                //  Look in orgServDeskDefn table for matching prefix
                ADODataManager.ClearParameterCache();
                // The candidate followed by "%" is passed to LIKE, so any prefix beginning with
                // the candidate counts as a match.
                ADODataManager.AddParameter("@PartitionId", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, PartitionID);
                ADODataManager.AddParameter("@Prefix",      System.Data.SqlDbType.VarChar, System.Data.ParameterDirection.Input, 33, prefix + "%");
                // Submit the query
                rdr = ADODataManager.ExecuteScalar(  "SELECT TOP(1) SDPrefix FROM kasadmin.orgServDeskDefn WHERE PartitionId = @PartitionId AND SDPrefix like @Prefix ORDER BY SDPrefix DESC", System.Data.CommandType.Text) as string;
                // For example, from "Help" the candidate is "Hel". If only "Hel" exists, the
                // suffix is empty, so "1" is appended, and "Hel1%" finds nothing, giving "Hel1".
                // If "Hel2" is the highest match, the suffix 2 becomes 3, giving "Hel3".
                if (!string.IsNullOrEmpty(rdr))
                {
                    // Get the number off  the end and turn it into an int
                    subStr = rdr.Substring(prefix.Length);
                    // A numeric suffix is incremented and appended to the candidate.
                    if (int.TryParse(subStr, out nextPrefix))
                    {
                        subStr = (++nextPrefix).ToString();
                    }
                    else
                    {
                        // A non-numeric suffix appends the match's next character. An exact match
                        // with no suffix appends "1".
                        if (rdr.Length > prefix.Length)
                            subStr = rdr.Substring(prefix.Length, 1);
                        else
                            subStr = "1";
                    }

                    // Concatinate prefix and postfix
                    prefix = prefix + subStr;
                } // end if

                // If still too many letters tell customer
                if (prefix.Length > 32)
                {
                    // Reached once the candidate exceeds 32 characters, matching the width of the
                    // @Prefix parameter less the "%".
                    throw new ApplicationException(GetMessage("NonUniquePrefix"));
                }
                ++count;

            } while (!string.IsNullOrEmpty(rdr));

            // Returned only after a query finds no existing prefix starting with it.
            return prefix;
        }
    }//class
}//namespace

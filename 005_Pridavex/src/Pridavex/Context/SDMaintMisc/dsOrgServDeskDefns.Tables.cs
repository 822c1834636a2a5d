// The typed DataSet dsOrgServDeskDefns, continued (its generated part holds only ReadXmlSerializable and
// InitVars): the constructor, the table and relation fields, each table with the columns of its database
// table that desk configuration writes, the typed rows the desk transactions use, and the relations: the
// desk's lists (Categories, Stages, ...) and the lookups a desk, stage or policy row refers to (Default*,
// *KProc, ...). The relations carry no constraints: a transaction brings only the rows it touches.
namespace Pridavex.Context.SDMaintMisc {
    using System;
    using System.Data;
    using System.Globalization;

    public partial class dsOrgServDeskDefns {
        /// <summary>
        /// Each table field is assigned once, in the constructor, and returned unchanged by its
        /// typed property, so every property below gives the very instance that Tables holds.
        /// </summary>
        private OrgServDeskDefnDataTable tableOrgServDeskDefn;
        private OrganizationDataTable tableOrganization;
        private OrgTypeDataTable tableOrgType;
        private CustomFieldsDataTable tableCustomFields;
        private SDCategoryDataTable tableSDCategory;
        private SDPolicyDataTable tableSDPolicy;
        private SDPolicyAssocDataTable tableSDPolicyAssoc;
        private SDPriorityDataTable tableSDPriority;
        private SDSeverityDataTable tableSDSeverity;
        private SDStageDataTable tableSDStage;
        private SDStageTranDataTable tableSDStageTran;
        private SDStatusDataTable tableSDStatus;
        private SDSolutionTypeDataTable tableSDSolutionType;
        private TreePresNodeDataTable tableTreePresNode;
        private CustomFieldListValuesDataTable tableCustomFieldListValues;
        private adminGroupDataTable tableadminGroup;
        private SDFieldPermissionDataTable tableSDFieldPermission;
        private SDRolePermissionDataTable tableSDRolePermission;
        private SDEmailConfigureDataTable tableSDEmailConfigure;
        private machGroupDataTable tablemachGroup;
        private partnerUserDataTable tablepartnerUser;
        private SDPoolDataTable tableSDPool;
        private sdTaskStatusDataTable tablesdTaskStatus;
        private sdTaskDefinitionDataTable tablesdTaskDefinition;
        private ResourceTypeDataTable tableResourceType;
        /// <summary>
        /// Relation fields, likewise set once in the constructor; the typed rows below look their
        /// relation up by name through Table.DataSet.Relations instead of using these fields.
        /// </summary>
        private DataRelation relationAssocPolicies;
        private DataRelation relationDefaultPolicy;
        private DataRelation relationAssocPolicies_Organization;
        private DataRelation relationAssocPolicies_OrgType;
        private DataRelation relationDefaultSeverity;
        private DataRelation relationDefaultCategory;
        private DataRelation relationDefaultPriority;
        private DataRelation relationDefaultSolutionType;
        private DataRelation relationSolutionTypes;
        private DataRelation relationCategories;
        private DataRelation relationPriorities;
        private DataRelation relationSeverities;
        private DataRelation relationStatuses;
        private DataRelation relationGoalKProc;
        private DataRelation relationNotificationKProc;
        private DataRelation relationAssocPolicies_Policy;
        private DataRelation relationValues;
        private DataRelation relationAddFields;
        private DataRelation relationCustomFieldPermission;
        private DataRelation relationDefaultStatus;
        private DataRelation relationStages;
        private DataRelation relationStage_FromStageTran;
        private DataRelation relationStage_ToStageTran;
        private DataRelation relationStageTransitions;
        private DataRelation relationStageKProc;
        private DataRelation relationExitStage;
        private DataRelation relationEscKProc;
        private DataRelation relationDefaultStage;
        private DataRelation relationSDEmailConfigure;
        private DataRelation relationFK_MachGroup_SDPolicyAssoc;
        private DataRelation relationpartnerUser_OrgServDeskDefn;
        private DataRelation relationgoalKproc;
        private DataRelation relationPool;
        private DataRelation relationadminGroup;
        private DataRelation relationAssocRolePermissions;
        private DataRelation relationAssocFieldPermissions;
        private DataRelation relationTaskStatus;
        private DataRelation relationDefaultTaskStatus;
        private DataRelation relationTaskApprover;
        private DataRelation relationDefaultTaskResourceType;
        private DataRelation relationTaskDefinition;
        private DataRelation relationSubCategories;

        /// <summary>
        /// Builds the whole schema: 25 tables first, then 42 relations, because each DataRelation
        /// takes column objects fetched by name from tables already created. A misspelled column
        /// name gives null from Columns[...], and the DataRelation constructor then throws.
        /// </summary>
        public dsOrgServDeskDefns() {
            this.BeginInit();
            this.DataSetName = "dsOrgServDeskDefns";
            base.Tables.Add(this.tableOrgServDeskDefn = new OrgServDeskDefnDataTable());
            base.Tables.Add(this.tableOrganization = new OrganizationDataTable());
            base.Tables.Add(this.tableOrgType = new OrgTypeDataTable());
            base.Tables.Add(this.tableCustomFields = new CustomFieldsDataTable());
            base.Tables.Add(this.tableSDCategory = new SDCategoryDataTable());
            base.Tables.Add(this.tableSDPolicy = new SDPolicyDataTable());
            base.Tables.Add(this.tableSDPolicyAssoc = new SDPolicyAssocDataTable());
            base.Tables.Add(this.tableSDPriority = new SDPriorityDataTable());
            base.Tables.Add(this.tableSDSeverity = new SDSeverityDataTable());
            base.Tables.Add(this.tableSDStage = new SDStageDataTable());
            base.Tables.Add(this.tableSDStageTran = new SDStageTranDataTable());
            base.Tables.Add(this.tableSDStatus = new SDStatusDataTable());
            base.Tables.Add(this.tableSDSolutionType = new SDSolutionTypeDataTable());
            base.Tables.Add(this.tableTreePresNode = new TreePresNodeDataTable());
            base.Tables.Add(this.tableCustomFieldListValues = new CustomFieldListValuesDataTable());
            base.Tables.Add(this.tableadminGroup = new adminGroupDataTable());
            base.Tables.Add(this.tableSDFieldPermission = new SDFieldPermissionDataTable());
            base.Tables.Add(this.tableSDRolePermission = new SDRolePermissionDataTable());
            base.Tables.Add(this.tableSDEmailConfigure = new SDEmailConfigureDataTable());
            base.Tables.Add(this.tablemachGroup = new machGroupDataTable());
            base.Tables.Add(this.tablepartnerUser = new partnerUserDataTable());
            base.Tables.Add(this.tableSDPool = new SDPoolDataTable());
            base.Tables.Add(this.tablesdTaskStatus = new sdTaskStatusDataTable());
            base.Tables.Add(this.tablesdTaskDefinition = new sdTaskDefinitionDataTable());
            base.Tables.Add(this.tableResourceType = new ResourceTypeDataTable());
            // In each DataRelation the first column is the parent and the second the child: a desk
            // row is the parent of its SDPolicyAssoc rows, read with GetChildRows, and each
            // association row reaches its desk with GetParentRow. DataRelation requires both
            // columns to have the same DataType and throws when they differ.
            base.Relations.Add(this.relationAssocPolicies = new DataRelation("AssocPolicies", this.tableOrgServDeskDefn.Columns["id"], this.tableSDPolicyAssoc.Columns["orgServDeskDefnFK"], false));
            // The lookups reverse the direction: SDPolicy is the parent and the desk the child, so
            // a desk finds its default policy with GetParentRow on DefaultPolicy, which gives null
            // when that policy row is not in the set.
            base.Relations.Add(this.relationDefaultPolicy = new DataRelation("DefaultPolicy", this.tableSDPolicy.Columns["id"], this.tableOrgServDeskDefn.Columns["defaultPolicyRuleFK"], false));
            base.Relations.Add(this.relationAssocPolicies_Organization = new DataRelation("AssocPolicies_Organization", this.tableOrganization.Columns["id"], this.tableSDPolicyAssoc.Columns["organizationFK"], false));
            // Joins on OrgType.ref, not id: an association row names its org type by the ref value
            // in its orgType column.
            base.Relations.Add(this.relationAssocPolicies_OrgType = new DataRelation("AssocPolicies_OrgType", this.tableOrgType.Columns["ref"], this.tableSDPolicyAssoc.Columns["orgType"], false));
            base.Relations.Add(this.relationDefaultSeverity = new DataRelation("DefaultSeverity", this.tableSDSeverity.Columns["id"], this.tableOrgServDeskDefn.Columns["sdSeverityFK"], false));
            base.Relations.Add(this.relationDefaultCategory = new DataRelation("DefaultCategory", this.tableSDCategory.Columns["id"], this.tableOrgServDeskDefn.Columns["sdCategoryFK"], false));
            base.Relations.Add(this.relationDefaultPriority = new DataRelation("DefaultPriority", this.tableSDPriority.Columns["id"], this.tableOrgServDeskDefn.Columns["sdPriorityFK"], false));
            base.Relations.Add(this.relationDefaultSolutionType = new DataRelation("DefaultSolutionType", this.tableSDSolutionType.Columns["id"], this.tableOrgServDeskDefn.Columns["sdSolutionTypeFK"], false));
            base.Relations.Add(this.relationSolutionTypes = new DataRelation("SolutionTypes", this.tableOrgServDeskDefn.Columns["id"], this.tableSDSolutionType.Columns["orgServDeskDefnFK"], false));
            base.Relations.Add(this.relationCategories = new DataRelation("Categories", this.tableOrgServDeskDefn.Columns["id"], this.tableSDCategory.Columns["orgServDeskDefnFK"], false));
            base.Relations.Add(this.relationPriorities = new DataRelation("Priorities", this.tableOrgServDeskDefn.Columns["id"], this.tableSDPriority.Columns["orgServDeskDefnFK"], false));
            base.Relations.Add(this.relationSeverities = new DataRelation("Severities", this.tableOrgServDeskDefn.Columns["id"], this.tableSDSeverity.Columns["orgServDeskDefnFK"], false));
            base.Relations.Add(this.relationStatuses = new DataRelation("Statuses", this.tableOrgServDeskDefn.Columns["id"], this.tableSDStatus.Columns["orgServDeskDefnFK"], false));
            // TreePresNode is the parent in six relations, each on a different column of a desk or
            // stage row, so one node row can be reached from a desk's goal column and a stage's
            // escalation column at once.
            base.Relations.Add(this.relationGoalKProc = new DataRelation("GoalKProc", this.tableTreePresNode.Columns["id"], this.tableOrgServDeskDefn.Columns["defaultGoalKProcFK"], false));
            base.Relations.Add(this.relationNotificationKProc = new DataRelation("NotificationKProc", this.tableTreePresNode.Columns["id"], this.tableOrgServDeskDefn.Columns["defaultNotificationKProcFK"], false));
            base.Relations.Add(this.relationAssocPolicies_Policy = new DataRelation("AssocPolicies_Policy", this.tableSDPolicy.Columns["id"], this.tableSDPolicyAssoc.Columns["sdPolicyFK"], false));
            base.Relations.Add(this.relationValues = new DataRelation("Values", this.tableCustomFields.Columns["id"], this.tableCustomFieldListValues.Columns["customFieldID"], false));
            // A desk's custom fields hang on CustomFields.deskID, and their list values on
            // customFieldID, not on an orgServDeskDefnFK column as the desk's other lists do.
            base.Relations.Add(this.relationAddFields = new DataRelation("AddFields", this.tableOrgServDeskDefn.Columns["id"], this.tableCustomFields.Columns["deskID"], false));
            // SDFieldPermission has two parents: a custom field here, and a role permission
            // through AssocFieldPermissions further down.
            base.Relations.Add(this.relationCustomFieldPermission = new DataRelation("CustomFieldPermission", this.tableCustomFields.Columns["id"], this.tableSDFieldPermission.Columns["customFieldFK"], false));
            base.Relations.Add(this.relationDefaultStatus = new DataRelation("DefaultStatus", this.tableSDStatus.Columns["id"], this.tableOrgServDeskDefn.Columns["sdStatusFK"], false));
            base.Relations.Add(this.relationStages = new DataRelation("Stages", this.tableOrgServDeskDefn.Columns["id"], this.tableSDStage.Columns["orgServDeskDefnFK"], false));
            // Two relations start from the same SDStage.id, one matched against fromStageFK and
            // one against toStageFK, so a stage row's transitions must be asked for by the
            // relation name of the side wanted.
            base.Relations.Add(this.relationStage_FromStageTran = new DataRelation("Stage_FromStageTran", this.tableSDStage.Columns["id"], this.tableSDStageTran.Columns["fromStageFK"], false));
            base.Relations.Add(this.relationStage_ToStageTran = new DataRelation("Stage_ToStageTran", this.tableSDStage.Columns["id"], this.tableSDStageTran.Columns["toStageFK"], false));
            base.Relations.Add(this.relationStageTransitions = new DataRelation("StageTransitions", this.tableOrgServDeskDefn.Columns["id"], this.tableSDStageTran.Columns["orgServDeskDefnFK"], false));
            base.Relations.Add(this.relationStageKProc = new DataRelation("StageKProc", this.tableTreePresNode.Columns["id"], this.tableSDStage.Columns["stageKProcFK"], false));
            base.Relations.Add(this.relationExitStage = new DataRelation("ExitStage", this.tableTreePresNode.Columns["id"], this.tableSDStage.Columns["exitKProcFK"], false));
            base.Relations.Add(this.relationEscKProc = new DataRelation("EscKProc", this.tableTreePresNode.Columns["id"], this.tableSDStage.Columns["escKProcFK"], false));
            base.Relations.Add(this.relationDefaultStage = new DataRelation("DefaultStage", this.tableSDStage.Columns["id"], this.tableOrgServDeskDefn.Columns["sdStageFK"], false));
            base.Relations.Add(this.relationSDEmailConfigure = new DataRelation("SDEmailConfigure", this.tableSDEmailConfigure.Columns["id"], this.tableOrgServDeskDefn.Columns["sdEmailFK"], false));
            // machGroup has no id column; its key is machGroupGuid, which an association row
            // stores in sdMachineGroupFK.
            base.Relations.Add(this.relationFK_MachGroup_SDPolicyAssoc = new DataRelation("FK_MachGroup_SDPolicyAssoc", this.tablemachGroup.Columns["machGroupGuid"], this.tableSDPolicyAssoc.Columns["sdMachineGroupFK"], false));
            // A partner user is the parent of desks through partnerUserFK here and, through
            // TaskApprover, of task definitions through approverPartnerUserFK.
            base.Relations.Add(this.relationpartnerUser_OrgServDeskDefn = new DataRelation("partnerUser_OrgServDeskDefn", this.tablepartnerUser.Columns["id"], this.tableOrgServDeskDefn.Columns["partnerUserFK"], false));
            // goalKproc differs from GoalKProc only in letter case and links TreePresNode to
            // SDStage.goalKProcFK, not to the desk; both names are in the collection, so look
            // these two up by their exact spelling.
            base.Relations.Add(this.relationgoalKproc = new DataRelation("goalKproc", this.tableTreePresNode.Columns["id"], this.tableSDStage.Columns["goalKProcFK"], false));
            base.Relations.Add(this.relationPool = new DataRelation("Pool", this.tableOrgServDeskDefn.Columns["id"], this.tableSDPool.Columns["orgServDeskDefnFK"], false));
            // Links on the integer adminGroupId, which both tables declare with the same :i code,
            // as DataRelation needs matching types.
            base.Relations.Add(this.relationadminGroup = new DataRelation("adminGroup", this.tableadminGroup.Columns["adminGroupId"], this.tableSDRolePermission.Columns["adminGroupId"], false));
            base.Relations.Add(this.relationAssocRolePermissions = new DataRelation("AssocRolePermissions", this.tableOrgServDeskDefn.Columns["id"], this.tableSDRolePermission.Columns["orgServDeskDefnFK"], false));
            base.Relations.Add(this.relationAssocFieldPermissions = new DataRelation("AssocFieldPermissions", this.tableSDRolePermission.Columns["id"], this.tableSDFieldPermission.Columns["sdRolePermissionFK"], false));
            base.Relations.Add(this.relationTaskStatus = new DataRelation("TaskStatus", this.tableOrgServDeskDefn.Columns["id"], this.tablesdTaskStatus.Columns["orgServDeskDefnFK"], false));
            // DefaultTaskStatus and DefaultTaskResourceType tie each task definition to one status
            // row and one resource type row, while the desk owns the task statuses and definitions
            // through TaskStatus and TaskDefinition.
            base.Relations.Add(this.relationDefaultTaskStatus = new DataRelation("DefaultTaskStatus", this.tablesdTaskStatus.Columns["id"], this.tablesdTaskDefinition.Columns["sdTaskStatusFK"], false));
            base.Relations.Add(this.relationTaskApprover = new DataRelation("TaskApprover", this.tablepartnerUser.Columns["id"], this.tablesdTaskDefinition.Columns["approverPartnerUserFK"], false));
            base.Relations.Add(this.relationDefaultTaskResourceType = new DataRelation("DefaultTaskResourceType", this.tableResourceType.Columns["id"], this.tablesdTaskDefinition.Columns["resourceTypeFK"], false));
            base.Relations.Add(this.relationTaskDefinition = new DataRelation("TaskDefinition", this.tableOrgServDeskDefn.Columns["id"], this.tablesdTaskDefinition.Columns["orgServDeskDefnFK"], false));
            // A category's parent category (the category tree of a desk).
            base.Relations.Add(this.relationSubCategories = new DataRelation("SubCategories", this.tableSDCategory.Columns["id"], this.tableSDCategory.Columns["sdCategoryFK"], false));
            this.EndInit();
        }

        /// <summary>
        /// The typed properties only return the fields the constructor filled; none of them creates
        /// or searches for a table.
        /// </summary>
        public OrgServDeskDefnDataTable OrgServDeskDefn { get { return this.tableOrgServDeskDefn; } }

        public OrganizationDataTable Organization { get { return this.tableOrganization; } }

        public OrgTypeDataTable OrgType { get { return this.tableOrgType; } }

        public CustomFieldsDataTable CustomFields { get { return this.tableCustomFields; } }

        public SDCategoryDataTable SDCategory { get { return this.tableSDCategory; } }

        public SDPolicyDataTable SDPolicy { get { return this.tableSDPolicy; } }

        public SDPolicyAssocDataTable SDPolicyAssoc { get { return this.tableSDPolicyAssoc; } }

        public SDPriorityDataTable SDPriority { get { return this.tableSDPriority; } }

        public SDSeverityDataTable SDSeverity { get { return this.tableSDSeverity; } }

        public SDStageDataTable SDStage { get { return this.tableSDStage; } }

        public SDStageTranDataTable SDStageTran { get { return this.tableSDStageTran; } }

        public SDStatusDataTable SDStatus { get { return this.tableSDStatus; } }

        public SDSolutionTypeDataTable SDSolutionType { get { return this.tableSDSolutionType; } }

        public TreePresNodeDataTable TreePresNode { get { return this.tableTreePresNode; } }

        public CustomFieldListValuesDataTable CustomFieldListValues { get { return this.tableCustomFieldListValues; } }

        public adminGroupDataTable adminGroup { get { return this.tableadminGroup; } }

        public SDFieldPermissionDataTable SDFieldPermission { get { return this.tableSDFieldPermission; } }

        public SDRolePermissionDataTable SDRolePermission { get { return this.tableSDRolePermission; } }

        public SDEmailConfigureDataTable SDEmailConfigure { get { return this.tableSDEmailConfigure; } }

        public machGroupDataTable machGroup { get { return this.tablemachGroup; } }

        public partnerUserDataTable partnerUser { get { return this.tablepartnerUser; } }

        public SDPoolDataTable SDPool { get { return this.tableSDPool; } }

        public sdTaskStatusDataTable sdTaskStatus { get { return this.tablesdTaskStatus; } }

        public sdTaskDefinitionDataTable sdTaskDefinition { get { return this.tablesdTaskDefinition; } }

        public ResourceTypeDataTable ResourceType { get { return this.tableResourceType; } }

        public class OrgServDeskDefnDataTable : SDMaintMiscTable {
            /// <summary>
            /// The desk's table, given as one spec string with Base supplying the shared leading
            /// columns. Of its FK columns, sdSubCategoryFK, defaultFieldMapFK, sdRolePermissionFK
            /// and changeKProcFK take part in none of the relations built above, so no parent row
            /// is reachable from them here.
            /// </summary>
            public OrgServDeskDefnDataTable() : base("OrgServDeskDefn", Base + "rowDesc sequenceName requireTimeFlag:f displayMachineInfoFlag:f requireMachineInfoFlag:f displayOrgInfoFlag:f requireOrgInfoFlag:f displayCIFlag:f requireCIFlag:f allAdminsFlag:f autoSaveClockFlag:f autoStartClockFlag:f sdPrefix sdStageFK:d sdStatusFK:d sdPriorityFK:d sdSeverityFK:d sdSolutionTypeFK:d sdCategoryFK:d sdSubCategoryFK:d defaultServDeskDefnFlag:f defaultFieldMapFK:d defaultPolicyRuleFK:d syncCentralFlag:f timeZone templateType:d templateName templateLocal autoInsertNoteFlag:f autoHiddenNoteFlag:f needStatusNoteFlag:f defaultGoalKProcFK:d defaultNotificationKProcFK:d goalTime:i goalTimeUnit:i sdRolePermissionFK:d sdEmailFK:d editingTemplate partnerUserFK:d showNotesPaneFlag:f workOrdersFlag:f sessionTimersFlag:f tasksFlag:f noteDeleteFlag:f sdProcedureTZName sdProcedureAutoDST:f emailDisplayName autoArchiveTime:i MasterUnassignedOnly changeKProcFK:d") { }
            /// <summary>
            /// Wraps an existing DataTable through SDMaintMiscTable's table constructor instead of
            /// building the columns from a spec.
            /// </summary>
            internal OrgServDeskDefnDataTable(DataTable table) : base(table) { }
            /// <summary>
            /// Only OrgServDeskDefn, SDCategory and SDStage override NewRowFromBuilder and
            /// GetRowType; the rows of every other table are whatever SDMaintMiscTable creates.
            /// Both overrides must name the same class, since DataTable builds its row arrays from
            /// GetRowType and stores the rows made here into them.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new OrgServDeskDefnRow(builder); }
            protected override Type GetRowType() { return typeof(OrgServDeskDefnRow); }
        }

        public class OrganizationDataTable : SDMaintMiscTable {
            public OrganizationDataTable() : base("Organization", Base + "orgFK:d rowDesc") { }
            internal OrganizationDataTable(DataTable table) : base(table) { }
        }

        public class OrgTypeDataTable : SDMaintMiscTable {
            public OrgTypeDataTable() : base("OrgType", Base + "rowDesc") { }
            internal OrgTypeDataTable(DataTable table) : base(table) { }
        }

        public class CustomFieldsDataTable : SDMaintMiscTable {
            /// <summary>
            /// Written without Base: its spec names id, ref and partitionId directly, followed by
            /// the field's own columns.
            /// </summary>
            public CustomFieldsDataTable() : base("CustomFields", "id:d ref partitionId:d caption title fieldNameRef fieldFormat defaultValue fieldOrder:i deskID:d") { }
            internal CustomFieldsDataTable(DataTable table) : base(table) { }
        }

        public class SDCategoryDataTable : SDMaintMiscTable {
            /// <summary>
            /// sdCategoryFK points back into this same table through SubCategories, and
            /// orgServDeskDefnFK to the desk through Categories, so a category row hangs both on
            /// its desk and on its parent.
            /// </summary>
            public SDCategoryDataTable() : base("SDCategory", Base + "codeRef rowDesc orgServDeskDefnFK:d sdCategoryFK:d") { }
            internal SDCategoryDataTable(DataTable table) : base(table) { }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new SDCategoryRow(builder); }
            /// <summary>
            /// GetRowType sets the element type of the arrays GetChildRows returns for this table,
            /// which is what lets OrgServDeskDefnRow.GetSDCategoryRows cast to SDCategoryRow[];
            /// with no categories that array is simply empty.
            /// </summary>
            protected override Type GetRowType() { return typeof(SDCategoryRow); }
        }

        public class SDPolicyDataTable : SDMaintMiscTable {
            public SDPolicyDataTable() : base("SDPolicy", Base + "rowDesc SDHoursFK:d orgServDeskDefnFK:d") { }
            internal SDPolicyDataTable(DataTable table) : base(table) { }
        }

        public class SDPolicyAssocDataTable : SDMaintMiscTable {
            /// <summary>
            /// One association row names its desk and its policy, and through organizationFK,
            /// orgType and sdMachineGroupFK an organization, an org type and a machine group;
            /// policyType and osType take part in no relation.
            /// </summary>
            public SDPolicyAssocDataTable() : base("SDPolicyAssoc", Base + "orgServDeskDefnFK:d sdPolicyFK:d organizationFK:d sdMachineGroupFK:d policyType orgType osType") { }
            internal SDPolicyAssocDataTable(DataTable table) : base(table) { }
        }

        public class SDPriorityDataTable : SDMaintMiscTable {
            public SDPriorityDataTable() : base("SDPriority", Base + "codeRef rowDesc orgServDeskDefnFK:d") { }
            internal SDPriorityDataTable(DataTable table) : base(table) { }
        }

        public class SDSeverityDataTable : SDMaintMiscTable {
            public SDSeverityDataTable() : base("SDSeverity", Base + "codeRef rowDesc orgServDeskDefnFK:d") { }
            internal SDSeverityDataTable(DataTable table) : base(table) { }
        }

        public class SDStageDataTable : SDMaintMiscTable {
            /// <summary>
            /// A stage points at four TreePresNode rows, through stageKProcFK, exitKProcFK,
            /// escKProcFK and goalKProcFK, each with a relation of its own.
            /// </summary>
            public SDStageDataTable() : base("SDStage", Base + "codeRef rowDesc orgServDeskDefnFK:d stageTranType stageKProcFK:d exitKProcFK:d escKProcFK:d escTime:i escTimeUnit:i goalKProcFK:d goalTime:i goalTimeUnit:i") { }
            internal SDStageDataTable(DataTable table) : base(table) { }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new SDStageRow(builder); }
            protected override Type GetRowType() { return typeof(SDStageRow); }
        }

        public class SDStageTranDataTable : SDMaintMiscTable {
            /// <summary>
            /// A transition names its desk and two stages; both stage columns point at SDStage.id.
            /// </summary>
            public SDStageTranDataTable() : base("SDStageTran", Base + "orgServDeskDefnFK:d fromStageFK:d toStageFK:d") { }
            internal SDStageTranDataTable(DataTable table) : base(table) { }
        }

        public class SDStatusDataTable : SDMaintMiscTable {
            public SDStatusDataTable() : base("SDStatus", Base + "codeRef rowDesc orgServDeskDefnFK:d closedFlag:f") { }
            internal SDStatusDataTable(DataTable table) : base(table) { }
        }

        public class SDSolutionTypeDataTable : SDMaintMiscTable {
            public SDSolutionTypeDataTable() : base("SDSolutionType", Base + "codeRef rowDesc orgServDeskDefnFK:d") { }
            internal SDSolutionTypeDataTable(DataTable table) : base(table) { }
        }

        public class TreePresNodeDataTable : SDMaintMiscTable {
            /// <summary>
            /// Holds the nodes that the desk's and the stages' KProc columns refer to; parentNodeFK
            /// and the other FK columns here take part in no relation of this set.
            /// </summary>
            public TreePresNodeDataTable() : base("TreePresNode", Base + "parentNodeFK:d treePresFK:d treeNodeTypeFK:d treeNodeName treeNodeObjectFK:d") { }
            internal TreePresNodeDataTable(DataTable table) : base(table) { }
        }

        public class CustomFieldListValuesDataTable : SDMaintMiscTable {
            public CustomFieldListValuesDataTable() : base("CustomFieldListValues", "id:d ref partitionId:d listValue fieldOrder:i customFieldID:d") { }
            internal CustomFieldListValuesDataTable(DataTable table) : base(table) { }
        }

        public class adminGroupDataTable : SDMaintMiscTable {
            /// <summary>
            /// Spelled without Base, so it has no id or ref column; rows are matched by
            /// adminGroupId alone.
            /// </summary>
            public adminGroupDataTable() : base("adminGroup", "adminGroupId:i adminGroupName adminGroupType partitionId:d") { }
            internal adminGroupDataTable(DataTable table) : base(table) { }
        }

        public class SDFieldPermissionDataTable : SDMaintMiscTable {
            public SDFieldPermissionDataTable() : base("SDFieldPermission", Base + "fieldType:i accessType:i codeRef fieldOrder:i sdRolePermissionFK:d customFieldFK:d") { }
            internal SDFieldPermissionDataTable(DataTable table) : base(table) { }
        }

        public class SDRolePermissionDataTable : SDMaintMiscTable {
            /// <summary>
            /// Repeats several desk columns under the same names as OrgServDeskDefn, such as
            /// editingTemplate, noteDeleteFlag and tasksFlag, but as columns of its own, set per
            /// role permission row.
            /// </summary>
            public SDRolePermissionDataTable() : base("SDRolePermission", Base + "adminGroupId:i partnerUserFK:d orgServDeskDefnFK:d editingTemplate noteDeleteFlag:f sessionTimersFlag:f tasksFlag:f workOrdersFlag:f") { }
            internal SDRolePermissionDataTable(DataTable table) : base(table) { }
        }

        public class SDEmailConfigureDataTable : SDMaintMiscTable {
            /// <summary>
            /// defaultServiceDeskFK names a desk, but no relation here uses it; a desk reaches its
            /// email configuration the other way, by sdEmailFK in the SDEmailConfigure relation.
            /// </summary>
            public SDEmailConfigureDataTable() : base("SDEmailConfigure", Base + "emailAddress hostName defaultServiceDeskFK:d") { }
            internal SDEmailConfigureDataTable(DataTable table) : base(table) { }
        }

        public class machGroupDataTable : SDMaintMiscTable {
            public machGroupDataTable() : base("machGroup", "machGroupGuid:d groupName partitionId:d") { }
            internal machGroupDataTable(DataTable table) : base(table) { }
        }

        public class partnerUserDataTable : SDMaintMiscTable {
            /// <summary>
            /// A partner user row carries only the Base columns and adminId; desks and task
            /// definitions refer to it by id.
            /// </summary>
            public partnerUserDataTable() : base("partnerUser", Base + "adminId:i") { }
            internal partnerUserDataTable(DataTable table) : base(table) { }
        }

        public class SDPoolDataTable : SDMaintMiscTable {
            /// <summary>
            /// Same column spec as the SDPool table of dsSDPool, so pool rows share column names in
            /// both sets; here only the Pool relation from the desk reaches them.
            /// </summary>
            public SDPoolDataTable() : base("SDPool", Base + "poolRef rowDesc orgServDeskDefnFK:d") { }
            internal SDPoolDataTable(DataTable table) : base(table) { }
        }

        public class sdTaskStatusDataTable : SDMaintMiscTable {
            /// <summary>
            /// A task status row has a code and its desk, and is the parent of task definitions
            /// through DefaultTaskStatus.
            /// </summary>
            public sdTaskStatusDataTable() : base("sdTaskStatus", Base + "codeRef orgServDeskDefnFK:d") { }
            internal sdTaskStatusDataTable(DataTable table) : base(table) { }
        }

        public class sdTaskDefinitionDataTable : SDMaintMiscTable {
            /// <summary>
            /// Each of the three FK columns after taskSequence has a relation from the task status,
            /// partner user and resource type tables.
            /// </summary>
            public sdTaskDefinitionDataTable() : base("sdTaskDefinition", Base + "orgServDeskDefnFK:d summary description taskSequence:i sdTaskStatusFK:d approverPartnerUserFK:d resourceTypeFK:d") { }
            internal sdTaskDefinitionDataTable(DataTable table) : base(table) { }
        }

        public class ResourceTypeDataTable : SDMaintMiscTable {
            /// <summary>
            /// Spelled without Base, with only id, ref, partitionId and rowDesc.
            /// </summary>
            public ResourceTypeDataTable() : base("ResourceType", "id:d ref partitionId:d rowDesc") { }
            internal ResourceTypeDataTable(DataTable table) : base(table) { }
        }

        /// <summary>
        /// Converts with the invariant culture, so a stored string such as "12.5" reads as 12.5
        /// under any thread culture. DBNull cannot convert and throws InvalidCastException, so test
        /// IsNull first on a column that may be empty.
        /// </summary>
        private static decimal Number(DataRow row, string column) { return Convert.ToDecimal(row[column], CultureInfo.InvariantCulture); }

        /// <summary>
        /// DBNull reads as null; any other value is cast, which requires it to be a string and
        /// throws InvalidCastException otherwise.
        /// </summary>
        private static string Text(DataRow row, string column) { return row.IsNull(column) ? null : (string)row[column]; }

        /// <summary>
        /// Stores null as DBNull.Value, so setting a string property to null and reading it back
        /// through Text gives null again.
        /// </summary>
        private static void Set(DataRow row, string column, object value) { row[column] = value ?? DBNull.Value; }

        public class OrgServDeskDefnRow : DataRow {
            internal OrgServDeskDefnRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// ID reads through Number, so it throws on DBNull; its setter stores the decimal
            /// directly, unlike the string setters, which go through Set.
            /// </summary>
            public decimal ID { get { return Number(this, "id"); } set { this["id"] = value; } }
            public string REF { get { return Text(this, "ref"); } set { Set(this, "ref", value); } }
            public string SDPREFIX { get { return Text(this, "sdPrefix"); } set { Set(this, "sdPrefix", value); } }
            public string SEQUENCENAME { get { return Text(this, "sequenceName"); } set { Set(this, "sequenceName", value); } }
            /// <summary>
            /// Read through Text although the column is declared with :f, so for this getter its
            /// stored value must be a string or DBNull.
            /// </summary>
            public string SYNCCENTRALFLAG { get { return Text(this, "syncCentralFlag"); } set { Set(this, "syncCentralFlag", value); } }
            /// <summary>The desk's categories (relation Categories).</summary>
            public SDCategoryRow[] GetSDCategoryRows() { return (SDCategoryRow[])GetChildRows(Table.DataSet.Relations["Categories"]); }
        }

        public class SDCategoryRow : DataRow {
            internal SDCategoryRow(DataRowBuilder builder) : base(builder) { }
            public decimal ID { get { return Number(this, "id"); } set { this["id"] = value; } }
            public string CODEREF { get { return Text(this, "codeRef"); } set { Set(this, "codeRef", value); } }
            /// <summary>
            /// Throws on DBNull through Number; a category without a parent must be tested with
            /// IsSDCATEGORYFKNull before this is read.
            /// </summary>
            public decimal SDCATEGORYFK { get { return Number(this, "sdCategoryFK"); } set { this["sdCategoryFK"] = value; } }
            public bool IsSDCATEGORYFKNull() { return IsNull("sdCategoryFK"); }
        }

        public class SDStageRow : DataRow {
            internal SDStageRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// orgServDeskDefnFK throws on DBNull through Number, while the three string properties
            /// below read DBNull as null.
            /// </summary>
            public decimal orgServDeskDefnFK { get { return Number(this, "orgServDeskDefnFK"); } set { this["orgServDeskDefnFK"] = value; } }
            public string stageTranType { get { return Text(this, "stageTranType"); } set { Set(this, "stageTranType", value); } }
            public string codeRef { get { return Text(this, "codeRef"); } set { Set(this, "codeRef", value); } }
            public string rowDesc { get { return Text(this, "rowDesc"); } set { Set(this, "rowDesc", value); } }
        }
    }
}

// The typed DataSet dsSDIncidents, continued: its constructor, table and relation fields, the table properties
// the other parts lack, and each table with its row class, with the columns the service desk code uses.
namespace Pridavex.Context.SDIncidents {
    using System;
    using System.Data;

    public partial class dsSDIncidents {
        /// <summary>
        /// Starts as IncludeSchema, the SchemaSerializationMode under which serializing a DataSet
        /// writes its schema together with its rows.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;
        /// <summary>
        /// Each table field below backs the public property of the same table name. That property
        /// hands the field out unchanged, with no null check and no lazy creation, so code that
        /// reads a property before its field is assigned gets null and fails on first use.
        /// </summary>
        private SDIncidentDataTable tableSDIncident;
        /// <summary>
        /// SDIncidentActivity rows carry an sdIncidentFK column plus their own category, priority,
        /// severity, solution type, stage, stage transition and status keys, so an activity row
        /// holds classification keys separate from the incident row's.
        /// </summary>
        private SDIncidentActivityDataTable tableSDIncidentActivity;
        /// <summary>
        /// SDReceipt is the one table cxSDReceipts returns from GetDataTables; its rows refer to a
        /// ticket both as sdIncidentRef text and as a decimal sdIncidentFK.
        /// </summary>
        private SDReceiptDataTable tableSDReceipt;
        /// <summary>
        /// OrgServDeskDefn holds one column per kind of classification key (sdStageFK, sdStatusFK,
        /// sdPriorityFK, sdSeverityFK, sdSolutionTypeFK, sdCategoryFK) plus defaultPolicyRuleFK.
        /// The stage, stage transition, status, priority, severity, solution type, category, pool,
        /// policy, policy association, task status and task detail tables each carry an
        /// orgServDeskDefnFK column of their own.
        /// </summary>
        private OrgServDeskDefnDataTable tableOrgServDeskDefn;
        /// <summary>
        /// Organization rows carry an orgFK key, and the Org rows it names carry a parentOrgFK of
        /// their own.
        /// </summary>
        private OrganizationDataTable tableOrganization;
        /// <summary>
        /// SDPolicy rows carry SDHoursFK, spelled with a capital S unlike the other key columns
        /// here, and an orgServDeskDefnFK.
        /// </summary>
        private SDPolicyDataTable tableSDPolicy;
        /// <summary>
        /// SDStage, SDStageTran, SDStatus, SDPriority, SDSeverity, SDSolutionType and SDCategory
        /// all key their rows by a decimal id under a primary-key constraint and all carry
        /// orgServDeskDefnFK. One DataSet can therefore hold the lookup values of several desk
        /// definitions at once, told apart by that column.
        /// </summary>
        private SDStageDataTable tableSDStage;
        private SDStageTranDataTable tableSDStageTran;
        private SDStatusDataTable tableSDStatus;
        private SDPriorityDataTable tableSDPriority;
        private SDSeverityDataTable tableSDSeverity;
        private SDSolutionTypeDataTable tableSDSolutionType;
        private SDCategoryDataTable tableSDCategory;
        /// <summary>
        /// SDIncidentActivityHours rows name both the activity (sdIncidentActivityFK) and the
        /// incident (sdIncidentFK) they belong to, with a decimal sdHoursWorked amount.
        /// </summary>
        private SDIncidentActivityHoursDataTable tableSDIncidentActivityHours;
        /// <summary>
        /// SDIncidentActivityAttach rows carry fileName and fileLocation as plain text and point at
        /// an activity and an incident the same way the hours rows do.
        /// </summary>
        private SDIncidentActivityAttachDataTable tableSDIncidentActivityAttach;
        /// <summary>
        /// SDIncidentRead rows pair an sdIncidentFK with a partnerUserFK, each row holding a
        /// one-character readFlag for that ticket and user.
        /// </summary>
        private SDIncidentReadDataTable tableSDIncidentRead;
        /// <summary>
        /// machNameTab is one of four tables built without a UniqueConstraint (machNameTab,
        /// adminGroup, userIpInfo, machGroup). They have no primary key, accept duplicate rows, and
        /// Rows.Find on any of them throws MissingPrimaryKeyException.
        /// </summary>
        private machNameTabDataTable tablemachNameTab;
        /// <summary>
        /// OrgStaff rows hold staffFullName plus decimal keys named orgFK, primaryEmailFK,
        /// primaryPhoneFK and orgStaffManagerFK.
        /// </summary>
        private OrgStaffDataTable tableOrgStaff;
        /// <summary>
        /// SDPolicyAssoc rows tie an sdPolicyFK to an organizationFK and an sdMachineGroupFK under
        /// an orgServDeskDefnFK; each of those four keys has its own null test on the row.
        /// </summary>
        private SDPolicyAssocDataTable tableSDPolicyAssoc;
        private OrgDataTable tableOrg;
        /// <summary>
        /// SDIncidentAssoc links two incidents through sdIncident1FK and sdIncident2FK. Nothing in
        /// its schema orders the pair, so a given two tickets can appear with either one in the
        /// first column.
        /// </summary>
        private SDIncidentAssocDataTable tableSDIncidentAssoc;
        /// <summary>
        /// adminGroup keys its rows by an Int32 adminGroupId rather than a decimal id.
        /// SDIncidentAdmin's adminGroupId column is Int32 too, so values move between the two
        /// without conversion.
        /// </summary>
        private adminGroupDataTable tableadminGroup;
        /// <summary>
        /// SDIncidentAdmin rows add an Int32 emailSendDelay to an adminGroupId and partnerUserFK
        /// pair.
        /// </summary>
        private SDIncidentAdminDataTable tableSDIncidentAdmin;
        /// <summary>
        /// CustomFields rows hold fieldNameRef and fieldFormat text and a decimal deskID;
        /// CustomFieldListValues rows hold listValue text and a decimal CustomFieldID.
        /// </summary>
        private CustomFieldsDataTable tableCustomFields;
        private CustomFieldListValuesDataTable tableCustomFieldListValues;
        /// <summary>
        /// SDPool rows carry poolRef text beside ref and are tied to a desk definition through
        /// orgServDeskDefnFK.
        /// </summary>
        private SDPoolDataTable tableSDPool;
        /// <summary>
        /// partnerUser rows map a decimal id to an Int32 adminId.
        /// </summary>
        private partnerUserDataTable tablepartnerUser;
        /// <summary>
        /// userIpInfo holds agentGuid with loginName and ipAddress text and has no key column of
        /// its own.
        /// </summary>
        private userIpInfoDataTable tableuserIpInfo;
        /// <summary>
        /// machGroup rows hold machGroupGuid as a decimal, not a System.Guid, with groupName text
        /// and an orgFK; machNameTab's agentGuid and machGroupGuid are decimals as well.
        /// </summary>
        private machGroupDataTable tablemachGroup;
        /// <summary>
        /// sdTaskStatus rows carry only id, ref, partitionId and orgServDeskDefnFK.
        /// </summary>
        private sdTaskStatusDataTable tablesdTaskStatus;
        /// <summary>
        /// sdTaskDetail rows hold sdIncidentFK, sdTaskStatusFK, approverPartnerUserFK,
        /// orgServDeskDefnFK and resourceTypeFK keys, an Int32 taskSequence, a decimal estHours and
        /// an Int32 percentComplete.
        /// </summary>
        private sdTaskDetailDataTable tablesdTaskDetail;
        /// <summary>
        /// sdTaskAssignee rows pair sdTaskDetailFK with assigneePartnerUserFK. The pair carries no
        /// uniqueness rule, so one task id can appear in several rows with different assignees.
        /// </summary>
        private sdTaskAssigneeDataTable tablesdTaskAssignee;
        /// <summary>
        /// ResourceType rows carry only id, ref and partitionId.
        /// </summary>
        private ResourceTypeDataTable tableResourceType;
        /// <summary>
        /// workorders has no ref column, unlike most tables here; its rows carry a text
        /// workOrderNumber.
        /// </summary>
        private workordersDataTable tableworkorders;
        /// <summary>
        /// SDEmailIncident rows hold a MessageId string, a DTStamp date and IncidentIdFK.
        /// IncidentIdFK is a string column, while the FK columns of the other tables built here are
        /// decimal.
        /// </summary>
        private SDEmailIncidentDataTable tableSDEmailIncident;
        /// <summary>
        /// Relation fields follow. The typed rows do not reach their parents through these fields.
        /// They look a relation up by name on Table.ParentRelations ("ServDeskDefn", "Status",
        /// "Hours"), so renaming a relation breaks those accessors even when its field is
        /// untouched.
        /// </summary>
        private DataRelation relationFK_OrgServDeskDefn_SDStage;
        private DataRelation relationReceipts;
        private DataRelation relationActivities;
        private DataRelation relationLastActivity;
        private DataRelation relationIncidentAssoc2;
        private DataRelation relationStatus;
        private DataRelation relationPolicy;
        private DataRelation relationOrganization;
        private DataRelation relationServDeskDefn;
        private DataRelation relationAssigneeAdminGroup;
        private DataRelation relationIncidentRead;
        private DataRelation relationCategory;
        private DataRelation relationResolutionType;
        private DataRelation relationSeverity;
        private DataRelation relationPriority;
        private DataRelation relationEditingPartnerUser;
        private DataRelation relationAssigneePartnerUser;
        private DataRelation relationSubmitterUser;
        private DataRelation relationActivities_Hours;
        private DataRelation relationAssigneePool;
        private DataRelation relationOrgStaff;
        private DataRelation relationIncidentAssoc1;
        private DataRelation relationAttachments;
        private DataRelation relationStage;
        private DataRelation relationActivityAttachments;
        private DataRelation relationHours;
        private DataRelation relationActivityEditingPartnerUser;
        private DataRelation relationPreferencePartnerUser;
        private DataRelation relationReadBy;
        private DataRelation relationPreferenceAdminGroup;
        private DataRelation relationServDeskAssocPolicies;
        private DataRelation relationServDeskAssocPoliciesPolicy;
        private DataRelation relationServDeskAssocPoliciesOrganization;
        private DataRelation relationFK_Organization_Org;
        private DataRelation relationFK_Org_OrgStaff;
        private DataRelation relationStageTran;
        private DataRelation relationFK_OrgServDeskDefn_SDStageTran;
        private DataRelation relationFK_OrgServDeskDefn_SDStatus;
        private DataRelation relationFK_OrgServDeskDefn_SDCategory;
        private DataRelation relationFK_OrgServDeskDefn_SDSolutionType;
        private DataRelation relationFK_OrgServDeskDefn_SDPool;
        private DataRelation relationFK_OrgServDeskDefn_SDSeverity;
        private DataRelation relationFK_OrgServDeskDefn_SDPriority;
        private DataRelation relationMachineGUID;
        private DataRelation relationmachNameTab_userIpInfo;
        private DataRelation relationFK_MachGroup_SDPolicyAssoc;
        private DataRelation relationMachineGroupGuid;
        private DataRelation relationFK_OrgServDeskDefn_sdTaskStatus;
        private DataRelation relationTaskStatus;
        private DataRelation relationTaskDetail;
        private DataRelation relationTaskActivity;
        private DataRelation relationTaskAssigneeUser;
        private DataRelation relationTaskAssignee;
        private DataRelation relationTaskApprover;
        private DataRelation relationOrgServDeskDefn_sdTaskDetail;
        private DataRelation relationResourceType;
        private DataRelation relationWorkOrder;
        private DataRelation relationResourceType_SDIncidentActivity;
        private DataRelation relationFK_SDEmailIncident_SDIncident;
        private DataRelation relationFK_OrgServDeskDefn_SDPolicy;

        /// <summary>
        /// Builds the schema when the DataSet is created. BeginInit and EndInit are the
        /// ISupportInitialize pair on DataSet; bracketing InitClass with them lets the DataSet hold
        /// back finishing work, such as relation and constraint setup, until EndInit runs.
        /// </summary>
        public dsSDIncidents() {
            this.BeginInit();
            this.InitClass();
            // EndInit has to come after InitClass for any held-back relations and constraints to
            // be applied. If InitClass throws, EndInit is not reached and the constructor fails
            // with that exception.
            this.EndInit();
        }

        /// <summary>
        /// Each table property returns its backing field directly, so every call yields the same
        /// DataTable instance and edits made through it land in this DataSet.
        /// </summary>
        public SDIncidentDataTable SDIncident { get { return this.tableSDIncident; } }

        public SDIncidentActivityDataTable SDIncidentActivity { get { return this.tableSDIncidentActivity; } }

        public SDReceiptDataTable SDReceipt { get { return this.tableSDReceipt; } }

        public OrgServDeskDefnDataTable OrgServDeskDefn { get { return this.tableOrgServDeskDefn; } }

        public OrganizationDataTable Organization { get { return this.tableOrganization; } }

        public SDPolicyDataTable SDPolicy { get { return this.tableSDPolicy; } }

        public SDStageDataTable SDStage { get { return this.tableSDStage; } }

        public SDStageTranDataTable SDStageTran { get { return this.tableSDStageTran; } }

        public SDStatusDataTable SDStatus { get { return this.tableSDStatus; } }

        public SDPriorityDataTable SDPriority { get { return this.tableSDPriority; } }

        public SDSeverityDataTable SDSeverity { get { return this.tableSDSeverity; } }

        public SDSolutionTypeDataTable SDSolutionType { get { return this.tableSDSolutionType; } }

        public SDCategoryDataTable SDCategory { get { return this.tableSDCategory; } }

        public SDIncidentActivityHoursDataTable SDIncidentActivityHours { get { return this.tableSDIncidentActivityHours; } }

        public SDIncidentActivityAttachDataTable SDIncidentActivityAttach { get { return this.tableSDIncidentActivityAttach; } }

        public SDIncidentReadDataTable SDIncidentRead { get { return this.tableSDIncidentRead; } }

        /// <summary>
        /// Property names keep their tables' spelling, lower-case first letter included, so
        /// machNameTab, adminGroup, partnerUser, userIpInfo, machGroup and sdTaskStatus begin in
        /// lower case.
        /// </summary>
        public machNameTabDataTable machNameTab { get { return this.tablemachNameTab; } }

        public OrgStaffDataTable OrgStaff { get { return this.tableOrgStaff; } }

        public SDPolicyAssocDataTable SDPolicyAssoc { get { return this.tableSDPolicyAssoc; } }

        public OrgDataTable Org { get { return this.tableOrg; } }

        public SDIncidentAssocDataTable SDIncidentAssoc { get { return this.tableSDIncidentAssoc; } }

        public adminGroupDataTable adminGroup { get { return this.tableadminGroup; } }

        public SDIncidentAdminDataTable SDIncidentAdmin { get { return this.tableSDIncidentAdmin; } }

        public CustomFieldsDataTable CustomFields { get { return this.tableCustomFields; } }

        public CustomFieldListValuesDataTable CustomFieldListValues { get { return this.tableCustomFieldListValues; } }

        public SDPoolDataTable SDPool { get { return this.tableSDPool; } }

        public partnerUserDataTable partnerUser { get { return this.tablepartnerUser; } }

        public userIpInfoDataTable userIpInfo { get { return this.tableuserIpInfo; } }

        public machGroupDataTable machGroup { get { return this.tablemachGroup; } }

        public sdTaskStatusDataTable sdTaskStatus { get { return this.tablesdTaskStatus; } }

        public partial class SDIncidentDataTable : TypedTableBase<SDIncidentRow> {
            /// <summary>
            /// The column fields are what the Column properties below return and what SDIncidentRow
            /// indexes with. A field that is still null makes its accessor return null, and the
            /// matching row property then passes null to the row indexer, which throws
            /// ArgumentNullException.
            /// </summary>
            private DataColumn columnid, columnref, columntranId, columneffId, columnstatus, columnhasUserData, columnincidentSequence, columnorgServDeskDefnFK, columnsdStageFK, columnsdStageTranFK, columnsdStatusFK, columnsdPriorityFK, columnsdSeverityFK, columnsdSolutionTypeFK, columnsdCategoryFK, columncreationDateTime, columnparticipantFlag, columnincidentClosedFlag, columnclosedDateTime, columnsdSummary, columnsdDesc, columnsubmitterType, columnpartnerUserFK, columnsdParticipantFK, columnsubmitterName, columnsubmitterEmailAddr, columnsubmitterPhone, columnassigneeType, columnassigneePoolFK, columnassigneeParticipantFK, columnactualCompletedDate, columnexpectedDueDate, columnactualResolutionDate, columnorganizationFK, columnorgStaffFK, columnmachineFK, columnmarkUnreadFLAG, columnsdArchieveFlag, columnsdErrorFlag, columnsdErrorMessage, columncurrentStageFK, columncurrentStageStartDateTime, columncurrentStageEscDateTime, columncurrentStageGoalDateTime, columnescProcAssignedFlag, columngoalProcAssignedFlag, columngoalExceedFlag, columnpolicyRuleFK, columnkprocEscFK, columnkprocGoalFK, columnnotificationFlag, columnchangeMask, columnincidentEditorFK, columnincidentEditDateTime, columnsusKprocEscFK, columnsusKprocGoalFK, columnsdIncidentActivityFK, columnsystemGenFlag, columndueDateTime, columnsdReceiptFK, columnciElementFK, columnsolutionNote, columncustomFields, columnmachineGroupID, columnassigneeAdminGroupId, columnassigneePartnerUserFK, columneditingpartnerUserFK, columnpromiseDateTime, columnescLevel, columnlockTime, columnlockPartnerUserFK, columnpartitionid, columnmachineGroupFK, columnstageGoalTimeRemaining, columnticketGoalTimeRemaining, columnsourceType, columnlastPublicUpdate, columnworkPerformedDateTime, columnworkOrderDetailFK, columnpreviousStageFK, columneditingTemplate, columnmerged, columnmergedResult, columninventoryAssetID;

            /// <summary>
            /// Sets TableName to SDIncident before InitClass, so the columns are built into a table
            /// that already carries the name that relations and DataSet lookups use. Every public
            /// table constructor here follows the same order: name, BeginInit, InitClass, EndInit.
            /// </summary>
            public SDIncidentDataTable() { this.TableName = "SDIncident"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            /// <summary>
            /// Takes only the name of the given table. Columns, rows and constraints are not copied
            /// and InitClass is not run, so the column fields of the new instance start out null.
            /// </summary>
            internal SDIncidentDataTable(DataTable table) { this.TableName = table.TableName; }
            /// <summary>
            /// Column accessors let callers build filters, sorts and row reads against the
            /// DataColumn objects themselves rather than name strings. They return cached fields
            /// and never look a column up by name at call time.
            /// </summary>
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn statusColumn { get { return this.columnstatus; } }
            public DataColumn hasUserDataColumn { get { return this.columnhasUserData; } }
            public DataColumn orgServDeskDefnFKColumn { get { return this.columnorgServDeskDefnFK; } }
            public DataColumn sdStageFKColumn { get { return this.columnsdStageFK; } }
            public DataColumn sdStageTranFKColumn { get { return this.columnsdStageTranFK; } }
            public DataColumn sdStatusFKColumn { get { return this.columnsdStatusFK; } }
            public DataColumn sdPriorityFKColumn { get { return this.columnsdPriorityFK; } }
            public DataColumn sdSeverityFKColumn { get { return this.columnsdSeverityFK; } }
            public DataColumn sdSolutionTypeFKColumn { get { return this.columnsdSolutionTypeFK; } }
            public DataColumn sdCategoryFKColumn { get { return this.columnsdCategoryFK; } }
            public DataColumn creationDateTimeColumn { get { return this.columncreationDateTime; } }
            public DataColumn participantFlagColumn { get { return this.columnparticipantFlag; } }
            public DataColumn incidentClosedFlagColumn { get { return this.columnincidentClosedFlag; } }
            public DataColumn closedDateTimeColumn { get { return this.columnclosedDateTime; } }
            public DataColumn sdSummaryColumn { get { return this.columnsdSummary; } }
            public DataColumn sdDescColumn { get { return this.columnsdDesc; } }
            public DataColumn submitterTypeColumn { get { return this.columnsubmitterType; } }
            public DataColumn partnerUserFKColumn { get { return this.columnpartnerUserFK; } }
            public DataColumn submitterNameColumn { get { return this.columnsubmitterName; } }
            public DataColumn submitterEmailAddrColumn { get { return this.columnsubmitterEmailAddr; } }
            public DataColumn submitterPhoneColumn { get { return this.columnsubmitterPhone; } }
            public DataColumn assigneeTypeColumn { get { return this.columnassigneeType; } }
            public DataColumn assigneePoolFKColumn { get { return this.columnassigneePoolFK; } }
            public DataColumn expectedDueDateColumn { get { return this.columnexpectedDueDate; } }
            public DataColumn actualResolutionDateColumn { get { return this.columnactualResolutionDate; } }
            public DataColumn organizationFKColumn { get { return this.columnorganizationFK; } }
            public DataColumn orgStaffFKColumn { get { return this.columnorgStaffFK; } }
            public DataColumn machineFKColumn { get { return this.columnmachineFK; } }
            public DataColumn markUnreadFLAGColumn { get { return this.columnmarkUnreadFLAG; } }
            public DataColumn sdArchieveFlagColumn { get { return this.columnsdArchieveFlag; } }
            public DataColumn currentStageFKColumn { get { return this.columncurrentStageFK; } }
            public DataColumn currentStageStartDateTimeColumn { get { return this.columncurrentStageStartDateTime; } }
            public DataColumn currentStageEscDateTimeColumn { get { return this.columncurrentStageEscDateTime; } }
            public DataColumn currentStageGoalDateTimeColumn { get { return this.columncurrentStageGoalDateTime; } }
            public DataColumn escProcAssignedFlagColumn { get { return this.columnescProcAssignedFlag; } }
            public DataColumn goalProcAssignedFlagColumn { get { return this.columngoalProcAssignedFlag; } }
            public DataColumn goalExceedFlagColumn { get { return this.columngoalExceedFlag; } }
            public DataColumn policyRuleFKColumn { get { return this.columnpolicyRuleFK; } }
            public DataColumn kprocEscFKColumn { get { return this.columnkprocEscFK; } }
            public DataColumn kprocGoalFKColumn { get { return this.columnkprocGoalFK; } }
            public DataColumn notificationFlagColumn { get { return this.columnnotificationFlag; } }
            public DataColumn changeMaskColumn { get { return this.columnchangeMask; } }
            public DataColumn incidentEditorFKColumn { get { return this.columnincidentEditorFK; } }
            public DataColumn incidentEditDateTimeColumn { get { return this.columnincidentEditDateTime; } }
            public DataColumn sdIncidentActivityFKColumn { get { return this.columnsdIncidentActivityFK; } }
            public DataColumn systemGenFlagColumn { get { return this.columnsystemGenFlag; } }
            public DataColumn solutionNoteColumn { get { return this.columnsolutionNote; } }
            public DataColumn customFieldsColumn { get { return this.columncustomFields; } }
            public DataColumn assigneeAdminGroupIdColumn { get { return this.columnassigneeAdminGroupId; } }
            public DataColumn assigneePartnerUserFKColumn { get { return this.columnassigneePartnerUserFK; } }
            public DataColumn editingpartnerUserFKColumn { get { return this.columneditingpartnerUserFK; } }
            public DataColumn promiseDateTimeColumn { get { return this.columnpromiseDateTime; } }
            public DataColumn escLevelColumn { get { return this.columnescLevel; } }
            public DataColumn lockTimeColumn { get { return this.columnlockTime; } }
            public DataColumn lockPartnerUserFKColumn { get { return this.columnlockPartnerUserFK; } }
            /// <summary>
            /// The member is partitionid with a lower-case i, unlike the partitionId of the other
            /// tables here except SDEmailIncident.
            /// </summary>
            public DataColumn partitionidColumn { get { return this.columnpartitionid; } }
            public DataColumn machineGroupFKColumn { get { return this.columnmachineGroupFK; } }
            public DataColumn stageGoalTimeRemainingColumn { get { return this.columnstageGoalTimeRemaining; } }
            public DataColumn ticketGoalTimeRemainingColumn { get { return this.columnticketGoalTimeRemaining; } }
            public DataColumn sourceTypeColumn { get { return this.columnsourceType; } }
            public DataColumn lastPublicUpdateColumn { get { return this.columnlastPublicUpdate; } }
            public DataColumn workPerformedDateTimeColumn { get { return this.columnworkPerformedDateTime; } }
            public DataColumn workOrderDetailFKColumn { get { return this.columnworkOrderDetailFK; } }
            public DataColumn previousStageFKColumn { get { return this.columnpreviousStageFK; } }
            public DataColumn mergedColumn { get { return this.columnmerged; } }
            public DataColumn inventoryAssetIDColumn { get { return this.columninventoryAssetID; } }
            /// <summary>
            /// Appends through Rows.Add. That throws ArgumentException if the row already belongs
            /// to a table, this one included, and ConstraintException while constraints are
            /// enforced if a unique key repeats.
            /// </summary>
            public void AddSDIncidentRow(SDIncidentRow row) { this.Rows.Add(row); }
            /// <summary>
            /// DataTable.Clone and Copy call CreateInstance, so this override makes a clone come
            /// back as an SDIncidentDataTable rather than a plain DataTable.
            /// </summary>
            protected override DataTable CreateInstance() { return new SDIncidentDataTable(); }
            /// <summary>
            /// The four typed events share SDIncidentRowChangeEventHandler; each handler receives
            /// the affected SDIncidentRow and the DataRowAction wrapped in an
            /// SDIncidentRowChangeEvent.
            /// </summary>
            public event SDIncidentRowChangeEventHandler SDIncidentRowChanging, SDIncidentRowChanged, SDIncidentRowDeleting, SDIncidentRowDeleted;
        }

        /// <summary>
        /// Handler signature for the SDIncident row events: the sender plus typed arguments, so a
        /// handler reads a typed row without casting.
        /// </summary>
        public delegate void SDIncidentRowChangeEventHandler(object sender, SDIncidentRowChangeEvent e);

        /// <summary>
        /// Typed counterpart of DataRowChangeEventArgs for SDIncident. It holds the row already as
        /// an SDIncidentRow together with the DataRowAction, such as Add, Change or Delete.
        /// </summary>
        public class SDIncidentRowChangeEvent : EventArgs {
            /// <summary>
            /// Both values are fixed here. The properties' setters are private, so a handler can
            /// read but not replace the row or the action.
            /// </summary>
            public SDIncidentRowChangeEvent(SDIncidentRow row, DataRowAction action) { this.Row = row; this.Action = action; }
            public SDIncidentRow Row { get; private set; }
            public DataRowAction Action { get; private set; }
        }

        public partial class SDIncidentRow : DataRow {
            /// <summary>
            /// Caches the owning table already cast to SDIncidentDataTable, so each property
            /// reaches its DataColumn through one field read instead of a cast per access.
            /// </summary>
            private SDIncidentDataTable tableSDIncident;

            /// <summary>
            /// The table passes the DataRowBuilder when it creates a row. The cast assumes that
            /// table is an SDIncidentDataTable and throws InvalidCastException for any other table
            /// type.
            /// </summary>
            internal SDIncidentRow(DataRowBuilder rb) : base(rb) { this.tableSDIncident = ((SDIncidentDataTable)(this.Table)); }
            /// <summary>
            /// Getters read through Typed&lt;T&gt;, which throws StrongTypingException on DBNull.
            /// Setters write through the row indexer, so column change events, type conversion and
            /// constraint checks apply as for any DataRow write. The id property comes with no
            /// Is...Null test.
            /// </summary>
            public decimal id { get { return Typed<decimal>(this, this.tableSDIncident.idColumn); } set { this[this.tableSDIncident.idColumn] = value; } }
            /// <summary>
            /// Named _ref because ref is a C# keyword. Text turns DBNull into an empty string, so
            /// "" here can mean a null ref or a stored empty one; only IsNull on refColumn tells
            /// the two apart.
            /// </summary>
            public string _ref { get { return Text(this, this.tableSDIncident.refColumn); } set { this[this.tableSDIncident.refColumn] = value; } }
            /// <summary>
            /// status is read by unboxing to Int32, so the column must hold an int. A stored long
            /// or decimal would throw InvalidCastException rather than convert.
            /// </summary>
            public int status { get { return Typed<int>(this, this.tableSDIncident.statusColumn); } set { this[this.tableSDIncident.statusColumn] = value; } }
            /// <summary>
            /// hasUserData reads as text with no null test; a null value comes back as an empty
            /// string.
            /// </summary>
            public string hasUserData { get { return Text(this, this.tableSDIncident.hasUserDataColumn); } set { this[this.tableSDIncident.hasUserDataColumn] = value; } }
            /// <summary>
            /// For nullable keys the getter and the null test come in pairs. With no desk set,
            /// IsorgServDeskDefnFKNull() returns true while orgServDeskDefnFK throws
            /// StrongTypingException, so test first rather than expect 0.
            /// </summary>
            public decimal orgServDeskDefnFK { get { return Typed<decimal>(this, this.tableSDIncident.orgServDeskDefnFKColumn); } set { this[this.tableSDIncident.orgServDeskDefnFKColumn] = value; } }
            public bool IsorgServDeskDefnFKNull() { return this.IsNull(this.tableSDIncident.orgServDeskDefnFKColumn); }
            /// <summary>
            /// The stage, stage transition, status, priority, severity, solution type and category
            /// keys all follow the same pattern: a decimal getter that throws on DBNull, with an
            /// Is...Null test beside it.
            /// </summary>
            public decimal sdStageFK { get { return Typed<decimal>(this, this.tableSDIncident.sdStageFKColumn); } set { this[this.tableSDIncident.sdStageFKColumn] = value; } }
            public bool IssdStageFKNull() { return this.IsNull(this.tableSDIncident.sdStageFKColumn); }
            public decimal sdStageTranFK { get { return Typed<decimal>(this, this.tableSDIncident.sdStageTranFKColumn); } set { this[this.tableSDIncident.sdStageTranFKColumn] = value; } }
            public bool IssdStageTranFKNull() { return this.IsNull(this.tableSDIncident.sdStageTranFKColumn); }
            public decimal sdStatusFK { get { return Typed<decimal>(this, this.tableSDIncident.sdStatusFKColumn); } set { this[this.tableSDIncident.sdStatusFKColumn] = value; } }
            public bool IssdStatusFKNull() { return this.IsNull(this.tableSDIncident.sdStatusFKColumn); }
            public decimal sdPriorityFK { get { return Typed<decimal>(this, this.tableSDIncident.sdPriorityFKColumn); } set { this[this.tableSDIncident.sdPriorityFKColumn] = value; } }
            public bool IssdPriorityFKNull() { return this.IsNull(this.tableSDIncident.sdPriorityFKColumn); }
            public decimal sdSeverityFK { get { return Typed<decimal>(this, this.tableSDIncident.sdSeverityFKColumn); } set { this[this.tableSDIncident.sdSeverityFKColumn] = value; } }
            public bool IssdSeverityFKNull() { return this.IsNull(this.tableSDIncident.sdSeverityFKColumn); }
            public decimal sdSolutionTypeFK { get { return Typed<decimal>(this, this.tableSDIncident.sdSolutionTypeFKColumn); } set { this[this.tableSDIncident.sdSolutionTypeFKColumn] = value; } }
            public bool IssdSolutionTypeFKNull() { return this.IsNull(this.tableSDIncident.sdSolutionTypeFKColumn); }
            public decimal sdCategoryFK { get { return Typed<decimal>(this, this.tableSDIncident.sdCategoryFKColumn); } set { this[this.tableSDIncident.sdCategoryFKColumn] = value; } }
            public bool IssdCategoryFKNull() { return this.IsNull(this.tableSDIncident.sdCategoryFKColumn); }
            /// <summary>
            /// creationDateTime throws StrongTypingException on DBNull like the decimal keys;
            /// IscreationDateTimeNull is the test for a row whose creation time was never set.
            /// </summary>
            public DateTime creationDateTime { get { return Typed<DateTime>(this, this.tableSDIncident.creationDateTimeColumn); } set { this[this.tableSDIncident.creationDateTimeColumn] = value; } }
            public bool IscreationDateTimeNull() { return this.IsNull(this.tableSDIncident.creationDateTimeColumn); }
            /// <summary>
            /// participantFlag reads as text with no null test here, so a null flag and an empty
            /// one both come back as "".
            /// </summary>
            public string participantFlag { get { return Text(this, this.tableSDIncident.participantFlagColumn); } set { this[this.tableSDIncident.participantFlagColumn] = value; } }
            /// <summary>
            /// incidentClosedFlag pairs a text getter with IsincidentClosedFlagNull. That test is
            /// the only way to tell a null flag from one set to "", because Text maps both to an
            /// empty string.
            /// </summary>
            public string incidentClosedFlag { get { return Text(this, this.tableSDIncident.incidentClosedFlagColumn); } set { this[this.tableSDIncident.incidentClosedFlagColumn] = value; } }
            public bool IsincidentClosedFlagNull() { return this.IsNull(this.tableSDIncident.incidentClosedFlagColumn); }
            /// <summary>
            /// closedDateTime throws when the column is DBNull, so check IsclosedDateTimeNull
            /// before reading.
            /// </summary>
            public DateTime closedDateTime { get { return Typed<DateTime>(this, this.tableSDIncident.closedDateTimeColumn); } set { this[this.tableSDIncident.closedDateTimeColumn] = value; } }
            public bool IsclosedDateTimeNull() { return this.IsNull(this.tableSDIncident.closedDateTimeColumn); }
            /// <summary>
            /// Writes Convert.DBNull, the same object as DBNull.Value. Afterwards
            /// IsclosedDateTimeNull returns true and closedDateTime throws until a DateTime is
            /// assigned again.
            /// </summary>
            public void SetclosedDateTimeNull() { this[this.tableSDIncident.closedDateTimeColumn] = Convert.DBNull; }
            /// <summary>
            /// sdSummary is read through Text, so a null summary comes back as "" with no separate
            /// test on the row.
            /// </summary>
            public string sdSummary { get { return Text(this, this.tableSDIncident.sdSummaryColumn); } set { this[this.tableSDIncident.sdSummaryColumn] = value; } }
            /// <summary>
            /// sdDesc pairs a text getter with IssdDescNull, which alone separates a null
            /// description from an empty one.
            /// </summary>
            public string sdDesc { get { return Text(this, this.tableSDIncident.sdDescColumn); } set { this[this.tableSDIncident.sdDescColumn] = value; } }
            public bool IssdDescNull() { return this.IsNull(this.tableSDIncident.sdDescColumn); }
            /// <summary>
            /// submitterType reads as text; DBNull reads as "".
            /// </summary>
            public string submitterType { get { return Text(this, this.tableSDIncident.submitterTypeColumn); } set { this[this.tableSDIncident.submitterTypeColumn] = value; } }
            /// <summary>
            /// partnerUserFK is a decimal key with a null test; the getter throws on DBNull.
            /// </summary>
            public decimal partnerUserFK { get { return Typed<decimal>(this, this.tableSDIncident.partnerUserFKColumn); } set { this[this.tableSDIncident.partnerUserFKColumn] = value; } }
            public bool IspartnerUserFKNull() { return this.IsNull(this.tableSDIncident.partnerUserFKColumn); }
            /// <summary>
            /// submitterName, submitterEmailAddr and submitterPhone each pair a text getter with a
            /// null test. Reading one that is null returns "" rather than throwing, unlike the
            /// decimal and date properties.
            /// </summary>
            public string submitterName { get { return Text(this, this.tableSDIncident.submitterNameColumn); } set { this[this.tableSDIncident.submitterNameColumn] = value; } }
            public bool IssubmitterNameNull() { return this.IsNull(this.tableSDIncident.submitterNameColumn); }
            public string submitterEmailAddr { get { return Text(this, this.tableSDIncident.submitterEmailAddrColumn); } set { this[this.tableSDIncident.submitterEmailAddrColumn] = value; } }
            public bool IssubmitterEmailAddrNull() { return this.IsNull(this.tableSDIncident.submitterEmailAddrColumn); }
            public string submitterPhone { get { return Text(this, this.tableSDIncident.submitterPhoneColumn); } set { this[this.tableSDIncident.submitterPhoneColumn] = value; } }
            public bool IssubmitterPhoneNull() { return this.IsNull(this.tableSDIncident.submitterPhoneColumn); }
            /// <summary>
            /// assigneeType reads as text; assigneePoolFK below is a decimal with a null test.
            /// </summary>
            public string assigneeType { get { return Text(this, this.tableSDIncident.assigneeTypeColumn); } set { this[this.tableSDIncident.assigneeTypeColumn] = value; } }
            public decimal assigneePoolFK { get { return Typed<decimal>(this, this.tableSDIncident.assigneePoolFKColumn); } set { this[this.tableSDIncident.assigneePoolFKColumn] = value; } }
            public bool IsassigneePoolFKNull() { return this.IsNull(this.tableSDIncident.assigneePoolFKColumn); }
            /// <summary>
            /// expectedDueDate and actualResolutionDate can each be tested and cleared. After
            /// SetexpectedDueDateNull, for example, expectedDueDate throws until a new date is set.
            /// </summary>
            public DateTime expectedDueDate { get { return Typed<DateTime>(this, this.tableSDIncident.expectedDueDateColumn); } set { this[this.tableSDIncident.expectedDueDateColumn] = value; } }
            public bool IsexpectedDueDateNull() { return this.IsNull(this.tableSDIncident.expectedDueDateColumn); }
            public void SetexpectedDueDateNull() { this[this.tableSDIncident.expectedDueDateColumn] = Convert.DBNull; }
            public DateTime actualResolutionDate { get { return Typed<DateTime>(this, this.tableSDIncident.actualResolutionDateColumn); } set { this[this.tableSDIncident.actualResolutionDateColumn] = value; } }
            public bool IsactualResolutionDateNull() { return this.IsNull(this.tableSDIncident.actualResolutionDateColumn); }
            public void SetactualResolutionDateNull() { this[this.tableSDIncident.actualResolutionDateColumn] = Convert.DBNull; }
            /// <summary>
            /// organizationFK, orgStaffFK and machineFK are decimal keys with null tests. The last
            /// two can also be cleared with Set...Null, after which their getters throw until
            /// reassigned.
            /// </summary>
            public decimal organizationFK { get { return Typed<decimal>(this, this.tableSDIncident.organizationFKColumn); } set { this[this.tableSDIncident.organizationFKColumn] = value; } }
            public bool IsorganizationFKNull() { return this.IsNull(this.tableSDIncident.organizationFKColumn); }
            public decimal orgStaffFK { get { return Typed<decimal>(this, this.tableSDIncident.orgStaffFKColumn); } set { this[this.tableSDIncident.orgStaffFKColumn] = value; } }
            public bool IsorgStaffFKNull() { return this.IsNull(this.tableSDIncident.orgStaffFKColumn); }
            public void SetorgStaffFKNull() { this[this.tableSDIncident.orgStaffFKColumn] = Convert.DBNull; }
            public decimal machineFK { get { return Typed<decimal>(this, this.tableSDIncident.machineFKColumn); } set { this[this.tableSDIncident.machineFKColumn] = value; } }
            public bool IsmachineFKNull() { return this.IsNull(this.tableSDIncident.machineFKColumn); }
            public void SetmachineFKNull() { this[this.tableSDIncident.machineFKColumn] = Convert.DBNull; }
            /// <summary>
            /// markUnreadFLAG and sdArchieveFlag each have a null test beside a text getter that
            /// returns "" for DBNull.
            /// </summary>
            public string markUnreadFLAG { get { return Text(this, this.tableSDIncident.markUnreadFLAGColumn); } set { this[this.tableSDIncident.markUnreadFLAGColumn] = value; } }
            public bool IsmarkUnreadFLAGNull() { return this.IsNull(this.tableSDIncident.markUnreadFLAGColumn); }
            public string sdArchieveFlag { get { return Text(this, this.tableSDIncident.sdArchieveFlagColumn); } set { this[this.tableSDIncident.sdArchieveFlagColumn] = value; } }
            public bool IssdArchieveFlagNull() { return this.IsNull(this.tableSDIncident.sdArchieveFlagColumn); }
            /// <summary>
            /// currentStageFK is a decimal key with a null test.
            /// </summary>
            public decimal currentStageFK { get { return Typed<decimal>(this, this.tableSDIncident.currentStageFKColumn); } set { this[this.tableSDIncident.currentStageFKColumn] = value; } }
            public bool IscurrentStageFKNull() { return this.IsNull(this.tableSDIncident.currentStageFKColumn); }
            /// <summary>
            /// currentStageStartDateTime comes with a null test. The escalation and goal times that
            /// follow also have Set...Null methods that store DBNull.
            /// </summary>
            public DateTime currentStageStartDateTime { get { return Typed<DateTime>(this, this.tableSDIncident.currentStageStartDateTimeColumn); } set { this[this.tableSDIncident.currentStageStartDateTimeColumn] = value; } }
            public bool IscurrentStageStartDateTimeNull() { return this.IsNull(this.tableSDIncident.currentStageStartDateTimeColumn); }
            public DateTime currentStageEscDateTime { get { return Typed<DateTime>(this, this.tableSDIncident.currentStageEscDateTimeColumn); } set { this[this.tableSDIncident.currentStageEscDateTimeColumn] = value; } }
            public bool IscurrentStageEscDateTimeNull() { return this.IsNull(this.tableSDIncident.currentStageEscDateTimeColumn); }
            public void SetcurrentStageEscDateTimeNull() { this[this.tableSDIncident.currentStageEscDateTimeColumn] = Convert.DBNull; }
            public DateTime currentStageGoalDateTime { get { return Typed<DateTime>(this, this.tableSDIncident.currentStageGoalDateTimeColumn); } set { this[this.tableSDIncident.currentStageGoalDateTimeColumn] = value; } }
            public bool IscurrentStageGoalDateTimeNull() { return this.IsNull(this.tableSDIncident.currentStageGoalDateTimeColumn); }
            public void SetcurrentStageGoalDateTimeNull() { this[this.tableSDIncident.currentStageGoalDateTimeColumn] = Convert.DBNull; }
            /// <summary>
            /// escProcAssignedFlag, goalProcAssignedFlag and goalExceedFlag are text getters with
            /// no null test; a DBNull flag reads as "".
            /// </summary>
            public string escProcAssignedFlag { get { return Text(this, this.tableSDIncident.escProcAssignedFlagColumn); } set { this[this.tableSDIncident.escProcAssignedFlagColumn] = value; } }
            public string goalProcAssignedFlag { get { return Text(this, this.tableSDIncident.goalProcAssignedFlagColumn); } set { this[this.tableSDIncident.goalProcAssignedFlagColumn] = value; } }
            public string goalExceedFlag { get { return Text(this, this.tableSDIncident.goalExceedFlagColumn); } set { this[this.tableSDIncident.goalExceedFlagColumn] = value; } }
            /// <summary>
            /// policyRuleFK, kprocEscFK and kprocGoalFK are decimal keys, each with a null test;
            /// their getters throw StrongTypingException on DBNull.
            /// </summary>
            public decimal policyRuleFK { get { return Typed<decimal>(this, this.tableSDIncident.policyRuleFKColumn); } set { this[this.tableSDIncident.policyRuleFKColumn] = value; } }
            public bool IspolicyRuleFKNull() { return this.IsNull(this.tableSDIncident.policyRuleFKColumn); }
            public decimal kprocEscFK { get { return Typed<decimal>(this, this.tableSDIncident.kprocEscFKColumn); } set { this[this.tableSDIncident.kprocEscFKColumn] = value; } }
            public bool IskprocEscFKNull() { return this.IsNull(this.tableSDIncident.kprocEscFKColumn); }
            public decimal kprocGoalFK { get { return Typed<decimal>(this, this.tableSDIncident.kprocGoalFKColumn); } set { this[this.tableSDIncident.kprocGoalFKColumn] = value; } }
            public bool IskprocGoalFKNull() { return this.IsNull(this.tableSDIncident.kprocGoalFKColumn); }
            /// <summary>
            /// notificationFlag reads as text with no null test; changeMask below is also text,
            /// paired with IschangeMaskNull.
            /// </summary>
            public string notificationFlag { get { return Text(this, this.tableSDIncident.notificationFlagColumn); } set { this[this.tableSDIncident.notificationFlagColumn] = value; } }
            public string changeMask { get { return Text(this, this.tableSDIncident.changeMaskColumn); } set { this[this.tableSDIncident.changeMaskColumn] = value; } }
            public bool IschangeMaskNull() { return this.IsNull(this.tableSDIncident.changeMaskColumn); }
            /// <summary>
            /// incidentEditorFK and incidentEditDateTime each have a null test; reading either when
            /// it is DBNull throws.
            /// </summary>
            public decimal incidentEditorFK { get { return Typed<decimal>(this, this.tableSDIncident.incidentEditorFKColumn); } set { this[this.tableSDIncident.incidentEditorFKColumn] = value; } }
            public bool IsincidentEditorFKNull() { return this.IsNull(this.tableSDIncident.incidentEditorFKColumn); }
            public DateTime incidentEditDateTime { get { return Typed<DateTime>(this, this.tableSDIncident.incidentEditDateTimeColumn); } set { this[this.tableSDIncident.incidentEditDateTimeColumn] = value; } }
            public bool IsincidentEditDateTimeNull() { return this.IsNull(this.tableSDIncident.incidentEditDateTimeColumn); }
            /// <summary>
            /// sdIncidentActivityFK is a decimal key with a null test.
            /// </summary>
            public decimal sdIncidentActivityFK { get { return Typed<decimal>(this, this.tableSDIncident.sdIncidentActivityFKColumn); } set { this[this.tableSDIncident.sdIncidentActivityFKColumn] = value; } }
            public bool IssdIncidentActivityFKNull() { return this.IsNull(this.tableSDIncident.sdIncidentActivityFKColumn); }
            /// <summary>
            /// systemGenFlag reads as text with no null test.
            /// </summary>
            public string systemGenFlag { get { return Text(this, this.tableSDIncident.systemGenFlagColumn); } set { this[this.tableSDIncident.systemGenFlagColumn] = value; } }
            /// <summary>
            /// solutionNote can be tested and cleared. Once cleared it reads as "", the same as an
            /// empty note, and IssolutionNoteNull tells the two apart.
            /// </summary>
            public string solutionNote { get { return Text(this, this.tableSDIncident.solutionNoteColumn); } set { this[this.tableSDIncident.solutionNoteColumn] = value; } }
            public bool IssolutionNoteNull() { return this.IsNull(this.tableSDIncident.solutionNoteColumn); }
            public void SetsolutionNoteNull() { this[this.tableSDIncident.solutionNoteColumn] = Convert.DBNull; }
            /// <summary>
            /// customFields is a single text column; Text returns "" for DBNull, and
            /// IscustomFieldsNull separates that from a stored empty string.
            /// </summary>
            public string customFields { get { return Text(this, this.tableSDIncident.customFieldsColumn); } set { this[this.tableSDIncident.customFieldsColumn] = value; } }
            public bool IscustomFieldsNull() { return this.IsNull(this.tableSDIncident.customFieldsColumn); }
            /// <summary>
            /// assigneePartnerUserFK and editingpartnerUserFK, with a lower-case p as named, are
            /// decimal keys with null tests.
            /// </summary>
            public decimal assigneePartnerUserFK { get { return Typed<decimal>(this, this.tableSDIncident.assigneePartnerUserFKColumn); } set { this[this.tableSDIncident.assigneePartnerUserFKColumn] = value; } }
            public bool IsassigneePartnerUserFKNull() { return this.IsNull(this.tableSDIncident.assigneePartnerUserFKColumn); }
            public decimal editingpartnerUserFK { get { return Typed<decimal>(this, this.tableSDIncident.editingpartnerUserFKColumn); } set { this[this.tableSDIncident.editingpartnerUserFKColumn] = value; } }
            public bool IseditingpartnerUserFKNull() { return this.IsNull(this.tableSDIncident.editingpartnerUserFKColumn); }
            /// <summary>
            /// promiseDateTime throws on DBNull; IspromiseDateTimeNull is its test.
            /// </summary>
            public DateTime promiseDateTime { get { return Typed<DateTime>(this, this.tableSDIncident.promiseDateTimeColumn); } set { this[this.tableSDIncident.promiseDateTimeColumn] = value; } }
            public bool IspromiseDateTimeNull() { return this.IsNull(this.tableSDIncident.promiseDateTimeColumn); }
            /// <summary>
            /// escLevel is unboxed as Int32 and can be tested and cleared. A cleared level throws
            /// on read; it does not read as 0.
            /// </summary>
            public int escLevel { get { return Typed<int>(this, this.tableSDIncident.escLevelColumn); } set { this[this.tableSDIncident.escLevelColumn] = value; } }
            public bool IsescLevelNull() { return this.IsNull(this.tableSDIncident.escLevelColumn); }
            public void SetescLevelNull() { this[this.tableSDIncident.escLevelColumn] = Convert.DBNull; }
            /// <summary>
            /// lockTime and lockPartnerUserFK can each be cleared with Set...Null. To test them
            /// before reading, the row's own IsNull(lockTimeColumn) works; the getters throw
            /// StrongTypingException once a value is DBNull.
            /// </summary>
            public DateTime lockTime { get { return Typed<DateTime>(this, this.tableSDIncident.lockTimeColumn); } set { this[this.tableSDIncident.lockTimeColumn] = value; } }
            public void SetlockTimeNull() { this[this.tableSDIncident.lockTimeColumn] = Convert.DBNull; }
            public decimal lockPartnerUserFK { get { return Typed<decimal>(this, this.tableSDIncident.lockPartnerUserFKColumn); } set { this[this.tableSDIncident.lockPartnerUserFKColumn] = value; } }
            /// <summary>
            /// Clearing lockTime and clearing lockPartnerUserFK are separate calls; clearing only
            /// one leaves the other value in place.
            /// </summary>
            public void SetlockPartnerUserFKNull() { this[this.tableSDIncident.lockPartnerUserFKColumn] = Convert.DBNull; }
            /// <summary>
            /// partitionid is read as a decimal with no null test.
            /// </summary>
            public decimal partitionid { get { return Typed<decimal>(this, this.tableSDIncident.partitionidColumn); } set { this[this.tableSDIncident.partitionidColumn] = value; } }
            /// <summary>
            /// machineGroupFK can be tested with IsmachineGroupFKNull and cleared with
            /// SetmachineGroupFKNull.
            /// </summary>
            public decimal machineGroupFK { get { return Typed<decimal>(this, this.tableSDIncident.machineGroupFKColumn); } set { this[this.tableSDIncident.machineGroupFKColumn] = value; } }
            public bool IsmachineGroupFKNull() { return this.IsNull(this.tableSDIncident.machineGroupFKColumn); }
            public void SetmachineGroupFKNull() { this[this.tableSDIncident.machineGroupFKColumn] = Convert.DBNull; }
            /// <summary>
            /// stageGoalTimeRemaining and ticketGoalTimeRemaining are Int32 values read by
            /// unboxing, and both have null tests. The ticket value can also be cleared with
            /// SetticketGoalTimeRemainingNull.
            /// </summary>
            public int stageGoalTimeRemaining { get { return Typed<int>(this, this.tableSDIncident.stageGoalTimeRemainingColumn); } set { this[this.tableSDIncident.stageGoalTimeRemainingColumn] = value; } }
            public bool IsstageGoalTimeRemainingNull() { return this.IsNull(this.tableSDIncident.stageGoalTimeRemainingColumn); }
            public int ticketGoalTimeRemaining { get { return Typed<int>(this, this.tableSDIncident.ticketGoalTimeRemainingColumn); } set { this[this.tableSDIncident.ticketGoalTimeRemainingColumn] = value; } }
            public bool IsticketGoalTimeRemainingNull() { return this.IsNull(this.tableSDIncident.ticketGoalTimeRemainingColumn); }
            public void SetticketGoalTimeRemainingNull() { this[this.tableSDIncident.ticketGoalTimeRemainingColumn] = Convert.DBNull; }
            /// <summary>
            /// sourceType reads as text and has a null test.
            /// </summary>
            public string sourceType { get { return Text(this, this.tableSDIncident.sourceTypeColumn); } set { this[this.tableSDIncident.sourceTypeColumn] = value; } }
            public bool IssourceTypeNull() { return this.IsNull(this.tableSDIncident.sourceTypeColumn); }
            /// <summary>
            /// lastPublicUpdate and workPerformedDateTime are DateTime getters that throw on
            /// DBNull, each with a null test.
            /// </summary>
            public DateTime lastPublicUpdate { get { return Typed<DateTime>(this, this.tableSDIncident.lastPublicUpdateColumn); } set { this[this.tableSDIncident.lastPublicUpdateColumn] = value; } }
            public bool IslastPublicUpdateNull() { return this.IsNull(this.tableSDIncident.lastPublicUpdateColumn); }
            public DateTime workPerformedDateTime { get { return Typed<DateTime>(this, this.tableSDIncident.workPerformedDateTimeColumn); } set { this[this.tableSDIncident.workPerformedDateTimeColumn] = value; } }
            public bool IsworkPerformedDateTimeNull() { return this.IsNull(this.tableSDIncident.workPerformedDateTimeColumn); }
            /// <summary>
            /// workOrderDetailFK and previousStageFK are decimal keys with null tests.
            /// </summary>
            public decimal workOrderDetailFK { get { return Typed<decimal>(this, this.tableSDIncident.workOrderDetailFKColumn); } set { this[this.tableSDIncident.workOrderDetailFKColumn] = value; } }
            public bool IsworkOrderDetailFKNull() { return this.IsNull(this.tableSDIncident.workOrderDetailFKColumn); }
            public decimal previousStageFK { get { return Typed<decimal>(this, this.tableSDIncident.previousStageFKColumn); } set { this[this.tableSDIncident.previousStageFKColumn] = value; } }
            public bool IspreviousStageFKNull() { return this.IsNull(this.tableSDIncident.previousStageFKColumn); }
            /// <summary>
            /// merged is a Boolean unboxed through Typed&lt;bool&gt;, so a DBNull value throws
            /// StrongTypingException rather than reading as false.
            /// </summary>
            public bool merged { get { return Typed<bool>(this, this.tableSDIncident.mergedColumn); } set { this[this.tableSDIncident.mergedColumn] = value; } }
            /// <summary>
            /// inventoryAssetID can be cleared with SetinventoryAssetIDNull; after that the getter
            /// throws until an id is assigned.
            /// </summary>
            public decimal inventoryAssetID { get { return Typed<decimal>(this, this.tableSDIncident.inventoryAssetIDColumn); } set { this[this.tableSDIncident.inventoryAssetIDColumn] = value; } }
            public void SetinventoryAssetIDNull() { this[this.tableSDIncident.inventoryAssetIDColumn] = Convert.DBNull; }

            /// <summary>
            /// Finds the desk row through the parent relation named ServDeskDefn. GetParentRow
            /// returns null when no OrgServDeskDefn row matches this row's key values, so callers
            /// must handle null.
            /// </summary>
            public OrgServDeskDefnRow OrgServDeskDefnRow {
                get { return ((OrgServDeskDefnRow)(this.GetParentRow(this.Table.ParentRelations["ServDeskDefn"]))); }
                // SetParentRow copies the given parent's key values into this row's child key
                // columns; passing null sets those columns to DBNull.
                set { this.SetParentRow(value, this.Table.ParentRelations["ServDeskDefn"]); }
            }

            /// <summary>
            /// Same pattern through the relation named Status: the getter yields the SDStatusRow
            /// whose key matches, or null when none does.
            /// </summary>
            public SDStatusRow SDStatusRow {
                get { return ((SDStatusRow)(this.GetParentRow(this.Table.ParentRelations["Status"]))); }
                set { this.SetParentRow(value, this.Table.ParentRelations["Status"]); }
            }
        }

        [Serializable()]
        public partial class SDIncidentActivityDataTable : TypedTableBase<SDIncidentActivityRow> {
            /// <summary>
            /// The column fields are filled in two ways. InitClass stores each new column as it
            /// adds it, and InitVars can later rebind them by name from the table's Columns.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columntranId, columneffId, columnstatus, columnhasUserData, columnsdIncidentFK, columnsdNote, columnincidentEditDateTime, columncreationDateTIME, columneditingPartnerUserFK, columnhiddenFlag, columnsystemFlag, columnbillable, columnoverrideRate, columnresourceTypeFK, columnsdTaskDetailFK, columnactivityTypeId, columnincidentEditorFK, columnparticipantFlag, columnsdCategoryFK, columnsdPriorityFK, columnsdSeverityFK, columnsdSolutionTypeFK, columnsdStageFK, columnsdStageTranFK, columnsdStatusFK, columnsuppressNotifyFlag;

            /// <summary>
            /// Names the table SDIncidentActivity, then builds its 29 columns and the id key inside
            /// BeginInit and EndInit.
            /// </summary>
            public SDIncidentActivityDataTable() { this.TableName = "SDIncidentActivity"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            /// <summary>
            /// Takes only the given table's name and creates no columns. InitVars then binds the
            /// fields to whatever columns this instance holds by the time it runs.
            /// </summary>
            internal SDIncidentActivityDataTable(DataTable table) { this.TableName = table.TableName; }
            /// <summary>
            /// Column accessors return the fields cached by InitClass or InitVars; nothing here
            /// looks a column up by name at call time.
            /// </summary>
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn statusColumn { get { return this.columnstatus; } }
            public DataColumn hasUserDataColumn { get { return this.columnhasUserData; } }
            public DataColumn sdIncidentFKColumn { get { return this.columnsdIncidentFK; } }
            public DataColumn sdNoteColumn { get { return this.columnsdNote; } }
            public DataColumn incidentEditDateTimeColumn { get { return this.columnincidentEditDateTime; } }
            public DataColumn creationDateTIMEColumn { get { return this.columncreationDateTIME; } }
            public DataColumn editingPartnerUserFKColumn { get { return this.columneditingPartnerUserFK; } }
            public DataColumn hiddenFlagColumn { get { return this.columnhiddenFlag; } }
            public DataColumn systemFlagColumn { get { return this.columnsystemFlag; } }
            public DataColumn billableColumn { get { return this.columnbillable; } }
            public DataColumn overrideRateColumn { get { return this.columnoverrideRate; } }
            public DataColumn resourceTypeFKColumn { get { return this.columnresourceTypeFK; } }
            public DataColumn sdTaskDetailFKColumn { get { return this.columnsdTaskDetailFK; } }
            public DataColumn activityTypeIdColumn { get { return this.columnactivityTypeId; } }
            public DataColumn incidentEditorFKColumn { get { return this.columnincidentEditorFK; } }
            public DataColumn participantFlagColumn { get { return this.columnparticipantFlag; } }
            public DataColumn sdCategoryFKColumn { get { return this.columnsdCategoryFK; } }
            public DataColumn sdPriorityFKColumn { get { return this.columnsdPriorityFK; } }
            public DataColumn sdSeverityFKColumn { get { return this.columnsdSeverityFK; } }
            public DataColumn sdSolutionTypeFKColumn { get { return this.columnsdSolutionTypeFK; } }
            public DataColumn sdStageFKColumn { get { return this.columnsdStageFK; } }
            public DataColumn sdStageTranFKColumn { get { return this.columnsdStageTranFK; } }
            public DataColumn sdStatusFKColumn { get { return this.columnsdStatusFK; } }
            public DataColumn suppressNotifyFlagColumn { get { return this.columnsuppressNotifyFlag; } }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row that already belongs to a table. While
            /// constraints are enforced, it throws ConstraintException for a second row with the
            /// same id.
            /// </summary>
            public void AddSDIncidentActivityRow(SDIncidentActivityRow row) { this.Rows.Add(row); }
            /// <summary>
            /// Lets Clone and Copy produce an SDIncidentActivityDataTable rather than a plain
            /// DataTable.
            /// </summary>
            protected override DataTable CreateInstance() { return new SDIncidentActivityDataTable(); }
            /// <summary>
            /// NewRow builds a detached row through NewRowFromBuilder below, which is why the cast
            /// to SDIncidentActivityRow holds. The row has the table's schema but is not in Rows
            /// until AddSDIncidentActivityRow is called.
            /// </summary>
            public SDIncidentActivityRow NewSDIncidentActivityRow() { return ((SDIncidentActivityRow)(this.NewRow())); }
            /// <summary>
            /// DataTable calls this whenever it creates a row, whether through NewRow, Rows.Add
            /// with values, Load or Merge, so the rows it creates are SDIncidentActivityRow
            /// instances.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new SDIncidentActivityRow(builder); }
            /// <summary>
            /// Reports the row type to DataTable, which uses it to build correctly typed row
            /// arrays, for example the array that Select returns.
            /// </summary>
            protected override Type GetRowType() { return typeof(SDIncidentActivityRow); }

            /// <summary>
            /// Rebinds each field with Columns[name]. That indexer returns null for a name the
            /// table lacks, so a schema without suppressNotifyFlag, say, leaves that field null
            /// here instead of throwing, and the failure shows up at first use.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columntranId = base.Columns["tranId"];
                this.columneffId = base.Columns["effId"];
                this.columnstatus = base.Columns["status"];
                this.columnhasUserData = base.Columns["hasUserData"];
                this.columnsdIncidentFK = base.Columns["sdIncidentFK"];
                this.columnsdNote = base.Columns["sdNote"];
                this.columnincidentEditDateTime = base.Columns["incidentEditDateTime"];
                this.columncreationDateTIME = base.Columns["creationDateTIME"];
                this.columneditingPartnerUserFK = base.Columns["editingPartnerUserFK"];
                this.columnhiddenFlag = base.Columns["hiddenFlag"];
                this.columnsystemFlag = base.Columns["systemFlag"];
                this.columnbillable = base.Columns["billable"];
                this.columnoverrideRate = base.Columns["overrideRate"];
                this.columnresourceTypeFK = base.Columns["resourceTypeFK"];
                this.columnsdTaskDetailFK = base.Columns["sdTaskDetailFK"];
                this.columnactivityTypeId = base.Columns["activityTypeId"];
                this.columnincidentEditorFK = base.Columns["incidentEditorFK"];
                this.columnparticipantFlag = base.Columns["participantFlag"];
                this.columnsdCategoryFK = base.Columns["sdCategoryFK"];
                this.columnsdPriorityFK = base.Columns["sdPriorityFK"];
                this.columnsdSeverityFK = base.Columns["sdSeverityFK"];
                this.columnsdSolutionTypeFK = base.Columns["sdSolutionTypeFK"];
                this.columnsdStageFK = base.Columns["sdStageFK"];
                this.columnsdStageTranFK = base.Columns["sdStageTranFK"];
                this.columnsdStatusFK = base.Columns["sdStatusFK"];
                this.columnsuppressNotifyFlag = base.Columns["suppressNotifyFlag"];
            }

            /// <summary>
            /// Adds the columns in a fixed order, assigning each field inside its Add call. That
            /// order is the column ordinal, which Rows.Add(object[]) and ItemArray follow, so
            /// inserting a column here shifts every later position.
            /// </summary>
            private void InitClass() {
                // id is a decimal, the same type as the sdIncidentActivityFK columns in the hours
                // and attachment tables and on SDIncidentRow.
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                base.Columns.Add(this.columntranId = new DataColumn("tranId", typeof(decimal)));
                base.Columns.Add(this.columneffId = new DataColumn("effId", typeof(decimal)));
                base.Columns.Add(this.columnstatus = new DataColumn("status", typeof(int)));
                base.Columns.Add(this.columnhasUserData = new DataColumn("hasUserData", typeof(string)));
                base.Columns.Add(this.columnsdIncidentFK = new DataColumn("sdIncidentFK", typeof(decimal)));
                // sdNote is text with no MaxLength set, so it takes notes of any length; only the
                // five one-character flags are capped below.
                base.Columns.Add(this.columnsdNote = new DataColumn("sdNote", typeof(string)));
                base.Columns.Add(this.columnincidentEditDateTime = new DataColumn("incidentEditDateTime", typeof(DateTime)));
                // The column is named creationDateTIME, with upper-case TIME, and InitVars looks
                // it up with exactly that spelling.
                base.Columns.Add(this.columncreationDateTIME = new DataColumn("creationDateTIME", typeof(DateTime)));
                base.Columns.Add(this.columneditingPartnerUserFK = new DataColumn("editingPartnerUserFK", typeof(decimal)));
                base.Columns.Add(this.columnhiddenFlag = new DataColumn("hiddenFlag", typeof(string)));
                // systemFlag is the one Boolean column here; hiddenFlag, billable,
                // participantFlag, suppressNotifyFlag and hasUserData are one-character strings.
                base.Columns.Add(this.columnsystemFlag = new DataColumn("systemFlag", typeof(bool)));
                base.Columns.Add(this.columnbillable = new DataColumn("billable", typeof(string)));
                // overrideRate is a decimal, and its row property has no null test, so reading it
                // on a row that never got a rate throws StrongTypingException.
                base.Columns.Add(this.columnoverrideRate = new DataColumn("overrideRate", typeof(decimal)));
                base.Columns.Add(this.columnresourceTypeFK = new DataColumn("resourceTypeFK", typeof(decimal)));
                base.Columns.Add(this.columnsdTaskDetailFK = new DataColumn("sdTaskDetailFK", typeof(decimal)));
                // activityTypeId is a decimal column, read on the row through Typed<decimal>.
                base.Columns.Add(this.columnactivityTypeId = new DataColumn("activityTypeId", typeof(decimal)));
                base.Columns.Add(this.columnincidentEditorFK = new DataColumn("incidentEditorFK", typeof(decimal)));
                base.Columns.Add(this.columnparticipantFlag = new DataColumn("participantFlag", typeof(string)));
                base.Columns.Add(this.columnsdCategoryFK = new DataColumn("sdCategoryFK", typeof(decimal)));
                base.Columns.Add(this.columnsdPriorityFK = new DataColumn("sdPriorityFK", typeof(decimal)));
                base.Columns.Add(this.columnsdSeverityFK = new DataColumn("sdSeverityFK", typeof(decimal)));
                base.Columns.Add(this.columnsdSolutionTypeFK = new DataColumn("sdSolutionTypeFK", typeof(decimal)));
                base.Columns.Add(this.columnsdStageFK = new DataColumn("sdStageFK", typeof(decimal)));
                base.Columns.Add(this.columnsdStageTranFK = new DataColumn("sdStageTranFK", typeof(decimal)));
                base.Columns.Add(this.columnsdStatusFK = new DataColumn("sdStatusFK", typeof(decimal)));
                base.Columns.Add(this.columnsuppressNotifyFlag = new DataColumn("suppressNotifyFlag", typeof(string)));
                // A MaxLength of 1 makes writes of longer text fail with ArgumentException:
                // hiddenFlag = "A" is stored, while hiddenFlag = "AB" throws.
                this.columnhasUserData.MaxLength = 1;
                this.columnhiddenFlag.MaxLength = 1;
                this.columnbillable.MaxLength = 1;
                this.columnparticipantFlag.MaxLength = 1;
                this.columnsuppressNotifyFlag.MaxLength = 1;
                // Passing true makes id the PrimaryKey, and id then refuses DBNull. A row added
                // without an id throws NoNullAllowedException, a second row with id 42 throws
                // ConstraintException, and Rows.Find(42) locates the row by key.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class SDIncidentActivityRow : DataRow {
            /// <summary>
            /// Owning table, cast once to SDIncidentActivityDataTable and kept for the Column
            /// lookups.
            /// </summary>
            private SDIncidentActivityDataTable tableSDIncidentActivity;

            /// <summary>
            /// The cast holds because this table's NewRowFromBuilder is what constructs these rows.
            /// </summary>
            internal SDIncidentActivityRow(DataRowBuilder rb) : base(rb) { this.tableSDIncidentActivity = ((SDIncidentActivityDataTable)(this.Table)); }
            /// <summary>
            /// id reads through Typed&lt;decimal&gt;; on a new row whose id was never set it throws
            /// StrongTypingException instead of returning 0.
            /// </summary>
            public decimal id { get { return Typed<decimal>(this, this.tableSDIncidentActivity.idColumn); } set { this[this.tableSDIncidentActivity.idColumn] = value; } }
            /// <summary>
            /// _ref stands for the ref column, ref being a C# keyword; DBNull reads as "".
            /// </summary>
            public string _ref { get { return Text(this, this.tableSDIncidentActivity.refColumn); } set { this[this.tableSDIncidentActivity.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableSDIncidentActivity.partitionIdColumn); } set { this[this.tableSDIncidentActivity.partitionIdColumn] = value; } }
            /// <summary>
            /// status is an Int32 column, unboxed as int.
            /// </summary>
            public int status { get { return Typed<int>(this, this.tableSDIncidentActivity.statusColumn); } set { this[this.tableSDIncidentActivity.statusColumn] = value; } }
            public string hasUserData { get { return Text(this, this.tableSDIncidentActivity.hasUserDataColumn); } set { this[this.tableSDIncidentActivity.hasUserDataColumn] = value; } }
            /// <summary>
            /// sdIncidentFK throws on DBNull, so IssdIncidentFKNull has to be checked first.
            /// </summary>
            public decimal sdIncidentFK { get { return Typed<decimal>(this, this.tableSDIncidentActivity.sdIncidentFKColumn); } set { this[this.tableSDIncidentActivity.sdIncidentFKColumn] = value; } }
            public bool IssdIncidentFKNull() { return this.IsNull(this.tableSDIncidentActivity.sdIncidentFKColumn); }
            /// <summary>
            /// A note that was never written reads as "" from sdNote and true from IssdNoteNull; a
            /// note set to "" reads as "" and false.
            /// </summary>
            public string sdNote { get { return Text(this, this.tableSDIncidentActivity.sdNoteColumn); } set { this[this.tableSDIncidentActivity.sdNoteColumn] = value; } }
            public bool IssdNoteNull() { return this.IsNull(this.tableSDIncidentActivity.sdNoteColumn); }
            /// <summary>
            /// incidentEditDateTime is a DateTime with a null test.
            /// </summary>
            public DateTime incidentEditDateTime { get { return Typed<DateTime>(this, this.tableSDIncidentActivity.incidentEditDateTimeColumn); } set { this[this.tableSDIncidentActivity.incidentEditDateTimeColumn] = value; } }
            public bool IsincidentEditDateTimeNull() { return this.IsNull(this.tableSDIncidentActivity.incidentEditDateTimeColumn); }
            /// <summary>
            /// Reading a DBNull creationDateTIME throws StrongTypingException with the message "The
            /// value for column 'creationDateTIME' in table 'SDIncidentActivity' is DBNull."
            /// </summary>
            public DateTime creationDateTIME { get { return Typed<DateTime>(this, this.tableSDIncidentActivity.creationDateTIMEColumn); } set { this[this.tableSDIncidentActivity.creationDateTIMEColumn] = value; } }
            public bool IscreationDateTIMENull() { return this.IsNull(this.tableSDIncidentActivity.creationDateTIMEColumn); }
            /// <summary>
            /// editingPartnerUserFK is spelled with an upper-case P here, unlike
            /// editingpartnerUserFK on SDIncidentRow; it is a decimal with a null test.
            /// </summary>
            public decimal editingPartnerUserFK { get { return Typed<decimal>(this, this.tableSDIncidentActivity.editingPartnerUserFKColumn); } set { this[this.tableSDIncidentActivity.editingPartnerUserFKColumn] = value; } }
            public bool IseditingPartnerUserFKNull() { return this.IsNull(this.tableSDIncidentActivity.editingPartnerUserFKColumn); }
            /// <summary>
            /// hiddenFlag takes one character at most because of its MaxLength; IshiddenFlagNull
            /// separates a null flag from "".
            /// </summary>
            public string hiddenFlag { get { return Text(this, this.tableSDIncidentActivity.hiddenFlagColumn); } set { this[this.tableSDIncidentActivity.hiddenFlagColumn] = value; } }
            public bool IshiddenFlagNull() { return this.IsNull(this.tableSDIncidentActivity.hiddenFlagColumn); }
            /// <summary>
            /// systemFlag unboxes a bool; on a row where it was never set it throws rather than
            /// reading as false.
            /// </summary>
            public bool systemFlag { get { return Typed<bool>(this, this.tableSDIncidentActivity.systemFlagColumn); } set { this[this.tableSDIncidentActivity.systemFlagColumn] = value; } }
            /// <summary>
            /// billable is a one-character text flag with a null test.
            /// </summary>
            public string billable { get { return Text(this, this.tableSDIncidentActivity.billableColumn); } set { this[this.tableSDIncidentActivity.billableColumn] = value; } }
            public bool IsbillableNull() { return this.IsNull(this.tableSDIncidentActivity.billableColumn); }
            /// <summary>
            /// The overrideRate getter throws on DBNull; test with IsNull(overrideRateColumn)
            /// first.
            /// </summary>
            public decimal overrideRate { get { return Typed<decimal>(this, this.tableSDIncidentActivity.overrideRateColumn); } set { this[this.tableSDIncidentActivity.overrideRateColumn] = value; } }
            /// <summary>
            /// sdTaskDetailFK is a decimal key with a null test.
            /// </summary>
            public decimal sdTaskDetailFK { get { return Typed<decimal>(this, this.tableSDIncidentActivity.sdTaskDetailFKColumn); } set { this[this.tableSDIncidentActivity.sdTaskDetailFKColumn] = value; } }
            public bool IssdTaskDetailFKNull() { return this.IsNull(this.tableSDIncidentActivity.sdTaskDetailFKColumn); }
            /// <summary>
            /// activityTypeId throws on DBNull; test with the row's IsNull(activityTypeIdColumn)
            /// first.
            /// </summary>
            public decimal activityTypeId { get { return Typed<decimal>(this, this.tableSDIncidentActivity.activityTypeIdColumn); } set { this[this.tableSDIncidentActivity.activityTypeIdColumn] = value; } }
            /// <summary>
            /// incidentEditorFK is a decimal key with a null test.
            /// </summary>
            public decimal incidentEditorFK { get { return Typed<decimal>(this, this.tableSDIncidentActivity.incidentEditorFKColumn); } set { this[this.tableSDIncidentActivity.incidentEditorFKColumn] = value; } }
            public bool IsincidentEditorFKNull() { return this.IsNull(this.tableSDIncidentActivity.incidentEditorFKColumn); }
            /// <summary>
            /// participantFlag reads as text, capped at one character by its MaxLength.
            /// </summary>
            public string participantFlag { get { return Text(this, this.tableSDIncidentActivity.participantFlagColumn); } set { this[this.tableSDIncidentActivity.participantFlagColumn] = value; } }
            /// <summary>
            /// The seven classification keys follow the incident row's pattern: for each, a decimal
            /// getter that throws on DBNull plus an Is...Null test.
            /// </summary>
            public decimal sdCategoryFK { get { return Typed<decimal>(this, this.tableSDIncidentActivity.sdCategoryFKColumn); } set { this[this.tableSDIncidentActivity.sdCategoryFKColumn] = value; } }
            public bool IssdCategoryFKNull() { return this.IsNull(this.tableSDIncidentActivity.sdCategoryFKColumn); }
            public decimal sdPriorityFK { get { return Typed<decimal>(this, this.tableSDIncidentActivity.sdPriorityFKColumn); } set { this[this.tableSDIncidentActivity.sdPriorityFKColumn] = value; } }
            public bool IssdPriorityFKNull() { return this.IsNull(this.tableSDIncidentActivity.sdPriorityFKColumn); }
            public decimal sdSeverityFK { get { return Typed<decimal>(this, this.tableSDIncidentActivity.sdSeverityFKColumn); } set { this[this.tableSDIncidentActivity.sdSeverityFKColumn] = value; } }
            public bool IssdSeverityFKNull() { return this.IsNull(this.tableSDIncidentActivity.sdSeverityFKColumn); }
            public decimal sdSolutionTypeFK { get { return Typed<decimal>(this, this.tableSDIncidentActivity.sdSolutionTypeFKColumn); } set { this[this.tableSDIncidentActivity.sdSolutionTypeFKColumn] = value; } }
            public bool IssdSolutionTypeFKNull() { return this.IsNull(this.tableSDIncidentActivity.sdSolutionTypeFKColumn); }
            public decimal sdStageFK { get { return Typed<decimal>(this, this.tableSDIncidentActivity.sdStageFKColumn); } set { this[this.tableSDIncidentActivity.sdStageFKColumn] = value; } }
            public bool IssdStageFKNull() { return this.IsNull(this.tableSDIncidentActivity.sdStageFKColumn); }
            public decimal sdStageTranFK { get { return Typed<decimal>(this, this.tableSDIncidentActivity.sdStageTranFKColumn); } set { this[this.tableSDIncidentActivity.sdStageTranFKColumn] = value; } }
            public bool IssdStageTranFKNull() { return this.IsNull(this.tableSDIncidentActivity.sdStageTranFKColumn); }
            public decimal sdStatusFK { get { return Typed<decimal>(this, this.tableSDIncidentActivity.sdStatusFKColumn); } set { this[this.tableSDIncidentActivity.sdStatusFKColumn] = value; } }
            public bool IssdStatusFKNull() { return this.IsNull(this.tableSDIncidentActivity.sdStatusFKColumn); }
            /// <summary>
            /// suppressNotifyFlag holds one character at most and has a null test; a DBNull flag
            /// reads as "".
            /// </summary>
            public string suppressNotifyFlag { get { return Text(this, this.tableSDIncidentActivity.suppressNotifyFlagColumn); } set { this[this.tableSDIncidentActivity.suppressNotifyFlagColumn] = value; } }
            public bool IssuppressNotifyFlagNull() { return this.IsNull(this.tableSDIncidentActivity.suppressNotifyFlagColumn); }
        }

        [Serializable()]
        public partial class SDReceiptDataTable : TypedTableBase<SDReceiptRow> {
            /// <summary>
            /// Ten column fields cover the typed columns. The eight text columns added by
            /// InitClass's loop have no field and are reached by name, such as row["sdSubj"], or by
            /// ordinal.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columntranId, columneffId, columnstatus, columnhasUserData, columnsdIncidentRef, columnsdIncidentFK, columnsdTimeStamp;

            /// <summary>
            /// Names the table SDReceipt, then builds its 18 columns and the id key.
            /// </summary>
            public SDReceiptDataTable() { this.TableName = "SDReceipt"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            /// <summary>
            /// Keeps only the source table's name; InitVars then binds the fields to whatever
            /// columns this instance holds by that time.
            /// </summary>
            internal SDReceiptDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn statusColumn { get { return this.columnstatus; } }
            public DataColumn hasUserDataColumn { get { return this.columnhasUserData; } }
            public DataColumn sdIncidentFKColumn { get { return this.columnsdIncidentFK; } }
            /// <summary>
            /// Rows.Add rejects a row already in a table with ArgumentException and, while
            /// constraints are enforced, a repeated id with ConstraintException.
            /// </summary>
            public void AddSDReceiptRow(SDReceiptRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new SDReceiptDataTable(); }
            /// <summary>
            /// Returns a detached new row, built through NewRowFromBuilder; it joins Rows only
            /// through AddSDReceiptRow or Rows.Add.
            /// </summary>
            public SDReceiptRow NewSDReceiptRow() { return ((SDReceiptRow)(this.NewRow())); }
            /// <summary>
            /// Makes the rows the table creates SDReceiptRow instances, which the cast in
            /// NewSDReceiptRow depends on.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new SDReceiptRow(builder); }
            /// <summary>
            /// Lets DataTable build arrays typed as SDReceiptRow, as Select does.
            /// </summary>
            protected override Type GetRowType() { return typeof(SDReceiptRow); }

            /// <summary>
            /// Rebinds the ten fields by name; Columns[name] returns null for a name the table
            /// lacks. The loop-added columns have no fields and take no part here.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columntranId = base.Columns["tranId"];
                this.columneffId = base.Columns["effId"];
                this.columnstatus = base.Columns["status"];
                this.columnhasUserData = base.Columns["hasUserData"];
                this.columnsdIncidentRef = base.Columns["sdIncidentRef"];
                this.columnsdIncidentFK = base.Columns["sdIncidentFK"];
                this.columnsdTimeStamp = base.Columns["sdTimeStamp"];
            }

            /// <summary>
            /// Column order is the ten typed columns, then the loop's eight strings in array order,
            /// so submitterName sits at ordinal 10 and assocMachineGroupID at 17.
            /// Rows.Add(object[]) and ItemArray use these positions.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                base.Columns.Add(this.columntranId = new DataColumn("tranId", typeof(decimal)));
                base.Columns.Add(this.columneffId = new DataColumn("effId", typeof(decimal)));
                base.Columns.Add(this.columnstatus = new DataColumn("status", typeof(int)));
                base.Columns.Add(this.columnhasUserData = new DataColumn("hasUserData", typeof(string)));
                // The receipt names its ticket two ways: sdIncidentRef as text, and sdIncidentFK
                // on the next line as a decimal key.
                base.Columns.Add(this.columnsdIncidentRef = new DataColumn("sdIncidentRef", typeof(string)));
                base.Columns.Add(this.columnsdIncidentFK = new DataColumn("sdIncidentFK", typeof(decimal)));
                // sdTimeStamp is stored as a DateTime.
                base.Columns.Add(this.columnsdTimeStamp = new DataColumn("sdTimeStamp", typeof(DateTime)));
                // What a duplicate check of the email readers (017 IsDuplicate) compares.
                foreach (string name in new[] { "submitterName", "submitterEmailAddr", "sdSubj", "sdSourceType", "sdSourceRef1", "sdSourceRef2", "assocMachineId", "assocMachineGroupID" })
                    base.Columns.Add(new DataColumn(name, typeof(string)));
                // Only hasUserData gets a length cap. The other text columns, the loop's eight
                // included, keep the default MaxLength of -1, meaning no limit.
                this.columnhasUserData.MaxLength = 1;
                // id becomes the primary key: a receipt added with no id throws
                // NoNullAllowedException, and a second receipt with the same id throws
                // ConstraintException.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class SDReceiptRow : DataRow {
            /// <summary>
            /// Owning table, cast once to SDReceiptDataTable.
            /// </summary>
            private SDReceiptDataTable tableSDReceipt;

            /// <summary>
            /// The cast relies on SDReceiptDataTable.NewRowFromBuilder being what constructs these
            /// rows.
            /// </summary>
            internal SDReceiptRow(DataRowBuilder rb) : base(rb) { this.tableSDReceipt = ((SDReceiptDataTable)(this.Table)); }
            /// <summary>
            /// id throws StrongTypingException on DBNull and has no null test here.
            /// </summary>
            public decimal id { get { return Typed<decimal>(this, this.tableSDReceipt.idColumn); } set { this[this.tableSDReceipt.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tableSDReceipt.refColumn); } set { this[this.tableSDReceipt.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableSDReceipt.partitionIdColumn); } set { this[this.tableSDReceipt.partitionIdColumn] = value; } }
            public int status { get { return Typed<int>(this, this.tableSDReceipt.statusColumn); } set { this[this.tableSDReceipt.statusColumn] = value; } }
            public string hasUserData { get { return Text(this, this.tableSDReceipt.hasUserDataColumn); } set { this[this.tableSDReceipt.hasUserDataColumn] = value; } }
            /// <summary>
            /// On a receipt with no sdIncidentFK set, IssdIncidentFKNull must be checked first,
            /// because the getter throws rather than returning 0.
            /// </summary>
            public decimal sdIncidentFK { get { return Typed<decimal>(this, this.tableSDReceipt.sdIncidentFKColumn); } set { this[this.tableSDReceipt.sdIncidentFKColumn] = value; } }
            public bool IssdIncidentFKNull() { return this.IsNull(this.tableSDReceipt.sdIncidentFKColumn); }
        }

        [Serializable()]
        public partial class OrgServDeskDefnDataTable : TypedTableBase<OrgServDeskDefnRow> {
            /// <summary>
            /// Each field is set by InitClass when the table is built, or by InitVars when the
            /// fields are rebound.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columnrowDesc, columnsequenceName, columnsdPrefix, columnsdStageFK, columnsdStatusFK, columnsdPriorityFK, columnsdSeverityFK, columnsdSolutionTypeFK, columnsdCategoryFK, columndefaultPolicyRuleFK, columntimeZone, columnautoInsertNoteFlag, columnautoHiddenNoteFlag, columndefaultGoalKprocFK, columngoalTime, columngoalTimeUnit, columnemailDisplayName, columnsdProcedureTZName, columnsdProcedureAutoDST, columneditingTemplate, columnpartnerUserFK;

            /// <summary>
            /// Names the table OrgServDeskDefn, then builds its 24 columns and the id key.
            /// </summary>
            public OrgServDeskDefnDataTable() { this.TableName = "OrgServDeskDefn"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            /// <summary>
            /// Keeps only the source table's name; no columns are created until InitClass or some
            /// other schema work adds them.
            /// </summary>
            internal OrgServDeskDefnDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn sequenceNameColumn { get { return this.columnsequenceName; } }
            public DataColumn sdPrefixColumn { get { return this.columnsdPrefix; } }
            public DataColumn sdStageFKColumn { get { return this.columnsdStageFK; } }
            public DataColumn sdStatusFKColumn { get { return this.columnsdStatusFK; } }
            public DataColumn sdPriorityFKColumn { get { return this.columnsdPriorityFK; } }
            public DataColumn sdSeverityFKColumn { get { return this.columnsdSeverityFK; } }
            public DataColumn sdSolutionTypeFKColumn { get { return this.columnsdSolutionTypeFK; } }
            public DataColumn sdCategoryFKColumn { get { return this.columnsdCategoryFK; } }
            public DataColumn defaultPolicyRuleFKColumn { get { return this.columndefaultPolicyRuleFK; } }
            public DataColumn autoInsertNoteFlagColumn { get { return this.columnautoInsertNoteFlag; } }
            public DataColumn autoHiddenNoteFlagColumn { get { return this.columnautoHiddenNoteFlag; } }
            public DataColumn defaultGoalKprocFKColumn { get { return this.columndefaultGoalKprocFK; } }
            public DataColumn goalTimeColumn { get { return this.columngoalTime; } }
            public DataColumn goalTimeUnitColumn { get { return this.columngoalTimeUnit; } }
            public DataColumn emailDisplayNameColumn { get { return this.columnemailDisplayName; } }
            public DataColumn sdProcedureTZNameColumn { get { return this.columnsdProcedureTZName; } }
            public DataColumn sdProcedureAutoDSTColumn { get { return this.columnsdProcedureAutoDST; } }
            public DataColumn partnerUserFKColumn { get { return this.columnpartnerUserFK; } }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row already in a table and, while
            /// constraints are enforced, ConstraintException for a repeated id.
            /// </summary>
            public void AddOrgServDeskDefnRow(OrgServDeskDefnRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new OrgServDeskDefnDataTable(); }
            /// <summary>
            /// Detached row built through NewRowFromBuilder; it is not in Rows until
            /// AddOrgServDeskDefnRow is called.
            /// </summary>
            public OrgServDeskDefnRow NewOrgServDeskDefnRow() { return ((OrgServDeskDefnRow)(this.NewRow())); }
            /// <summary>
            /// Makes the rows this table creates OrgServDeskDefnRow instances.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new OrgServDeskDefnRow(builder); }
            protected override Type GetRowType() { return typeof(OrgServDeskDefnRow); }

            /// <summary>
            /// Rebinds all 24 fields by name; any name the table lacks leaves its field null.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columnrowDesc = base.Columns["rowDesc"];
                this.columnsequenceName = base.Columns["sequenceName"];
                this.columnsdPrefix = base.Columns["sdPrefix"];
                this.columnsdStageFK = base.Columns["sdStageFK"];
                this.columnsdStatusFK = base.Columns["sdStatusFK"];
                this.columnsdPriorityFK = base.Columns["sdPriorityFK"];
                this.columnsdSeverityFK = base.Columns["sdSeverityFK"];
                this.columnsdSolutionTypeFK = base.Columns["sdSolutionTypeFK"];
                this.columnsdCategoryFK = base.Columns["sdCategoryFK"];
                this.columndefaultPolicyRuleFK = base.Columns["defaultPolicyRuleFK"];
                this.columntimeZone = base.Columns["timeZone"];
                this.columnautoInsertNoteFlag = base.Columns["autoInsertNoteFlag"];
                this.columnautoHiddenNoteFlag = base.Columns["autoHiddenNoteFlag"];
                this.columndefaultGoalKprocFK = base.Columns["defaultGoalKprocFK"];
                this.columngoalTime = base.Columns["goalTime"];
                this.columngoalTimeUnit = base.Columns["goalTimeUnit"];
                this.columnemailDisplayName = base.Columns["emailDisplayName"];
                this.columnsdProcedureTZName = base.Columns["sdProcedureTZName"];
                this.columnsdProcedureAutoDST = base.Columns["sdProcedureAutoDST"];
                this.columneditingTemplate = base.Columns["editingTemplate"];
                this.columnpartnerUserFK = base.Columns["partnerUserFK"];
            }

            /// <summary>
            /// Adds the columns in a fixed order. The six classification keys and
            /// defaultPolicyRuleFK sit at ordinals 6 through 12, right after sdPrefix.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                base.Columns.Add(this.columnrowDesc = new DataColumn("rowDesc", typeof(string)));
                base.Columns.Add(this.columnsequenceName = new DataColumn("sequenceName", typeof(string)));
                base.Columns.Add(this.columnsdPrefix = new DataColumn("sdPrefix", typeof(string)));
                base.Columns.Add(this.columnsdStageFK = new DataColumn("sdStageFK", typeof(decimal)));
                base.Columns.Add(this.columnsdStatusFK = new DataColumn("sdStatusFK", typeof(decimal)));
                base.Columns.Add(this.columnsdPriorityFK = new DataColumn("sdPriorityFK", typeof(decimal)));
                base.Columns.Add(this.columnsdSeverityFK = new DataColumn("sdSeverityFK", typeof(decimal)));
                base.Columns.Add(this.columnsdSolutionTypeFK = new DataColumn("sdSolutionTypeFK", typeof(decimal)));
                base.Columns.Add(this.columnsdCategoryFK = new DataColumn("sdCategoryFK", typeof(decimal)));
                base.Columns.Add(this.columndefaultPolicyRuleFK = new DataColumn("defaultPolicyRuleFK", typeof(decimal)));
                // timeZone is text, with no length cap.
                base.Columns.Add(this.columntimeZone = new DataColumn("timeZone", typeof(string)));
                base.Columns.Add(this.columnautoInsertNoteFlag = new DataColumn("autoInsertNoteFlag", typeof(string)));
                base.Columns.Add(this.columnautoHiddenNoteFlag = new DataColumn("autoHiddenNoteFlag", typeof(string)));
                base.Columns.Add(this.columndefaultGoalKprocFK = new DataColumn("defaultGoalKprocFK", typeof(decimal)));
                // goalTime and goalTimeUnit are separate Int32 columns, unboxed as int by the row
                // properties.
                base.Columns.Add(this.columngoalTime = new DataColumn("goalTime", typeof(int)));
                base.Columns.Add(this.columngoalTimeUnit = new DataColumn("goalTimeUnit", typeof(int)));
                base.Columns.Add(this.columnemailDisplayName = new DataColumn("emailDisplayName", typeof(string)));
                base.Columns.Add(this.columnsdProcedureTZName = new DataColumn("sdProcedureTZName", typeof(string)));
                base.Columns.Add(this.columnsdProcedureAutoDST = new DataColumn("sdProcedureAutoDST", typeof(string)));
                base.Columns.Add(this.columneditingTemplate = new DataColumn("editingTemplate", typeof(string)));
                base.Columns.Add(this.columnpartnerUserFK = new DataColumn("partnerUserFK", typeof(decimal)));
                // The two auto note flags are capped at one character; a longer value throws
                // ArgumentException on write.
                this.columnautoInsertNoteFlag.MaxLength = 1;
                this.columnautoHiddenNoteFlag.MaxLength = 1;
                // id becomes the primary key, so Rows.Find(deskId) returns the matching
                // definition, or null when none has that id.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class OrgServDeskDefnRow : DataRow {
            /// <summary>
            /// Owning table, cast once to OrgServDeskDefnDataTable.
            /// </summary>
            private OrgServDeskDefnDataTable tableOrgServDeskDefn;

            /// <summary>
            /// The cast holds because OrgServDeskDefnDataTable.NewRowFromBuilder is what builds
            /// these rows.
            /// </summary>
            internal OrgServDeskDefnRow(DataRowBuilder rb) : base(rb) { this.tableOrgServDeskDefn = ((OrgServDeskDefnDataTable)(this.Table)); }
            /// <summary>
            /// id is a decimal with no null test; it throws on DBNull.
            /// </summary>
            public decimal id { get { return Typed<decimal>(this, this.tableOrgServDeskDefn.idColumn); } set { this[this.tableOrgServDeskDefn.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tableOrgServDeskDefn.refColumn); } set { this[this.tableOrgServDeskDefn.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableOrgServDeskDefn.partitionIdColumn); } set { this[this.tableOrgServDeskDefn.partitionIdColumn] = value; } }
            /// <summary>
            /// sequenceName and sdPrefix are text with null tests; "" from either getter can mean
            /// null or a stored empty string.
            /// </summary>
            public string sequenceName { get { return Text(this, this.tableOrgServDeskDefn.sequenceNameColumn); } set { this[this.tableOrgServDeskDefn.sequenceNameColumn] = value; } }
            public bool IssequenceNameNull() { return this.IsNull(this.tableOrgServDeskDefn.sequenceNameColumn); }
            public string sdPrefix { get { return Text(this, this.tableOrgServDeskDefn.sdPrefixColumn); } set { this[this.tableOrgServDeskDefn.sdPrefixColumn] = value; } }
            public bool IssdPrefixNull() { return this.IsNull(this.tableOrgServDeskDefn.sdPrefixColumn); }
            /// <summary>
            /// The six classification keys each pair a decimal getter that throws on DBNull with an
            /// Is...Null test.
            /// </summary>
            public decimal sdStageFK { get { return Typed<decimal>(this, this.tableOrgServDeskDefn.sdStageFKColumn); } set { this[this.tableOrgServDeskDefn.sdStageFKColumn] = value; } }
            public bool IssdStageFKNull() { return this.IsNull(this.tableOrgServDeskDefn.sdStageFKColumn); }
            public decimal sdStatusFK { get { return Typed<decimal>(this, this.tableOrgServDeskDefn.sdStatusFKColumn); } set { this[this.tableOrgServDeskDefn.sdStatusFKColumn] = value; } }
            public bool IssdStatusFKNull() { return this.IsNull(this.tableOrgServDeskDefn.sdStatusFKColumn); }
            public decimal sdPriorityFK { get { return Typed<decimal>(this, this.tableOrgServDeskDefn.sdPriorityFKColumn); } set { this[this.tableOrgServDeskDefn.sdPriorityFKColumn] = value; } }
            public bool IssdPriorityFKNull() { return this.IsNull(this.tableOrgServDeskDefn.sdPriorityFKColumn); }
            public decimal sdSeverityFK { get { return Typed<decimal>(this, this.tableOrgServDeskDefn.sdSeverityFKColumn); } set { this[this.tableOrgServDeskDefn.sdSeverityFKColumn] = value; } }
            public bool IssdSeverityFKNull() { return this.IsNull(this.tableOrgServDeskDefn.sdSeverityFKColumn); }
            public decimal sdSolutionTypeFK { get { return Typed<decimal>(this, this.tableOrgServDeskDefn.sdSolutionTypeFKColumn); } set { this[this.tableOrgServDeskDefn.sdSolutionTypeFKColumn] = value; } }
            public bool IssdSolutionTypeFKNull() { return this.IsNull(this.tableOrgServDeskDefn.sdSolutionTypeFKColumn); }
            public decimal sdCategoryFK { get { return Typed<decimal>(this, this.tableOrgServDeskDefn.sdCategoryFKColumn); } set { this[this.tableOrgServDeskDefn.sdCategoryFKColumn] = value; } }
            public bool IssdCategoryFKNull() { return this.IsNull(this.tableOrgServDeskDefn.sdCategoryFKColumn); }
            /// <summary>
            /// defaultPolicyRuleFK is a decimal with a null test.
            /// </summary>
            public decimal defaultPolicyRuleFK { get { return Typed<decimal>(this, this.tableOrgServDeskDefn.defaultPolicyRuleFKColumn); } set { this[this.tableOrgServDeskDefn.defaultPolicyRuleFKColumn] = value; } }
            public bool IsdefaultPolicyRuleFKNull() { return this.IsNull(this.tableOrgServDeskDefn.defaultPolicyRuleFKColumn); }
            /// <summary>
            /// autoInsertNoteFlag and autoHiddenNoteFlag read as text with no null test; DBNull
            /// reads as "".
            /// </summary>
            public string autoInsertNoteFlag { get { return Text(this, this.tableOrgServDeskDefn.autoInsertNoteFlagColumn); } set { this[this.tableOrgServDeskDefn.autoInsertNoteFlagColumn] = value; } }
            public string autoHiddenNoteFlag { get { return Text(this, this.tableOrgServDeskDefn.autoHiddenNoteFlagColumn); } set { this[this.tableOrgServDeskDefn.autoHiddenNoteFlagColumn] = value; } }
            /// <summary>
            /// defaultGoalKprocFK is a decimal with a null test.
            /// </summary>
            public decimal defaultGoalKprocFK { get { return Typed<decimal>(this, this.tableOrgServDeskDefn.defaultGoalKprocFKColumn); } set { this[this.tableOrgServDeskDefn.defaultGoalKprocFKColumn] = value; } }
            public bool IsdefaultGoalKprocFKNull() { return this.IsNull(this.tableOrgServDeskDefn.defaultGoalKprocFKColumn); }
            /// <summary>
            /// goalTime and goalTimeUnit unbox as int, and each has a null test; reading one that
            /// is DBNull throws.
            /// </summary>
            public int goalTime { get { return Typed<int>(this, this.tableOrgServDeskDefn.goalTimeColumn); } set { this[this.tableOrgServDeskDefn.goalTimeColumn] = value; } }
            public bool IsgoalTimeNull() { return this.IsNull(this.tableOrgServDeskDefn.goalTimeColumn); }
            public int goalTimeUnit { get { return Typed<int>(this, this.tableOrgServDeskDefn.goalTimeUnitColumn); } set { this[this.tableOrgServDeskDefn.goalTimeUnitColumn] = value; } }
            public bool IsgoalTimeUnitNull() { return this.IsNull(this.tableOrgServDeskDefn.goalTimeUnitColumn); }
            /// <summary>
            /// emailDisplayName, sdProcedureTZName and sdProcedureAutoDST read as text with no null
            /// test; DBNull reads as "".
            /// </summary>
            public string emailDisplayName { get { return Text(this, this.tableOrgServDeskDefn.emailDisplayNameColumn); } set { this[this.tableOrgServDeskDefn.emailDisplayNameColumn] = value; } }
            public string sdProcedureTZName { get { return Text(this, this.tableOrgServDeskDefn.sdProcedureTZNameColumn); } set { this[this.tableOrgServDeskDefn.sdProcedureTZNameColumn] = value; } }
            public string sdProcedureAutoDST { get { return Text(this, this.tableOrgServDeskDefn.sdProcedureAutoDSTColumn); } set { this[this.tableOrgServDeskDefn.sdProcedureAutoDSTColumn] = value; } }
            /// <summary>
            /// partnerUserFK is a decimal with a null test.
            /// </summary>
            public decimal partnerUserFK { get { return Typed<decimal>(this, this.tableOrgServDeskDefn.partnerUserFKColumn); } set { this[this.tableOrgServDeskDefn.partnerUserFKColumn] = value; } }
            public bool IspartnerUserFKNull() { return this.IsNull(this.tableOrgServDeskDefn.partnerUserFKColumn); }
        }

        [Serializable()]
        public partial class OrganizationDataTable : TypedTableBase<OrganizationRow> {
            /// <summary>
            /// Four columns: id, ref, partitionId and orgFK.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columnorgFK;

            /// <summary>
            /// Names the table Organization and builds its four columns and id key.
            /// </summary>
            public OrganizationDataTable() { this.TableName = "Organization"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal OrganizationDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn orgFKColumn { get { return this.columnorgFK; } }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row already in a table and
            /// ConstraintException for a repeated id while constraints are enforced.
            /// </summary>
            public void AddOrganizationRow(OrganizationRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new OrganizationDataTable(); }
            /// <summary>
            /// Detached row; it joins the table only through AddOrganizationRow or Rows.Add.
            /// </summary>
            public OrganizationRow NewOrganizationRow() { return ((OrganizationRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new OrganizationRow(builder); }
            protected override Type GetRowType() { return typeof(OrganizationRow); }

            /// <summary>
            /// Rebinds the four fields by name; an absent name leaves its field null.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columnorgFK = base.Columns["orgFK"];
            }

            /// <summary>
            /// Adds id, ref, partitionId and orgFK in that order.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                base.Columns.Add(this.columnorgFK = new DataColumn("orgFK", typeof(decimal)));
                // id becomes the primary key, so it refuses DBNull and duplicates.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class OrganizationRow : DataRow {
            /// <summary>
            /// Owning table, cast once to OrganizationDataTable.
            /// </summary>
            private OrganizationDataTable tableOrganization;

            internal OrganizationRow(DataRowBuilder rb) : base(rb) { this.tableOrganization = ((OrganizationDataTable)(this.Table)); }
            public decimal id { get { return Typed<decimal>(this, this.tableOrganization.idColumn); } set { this[this.tableOrganization.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tableOrganization.refColumn); } set { this[this.tableOrganization.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableOrganization.partitionIdColumn); } set { this[this.tableOrganization.partitionIdColumn] = value; } }
            /// <summary>
            /// orgFK has no null test and throws on DBNull; check IsNull(orgFKColumn) first when
            /// the key may be missing.
            /// </summary>
            public decimal orgFK { get { return Typed<decimal>(this, this.tableOrganization.orgFKColumn); } set { this[this.tableOrganization.orgFKColumn] = value; } }
        }

        [Serializable()]
        public partial class SDPolicyDataTable : TypedTableBase<SDPolicyRow> {
            /// <summary>
            /// Five columns: id, ref, partitionId, SDHoursFK and orgServDeskDefnFK.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columnSDHoursFK, columnorgServDeskDefnFK;

            /// <summary>
            /// Names the table SDPolicy and builds its five columns and id key.
            /// </summary>
            public SDPolicyDataTable() { this.TableName = "SDPolicy"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal SDPolicyDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn SDHoursFKColumn { get { return this.columnSDHoursFK; } }
            public DataColumn orgServDeskDefnFKColumn { get { return this.columnorgServDeskDefnFK; } }
            public void AddSDPolicyRow(SDPolicyRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new SDPolicyDataTable(); }
            public SDPolicyRow NewSDPolicyRow() { return ((SDPolicyRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new SDPolicyRow(builder); }
            protected override Type GetRowType() { return typeof(SDPolicyRow); }

            /// <summary>
            /// Rebinds the five fields by name; the lookup for SDHoursFK uses the capital-S
            /// spelling.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columnSDHoursFK = base.Columns["SDHoursFK"];
                this.columnorgServDeskDefnFK = base.Columns["orgServDeskDefnFK"];
            }

            /// <summary>
            /// Adds the five columns in order; SDHoursFK and orgServDeskDefnFK are decimals.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                base.Columns.Add(this.columnSDHoursFK = new DataColumn("SDHoursFK", typeof(decimal)));
                base.Columns.Add(this.columnorgServDeskDefnFK = new DataColumn("orgServDeskDefnFK", typeof(decimal)));
                // id becomes the primary key: no DBNull and no duplicates.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class SDPolicyRow : DataRow {
            private SDPolicyDataTable tableSDPolicy;

            /// <summary>
            /// Owning table, cast once to SDPolicyDataTable.
            /// </summary>
            internal SDPolicyRow(DataRowBuilder rb) : base(rb) { this.tableSDPolicy = ((SDPolicyDataTable)(this.Table)); }
            public decimal id { get { return Typed<decimal>(this, this.tableSDPolicy.idColumn); } set { this[this.tableSDPolicy.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tableSDPolicy.refColumn); } set { this[this.tableSDPolicy.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableSDPolicy.partitionIdColumn); } set { this[this.tableSDPolicy.partitionIdColumn] = value; } }
            /// <summary>
            /// SDHoursFK has no null test and throws on DBNull.
            /// </summary>
            public decimal SDHoursFK { get { return Typed<decimal>(this, this.tableSDPolicy.SDHoursFKColumn); } set { this[this.tableSDPolicy.SDHoursFKColumn] = value; } }
            /// <summary>
            /// orgServDeskDefnFK is a decimal with a null test.
            /// </summary>
            public decimal orgServDeskDefnFK { get { return Typed<decimal>(this, this.tableSDPolicy.orgServDeskDefnFKColumn); } set { this[this.tableSDPolicy.orgServDeskDefnFKColumn] = value; } }
            public bool IsorgServDeskDefnFKNull() { return this.IsNull(this.tableSDPolicy.orgServDeskDefnFKColumn); }
        }

        [Serializable()]
        public partial class SDStageDataTable : TypedTableBase<SDStageRow> {
            /// <summary>
            /// Fifteen column fields. codeRef and rowDesc are bound by InitVars like the rest.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columncodeRef, columnrowDesc, columnorgServDeskDefnFK, columnstageTranType, columnstageKProcFK, columnexitKProcFK, columnescKProcFK, columnescTime, columnescTimeUnit, columngoalKProcFK, columngoalTime, columngoalTimeUnit;

            /// <summary>
            /// Names the table SDStage and builds its 15 columns and id key.
            /// </summary>
            public SDStageDataTable() { this.TableName = "SDStage"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            /// <summary>
            /// Keeps only the given table's name; InitVars binds the fields to whatever columns
            /// exist by then.
            /// </summary>
            internal SDStageDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn orgServDeskDefnFKColumn { get { return this.columnorgServDeskDefnFK; } }
            public DataColumn stageTranTypeColumn { get { return this.columnstageTranType; } }
            public DataColumn stageKProcFKColumn { get { return this.columnstageKProcFK; } }
            public DataColumn exitKProcFKColumn { get { return this.columnexitKProcFK; } }
            public DataColumn escKProcFKColumn { get { return this.columnescKProcFK; } }
            public DataColumn escTimeColumn { get { return this.columnescTime; } }
            public DataColumn escTimeUnitColumn { get { return this.columnescTimeUnit; } }
            public DataColumn goalKProcFKColumn { get { return this.columngoalKProcFK; } }
            public DataColumn goalTimeColumn { get { return this.columngoalTime; } }
            public DataColumn goalTimeUnitColumn { get { return this.columngoalTimeUnit; } }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row already in a table and
            /// ConstraintException for a repeated id while constraints are enforced.
            /// </summary>
            public void AddSDStageRow(SDStageRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new SDStageDataTable(); }
            /// <summary>
            /// Detached row built through NewRowFromBuilder.
            /// </summary>
            public SDStageRow NewSDStageRow() { return ((SDStageRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new SDStageRow(builder); }
            protected override Type GetRowType() { return typeof(SDStageRow); }

            /// <summary>
            /// Rebinds the fifteen fields by name; Columns[name] returns null for a name the table
            /// lacks.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columncodeRef = base.Columns["codeRef"];
                this.columnrowDesc = base.Columns["rowDesc"];
                this.columnorgServDeskDefnFK = base.Columns["orgServDeskDefnFK"];
                this.columnstageTranType = base.Columns["stageTranType"];
                this.columnstageKProcFK = base.Columns["stageKProcFK"];
                this.columnexitKProcFK = base.Columns["exitKProcFK"];
                this.columnescKProcFK = base.Columns["escKProcFK"];
                this.columnescTime = base.Columns["escTime"];
                this.columnescTimeUnit = base.Columns["escTimeUnit"];
                this.columngoalKProcFK = base.Columns["goalKProcFK"];
                this.columngoalTime = base.Columns["goalTime"];
                this.columngoalTimeUnit = base.Columns["goalTimeUnit"];
            }

            /// <summary>
            /// Adds the stage columns in order: identity first, then the desk key, stageTranType,
            /// three procedure keys, and the escalation and goal time pairs.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                base.Columns.Add(this.columncodeRef = new DataColumn("codeRef", typeof(string)));
                base.Columns.Add(this.columnrowDesc = new DataColumn("rowDesc", typeof(string)));
                base.Columns.Add(this.columnorgServDeskDefnFK = new DataColumn("orgServDeskDefnFK", typeof(decimal)));
                // stageTranType is text with no length cap.
                base.Columns.Add(this.columnstageTranType = new DataColumn("stageTranType", typeof(string)));
                // stageKProcFK, exitKProcFK and escKProcFK are decimal keys; goalKProcFK follows
                // after the escalation time pair.
                base.Columns.Add(this.columnstageKProcFK = new DataColumn("stageKProcFK", typeof(decimal)));
                base.Columns.Add(this.columnexitKProcFK = new DataColumn("exitKProcFK", typeof(decimal)));
                base.Columns.Add(this.columnescKProcFK = new DataColumn("escKProcFK", typeof(decimal)));
                // escTime and escTimeUnit are separate Int32 columns, as are goalTime and
                // goalTimeUnit below.
                base.Columns.Add(this.columnescTime = new DataColumn("escTime", typeof(int)));
                base.Columns.Add(this.columnescTimeUnit = new DataColumn("escTimeUnit", typeof(int)));
                base.Columns.Add(this.columngoalKProcFK = new DataColumn("goalKProcFK", typeof(decimal)));
                base.Columns.Add(this.columngoalTime = new DataColumn("goalTime", typeof(int)));
                base.Columns.Add(this.columngoalTimeUnit = new DataColumn("goalTimeUnit", typeof(int)));
                // id becomes the primary key: no DBNull and no duplicates.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class SDStageRow : DataRow {
            /// <summary>
            /// Owning table, cast once to SDStageDataTable.
            /// </summary>
            private SDStageDataTable tableSDStage;

            internal SDStageRow(DataRowBuilder rb) : base(rb) { this.tableSDStage = ((SDStageDataTable)(this.Table)); }
            public decimal id { get { return Typed<decimal>(this, this.tableSDStage.idColumn); } set { this[this.tableSDStage.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tableSDStage.refColumn); } set { this[this.tableSDStage.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableSDStage.partitionIdColumn); } set { this[this.tableSDStage.partitionIdColumn] = value; } }
            public decimal orgServDeskDefnFK { get { return Typed<decimal>(this, this.tableSDStage.orgServDeskDefnFKColumn); } set { this[this.tableSDStage.orgServDeskDefnFKColumn] = value; } }
            public bool IsorgServDeskDefnFKNull() { return this.IsNull(this.tableSDStage.orgServDeskDefnFKColumn); }
            /// <summary>
            /// stageTranType reads as text with a null test; DBNull reads as "".
            /// </summary>
            public string stageTranType { get { return Text(this, this.tableSDStage.stageTranTypeColumn); } set { this[this.tableSDStage.stageTranTypeColumn] = value; } }
            public bool IsstageTranTypeNull() { return this.IsNull(this.tableSDStage.stageTranTypeColumn); }
            /// <summary>
            /// stageKProcFK, exitKProcFK, escKProcFK and goalKProcFK each pair a decimal getter
            /// that throws on DBNull with a null test.
            /// </summary>
            public decimal stageKProcFK { get { return Typed<decimal>(this, this.tableSDStage.stageKProcFKColumn); } set { this[this.tableSDStage.stageKProcFKColumn] = value; } }
            public bool IsstageKProcFKNull() { return this.IsNull(this.tableSDStage.stageKProcFKColumn); }
            public decimal exitKProcFK { get { return Typed<decimal>(this, this.tableSDStage.exitKProcFKColumn); } set { this[this.tableSDStage.exitKProcFKColumn] = value; } }
            public bool IsexitKProcFKNull() { return this.IsNull(this.tableSDStage.exitKProcFKColumn); }
            public decimal escKProcFK { get { return Typed<decimal>(this, this.tableSDStage.escKProcFKColumn); } set { this[this.tableSDStage.escKProcFKColumn] = value; } }
            public bool IsescKProcFKNull() { return this.IsNull(this.tableSDStage.escKProcFKColumn); }
            /// <summary>
            /// escTime and escTimeUnit unbox as int with null tests; a DBNull value throws instead
            /// of reading as 0.
            /// </summary>
            public int escTime { get { return Typed<int>(this, this.tableSDStage.escTimeColumn); } set { this[this.tableSDStage.escTimeColumn] = value; } }
            public bool IsescTimeNull() { return this.IsNull(this.tableSDStage.escTimeColumn); }
            public int escTimeUnit { get { return Typed<int>(this, this.tableSDStage.escTimeUnitColumn); } set { this[this.tableSDStage.escTimeUnitColumn] = value; } }
            public bool IsescTimeUnitNull() { return this.IsNull(this.tableSDStage.escTimeUnitColumn); }
            public decimal goalKProcFK { get { return Typed<decimal>(this, this.tableSDStage.goalKProcFKColumn); } set { this[this.tableSDStage.goalKProcFKColumn] = value; } }
            public bool IsgoalKProcFKNull() { return this.IsNull(this.tableSDStage.goalKProcFKColumn); }
            /// <summary>
            /// goalTime and goalTimeUnit follow the same pattern as the escalation pair: unboxed as
            /// int, each with a null test.
            /// </summary>
            public int goalTime { get { return Typed<int>(this, this.tableSDStage.goalTimeColumn); } set { this[this.tableSDStage.goalTimeColumn] = value; } }
            public bool IsgoalTimeNull() { return this.IsNull(this.tableSDStage.goalTimeColumn); }
            public int goalTimeUnit { get { return Typed<int>(this, this.tableSDStage.goalTimeUnitColumn); } set { this[this.tableSDStage.goalTimeUnitColumn] = value; } }
            public bool IsgoalTimeUnitNull() { return this.IsNull(this.tableSDStage.goalTimeUnitColumn); }
        }

        [Serializable()]
        public partial class SDStageTranDataTable : TypedTableBase<SDStageTranRow> {
            /// <summary>
            /// Four columns: id, ref, partitionId and orgServDeskDefnFK.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columnorgServDeskDefnFK;

            /// <summary>
            /// Names the table SDStageTran and builds its four columns and id key.
            /// </summary>
            public SDStageTranDataTable() { this.TableName = "SDStageTran"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal SDStageTranDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn orgServDeskDefnFKColumn { get { return this.columnorgServDeskDefnFK; } }
            public void AddSDStageTranRow(SDStageTranRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new SDStageTranDataTable(); }
            public SDStageTranRow NewSDStageTranRow() { return ((SDStageTranRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new SDStageTranRow(builder); }
            protected override Type GetRowType() { return typeof(SDStageTranRow); }

            /// <summary>
            /// Rebinds the four fields by name.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columnorgServDeskDefnFK = base.Columns["orgServDeskDefnFK"];
            }

            /// <summary>
            /// Adds id, ref, partitionId and orgServDeskDefnFK in that order.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                base.Columns.Add(this.columnorgServDeskDefnFK = new DataColumn("orgServDeskDefnFK", typeof(decimal)));
                // id becomes the primary key.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class SDStageTranRow : DataRow {
            private SDStageTranDataTable tableSDStageTran;

            /// <summary>
            /// Owning table, cast once to SDStageTranDataTable.
            /// </summary>
            internal SDStageTranRow(DataRowBuilder rb) : base(rb) { this.tableSDStageTran = ((SDStageTranDataTable)(this.Table)); }
            public decimal id { get { return Typed<decimal>(this, this.tableSDStageTran.idColumn); } set { this[this.tableSDStageTran.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tableSDStageTran.refColumn); } set { this[this.tableSDStageTran.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableSDStageTran.partitionIdColumn); } set { this[this.tableSDStageTran.partitionIdColumn] = value; } }
            /// <summary>
            /// orgServDeskDefnFK is a decimal with a null test.
            /// </summary>
            public decimal orgServDeskDefnFK { get { return Typed<decimal>(this, this.tableSDStageTran.orgServDeskDefnFKColumn); } set { this[this.tableSDStageTran.orgServDeskDefnFKColumn] = value; } }
            public bool IsorgServDeskDefnFKNull() { return this.IsNull(this.tableSDStageTran.orgServDeskDefnFKColumn); }
        }

        [Serializable()]
        public partial class SDStatusDataTable : TypedTableBase<SDStatusRow> {
            /// <summary>
            /// Six column fields; codeRef and rowDesc are bound by InitVars alongside the others.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columncodeRef, columnrowDesc, columnorgServDeskDefnFK;

            /// <summary>
            /// Names the table SDStatus and builds its six columns and id key.
            /// </summary>
            public SDStatusDataTable() { this.TableName = "SDStatus"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal SDStatusDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn orgServDeskDefnFKColumn { get { return this.columnorgServDeskDefnFK; } }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row already in a table and
            /// ConstraintException for a repeated id while constraints are enforced.
            /// </summary>
            public void AddSDStatusRow(SDStatusRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new SDStatusDataTable(); }
            public SDStatusRow NewSDStatusRow() { return ((SDStatusRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new SDStatusRow(builder); }
            protected override Type GetRowType() { return typeof(SDStatusRow); }

            /// <summary>
            /// Rebinds the six fields by name.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columncodeRef = base.Columns["codeRef"];
                this.columnrowDesc = base.Columns["rowDesc"];
                this.columnorgServDeskDefnFK = base.Columns["orgServDeskDefnFK"];
            }

            /// <summary>
            /// Adds id, ref, partitionId, codeRef, rowDesc and orgServDeskDefnFK in that order;
            /// codeRef and rowDesc are text.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                base.Columns.Add(this.columncodeRef = new DataColumn("codeRef", typeof(string)));
                base.Columns.Add(this.columnrowDesc = new DataColumn("rowDesc", typeof(string)));
                base.Columns.Add(this.columnorgServDeskDefnFK = new DataColumn("orgServDeskDefnFK", typeof(decimal)));
                // id becomes the primary key, so Rows.Find(statusId) returns the row or null.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class SDStatusRow : DataRow {
            /// <summary>
            /// Owning table, cast once to SDStatusDataTable.
            /// </summary>
            private SDStatusDataTable tableSDStatus;

            internal SDStatusRow(DataRowBuilder rb) : base(rb) { this.tableSDStatus = ((SDStatusDataTable)(this.Table)); }
            public decimal id { get { return Typed<decimal>(this, this.tableSDStatus.idColumn); } set { this[this.tableSDStatus.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tableSDStatus.refColumn); } set { this[this.tableSDStatus.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableSDStatus.partitionIdColumn); } set { this[this.tableSDStatus.partitionIdColumn] = value; } }
            /// <summary>
            /// orgServDeskDefnFK is a decimal with a null test; the getter throws on DBNull.
            /// </summary>
            public decimal orgServDeskDefnFK { get { return Typed<decimal>(this, this.tableSDStatus.orgServDeskDefnFKColumn); } set { this[this.tableSDStatus.orgServDeskDefnFKColumn] = value; } }
            public bool IsorgServDeskDefnFKNull() { return this.IsNull(this.tableSDStatus.orgServDeskDefnFKColumn); }
        }

        [Serializable()]
        public partial class SDPriorityDataTable : TypedTableBase<SDPriorityRow> {
            /// <summary>
            /// Same six-column layout as SDStatus: id, ref, partitionId, codeRef, rowDesc and
            /// orgServDeskDefnFK.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columncodeRef, columnrowDesc, columnorgServDeskDefnFK;

            /// <summary>
            /// Names the table SDPriority and builds its six columns and id key.
            /// </summary>
            public SDPriorityDataTable() { this.TableName = "SDPriority"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal SDPriorityDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn orgServDeskDefnFKColumn { get { return this.columnorgServDeskDefnFK; } }
            public void AddSDPriorityRow(SDPriorityRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new SDPriorityDataTable(); }
            public SDPriorityRow NewSDPriorityRow() { return ((SDPriorityRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new SDPriorityRow(builder); }
            protected override Type GetRowType() { return typeof(SDPriorityRow); }

            /// <summary>
            /// Rebinds the six fields by name; an absent name leaves its field null.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columncodeRef = base.Columns["codeRef"];
                this.columnrowDesc = base.Columns["rowDesc"];
                this.columnorgServDeskDefnFK = base.Columns["orgServDeskDefnFK"];
            }

            /// <summary>
            /// Adds the six columns in the same order as SDStatus.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                base.Columns.Add(this.columncodeRef = new DataColumn("codeRef", typeof(string)));
                base.Columns.Add(this.columnrowDesc = new DataColumn("rowDesc", typeof(string)));
                base.Columns.Add(this.columnorgServDeskDefnFK = new DataColumn("orgServDeskDefnFK", typeof(decimal)));
                // id becomes the primary key.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class SDPriorityRow : DataRow {
            /// <summary>
            /// Owning table, cast once to SDPriorityDataTable.
            /// </summary>
            private SDPriorityDataTable tableSDPriority;

            internal SDPriorityRow(DataRowBuilder rb) : base(rb) { this.tableSDPriority = ((SDPriorityDataTable)(this.Table)); }
            public decimal id { get { return Typed<decimal>(this, this.tableSDPriority.idColumn); } set { this[this.tableSDPriority.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tableSDPriority.refColumn); } set { this[this.tableSDPriority.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableSDPriority.partitionIdColumn); } set { this[this.tableSDPriority.partitionIdColumn] = value; } }
            /// <summary>
            /// orgServDeskDefnFK is a decimal with a null test.
            /// </summary>
            public decimal orgServDeskDefnFK { get { return Typed<decimal>(this, this.tableSDPriority.orgServDeskDefnFKColumn); } set { this[this.tableSDPriority.orgServDeskDefnFKColumn] = value; } }
            public bool IsorgServDeskDefnFKNull() { return this.IsNull(this.tableSDPriority.orgServDeskDefnFKColumn); }
        }

        [Serializable()]
        public partial class SDSeverityDataTable : TypedTableBase<SDSeverityRow> {
            /// <summary>
            /// Same six-column layout as SDStatus and SDPriority.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columncodeRef, columnrowDesc, columnorgServDeskDefnFK;

            /// <summary>
            /// Names the table SDSeverity and builds its six columns and id key.
            /// </summary>
            public SDSeverityDataTable() { this.TableName = "SDSeverity"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal SDSeverityDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn orgServDeskDefnFKColumn { get { return this.columnorgServDeskDefnFK; } }
            public void AddSDSeverityRow(SDSeverityRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new SDSeverityDataTable(); }
            public SDSeverityRow NewSDSeverityRow() { return ((SDSeverityRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new SDSeverityRow(builder); }
            protected override Type GetRowType() { return typeof(SDSeverityRow); }

            /// <summary>
            /// Rebinds the six fields by name.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columncodeRef = base.Columns["codeRef"];
                this.columnrowDesc = base.Columns["rowDesc"];
                this.columnorgServDeskDefnFK = base.Columns["orgServDeskDefnFK"];
            }

            /// <summary>
            /// Adds the six columns in the shared order.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                base.Columns.Add(this.columncodeRef = new DataColumn("codeRef", typeof(string)));
                base.Columns.Add(this.columnrowDesc = new DataColumn("rowDesc", typeof(string)));
                base.Columns.Add(this.columnorgServDeskDefnFK = new DataColumn("orgServDeskDefnFK", typeof(decimal)));
                // id becomes the primary key.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class SDSeverityRow : DataRow {
            /// <summary>
            /// Owning table, cast once to SDSeverityDataTable.
            /// </summary>
            private SDSeverityDataTable tableSDSeverity;

            internal SDSeverityRow(DataRowBuilder rb) : base(rb) { this.tableSDSeverity = ((SDSeverityDataTable)(this.Table)); }
            public decimal id { get { return Typed<decimal>(this, this.tableSDSeverity.idColumn); } set { this[this.tableSDSeverity.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tableSDSeverity.refColumn); } set { this[this.tableSDSeverity.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableSDSeverity.partitionIdColumn); } set { this[this.tableSDSeverity.partitionIdColumn] = value; } }
            /// <summary>
            /// orgServDeskDefnFK is a decimal with a null test.
            /// </summary>
            public decimal orgServDeskDefnFK { get { return Typed<decimal>(this, this.tableSDSeverity.orgServDeskDefnFKColumn); } set { this[this.tableSDSeverity.orgServDeskDefnFKColumn] = value; } }
            public bool IsorgServDeskDefnFKNull() { return this.IsNull(this.tableSDSeverity.orgServDeskDefnFKColumn); }
        }

        [Serializable()]
        public partial class SDSolutionTypeDataTable : TypedTableBase<SDSolutionTypeRow> {
            /// <summary>
            /// Same six-column layout as the other lookup tables.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columncodeRef, columnrowDesc, columnorgServDeskDefnFK;

            /// <summary>
            /// Names the table SDSolutionType and builds its six columns and id key.
            /// </summary>
            public SDSolutionTypeDataTable() { this.TableName = "SDSolutionType"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal SDSolutionTypeDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn orgServDeskDefnFKColumn { get { return this.columnorgServDeskDefnFK; } }
            public void AddSDSolutionTypeRow(SDSolutionTypeRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new SDSolutionTypeDataTable(); }
            public SDSolutionTypeRow NewSDSolutionTypeRow() { return ((SDSolutionTypeRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new SDSolutionTypeRow(builder); }
            protected override Type GetRowType() { return typeof(SDSolutionTypeRow); }

            /// <summary>
            /// Rebinds the six fields by name.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columncodeRef = base.Columns["codeRef"];
                this.columnrowDesc = base.Columns["rowDesc"];
                this.columnorgServDeskDefnFK = base.Columns["orgServDeskDefnFK"];
            }

            /// <summary>
            /// Adds the six columns in the shared order.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                base.Columns.Add(this.columncodeRef = new DataColumn("codeRef", typeof(string)));
                base.Columns.Add(this.columnrowDesc = new DataColumn("rowDesc", typeof(string)));
                base.Columns.Add(this.columnorgServDeskDefnFK = new DataColumn("orgServDeskDefnFK", typeof(decimal)));
                // id becomes the primary key.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class SDSolutionTypeRow : DataRow {
            /// <summary>
            /// Owning table, cast once to SDSolutionTypeDataTable.
            /// </summary>
            private SDSolutionTypeDataTable tableSDSolutionType;

            internal SDSolutionTypeRow(DataRowBuilder rb) : base(rb) { this.tableSDSolutionType = ((SDSolutionTypeDataTable)(this.Table)); }
            public decimal id { get { return Typed<decimal>(this, this.tableSDSolutionType.idColumn); } set { this[this.tableSDSolutionType.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tableSDSolutionType.refColumn); } set { this[this.tableSDSolutionType.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableSDSolutionType.partitionIdColumn); } set { this[this.tableSDSolutionType.partitionIdColumn] = value; } }
            /// <summary>
            /// orgServDeskDefnFK is a decimal with a null test.
            /// </summary>
            public decimal orgServDeskDefnFK { get { return Typed<decimal>(this, this.tableSDSolutionType.orgServDeskDefnFKColumn); } set { this[this.tableSDSolutionType.orgServDeskDefnFKColumn] = value; } }
            public bool IsorgServDeskDefnFKNull() { return this.IsNull(this.tableSDSolutionType.orgServDeskDefnFKColumn); }
        }

        [Serializable()]
        public partial class SDCategoryDataTable : TypedTableBase<SDCategoryRow> {
            /// <summary>
            /// Same six-column layout as the other lookup tables.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columncodeRef, columnrowDesc, columnorgServDeskDefnFK;

            /// <summary>
            /// Names the table SDCategory and builds its six columns and id key.
            /// </summary>
            public SDCategoryDataTable() { this.TableName = "SDCategory"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal SDCategoryDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn orgServDeskDefnFKColumn { get { return this.columnorgServDeskDefnFK; } }
            public void AddSDCategoryRow(SDCategoryRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new SDCategoryDataTable(); }
            public SDCategoryRow NewSDCategoryRow() { return ((SDCategoryRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new SDCategoryRow(builder); }
            protected override Type GetRowType() { return typeof(SDCategoryRow); }

            /// <summary>
            /// Rebinds the six fields by name.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columncodeRef = base.Columns["codeRef"];
                this.columnrowDesc = base.Columns["rowDesc"];
                this.columnorgServDeskDefnFK = base.Columns["orgServDeskDefnFK"];
            }

            /// <summary>
            /// Adds the six columns in the shared order.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                base.Columns.Add(this.columncodeRef = new DataColumn("codeRef", typeof(string)));
                base.Columns.Add(this.columnrowDesc = new DataColumn("rowDesc", typeof(string)));
                base.Columns.Add(this.columnorgServDeskDefnFK = new DataColumn("orgServDeskDefnFK", typeof(decimal)));
                // id becomes the primary key.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class SDCategoryRow : DataRow {
            /// <summary>
            /// Owning table, cast once to SDCategoryDataTable.
            /// </summary>
            private SDCategoryDataTable tableSDCategory;

            internal SDCategoryRow(DataRowBuilder rb) : base(rb) { this.tableSDCategory = ((SDCategoryDataTable)(this.Table)); }
            public decimal id { get { return Typed<decimal>(this, this.tableSDCategory.idColumn); } set { this[this.tableSDCategory.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tableSDCategory.refColumn); } set { this[this.tableSDCategory.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableSDCategory.partitionIdColumn); } set { this[this.tableSDCategory.partitionIdColumn] = value; } }
            /// <summary>
            /// orgServDeskDefnFK is a decimal with a null test.
            /// </summary>
            public decimal orgServDeskDefnFK { get { return Typed<decimal>(this, this.tableSDCategory.orgServDeskDefnFKColumn); } set { this[this.tableSDCategory.orgServDeskDefnFKColumn] = value; } }
            public bool IsorgServDeskDefnFKNull() { return this.IsNull(this.tableSDCategory.orgServDeskDefnFKColumn); }
        }

        [Serializable()]
        public partial class SDIncidentActivityHoursDataTable : TypedTableBase<SDIncidentActivityHoursRow> {
            /// <summary>
            /// Ten column fields, including tranId and effId, which are bound like the rest.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columntranId, columneffId, columnstatus, columnhasUserData, columnsdIncidentActivityFK, columnsdIncidentFK, columnsdHoursWorked;

            /// <summary>
            /// Names the table SDIncidentActivityHours and builds its ten columns and id key.
            /// </summary>
            public SDIncidentActivityHoursDataTable() { this.TableName = "SDIncidentActivityHours"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal SDIncidentActivityHoursDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn statusColumn { get { return this.columnstatus; } }
            public DataColumn hasUserDataColumn { get { return this.columnhasUserData; } }
            public DataColumn sdIncidentActivityFKColumn { get { return this.columnsdIncidentActivityFK; } }
            public DataColumn sdIncidentFKColumn { get { return this.columnsdIncidentFK; } }
            public DataColumn sdHoursWorkedColumn { get { return this.columnsdHoursWorked; } }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row already in a table and
            /// ConstraintException for a repeated id while constraints are enforced.
            /// </summary>
            public void AddSDIncidentActivityHoursRow(SDIncidentActivityHoursRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new SDIncidentActivityHoursDataTable(); }
            public SDIncidentActivityHoursRow NewSDIncidentActivityHoursRow() { return ((SDIncidentActivityHoursRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new SDIncidentActivityHoursRow(builder); }
            protected override Type GetRowType() { return typeof(SDIncidentActivityHoursRow); }

            /// <summary>
            /// Rebinds the ten fields by name; Columns[name] returns null for a name the table
            /// lacks.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columntranId = base.Columns["tranId"];
                this.columneffId = base.Columns["effId"];
                this.columnstatus = base.Columns["status"];
                this.columnhasUserData = base.Columns["hasUserData"];
                this.columnsdIncidentActivityFK = base.Columns["sdIncidentActivityFK"];
                this.columnsdIncidentFK = base.Columns["sdIncidentFK"];
                this.columnsdHoursWorked = base.Columns["sdHoursWorked"];
            }

            /// <summary>
            /// Adds the ten columns in order; sdHoursWorked comes last.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                base.Columns.Add(this.columntranId = new DataColumn("tranId", typeof(decimal)));
                base.Columns.Add(this.columneffId = new DataColumn("effId", typeof(decimal)));
                base.Columns.Add(this.columnstatus = new DataColumn("status", typeof(int)));
                base.Columns.Add(this.columnhasUserData = new DataColumn("hasUserData", typeof(string)));
                base.Columns.Add(this.columnsdIncidentActivityFK = new DataColumn("sdIncidentActivityFK", typeof(decimal)));
                base.Columns.Add(this.columnsdIncidentFK = new DataColumn("sdIncidentFK", typeof(decimal)));
                // sdHoursWorked is a decimal, so fractional hours such as 1.5 keep their exact
                // value.
                base.Columns.Add(this.columnsdHoursWorked = new DataColumn("sdHoursWorked", typeof(decimal)));
                // hasUserData is capped at one character; longer text throws ArgumentException.
                this.columnhasUserData.MaxLength = 1;
                // id becomes the primary key.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class SDIncidentActivityHoursRow : DataRow {
            /// <summary>
            /// Owning table, cast once to SDIncidentActivityHoursDataTable.
            /// </summary>
            private SDIncidentActivityHoursDataTable tableSDIncidentActivityHours;

            internal SDIncidentActivityHoursRow(DataRowBuilder rb) : base(rb) { this.tableSDIncidentActivityHours = ((SDIncidentActivityHoursDataTable)(this.Table)); }
            public decimal id { get { return Typed<decimal>(this, this.tableSDIncidentActivityHours.idColumn); } set { this[this.tableSDIncidentActivityHours.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tableSDIncidentActivityHours.refColumn); } set { this[this.tableSDIncidentActivityHours.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableSDIncidentActivityHours.partitionIdColumn); } set { this[this.tableSDIncidentActivityHours.partitionIdColumn] = value; } }
            public int status { get { return Typed<int>(this, this.tableSDIncidentActivityHours.statusColumn); } set { this[this.tableSDIncidentActivityHours.statusColumn] = value; } }
            public string hasUserData { get { return Text(this, this.tableSDIncidentActivityHours.hasUserDataColumn); } set { this[this.tableSDIncidentActivityHours.hasUserDataColumn] = value; } }
            /// <summary>
            /// sdIncidentActivityFK and sdIncidentFK are decimal keys, each with a null test.
            /// </summary>
            public decimal sdIncidentActivityFK { get { return Typed<decimal>(this, this.tableSDIncidentActivityHours.sdIncidentActivityFKColumn); } set { this[this.tableSDIncidentActivityHours.sdIncidentActivityFKColumn] = value; } }
            public bool IssdIncidentActivityFKNull() { return this.IsNull(this.tableSDIncidentActivityHours.sdIncidentActivityFKColumn); }
            public decimal sdIncidentFK { get { return Typed<decimal>(this, this.tableSDIncidentActivityHours.sdIncidentFKColumn); } set { this[this.tableSDIncidentActivityHours.sdIncidentFKColumn] = value; } }
            public bool IssdIncidentFKNull() { return this.IsNull(this.tableSDIncidentActivityHours.sdIncidentFKColumn); }
            /// <summary>
            /// sdHoursWorked throws on DBNull; IssdHoursWorkedNull separates an unrecorded amount
            /// from 0.
            /// </summary>
            public decimal sdHoursWorked { get { return Typed<decimal>(this, this.tableSDIncidentActivityHours.sdHoursWorkedColumn); } set { this[this.tableSDIncidentActivityHours.sdHoursWorkedColumn] = value; } }
            public bool IssdHoursWorkedNull() { return this.IsNull(this.tableSDIncidentActivityHours.sdHoursWorkedColumn); }

            /// <summary>
            /// Reaches the activity through the parent relation named Hours; GetParentRow returns
            /// null when no activity row matches.
            /// </summary>
            public SDIncidentActivityRow SDIncidentActivityRow {
                get { return ((SDIncidentActivityRow)(this.GetParentRow(this.Table.ParentRelations["Hours"]))); }
                // Setting the activity copies its key values into this row's child key columns;
                // null sets them to DBNull.
                set { this.SetParentRow(value, this.Table.ParentRelations["Hours"]); }
            }
        }

        [Serializable()]
        public partial class SDIncidentActivityAttachDataTable : TypedTableBase<SDIncidentActivityAttachRow> {
            /// <summary>
            /// Eleven column fields; fileName and fileLocation are bound by InitVars like the rest.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columntranId, columneffId, columnstatus, columnhasUserData, columnsdIncidentActivityFK, columnsdIncidentFK, columnfileName, columnfileLocation;

            /// <summary>
            /// Names the table SDIncidentActivityAttach and builds its eleven columns and id key.
            /// </summary>
            public SDIncidentActivityAttachDataTable() { this.TableName = "SDIncidentActivityAttach"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal SDIncidentActivityAttachDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn statusColumn { get { return this.columnstatus; } }
            public DataColumn hasUserDataColumn { get { return this.columnhasUserData; } }
            public DataColumn sdIncidentActivityFKColumn { get { return this.columnsdIncidentActivityFK; } }
            public DataColumn sdIncidentFKColumn { get { return this.columnsdIncidentFK; } }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row already in a table and
            /// ConstraintException for a repeated id while constraints are enforced.
            /// </summary>
            public void AddSDIncidentActivityAttachRow(SDIncidentActivityAttachRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new SDIncidentActivityAttachDataTable(); }
            public SDIncidentActivityAttachRow NewSDIncidentActivityAttachRow() { return ((SDIncidentActivityAttachRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new SDIncidentActivityAttachRow(builder); }
            protected override Type GetRowType() { return typeof(SDIncidentActivityAttachRow); }

            /// <summary>
            /// Rebinds the eleven fields by name.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columntranId = base.Columns["tranId"];
                this.columneffId = base.Columns["effId"];
                this.columnstatus = base.Columns["status"];
                this.columnhasUserData = base.Columns["hasUserData"];
                this.columnsdIncidentActivityFK = base.Columns["sdIncidentActivityFK"];
                this.columnsdIncidentFK = base.Columns["sdIncidentFK"];
                this.columnfileName = base.Columns["fileName"];
                this.columnfileLocation = base.Columns["fileLocation"];
            }

            /// <summary>
            /// Adds the eleven columns in order; the two file columns come last.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                base.Columns.Add(this.columntranId = new DataColumn("tranId", typeof(decimal)));
                base.Columns.Add(this.columneffId = new DataColumn("effId", typeof(decimal)));
                base.Columns.Add(this.columnstatus = new DataColumn("status", typeof(int)));
                base.Columns.Add(this.columnhasUserData = new DataColumn("hasUserData", typeof(string)));
                base.Columns.Add(this.columnsdIncidentActivityFK = new DataColumn("sdIncidentActivityFK", typeof(decimal)));
                base.Columns.Add(this.columnsdIncidentFK = new DataColumn("sdIncidentFK", typeof(decimal)));
                // fileName and fileLocation are text with no length cap.
                base.Columns.Add(this.columnfileName = new DataColumn("fileName", typeof(string)));
                base.Columns.Add(this.columnfileLocation = new DataColumn("fileLocation", typeof(string)));
                // hasUserData is capped at one character.
                this.columnhasUserData.MaxLength = 1;
                // id becomes the primary key.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class SDIncidentActivityAttachRow : DataRow {
            /// <summary>
            /// Owning table, cast once to SDIncidentActivityAttachDataTable.
            /// </summary>
            private SDIncidentActivityAttachDataTable tableSDIncidentActivityAttach;

            internal SDIncidentActivityAttachRow(DataRowBuilder rb) : base(rb) { this.tableSDIncidentActivityAttach = ((SDIncidentActivityAttachDataTable)(this.Table)); }
            public decimal id { get { return Typed<decimal>(this, this.tableSDIncidentActivityAttach.idColumn); } set { this[this.tableSDIncidentActivityAttach.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tableSDIncidentActivityAttach.refColumn); } set { this[this.tableSDIncidentActivityAttach.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableSDIncidentActivityAttach.partitionIdColumn); } set { this[this.tableSDIncidentActivityAttach.partitionIdColumn] = value; } }
            public int status { get { return Typed<int>(this, this.tableSDIncidentActivityAttach.statusColumn); } set { this[this.tableSDIncidentActivityAttach.statusColumn] = value; } }
            public string hasUserData { get { return Text(this, this.tableSDIncidentActivityAttach.hasUserDataColumn); } set { this[this.tableSDIncidentActivityAttach.hasUserDataColumn] = value; } }
            /// <summary>
            /// sdIncidentActivityFK and sdIncidentFK are decimal keys with null tests.
            /// </summary>
            public decimal sdIncidentActivityFK { get { return Typed<decimal>(this, this.tableSDIncidentActivityAttach.sdIncidentActivityFKColumn); } set { this[this.tableSDIncidentActivityAttach.sdIncidentActivityFKColumn] = value; } }
            public bool IssdIncidentActivityFKNull() { return this.IsNull(this.tableSDIncidentActivityAttach.sdIncidentActivityFKColumn); }
            public decimal sdIncidentFK { get { return Typed<decimal>(this, this.tableSDIncidentActivityAttach.sdIncidentFKColumn); } set { this[this.tableSDIncidentActivityAttach.sdIncidentFKColumn] = value; } }
            public bool IssdIncidentFKNull() { return this.IsNull(this.tableSDIncidentActivityAttach.sdIncidentFKColumn); }
        }

        [Serializable()]
        public partial class SDIncidentReadDataTable : TypedTableBase<SDIncidentReadRow> {
            /// <summary>
            /// Ten column fields.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columntranId, columneffId, columnstatus, columnhasUserData, columnsdIncidentFK, columnpartnerUserFK, columnreadFlag;

            /// <summary>
            /// Names the table SDIncidentRead and builds its ten columns and id key.
            /// </summary>
            public SDIncidentReadDataTable() { this.TableName = "SDIncidentRead"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal SDIncidentReadDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn statusColumn { get { return this.columnstatus; } }
            public DataColumn hasUserDataColumn { get { return this.columnhasUserData; } }
            public DataColumn sdIncidentFKColumn { get { return this.columnsdIncidentFK; } }
            public DataColumn partnerUserFKColumn { get { return this.columnpartnerUserFK; } }
            public DataColumn readFlagColumn { get { return this.columnreadFlag; } }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row already in a table and
            /// ConstraintException for a repeated id while constraints are enforced.
            /// </summary>
            public void AddSDIncidentReadRow(SDIncidentReadRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new SDIncidentReadDataTable(); }
            public SDIncidentReadRow NewSDIncidentReadRow() { return ((SDIncidentReadRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new SDIncidentReadRow(builder); }
            protected override Type GetRowType() { return typeof(SDIncidentReadRow); }

            /// <summary>
            /// Rebinds the ten fields by name.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columntranId = base.Columns["tranId"];
                this.columneffId = base.Columns["effId"];
                this.columnstatus = base.Columns["status"];
                this.columnhasUserData = base.Columns["hasUserData"];
                this.columnsdIncidentFK = base.Columns["sdIncidentFK"];
                this.columnpartnerUserFK = base.Columns["partnerUserFK"];
                this.columnreadFlag = base.Columns["readFlag"];
            }

            /// <summary>
            /// Adds the ten columns in order; readFlag comes last.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                base.Columns.Add(this.columntranId = new DataColumn("tranId", typeof(decimal)));
                base.Columns.Add(this.columneffId = new DataColumn("effId", typeof(decimal)));
                base.Columns.Add(this.columnstatus = new DataColumn("status", typeof(int)));
                base.Columns.Add(this.columnhasUserData = new DataColumn("hasUserData", typeof(string)));
                base.Columns.Add(this.columnsdIncidentFK = new DataColumn("sdIncidentFK", typeof(decimal)));
                base.Columns.Add(this.columnpartnerUserFK = new DataColumn("partnerUserFK", typeof(decimal)));
                // readFlag is a text column; the cap below limits it to one character.
                base.Columns.Add(this.columnreadFlag = new DataColumn("readFlag", typeof(string)));
                this.columnhasUserData.MaxLength = 1;
                // Writing readFlag with more than one character throws ArgumentException.
                this.columnreadFlag.MaxLength = 1;
                // id becomes the primary key; the incident and partner user pair carries no
                // uniqueness rule of its own.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class SDIncidentReadRow : DataRow {
            /// <summary>
            /// Owning table, cast once to SDIncidentReadDataTable.
            /// </summary>
            private SDIncidentReadDataTable tableSDIncidentRead;

            internal SDIncidentReadRow(DataRowBuilder rb) : base(rb) { this.tableSDIncidentRead = ((SDIncidentReadDataTable)(this.Table)); }
            public decimal id { get { return Typed<decimal>(this, this.tableSDIncidentRead.idColumn); } set { this[this.tableSDIncidentRead.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tableSDIncidentRead.refColumn); } set { this[this.tableSDIncidentRead.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableSDIncidentRead.partitionIdColumn); } set { this[this.tableSDIncidentRead.partitionIdColumn] = value; } }
            public int status { get { return Typed<int>(this, this.tableSDIncidentRead.statusColumn); } set { this[this.tableSDIncidentRead.statusColumn] = value; } }
            public string hasUserData { get { return Text(this, this.tableSDIncidentRead.hasUserDataColumn); } set { this[this.tableSDIncidentRead.hasUserDataColumn] = value; } }
            /// <summary>
            /// sdIncidentFK and partnerUserFK are decimal keys with null tests.
            /// </summary>
            public decimal sdIncidentFK { get { return Typed<decimal>(this, this.tableSDIncidentRead.sdIncidentFKColumn); } set { this[this.tableSDIncidentRead.sdIncidentFKColumn] = value; } }
            public bool IssdIncidentFKNull() { return this.IsNull(this.tableSDIncidentRead.sdIncidentFKColumn); }
            public decimal partnerUserFK { get { return Typed<decimal>(this, this.tableSDIncidentRead.partnerUserFKColumn); } set { this[this.tableSDIncidentRead.partnerUserFKColumn] = value; } }
            public bool IspartnerUserFKNull() { return this.IsNull(this.tableSDIncidentRead.partnerUserFKColumn); }
            /// <summary>
            /// readFlag reads as text with no null test; DBNull reads as "".
            /// </summary>
            public string readFlag { get { return Text(this, this.tableSDIncidentRead.readFlagColumn); } set { this[this.tableSDIncidentRead.readFlagColumn] = value; } }
        }

        [Serializable()]
        public partial class machNameTabDataTable : TypedTableBase<machNameTabRow> {
            /// <summary>
            /// Five column fields: agentGuid, machName, displayName, machGroupGuid and partitionId.
            /// </summary>
            private DataColumn columnagentGuid, columnmachName, columndisplayName, columnmachGroupGuid, columnpartitionId;

            /// <summary>
            /// Names the table machNameTab and builds its five columns; no key is added.
            /// </summary>
            public machNameTabDataTable() { this.TableName = "machNameTab"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal machNameTabDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn agentGuidColumn { get { return this.columnagentGuid; } }
            public DataColumn displayNameColumn { get { return this.columndisplayName; } }
            public DataColumn machGroupGuidColumn { get { return this.columnmachGroupGuid; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            /// <summary>
            /// With no unique constraint, Rows.Add here throws only for a row that already belongs
            /// to a table; duplicate agentGuid values are accepted.
            /// </summary>
            public void AddmachNameTabRow(machNameTabRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new machNameTabDataTable(); }
            public machNameTabRow NewmachNameTabRow() { return ((machNameTabRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new machNameTabRow(builder); }
            protected override Type GetRowType() { return typeof(machNameTabRow); }

            /// <summary>
            /// Rebinds the five fields by name.
            /// </summary>
            internal void InitVars() {
                this.columnagentGuid = base.Columns["agentGuid"];
                this.columnmachName = base.Columns["machName"];
                this.columndisplayName = base.Columns["displayName"];
                this.columnmachGroupGuid = base.Columns["machGroupGuid"];
                this.columnpartitionId = base.Columns["partitionId"];
            }

            /// <summary>
            /// Adds the five columns; agentGuid and machGroupGuid are decimals.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnagentGuid = new DataColumn("agentGuid", typeof(decimal)));
                base.Columns.Add(this.columnmachName = new DataColumn("machName", typeof(string)));
                base.Columns.Add(this.columndisplayName = new DataColumn("displayName", typeof(string)));
                base.Columns.Add(this.columnmachGroupGuid = new DataColumn("machGroupGuid", typeof(decimal)));
                // InitClass ends without a constraint, so machNameTab has no PrimaryKey, and
                // Rows.Find on it throws MissingPrimaryKeyException.
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
            }
        }

        public partial class machNameTabRow : DataRow {
            /// <summary>
            /// Owning table, cast once to machNameTabDataTable.
            /// </summary>
            private machNameTabDataTable tablemachNameTab;

            internal machNameTabRow(DataRowBuilder rb) : base(rb) { this.tablemachNameTab = ((machNameTabDataTable)(this.Table)); }
            /// <summary>
            /// agentGuid, machGroupGuid and partitionId throw on DBNull and have no null tests.
            /// </summary>
            public decimal agentGuid { get { return Typed<decimal>(this, this.tablemachNameTab.agentGuidColumn); } set { this[this.tablemachNameTab.agentGuidColumn] = value; } }
            /// <summary>
            /// displayName reads as text; DBNull reads as "".
            /// </summary>
            public string displayName { get { return Text(this, this.tablemachNameTab.displayNameColumn); } set { this[this.tablemachNameTab.displayNameColumn] = value; } }
            public decimal machGroupGuid { get { return Typed<decimal>(this, this.tablemachNameTab.machGroupGuidColumn); } set { this[this.tablemachNameTab.machGroupGuidColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tablemachNameTab.partitionIdColumn); } set { this[this.tablemachNameTab.partitionIdColumn] = value; } }
        }

        [Serializable()]
        public partial class OrgStaffDataTable : TypedTableBase<OrgStaffRow> {
            /// <summary>
            /// Eight column fields.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columnorgFK, columnstaffFullName, columnprimaryEmailFK, columnprimaryPhoneFK, columnorgStaffManagerFK;

            /// <summary>
            /// Names the table OrgStaff and builds its eight columns and id key.
            /// </summary>
            public OrgStaffDataTable() { this.TableName = "OrgStaff"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal OrgStaffDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn orgFKColumn { get { return this.columnorgFK; } }
            public DataColumn staffFullNameColumn { get { return this.columnstaffFullName; } }
            public DataColumn primaryEmailFKColumn { get { return this.columnprimaryEmailFK; } }
            public DataColumn primaryPhoneFKColumn { get { return this.columnprimaryPhoneFK; } }
            public DataColumn orgStaffManagerFKColumn { get { return this.columnorgStaffManagerFK; } }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row already in a table and
            /// ConstraintException for a repeated id while constraints are enforced.
            /// </summary>
            public void AddOrgStaffRow(OrgStaffRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new OrgStaffDataTable(); }
            public OrgStaffRow NewOrgStaffRow() { return ((OrgStaffRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new OrgStaffRow(builder); }
            protected override Type GetRowType() { return typeof(OrgStaffRow); }

            /// <summary>
            /// Rebinds the eight fields by name.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columnorgFK = base.Columns["orgFK"];
                this.columnstaffFullName = base.Columns["staffFullName"];
                this.columnprimaryEmailFK = base.Columns["primaryEmailFK"];
                this.columnprimaryPhoneFK = base.Columns["primaryPhoneFK"];
                this.columnorgStaffManagerFK = base.Columns["orgStaffManagerFK"];
            }

            /// <summary>
            /// Adds the eight columns in order; staffFullName is the only text column after ref.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                base.Columns.Add(this.columnorgFK = new DataColumn("orgFK", typeof(decimal)));
                // staffFullName is text with no length cap.
                base.Columns.Add(this.columnstaffFullName = new DataColumn("staffFullName", typeof(string)));
                base.Columns.Add(this.columnprimaryEmailFK = new DataColumn("primaryEmailFK", typeof(decimal)));
                base.Columns.Add(this.columnprimaryPhoneFK = new DataColumn("primaryPhoneFK", typeof(decimal)));
                base.Columns.Add(this.columnorgStaffManagerFK = new DataColumn("orgStaffManagerFK", typeof(decimal)));
                // id becomes the primary key.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class OrgStaffRow : DataRow {
            /// <summary>
            /// Owning table, cast once to OrgStaffDataTable.
            /// </summary>
            private OrgStaffDataTable tableOrgStaff;

            internal OrgStaffRow(DataRowBuilder rb) : base(rb) { this.tableOrgStaff = ((OrgStaffDataTable)(this.Table)); }
            public decimal id { get { return Typed<decimal>(this, this.tableOrgStaff.idColumn); } set { this[this.tableOrgStaff.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tableOrgStaff.refColumn); } set { this[this.tableOrgStaff.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableOrgStaff.partitionIdColumn); } set { this[this.tableOrgStaff.partitionIdColumn] = value; } }
            /// <summary>
            /// orgFK throws on DBNull and has no null test.
            /// </summary>
            public decimal orgFK { get { return Typed<decimal>(this, this.tableOrgStaff.orgFKColumn); } set { this[this.tableOrgStaff.orgFKColumn] = value; } }
            /// <summary>
            /// staffFullName reads as text; DBNull reads as "".
            /// </summary>
            public string staffFullName { get { return Text(this, this.tableOrgStaff.staffFullNameColumn); } set { this[this.tableOrgStaff.staffFullNameColumn] = value; } }
            /// <summary>
            /// primaryEmailFK has a null test; primaryPhoneFK on the next line does not and throws
            /// on DBNull.
            /// </summary>
            public decimal primaryEmailFK { get { return Typed<decimal>(this, this.tableOrgStaff.primaryEmailFKColumn); } set { this[this.tableOrgStaff.primaryEmailFKColumn] = value; } }
            public bool IsprimaryEmailFKNull() { return this.IsNull(this.tableOrgStaff.primaryEmailFKColumn); }
            public decimal primaryPhoneFK { get { return Typed<decimal>(this, this.tableOrgStaff.primaryPhoneFKColumn); } set { this[this.tableOrgStaff.primaryPhoneFKColumn] = value; } }
            /// <summary>
            /// orgStaffManagerFK is a decimal with a null test.
            /// </summary>
            public decimal orgStaffManagerFK { get { return Typed<decimal>(this, this.tableOrgStaff.orgStaffManagerFKColumn); } set { this[this.tableOrgStaff.orgStaffManagerFKColumn] = value; } }
            public bool IsorgStaffManagerFKNull() { return this.IsNull(this.tableOrgStaff.orgStaffManagerFKColumn); }
        }

        [Serializable()]
        public partial class SDPolicyAssocDataTable : TypedTableBase<SDPolicyAssocRow> {
            /// <summary>
            /// Seven column fields.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columnorgServDeskDefnFK, columnsdPolicyFK, columnorganizationFK, columnsdMachineGroupFK;

            /// <summary>
            /// Names the table SDPolicyAssoc and builds its seven columns and id key.
            /// </summary>
            public SDPolicyAssocDataTable() { this.TableName = "SDPolicyAssoc"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal SDPolicyAssocDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn orgServDeskDefnFKColumn { get { return this.columnorgServDeskDefnFK; } }
            public DataColumn sdPolicyFKColumn { get { return this.columnsdPolicyFK; } }
            public DataColumn organizationFKColumn { get { return this.columnorganizationFK; } }
            public DataColumn sdMachineGroupFKColumn { get { return this.columnsdMachineGroupFK; } }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row already in a table and
            /// ConstraintException for a repeated id while constraints are enforced.
            /// </summary>
            public void AddSDPolicyAssocRow(SDPolicyAssocRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new SDPolicyAssocDataTable(); }
            public SDPolicyAssocRow NewSDPolicyAssocRow() { return ((SDPolicyAssocRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new SDPolicyAssocRow(builder); }
            protected override Type GetRowType() { return typeof(SDPolicyAssocRow); }

            /// <summary>
            /// Rebinds the seven fields by name.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columnorgServDeskDefnFK = base.Columns["orgServDeskDefnFK"];
                this.columnsdPolicyFK = base.Columns["sdPolicyFK"];
                this.columnorganizationFK = base.Columns["organizationFK"];
                this.columnsdMachineGroupFK = base.Columns["sdMachineGroupFK"];
            }

            /// <summary>
            /// Adds the seven columns in order; the four keys after partitionId are decimals.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                base.Columns.Add(this.columnorgServDeskDefnFK = new DataColumn("orgServDeskDefnFK", typeof(decimal)));
                base.Columns.Add(this.columnsdPolicyFK = new DataColumn("sdPolicyFK", typeof(decimal)));
                base.Columns.Add(this.columnorganizationFK = new DataColumn("organizationFK", typeof(decimal)));
                base.Columns.Add(this.columnsdMachineGroupFK = new DataColumn("sdMachineGroupFK", typeof(decimal)));
                // id becomes the primary key; the same policy can still be associated through
                // several rows.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class SDPolicyAssocRow : DataRow {
            /// <summary>
            /// Owning table, cast once to SDPolicyAssocDataTable.
            /// </summary>
            private SDPolicyAssocDataTable tableSDPolicyAssoc;

            internal SDPolicyAssocRow(DataRowBuilder rb) : base(rb) { this.tableSDPolicyAssoc = ((SDPolicyAssocDataTable)(this.Table)); }
            public decimal id { get { return Typed<decimal>(this, this.tableSDPolicyAssoc.idColumn); } set { this[this.tableSDPolicyAssoc.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tableSDPolicyAssoc.refColumn); } set { this[this.tableSDPolicyAssoc.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableSDPolicyAssoc.partitionIdColumn); } set { this[this.tableSDPolicyAssoc.partitionIdColumn] = value; } }
            /// <summary>
            /// orgServDeskDefnFK, sdPolicyFK, organizationFK and sdMachineGroupFK each pair a
            /// decimal getter that throws on DBNull with an Is...Null test, so an association can
            /// leave any of them empty.
            /// </summary>
            public decimal orgServDeskDefnFK { get { return Typed<decimal>(this, this.tableSDPolicyAssoc.orgServDeskDefnFKColumn); } set { this[this.tableSDPolicyAssoc.orgServDeskDefnFKColumn] = value; } }
            public bool IsorgServDeskDefnFKNull() { return this.IsNull(this.tableSDPolicyAssoc.orgServDeskDefnFKColumn); }
            public decimal sdPolicyFK { get { return Typed<decimal>(this, this.tableSDPolicyAssoc.sdPolicyFKColumn); } set { this[this.tableSDPolicyAssoc.sdPolicyFKColumn] = value; } }
            public bool IssdPolicyFKNull() { return this.IsNull(this.tableSDPolicyAssoc.sdPolicyFKColumn); }
            public decimal organizationFK { get { return Typed<decimal>(this, this.tableSDPolicyAssoc.organizationFKColumn); } set { this[this.tableSDPolicyAssoc.organizationFKColumn] = value; } }
            public bool IsorganizationFKNull() { return this.IsNull(this.tableSDPolicyAssoc.organizationFKColumn); }
            public decimal sdMachineGroupFK { get { return Typed<decimal>(this, this.tableSDPolicyAssoc.sdMachineGroupFKColumn); } set { this[this.tableSDPolicyAssoc.sdMachineGroupFKColumn] = value; } }
            public bool IssdMachineGroupFKNull() { return this.IsNull(this.tableSDPolicyAssoc.sdMachineGroupFKColumn); }
        }

        [Serializable()]
        public partial class OrgDataTable : TypedTableBase<OrgRow> {
            /// <summary>
            /// Four column fields: id, ref, partitionId and parentOrgFK.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columnparentOrgFK;

            /// <summary>
            /// Names the table Org and builds its four columns and id key.
            /// </summary>
            public OrgDataTable() { this.TableName = "Org"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal OrgDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn parentOrgFKColumn { get { return this.columnparentOrgFK; } }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row already in a table and
            /// ConstraintException for a repeated id while constraints are enforced.
            /// </summary>
            public void AddOrgRow(OrgRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new OrgDataTable(); }
            public OrgRow NewOrgRow() { return ((OrgRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new OrgRow(builder); }
            protected override Type GetRowType() { return typeof(OrgRow); }

            /// <summary>
            /// Rebinds the four fields by name.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columnparentOrgFK = base.Columns["parentOrgFK"];
            }

            /// <summary>
            /// Adds id, ref, partitionId and parentOrgFK in that order.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                base.Columns.Add(this.columnparentOrgFK = new DataColumn("parentOrgFK", typeof(decimal)));
                // id becomes the primary key.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class OrgRow : DataRow {
            /// <summary>
            /// Owning table, cast once to OrgDataTable.
            /// </summary>
            private OrgDataTable tableOrg;

            internal OrgRow(DataRowBuilder rb) : base(rb) { this.tableOrg = ((OrgDataTable)(this.Table)); }
            public decimal id { get { return Typed<decimal>(this, this.tableOrg.idColumn); } set { this[this.tableOrg.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tableOrg.refColumn); } set { this[this.tableOrg.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableOrg.partitionIdColumn); } set { this[this.tableOrg.partitionIdColumn] = value; } }
            /// <summary>
            /// parentOrgFK has no null test and throws on DBNull; check IsNull(parentOrgFKColumn)
            /// first when a row has no parent.
            /// </summary>
            public decimal parentOrgFK { get { return Typed<decimal>(this, this.tableOrg.parentOrgFKColumn); } set { this[this.tableOrg.parentOrgFKColumn] = value; } }
        }

        [Serializable()]
        public partial class SDIncidentAssocDataTable : TypedTableBase<SDIncidentAssocRow> {
            /// <summary>
            /// Nine column fields.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columntranId, columneffId, columnstatus, columnhasUserData, columnsdIncident1FK, columnsdIncident2FK;

            /// <summary>
            /// Names the table SDIncidentAssoc and builds its nine columns and id key.
            /// </summary>
            public SDIncidentAssocDataTable() { this.TableName = "SDIncidentAssoc"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal SDIncidentAssocDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn statusColumn { get { return this.columnstatus; } }
            public DataColumn hasUserDataColumn { get { return this.columnhasUserData; } }
            public DataColumn sdIncident1FKColumn { get { return this.columnsdIncident1FK; } }
            public DataColumn sdIncident2FKColumn { get { return this.columnsdIncident2FK; } }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row already in a table and
            /// ConstraintException for a repeated id while constraints are enforced.
            /// </summary>
            public void AddSDIncidentAssocRow(SDIncidentAssocRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new SDIncidentAssocDataTable(); }
            public SDIncidentAssocRow NewSDIncidentAssocRow() { return ((SDIncidentAssocRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new SDIncidentAssocRow(builder); }
            protected override Type GetRowType() { return typeof(SDIncidentAssocRow); }

            /// <summary>
            /// Rebinds the nine fields by name.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columntranId = base.Columns["tranId"];
                this.columneffId = base.Columns["effId"];
                this.columnstatus = base.Columns["status"];
                this.columnhasUserData = base.Columns["hasUserData"];
                this.columnsdIncident1FK = base.Columns["sdIncident1FK"];
                this.columnsdIncident2FK = base.Columns["sdIncident2FK"];
            }

            /// <summary>
            /// Adds the nine columns in order; the two incident keys come last.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                base.Columns.Add(this.columntranId = new DataColumn("tranId", typeof(decimal)));
                base.Columns.Add(this.columneffId = new DataColumn("effId", typeof(decimal)));
                base.Columns.Add(this.columnstatus = new DataColumn("status", typeof(int)));
                base.Columns.Add(this.columnhasUserData = new DataColumn("hasUserData", typeof(string)));
                // sdIncident1FK and sdIncident2FK are both decimal; nothing here stops them
                // holding the same value.
                base.Columns.Add(this.columnsdIncident1FK = new DataColumn("sdIncident1FK", typeof(decimal)));
                base.Columns.Add(this.columnsdIncident2FK = new DataColumn("sdIncident2FK", typeof(decimal)));
                // hasUserData is capped at one character.
                this.columnhasUserData.MaxLength = 1;
                // id becomes the primary key; the pair of incident keys is not itself unique.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class SDIncidentAssocRow : DataRow {
            /// <summary>
            /// Owning table, cast once to SDIncidentAssocDataTable.
            /// </summary>
            private SDIncidentAssocDataTable tableSDIncidentAssoc;

            internal SDIncidentAssocRow(DataRowBuilder rb) : base(rb) { this.tableSDIncidentAssoc = ((SDIncidentAssocDataTable)(this.Table)); }
            public decimal id { get { return Typed<decimal>(this, this.tableSDIncidentAssoc.idColumn); } set { this[this.tableSDIncidentAssoc.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tableSDIncidentAssoc.refColumn); } set { this[this.tableSDIncidentAssoc.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableSDIncidentAssoc.partitionIdColumn); } set { this[this.tableSDIncidentAssoc.partitionIdColumn] = value; } }
            public int status { get { return Typed<int>(this, this.tableSDIncidentAssoc.statusColumn); } set { this[this.tableSDIncidentAssoc.statusColumn] = value; } }
            public string hasUserData { get { return Text(this, this.tableSDIncidentAssoc.hasUserDataColumn); } set { this[this.tableSDIncidentAssoc.hasUserDataColumn] = value; } }
            /// <summary>
            /// sdIncident1FK and sdIncident2FK throw on DBNull and have no null tests.
            /// </summary>
            public decimal sdIncident1FK { get { return Typed<decimal>(this, this.tableSDIncidentAssoc.sdIncident1FKColumn); } set { this[this.tableSDIncidentAssoc.sdIncident1FKColumn] = value; } }
            public decimal sdIncident2FK { get { return Typed<decimal>(this, this.tableSDIncidentAssoc.sdIncident2FKColumn); } set { this[this.tableSDIncidentAssoc.sdIncident2FKColumn] = value; } }
        }

        [Serializable()]
        public partial class adminGroupDataTable : TypedTableBase<adminGroupRow> {
            /// <summary>
            /// Three column fields: adminGroupId, adminGroupName and partitionId.
            /// </summary>
            private DataColumn columnadminGroupId, columnadminGroupName, columnpartitionId;

            /// <summary>
            /// Names the table adminGroup and builds its three columns; no key is added.
            /// </summary>
            public adminGroupDataTable() { this.TableName = "adminGroup"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal adminGroupDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn adminGroupIdColumn { get { return this.columnadminGroupId; } }
            public DataColumn adminGroupNameColumn { get { return this.columnadminGroupName; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            /// <summary>
            /// With no unique constraint, duplicate adminGroupId values are accepted by Rows.Add.
            /// </summary>
            public void AddadminGroupRow(adminGroupRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new adminGroupDataTable(); }
            public adminGroupRow NewadminGroupRow() { return ((adminGroupRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new adminGroupRow(builder); }
            protected override Type GetRowType() { return typeof(adminGroupRow); }

            /// <summary>
            /// Rebinds the three fields by name.
            /// </summary>
            internal void InitVars() {
                this.columnadminGroupId = base.Columns["adminGroupId"];
                this.columnadminGroupName = base.Columns["adminGroupName"];
                this.columnpartitionId = base.Columns["partitionId"];
            }

            /// <summary>
            /// Adds adminGroupId as Int32, then adminGroupName text and partitionId.
            /// </summary>
            private void InitClass() {
                // adminGroupId is Int32, not decimal, so it unboxes only as int.
                base.Columns.Add(this.columnadminGroupId = new DataColumn("adminGroupId", typeof(int)));
                base.Columns.Add(this.columnadminGroupName = new DataColumn("adminGroupName", typeof(string)));
                // InitClass ends without a constraint: no PrimaryKey, and Rows.Find throws
                // MissingPrimaryKeyException.
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
            }
        }

        public partial class adminGroupRow : DataRow {
            /// <summary>
            /// Owning table, cast once to adminGroupDataTable.
            /// </summary>
            private adminGroupDataTable tableadminGroup;

            internal adminGroupRow(DataRowBuilder rb) : base(rb) { this.tableadminGroup = ((adminGroupDataTable)(this.Table)); }
            /// <summary>
            /// adminGroupId reads through Typed&lt;int&gt;, matching the Int32 column; it throws on
            /// DBNull.
            /// </summary>
            public int adminGroupId { get { return Typed<int>(this, this.tableadminGroup.adminGroupIdColumn); } set { this[this.tableadminGroup.adminGroupIdColumn] = value; } }
            /// <summary>
            /// adminGroupName reads as text; DBNull reads as "".
            /// </summary>
            public string adminGroupName { get { return Text(this, this.tableadminGroup.adminGroupNameColumn); } set { this[this.tableadminGroup.adminGroupNameColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableadminGroup.partitionIdColumn); } set { this[this.tableadminGroup.partitionIdColumn] = value; } }
        }

        [Serializable()]
        public partial class SDIncidentAdminDataTable : TypedTableBase<SDIncidentAdminRow> {
            /// <summary>
            /// Six column fields.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columnadminGroupId, columnpartnerUserFK, columnemailSendDelay;

            /// <summary>
            /// Names the table SDIncidentAdmin and builds its six columns and id key.
            /// </summary>
            public SDIncidentAdminDataTable() { this.TableName = "SDIncidentAdmin"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal SDIncidentAdminDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn adminGroupIdColumn { get { return this.columnadminGroupId; } }
            public DataColumn partnerUserFKColumn { get { return this.columnpartnerUserFK; } }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row already in a table and
            /// ConstraintException for a repeated id while constraints are enforced.
            /// </summary>
            public void AddSDIncidentAdminRow(SDIncidentAdminRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new SDIncidentAdminDataTable(); }
            public SDIncidentAdminRow NewSDIncidentAdminRow() { return ((SDIncidentAdminRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new SDIncidentAdminRow(builder); }
            protected override Type GetRowType() { return typeof(SDIncidentAdminRow); }

            /// <summary>
            /// Rebinds the six fields by name.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columnadminGroupId = base.Columns["adminGroupId"];
                this.columnpartnerUserFK = base.Columns["partnerUserFK"];
                this.columnemailSendDelay = base.Columns["emailSendDelay"];
            }

            /// <summary>
            /// Adds the six columns in order; adminGroupId and emailSendDelay are Int32.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                base.Columns.Add(this.columnadminGroupId = new DataColumn("adminGroupId", typeof(int)));
                base.Columns.Add(this.columnpartnerUserFK = new DataColumn("partnerUserFK", typeof(decimal)));
                // emailSendDelay is an Int32.
                base.Columns.Add(this.columnemailSendDelay = new DataColumn("emailSendDelay", typeof(int)));
                // id becomes the primary key.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class SDIncidentAdminRow : DataRow {
            /// <summary>
            /// Owning table, cast once to SDIncidentAdminDataTable.
            /// </summary>
            private SDIncidentAdminDataTable tableSDIncidentAdmin;

            internal SDIncidentAdminRow(DataRowBuilder rb) : base(rb) { this.tableSDIncidentAdmin = ((SDIncidentAdminDataTable)(this.Table)); }
            public decimal id { get { return Typed<decimal>(this, this.tableSDIncidentAdmin.idColumn); } set { this[this.tableSDIncidentAdmin.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tableSDIncidentAdmin.refColumn); } set { this[this.tableSDIncidentAdmin.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableSDIncidentAdmin.partitionIdColumn); } set { this[this.tableSDIncidentAdmin.partitionIdColumn] = value; } }
            /// <summary>
            /// adminGroupId unboxes as int and throws on DBNull.
            /// </summary>
            public int adminGroupId { get { return Typed<int>(this, this.tableSDIncidentAdmin.adminGroupIdColumn); } set { this[this.tableSDIncidentAdmin.adminGroupIdColumn] = value; } }
            /// <summary>
            /// partnerUserFK is a decimal with a null test.
            /// </summary>
            public decimal partnerUserFK { get { return Typed<decimal>(this, this.tableSDIncidentAdmin.partnerUserFKColumn); } set { this[this.tableSDIncidentAdmin.partnerUserFKColumn] = value; } }
            public bool IspartnerUserFKNull() { return this.IsNull(this.tableSDIncidentAdmin.partnerUserFKColumn); }
        }

        [Serializable()]
        public partial class CustomFieldsDataTable : TypedTableBase<CustomFieldsRow> {
            /// <summary>
            /// Six column fields; fieldNameRef, fieldFormat and deskID are bound by InitVars like
            /// the rest.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columnfieldNameRef, columnfieldFormat, columndeskID;

            /// <summary>
            /// Names the table CustomFields and builds its six columns and id key.
            /// </summary>
            public CustomFieldsDataTable() { this.TableName = "CustomFields"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal CustomFieldsDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row already in a table and
            /// ConstraintException for a repeated id while constraints are enforced.
            /// </summary>
            public void AddCustomFieldsRow(CustomFieldsRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new CustomFieldsDataTable(); }
            public CustomFieldsRow NewCustomFieldsRow() { return ((CustomFieldsRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new CustomFieldsRow(builder); }
            protected override Type GetRowType() { return typeof(CustomFieldsRow); }

            /// <summary>
            /// Rebinds the six fields by name.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columnfieldNameRef = base.Columns["fieldNameRef"];
                this.columnfieldFormat = base.Columns["fieldFormat"];
                this.columndeskID = base.Columns["deskID"];
            }

            /// <summary>
            /// Adds the six columns in order.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                // fieldNameRef and fieldFormat are text with no length cap.
                base.Columns.Add(this.columnfieldNameRef = new DataColumn("fieldNameRef", typeof(string)));
                base.Columns.Add(this.columnfieldFormat = new DataColumn("fieldFormat", typeof(string)));
                // deskID is a decimal.
                base.Columns.Add(this.columndeskID = new DataColumn("deskID", typeof(decimal)));
                // id becomes the primary key.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class CustomFieldsRow : DataRow {
            /// <summary>
            /// Owning table, cast once to CustomFieldsDataTable.
            /// </summary>
            private CustomFieldsDataTable tableCustomFields;

            internal CustomFieldsRow(DataRowBuilder rb) : base(rb) { this.tableCustomFields = ((CustomFieldsDataTable)(this.Table)); }
            /// <summary>
            /// id, _ref and partitionId follow the usual pattern: decimals throw on DBNull and text
            /// reads DBNull as "".
            /// </summary>
            public decimal id { get { return Typed<decimal>(this, this.tableCustomFields.idColumn); } set { this[this.tableCustomFields.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tableCustomFields.refColumn); } set { this[this.tableCustomFields.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableCustomFields.partitionIdColumn); } set { this[this.tableCustomFields.partitionIdColumn] = value; } }
        }

        [Serializable()]
        public partial class CustomFieldListValuesDataTable : TypedTableBase<CustomFieldListValuesRow> {
            /// <summary>
            /// Five column fields.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columnlistValue, columnCustomFieldID;

            /// <summary>
            /// Names the table CustomFieldListValues and builds its five columns and id key.
            /// </summary>
            public CustomFieldListValuesDataTable() { this.TableName = "CustomFieldListValues"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal CustomFieldListValuesDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn listValueColumn { get { return this.columnlistValue; } }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row already in a table and
            /// ConstraintException for a repeated id while constraints are enforced.
            /// </summary>
            public void AddCustomFieldListValuesRow(CustomFieldListValuesRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new CustomFieldListValuesDataTable(); }
            public CustomFieldListValuesRow NewCustomFieldListValuesRow() { return ((CustomFieldListValuesRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new CustomFieldListValuesRow(builder); }
            protected override Type GetRowType() { return typeof(CustomFieldListValuesRow); }

            /// <summary>
            /// Rebinds the five fields by name, CustomFieldID with its capitals as spelled.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columnlistValue = base.Columns["listValue"];
                this.columnCustomFieldID = base.Columns["CustomFieldID"];
            }

            /// <summary>
            /// Adds the five columns in order.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                // listValue is text with no length cap.
                base.Columns.Add(this.columnlistValue = new DataColumn("listValue", typeof(string)));
                // CustomFieldID is a decimal.
                base.Columns.Add(this.columnCustomFieldID = new DataColumn("CustomFieldID", typeof(decimal)));
                // id becomes the primary key; several list values can share one CustomFieldID.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class CustomFieldListValuesRow : DataRow {
            /// <summary>
            /// Owning table, cast once to CustomFieldListValuesDataTable.
            /// </summary>
            private CustomFieldListValuesDataTable tableCustomFieldListValues;

            internal CustomFieldListValuesRow(DataRowBuilder rb) : base(rb) { this.tableCustomFieldListValues = ((CustomFieldListValuesDataTable)(this.Table)); }
            public decimal id { get { return Typed<decimal>(this, this.tableCustomFieldListValues.idColumn); } set { this[this.tableCustomFieldListValues.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tableCustomFieldListValues.refColumn); } set { this[this.tableCustomFieldListValues.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableCustomFieldListValues.partitionIdColumn); } set { this[this.tableCustomFieldListValues.partitionIdColumn] = value; } }
            /// <summary>
            /// listValue reads as text, and IslistValueNull separates a null value from "".
            /// </summary>
            public string listValue { get { return Text(this, this.tableCustomFieldListValues.listValueColumn); } set { this[this.tableCustomFieldListValues.listValueColumn] = value; } }
            public bool IslistValueNull() { return this.IsNull(this.tableCustomFieldListValues.listValueColumn); }
        }

        [Serializable()]
        public partial class SDPoolDataTable : TypedTableBase<SDPoolRow> {
            /// <summary>
            /// Five column fields.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columnpoolRef, columnorgServDeskDefnFK;

            /// <summary>
            /// Names the table SDPool and builds its five columns and id key.
            /// </summary>
            public SDPoolDataTable() { this.TableName = "SDPool"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal SDPoolDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn orgServDeskDefnFKColumn { get { return this.columnorgServDeskDefnFK; } }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row already in a table and
            /// ConstraintException for a repeated id while constraints are enforced.
            /// </summary>
            public void AddSDPoolRow(SDPoolRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new SDPoolDataTable(); }
            public SDPoolRow NewSDPoolRow() { return ((SDPoolRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new SDPoolRow(builder); }
            protected override Type GetRowType() { return typeof(SDPoolRow); }

            /// <summary>
            /// Rebinds the five fields by name.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columnpoolRef = base.Columns["poolRef"];
                this.columnorgServDeskDefnFK = base.Columns["orgServDeskDefnFK"];
            }

            /// <summary>
            /// Adds the five columns in order.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                // poolRef is text with no length cap.
                base.Columns.Add(this.columnpoolRef = new DataColumn("poolRef", typeof(string)));
                base.Columns.Add(this.columnorgServDeskDefnFK = new DataColumn("orgServDeskDefnFK", typeof(decimal)));
                // id becomes the primary key.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class SDPoolRow : DataRow {
            /// <summary>
            /// Owning table, cast once to SDPoolDataTable.
            /// </summary>
            private SDPoolDataTable tableSDPool;

            internal SDPoolRow(DataRowBuilder rb) : base(rb) { this.tableSDPool = ((SDPoolDataTable)(this.Table)); }
            public decimal id { get { return Typed<decimal>(this, this.tableSDPool.idColumn); } set { this[this.tableSDPool.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tableSDPool.refColumn); } set { this[this.tableSDPool.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableSDPool.partitionIdColumn); } set { this[this.tableSDPool.partitionIdColumn] = value; } }
            /// <summary>
            /// orgServDeskDefnFK is a decimal with a null test.
            /// </summary>
            public decimal orgServDeskDefnFK { get { return Typed<decimal>(this, this.tableSDPool.orgServDeskDefnFKColumn); } set { this[this.tableSDPool.orgServDeskDefnFKColumn] = value; } }
            public bool IsorgServDeskDefnFKNull() { return this.IsNull(this.tableSDPool.orgServDeskDefnFKColumn); }
        }

        [Serializable()]
        public partial class partnerUserDataTable : TypedTableBase<partnerUserRow> {
            /// <summary>
            /// Four column fields: id, ref, partitionId and adminId.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columnadminId;

            /// <summary>
            /// Names the table partnerUser and builds its four columns and id key.
            /// </summary>
            public partnerUserDataTable() { this.TableName = "partnerUser"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal partnerUserDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row already in a table and
            /// ConstraintException for a repeated id while constraints are enforced.
            /// </summary>
            public void AddpartnerUserRow(partnerUserRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new partnerUserDataTable(); }
            public partnerUserRow NewpartnerUserRow() { return ((partnerUserRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new partnerUserRow(builder); }
            protected override Type GetRowType() { return typeof(partnerUserRow); }

            /// <summary>
            /// Rebinds the four fields by name.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columnadminId = base.Columns["adminId"];
            }

            /// <summary>
            /// Adds id, ref, partitionId and adminId in that order.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                // adminId is Int32, so it unboxes only as int.
                base.Columns.Add(this.columnadminId = new DataColumn("adminId", typeof(int)));
                // id becomes the primary key.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class partnerUserRow : DataRow {
            /// <summary>
            /// Owning table, cast once to partnerUserDataTable.
            /// </summary>
            private partnerUserDataTable tablepartnerUser;

            internal partnerUserRow(DataRowBuilder rb) : base(rb) { this.tablepartnerUser = ((partnerUserDataTable)(this.Table)); }
            /// <summary>
            /// id throws StrongTypingException on DBNull and has no null test.
            /// </summary>
            public decimal id { get { return Typed<decimal>(this, this.tablepartnerUser.idColumn); } set { this[this.tablepartnerUser.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tablepartnerUser.refColumn); } set { this[this.tablepartnerUser.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tablepartnerUser.partitionIdColumn); } set { this[this.tablepartnerUser.partitionIdColumn] = value; } }
        }

        [Serializable()]
        public partial class userIpInfoDataTable : TypedTableBase<userIpInfoRow> {
            /// <summary>
            /// Three column fields: agentGuid, loginName and ipAddress.
            /// </summary>
            private DataColumn columnagentGuid, columnloginName, columnipAddress;

            /// <summary>
            /// Names the table userIpInfo and builds its three columns; no key is added.
            /// </summary>
            public userIpInfoDataTable() { this.TableName = "userIpInfo"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal userIpInfoDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn agentGuidColumn { get { return this.columnagentGuid; } }
            /// <summary>
            /// With no unique constraint, Rows.Add here accepts repeated agentGuid values.
            /// </summary>
            public void AdduserIpInfoRow(userIpInfoRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new userIpInfoDataTable(); }
            public userIpInfoRow NewuserIpInfoRow() { return ((userIpInfoRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new userIpInfoRow(builder); }
            protected override Type GetRowType() { return typeof(userIpInfoRow); }

            /// <summary>
            /// Rebinds the three fields by name.
            /// </summary>
            internal void InitVars() {
                this.columnagentGuid = base.Columns["agentGuid"];
                this.columnloginName = base.Columns["loginName"];
                this.columnipAddress = base.Columns["ipAddress"];
            }

            /// <summary>
            /// Adds agentGuid as a decimal, then loginName and ipAddress as text.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnagentGuid = new DataColumn("agentGuid", typeof(decimal)));
                base.Columns.Add(this.columnloginName = new DataColumn("loginName", typeof(string)));
                // InitClass ends without a constraint: no PrimaryKey, and Rows.Find throws
                // MissingPrimaryKeyException.
                base.Columns.Add(this.columnipAddress = new DataColumn("ipAddress", typeof(string)));
            }
        }

        public partial class userIpInfoRow : DataRow {
            /// <summary>
            /// Owning table, cast once to userIpInfoDataTable.
            /// </summary>
            private userIpInfoDataTable tableuserIpInfo;

            internal userIpInfoRow(DataRowBuilder rb) : base(rb) { this.tableuserIpInfo = ((userIpInfoDataTable)(this.Table)); }
            /// <summary>
            /// agentGuid throws on DBNull and has no null test.
            /// </summary>
            public decimal agentGuid { get { return Typed<decimal>(this, this.tableuserIpInfo.agentGuidColumn); } set { this[this.tableuserIpInfo.agentGuidColumn] = value; } }
        }

        [Serializable()]
        public partial class machGroupDataTable : TypedTableBase<machGroupRow> {
            /// <summary>
            /// Four column fields: machGroupGuid, groupName, orgFK and partitionId.
            /// </summary>
            private DataColumn columnmachGroupGuid, columngroupName, columnorgFK, columnpartitionId;

            /// <summary>
            /// Names the table machGroup and builds its four columns; no key is added.
            /// </summary>
            public machGroupDataTable() { this.TableName = "machGroup"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal machGroupDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn machGroupGuidColumn { get { return this.columnmachGroupGuid; } }
            public DataColumn groupNameColumn { get { return this.columngroupName; } }
            public DataColumn orgFKColumn { get { return this.columnorgFK; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            /// <summary>
            /// With no unique constraint, repeated machGroupGuid values are accepted.
            /// </summary>
            public void AddmachGroupRow(machGroupRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new machGroupDataTable(); }
            public machGroupRow NewmachGroupRow() { return ((machGroupRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new machGroupRow(builder); }
            protected override Type GetRowType() { return typeof(machGroupRow); }

            /// <summary>
            /// Rebinds the four fields by name.
            /// </summary>
            internal void InitVars() {
                this.columnmachGroupGuid = base.Columns["machGroupGuid"];
                this.columngroupName = base.Columns["groupName"];
                this.columnorgFK = base.Columns["orgFK"];
                this.columnpartitionId = base.Columns["partitionId"];
            }

            /// <summary>
            /// Adds the four columns in order.
            /// </summary>
            private void InitClass() {
                // machGroupGuid is a decimal column.
                base.Columns.Add(this.columnmachGroupGuid = new DataColumn("machGroupGuid", typeof(decimal)));
                base.Columns.Add(this.columngroupName = new DataColumn("groupName", typeof(string)));
                base.Columns.Add(this.columnorgFK = new DataColumn("orgFK", typeof(decimal)));
                // InitClass ends without a constraint: no PrimaryKey, and Rows.Find throws
                // MissingPrimaryKeyException.
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
            }
        }

        public partial class machGroupRow : DataRow {
            /// <summary>
            /// Owning table, cast once to machGroupDataTable.
            /// </summary>
            private machGroupDataTable tablemachGroup;

            internal machGroupRow(DataRowBuilder rb) : base(rb) { this.tablemachGroup = ((machGroupDataTable)(this.Table)); }
            /// <summary>
            /// machGroupGuid throws on DBNull and has no null test.
            /// </summary>
            public decimal machGroupGuid { get { return Typed<decimal>(this, this.tablemachGroup.machGroupGuidColumn); } set { this[this.tablemachGroup.machGroupGuidColumn] = value; } }
            /// <summary>
            /// groupName reads as text; DBNull reads as "".
            /// </summary>
            public string groupName { get { return Text(this, this.tablemachGroup.groupNameColumn); } set { this[this.tablemachGroup.groupNameColumn] = value; } }
            /// <summary>
            /// orgFK throws on DBNull and has no null test.
            /// </summary>
            public decimal orgFK { get { return Typed<decimal>(this, this.tablemachGroup.orgFKColumn); } set { this[this.tablemachGroup.orgFKColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tablemachGroup.partitionIdColumn); } set { this[this.tablemachGroup.partitionIdColumn] = value; } }
        }

        [Serializable()]
        public partial class sdTaskStatusDataTable : TypedTableBase<sdTaskStatusRow> {
            /// <summary>
            /// Four column fields: id, ref, partitionId and orgServDeskDefnFK.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columnorgServDeskDefnFK;

            /// <summary>
            /// Names the table sdTaskStatus and builds its four columns and id key.
            /// </summary>
            public sdTaskStatusDataTable() { this.TableName = "sdTaskStatus"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal sdTaskStatusDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn orgServDeskDefnFKColumn { get { return this.columnorgServDeskDefnFK; } }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row already in a table and
            /// ConstraintException for a repeated id while constraints are enforced.
            /// </summary>
            public void AddsdTaskStatusRow(sdTaskStatusRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new sdTaskStatusDataTable(); }
            public sdTaskStatusRow NewsdTaskStatusRow() { return ((sdTaskStatusRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new sdTaskStatusRow(builder); }
            protected override Type GetRowType() { return typeof(sdTaskStatusRow); }

            /// <summary>
            /// Rebinds the four fields by name.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columnorgServDeskDefnFK = base.Columns["orgServDeskDefnFK"];
            }

            /// <summary>
            /// Adds the four columns in order.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                base.Columns.Add(this.columnorgServDeskDefnFK = new DataColumn("orgServDeskDefnFK", typeof(decimal)));
                // id becomes the primary key.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class sdTaskStatusRow : DataRow {
            /// <summary>
            /// Owning table, cast once to sdTaskStatusDataTable.
            /// </summary>
            private sdTaskStatusDataTable tablesdTaskStatus;

            internal sdTaskStatusRow(DataRowBuilder rb) : base(rb) { this.tablesdTaskStatus = ((sdTaskStatusDataTable)(this.Table)); }
            public decimal id { get { return Typed<decimal>(this, this.tablesdTaskStatus.idColumn); } set { this[this.tablesdTaskStatus.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tablesdTaskStatus.refColumn); } set { this[this.tablesdTaskStatus.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tablesdTaskStatus.partitionIdColumn); } set { this[this.tablesdTaskStatus.partitionIdColumn] = value; } }
            /// <summary>
            /// orgServDeskDefnFK is a decimal with a null test.
            /// </summary>
            public decimal orgServDeskDefnFK { get { return Typed<decimal>(this, this.tablesdTaskStatus.orgServDeskDefnFKColumn); } set { this[this.tablesdTaskStatus.orgServDeskDefnFKColumn] = value; } }
            public bool IsorgServDeskDefnFKNull() { return this.IsNull(this.tablesdTaskStatus.orgServDeskDefnFKColumn); }
        }

        [Serializable()]
        public partial class sdTaskDetailDataTable : TypedTableBase<sdTaskDetailRow> {
            /// <summary>
            /// Fourteen column fields. The percentComplete column added in InitClass has none and
            /// is reached by name, row["percentComplete"].
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columntranId, columneffId, columnstatus, columnhasUserData, columnsdIncidentFK, columntaskSequence, columnsdTaskStatusFK, columnapproverPartnerUserFK, columnorgServDeskDefnFK, columnresourceTypeFK, columnestHours;

            /// <summary>
            /// Names the table sdTaskDetail and builds its 15 columns and id key.
            /// </summary>
            public sdTaskDetailDataTable() { this.TableName = "sdTaskDetail"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal sdTaskDetailDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn statusColumn { get { return this.columnstatus; } }
            public DataColumn hasUserDataColumn { get { return this.columnhasUserData; } }
            public DataColumn sdIncidentFKColumn { get { return this.columnsdIncidentFK; } }
            public DataColumn sdTaskStatusFKColumn { get { return this.columnsdTaskStatusFK; } }
            public DataColumn approverPartnerUserFKColumn { get { return this.columnapproverPartnerUserFK; } }
            public DataColumn orgServDeskDefnFKColumn { get { return this.columnorgServDeskDefnFK; } }
            public DataColumn resourceTypeFKColumn { get { return this.columnresourceTypeFK; } }
            public DataColumn estHoursColumn { get { return this.columnestHours; } }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row already in a table and
            /// ConstraintException for a repeated id while constraints are enforced.
            /// </summary>
            public void AddsdTaskDetailRow(sdTaskDetailRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new sdTaskDetailDataTable(); }
            public sdTaskDetailRow NewsdTaskDetailRow() { return ((sdTaskDetailRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new sdTaskDetailRow(builder); }
            protected override Type GetRowType() { return typeof(sdTaskDetailRow); }

            /// <summary>
            /// Rebinds the fourteen fields by name; percentComplete, having no field, is not
            /// rebound.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columntranId = base.Columns["tranId"];
                this.columneffId = base.Columns["effId"];
                this.columnstatus = base.Columns["status"];
                this.columnhasUserData = base.Columns["hasUserData"];
                this.columnsdIncidentFK = base.Columns["sdIncidentFK"];
                this.columntaskSequence = base.Columns["taskSequence"];
                this.columnsdTaskStatusFK = base.Columns["sdTaskStatusFK"];
                this.columnapproverPartnerUserFK = base.Columns["approverPartnerUserFK"];
                this.columnorgServDeskDefnFK = base.Columns["orgServDeskDefnFK"];
                this.columnresourceTypeFK = base.Columns["resourceTypeFK"];
                this.columnestHours = base.Columns["estHours"];
            }

            /// <summary>
            /// Adds the fourteen typed columns in order, then percentComplete as ordinal 14.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                base.Columns.Add(this.columntranId = new DataColumn("tranId", typeof(decimal)));
                base.Columns.Add(this.columneffId = new DataColumn("effId", typeof(decimal)));
                base.Columns.Add(this.columnstatus = new DataColumn("status", typeof(int)));
                base.Columns.Add(this.columnhasUserData = new DataColumn("hasUserData", typeof(string)));
                base.Columns.Add(this.columnsdIncidentFK = new DataColumn("sdIncidentFK", typeof(decimal)));
                // taskSequence is an Int32.
                base.Columns.Add(this.columntaskSequence = new DataColumn("taskSequence", typeof(int)));
                base.Columns.Add(this.columnsdTaskStatusFK = new DataColumn("sdTaskStatusFK", typeof(decimal)));
                base.Columns.Add(this.columnapproverPartnerUserFK = new DataColumn("approverPartnerUserFK", typeof(decimal)));
                base.Columns.Add(this.columnorgServDeskDefnFK = new DataColumn("orgServDeskDefnFK", typeof(decimal)));
                base.Columns.Add(this.columnresourceTypeFK = new DataColumn("resourceTypeFK", typeof(decimal)));
                // estHours is a decimal, so fractional estimates such as 2.25 keep their exact
                // value.
                base.Columns.Add(this.columnestHours = new DataColumn("estHours", typeof(decimal)));
                // The task note dialogs write the task's percent complete.
                base.Columns.Add(new DataColumn("percentComplete", typeof(int)));
                // hasUserData is capped at one character.
                this.columnhasUserData.MaxLength = 1;
                // id becomes the primary key.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class sdTaskDetailRow : DataRow {
            /// <summary>
            /// Owning table, cast once to sdTaskDetailDataTable.
            /// </summary>
            private sdTaskDetailDataTable tablesdTaskDetail;

            internal sdTaskDetailRow(DataRowBuilder rb) : base(rb) { this.tablesdTaskDetail = ((sdTaskDetailDataTable)(this.Table)); }
            public decimal id { get { return Typed<decimal>(this, this.tablesdTaskDetail.idColumn); } set { this[this.tablesdTaskDetail.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tablesdTaskDetail.refColumn); } set { this[this.tablesdTaskDetail.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tablesdTaskDetail.partitionIdColumn); } set { this[this.tablesdTaskDetail.partitionIdColumn] = value; } }
            public int status { get { return Typed<int>(this, this.tablesdTaskDetail.statusColumn); } set { this[this.tablesdTaskDetail.statusColumn] = value; } }
            public string hasUserData { get { return Text(this, this.tablesdTaskDetail.hasUserDataColumn); } set { this[this.tablesdTaskDetail.hasUserDataColumn] = value; } }
            /// <summary>
            /// sdIncidentFK is a decimal with a null test.
            /// </summary>
            public decimal sdIncidentFK { get { return Typed<decimal>(this, this.tablesdTaskDetail.sdIncidentFKColumn); } set { this[this.tablesdTaskDetail.sdIncidentFKColumn] = value; } }
            public bool IssdIncidentFKNull() { return this.IsNull(this.tablesdTaskDetail.sdIncidentFKColumn); }
            /// <summary>
            /// orgServDeskDefnFK is a decimal with a null test.
            /// </summary>
            public decimal orgServDeskDefnFK { get { return Typed<decimal>(this, this.tablesdTaskDetail.orgServDeskDefnFKColumn); } set { this[this.tablesdTaskDetail.orgServDeskDefnFKColumn] = value; } }
            public bool IsorgServDeskDefnFKNull() { return this.IsNull(this.tablesdTaskDetail.orgServDeskDefnFKColumn); }
            /// <summary>
            /// estHours throws on DBNull; IsestHoursNull separates a missing estimate from 0.
            /// </summary>
            public decimal estHours { get { return Typed<decimal>(this, this.tablesdTaskDetail.estHoursColumn); } set { this[this.tablesdTaskDetail.estHoursColumn] = value; } }
            public bool IsestHoursNull() { return this.IsNull(this.tablesdTaskDetail.estHoursColumn); }
        }

        [Serializable()]
        public partial class sdTaskAssigneeDataTable : TypedTableBase<sdTaskAssigneeRow> {
            /// <summary>
            /// Five column fields.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId, columnsdTaskDetailFK, columnassigneePartnerUserFK;

            /// <summary>
            /// Names the table sdTaskAssignee and builds its five columns and id key.
            /// </summary>
            public sdTaskAssigneeDataTable() { this.TableName = "sdTaskAssignee"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal sdTaskAssigneeDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            public DataColumn sdTaskDetailFKColumn { get { return this.columnsdTaskDetailFK; } }
            public DataColumn assigneePartnerUserFKColumn { get { return this.columnassigneePartnerUserFK; } }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row already in a table and
            /// ConstraintException for a repeated id while constraints are enforced.
            /// </summary>
            public void AddsdTaskAssigneeRow(sdTaskAssigneeRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new sdTaskAssigneeDataTable(); }
            public sdTaskAssigneeRow NewsdTaskAssigneeRow() { return ((sdTaskAssigneeRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new sdTaskAssigneeRow(builder); }
            protected override Type GetRowType() { return typeof(sdTaskAssigneeRow); }

            /// <summary>
            /// Rebinds the five fields by name.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columnsdTaskDetailFK = base.Columns["sdTaskDetailFK"];
                this.columnassigneePartnerUserFK = base.Columns["assigneePartnerUserFK"];
            }

            /// <summary>
            /// Adds the five columns in order.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                base.Columns.Add(this.columnsdTaskDetailFK = new DataColumn("sdTaskDetailFK", typeof(decimal)));
                base.Columns.Add(this.columnassigneePartnerUserFK = new DataColumn("assigneePartnerUserFK", typeof(decimal)));
                // id becomes the primary key.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class sdTaskAssigneeRow : DataRow {
            /// <summary>
            /// Owning table, cast once to sdTaskAssigneeDataTable.
            /// </summary>
            private sdTaskAssigneeDataTable tablesdTaskAssignee;

            internal sdTaskAssigneeRow(DataRowBuilder rb) : base(rb) { this.tablesdTaskAssignee = ((sdTaskAssigneeDataTable)(this.Table)); }
            public decimal id { get { return Typed<decimal>(this, this.tablesdTaskAssignee.idColumn); } set { this[this.tablesdTaskAssignee.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tablesdTaskAssignee.refColumn); } set { this[this.tablesdTaskAssignee.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tablesdTaskAssignee.partitionIdColumn); } set { this[this.tablesdTaskAssignee.partitionIdColumn] = value; } }
            /// <summary>
            /// sdTaskDetailFK is a decimal with a null test.
            /// </summary>
            public decimal sdTaskDetailFK { get { return Typed<decimal>(this, this.tablesdTaskAssignee.sdTaskDetailFKColumn); } set { this[this.tablesdTaskAssignee.sdTaskDetailFKColumn] = value; } }
            public bool IssdTaskDetailFKNull() { return this.IsNull(this.tablesdTaskAssignee.sdTaskDetailFKColumn); }
            /// <summary>
            /// assigneePartnerUserFK is a decimal with a null test.
            /// </summary>
            public decimal assigneePartnerUserFK { get { return Typed<decimal>(this, this.tablesdTaskAssignee.assigneePartnerUserFKColumn); } set { this[this.tablesdTaskAssignee.assigneePartnerUserFKColumn] = value; } }
            public bool IsassigneePartnerUserFKNull() { return this.IsNull(this.tablesdTaskAssignee.assigneePartnerUserFKColumn); }
        }

        [Serializable()]
        public partial class ResourceTypeDataTable : TypedTableBase<ResourceTypeRow> {
            /// <summary>
            /// Three column fields: id, ref and partitionId.
            /// </summary>
            private DataColumn columnid, columnref, columnpartitionId;

            /// <summary>
            /// Names the table ResourceType and builds its three columns and id key.
            /// </summary>
            public ResourceTypeDataTable() { this.TableName = "ResourceType"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal ResourceTypeDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn refColumn { get { return this.columnref; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row already in a table and
            /// ConstraintException for a repeated id while constraints are enforced.
            /// </summary>
            public void AddResourceTypeRow(ResourceTypeRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new ResourceTypeDataTable(); }
            public ResourceTypeRow NewResourceTypeRow() { return ((ResourceTypeRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new ResourceTypeRow(builder); }
            protected override Type GetRowType() { return typeof(ResourceTypeRow); }

            /// <summary>
            /// Rebinds the three fields by name.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columnpartitionId = base.Columns["partitionId"];
            }

            /// <summary>
            /// Adds id, ref and partitionId in that order.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnref = new DataColumn("ref", typeof(string)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                // id becomes the primary key.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class ResourceTypeRow : DataRow {
            /// <summary>
            /// Owning table, cast once to ResourceTypeDataTable.
            /// </summary>
            private ResourceTypeDataTable tableResourceType;

            internal ResourceTypeRow(DataRowBuilder rb) : base(rb) { this.tableResourceType = ((ResourceTypeDataTable)(this.Table)); }
            /// <summary>
            /// id throws on DBNull; _ref reads DBNull as "".
            /// </summary>
            public decimal id { get { return Typed<decimal>(this, this.tableResourceType.idColumn); } set { this[this.tableResourceType.idColumn] = value; } }
            public string _ref { get { return Text(this, this.tableResourceType.refColumn); } set { this[this.tableResourceType.refColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableResourceType.partitionIdColumn); } set { this[this.tableResourceType.partitionIdColumn] = value; } }
        }

        [Serializable()]
        public partial class workordersDataTable : TypedTableBase<workordersRow> {
            /// <summary>
            /// Three column fields: id, partitionId and workOrderNumber.
            /// </summary>
            private DataColumn columnid, columnpartitionId, columnworkOrderNumber;

            /// <summary>
            /// Names the table workorders and builds its three columns and id key.
            /// </summary>
            public workordersDataTable() { this.TableName = "workorders"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal workordersDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn partitionIdColumn { get { return this.columnpartitionId; } }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row already in a table and
            /// ConstraintException for a repeated id while constraints are enforced.
            /// </summary>
            public void AddworkordersRow(workordersRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new workordersDataTable(); }
            public workordersRow NewworkordersRow() { return ((workordersRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new workordersRow(builder); }
            protected override Type GetRowType() { return typeof(workordersRow); }

            /// <summary>
            /// Rebinds the three fields by name.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnpartitionId = base.Columns["partitionId"];
                this.columnworkOrderNumber = base.Columns["workOrderNumber"];
            }

            /// <summary>
            /// Adds id, partitionId and workOrderNumber in that order.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnpartitionId = new DataColumn("partitionId", typeof(decimal)));
                // workOrderNumber is text with no length cap.
                base.Columns.Add(this.columnworkOrderNumber = new DataColumn("workOrderNumber", typeof(string)));
                // id becomes the primary key.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class workordersRow : DataRow {
            /// <summary>
            /// Owning table, cast once to workordersDataTable.
            /// </summary>
            private workordersDataTable tableworkorders;

            internal workordersRow(DataRowBuilder rb) : base(rb) { this.tableworkorders = ((workordersDataTable)(this.Table)); }
            /// <summary>
            /// id and partitionId throw on DBNull and have no null tests.
            /// </summary>
            public decimal id { get { return Typed<decimal>(this, this.tableworkorders.idColumn); } set { this[this.tableworkorders.idColumn] = value; } }
            public decimal partitionId { get { return Typed<decimal>(this, this.tableworkorders.partitionIdColumn); } set { this[this.tableworkorders.partitionIdColumn] = value; } }
        }

        [Serializable()]
        public partial class SDEmailIncidentDataTable : TypedTableBase<SDEmailIncidentRow> {
            /// <summary>
            /// Five column fields: id, partitionid, IncidentIdFK, MessageId and DTStamp.
            /// </summary>
            private DataColumn columnid, columnpartitionid, columnIncidentIdFK, columnMessageId, columnDTStamp;

            /// <summary>
            /// Names the table SDEmailIncident and builds its five columns and id key.
            /// </summary>
            public SDEmailIncidentDataTable() { this.TableName = "SDEmailIncident"; this.BeginInit(); this.InitClass(); this.EndInit(); }

            internal SDEmailIncidentDataTable(DataTable table) { this.TableName = table.TableName; }
            public DataColumn idColumn { get { return this.columnid; } }
            public DataColumn partitionidColumn { get { return this.columnpartitionid; } }
            public DataColumn IncidentIdFKColumn { get { return this.columnIncidentIdFK; } }
            public DataColumn MessageIdColumn { get { return this.columnMessageId; } }
            public DataColumn DTStampColumn { get { return this.columnDTStamp; } }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row already in a table and
            /// ConstraintException for a repeated id while constraints are enforced.
            /// </summary>
            public void AddSDEmailIncidentRow(SDEmailIncidentRow row) { this.Rows.Add(row); }
            protected override DataTable CreateInstance() { return new SDEmailIncidentDataTable(); }
            public SDEmailIncidentRow NewSDEmailIncidentRow() { return ((SDEmailIncidentRow)(this.NewRow())); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new SDEmailIncidentRow(builder); }
            protected override Type GetRowType() { return typeof(SDEmailIncidentRow); }

            /// <summary>
            /// Rebinds the five fields by name, keeping the lower-case partitionid spelling.
            /// </summary>
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnpartitionid = base.Columns["partitionid"];
                this.columnIncidentIdFK = base.Columns["IncidentIdFK"];
                this.columnMessageId = base.Columns["MessageId"];
                this.columnDTStamp = base.Columns["DTStamp"];
            }

            /// <summary>
            /// Adds the five columns in order.
            /// </summary>
            private void InitClass() {
                base.Columns.Add(this.columnid = new DataColumn("id", typeof(decimal)));
                base.Columns.Add(this.columnpartitionid = new DataColumn("partitionid", typeof(decimal)));
                // IncidentIdFK is a string column, so the row property reads it through Text and a
                // DBNull value comes back as "".
                base.Columns.Add(this.columnIncidentIdFK = new DataColumn("IncidentIdFK", typeof(string)));
                // MessageId is text with no length cap.
                base.Columns.Add(this.columnMessageId = new DataColumn("MessageId", typeof(string)));
                // DTStamp is a DateTime.
                base.Columns.Add(this.columnDTStamp = new DataColumn("DTStamp", typeof(DateTime)));
                // id becomes the primary key; MessageId values may repeat across rows.
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
            }
        }

        public partial class SDEmailIncidentRow : DataRow {
            /// <summary>
            /// Owning table, cast once to SDEmailIncidentDataTable.
            /// </summary>
            private SDEmailIncidentDataTable tableSDEmailIncident;

            internal SDEmailIncidentRow(DataRowBuilder rb) : base(rb) { this.tableSDEmailIncident = ((SDEmailIncidentDataTable)(this.Table)); }
            public decimal id { get { return Typed<decimal>(this, this.tableSDEmailIncident.idColumn); } set { this[this.tableSDEmailIncident.idColumn] = value; } }
            public decimal partitionid { get { return Typed<decimal>(this, this.tableSDEmailIncident.partitionidColumn); } set { this[this.tableSDEmailIncident.partitionidColumn] = value; } }
            /// <summary>
            /// IncidentIdFK and MessageId read as text, so a missing value reads as "" rather than
            /// throwing.
            /// </summary>
            public string IncidentIdFK { get { return Text(this, this.tableSDEmailIncident.IncidentIdFKColumn); } set { this[this.tableSDEmailIncident.IncidentIdFKColumn] = value; } }
            public string MessageId { get { return Text(this, this.tableSDEmailIncident.MessageIdColumn); } set { this[this.tableSDEmailIncident.MessageIdColumn] = value; } }
            /// <summary>
            /// DTStamp throws on DBNull and has no null test.
            /// </summary>
            public DateTime DTStamp { get { return Typed<DateTime>(this, this.tableSDEmailIncident.DTStampColumn); } set { this[this.tableSDEmailIncident.DTStampColumn] = value; } }
        }

        /// <summary>A text column's value; empty for null (the typed columns' null value).</summary>
        private static string Text(DataRow row, DataColumn column) {
            // Reads the row's current value for the column. On a deleted row this indexer throws
            // DeletedRowInaccessibleException, and a column from another table throws
            // ArgumentException.
            object value = row[column];
            // The cast to string expects a text column; any non-null value of another type throws
            // InvalidCastException. For example, a null sdSummary reads as "", and a stored
            // "Printer down" reads as itself.
            return value is DBNull ? string.Empty : (string)value;
        }

        /// <summary>A column value as its type; a null value is a StrongTypingException, as typed rows have it.</summary>
        private static T Typed<T>(DataRow row, DataColumn column) {
            // Same indexer read as Text, with the same exceptions for deleted rows and columns
            // from other tables.
            object value = row[column];
            // DBNull never reaches the cast; it becomes StrongTypingException, whose message names
            // the column and table, as in "The value for column 'escTime' in table 'SDStage' is
            // DBNull."
            if (value is DBNull)
                throw new StrongTypingException(string.Format("The value for column '{0}' in table '{1}' is DBNull.", column.ColumnName, row.Table.TableName), null);
            // (T)value is an unbox, so T must match the stored type exactly. Typed<int> on the
            // Int32 adminGroupId column works, while Typed<decimal> on it would throw
            // InvalidCastException instead of widening.
            return (T)value;
        }
    }
}

namespace Pridavex.Context.SDIncidents {
    using System;
    
    
    public partial class dsSDIncidents : global::System.Data.DataSet {
        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class SDIncidentDataTable : global::System.Data.TypedTableBase<SDIncidentRow> {
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            internal void InitVars() {
                this.columnid = base.Columns["id"];
                this.columnref = base.Columns["ref"];
                this.columntranId = base.Columns["tranId"];
                this.columneffId = base.Columns["effId"];
                this.columnstatus = base.Columns["status"];
                this.columnhasUserData = base.Columns["hasUserData"];
                this.columnincidentSequence = base.Columns["incidentSequence"];
                this.columnorgServDeskDefnFK = base.Columns["orgServDeskDefnFK"];
                this.columnsdStageFK = base.Columns["sdStageFK"];
                this.columnsdStageTranFK = base.Columns["sdStageTranFK"];
                this.columnsdStatusFK = base.Columns["sdStatusFK"];
                this.columnsdPriorityFK = base.Columns["sdPriorityFK"];
                this.columnsdSeverityFK = base.Columns["sdSeverityFK"];
                this.columnsdSolutionTypeFK = base.Columns["sdSolutionTypeFK"];
                this.columnsdCategoryFK = base.Columns["sdCategoryFK"];
                this.columncreationDateTime = base.Columns["creationDateTime"];
                this.columnparticipantFlag = base.Columns["participantFlag"];
                this.columnincidentClosedFlag = base.Columns["incidentClosedFlag"];
                this.columnclosedDateTime = base.Columns["closedDateTime"];
                this.columnsdSummary = base.Columns["sdSummary"];
                this.columnsdDesc = base.Columns["sdDesc"];
                this.columnsubmitterType = base.Columns["submitterType"];
                this.columnpartnerUserFK = base.Columns["partnerUserFK"];
                this.columnsdParticipantFK = base.Columns["sdParticipantFK"];
                this.columnsubmitterName = base.Columns["submitterName"];
                this.columnsubmitterEmailAddr = base.Columns["submitterEmailAddr"];
                this.columnsubmitterPhone = base.Columns["submitterPhone"];
                this.columnassigneeType = base.Columns["assigneeType"];
                this.columnassigneePoolFK = base.Columns["assigneePoolFK"];
                this.columnassigneeParticipantFK = base.Columns["assigneeParticipantFK"];
                this.columnactualCompletedDate = base.Columns["actualCompletedDate"];
                this.columnexpectedDueDate = base.Columns["expectedDueDate"];
                this.columnactualResolutionDate = base.Columns["actualResolutionDate"];
                this.columnorganizationFK = base.Columns["organizationFK"];
                this.columnorgStaffFK = base.Columns["orgStaffFK"];
                this.columnmachineFK = base.Columns["machineFK"];
                this.columnmarkUnreadFLAG = base.Columns["markUnreadFLAG"];
                this.columnsdArchieveFlag = base.Columns["sdArchieveFlag"];
                this.columnsdErrorFlag = base.Columns["sdErrorFlag"];
                this.columnsdErrorMessage = base.Columns["sdErrorMessage"];
                this.columncurrentStageFK = base.Columns["currentStageFK"];
                this.columncurrentStageStartDateTime = base.Columns["currentStageStartDateTime"];
                this.columncurrentStageEscDateTime = base.Columns["currentStageEscDateTime"];
                this.columncurrentStageGoalDateTime = base.Columns["currentStageGoalDateTime"];
                this.columnescProcAssignedFlag = base.Columns["escProcAssignedFlag"];
                this.columngoalProcAssignedFlag = base.Columns["goalProcAssignedFlag"];
                this.columngoalExceedFlag = base.Columns["goalExceedFlag"];
                this.columnpolicyRuleFK = base.Columns["policyRuleFK"];
                this.columnkprocEscFK = base.Columns["kprocEscFK"];
                this.columnkprocGoalFK = base.Columns["kprocGoalFK"];
                this.columnnotificationFlag = base.Columns["notificationFlag"];
                this.columnchangeMask = base.Columns["changeMask"];
                this.columnincidentEditorFK = base.Columns["incidentEditorFK"];
                this.columnincidentEditDateTime = base.Columns["incidentEditDateTime"];
                this.columnsusKprocEscFK = base.Columns["susKprocEscFK"];
                this.columnsusKprocGoalFK = base.Columns["susKprocGoalFK"];
                this.columnsdIncidentActivityFK = base.Columns["sdIncidentActivityFK"];
                this.columnsystemGenFlag = base.Columns["systemGenFlag"];
                this.columndueDateTime = base.Columns["dueDateTime"];
                this.columnsdReceiptFK = base.Columns["sdReceiptFK"];
                this.columnciElementFK = base.Columns["ciElementFK"];
                this.columnsolutionNote = base.Columns["solutionNote"];
                this.columncustomFields = base.Columns["customFields"];
                this.columnmachineGroupID = base.Columns["machineGroupID"];
                this.columnassigneeAdminGroupId = base.Columns["assigneeAdminGroupId"];
                this.columnassigneePartnerUserFK = base.Columns["assigneePartnerUserFK"];
                this.columneditingpartnerUserFK = base.Columns["editingpartnerUserFK"];
                this.columnpromiseDateTime = base.Columns["promiseDateTime"];
                this.columnescLevel = base.Columns["escLevel"];
                this.columnlockTime = base.Columns["lockTime"];
                this.columnlockPartnerUserFK = base.Columns["lockPartnerUserFK"];
                this.columnpartitionid = base.Columns["partitionid"];
                this.columnmachineGroupFK = base.Columns["machineGroupFK"];
                this.columnstageGoalTimeRemaining = base.Columns["stageGoalTimeRemaining"];
                this.columnticketGoalTimeRemaining = base.Columns["ticketGoalTimeRemaining"];
                this.columnsourceType = base.Columns["sourceType"];
                this.columnlastPublicUpdate = base.Columns["lastPublicUpdate"];
                this.columnworkPerformedDateTime = base.Columns["workPerformedDateTime"];
                this.columnworkOrderDetailFK = base.Columns["workOrderDetailFK"];
                this.columnpreviousStageFK = base.Columns["previousStageFK"];
                this.columneditingTemplate = base.Columns["editingTemplate"];
                this.columnmerged = base.Columns["merged"];
                this.columnmergedResult = base.Columns["mergedResult"];
                this.columninventoryAssetID = base.Columns["inventoryAssetID"];
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            private void InitClass() {
                this.columnid = new global::System.Data.DataColumn("id", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnid);
                this.columnref = new global::System.Data.DataColumn("ref", typeof(string), null, global::System.Data.MappingType.Element);
                this.columnref.ExtendedProperties.Add("Generator_ColumnPropNameInTable", "refColumn");
                this.columnref.ExtendedProperties.Add("Generator_ColumnVarNameInTable", "columnref");
                this.columnref.ExtendedProperties.Add("Generator_UserColumnName", "ref");
                base.Columns.Add(this.columnref);
                this.columntranId = new global::System.Data.DataColumn("tranId", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntranId);
                this.columneffId = new global::System.Data.DataColumn("effId", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columneffId);
                this.columnstatus = new global::System.Data.DataColumn("status", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnstatus);
                this.columnhasUserData = new global::System.Data.DataColumn("hasUserData", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnhasUserData);
                this.columnincidentSequence = new global::System.Data.DataColumn("incidentSequence", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnincidentSequence);
                this.columnorgServDeskDefnFK = new global::System.Data.DataColumn("orgServDeskDefnFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnorgServDeskDefnFK);
                this.columnsdStageFK = new global::System.Data.DataColumn("sdStageFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsdStageFK);
                this.columnsdStageTranFK = new global::System.Data.DataColumn("sdStageTranFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsdStageTranFK);
                this.columnsdStatusFK = new global::System.Data.DataColumn("sdStatusFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsdStatusFK);
                this.columnsdPriorityFK = new global::System.Data.DataColumn("sdPriorityFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsdPriorityFK);
                this.columnsdSeverityFK = new global::System.Data.DataColumn("sdSeverityFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsdSeverityFK);
                this.columnsdSolutionTypeFK = new global::System.Data.DataColumn("sdSolutionTypeFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsdSolutionTypeFK);
                this.columnsdCategoryFK = new global::System.Data.DataColumn("sdCategoryFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsdCategoryFK);
                this.columncreationDateTime = new global::System.Data.DataColumn("creationDateTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columncreationDateTime);
                this.columnparticipantFlag = new global::System.Data.DataColumn("participantFlag", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnparticipantFlag);
                this.columnincidentClosedFlag = new global::System.Data.DataColumn("incidentClosedFlag", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnincidentClosedFlag);
                this.columnclosedDateTime = new global::System.Data.DataColumn("closedDateTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnclosedDateTime);
                this.columnsdSummary = new global::System.Data.DataColumn("sdSummary", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsdSummary);
                this.columnsdDesc = new global::System.Data.DataColumn("sdDesc", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsdDesc);
                this.columnsubmitterType = new global::System.Data.DataColumn("submitterType", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsubmitterType);
                this.columnpartnerUserFK = new global::System.Data.DataColumn("partnerUserFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnpartnerUserFK);
                this.columnsdParticipantFK = new global::System.Data.DataColumn("sdParticipantFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsdParticipantFK);
                this.columnsubmitterName = new global::System.Data.DataColumn("submitterName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsubmitterName);
                this.columnsubmitterEmailAddr = new global::System.Data.DataColumn("submitterEmailAddr", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsubmitterEmailAddr);
                this.columnsubmitterPhone = new global::System.Data.DataColumn("submitterPhone", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsubmitterPhone);
                this.columnassigneeType = new global::System.Data.DataColumn("assigneeType", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnassigneeType);
                this.columnassigneePoolFK = new global::System.Data.DataColumn("assigneePoolFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnassigneePoolFK);
                this.columnassigneeParticipantFK = new global::System.Data.DataColumn("assigneeParticipantFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnassigneeParticipantFK);
                this.columnactualCompletedDate = new global::System.Data.DataColumn("actualCompletedDate", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnactualCompletedDate);
                this.columnexpectedDueDate = new global::System.Data.DataColumn("expectedDueDate", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnexpectedDueDate);
                this.columnactualResolutionDate = new global::System.Data.DataColumn("actualResolutionDate", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnactualResolutionDate);
                this.columnorganizationFK = new global::System.Data.DataColumn("organizationFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnorganizationFK);
                this.columnorgStaffFK = new global::System.Data.DataColumn("orgStaffFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnorgStaffFK);
                this.columnmachineFK = new global::System.Data.DataColumn("machineFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmachineFK);
                this.columnmarkUnreadFLAG = new global::System.Data.DataColumn("markUnreadFLAG", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmarkUnreadFLAG);
                this.columnsdArchieveFlag = new global::System.Data.DataColumn("sdArchieveFlag", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsdArchieveFlag);
                this.columnsdErrorFlag = new global::System.Data.DataColumn("sdErrorFlag", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsdErrorFlag);
                this.columnsdErrorMessage = new global::System.Data.DataColumn("sdErrorMessage", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsdErrorMessage);
                this.columncurrentStageFK = new global::System.Data.DataColumn("currentStageFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columncurrentStageFK);
                this.columncurrentStageStartDateTime = new global::System.Data.DataColumn("currentStageStartDateTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columncurrentStageStartDateTime);
                this.columncurrentStageEscDateTime = new global::System.Data.DataColumn("currentStageEscDateTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columncurrentStageEscDateTime);
                this.columncurrentStageGoalDateTime = new global::System.Data.DataColumn("currentStageGoalDateTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columncurrentStageGoalDateTime);
                this.columnescProcAssignedFlag = new global::System.Data.DataColumn("escProcAssignedFlag", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnescProcAssignedFlag);
                this.columngoalProcAssignedFlag = new global::System.Data.DataColumn("goalProcAssignedFlag", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columngoalProcAssignedFlag);
                this.columngoalExceedFlag = new global::System.Data.DataColumn("goalExceedFlag", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columngoalExceedFlag);
                this.columnpolicyRuleFK = new global::System.Data.DataColumn("policyRuleFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnpolicyRuleFK);
                this.columnkprocEscFK = new global::System.Data.DataColumn("kprocEscFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnkprocEscFK);
                this.columnkprocGoalFK = new global::System.Data.DataColumn("kprocGoalFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnkprocGoalFK);
                this.columnnotificationFlag = new global::System.Data.DataColumn("notificationFlag", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnnotificationFlag);
                this.columnchangeMask = new global::System.Data.DataColumn("changeMask", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnchangeMask);
                this.columnincidentEditorFK = new global::System.Data.DataColumn("incidentEditorFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnincidentEditorFK);
                this.columnincidentEditDateTime = new global::System.Data.DataColumn("incidentEditDateTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnincidentEditDateTime);
                this.columnsusKprocEscFK = new global::System.Data.DataColumn("susKprocEscFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsusKprocEscFK);
                this.columnsusKprocGoalFK = new global::System.Data.DataColumn("susKprocGoalFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsusKprocGoalFK);
                this.columnsdIncidentActivityFK = new global::System.Data.DataColumn("sdIncidentActivityFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsdIncidentActivityFK);
                this.columnsystemGenFlag = new global::System.Data.DataColumn("systemGenFlag", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsystemGenFlag);
                this.columndueDateTime = new global::System.Data.DataColumn("dueDateTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columndueDateTime);
                this.columnsdReceiptFK = new global::System.Data.DataColumn("sdReceiptFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsdReceiptFK);
                this.columnciElementFK = new global::System.Data.DataColumn("ciElementFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnciElementFK);
                this.columnsolutionNote = new global::System.Data.DataColumn("solutionNote", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsolutionNote);
                this.columncustomFields = new global::System.Data.DataColumn("customFields", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columncustomFields);
                this.columnmachineGroupID = new global::System.Data.DataColumn("machineGroupID", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmachineGroupID);
                this.columnassigneeAdminGroupId = new global::System.Data.DataColumn("assigneeAdminGroupId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnassigneeAdminGroupId);
                this.columnassigneePartnerUserFK = new global::System.Data.DataColumn("assigneePartnerUserFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnassigneePartnerUserFK);
                this.columneditingpartnerUserFK = new global::System.Data.DataColumn("editingpartnerUserFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columneditingpartnerUserFK);
                this.columnpromiseDateTime = new global::System.Data.DataColumn("promiseDateTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnpromiseDateTime);
                this.columnescLevel = new global::System.Data.DataColumn("escLevel", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnescLevel);
                this.columnlockTime = new global::System.Data.DataColumn("lockTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnlockTime);
                this.columnlockPartnerUserFK = new global::System.Data.DataColumn("lockPartnerUserFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnlockPartnerUserFK);
                this.columnpartitionid = new global::System.Data.DataColumn("partitionid", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnpartitionid);
                this.columnmachineGroupFK = new global::System.Data.DataColumn("machineGroupFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmachineGroupFK);
                this.columnstageGoalTimeRemaining = new global::System.Data.DataColumn("stageGoalTimeRemaining", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnstageGoalTimeRemaining);
                this.columnticketGoalTimeRemaining = new global::System.Data.DataColumn("ticketGoalTimeRemaining", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnticketGoalTimeRemaining);
                this.columnsourceType = new global::System.Data.DataColumn("sourceType", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsourceType);
                this.columnlastPublicUpdate = new global::System.Data.DataColumn("lastPublicUpdate", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnlastPublicUpdate);
                this.columnworkPerformedDateTime = new global::System.Data.DataColumn("workPerformedDateTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnworkPerformedDateTime);
                this.columnworkOrderDetailFK = new global::System.Data.DataColumn("workOrderDetailFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnworkOrderDetailFK);
                this.columnpreviousStageFK = new global::System.Data.DataColumn("previousStageFK", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnpreviousStageFK);
                this.columneditingTemplate = new global::System.Data.DataColumn("editingTemplate", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columneditingTemplate);
                this.columnmerged = new global::System.Data.DataColumn("merged", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmerged);
                this.columnmergedResult = new global::System.Data.DataColumn("mergedResult", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmergedResult);
                this.columninventoryAssetID = new global::System.Data.DataColumn("inventoryAssetID", typeof(decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columninventoryAssetID);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columnid}, true));
                this.columnid.AllowDBNull = false;
                this.columnid.Unique = true;
                this.columnref.AllowDBNull = false;
                this.columnref.MaxLength = 100;
                this.columntranId.AllowDBNull = false;
                this.columneffId.AllowDBNull = false;
                this.columnstatus.AllowDBNull = false;
                this.columnhasUserData.AllowDBNull = false;
                this.columnhasUserData.MaxLength = 1;
                this.columnparticipantFlag.MaxLength = 1;
                this.columnincidentClosedFlag.MaxLength = 1;
                this.columnsdSummary.MaxLength = 256;
                this.columnsdDesc.MaxLength = 2147483647;
                this.columnsubmitterType.AllowDBNull = false;
                this.columnsubmitterType.MaxLength = 256;
                this.columnsubmitterName.MaxLength = 100;
                this.columnsubmitterEmailAddr.MaxLength = 1000;
                this.columnsubmitterPhone.MaxLength = 100;
                this.columnassigneeType.AllowDBNull = false;
                this.columnassigneeType.MaxLength = 256;
                this.columnmarkUnreadFLAG.MaxLength = 1;
                this.columnsdArchieveFlag.MaxLength = 1;
                this.columnsdErrorFlag.MaxLength = 1;
                this.columnsdErrorMessage.MaxLength = 256;
                this.columnescProcAssignedFlag.MaxLength = 1;
                this.columngoalProcAssignedFlag.MaxLength = 1;
                this.columngoalExceedFlag.MaxLength = 1;
                this.columnnotificationFlag.MaxLength = 1;
                this.columnchangeMask.MaxLength = 40;
                this.columnsystemGenFlag.AllowDBNull = false;
                this.columnsystemGenFlag.MaxLength = 1;
                this.columnsolutionNote.MaxLength = 2147483647;
                this.columncustomFields.MaxLength = 2147483647;
                this.columnmachineGroupID.MaxLength = 100;
                this.columnpartitionid.AllowDBNull = false;
                this.columnsourceType.MaxLength = 50;
                this.columneditingTemplate.MaxLength = 100;
                this.columnmerged.AllowDBNull = false;
                this.columnmerged.DefaultValue = ((object)(false));
                this.columnmergedResult.AllowDBNull = false;
                this.columnmergedResult.DefaultValue = ((object)(false));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public SDIncidentRow NewSDIncidentRow() {
                return ((SDIncidentRow)(this.NewRow()));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new SDIncidentRow(builder);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override global::System.Type GetRowType() {
                return typeof(SDIncidentRow);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.SDIncidentRowChanged != null)) {
                    this.SDIncidentRowChanged(this, new SDIncidentRowChangeEvent(((SDIncidentRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.SDIncidentRowChanging != null)) {
                    this.SDIncidentRowChanging(this, new SDIncidentRowChangeEvent(((SDIncidentRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.SDIncidentRowDeleted != null)) {
                    this.SDIncidentRowDeleted(this, new SDIncidentRowChangeEvent(((SDIncidentRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.SDIncidentRowDeleting != null)) {
                    this.SDIncidentRowDeleting(this, new SDIncidentRowChangeEvent(((SDIncidentRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public void RemoveSDIncidentRow(SDIncidentRow row) {
                this.Rows.Remove(row);
            }
        }
    }
}
#pragma warning restore 1591

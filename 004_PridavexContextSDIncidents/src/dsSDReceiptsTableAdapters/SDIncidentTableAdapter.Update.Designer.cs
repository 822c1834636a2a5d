namespace Pridavex.Context.SDIncidents.dsSDReceiptsTableAdapters {
    /// <summary>
    ///Represents the connection and commands used to retrieve and save data.
    ///</summary>
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.ComponentModel.DataObjectAttribute(true)]
    [global::System.ComponentModel.DesignerAttribute("Microsoft.VSDesigner.DataSource.Design.TableAdapterDesigner, Microsoft.VSDesigner" +
        ", Version=10.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.TableAdapter")]
    public partial class SDIncidentTableAdapter : global::System.ComponentModel.Component {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.TableAdapter")]
        [global::System.ComponentModel.DataObjectMethodAttribute(global::System.ComponentModel.DataObjectMethodType.Update, true)]
        public virtual int Update(decimal id, string _ref, decimal partitionId, decimal tranId, decimal effId, int status, string hasUserData, global::System.Nullable<int> incidentSequence, global::System.Nullable<decimal> orgServDeskDefnFK, global::System.Nullable<decimal> sdStageFK, global::System.Nullable<decimal> sdStageTranFK, global::System.Nullable<decimal> sdStatusFK, global::System.Nullable<decimal> sdPriorityFK, global::System.Nullable<decimal> sdSeverityFK, global::System.Nullable<decimal> sdSolutionTypeFK, global::System.Nullable<decimal> sdCategoryFK, global::System.Nullable<decimal> sdSubCategoryFK, global::System.Nullable<System.DateTime> creationDateTime, global::System.Nullable<System.DateTime> promiseDateTime, string participantFlag, string incidentClosedFlag, global::System.Nullable<System.DateTime> closedDateTime, string sdSummary, string sdDesc, string submitterType, global::System.Nullable<decimal> partnerUserFK, global::System.Nullable<decimal> sdParticipantFK, string submitterName, string submitterEmailAddr, string submitterPhone, string assigneeType, global::System.Nullable<decimal> assigneePoolFK, global::System.Nullable<decimal> assigneeParticipantFK, global::System.Nullable<int> assigneeAdminGroupId, global::System.Nullable<decimal> assigneePartnerUserFK, global::System.Nullable<System.DateTime> actualCompletedDate, global::System.Nullable<System.DateTime> expectedDueDate, global::System.Nullable<System.DateTime> actualResolutionDate, global::System.Nullable<decimal> organizationFK, global::System.Nullable<decimal> orgStaffFK, string machineGroupID, global::System.Nullable<decimal> machineFK, string markUnreadFLAG, string sdArchieveFlag, string sdErrorFlag, string sdErrorMessage, global::System.Nullable<decimal> currentStageFK, global::System.Nullable<System.DateTime> currentStageStartDateTime, global::System.Nullable<System.DateTime> currentStageEscDateTime, global::System.Nullable<System.DateTime> currentStageGoalDateTime, string escProcAssignedFlag, string goalProcAssignedFlag, string goalExceedFlag, global::System.Nullable<decimal> policyRuleFK, global::System.Nullable<decimal> kprocEscFK, global::System.Nullable<decimal> kprocGoalFK, string notificationFlag, string changeMask, global::System.Nullable<decimal> editingpartnerUserFK, global::System.Nullable<decimal> incidentEditorFK, global::System.Nullable<System.DateTime> incidentEditDateTime, global::System.Nullable<decimal> susKprocEscFK, global::System.Nullable<decimal> susKprocGoalFK, global::System.Nullable<decimal> sdIncidentActivityFK, string systemGenFlag, global::System.Nullable<System.DateTime> dueDateTime, global::System.Nullable<decimal> sdReceiptFK, global::System.Nullable<decimal> ciElementFK, string solutionNote, object customFields, global::System.Nullable<int> escLevel, decimal Original_id, string Original_ref, decimal Original_partitionId, decimal Original_tranId, decimal Original_effId, int Original_status, string Original_hasUserData, global::System.Nullable<int> Original_incidentSequence, global::System.Nullable<decimal> Original_orgServDeskDefnFK, global::System.Nullable<decimal> Original_sdStageFK, global::System.Nullable<decimal> Original_sdStageTranFK, global::System.Nullable<decimal> Original_sdStatusFK, global::System.Nullable<decimal> Original_sdPriorityFK, global::System.Nullable<decimal> Original_sdSeverityFK, global::System.Nullable<decimal> Original_sdSolutionTypeFK, global::System.Nullable<decimal> Original_sdCategoryFK, global::System.Nullable<decimal> Original_sdSubCategoryFK, global::System.Nullable<System.DateTime> Original_creationDateTime, global::System.Nullable<System.DateTime> Original_promiseDateTime, string Original_participantFlag, string Original_incidentClosedFlag, global::System.Nullable<System.DateTime> Original_closedDateTime, string Original_sdSummary, string Original_sdDesc, string Original_submitterType, global::System.Nullable<decimal> Original_partnerUserFK, global::System.Nullable<decimal> Original_sdParticipantFK, string Original_submitterName, string Original_submitterEmailAddr, string Original_submitterPhone, string Original_assigneeType, global::System.Nullable<decimal> Original_assigneePoolFK, global::System.Nullable<decimal> Original_assigneeParticipantFK, global::System.Nullable<int> Original_assigneeAdminGroupId, global::System.Nullable<decimal> Original_assigneePartnerUserFK, global::System.Nullable<System.DateTime> Original_actualCompletedDate, global::System.Nullable<System.DateTime> Original_expectedDueDate, global::System.Nullable<System.DateTime> Original_actualResolutionDate, global::System.Nullable<decimal> Original_organizationFK, global::System.Nullable<decimal> Original_orgStaffFK, string Original_machineGroupID, global::System.Nullable<decimal> Original_machineFK, string Original_markUnreadFLAG, string Original_sdArchieveFlag, string Original_sdErrorFlag, string Original_sdErrorMessage, global::System.Nullable<decimal> Original_currentStageFK, global::System.Nullable<System.DateTime> Original_currentStageStartDateTime, global::System.Nullable<System.DateTime> Original_currentStageEscDateTime, global::System.Nullable<System.DateTime> Original_currentStageGoalDateTime, string Original_escProcAssignedFlag, string Original_goalProcAssignedFlag, string Original_goalExceedFlag, global::System.Nullable<decimal> Original_policyRuleFK, global::System.Nullable<decimal> Original_kprocEscFK, global::System.Nullable<decimal> Original_kprocGoalFK, string Original_notificationFlag, string Original_changeMask, global::System.Nullable<decimal> Original_editingpartnerUserFK, global::System.Nullable<decimal> Original_incidentEditorFK, global::System.Nullable<System.DateTime> Original_incidentEditDateTime, global::System.Nullable<decimal> Original_susKprocEscFK, global::System.Nullable<decimal> Original_susKprocGoalFK, global::System.Nullable<decimal> Original_sdIncidentActivityFK, string Original_systemGenFlag, global::System.Nullable<System.DateTime> Original_dueDateTime, global::System.Nullable<decimal> Original_sdReceiptFK, global::System.Nullable<decimal> Original_ciElementFK, string Original_solutionNote, global::System.Nullable<int> Original_escLevel) {
            this.Adapter.UpdateCommand.Parameters[0].Value = ((decimal)(id));
            if ((_ref == null)) {
                throw new global::System.ArgumentNullException("_ref");
            }
            else {
                this.Adapter.UpdateCommand.Parameters[1].Value = ((string)(_ref));
            }
            this.Adapter.UpdateCommand.Parameters[2].Value = ((decimal)(partitionId));
            this.Adapter.UpdateCommand.Parameters[3].Value = ((decimal)(tranId));
            this.Adapter.UpdateCommand.Parameters[4].Value = ((decimal)(effId));
            this.Adapter.UpdateCommand.Parameters[5].Value = ((int)(status));
            if ((hasUserData == null)) {
                throw new global::System.ArgumentNullException("hasUserData");
            }
            else {
                this.Adapter.UpdateCommand.Parameters[6].Value = ((string)(hasUserData));
            }
            if ((incidentSequence.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[7].Value = ((int)(incidentSequence.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[7].Value = global::System.DBNull.Value;
            }
            if ((orgServDeskDefnFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[8].Value = ((decimal)(orgServDeskDefnFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[8].Value = global::System.DBNull.Value;
            }
            if ((sdStageFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[9].Value = ((decimal)(sdStageFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[9].Value = global::System.DBNull.Value;
            }
            if ((sdStageTranFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[10].Value = ((decimal)(sdStageTranFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[10].Value = global::System.DBNull.Value;
            }
            if ((sdStatusFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[11].Value = ((decimal)(sdStatusFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[11].Value = global::System.DBNull.Value;
            }
            if ((sdPriorityFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[12].Value = ((decimal)(sdPriorityFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[12].Value = global::System.DBNull.Value;
            }
            if ((sdSeverityFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[13].Value = ((decimal)(sdSeverityFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[13].Value = global::System.DBNull.Value;
            }
            if ((sdSolutionTypeFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[14].Value = ((decimal)(sdSolutionTypeFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[14].Value = global::System.DBNull.Value;
            }
            if ((sdCategoryFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[15].Value = ((decimal)(sdCategoryFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[15].Value = global::System.DBNull.Value;
            }
            if ((sdSubCategoryFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[16].Value = ((decimal)(sdSubCategoryFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[16].Value = global::System.DBNull.Value;
            }
            if ((creationDateTime.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[17].Value = ((System.DateTime)(creationDateTime.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[17].Value = global::System.DBNull.Value;
            }
            if ((promiseDateTime.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[18].Value = ((System.DateTime)(promiseDateTime.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[18].Value = global::System.DBNull.Value;
            }
            if ((participantFlag == null)) {
                this.Adapter.UpdateCommand.Parameters[19].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[19].Value = ((string)(participantFlag));
            }
            if ((incidentClosedFlag == null)) {
                this.Adapter.UpdateCommand.Parameters[20].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[20].Value = ((string)(incidentClosedFlag));
            }
            if ((closedDateTime.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[21].Value = ((System.DateTime)(closedDateTime.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[21].Value = global::System.DBNull.Value;
            }
            if ((sdSummary == null)) {
                this.Adapter.UpdateCommand.Parameters[22].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[22].Value = ((string)(sdSummary));
            }
            if ((sdDesc == null)) {
                this.Adapter.UpdateCommand.Parameters[23].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[23].Value = ((string)(sdDesc));
            }
            if ((submitterType == null)) {
                throw new global::System.ArgumentNullException("submitterType");
            }
            else {
                this.Adapter.UpdateCommand.Parameters[24].Value = ((string)(submitterType));
            }
            if ((partnerUserFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[25].Value = ((decimal)(partnerUserFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[25].Value = global::System.DBNull.Value;
            }
            if ((sdParticipantFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[26].Value = ((decimal)(sdParticipantFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[26].Value = global::System.DBNull.Value;
            }
            if ((submitterName == null)) {
                this.Adapter.UpdateCommand.Parameters[27].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[27].Value = ((string)(submitterName));
            }
            if ((submitterEmailAddr == null)) {
                this.Adapter.UpdateCommand.Parameters[28].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[28].Value = ((string)(submitterEmailAddr));
            }
            if ((submitterPhone == null)) {
                this.Adapter.UpdateCommand.Parameters[29].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[29].Value = ((string)(submitterPhone));
            }
            if ((assigneeType == null)) {
                throw new global::System.ArgumentNullException("assigneeType");
            }
            else {
                this.Adapter.UpdateCommand.Parameters[30].Value = ((string)(assigneeType));
            }
            if ((assigneePoolFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[31].Value = ((decimal)(assigneePoolFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[31].Value = global::System.DBNull.Value;
            }
            if ((assigneeParticipantFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[32].Value = ((decimal)(assigneeParticipantFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[32].Value = global::System.DBNull.Value;
            }
            if ((assigneeAdminGroupId.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[33].Value = ((int)(assigneeAdminGroupId.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[33].Value = global::System.DBNull.Value;
            }
            if ((assigneePartnerUserFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[34].Value = ((decimal)(assigneePartnerUserFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[34].Value = global::System.DBNull.Value;
            }
            if ((actualCompletedDate.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[35].Value = ((System.DateTime)(actualCompletedDate.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[35].Value = global::System.DBNull.Value;
            }
            if ((expectedDueDate.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[36].Value = ((System.DateTime)(expectedDueDate.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[36].Value = global::System.DBNull.Value;
            }
            if ((actualResolutionDate.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[37].Value = ((System.DateTime)(actualResolutionDate.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[37].Value = global::System.DBNull.Value;
            }
            if ((organizationFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[38].Value = ((decimal)(organizationFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[38].Value = global::System.DBNull.Value;
            }
            if ((orgStaffFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[39].Value = ((decimal)(orgStaffFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[39].Value = global::System.DBNull.Value;
            }
            if ((machineGroupID == null)) {
                this.Adapter.UpdateCommand.Parameters[40].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[40].Value = ((string)(machineGroupID));
            }
            if ((machineFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[41].Value = ((decimal)(machineFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[41].Value = global::System.DBNull.Value;
            }
            if ((markUnreadFLAG == null)) {
                this.Adapter.UpdateCommand.Parameters[42].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[42].Value = ((string)(markUnreadFLAG));
            }
            if ((sdArchieveFlag == null)) {
                this.Adapter.UpdateCommand.Parameters[43].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[43].Value = ((string)(sdArchieveFlag));
            }
            if ((sdErrorFlag == null)) {
                this.Adapter.UpdateCommand.Parameters[44].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[44].Value = ((string)(sdErrorFlag));
            }
            if ((sdErrorMessage == null)) {
                this.Adapter.UpdateCommand.Parameters[45].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[45].Value = ((string)(sdErrorMessage));
            }
            if ((currentStageFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[46].Value = ((decimal)(currentStageFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[46].Value = global::System.DBNull.Value;
            }
            if ((currentStageStartDateTime.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[47].Value = ((System.DateTime)(currentStageStartDateTime.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[47].Value = global::System.DBNull.Value;
            }
            if ((currentStageEscDateTime.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[48].Value = ((System.DateTime)(currentStageEscDateTime.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[48].Value = global::System.DBNull.Value;
            }
            if ((currentStageGoalDateTime.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[49].Value = ((System.DateTime)(currentStageGoalDateTime.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[49].Value = global::System.DBNull.Value;
            }
            if ((escProcAssignedFlag == null)) {
                this.Adapter.UpdateCommand.Parameters[50].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[50].Value = ((string)(escProcAssignedFlag));
            }
            if ((goalProcAssignedFlag == null)) {
                this.Adapter.UpdateCommand.Parameters[51].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[51].Value = ((string)(goalProcAssignedFlag));
            }
            if ((goalExceedFlag == null)) {
                this.Adapter.UpdateCommand.Parameters[52].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[52].Value = ((string)(goalExceedFlag));
            }
            if ((policyRuleFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[53].Value = ((decimal)(policyRuleFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[53].Value = global::System.DBNull.Value;
            }
            if ((kprocEscFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[54].Value = ((decimal)(kprocEscFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[54].Value = global::System.DBNull.Value;
            }
            if ((kprocGoalFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[55].Value = ((decimal)(kprocGoalFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[55].Value = global::System.DBNull.Value;
            }
            if ((notificationFlag == null)) {
                this.Adapter.UpdateCommand.Parameters[56].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[56].Value = ((string)(notificationFlag));
            }
            if ((changeMask == null)) {
                this.Adapter.UpdateCommand.Parameters[57].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[57].Value = ((string)(changeMask));
            }
            if ((editingpartnerUserFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[58].Value = ((decimal)(editingpartnerUserFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[58].Value = global::System.DBNull.Value;
            }
            if ((incidentEditorFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[59].Value = ((decimal)(incidentEditorFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[59].Value = global::System.DBNull.Value;
            }
            if ((incidentEditDateTime.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[60].Value = ((System.DateTime)(incidentEditDateTime.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[60].Value = global::System.DBNull.Value;
            }
            if ((susKprocEscFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[61].Value = ((decimal)(susKprocEscFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[61].Value = global::System.DBNull.Value;
            }
            if ((susKprocGoalFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[62].Value = ((decimal)(susKprocGoalFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[62].Value = global::System.DBNull.Value;
            }
            if ((sdIncidentActivityFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[63].Value = ((decimal)(sdIncidentActivityFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[63].Value = global::System.DBNull.Value;
            }
            if ((systemGenFlag == null)) {
                throw new global::System.ArgumentNullException("systemGenFlag");
            }
            else {
                this.Adapter.UpdateCommand.Parameters[64].Value = ((string)(systemGenFlag));
            }
            if ((dueDateTime.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[65].Value = ((System.DateTime)(dueDateTime.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[65].Value = global::System.DBNull.Value;
            }
            if ((sdReceiptFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[66].Value = ((decimal)(sdReceiptFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[66].Value = global::System.DBNull.Value;
            }
            if ((ciElementFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[67].Value = ((decimal)(ciElementFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[67].Value = global::System.DBNull.Value;
            }
            if ((solutionNote == null)) {
                this.Adapter.UpdateCommand.Parameters[68].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[68].Value = ((string)(solutionNote));
            }
            if ((customFields == null)) {
                this.Adapter.UpdateCommand.Parameters[69].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[69].Value = ((object)(customFields));
            }
            if ((escLevel.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[70].Value = ((int)(escLevel.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[70].Value = global::System.DBNull.Value;
            }
            this.Adapter.UpdateCommand.Parameters[71].Value = ((decimal)(Original_id));
            if ((Original_ref == null)) {
                throw new global::System.ArgumentNullException("Original_ref");
            }
            else {
                this.Adapter.UpdateCommand.Parameters[72].Value = ((string)(Original_ref));
            }
            this.Adapter.UpdateCommand.Parameters[73].Value = ((decimal)(Original_partitionId));
            this.Adapter.UpdateCommand.Parameters[74].Value = ((decimal)(Original_tranId));
            this.Adapter.UpdateCommand.Parameters[75].Value = ((decimal)(Original_effId));
            this.Adapter.UpdateCommand.Parameters[76].Value = ((int)(Original_status));
            if ((Original_hasUserData == null)) {
                throw new global::System.ArgumentNullException("Original_hasUserData");
            }
            else {
                this.Adapter.UpdateCommand.Parameters[77].Value = ((string)(Original_hasUserData));
            }
            if ((Original_incidentSequence.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[78].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[79].Value = ((int)(Original_incidentSequence.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[78].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[79].Value = global::System.DBNull.Value;
            }
            if ((Original_orgServDeskDefnFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[80].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[81].Value = ((decimal)(Original_orgServDeskDefnFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[80].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[81].Value = global::System.DBNull.Value;
            }
            if ((Original_sdStageFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[82].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[83].Value = ((decimal)(Original_sdStageFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[82].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[83].Value = global::System.DBNull.Value;
            }
            if ((Original_sdStageTranFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[84].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[85].Value = ((decimal)(Original_sdStageTranFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[84].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[85].Value = global::System.DBNull.Value;
            }
            if ((Original_sdStatusFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[86].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[87].Value = ((decimal)(Original_sdStatusFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[86].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[87].Value = global::System.DBNull.Value;
            }
            if ((Original_sdPriorityFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[88].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[89].Value = ((decimal)(Original_sdPriorityFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[88].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[89].Value = global::System.DBNull.Value;
            }
            if ((Original_sdSeverityFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[90].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[91].Value = ((decimal)(Original_sdSeverityFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[90].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[91].Value = global::System.DBNull.Value;
            }
            if ((Original_sdSolutionTypeFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[92].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[93].Value = ((decimal)(Original_sdSolutionTypeFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[92].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[93].Value = global::System.DBNull.Value;
            }
            if ((Original_sdCategoryFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[94].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[95].Value = ((decimal)(Original_sdCategoryFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[94].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[95].Value = global::System.DBNull.Value;
            }
            if ((Original_sdSubCategoryFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[96].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[97].Value = ((decimal)(Original_sdSubCategoryFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[96].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[97].Value = global::System.DBNull.Value;
            }
            if ((Original_creationDateTime.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[98].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[99].Value = ((System.DateTime)(Original_creationDateTime.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[98].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[99].Value = global::System.DBNull.Value;
            }
            if ((Original_promiseDateTime.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[100].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[101].Value = ((System.DateTime)(Original_promiseDateTime.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[100].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[101].Value = global::System.DBNull.Value;
            }
            if ((Original_participantFlag == null)) {
                this.Adapter.UpdateCommand.Parameters[102].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[103].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[102].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[103].Value = ((string)(Original_participantFlag));
            }
            if ((Original_incidentClosedFlag == null)) {
                this.Adapter.UpdateCommand.Parameters[104].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[105].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[104].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[105].Value = ((string)(Original_incidentClosedFlag));
            }
            if ((Original_closedDateTime.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[106].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[107].Value = ((System.DateTime)(Original_closedDateTime.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[106].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[107].Value = global::System.DBNull.Value;
            }
            if ((Original_sdSummary == null)) {
                this.Adapter.UpdateCommand.Parameters[108].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[109].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[108].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[109].Value = ((string)(Original_sdSummary));
            }
            if ((Original_sdDesc == null)) {
                this.Adapter.UpdateCommand.Parameters[110].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[111].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[110].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[111].Value = ((string)(Original_sdDesc));
            }
            if ((Original_submitterType == null)) {
                throw new global::System.ArgumentNullException("Original_submitterType");
            }
            else {
                this.Adapter.UpdateCommand.Parameters[112].Value = ((string)(Original_submitterType));
            }
            if ((Original_partnerUserFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[113].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[114].Value = ((decimal)(Original_partnerUserFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[113].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[114].Value = global::System.DBNull.Value;
            }
            if ((Original_sdParticipantFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[115].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[116].Value = ((decimal)(Original_sdParticipantFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[115].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[116].Value = global::System.DBNull.Value;
            }
            if ((Original_submitterName == null)) {
                this.Adapter.UpdateCommand.Parameters[117].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[118].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[117].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[118].Value = ((string)(Original_submitterName));
            }
            if ((Original_submitterEmailAddr == null)) {
                this.Adapter.UpdateCommand.Parameters[119].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[120].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[119].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[120].Value = ((string)(Original_submitterEmailAddr));
            }
            if ((Original_submitterPhone == null)) {
                this.Adapter.UpdateCommand.Parameters[121].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[122].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[121].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[122].Value = ((string)(Original_submitterPhone));
            }
            if ((Original_assigneeType == null)) {
                throw new global::System.ArgumentNullException("Original_assigneeType");
            }
            else {
                this.Adapter.UpdateCommand.Parameters[123].Value = ((string)(Original_assigneeType));
            }
            if ((Original_assigneePoolFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[124].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[125].Value = ((decimal)(Original_assigneePoolFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[124].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[125].Value = global::System.DBNull.Value;
            }
            if ((Original_assigneeParticipantFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[126].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[127].Value = ((decimal)(Original_assigneeParticipantFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[126].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[127].Value = global::System.DBNull.Value;
            }
            if ((Original_assigneeAdminGroupId.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[128].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[129].Value = ((int)(Original_assigneeAdminGroupId.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[128].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[129].Value = global::System.DBNull.Value;
            }
            if ((Original_assigneePartnerUserFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[130].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[131].Value = ((decimal)(Original_assigneePartnerUserFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[130].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[131].Value = global::System.DBNull.Value;
            }
            if ((Original_actualCompletedDate.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[132].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[133].Value = ((System.DateTime)(Original_actualCompletedDate.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[132].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[133].Value = global::System.DBNull.Value;
            }
            if ((Original_expectedDueDate.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[134].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[135].Value = ((System.DateTime)(Original_expectedDueDate.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[134].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[135].Value = global::System.DBNull.Value;
            }
            if ((Original_actualResolutionDate.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[136].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[137].Value = ((System.DateTime)(Original_actualResolutionDate.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[136].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[137].Value = global::System.DBNull.Value;
            }
            if ((Original_organizationFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[138].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[139].Value = ((decimal)(Original_organizationFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[138].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[139].Value = global::System.DBNull.Value;
            }
            if ((Original_orgStaffFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[140].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[141].Value = ((decimal)(Original_orgStaffFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[140].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[141].Value = global::System.DBNull.Value;
            }
            if ((Original_machineGroupID == null)) {
                this.Adapter.UpdateCommand.Parameters[142].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[143].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[142].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[143].Value = ((string)(Original_machineGroupID));
            }
            if ((Original_machineFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[144].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[145].Value = ((decimal)(Original_machineFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[144].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[145].Value = global::System.DBNull.Value;
            }
            if ((Original_markUnreadFLAG == null)) {
                this.Adapter.UpdateCommand.Parameters[146].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[147].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[146].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[147].Value = ((string)(Original_markUnreadFLAG));
            }
            if ((Original_sdArchieveFlag == null)) {
                this.Adapter.UpdateCommand.Parameters[148].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[149].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[148].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[149].Value = ((string)(Original_sdArchieveFlag));
            }
            if ((Original_sdErrorFlag == null)) {
                this.Adapter.UpdateCommand.Parameters[150].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[151].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[150].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[151].Value = ((string)(Original_sdErrorFlag));
            }
            if ((Original_sdErrorMessage == null)) {
                this.Adapter.UpdateCommand.Parameters[152].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[153].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[152].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[153].Value = ((string)(Original_sdErrorMessage));
            }
            if ((Original_currentStageFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[154].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[155].Value = ((decimal)(Original_currentStageFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[154].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[155].Value = global::System.DBNull.Value;
            }
            if ((Original_currentStageStartDateTime.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[156].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[157].Value = ((System.DateTime)(Original_currentStageStartDateTime.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[156].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[157].Value = global::System.DBNull.Value;
            }
            if ((Original_currentStageEscDateTime.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[158].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[159].Value = ((System.DateTime)(Original_currentStageEscDateTime.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[158].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[159].Value = global::System.DBNull.Value;
            }
            if ((Original_currentStageGoalDateTime.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[160].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[161].Value = ((System.DateTime)(Original_currentStageGoalDateTime.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[160].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[161].Value = global::System.DBNull.Value;
            }
            if ((Original_escProcAssignedFlag == null)) {
                this.Adapter.UpdateCommand.Parameters[162].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[163].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[162].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[163].Value = ((string)(Original_escProcAssignedFlag));
            }
            if ((Original_goalProcAssignedFlag == null)) {
                this.Adapter.UpdateCommand.Parameters[164].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[165].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[164].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[165].Value = ((string)(Original_goalProcAssignedFlag));
            }
            if ((Original_goalExceedFlag == null)) {
                this.Adapter.UpdateCommand.Parameters[166].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[167].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[166].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[167].Value = ((string)(Original_goalExceedFlag));
            }
            if ((Original_policyRuleFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[168].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[169].Value = ((decimal)(Original_policyRuleFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[168].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[169].Value = global::System.DBNull.Value;
            }
            if ((Original_kprocEscFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[170].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[171].Value = ((decimal)(Original_kprocEscFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[170].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[171].Value = global::System.DBNull.Value;
            }
            if ((Original_kprocGoalFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[172].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[173].Value = ((decimal)(Original_kprocGoalFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[172].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[173].Value = global::System.DBNull.Value;
            }
            if ((Original_notificationFlag == null)) {
                this.Adapter.UpdateCommand.Parameters[174].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[175].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[174].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[175].Value = ((string)(Original_notificationFlag));
            }
            if ((Original_changeMask == null)) {
                this.Adapter.UpdateCommand.Parameters[176].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[177].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[176].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[177].Value = ((string)(Original_changeMask));
            }
            if ((Original_editingpartnerUserFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[178].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[179].Value = ((decimal)(Original_editingpartnerUserFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[178].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[179].Value = global::System.DBNull.Value;
            }
            if ((Original_incidentEditorFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[180].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[181].Value = ((decimal)(Original_incidentEditorFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[180].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[181].Value = global::System.DBNull.Value;
            }
            if ((Original_incidentEditDateTime.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[182].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[183].Value = ((System.DateTime)(Original_incidentEditDateTime.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[182].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[183].Value = global::System.DBNull.Value;
            }
            if ((Original_susKprocEscFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[184].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[185].Value = ((decimal)(Original_susKprocEscFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[184].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[185].Value = global::System.DBNull.Value;
            }
            if ((Original_susKprocGoalFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[186].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[187].Value = ((decimal)(Original_susKprocGoalFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[186].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[187].Value = global::System.DBNull.Value;
            }
            if ((Original_sdIncidentActivityFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[188].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[189].Value = ((decimal)(Original_sdIncidentActivityFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[188].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[189].Value = global::System.DBNull.Value;
            }
            if ((Original_systemGenFlag == null)) {
                throw new global::System.ArgumentNullException("Original_systemGenFlag");
            }
            else {
                this.Adapter.UpdateCommand.Parameters[190].Value = ((string)(Original_systemGenFlag));
            }
            if ((Original_dueDateTime.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[191].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[192].Value = ((System.DateTime)(Original_dueDateTime.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[191].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[192].Value = global::System.DBNull.Value;
            }
            if ((Original_sdReceiptFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[193].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[194].Value = ((decimal)(Original_sdReceiptFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[193].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[194].Value = global::System.DBNull.Value;
            }
            if ((Original_ciElementFK.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[195].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[196].Value = ((decimal)(Original_ciElementFK.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[195].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[196].Value = global::System.DBNull.Value;
            }
            if ((Original_solutionNote == null)) {
                this.Adapter.UpdateCommand.Parameters[197].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[198].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.UpdateCommand.Parameters[197].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[198].Value = ((string)(Original_solutionNote));
            }
            if ((Original_escLevel.HasValue == true)) {
                this.Adapter.UpdateCommand.Parameters[199].Value = ((object)(0));
                this.Adapter.UpdateCommand.Parameters[200].Value = ((int)(Original_escLevel.Value));
            }
            else {
                this.Adapter.UpdateCommand.Parameters[199].Value = ((object)(1));
                this.Adapter.UpdateCommand.Parameters[200].Value = global::System.DBNull.Value;
            }
            global::System.Data.ConnectionState previousConnectionState = this.Adapter.UpdateCommand.Connection.State;
            if (((this.Adapter.UpdateCommand.Connection.State & global::System.Data.ConnectionState.Open) 
                        != global::System.Data.ConnectionState.Open)) {
                this.Adapter.UpdateCommand.Connection.Open();
            }
            try {
                int returnValue = this.Adapter.UpdateCommand.ExecuteNonQuery();
                return returnValue;
            }
            finally {
                if ((previousConnectionState == global::System.Data.ConnectionState.Closed)) {
                    this.Adapter.UpdateCommand.Connection.Close();
                }
            }
        }
    }
}
#pragma warning restore 1591

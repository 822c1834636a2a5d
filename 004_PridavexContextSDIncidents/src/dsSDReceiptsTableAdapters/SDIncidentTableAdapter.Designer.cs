namespace Pridavex.Context.SDIncidents.dsSDReceiptsTableAdapters {
    
    
    /// <summary>
    ///Represents the connection and commands used to retrieve and save data.
    ///</summary>
    public partial class SDIncidentTableAdapter : global::System.ComponentModel.Component {
        #pragma warning disable 1591

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        [global::System.ComponentModel.DataObjectMethodAttribute(global::System.ComponentModel.DataObjectMethodType.Insert, true)]
        [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.TableAdapter")]
        public virtual int Insert(decimal id, string _ref, decimal partitionId, decimal tranId, decimal effId, int status, string hasUserData, global::System.Nullable<int> incidentSequence, global::System.Nullable<decimal> orgServDeskDefnFK, global::System.Nullable<decimal> sdStageFK, global::System.Nullable<decimal> sdStageTranFK, global::System.Nullable<decimal> sdStatusFK, global::System.Nullable<decimal> sdPriorityFK, global::System.Nullable<decimal> sdSeverityFK, global::System.Nullable<decimal> sdSolutionTypeFK, global::System.Nullable<decimal> sdCategoryFK, global::System.Nullable<decimal> sdSubCategoryFK, global::System.Nullable<global::System.DateTime> creationDateTime, global::System.Nullable<global::System.DateTime> promiseDateTime, string participantFlag, string incidentClosedFlag, global::System.Nullable<global::System.DateTime> closedDateTime, string sdSummary, string sdDesc, string submitterType, global::System.Nullable<decimal> partnerUserFK, global::System.Nullable<decimal> sdParticipantFK, string submitterName, string submitterEmailAddr, string submitterPhone, string assigneeType, global::System.Nullable<decimal> assigneePoolFK, global::System.Nullable<decimal> assigneeParticipantFK, global::System.Nullable<int> assigneeAdminGroupId, global::System.Nullable<decimal> assigneePartnerUserFK, global::System.Nullable<global::System.DateTime> actualCompletedDate, global::System.Nullable<global::System.DateTime> expectedDueDate, global::System.Nullable<global::System.DateTime> actualResolutionDate, global::System.Nullable<decimal> organizationFK, global::System.Nullable<decimal> orgStaffFK, string machineGroupID, global::System.Nullable<decimal> machineFK, string markUnreadFLAG, string sdArchieveFlag, string sdErrorFlag, string sdErrorMessage, global::System.Nullable<decimal> currentStageFK, global::System.Nullable<global::System.DateTime> currentStageStartDateTime, global::System.Nullable<global::System.DateTime> currentStageEscDateTime, global::System.Nullable<global::System.DateTime> currentStageGoalDateTime, string escProcAssignedFlag, string goalProcAssignedFlag, string goalExceedFlag, global::System.Nullable<decimal> policyRuleFK, global::System.Nullable<decimal> kprocEscFK, global::System.Nullable<decimal> kprocGoalFK, string notificationFlag, string changeMask, global::System.Nullable<decimal> editingpartnerUserFK, global::System.Nullable<decimal> incidentEditorFK, global::System.Nullable<global::System.DateTime> incidentEditDateTime, global::System.Nullable<decimal> susKprocEscFK, global::System.Nullable<decimal> susKprocGoalFK, global::System.Nullable<decimal> sdIncidentActivityFK, string systemGenFlag, global::System.Nullable<global::System.DateTime> dueDateTime, global::System.Nullable<decimal> sdReceiptFK, global::System.Nullable<decimal> ciElementFK, string solutionNote, object customFields, global::System.Nullable<int> escLevel) {           
            this.Adapter.InsertCommand.Parameters[0].Value = ((decimal)(id));
            if ((_ref == null)) {
                throw new global::System.ArgumentNullException("_ref");
            }
            else {
                this.Adapter.InsertCommand.Parameters[1].Value = ((string)(_ref));
            }
            this.Adapter.InsertCommand.Parameters[2].Value = ((decimal)(partitionId));
            this.Adapter.InsertCommand.Parameters[3].Value = ((decimal)(tranId));
            this.Adapter.InsertCommand.Parameters[4].Value = ((decimal)(effId));
            this.Adapter.InsertCommand.Parameters[5].Value = ((int)(status));
            if ((hasUserData == null)) {
                throw new global::System.ArgumentNullException("hasUserData");
            }
            else {
                this.Adapter.InsertCommand.Parameters[6].Value = ((string)(hasUserData));
            }
            if ((incidentSequence.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[7].Value = ((int)(incidentSequence.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[7].Value = global::System.DBNull.Value;
            }
            if ((orgServDeskDefnFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[8].Value = ((decimal)(orgServDeskDefnFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[8].Value = global::System.DBNull.Value;
            }
            if ((sdStageFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[9].Value = ((decimal)(sdStageFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[9].Value = global::System.DBNull.Value;
            }
            if ((sdStageTranFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[10].Value = ((decimal)(sdStageTranFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[10].Value = global::System.DBNull.Value;
            }
            if ((sdStatusFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[11].Value = ((decimal)(sdStatusFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[11].Value = global::System.DBNull.Value;
            }
            if ((sdPriorityFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[12].Value = ((decimal)(sdPriorityFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[12].Value = global::System.DBNull.Value;
            }
            if ((sdSeverityFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[13].Value = ((decimal)(sdSeverityFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[13].Value = global::System.DBNull.Value;
            }
            if ((sdSolutionTypeFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[14].Value = ((decimal)(sdSolutionTypeFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[14].Value = global::System.DBNull.Value;
            }
            if ((sdCategoryFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[15].Value = ((decimal)(sdCategoryFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[15].Value = global::System.DBNull.Value;
            }
            if ((sdSubCategoryFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[16].Value = ((decimal)(sdSubCategoryFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[16].Value = global::System.DBNull.Value;
            }
            if ((creationDateTime.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[17].Value = ((System.DateTime)(creationDateTime.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[17].Value = global::System.DBNull.Value;
            }
            if ((promiseDateTime.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[18].Value = ((System.DateTime)(promiseDateTime.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[18].Value = global::System.DBNull.Value;
            }
            if ((participantFlag == null)) {
                this.Adapter.InsertCommand.Parameters[19].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[19].Value = ((string)(participantFlag));
            }
            if ((incidentClosedFlag == null)) {
                this.Adapter.InsertCommand.Parameters[20].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[20].Value = ((string)(incidentClosedFlag));
            }
            if ((closedDateTime.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[21].Value = ((System.DateTime)(closedDateTime.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[21].Value = global::System.DBNull.Value;
            }
            if ((sdSummary == null)) {
                this.Adapter.InsertCommand.Parameters[22].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[22].Value = ((string)(sdSummary));
            }
            if ((sdDesc == null)) {
                this.Adapter.InsertCommand.Parameters[23].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[23].Value = ((string)(sdDesc));
            }
            if ((submitterType == null)) {
                throw new global::System.ArgumentNullException("submitterType");
            }
            else {
                this.Adapter.InsertCommand.Parameters[24].Value = ((string)(submitterType));
            }
            if ((partnerUserFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[25].Value = ((decimal)(partnerUserFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[25].Value = global::System.DBNull.Value;
            }
            if ((sdParticipantFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[26].Value = ((decimal)(sdParticipantFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[26].Value = global::System.DBNull.Value;
            }
            if ((submitterName == null)) {
                this.Adapter.InsertCommand.Parameters[27].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[27].Value = ((string)(submitterName));
            }
            if ((submitterEmailAddr == null)) {
                this.Adapter.InsertCommand.Parameters[28].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[28].Value = ((string)(submitterEmailAddr));
            }
            if ((submitterPhone == null)) {
                this.Adapter.InsertCommand.Parameters[29].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[29].Value = ((string)(submitterPhone));
            }
            if ((assigneeType == null)) {
                throw new global::System.ArgumentNullException("assigneeType");
            }
            else {
                this.Adapter.InsertCommand.Parameters[30].Value = ((string)(assigneeType));
            }
            if ((assigneePoolFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[31].Value = ((decimal)(assigneePoolFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[31].Value = global::System.DBNull.Value;
            }
            if ((assigneeParticipantFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[32].Value = ((decimal)(assigneeParticipantFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[32].Value = global::System.DBNull.Value;
            }
            if ((assigneeAdminGroupId.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[33].Value = ((int)(assigneeAdminGroupId.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[33].Value = global::System.DBNull.Value;
            }
            if ((assigneePartnerUserFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[34].Value = ((decimal)(assigneePartnerUserFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[34].Value = global::System.DBNull.Value;
            }
            if ((actualCompletedDate.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[35].Value = ((System.DateTime)(actualCompletedDate.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[35].Value = global::System.DBNull.Value;
            }
            if ((expectedDueDate.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[36].Value = ((System.DateTime)(expectedDueDate.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[36].Value = global::System.DBNull.Value;
            }
            if ((actualResolutionDate.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[37].Value = ((System.DateTime)(actualResolutionDate.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[37].Value = global::System.DBNull.Value;
            }
            if ((organizationFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[38].Value = ((decimal)(organizationFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[38].Value = global::System.DBNull.Value;
            }
            if ((orgStaffFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[39].Value = ((decimal)(orgStaffFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[39].Value = global::System.DBNull.Value;
            }
            if ((machineGroupID == null)) {
                this.Adapter.InsertCommand.Parameters[40].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[40].Value = ((string)(machineGroupID));
            }
            if ((machineFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[41].Value = ((decimal)(machineFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[41].Value = global::System.DBNull.Value;
            }
            if ((markUnreadFLAG == null)) {
                this.Adapter.InsertCommand.Parameters[42].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[42].Value = ((string)(markUnreadFLAG));
            }
            if ((sdArchieveFlag == null)) {
                this.Adapter.InsertCommand.Parameters[43].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[43].Value = ((string)(sdArchieveFlag));
            }
            if ((sdErrorFlag == null)) {
                this.Adapter.InsertCommand.Parameters[44].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[44].Value = ((string)(sdErrorFlag));
            }
            if ((sdErrorMessage == null)) {
                this.Adapter.InsertCommand.Parameters[45].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[45].Value = ((string)(sdErrorMessage));
            }
            if ((currentStageFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[46].Value = ((decimal)(currentStageFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[46].Value = global::System.DBNull.Value;
            }
            if ((currentStageStartDateTime.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[47].Value = ((System.DateTime)(currentStageStartDateTime.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[47].Value = global::System.DBNull.Value;
            }
            if ((currentStageEscDateTime.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[48].Value = ((System.DateTime)(currentStageEscDateTime.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[48].Value = global::System.DBNull.Value;
            }
            if ((currentStageGoalDateTime.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[49].Value = ((System.DateTime)(currentStageGoalDateTime.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[49].Value = global::System.DBNull.Value;
            }
            if ((escProcAssignedFlag == null)) {
                this.Adapter.InsertCommand.Parameters[50].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[50].Value = ((string)(escProcAssignedFlag));
            }
            if ((goalProcAssignedFlag == null)) {
                this.Adapter.InsertCommand.Parameters[51].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[51].Value = ((string)(goalProcAssignedFlag));
            }
            if ((goalExceedFlag == null)) {
                this.Adapter.InsertCommand.Parameters[52].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[52].Value = ((string)(goalExceedFlag));
            }
            if ((policyRuleFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[53].Value = ((decimal)(policyRuleFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[53].Value = global::System.DBNull.Value;
            }
            if ((kprocEscFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[54].Value = ((decimal)(kprocEscFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[54].Value = global::System.DBNull.Value;
            }
            if ((kprocGoalFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[55].Value = ((decimal)(kprocGoalFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[55].Value = global::System.DBNull.Value;
            }
            if ((notificationFlag == null)) {
                this.Adapter.InsertCommand.Parameters[56].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[56].Value = ((string)(notificationFlag));
            }
            if ((changeMask == null)) {
                this.Adapter.InsertCommand.Parameters[57].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[57].Value = ((string)(changeMask));
            }
            if ((editingpartnerUserFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[58].Value = ((decimal)(editingpartnerUserFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[58].Value = global::System.DBNull.Value;
            }
            if ((incidentEditorFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[59].Value = ((decimal)(incidentEditorFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[59].Value = global::System.DBNull.Value;
            }
            if ((incidentEditDateTime.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[60].Value = ((System.DateTime)(incidentEditDateTime.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[60].Value = global::System.DBNull.Value;
            }
            if ((susKprocEscFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[61].Value = ((decimal)(susKprocEscFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[61].Value = global::System.DBNull.Value;
            }
            if ((susKprocGoalFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[62].Value = ((decimal)(susKprocGoalFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[62].Value = global::System.DBNull.Value;
            }
            if ((sdIncidentActivityFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[63].Value = ((decimal)(sdIncidentActivityFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[63].Value = global::System.DBNull.Value;
            }
            if ((systemGenFlag == null)) {
                throw new global::System.ArgumentNullException("systemGenFlag");
            }
            else {
                this.Adapter.InsertCommand.Parameters[64].Value = ((string)(systemGenFlag));
            }
            if ((dueDateTime.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[65].Value = ((System.DateTime)(dueDateTime.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[65].Value = global::System.DBNull.Value;
            }
            if ((sdReceiptFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[66].Value = ((decimal)(sdReceiptFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[66].Value = global::System.DBNull.Value;
            }
            if ((ciElementFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[67].Value = ((decimal)(ciElementFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[67].Value = global::System.DBNull.Value;
            }
            if ((solutionNote == null)) {
                this.Adapter.InsertCommand.Parameters[68].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[68].Value = ((string)(solutionNote));
            }
            if ((customFields == null)) {
                this.Adapter.InsertCommand.Parameters[69].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[69].Value = ((object)(customFields));
            }
            if ((escLevel.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[70].Value = ((int)(escLevel.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[70].Value = global::System.DBNull.Value;
            }
            global::System.Data.ConnectionState previousConnectionState = this.Adapter.InsertCommand.Connection.State;
            if (((this.Adapter.InsertCommand.Connection.State & global::System.Data.ConnectionState.Open) 
                        != global::System.Data.ConnectionState.Open)) {
                this.Adapter.InsertCommand.Connection.Open();
            }
            int returnValue;
            try {
                returnValue = this.Adapter.InsertCommand.ExecuteNonQuery();
            }
            finally {
                if ((previousConnectionState == global::System.Data.ConnectionState.Closed)) {
                    this.Adapter.InsertCommand.Connection.Close();
                }
            }

            return returnValue;
        }
        #pragma warning restore 1591
    }
}

#pragma warning restore 1591

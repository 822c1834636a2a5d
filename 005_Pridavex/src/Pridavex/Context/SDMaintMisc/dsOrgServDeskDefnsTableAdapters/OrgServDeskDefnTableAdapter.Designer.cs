#pragma warning disable 1591

namespace Pridavex.Context.SDMaintMisc.dsOrgServDeskDefnsTableAdapters {
    public partial class OrgServDeskDefnTableAdapter : global::System.ComponentModel.Component {
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.TableAdapter")]
        [global::System.ComponentModel.DataObjectMethodAttribute(global::System.ComponentModel.DataObjectMethodType.Insert, true)]
        public virtual int Insert(decimal ID, string REF, decimal PARTITIONID, decimal TRANID, decimal EFFID, int STATUS, string HASUSERDATA, string ROWDESC, string SEQUENCENAME, string REQUIRETIMEFLAG, string DISPLAYMACHINEINFOFLAG, string REQUIREMACHINEINFOFLAG, string DISPLAYORGINFOFLAG, string REQUIREORGINFOFLAG, string DISPLAYCIFLAG, string REQUIRECIFLAG, string ALLADMINSFLAG, string AUTOSAVECLOCKFLAG, string AUTOSTARTCLOCKFLAG, string SDPREFIX, decimal SDSTAGEFK, decimal SDSTATUSFK, decimal SDPRIORITYFK, decimal SDSEVERITYFK, decimal SDSOLUTIONTYPEFK, decimal SDCATEGORYFK, string DEFAULTSERVDESKDEFNFLAG, decimal DEFAULTFIELDMAPFK, decimal DEFAULTPOLICYRULEFK, string SYNCCENTRALFLAG, string TIMEZONE, decimal TEMPLATETYPE, string TEMPLATENAME, string TEMPLATELOCAL, string AUTOINSERTNOTEFLAG, string AUTOHIDDENNOTEFLAG, string NEEDSTATUSNOTEFLAG, decimal DEFAULTGOALKPROCFK, decimal DEFAULTNOTIFICATIONKPROCFK, int GOALTIME, int GOALTIMEUNIT, decimal SDROLEPERMISSIONFK, System.Nullable<decimal> sdEmailFK, string editingTemplate, System.Nullable<decimal> partnerUserFK, string showNotesPaneFlag, string workOrdersFlag, string sessionTimersFlag, string tasksFlag, string noteDeleteFlag, string sdProcedureTZName, string sdProcedureAutoDST, string emailDisplayName, int autoArchiveTime, string MasterUnassignedOnly) {
            this.Adapter.InsertCommand.Parameters[0].Value = ((decimal)(ID));
            if ((REF == null)) {
                throw new global::System.ArgumentNullException("REF");
            }
            else {
                this.Adapter.InsertCommand.Parameters[1].Value = ((string)(REF));
            }
            this.Adapter.InsertCommand.Parameters[2].Value = ((decimal)(PARTITIONID));
            this.Adapter.InsertCommand.Parameters[3].Value = ((decimal)(TRANID));
            this.Adapter.InsertCommand.Parameters[4].Value = ((decimal)(EFFID));
            this.Adapter.InsertCommand.Parameters[5].Value = ((int)(STATUS));
            if ((HASUSERDATA == null)) {
                throw new global::System.ArgumentNullException("HASUSERDATA");
            }
            else {
                this.Adapter.InsertCommand.Parameters[6].Value = ((string)(HASUSERDATA));
            }
            if ((ROWDESC == null)) {
                throw new global::System.ArgumentNullException("ROWDESC");
            }
            else {
                this.Adapter.InsertCommand.Parameters[7].Value = ((string)(ROWDESC));
            }
            if ((SEQUENCENAME == null)) {
                throw new global::System.ArgumentNullException("SEQUENCENAME");
            }
            else {
                this.Adapter.InsertCommand.Parameters[8].Value = ((string)(SEQUENCENAME));
            }
            if ((REQUIRETIMEFLAG == null)) {
                throw new global::System.ArgumentNullException("REQUIRETIMEFLAG");
            }
            else {
                this.Adapter.InsertCommand.Parameters[9].Value = ((string)(REQUIRETIMEFLAG));
            }
            if ((DISPLAYMACHINEINFOFLAG == null)) {
                throw new global::System.ArgumentNullException("DISPLAYMACHINEINFOFLAG");
            }
            else {
                this.Adapter.InsertCommand.Parameters[10].Value = ((string)(DISPLAYMACHINEINFOFLAG));
            }
            if ((REQUIREMACHINEINFOFLAG == null)) {
                throw new global::System.ArgumentNullException("REQUIREMACHINEINFOFLAG");
            }
            else {
                this.Adapter.InsertCommand.Parameters[11].Value = ((string)(REQUIREMACHINEINFOFLAG));
            }
            if ((DISPLAYORGINFOFLAG == null)) {
                throw new global::System.ArgumentNullException("DISPLAYORGINFOFLAG");
            }
            else {
                this.Adapter.InsertCommand.Parameters[12].Value = ((string)(DISPLAYORGINFOFLAG));
            }
            if ((REQUIREORGINFOFLAG == null)) {
                throw new global::System.ArgumentNullException("REQUIREORGINFOFLAG");
            }
            else {
                this.Adapter.InsertCommand.Parameters[13].Value = ((string)(REQUIREORGINFOFLAG));
            }
            if ((DISPLAYCIFLAG == null)) {
                throw new global::System.ArgumentNullException("DISPLAYCIFLAG");
            }
            else {
                this.Adapter.InsertCommand.Parameters[14].Value = ((string)(DISPLAYCIFLAG));
            }
            if ((REQUIRECIFLAG == null)) {
                throw new global::System.ArgumentNullException("REQUIRECIFLAG");
            }
            else {
                this.Adapter.InsertCommand.Parameters[15].Value = ((string)(REQUIRECIFLAG));
            }
            if ((ALLADMINSFLAG == null)) {
                throw new global::System.ArgumentNullException("ALLADMINSFLAG");
            }
            else {
                this.Adapter.InsertCommand.Parameters[16].Value = ((string)(ALLADMINSFLAG));
            }
            if ((AUTOSAVECLOCKFLAG == null)) {
                throw new global::System.ArgumentNullException("AUTOSAVECLOCKFLAG");
            }
            else {
                this.Adapter.InsertCommand.Parameters[17].Value = ((string)(AUTOSAVECLOCKFLAG));
            }
            if ((AUTOSTARTCLOCKFLAG == null)) {
                throw new global::System.ArgumentNullException("AUTOSTARTCLOCKFLAG");
            }
            else {
                this.Adapter.InsertCommand.Parameters[18].Value = ((string)(AUTOSTARTCLOCKFLAG));
            }
            if ((SDPREFIX == null)) {
                throw new global::System.ArgumentNullException("SDPREFIX");
            }
            else {
                this.Adapter.InsertCommand.Parameters[19].Value = ((string)(SDPREFIX));
            }
            this.Adapter.InsertCommand.Parameters[20].Value = ((decimal)(SDSTAGEFK));
            this.Adapter.InsertCommand.Parameters[21].Value = ((decimal)(SDSTATUSFK));
            this.Adapter.InsertCommand.Parameters[22].Value = ((decimal)(SDPRIORITYFK));
            this.Adapter.InsertCommand.Parameters[23].Value = ((decimal)(SDSEVERITYFK));
            this.Adapter.InsertCommand.Parameters[24].Value = ((decimal)(SDSOLUTIONTYPEFK));
            this.Adapter.InsertCommand.Parameters[25].Value = ((decimal)(SDCATEGORYFK));
            if ((DEFAULTSERVDESKDEFNFLAG == null)) {
                throw new global::System.ArgumentNullException("DEFAULTSERVDESKDEFNFLAG");
            }
            else {
                this.Adapter.InsertCommand.Parameters[26].Value = ((string)(DEFAULTSERVDESKDEFNFLAG));
            }
            this.Adapter.InsertCommand.Parameters[27].Value = ((decimal)(DEFAULTFIELDMAPFK));
            this.Adapter.InsertCommand.Parameters[28].Value = ((decimal)(DEFAULTPOLICYRULEFK));
            if ((SYNCCENTRALFLAG == null)) {
                throw new global::System.ArgumentNullException("SYNCCENTRALFLAG");
            }
            else {
                this.Adapter.InsertCommand.Parameters[29].Value = ((string)(SYNCCENTRALFLAG));
            }
            if ((TIMEZONE == null)) {
                throw new global::System.ArgumentNullException("TIMEZONE");
            }
            else {
                this.Adapter.InsertCommand.Parameters[30].Value = ((string)(TIMEZONE));
            }
            this.Adapter.InsertCommand.Parameters[31].Value = ((decimal)(TEMPLATETYPE));
            if ((TEMPLATENAME == null)) {
                throw new global::System.ArgumentNullException("TEMPLATENAME");
            }
            else {
                this.Adapter.InsertCommand.Parameters[32].Value = ((string)(TEMPLATENAME));
            }
            if ((TEMPLATELOCAL == null)) {
                throw new global::System.ArgumentNullException("TEMPLATELOCAL");
            }
            else {
                this.Adapter.InsertCommand.Parameters[33].Value = ((string)(TEMPLATELOCAL));
            }
            if ((AUTOINSERTNOTEFLAG == null)) {
                throw new global::System.ArgumentNullException("AUTOINSERTNOTEFLAG");
            }
            else {
                this.Adapter.InsertCommand.Parameters[34].Value = ((string)(AUTOINSERTNOTEFLAG));
            }
            if ((AUTOHIDDENNOTEFLAG == null)) {
                throw new global::System.ArgumentNullException("AUTOHIDDENNOTEFLAG");
            }
            else {
                this.Adapter.InsertCommand.Parameters[35].Value = ((string)(AUTOHIDDENNOTEFLAG));
            }
            if ((NEEDSTATUSNOTEFLAG == null)) {
                throw new global::System.ArgumentNullException("NEEDSTATUSNOTEFLAG");
            }
            else {
                this.Adapter.InsertCommand.Parameters[36].Value = ((string)(NEEDSTATUSNOTEFLAG));
            }
            this.Adapter.InsertCommand.Parameters[37].Value = ((decimal)(DEFAULTGOALKPROCFK));
            this.Adapter.InsertCommand.Parameters[38].Value = ((decimal)(DEFAULTNOTIFICATIONKPROCFK));
            this.Adapter.InsertCommand.Parameters[39].Value = ((int)(GOALTIME));
            this.Adapter.InsertCommand.Parameters[40].Value = ((int)(GOALTIMEUNIT));
            this.Adapter.InsertCommand.Parameters[41].Value = ((decimal)(SDROLEPERMISSIONFK));
            if ((sdEmailFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[42].Value = ((decimal)(sdEmailFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[42].Value = global::System.DBNull.Value;
            }
            if ((editingTemplate == null)) {
                this.Adapter.InsertCommand.Parameters[43].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[43].Value = ((string)(editingTemplate));
            }
            if ((partnerUserFK.HasValue == true)) {
                this.Adapter.InsertCommand.Parameters[44].Value = ((decimal)(partnerUserFK.Value));
            }
            else {
                this.Adapter.InsertCommand.Parameters[44].Value = global::System.DBNull.Value;
            }
            if ((showNotesPaneFlag == null)) {
                this.Adapter.InsertCommand.Parameters[45].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[45].Value = ((string)(showNotesPaneFlag));
            }
            if ((workOrdersFlag == null)) {
                this.Adapter.InsertCommand.Parameters[46].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[46].Value = ((string)(workOrdersFlag));
            }
            if ((sessionTimersFlag == null)) {
                this.Adapter.InsertCommand.Parameters[47].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[47].Value = ((string)(sessionTimersFlag));
            }
            if ((tasksFlag == null)) {
                this.Adapter.InsertCommand.Parameters[48].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[48].Value = ((string)(tasksFlag));
            }
            if ((noteDeleteFlag == null)) {
                this.Adapter.InsertCommand.Parameters[49].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[49].Value = ((string)(noteDeleteFlag));
            }
            if ((sdProcedureTZName == null)) {
                this.Adapter.InsertCommand.Parameters[50].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[50].Value = ((string)(sdProcedureTZName));
            }
            if ((sdProcedureAutoDST == null)) {
                this.Adapter.InsertCommand.Parameters[51].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[51].Value = ((string)(sdProcedureAutoDST));
            }
            if ((emailDisplayName == null)) {
                throw new global::System.ArgumentNullException("emailDisplayName");
            }
            else {
                this.Adapter.InsertCommand.Parameters[52].Value = ((string)(emailDisplayName));
            }
            this.Adapter.InsertCommand.Parameters[53].Value = ((int)(autoArchiveTime));
            if ((MasterUnassignedOnly == null)) {
                this.Adapter.InsertCommand.Parameters[54].Value = global::System.DBNull.Value;
            }
            else {
                this.Adapter.InsertCommand.Parameters[54].Value = ((string)(MasterUnassignedOnly));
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
    }
}

#pragma warning restore 1591

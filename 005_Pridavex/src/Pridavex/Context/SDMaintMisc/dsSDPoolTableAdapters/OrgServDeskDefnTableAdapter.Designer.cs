namespace Pridavex.Context.SDMaintMisc.dsSDPoolTableAdapters {

    #pragma warning disable 1591

    /// <summary>
    ///Represents the connection and commands used to retrieve and save data.
    ///</summary>
    public partial class OrgServDeskDefnTableAdapter : global::System.ComponentModel.Component {
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.TableAdapter")]
        [global::System.ComponentModel.DataObjectMethodAttribute(global::System.ComponentModel.DataObjectMethodType.Insert, true)]
        public virtual int Insert(decimal ID, string REF, decimal PARTITIONID, decimal TRANID, decimal EFFID, int STATUS, string HASUSERDATA, string ROWDESC, string SEQUENCENAME, string REQUIRETIMEFLAG, string DISPLAYMACHINEINFOFLAG, string REQUIREMACHINEINFOFLAG, string DISPLAYORGINFOFLAG, string REQUIREORGINFOFLAG, string DISPLAYCIFLAG, string REQUIRECIFLAG, string ALLADMINSFLAG, string AUTOSTARTCLOCKFLAG, string AUTOSAVECLOCKFLAG, string SDPREFIX, global::System.Nullable<decimal> SDSTAGEFK, global::System.Nullable<decimal> SDSTATUSFK, global::System.Nullable<decimal> SDPRIORITYFK, global::System.Nullable<decimal> SDSEVERITYFK, global::System.Nullable<decimal> SDSOLUTIONTYPEFK, global::System.Nullable<decimal> SDCATEGORYFK, global::System.Nullable<decimal> SDSUBCATEGORYFK, string DEFAULTSERVDESKDEFNFLAG, global::System.Nullable<decimal> DEFAULTFIELDMAPFK, global::System.Nullable<decimal> DEFAULTPOLICYRULEFK, string SYNCCENTRALFLAG, string TIMEZONE, global::System.Nullable<decimal> TEMPLATETYPE, string TEMPLATENAME, string TEMPLATELOCAL, string AUTOINSERTNOTEFLAG, string AUTOHIDDENNOTEFLAG, string NEEDSTATUSNOTEFLAG, global::System.Nullable<decimal> DEFAULTNOTIFICATIONKPROCFK, global::System.Nullable<int> GOALTIME, global::System.Nullable<int> GOALTIMEUNIT, global::System.Nullable<decimal> DEFAULTGOALKPROCFK, global::System.Nullable<decimal> SDROLEPERMISSIONFK) {
            ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[0])).Value = ((decimal)(ID));
            if ((REF == null)) {
                throw new global::System.ArgumentNullException("REF");
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[1])).Value = ((string)(REF));
            }
            ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[2])).Value = ((decimal)(PARTITIONID));
            ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[3])).Value = ((decimal)(TRANID));
            ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[4])).Value = ((decimal)(EFFID));
            ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[5])).Value = ((int)(STATUS));
            if ((HASUSERDATA == null)) {
                throw new global::System.ArgumentNullException("HASUSERDATA");
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[6])).Value = ((string)(HASUSERDATA));
            }
            if ((ROWDESC == null)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[7])).Value = System.DBNull.Value;
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[7])).Value = ((string)(ROWDESC));
            }
            if ((SEQUENCENAME == null)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[8])).Value = System.DBNull.Value;
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[8])).Value = ((string)(SEQUENCENAME));
            }
            if ((REQUIRETIMEFLAG == null)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[9])).Value = System.DBNull.Value;
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[9])).Value = ((string)(REQUIRETIMEFLAG));
            }
            if ((DISPLAYMACHINEINFOFLAG == null)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[10])).Value = System.DBNull.Value;
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[10])).Value = ((string)(DISPLAYMACHINEINFOFLAG));
            }
            if ((REQUIREMACHINEINFOFLAG == null)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[11])).Value = System.DBNull.Value;
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[11])).Value = ((string)(REQUIREMACHINEINFOFLAG));
            }
            if ((DISPLAYORGINFOFLAG == null)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[12])).Value = System.DBNull.Value;
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[12])).Value = ((string)(DISPLAYORGINFOFLAG));
            }
            if ((REQUIREORGINFOFLAG == null)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[13])).Value = System.DBNull.Value;
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[13])).Value = ((string)(REQUIREORGINFOFLAG));
            }
            if ((DISPLAYCIFLAG == null)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[14])).Value = System.DBNull.Value;
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[14])).Value = ((string)(DISPLAYCIFLAG));
            }
            if ((REQUIRECIFLAG == null)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[15])).Value = System.DBNull.Value;
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[15])).Value = ((string)(REQUIRECIFLAG));
            }
            if ((ALLADMINSFLAG == null)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[16])).Value = System.DBNull.Value;
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[16])).Value = ((string)(ALLADMINSFLAG));
            }
            if ((AUTOSTARTCLOCKFLAG == null)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[17])).Value = System.DBNull.Value;
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[17])).Value = ((string)(AUTOSTARTCLOCKFLAG));
            }
            if ((AUTOSAVECLOCKFLAG == null)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[18])).Value = System.DBNull.Value;
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[18])).Value = ((string)(AUTOSAVECLOCKFLAG));
            }
            if ((SDPREFIX == null)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[19])).Value = System.DBNull.Value;
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[19])).Value = ((string)(SDPREFIX));
            }
            if ((SDSTAGEFK.HasValue == true)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[20])).Value = ((decimal)(SDSTAGEFK.Value));
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[20])).Value = System.DBNull.Value;
            }
            if ((SDSTATUSFK.HasValue == true)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[21])).Value = ((decimal)(SDSTATUSFK.Value));
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[21])).Value = System.DBNull.Value;
            }
            if ((SDPRIORITYFK.HasValue == true)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[22])).Value = ((decimal)(SDPRIORITYFK.Value));
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[22])).Value = System.DBNull.Value;
            }
            if ((SDSEVERITYFK.HasValue == true)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[23])).Value = ((decimal)(SDSEVERITYFK.Value));
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[23])).Value = System.DBNull.Value;
            }
            if ((SDSOLUTIONTYPEFK.HasValue == true)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[24])).Value = ((decimal)(SDSOLUTIONTYPEFK.Value));
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[24])).Value = System.DBNull.Value;
            }
            if ((SDCATEGORYFK.HasValue == true)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[25])).Value = ((decimal)(SDCATEGORYFK.Value));
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[25])).Value = System.DBNull.Value;
            }
            if ((SDSUBCATEGORYFK.HasValue == true)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[26])).Value = ((decimal)(SDSUBCATEGORYFK.Value));
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[26])).Value = System.DBNull.Value;
            }
            if ((DEFAULTSERVDESKDEFNFLAG == null)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[27])).Value = System.DBNull.Value;
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[27])).Value = ((string)(DEFAULTSERVDESKDEFNFLAG));
            }
            if ((DEFAULTFIELDMAPFK.HasValue == true)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[28])).Value = ((decimal)(DEFAULTFIELDMAPFK.Value));
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[28])).Value = System.DBNull.Value;
            }
            if ((DEFAULTPOLICYRULEFK.HasValue == true)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[29])).Value = ((decimal)(DEFAULTPOLICYRULEFK.Value));
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[29])).Value = System.DBNull.Value;
            }
            if ((SYNCCENTRALFLAG == null)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[30])).Value = System.DBNull.Value;
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[30])).Value = ((string)(SYNCCENTRALFLAG));
            }
            if ((TIMEZONE == null)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[31])).Value = System.DBNull.Value;
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[31])).Value = ((string)(TIMEZONE));
            }
            if ((TEMPLATETYPE.HasValue == true)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[32])).Value = ((decimal)(TEMPLATETYPE.Value));
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[32])).Value = System.DBNull.Value;
            }
            if ((TEMPLATENAME == null)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[33])).Value = System.DBNull.Value;
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[33])).Value = ((string)(TEMPLATENAME));
            }
            if ((TEMPLATELOCAL == null)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[34])).Value = System.DBNull.Value;
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[34])).Value = ((string)(TEMPLATELOCAL));
            }
            if ((AUTOINSERTNOTEFLAG == null)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[35])).Value = System.DBNull.Value;
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[35])).Value = ((string)(AUTOINSERTNOTEFLAG));
            }
            if ((AUTOHIDDENNOTEFLAG == null)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[36])).Value = System.DBNull.Value;
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[36])).Value = ((string)(AUTOHIDDENNOTEFLAG));
            }
            if ((NEEDSTATUSNOTEFLAG == null)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[37])).Value = System.DBNull.Value;
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[37])).Value = ((string)(NEEDSTATUSNOTEFLAG));
            }
            if ((DEFAULTNOTIFICATIONKPROCFK.HasValue == true)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[38])).Value = ((decimal)(DEFAULTNOTIFICATIONKPROCFK.Value));
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[38])).Value = System.DBNull.Value;
            }
            if ((GOALTIME.HasValue == true)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[39])).Value = ((int)(GOALTIME.Value));
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[39])).Value = System.DBNull.Value;
            }
            if ((GOALTIMEUNIT.HasValue == true)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[40])).Value = ((int)(GOALTIMEUNIT.Value));
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[40])).Value = System.DBNull.Value;
            }
            if ((DEFAULTGOALKPROCFK.HasValue == true)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[41])).Value = ((decimal)(DEFAULTGOALKPROCFK.Value));
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[41])).Value = System.DBNull.Value;
            }
            if ((SDROLEPERMISSIONFK.HasValue == true)) {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[42])).Value = ((decimal)(SDROLEPERMISSIONFK.Value));
            }
            else {
                ((System.Data.SqlClient.SqlParameter)(this.Adapter.InsertCommand.Parameters[42])).Value = System.DBNull.Value;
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

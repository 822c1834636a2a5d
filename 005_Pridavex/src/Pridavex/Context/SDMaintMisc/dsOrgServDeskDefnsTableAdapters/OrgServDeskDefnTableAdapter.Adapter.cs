using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Pridavex.Context.SDMaintMisc.dsOrgServDeskDefnsTableAdapters
{
    /// <summary>
    /// The connection and commands of the OrgServDeskDefn adapter (dsOrgServDeskDefnsTableAdapters): the INSERT of the columns its Insert takes
    /// and the UPDATE by id its Update overloads fill (the new values, the original id, then the original values
    /// passed for the concurrency check), on the 005 connection-string setting unless given another connection.
    /// </summary>
    public partial class OrgServDeskDefnTableAdapter
    {
        private const string InsertColumns = "ID,REF,PARTITIONID,TRANID,EFFID,STATUS,HASUSERDATA,ROWDESC,SEQUENCENAME,REQUIRETIMEFLAG,DISPLAYMACHINEINFOFLAG,REQUIREMACHINEINFOFLAG,DISPLAYORGINFOFLAG,REQUIREORGINFOFLAG,DISPLAYCIFLAG,REQUIRECIFLAG,ALLADMINSFLAG,AUTOSAVECLOCKFLAG,AUTOSTARTCLOCKFLAG,SDPREFIX,SDSTAGEFK,SDSTATUSFK,SDPRIORITYFK,SDSEVERITYFK,SDSOLUTIONTYPEFK,SDCATEGORYFK,DEFAULTSERVDESKDEFNFLAG,DEFAULTFIELDMAPFK,DEFAULTPOLICYRULEFK,SYNCCENTRALFLAG,TIMEZONE,TEMPLATETYPE,TEMPLATENAME,TEMPLATELOCAL,AUTOINSERTNOTEFLAG,AUTOHIDDENNOTEFLAG,NEEDSTATUSNOTEFLAG,DEFAULTGOALKPROCFK,DEFAULTNOTIFICATIONKPROCFK,GOALTIME,GOALTIMEUNIT,SDROLEPERMISSIONFK,sdEmailFK,editingTemplate,partnerUserFK,showNotesPaneFlag,workOrdersFlag,sessionTimersFlag,tasksFlag,noteDeleteFlag,sdProcedureTZName,sdProcedureAutoDST,emailDisplayName,autoArchiveTime,MasterUnassignedOnly";
        private const string UpdateColumns = "ID,REF,PARTITIONID,TRANID,EFFID,STATUS,HASUSERDATA,ROWDESC,SEQUENCENAME,REQUIRETIMEFLAG,DISPLAYMACHINEINFOFLAG,REQUIREMACHINEINFOFLAG,DISPLAYORGINFOFLAG,REQUIREORGINFOFLAG,DISPLAYCIFLAG,REQUIRECIFLAG,ALLADMINSFLAG,AUTOSAVECLOCKFLAG,AUTOSTARTCLOCKFLAG,SDPREFIX,SDSTAGEFK,SDSTATUSFK,SDPRIORITYFK,SDSEVERITYFK,SDSOLUTIONTYPEFK,SDCATEGORYFK,DEFAULTSERVDESKDEFNFLAG,DEFAULTFIELDMAPFK,DEFAULTPOLICYRULEFK,SYNCCENTRALFLAG,TIMEZONE,TEMPLATETYPE,TEMPLATENAME,TEMPLATELOCAL,AUTOINSERTNOTEFLAG,AUTOHIDDENNOTEFLAG,NEEDSTATUSNOTEFLAG,DEFAULTGOALKPROCFK,DEFAULTNOTIFICATIONKPROCFK,GOALTIME,GOALTIMEUNIT,SDROLEPERMISSIONFK,sdEmailFK,editingTemplate,partnerUserFK,showNotesPaneFlag,workOrdersFlag,sessionTimersFlag,tasksFlag,noteDeleteFlag,sdProcedureTZName,sdProcedureAutoDST,MasterUnassignedOnly,emailDisplayName,autoArchiveTime";

        private SqlDataAdapter adapter;
        private SqlConnection connection;

        public SqlConnection Connection
        {
            get { return connection ?? (connection = new SqlConnection(Properties.Settings.Default.ksubscribersConnectionString)); }
            set { connection = value; if (adapter != null) adapter.InsertCommand.Connection = adapter.UpdateCommand.Connection = value; }
        }

        protected internal SqlDataAdapter Adapter
        {
            get
            {
                if (adapter == null)
                {
                    string[] insert = InsertColumns.Split(','), update = UpdateColumns.Split(',');
                    adapter = new SqlDataAdapter();
                    adapter.InsertCommand = new SqlCommand("INSERT INTO kasadmin.orgServDeskDefn (" + string.Join(", ", insert.Select(c => "[" + c + "]")) + ") VALUES ("
                                                           + string.Join(", ", insert.Select((c, i) => "@p" + i)) + ")", Connection);
                    for (int i = 0; i < insert.Length; i++)
                        adapter.InsertCommand.Parameters.Add(new SqlParameter("@p" + i, null));
                    adapter.UpdateCommand = new SqlCommand("UPDATE kasadmin.orgServDeskDefn SET " + string.Join(", ", update.Select((c, i) => "[" + c + "] = @p" + i))
                                                           + " WHERE id = @p" + update.Length, Connection);
                    for (int i = 0; i < 110; i++)
                        adapter.UpdateCommand.Parameters.Add(new SqlParameter("@p" + i, null));
                }
                return adapter;
            }
        }

        /// <summary>Writes the desk of that id with the new values (the original values are not compared).</summary>
        public virtual int Update(decimal ID, string REF, decimal PARTITIONID, decimal TRANID, decimal EFFID, int STATUS, string HASUSERDATA, string ROWDESC, string SEQUENCENAME, string REQUIRETIMEFLAG, string DISPLAYMACHINEINFOFLAG, string REQUIREMACHINEINFOFLAG, string DISPLAYORGINFOFLAG, string REQUIREORGINFOFLAG, string DISPLAYCIFLAG, string REQUIRECIFLAG, string ALLADMINSFLAG, string AUTOSAVECLOCKFLAG, string AUTOSTARTCLOCKFLAG, string SDPREFIX, decimal SDSTAGEFK, decimal SDSTATUSFK, decimal SDPRIORITYFK, decimal SDSEVERITYFK, decimal SDSOLUTIONTYPEFK, decimal SDCATEGORYFK, string DEFAULTSERVDESKDEFNFLAG, decimal DEFAULTFIELDMAPFK, decimal DEFAULTPOLICYRULEFK, string SYNCCENTRALFLAG, string TIMEZONE, decimal TEMPLATETYPE, string TEMPLATENAME, string TEMPLATELOCAL, string AUTOINSERTNOTEFLAG, string AUTOHIDDENNOTEFLAG, string NEEDSTATUSNOTEFLAG, decimal DEFAULTGOALKPROCFK, decimal DEFAULTNOTIFICATIONKPROCFK, int GOALTIME, int GOALTIMEUNIT, decimal SDROLEPERMISSIONFK, global::System.Nullable<decimal> sdEmailFK, string editingTemplate, global::System.Nullable<decimal> partnerUserFK, string showNotesPaneFlag, string workOrdersFlag, string sessionTimersFlag, string tasksFlag, string noteDeleteFlag, string sdProcedureTZName, string sdProcedureAutoDST, string MasterUnassignedOnly, string emailDisplayName, int autoArchiveTime, decimal Original_ID, string Original_REF, decimal Original_PARTITIONID, decimal Original_TRANID, decimal Original_EFFID, int Original_STATUS, string Original_HASUSERDATA, string Original_ROWDESC, string Original_SEQUENCENAME, string Original_REQUIRETIMEFLAG, string Original_DISPLAYMACHINEINFOFLAG, string Original_REQUIREMACHINEINFOFLAG, string Original_DISPLAYORGINFOFLAG, string Original_REQUIREORGINFOFLAG, string Original_DISPLAYCIFLAG, string Original_REQUIRECIFLAG, string Original_ALLADMINSFLAG, string Original_AUTOSAVECLOCKFLAG, string Original_AUTOSTARTCLOCKFLAG, string Original_SDPREFIX, decimal Original_SDSTAGEFK, decimal Original_SDSTATUSFK, decimal Original_SDPRIORITYFK, decimal Original_SDSEVERITYFK, decimal Original_SDSOLUTIONTYPEFK, decimal Original_SDCATEGORYFK, string Original_DEFAULTSERVDESKDEFNFLAG, decimal Original_DEFAULTFIELDMAPFK, decimal Original_DEFAULTPOLICYRULEFK, string Original_SYNCCENTRALFLAG, string Original_TIMEZONE, decimal Original_TEMPLATETYPE, string Original_TEMPLATENAME, string Original_TEMPLATELOCAL, string Original_AUTOINSERTNOTEFLAG, string Original_AUTOHIDDENNOTEFLAG, string Original_NEEDSTATUSNOTEFLAG, decimal Original_DEFAULTGOALKPROCFK, decimal Original_DEFAULTNOTIFICATIONKPROCFK, int Original_GOALTIME, int Original_GOALTIMEUNIT, decimal Original_SDROLEPERMISSIONFK, global::System.Nullable<decimal> Original_sdEmailFK, string Original_editingTemplate, global::System.Nullable<decimal> Original_partnerUserFK, string Original_showNotesPaneFlag, string Original_workOrdersFlag, string Original_sessionTimersFlag, string Original_tasksFlag, string Original_noteDeleteFlag, string Original_sdProcedureTZName, string Original_sdProcedureAutoDST, int Original_autoArchiveTime, string Original_emailDisplayName, string Original_MasterUnassignedOnly)
        {
            object[] values = { ID, REF, PARTITIONID, TRANID, EFFID, STATUS, HASUSERDATA, ROWDESC, SEQUENCENAME, REQUIRETIMEFLAG, DISPLAYMACHINEINFOFLAG, REQUIREMACHINEINFOFLAG, DISPLAYORGINFOFLAG, REQUIREORGINFOFLAG, DISPLAYCIFLAG, REQUIRECIFLAG, ALLADMINSFLAG, AUTOSAVECLOCKFLAG, AUTOSTARTCLOCKFLAG, SDPREFIX, SDSTAGEFK, SDSTATUSFK, SDPRIORITYFK, SDSEVERITYFK, SDSOLUTIONTYPEFK, SDCATEGORYFK, DEFAULTSERVDESKDEFNFLAG, DEFAULTFIELDMAPFK, DEFAULTPOLICYRULEFK, SYNCCENTRALFLAG, TIMEZONE, TEMPLATETYPE, TEMPLATENAME, TEMPLATELOCAL, AUTOINSERTNOTEFLAG, AUTOHIDDENNOTEFLAG, NEEDSTATUSNOTEFLAG, DEFAULTGOALKPROCFK, DEFAULTNOTIFICATIONKPROCFK, GOALTIME, GOALTIMEUNIT, SDROLEPERMISSIONFK, sdEmailFK, editingTemplate, partnerUserFK, showNotesPaneFlag, workOrdersFlag, sessionTimersFlag, tasksFlag, noteDeleteFlag, sdProcedureTZName, sdProcedureAutoDST, MasterUnassignedOnly, emailDisplayName, autoArchiveTime, Original_ID, Original_REF, Original_PARTITIONID, Original_TRANID, Original_EFFID, Original_STATUS, Original_HASUSERDATA, Original_ROWDESC, Original_SEQUENCENAME, Original_REQUIRETIMEFLAG, Original_DISPLAYMACHINEINFOFLAG, Original_REQUIREMACHINEINFOFLAG, Original_DISPLAYORGINFOFLAG, Original_REQUIREORGINFOFLAG, Original_DISPLAYCIFLAG, Original_REQUIRECIFLAG, Original_ALLADMINSFLAG, Original_AUTOSAVECLOCKFLAG, Original_AUTOSTARTCLOCKFLAG, Original_SDPREFIX, Original_SDSTAGEFK, Original_SDSTATUSFK, Original_SDPRIORITYFK, Original_SDSEVERITYFK, Original_SDSOLUTIONTYPEFK, Original_SDCATEGORYFK, Original_DEFAULTSERVDESKDEFNFLAG, Original_DEFAULTFIELDMAPFK, Original_DEFAULTPOLICYRULEFK, Original_SYNCCENTRALFLAG, Original_TIMEZONE, Original_TEMPLATETYPE, Original_TEMPLATENAME, Original_TEMPLATELOCAL, Original_AUTOINSERTNOTEFLAG, Original_AUTOHIDDENNOTEFLAG, Original_NEEDSTATUSNOTEFLAG, Original_DEFAULTGOALKPROCFK, Original_DEFAULTNOTIFICATIONKPROCFK, Original_GOALTIME, Original_GOALTIMEUNIT, Original_SDROLEPERMISSIONFK, Original_sdEmailFK, Original_editingTemplate, Original_partnerUserFK, Original_showNotesPaneFlag, Original_workOrdersFlag, Original_sessionTimersFlag, Original_tasksFlag, Original_noteDeleteFlag, Original_sdProcedureTZName, Original_sdProcedureAutoDST, Original_autoArchiveTime, Original_emailDisplayName, Original_MasterUnassignedOnly };
            SqlCommand command = Adapter.UpdateCommand;
            for (int i = 0; i < values.Length; i++)
                command.Parameters[i].Value = values[i] ?? System.DBNull.Value;
            bool wasClosed = command.Connection.State != ConnectionState.Open;
            if (wasClosed)
                command.Connection.Open();
            try { return command.ExecuteNonQuery(); }
            finally { if (wasClosed) command.Connection.Close(); }
        }
    }
}

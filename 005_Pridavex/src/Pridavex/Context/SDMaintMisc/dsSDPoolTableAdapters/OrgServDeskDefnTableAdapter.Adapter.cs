using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Pridavex.Context.SDMaintMisc.dsSDPoolTableAdapters
{
    /// <summary>
    /// The connection and commands of the OrgServDeskDefn adapter (dsSDPoolTableAdapters): the INSERT of the columns its Insert takes
    /// and the UPDATE by id its Update overloads fill (the new values, the original id, then the original values
    /// passed for the concurrency check), on the 005 connection-string setting unless given another connection.
    /// </summary>
    public partial class OrgServDeskDefnTableAdapter
    {
        private const string InsertColumns = "ID,REF,PARTITIONID,TRANID,EFFID,STATUS,HASUSERDATA,ROWDESC,SEQUENCENAME,REQUIRETIMEFLAG,DISPLAYMACHINEINFOFLAG,REQUIREMACHINEINFOFLAG,DISPLAYORGINFOFLAG,REQUIREORGINFOFLAG,DISPLAYCIFLAG,REQUIRECIFLAG,ALLADMINSFLAG,AUTOSTARTCLOCKFLAG,AUTOSAVECLOCKFLAG,SDPREFIX,SDSTAGEFK,SDSTATUSFK,SDPRIORITYFK,SDSEVERITYFK,SDSOLUTIONTYPEFK,SDCATEGORYFK,SDSUBCATEGORYFK,DEFAULTSERVDESKDEFNFLAG,DEFAULTFIELDMAPFK,DEFAULTPOLICYRULEFK,SYNCCENTRALFLAG,TIMEZONE,TEMPLATETYPE,TEMPLATENAME,TEMPLATELOCAL,AUTOINSERTNOTEFLAG,AUTOHIDDENNOTEFLAG,NEEDSTATUSNOTEFLAG,DEFAULTNOTIFICATIONKPROCFK,GOALTIME,GOALTIMEUNIT,DEFAULTGOALKPROCFK,SDROLEPERMISSIONFK";
        private const string UpdateColumns = "ID,REF,PARTITIONID,TRANID,EFFID,STATUS,HASUSERDATA,ROWDESC,SEQUENCENAME,REQUIRETIMEFLAG,DISPLAYMACHINEINFOFLAG,REQUIREMACHINEINFOFLAG,DISPLAYORGINFOFLAG,REQUIREORGINFOFLAG,DISPLAYCIFLAG,REQUIRECIFLAG,ALLADMINSFLAG,AUTOSTARTCLOCKFLAG,AUTOSAVECLOCKFLAG,SDPREFIX,SDSTAGEFK,SDSTATUSFK,SDPRIORITYFK,SDSEVERITYFK,SDSOLUTIONTYPEFK,SDCATEGORYFK,SDSUBCATEGORYFK,DEFAULTSERVDESKDEFNFLAG,DEFAULTFIELDMAPFK,DEFAULTPOLICYRULEFK,SYNCCENTRALFLAG,TIMEZONE,TEMPLATETYPE,TEMPLATENAME,TEMPLATELOCAL,AUTOINSERTNOTEFLAG,AUTOHIDDENNOTEFLAG,NEEDSTATUSNOTEFLAG,DEFAULTNOTIFICATIONKPROCFK,GOALTIME,GOALTIMEUNIT,DEFAULTGOALKPROCFK,SDROLEPERMISSIONFK";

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
                    for (int i = 0; i < 86; i++)
                        adapter.UpdateCommand.Parameters.Add(new SqlParameter("@p" + i, null));
                }
                return adapter;
            }
        }

        /// <summary>Writes the desk of that id with the new values (the original values are not compared).</summary>
        public virtual int Update(decimal ID, string REF, decimal PARTITIONID, decimal TRANID, decimal EFFID, int STATUS, string HASUSERDATA, string ROWDESC, string SEQUENCENAME, string REQUIRETIMEFLAG, string DISPLAYMACHINEINFOFLAG, string REQUIREMACHINEINFOFLAG, string DISPLAYORGINFOFLAG, string REQUIREORGINFOFLAG, string DISPLAYCIFLAG, string REQUIRECIFLAG, string ALLADMINSFLAG, string AUTOSTARTCLOCKFLAG, string AUTOSAVECLOCKFLAG, string SDPREFIX, global::System.Nullable<decimal> SDSTAGEFK, global::System.Nullable<decimal> SDSTATUSFK, global::System.Nullable<decimal> SDPRIORITYFK, global::System.Nullable<decimal> SDSEVERITYFK, global::System.Nullable<decimal> SDSOLUTIONTYPEFK, global::System.Nullable<decimal> SDCATEGORYFK, global::System.Nullable<decimal> SDSUBCATEGORYFK, string DEFAULTSERVDESKDEFNFLAG, global::System.Nullable<decimal> DEFAULTFIELDMAPFK, global::System.Nullable<decimal> DEFAULTPOLICYRULEFK, string SYNCCENTRALFLAG, string TIMEZONE, global::System.Nullable<decimal> TEMPLATETYPE, string TEMPLATENAME, string TEMPLATELOCAL, string AUTOINSERTNOTEFLAG, string AUTOHIDDENNOTEFLAG, string NEEDSTATUSNOTEFLAG, global::System.Nullable<decimal> DEFAULTNOTIFICATIONKPROCFK, global::System.Nullable<int> GOALTIME, global::System.Nullable<int> GOALTIMEUNIT, global::System.Nullable<decimal> DEFAULTGOALKPROCFK, global::System.Nullable<decimal> SDROLEPERMISSIONFK, decimal Original_ID, string Original_REF, decimal Original_PARTITIONID, decimal Original_TRANID, decimal Original_EFFID, int Original_STATUS, string Original_HASUSERDATA, string Original_ROWDESC, string Original_SEQUENCENAME, string Original_REQUIRETIMEFLAG, string Original_DISPLAYMACHINEINFOFLAG, string Original_REQUIREMACHINEINFOFLAG, string Original_DISPLAYORGINFOFLAG, string Original_REQUIREORGINFOFLAG, string Original_DISPLAYCIFLAG, string Original_REQUIRECIFLAG, string Original_ALLADMINSFLAG, string Original_AUTOSTARTCLOCKFLAG, string Original_AUTOSAVECLOCKFLAG, string Original_SDPREFIX, global::System.Nullable<decimal> Original_SDSTAGEFK, global::System.Nullable<decimal> Original_SDSTATUSFK, global::System.Nullable<decimal> Original_SDPRIORITYFK, global::System.Nullable<decimal> Original_SDSEVERITYFK, global::System.Nullable<decimal> Original_SDSOLUTIONTYPEFK, global::System.Nullable<decimal> Original_SDCATEGORYFK, global::System.Nullable<decimal> Original_SDSUBCATEGORYFK, string Original_DEFAULTSERVDESKDEFNFLAG, global::System.Nullable<decimal> Original_DEFAULTFIELDMAPFK, global::System.Nullable<decimal> Original_DEFAULTPOLICYRULEFK, string Original_SYNCCENTRALFLAG, string Original_TIMEZONE, global::System.Nullable<decimal> Original_TEMPLATETYPE, string Original_TEMPLATENAME, string Original_TEMPLATELOCAL, string Original_AUTOINSERTNOTEFLAG, string Original_AUTOHIDDENNOTEFLAG, string Original_NEEDSTATUSNOTEFLAG, global::System.Nullable<decimal> Original_DEFAULTNOTIFICATIONKPROCFK, global::System.Nullable<int> Original_GOALTIME, global::System.Nullable<int> Original_GOALTIMEUNIT, global::System.Nullable<decimal> Original_DEFAULTGOALKPROCFK, global::System.Nullable<decimal> Original_SDROLEPERMISSIONFK)
        {
            object[] values = { ID, REF, PARTITIONID, TRANID, EFFID, STATUS, HASUSERDATA, ROWDESC, SEQUENCENAME, REQUIRETIMEFLAG, DISPLAYMACHINEINFOFLAG, REQUIREMACHINEINFOFLAG, DISPLAYORGINFOFLAG, REQUIREORGINFOFLAG, DISPLAYCIFLAG, REQUIRECIFLAG, ALLADMINSFLAG, AUTOSTARTCLOCKFLAG, AUTOSAVECLOCKFLAG, SDPREFIX, SDSTAGEFK, SDSTATUSFK, SDPRIORITYFK, SDSEVERITYFK, SDSOLUTIONTYPEFK, SDCATEGORYFK, SDSUBCATEGORYFK, DEFAULTSERVDESKDEFNFLAG, DEFAULTFIELDMAPFK, DEFAULTPOLICYRULEFK, SYNCCENTRALFLAG, TIMEZONE, TEMPLATETYPE, TEMPLATENAME, TEMPLATELOCAL, AUTOINSERTNOTEFLAG, AUTOHIDDENNOTEFLAG, NEEDSTATUSNOTEFLAG, DEFAULTNOTIFICATIONKPROCFK, GOALTIME, GOALTIMEUNIT, DEFAULTGOALKPROCFK, SDROLEPERMISSIONFK, Original_ID, Original_REF, Original_PARTITIONID, Original_TRANID, Original_EFFID, Original_STATUS, Original_HASUSERDATA, Original_ROWDESC, Original_SEQUENCENAME, Original_REQUIRETIMEFLAG, Original_DISPLAYMACHINEINFOFLAG, Original_REQUIREMACHINEINFOFLAG, Original_DISPLAYORGINFOFLAG, Original_REQUIREORGINFOFLAG, Original_DISPLAYCIFLAG, Original_REQUIRECIFLAG, Original_ALLADMINSFLAG, Original_AUTOSTARTCLOCKFLAG, Original_AUTOSAVECLOCKFLAG, Original_SDPREFIX, Original_SDSTAGEFK, Original_SDSTATUSFK, Original_SDPRIORITYFK, Original_SDSEVERITYFK, Original_SDSOLUTIONTYPEFK, Original_SDCATEGORYFK, Original_SDSUBCATEGORYFK, Original_DEFAULTSERVDESKDEFNFLAG, Original_DEFAULTFIELDMAPFK, Original_DEFAULTPOLICYRULEFK, Original_SYNCCENTRALFLAG, Original_TIMEZONE, Original_TEMPLATETYPE, Original_TEMPLATENAME, Original_TEMPLATELOCAL, Original_AUTOINSERTNOTEFLAG, Original_AUTOHIDDENNOTEFLAG, Original_NEEDSTATUSNOTEFLAG, Original_DEFAULTNOTIFICATIONKPROCFK, Original_GOALTIME, Original_GOALTIMEUNIT, Original_DEFAULTGOALKPROCFK, Original_SDROLEPERMISSIONFK };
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

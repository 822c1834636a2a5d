// Stand-in for the platform's data contexts (Pridavex.Context): a context (KContextDetailSet) holds a
// DataSet and loads and saves the tables of its save unit (GetDataTables) through table adapters on the
// platform connection (KContext: connection type, Hermes DataManager, ConnAsHdm); a row a transaction deletes
// goes with the rows of the save unit that hang on it. KContextUtility keeps the header and data manager of
// the running message; KContextPluginBase is the message target that runs a transaction XML on its context.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;
using Hermes;

namespace Pridavex.Context
{
    /// <summary>What contexts and engines share: the ids of the transaction and the platform connection.</summary>
    public class KContext
    {
        /// <summary>Where a context's connection comes from; the platform connection has several names.</summary>
        public enum ConnectionTypes
        {
            HDM = 1, Hermes = 1, HDMConnection = 1, DirectDb = 1,
            Embedded = 2, ctInternal = 2, Internal = 2, Local = 2,
            Dedicated = 3, Basic = 3, Self_Managed = 3, THREAD_OWNER_PRIDAVEX = 3,
        }

        public enum ContextStates
        {
            None = 0,
            Idle = 1, Ready = 1, Quiescent = 1, csClean = 1, ContextPopulated = 1, FILLED = 1,
            Busy = 2, Active = 2, Working = 2, Selecting = 2,
            Fill = 3, Loading = 3, ContextFilling = 3, FILLING = 3, csFilling = 3,
        }

        private SqlConnection connection;

        protected KContext() : this(0, 0, 0) { }

        protected KContext(decimal effectiveId, decimal partitionId, decimal transactionId)
        {
            EffectiveId = effectiveId;
            PartitionId = partitionId;
            TransactionId = transactionId;
            ConnType = ConnectionTypes.HDM;
            DataManager = KContextUtility.DataManager;
        }

        public decimal EffectiveId { get; set; }
        public decimal PartitionId { get; set; }
        public decimal TransactionId { get; set; }
        public ConnectionTypes ConnType { get; set; }
        public DataManager DataManager { get; set; }

        /// <summary>The platform connection: the one set, else the data manager's, else a new one on the platform database.</summary>
        public SqlConnection ConnAsHdm
        {
            get
            {
                if (connection == null)
                    connection = DataManager != null ? DataManager.ADOConnection : new SqlConnection(PlatformSettings.ConnectionString);
                return connection;
            }
            set { connection = value; }
        }

        /// <summary>Opens the connection when needed; false when it cannot be had.</summary>
        public bool ConnVerify()
        {
            SqlConnection conn = ConnAsHdm;
            if (conn == null)
                return false;
            if (conn.State != ConnectionState.Open)
                conn.Open();
            return true;
        }

        /// <summary>The connection, open, for the span of a using block.</summary>
        public IDisposable ConnAcquire()
        {
            ConnVerify();
            return new Release(this);
        }

        /// <summary>Gives the connection back; the platform connection stays open for the data manager.</summary>
        public void ConnRelease() { }

        private class Release : IDisposable
        {
            private readonly KContext owner;
            public Release(KContext owner) { this.owner = owner; }
            public void Dispose() { owner.ConnRelease(); }
        }

        public hermesHeader HermesHeader { get { return KContextUtility.HermesHeader; } }
    }

    public interface IContextDetailSet
    {
        int ContextFill();
        int ContextSave();
        DataTable PrimaryContent { get; }
    }

    /// <summary>A context: a DataSet whose save unit (GetDataTables) is loaded and saved through table adapters.</summary>
    public partial class KContextDetailSet : KContext, IContextDetailSet
    {
        private readonly DataSet contents;
        private readonly List<DataRow> deletedRows = new List<DataRow>();
        protected int _iRowsEffected;

        public KContextDetailSet(DataSet dsContext) : this(dsContext, 0, 0, 0)
        {
            if (KContextUtility.HermesHeader != null)
                PartitionId = decimal.Parse(KContextUtility.HermesHeader.PartitionId, CultureInfo.InvariantCulture);
        }

        public KContextDetailSet(DataSet dsContext, decimal effectiveId, decimal partitionId, decimal transactionId)
            : base(effectiveId, partitionId, transactionId)
        {
            contents = dsContext;
            ContextState = ContextStates.Idle;
        }

        public DataSet ContextContents { get { return contents; } }

        public DataTable ContextContent(string tableName) { return contents.Tables[tableName]; }

        public ContextStates ContextState { get; set; }

        public int RowsSelected { get { return _iRowsEffected; } set { _iRowsEffected = value; } }
        public int RowsUpdated { get { return _iRowsEffected; } set { _iRowsEffected = value; } }
        public int RowsEffected { get { return _iRowsEffected; } }

        public virtual DbConnection PrimaryConnection { get { return ConnAsHdm; } }

        public virtual DataTable PrimaryContent
        {
            get { DataTable[] tables = GetDataTables(contents); return tables.Length > 0 ? tables[0] : null; }
        }

        /// <summary>The tables this context loads and saves as one unit; all of its DataSet unless a context says otherwise.</summary>
        protected virtual DataTable[] GetDataTables(DataSet ds)
        {
            return ds.Tables.Cast<DataTable>().ToArray();
        }

        /// <summary>Loads the partition's rows of every table of the save unit.</summary>
        public virtual int ContextFill()
        {
            ContextState = ContextStates.Loading;
            int rows = 0;
            try
            {
                contents.AcceptChanges();
                contents.EnforceConstraints = false;
                foreach (DataTable table in GetDataTables(contents))
                    rows += new KTableAdapter(table.TableName) { Connection = ConnAsHdm }.Fill(table, null, null, PartitionId);
                contents.EnforceConstraints = true;
                ContextState = ContextStates.Ready;
            }
            finally
            {
                RowsSelected = rows;
            }
            return _iRowsEffected;
        }

        /// <summary>Deletes a row of a transaction: saving takes its children with it (DeleteChildren).</summary>
        public void DeleteRow(DataRow row)
        {
            row.Delete();
            deletedRows.Add(row);
        }

        /// <summary>Deletes the rows of the save unit that a relation of the DataSet ties to the deleted row's key (read from the database first), and theirs in turn.</summary>
        private void DeleteChildren(DataRow row, DataTable[] tables)
        {
            if (row.RowState != DataRowState.Deleted)
                return;
            DataColumn key = row.Table.PrimaryKey.FirstOrDefault() ?? row.Table.Columns["id"];
            foreach (DataRelation relation in row.Table.ChildRelations)
            {
                var adapter = new KTableAdapter(relation.ChildTable.TableName) { Connection = ConnAsHdm };
                if (relation.ParentColumns.Length != 1 || relation.ParentColumns[0] != key || !tables.Contains(relation.ChildTable) || !adapter.Exists)
                    continue;
                DataColumn column = relation.ChildColumns[0];
                object id = row[key, DataRowVersion.Original];
                adapter.Fill(relation.ChildTable, column.ColumnName, id, PartitionId);
                foreach (DataRow child in relation.ChildTable.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted && Equals(r[column], id)).ToList())
                {
                    child.Delete();
                    DeleteChildren(child, tables);
                }
            }
        }

        /// <summary>Deletes the children of the rows DeleteRow deleted (DeleteChildren); a context's own save then writes them.</summary>
        public void DeleteChildrenOfDeletedRows()
        {
            DataTable[] tables = GetDataTables(contents);
            foreach (DataRow row in deletedRows)
                DeleteChildren(row, tables);
            deletedRows.Clear();
        }

        /// <summary>Writes the added, changed and deleted rows of the save unit (and the children of the rows DeleteRow deleted): inserts and updates in table order, deletes in reverse.</summary>
        public virtual int ContextSave()
        {
            ContextState = ContextStates.Working;
            int rows = 0;
            try
            {
                DeleteChildrenOfDeletedRows();
                DataTable[] tables = GetDataTables(contents);
                foreach (DataTable table in tables)
                    rows += new KTableAdapter(table.TableName) { Connection = ConnAsHdm }.Update(table, DataRowState.Added | DataRowState.Modified);
                foreach (DataTable table in tables.Reverse())
                    rows += new KTableAdapter(table.TableName) { Connection = ConnAsHdm }.Update(table, DataRowState.Deleted);
                ContextState = ContextStates.Ready;
            }
            finally
            {
                RowsUpdated = rows;
            }
            return _iRowsEffected;
        }

        /// <summary>Whether saving gave the row another id. Rows keep the id they were given when added, so it never changes here.</summary>
        public bool DidTableIdChange(string tableName, decimal originalId, ref decimal newId)
        {
            newId = originalId;
            return false;
        }
    }

    /// <summary>The header and data manager of the message being run, for the code that has no plug-in at hand.</summary>
    public static class KContextUtility
    {
        [ThreadStatic] private static hermesHeader header;
        [ThreadStatic] private static DataManager dataManager;

        public static hermesHeader HermesHeader { get { return header; } set { header = value; } }
        public static DataManager DataManager { get { return dataManager; } set { dataManager = value; } }

        public static string SafeParse(object value, string fallback)
        {
            return value == null || value is DBNull ? fallback : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static int SafeParse(object value, int fallback) { return (int)Parse(value, fallback, typeof(int)); }
        public static short SafeParse(object value, short fallback) { return (short)Parse(value, fallback, typeof(short)); }
        public static decimal SafeParse(object value, decimal fallback) { return (decimal)Parse(value, fallback, typeof(decimal)); }
        public static double SafeParse(object value, double fallback) { return (double)Parse(value, fallback, typeof(double)); }
        public static DateTime SafeParse(object value, DateTime fallback) { return (DateTime)Parse(value, fallback, typeof(DateTime)); }

        public static bool SafeParse(object value, bool fallback)
        {
            if (value is string && ((string)value == "Y" || (string)value == "N"))
                return (string)value == "Y";
            return (bool)Parse(value, fallback, typeof(bool));
        }

        private static object Parse(object value, object fallback, Type type)
        {
            if (value == null || value is DBNull)
                return fallback;
            try
            {
                return value is string ? ParseText((string)value, type) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return fallback;
            }
        }

        private static object ParseText(string text, Type type)
        {
            if (type == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.InvariantCulture);
            return Convert.ChangeType(text.Trim(), type, CultureInfo.InvariantCulture);
        }
    }

    public static class KContextDataHelper
    {
        /// <summary>The row's columns and values, one "name=value" each, for the log.</summary>
        public static string DumpDataRow(DataRow row)
        {
            if (row == null)
                return "(null)";
            if (row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Detached)
                return "(" + row.RowState + ")";
            var text = new StringBuilder(row.Table.TableName).Append(':');
            foreach (DataColumn column in row.Table.Columns)
                if (!row.IsNull(column))
                    text.Append(' ').Append(column.ColumnName).Append('=').Append(Convert.ToString(row[column], CultureInfo.InvariantCulture));
            return text.ToString();
        }
    }

    /// <summary>A context plug-in: its message is a transaction XML (KTransaction.Read), which it runs and answers with the response.</summary>
    public class KContextPluginBase : TransactionPluginBase
    {
        public override bool Process()
        {
            KContextUtility.HermesHeader = hermes.HermesHeader;
            var dataManager = new DataManager(hermes.HermesHeader.ConnString);
            try
            {
                KContextUtility.DataManager = dataManager;
                KTransaction transaction = KTransaction.Read(hermes.MTTransaction.Request.Data);
                Pridavex.Model.Interaction.TransactionContextResponse response = transaction.Run(hermes.HermesHeader, dataManager);
                hermes.MTTransaction.Response.Data = response.RecordPrimary == null ? "" : response.RecordPrimary.uniqueId;
            }
            finally
            {
                dataManager.CloseConnection();
            }
            return true;
        }
    }
}

// The base of the tables of 005's typed DataSets (the generated part of the DataSets is not in the repo):
// a table's columns are given as a list ("id:d ref partitionId:d ..."; d decimal, i int, t date and time,
// f a one-letter Y/N flag, none text; "name=dbName" when the database column is named otherwise), and "id" is
// its key when it has one.
namespace Pridavex.Context.SDMaintMisc {
    using System;
    using System.Data;

    public class SDMaintMiscTable : DataTable {
        /// <summary>The columns every table of the platform database has.</summary>
        public const string Base = "id:d ref partitionId:d tranId:d effId:d status:i hasUserData:f ";

        public SDMaintMiscTable(string tableName, string columns) : base(tableName) {
            foreach (string spec in columns.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) {
                string[] parts = spec.Split(':');
                string kind = parts.Length > 1 ? parts[1] : "";
                string[] names = parts[0].Split('=');
                DataColumn column = Columns.Add(names[0], kind == "d" ? typeof(decimal) : kind == "i" ? typeof(int) : kind == "t" ? typeof(DateTime) : typeof(string));
                if (names.Length > 1)
                    column.ExtendedProperties[KTableAdapter.DbColumnProperty] = names[1];
                if (kind == "f")
                    column.MaxLength = 1;
            }
            if (Columns.Contains("id"))
                PrimaryKey = new[] { Columns["id"] };
        }

        /// <summary>A table read from XML (ReadXmlSerializable): its columns come with the merge.</summary>
        protected SDMaintMiscTable(DataTable table) : base(table.TableName) { }

        protected SDMaintMiscTable() { }

        internal void InitVars() { }
    }

    /// <summary>Loads a table of a typed DataSet whole and saves its changes, on the database table of that name.</summary>
    public class SDMaintMiscTableAdapter : System.ComponentModel.Component {
        private readonly KTableAdapter adapter;

        public SDMaintMiscTableAdapter(string dbTable) {
            adapter = new KTableAdapter(dbTable) { Connection = new System.Data.SqlClient.SqlConnection(Properties.Settings.Default.ksubscribersConnectionString) };
        }

        public System.Data.SqlClient.SqlConnection Connection { get { return adapter.Connection; } set { adapter.Connection = value; } }

        public virtual int Fill(DataTable table) { return adapter.Fill(table, null, null, 0); }

        public virtual int Update(DataTable table) { return adapter.Update(table); }
    }
}

// Stand-in for the platform's table adapters (Pridavex.Context): a DataTable of a context is loaded from
// and saved to the database table of the same name, whatever its schema (kasadmin first, then dbo, then
// the others), as the catalog (INFORMATION_SCHEMA) lists it. Only the columns both sides have are read
// and written (a column may name its database column, as a table mapping does); every value travels as a parameter. Rows are keyed by the table's primary key, else by id.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using Hermes;

namespace Pridavex.Context
{
    public class KTableAdapter
    {
        private static readonly Dictionary<string, KeyValuePair<string, string[]>> catalog =
            new Dictionary<string, KeyValuePair<string, string[]>>(StringComparer.OrdinalIgnoreCase);

        private readonly string tableName;
        private SqlConnection connection;

        /// <summary>The adapter of a database table named as the DataTable ("SDIncident"), or schema-qualified ("kasadmin.SDIncident").</summary>
        public KTableAdapter(string tableName)
        {
            this.tableName = tableName;
        }

        public SqlConnection Connection
        {
            get { return connection ?? (connection = new SqlConnection(PlatformSettings.ConnectionString)); }
            set { connection = value; }
        }

        /// <summary>The schema-qualified name of the database table and its columns.</summary>
        public string DbTable { get { return Resolve().Key; } }

        private string[] DbColumns { get { return Resolve().Value; } }

        /// <summary>Whether the database has the table.</summary>
        public bool Exists
        {
            get
            {
                try { Resolve(); return true; }
                catch (InvalidOperationException) { return false; }
            }
        }

        private KeyValuePair<string, string[]> Resolve()
        {
            string key = Connection.ConnectionString + "|" + tableName;
            KeyValuePair<string, string[]> found;
            lock (catalog)
                if (catalog.TryGetValue(key, out found))
                    return found;
            string schema = null, name = tableName;
            int dot = tableName.IndexOf('.');
            if (dot > 0)
            {
                schema = tableName.Substring(0, dot);
                name = tableName.Substring(dot + 1);
            }
            var columns = new List<KeyValuePair<string, string>>();
            Open(() =>
            {
                using (var command = new SqlCommand(
                    "SELECT TABLE_SCHEMA, COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE LOWER(TABLE_NAME) = LOWER(@name) " +
                    "AND (@schema IS NULL OR LOWER(TABLE_SCHEMA) = LOWER(@schema)) ORDER BY ORDINAL_POSITION", Connection))
                {
                    command.Parameters.AddWithValue("@name", name);
                    command.Parameters.AddWithValue("@schema", (object)schema ?? DBNull.Value);
                    using (SqlDataReader reader = command.ExecuteReader())
                        while (reader.Read())
                            columns.Add(new KeyValuePair<string, string>(reader.GetString(0), reader.GetString(1)));
                }
            });
            string chosen = columns.Select(c => c.Key).Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(s => s.Equals("kasadmin", StringComparison.OrdinalIgnoreCase) ? 0 : s.Equals("dbo", StringComparison.OrdinalIgnoreCase) ? 1 : 2)
                .FirstOrDefault();
            if (chosen == null)
                throw new InvalidOperationException("No database table for " + tableName);
            found = new KeyValuePair<string, string[]>(chosen + "." + name,
                columns.Where(c => c.Key.Equals(chosen, StringComparison.OrdinalIgnoreCase)).Select(c => c.Value).ToArray());
            lock (catalog)
                catalog[key] = found;
            return found;
        }

        private void Open(Action action)
        {
            bool wasClosed = Connection.State != ConnectionState.Open;
            if (wasClosed)
                Connection.Open();
            try { action(); }
            finally { if (wasClosed) Connection.Close(); }
        }

        /// <summary>The extended property of a DataTable column that names its database column when the names differ (a table mapping).</summary>
        public const string DbColumnProperty = "DbColumn";

        /// <summary>The DataTable's columns that the database table also has, with the database's spelling.</summary>
        private List<KeyValuePair<DataColumn, string>> Shared(DataTable table)
        {
            var shared = new List<KeyValuePair<DataColumn, string>>();
            foreach (DataColumn column in table.Columns)
            {
                string name = column.ExtendedProperties[DbColumnProperty] as string ?? column.ColumnName;
                string db = DbColumns.FirstOrDefault(c => c.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (db != null && column.Expression.Length == 0)
                    shared.Add(new KeyValuePair<DataColumn, string>(column, db));
            }
            return shared;
        }

        private static DataColumn[] Key(DataTable table)
        {
            if (table.PrimaryKey.Length > 0)
                return table.PrimaryKey;
            DataColumn id = table.Columns["id"];
            if (id == null)
                throw new InvalidOperationException("The table " + table.TableName + " has no key");
            return new[] { id };
        }

        private static string Bracket(string name) { return "[" + name + "]"; }

        /// <summary>
        /// Loads the rows where column = value (all rows when column is null), of the partition when the table has a
        /// partition column and partitionId is not 0; a row whose key is already in the table is left as it is.
        /// Returns the number of rows read.
        /// </summary>
        public int Fill(DataTable table, string column, object value, decimal partitionId)
        {
            var where = new List<string>();
            var parameters = new List<SqlParameter>();
            if (column != null)
            {
                string db = DbColumns.FirstOrDefault(c => c.Equals(column, StringComparison.OrdinalIgnoreCase));
                if (db == null)
                    throw new ArgumentException("The table " + DbTable + " has no column " + column);
                where.Add(Bracket(db) + " = @value");
                parameters.Add(new SqlParameter("@value", value ?? DBNull.Value));
            }
            string partition = DbColumns.FirstOrDefault(c => c.Equals("partitionId", StringComparison.OrdinalIgnoreCase));
            if (partition != null && partitionId != 0)
            {
                where.Add(Bracket(partition) + " = @partitionId");
                parameters.Add(new SqlParameter("@partitionId", partitionId));
            }
            return Fill(table, where.Count == 0 ? null : string.Join(" AND ", where), parameters.ToArray());
        }

        /// <summary>Loads the rows that a where clause (with its parameters) selects; see Fill.</summary>
        public int Fill(DataTable table, string where, params SqlParameter[] parameters)
        {
            List<KeyValuePair<DataColumn, string>> shared = Shared(table);
            DataColumn[] key = Key(table);
            int read = 0;
            Open(() =>
            {
                string sql = "SELECT " + string.Join(", ", shared.Select(c => Bracket(c.Value))) + " FROM " + DbTable
                             + (string.IsNullOrEmpty(where) ? "" : " WHERE " + where);
                using (var command = new SqlCommand(sql, Connection))
                {
                    command.Parameters.AddRange(parameters);
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            read++;
                            var values = new Dictionary<DataColumn, object>();
                            for (int i = 0; i < shared.Count; i++)
                                values[shared[i].Key] = reader.IsDBNull(i) ? DBNull.Value : ToColumn(shared[i].Key, reader.GetValue(i));
                            if (table.Rows.Cast<DataRow>().Any(r => key.All(k => Equals(KeyValue(r, k), values.ContainsKey(k) ? values[k] : null))))
                                continue;
                            DataRow row = table.NewRow();
                            foreach (KeyValuePair<DataColumn, object> pair in values)
                                row[pair.Key] = pair.Value;
                            table.Rows.Add(row);
                            row.AcceptChanges();
                        }
                    }
                    command.Parameters.Clear();
                }
            });
            return read;
        }

        private static object KeyValue(DataRow row, DataColumn column)
        {
            return row.RowState == DataRowState.Deleted ? row[column, DataRowVersion.Original] : row[column];
        }

        /// <summary>A database value as the column's type.</summary>
        public static object ToColumn(DataColumn column, object value)
        {
            if (value == null || value is DBNull)
                return DBNull.Value;
            Type type = column.DataType;
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(bool) && value is string)
                return (string)value == "Y" || (string)value == "1" || ((string)value).Equals("true", StringComparison.OrdinalIgnoreCase);
            if (type == typeof(Guid))
                return new Guid(Convert.ToString(value, CultureInfo.InvariantCulture));
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>Writes the table's added and changed rows (inserts only the values set, updates only the values changed) and deletes; returns the rows affected.</summary>
        public int Update(DataTable table)
        {
            return Update(table, DataRowState.Added | DataRowState.Modified | DataRowState.Deleted);
        }

        public int Update(DataTable table, DataRowState states)
        {
            DataRow[] rows = table.Rows.Cast<DataRow>().Where(r => (r.RowState & states) != 0).ToArray();
            if (rows.Length == 0)
                return 0;
            List<KeyValuePair<DataColumn, string>> shared = Shared(table);
            DataColumn[] key = Key(table);
            int affected = 0;
            Open(() =>
            {
                foreach (DataRow row in rows)
                {
                    using (var command = new SqlCommand { Connection = Connection })
                    {
                        if (row.RowState == DataRowState.Added)
                        {
                            var set = shared.Where(c => !row.IsNull(c.Key)).ToList();
                            command.CommandText = "INSERT INTO " + DbTable + " (" + string.Join(", ", set.Select(c => Bracket(c.Value))) + ") VALUES ("
                                                  + string.Join(", ", set.Select((c, i) => "@p" + i)) + ")";
                            for (int i = 0; i < set.Count; i++)
                                command.Parameters.AddWithValue("@p" + i, row[set[i].Key]);
                        }
                        else if (row.RowState == DataRowState.Modified)
                        {
                            var set = shared.Where(c => !Equals(row[c.Key, DataRowVersion.Original], row[c.Key, DataRowVersion.Current])).ToList();
                            if (set.Count == 0)
                            {
                                row.AcceptChanges();
                                continue;
                            }
                            command.CommandText = "UPDATE " + DbTable + " SET " + string.Join(", ", set.Select((c, i) => Bracket(c.Value) + " = @p" + i))
                                                  + " WHERE " + KeyWhere(command, row, key, shared, DataRowVersion.Original);
                            for (int i = 0; i < set.Count; i++)
                                command.Parameters.AddWithValue("@p" + i, row[set[i].Key]);
                        }
                        else
                        {
                            command.CommandText = "DELETE FROM " + DbTable + " WHERE " + KeyWhere(command, row, key, shared, DataRowVersion.Original);
                        }
                        affected += command.ExecuteNonQuery();
                    }
                    row.AcceptChanges();
                }
            });
            return affected;
        }

        private static string KeyWhere(SqlCommand command, DataRow row, DataColumn[] key, List<KeyValuePair<DataColumn, string>> shared, DataRowVersion version)
        {
            var parts = new List<string>();
            for (int i = 0; i < key.Length; i++)
            {
                string db = shared.Where(c => c.Key == key[i]).Select(c => c.Value).FirstOrDefault() ?? key[i].ColumnName;
                parts.Add(Bracket(db) + " = @k" + i);
                command.Parameters.AddWithValue("@k" + i, row[key[i], version]);
            }
            return string.Join(" AND ", parts);
        }
    }
}

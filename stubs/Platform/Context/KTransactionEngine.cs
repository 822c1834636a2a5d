// Stand-in for the platform's transaction engine (Pridavex.Context): a transaction (KTransaction: the
// context class, the engine class and the tables of Add/Change/Delete rows, as XML
//   <Transaction context="Namespace.cxX" engine="Namespace.txY"><Add name="T">...</Add></Transaction>)
// runs on a new context, first filled with the rows its <Fill name="T" column="C">value</Fill> elements name,
// through its engine: Execute parses each input table into the context's DataSet
// (ParseInput); the runner then saves the context. A new row gets its id, partition and transaction ids; a changed or
// deleted row is found by its REF (else its ID), in the DataSet or else in the database (LocateFirst), and a deleted
// row takes its children with it when the context is saved (KContextDetailSet.DeleteRow); a
// text value of a numeric column that a relation of the DataSet ties to a lookup table is the REF of a row
// of that table (Dereference); a nested table's rows get the id of the row around them. Each row written
// is recorded on the response.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using Hermes;
using Pridavex.Model.Interaction;

namespace Pridavex.Context
{
    /// <summary>The input of an engine: its tables, and what kind of transaction it is.</summary>
    public class KTransactionBase
    {
        public KTransactionBase()
        {
            InputElementNodes = new List<object>();
        }

        public List<object> InputElementNodes { get; private set; }

        /// <summary>A transaction run by the engine its XML names (a custom engine) rather than the platform's own.</summary>
        public bool IsTxCustom { get; set; }

        private TransactionModel FirstAction
        {
            get { TransactionTable first = InputElementNodes.OfType<TransactionTable>().FirstOrDefault(); return first == null ? TransactionModel.None : first.action; }
        }

        public bool IsTxInsert { get { return FirstAction == TransactionModel.Insert; } }
        public bool IsTxChange { get { return FirstAction == TransactionModel.Update; } }
        public bool IsTxDelete { get { return FirstAction == TransactionModel.Delete; } }
    }

    public class KTransactionEngine : KContext
    {
        private TransactionContextResponse response = new TransactionContextResponse();
        private decimal? currentUserId;

        public KTransactionEngine() { }

        public KTransactionEngine(decimal idEffective, decimal idPartition, decimal idTransaction)
            : base(idEffective, idPartition, idTransaction) { }

        public KTransactionEngine(decimal idEffective, decimal idPartition, decimal idTransaction, KContextDetailSet cxTarget)
            : base(idEffective, idPartition, idTransaction)
        {
            Context = cxTarget;
        }

        /// <summary>The context the engine writes into.</summary>
        public KContextDetailSet Context { get; set; }

        public TransactionContextResponse Response { get { return response; } }

        public string UserName { get { return HermesHeader == null ? null : HermesHeader.UserName; } }

        /// <summary>The partner user (dbo.partnerUser id) of the signed-in admin of the partition; 0 when there is none.</summary>
        public decimal CurrentUserID
        {
            get
            {
                if (currentUserId == null)
                {
                    currentUserId = 0;
                    if (HermesHeader != null)
                    {
                        using (var command = new SqlCommand("SELECT id FROM dbo.partnerUser WHERE adminId = @admin AND partitionId = @partition", ConnAsHdm))
                        {
                            command.Parameters.AddWithValue("@admin", HermesHeader.AdminID);
                            command.Parameters.AddWithValue("@partition", PartitionId);
                            ConnVerify();
                            object id = command.ExecuteScalar();
                            if (id != null && !(id is DBNull))
                                currentUserId = Convert.ToDecimal(id, CultureInfo.InvariantCulture);
                        }
                    }
                }
                return currentUserId.Value;
            }
        }

        /// <summary>Parses every input table into the context (the one who runs the engine saves it); returns the rows parsed.</summary>
        public virtual int Execute(KTransactionBase txCustom, KContextDetailSet cxTarget)
        {
            if (Context == null)
                Context = cxTarget;
            int rows = 0;
            foreach (TransactionTable table in txCustom.InputElementNodes.OfType<TransactionTable>())
                rows += ParseInput(table, cxTarget.ContextContents);
            return rows;
        }

        /// <summary>Applies the table's row, and the rows of its nested tables, to the DataSet; returns the rows applied.</summary>
        protected virtual int ParseInput(TransactionTable xTable, DataSet dsTarget)
        {
            return Apply(xTable, dsTarget, null);
        }

        private int Apply(TransactionTable xTable, DataSet dsTarget, DataRow parent)
        {
            DataTable table = dsTarget.Tables[xTable.name];
            if (table == null)
                throw new ArgumentException("The context has no table " + xTable.name);
            DataRow row;
            if (xTable.action == TransactionModel.Insert)
            {
                row = table.NewRow();
                DefaultDataRowFields(row);
                SetParent(row, parent);
                foreach (TransactionColumn column in xTable.Columns)
                    SetColumn(row, column);
                // A new row given no REF, where one is required, is known by its id until its engine names it.
                DataColumn refColumn = table.Columns["ref"];
                if (refColumn != null && !refColumn.AllowDBNull && row.IsNull(refColumn) && table.Columns["id"] != null && !row.IsNull("id"))
                    row[refColumn] = Convert.ToString(row["id"], CultureInfo.InvariantCulture);
                table.Rows.Add(row);
            }
            else
            {
                row = FindRow(table, xTable);
                if (xTable.action == TransactionModel.Delete)
                {
                    decimal id = RowId(row);
                    OnRowDeleting(row);
                    Context.DeleteRow(row);
                    RecordCurrentRow(id, table.TableName, TransactionModel.Delete);
                    return 1;
                }
                foreach (TransactionColumn column in xTable.Columns)
                    SetColumn(row, column);
            }
            RecordCurrentRow(RowId(row), table.TableName, xTable.action);
            int rows = 1;
            foreach (TransactionTable nested in xTable.Tables)
                rows += Apply(nested, dsTarget, row);
            return rows;
        }

        private static decimal RowId(DataRow row)
        {
            DataColumn id = row.Table.Columns["id"];
            object value = id == null ? null : row.RowState == DataRowState.Deleted ? row[id, DataRowVersion.Original] : row[id];
            return value == null || value is DBNull ? 0 : Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        /// <summary>The row a Change or Delete names by its REF, else by its ID (a Change whose REF is new: by its ID).</summary>
        private DataRow FindRow(DataTable table, TransactionTable xTable)
        {
            foreach (string key in new[] { "REF", "ID" })
            {
                var column = (TransactionColumn)xTable.FindItem(key);
                string text = column == null ? null : GetColumnText(column);
                if (string.IsNullOrEmpty(text) || table.Columns[key] == null)
                    continue;
                DataRow row = LocateFirst(table, key, text, PartitionId);
                // A Change giving a new REF with the row's ID renames it: the row is found by its ID.
                if (row == null && key == "REF" && xTable.action == TransactionModel.Change && xTable.FindItem("ID") != null)
                    continue;
                if (row == null)
                    throw new ArgumentException(string.Format("There is no {0} with {1} {2}", table.TableName, key, text));
                return row;
            }
            throw new ArgumentException(string.Format("The {0} of {1} names no REF or ID", xTable.action, table.TableName));
        }

        /// <summary>Ties a nested row to the row around it through the relation between their tables.</summary>
        private static void SetParent(DataRow row, DataRow parent)
        {
            if (parent == null)
                return;
            DataRelation relation = row.Table.ParentRelations.Cast<DataRelation>().FirstOrDefault(r => r.ParentTable == parent.Table);
            if (relation == null)
                throw new ArgumentException(string.Format("The table {0} is not a child of {1}", row.Table.TableName, parent.Table.TableName));
            for (int i = 0; i < relation.ChildColumns.Length; i++)
                row[relation.ChildColumns[i]] = parent[relation.ParentColumns[i]];
        }

        private void SetColumn(DataRow row, TransactionColumn column)
        {
            DataColumn target = row.Table.Columns[column.name];
            if (target == null || target.ReadOnly)
                return;
            if (column.Any != null)
            {
                row[target] = column.Any.OuterXml;
                return;
            }
            string text = GetColumnText(column);
            if (text == null)
                return;
            row[target] = ToValue(row.Table, target, text);
        }

        /// <summary>A column's text as the column's value: !NULL! is null; the REF of a lookup row stands for its id.</summary>
        private object ToValue(DataTable table, DataColumn column, string text)
        {
            if (text == Util.XmlNullValue)
                return DBNull.Value;
            Type type = column.DataType;
            if (type == typeof(string))
            {
                bool flag;
                if (column.MaxLength == 1 && bool.TryParse(text, out flag))
                    return flag ? "Y" : "N";
                return text;
            }
            if (type == typeof(decimal))
            {
                decimal number;
                if (decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    return number;
                // The lookup table a relation ties the column to (either way round), and its key column.
                DataColumn key = table.ParentRelations.Cast<DataRelation>()
                    .Where(r => r.ChildColumns.Length == 1 && r.ChildColumns[0] == column).Select(r => r.ParentColumns[0])
                    .Concat(table.ChildRelations.Cast<DataRelation>()
                        .Where(r => r.ParentColumns.Length == 1 && r.ParentColumns[0] == column).Select(r => r.ChildColumns[0]))
                    .FirstOrDefault(k => k.Table.Columns["REF"] != null);
                if (key == null)
                    throw new FormatException(string.Format("{0} is not a value of {1}.{2}", text, table.TableName, column.ColumnName));
                // A row looked up for its id only is read apart, not into the context's data.
                DataRow found = Find(key.Table, "REF", text, null, PartitionId) ?? LocateFirst(key.Table.Clone(), "REF", text, PartitionId);
                if (found == null || found.IsNull(key.ColumnName))
                    throw new ArgumentException(string.Format("There is no {0} {1}", key.Table.TableName, text));
                return Convert.ToDecimal(found[key.ColumnName], CultureInfo.InvariantCulture);
            }
            if (type == typeof(bool))
                return text == "Y" || text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
            if (type == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type == typeof(Guid))
                return new Guid(text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>What a new row starts with: a new id (its REF until one is given), the partition, transaction and effective ids, and the columns' defaults.</summary>
        public virtual void DefaultDataRowFields(DataRow row)
        {
            SetIfNull(row, "id", Util.GetKID());
            if (row.Table.Columns.Contains("id"))
                SetIfNull(row, "ref", row["id"]);
            SetIfNull(row, "partitionId", PartitionId);
            SetIfNull(row, "tranId", TransactionId);
            SetIfNull(row, "effId", EffectiveId);
            SetIfNull(row, "status", 1);
            SetIfNull(row, "hasUserData", "N");
        }

        private static void SetIfNull(DataRow row, string column, object value)
        {
            DataColumn target = row.Table.Columns[column];
            if (target != null && row.IsNull(target))
                row[target] = Convert.ChangeType(value, target.DataType, CultureInfo.InvariantCulture);
        }

        /// <summary>Called before a Delete removes the row.</summary>
        protected virtual void OnRowDeleting(DataRow row) { }

        /// <summary>Makes sure the table has one column of that name: adds it with the default value when it is missing.</summary>
        public void VerifySingleNode(TransactionTable table, string columnName, string defaultValue)
        {
            TransactionColumn[] found = table.Columns.Where(c => string.Equals(c.name, columnName, StringComparison.OrdinalIgnoreCase)).ToArray();
            if (found.Length > 1)
                throw new ArgumentException(string.Format("The column {0} is given {1} times", columnName, found.Length));
            if (found.Length == 0)
                table.Add(new TransactionColumn(columnName, defaultValue));
        }

        public static object FindItem(TransactionTable table, string columnName) { return table.FindItem(columnName); }

        /// <summary>The column's text; null when it has none.</summary>
        public static string GetColumnText(TransactionColumn column)
        {
            if (column == null)
                return null;
            if (column.Any != null)
                return column.Any.OuterXml;
            return column.Text == null || column.Text.Length == 0 ? null : string.Concat(column.Text);
        }

        /// <summary>The first row (not deleted) with column = value, of the partition, within the filter (a DataColumn expression); read from the database when the DataSet lacks it.</summary>
        public DataRow LocateFirst(DataTable table, string column, object value, decimal partitionId)
        {
            return LocateFirst(table, column, value, null, partitionId);
        }

        public DataRow LocateFirst(DataTable table, string column, object value, string filter, decimal partitionId)
        {
            DataRow row = Find(table, column, value, filter, partitionId);
            if (row == null && value != null)
            {
                new KTableAdapter(table.TableName) { Connection = ConnAsHdm }.Fill(table, column, ToColumnValue(table, column, value), partitionId);
                row = Find(table, column, value, filter, partitionId);
            }
            return row;
        }

        /// <summary>LocateFirst within the rows whose filterColumn holds filterValue.</summary>
        public DataRow LocateFirst(DataTable table, string column, object value, string filterColumn, string filterValue, decimal partitionId)
        {
            return LocateFirst(table, column, value, string.Format("{0} = '{1}'", filterColumn, (filterValue ?? "").Replace("'", "''")), partitionId);
        }

        private static object ToColumnValue(DataTable table, string column, object value)
        {
            DataColumn target = table.Columns[column];
            if (target == null || value == null || value is DBNull)
                return value;
            if (value is string && target.DataType != typeof(string))
                return KTableAdapter.ToColumn(target, Convert.ChangeType(value, target.DataType == typeof(bool) ? typeof(string) : target.DataType, CultureInfo.InvariantCulture));
            return value;
        }

        private static DataRow Find(DataTable table, string column, object value, string filter, decimal partitionId)
        {
            DataColumn target = table.Columns[column];
            if (target == null)
                throw new ArgumentException(string.Format("The table {0} has no column {1}", table.TableName, column));
            object wanted = ToColumnValue(table, column, value);
            DataColumn partition = table.Columns["partitionId"];
            DataRow[] candidates = string.IsNullOrEmpty(filter) ? table.Rows.Cast<DataRow>().ToArray() : table.Select(filter);
            return candidates.FirstOrDefault(r => r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached
                && Same(r[target], wanted)
                && (partition == null || partitionId == 0 || r.IsNull(partition) || Convert.ToDecimal(r[partition], CultureInfo.InvariantCulture) == partitionId));
        }

        private static bool Same(object a, object b)
        {
            if (a is string && b is string)
                return string.Equals((string)a, (string)b, StringComparison.OrdinalIgnoreCase);
            return Equals(a, b);
        }

        /// <summary>Loads the rows of the partition with column = value (after emptying the table when clear is set); returns the rows read.</summary>
        public int FillRelatedTable(DataTable table, string column, string value, decimal partitionId, bool clear)
        {
            if (clear)
                table.Clear();
            return new KTableAdapter(table.TableName) { Connection = ConnAsHdm }.Fill(table, column, ToColumnValue(table, column, value), partitionId);
        }

        /// <summary>A new row of the table (not yet added to it) with that id (a new one when empty) and REF.</summary>
        public DataRow CreateDataRow(DataTable table, string id, string @ref)
        {
            DataRow row = table.NewRow();
            if (!string.IsNullOrEmpty(id))
                row["id"] = decimal.Parse(id, CultureInfo.InvariantCulture);
            DefaultDataRowFields(row);
            if (@ref != null && table.Columns["REF"] != null)
                row["REF"] = @ref;
            return row;
        }

        /// <summary>The id of the table's row with that REF; NILL_FKEY when there is none.</summary>
        public decimal Dereference(DataTable table, string @ref, decimal partitionId)
        {
            DataRow row = LocateFirst(table, "REF", @ref, partitionId);
            return row == null ? Pridavex.KID.PridavexID.NILL_FKEY : Convert.ToDecimal(row["id"], CultureInfo.InvariantCulture);
        }

        /// <summary>The row's key in that column in that version (the current one when the row has no such version); NILL_FKEY when null.</summary>
        public decimal GetForeignKey(DataRow row, string column, DataRowVersion version)
        {
            if (!row.HasVersion(version))
                version = row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current;
            object value = row[column, version];
            return value == null || value is DBNull ? Pridavex.KID.PridavexID.NILL_FKEY : Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        public void TransactionIdBump(int count)
        {
            TransactionId += count;
        }

        /// <summary>Records a row written: the first one recorded is the primary one, the last the current one.</summary>
        public void RecordCurrentRow(decimal id, string tableName, TransactionModel action)
        {
            var record = new Record { tableName = tableName, uniqueId = id.ToString(CultureInfo.InvariantCulture), action = action };
            if (response.RecordPrimary == null)
                response.RecordPrimary = record;
            response.RecordCurrent = record;
            response.RecordHistory.Add(record);
        }

        /// <summary>Adds a warning to the response.</summary>
        public void AddWarning(string warning)
        {
            response.Warnings = response.Warnings.Concat(new[] { warning }).ToArray();
        }
    }

    /// <summary>A transaction as the platform runs it: the context and engine classes and the input tables.</summary>
    public class KTransaction
    {
        public KTransaction()
        {
            Tables = new List<TransactionTable>();
            Fills = new List<Tuple<string, string, string>>();
        }

        public string ContextClass { get; set; }
        public string EngineClass { get; set; }
        public List<TransactionTable> Tables { get; private set; }

        /// <summary>The rows the context is filled with before the engine runs: (table, column, value), as &lt;Fill name="T" column="C"&gt;value&lt;/Fill&gt;.</summary>
        public List<Tuple<string, string, string>> Fills { get; private set; }

        public static KTransaction Read(string xml)
        {
            var document = new XmlDocument { XmlResolver = null };
            document.LoadXml(xml);
            var transaction = new KTransaction
            {
                ContextClass = document.DocumentElement.GetAttribute("context"),
                EngineClass = document.DocumentElement.GetAttribute("engine"),
            };
            foreach (XmlElement table in document.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                if (table.LocalName == "Fill")
                    transaction.Fills.Add(Tuple.Create(table.GetAttribute("name"), table.GetAttribute("column"), table.InnerText));
                else
                    transaction.Tables.Add(TransactionTable.Read(table));
            }
            return transaction;
        }

        /// <summary>The transaction as XML (what Read reads).</summary>
        public XmlElement ToXml()
        {
            var document = new XmlDocument();
            XmlElement root = document.CreateElement("Transaction");
            root.SetAttribute("context", ContextClass ?? "");
            root.SetAttribute("engine", EngineClass ?? "");
            document.AppendChild(root);
            foreach (Tuple<string, string, string> fill in Fills)
            {
                XmlElement element = document.CreateElement("Fill");
                element.SetAttribute("name", fill.Item1);
                element.SetAttribute("column", fill.Item2);
                element.InnerText = fill.Item3;
                root.AppendChild(element);
            }
            foreach (TransactionTable table in Tables)
                root.AppendChild(table.ToXml(document));
            return root;
        }

        /// <summary>A class of the loaded assemblies by its full name.</summary>
        public static Type FindType(string fullName)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .Select(a => a.GetType(fullName, false, true)).FirstOrDefault(t => t != null);
            if (type == null)
                throw new TypeLoadException("No class " + fullName);
            return type;
        }

        /// <summary>Runs the tables on a new context through the engine, under the header's ids, on the data manager's connection.</summary>
        public TransactionContextResponse Run(hermesHeader header, DataManager dataManager)
        {
            decimal partition = decimal.Parse(header.PartitionId, CultureInfo.InvariantCulture);
            decimal tran = header.TranID != 0 ? header.TranID : Util.GetKID();
            decimal eff = header.EffectiveID;
            KContextUtility.HermesHeader = header;
            KContextUtility.DataManager = dataManager;

            Type contextType = FindType(ContextClass);
            var context = (KContextDetailSet)Activator.CreateInstance(contextType, eff, partition, tran);
            Type engineType = string.IsNullOrEmpty(EngineClass) ? typeof(KTransactionEngine) : FindType(EngineClass);
            ConstructorInfo withContext = engineType.GetConstructor(new[] { typeof(decimal), typeof(decimal), typeof(decimal), typeof(KContextDetailSet) });
            var engine = (KTransactionEngine)(withContext != null
                ? withContext.Invoke(new object[] { eff, partition, tran, context })
                : Activator.CreateInstance(engineType, eff, partition, tran));
            engine.Context = context;
            foreach (KContext part in new KContext[] { context, engine })
            {
                part.ConnType = KContext.ConnectionTypes.HDM;
                part.DataManager = dataManager;
                part.ConnAsHdm = dataManager.ADOConnection;
            }
            foreach (Tuple<string, string, string> fill in Fills)
                if (engine.LocateFirst(context.ContextContent(fill.Item1), fill.Item2, fill.Item3, partition) == null)
                    throw new ArgumentException(string.Format("There is no {0} with {1} {2}", fill.Item1, fill.Item2, fill.Item3));
            var input = new KTransactionBase { IsTxCustom = !string.IsNullOrEmpty(EngineClass) };
            input.InputElementNodes.AddRange(Tables);
            engine.Execute(input, context);
            context.DeleteChildrenOfDeletedRows();
            context.ContextSave();
            return engine.Response;
        }
    }
}

// Stand-in for the platform's transaction templates (Pridavex.Context): a template in the XML folder
// (ServiceDesk\tX.xml) names the context and the engine, and its tables' columns name the fields of the
// data that fills them:
//   <Transaction context="Ns.cxContext" engine="Ns.txEngine">
//     <Add name="Table"><inCol name="column" field="DataField"/>            (a field of the data)
//       <Add name="Child" data="Notes"><inCol name="column" field="Text"/>  (one row per row of the data's "Notes" table)
//         <Add name="Grandchild"><inCol name="c" field="Hours"/></Add>      (from the same row; left out when it has no value,
//                                                                             or lacks the column its required="column" names)
//       </Add></Add></Transaction>
// <Fill name="Table" column="REF" field="DataField"/> fills the context with that row before the engine runs.
// A row's TemplateAction (Insert, Update, Delete) overrides the element's Add/Change/Delete; value="..." is
// a fixed value. A top-level table with data="X" for which the data gives no table takes the data's fields. A table
// with data="X" view="schema.View" takes the view's rows that match a row of X on the columns both have (a row of X
// that the view lacks is left out).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Hermes;
using Pridavex.Application;
using Pridavex.Model.Interaction;

namespace Pridavex.Context
{
    public partial class KTransactionTemplate
    {
        private readonly XmlDocument template;

        private KTransactionTemplate(XmlDocument template)
        {
            this.template = template;
        }

        /// <summary>The template of that name (a path in the XML folder, "ServiceDesk\tX.xml"; a bare name is taken from ServiceDesk).</summary>
        public static KTransactionTemplate Load(string templateName)
        {
            string name = templateName.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
            if (Path.GetDirectoryName(name).Length == 0)
                name = Path.Combine("ServiceDesk", name);
            var template = new XmlDocument { XmlResolver = null };
            template.Load(Path.Combine(Util.GetPathXML(), name));
            return new KTransactionTemplate(template);
        }

        /// <summary>The transaction the template makes of the data: fieldValue gives a field's value, tableRows a sub-table's rows.</summary>
        public KTransaction Fill(object data, Func<object, string, object> fieldValue, Func<object, string, TemplateAction, DataTable> tableRows)
        {
            var transaction = new KTransaction
            {
                ContextClass = template.DocumentElement.GetAttribute("context"),
                EngineClass = template.DocumentElement.GetAttribute("engine"),
            };
            foreach (XmlElement element in template.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                if (element.LocalName == "Fill")
                {
                    TransactionColumn key = ToColumn(element.GetAttribute("column"), data == null ? null : fieldValue(data, element.GetAttribute("field")));
                    if (key == null)
                        throw new ArgumentException("The data gives no " + element.GetAttribute("field") + " to fill the context with");
                    transaction.Fills.Add(Tuple.Create(element.GetAttribute("name"), key.name, key.Text[0]));
                }
                else
                    transaction.Tables.AddRange(Fill(element, data, null, true, fieldValue, tableRows));
            }
            return transaction;
        }

        private static IEnumerable<TransactionTable> Fill(XmlElement element, object data, DataRow row, bool top,
            Func<object, string, object> fieldValue, Func<object, string, TemplateAction, DataTable> tableRows)
        {
            TransactionModel action;
            if (!Enum.TryParse(element.LocalName, true, out action) || action == TransactionModel.None)
                throw new FormatException("Not a template table: " + element.LocalName);
            var tables = new List<TransactionTable>();
            if (element.HasAttribute("data"))
            {
                DataTable rows = tableRows == null ? null : tableRows(data, element.GetAttribute("data"), ToTemplateAction(action));
                if (rows != null && element.HasAttribute("view"))
                    rows = ViewRows(element.GetAttribute("view"), rows);
                if (rows != null)
                {
                    foreach (DataRow each in rows.Rows)
                    {
                        var templateRow = each as TemplateDataRow;
                        TransactionModel rowAction = templateRow == null || templateRow.Action == TemplateAction.None ? action : ToModel(templateRow.Action);
                        tables.Add(FillTable(element, rowAction, data, each, fieldValue, tableRows));
                    }
                    return tables;
                }
                if (!top)
                    return tables;
            }
            TransactionTable table = FillTable(element, action, data, row, fieldValue, tableRows);
            // A nested table may name the column it needs (required="column"): it is left out without it.
            if (top || (table.Columns.Any() && (!element.HasAttribute("required") || table.FindItem(element.GetAttribute("required")) != null)))
                tables.Add(table);
            return tables;
        }

        /// <summary>The rows of the view that match a row of the data on the columns both have.</summary>
        private static DataTable ViewRows(string view, DataTable rows)
        {
            var dataManager = new DataManager();
            DataTable found = dataManager.ExecuteDataSet("SELECT * FROM " + view, CommandType.Text).Tables[0];
            dataManager.CloseConnection();
            found.TableName = rows.TableName;
            string[] keys = found.Columns.Cast<DataColumn>().Select(c => c.ColumnName).Where(rows.Columns.Contains).ToArray();
            Func<object, string> text = value => Convert.ToString(value, CultureInfo.InvariantCulture);
            foreach (DataRow row in found.Select().Where(r => !rows.Rows.Cast<DataRow>().Any(d => keys.All(k => text(d[k]) == text(r[k])))))
                found.Rows.Remove(row);
            return found;
        }

        private static TransactionTable FillTable(XmlElement element, TransactionModel action, object data, DataRow row,
            Func<object, string, object> fieldValue, Func<object, string, TemplateAction, DataTable> tableRows)
        {
            var table = new TransactionTable { name = element.GetAttribute("name"), action = action };
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                if (child.LocalName != "inCol")
                {
                    foreach (TransactionTable nested in Fill(child, data, row, false, fieldValue, tableRows))
                        table.Add(nested);
                    continue;
                }
                object value;
                string field = child.GetAttribute("field");
                if (child.HasAttribute("value"))
                    value = child.GetAttribute("value");
                else if (row != null)
                    value = row.Table.Columns.Contains(field) ? row[field] : null;
                else
                    value = data == null ? null : fieldValue(data, field);
                TransactionColumn column = ToColumn(child.GetAttribute("name"), value);
                if (column != null)
                    table.Add(column);
            }
            return table;
        }

        /// <summary>A value as a transaction column: XML as its file gives it, dates, numbers and booleans in the invariant form; null
        /// for none (a date left at DateTime's default is none: a form's unset date; so is XML with nothing in it: an empty list).</summary>
        public static TransactionColumn ToColumn(string name, object value)
        {
            if (value == null || value is DBNull || (value is DateTime && (DateTime)value == DateTime.MinValue))
                return null;
            XmlElement element = value as XmlElement ?? (value as XmlDocument)?.DocumentElement;
            if (element != null && !element.HasChildNodes && element.Attributes.Cast<XmlAttribute>().All(a => a.Name.StartsWith("xmlns")))
                return null;
            if (element != null)
                return new TransactionColumn { name = name, Any = (XmlElement)AsGiven(element, element.NamespaceURI) };
            string text;
            if (value is DateTime)
                text = ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
            else if (value is bool)
                text = (bool)value ? "true" : "false";
            else if (value is IFormattable && !(value is Enum))
                text = ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            else
                text = value.ToString();
            return new TransactionColumn(name, text);
        }

        /// <summary>A copy of XML as its file gives it: an element that takes the default namespace from the elements around it
        /// (not declaring it itself) in no namespace, so that its text has no declaration its file lacks.</summary>
        private static XmlNode AsGiven(XmlNode node, string inherited)
        {
            var element = node as XmlElement;
            if (element == null || element.Prefix.Length > 0 || element.NamespaceURI != inherited || element.HasAttribute("xmlns"))
                return node.CloneNode(true);
            XmlElement copy = element.OwnerDocument.CreateElement(element.LocalName);
            foreach (XmlAttribute attribute in element.Attributes)
                copy.Attributes.Append((XmlAttribute)attribute.CloneNode(true));
            foreach (XmlNode child in element.ChildNodes)
                copy.AppendChild(AsGiven(child, inherited));
            return copy;
        }

        private static TemplateAction ToTemplateAction(TransactionModel action)
        {
            return action == TransactionModel.Insert ? TemplateAction.Insert : action == TransactionModel.Delete ? TemplateAction.Delete : TemplateAction.Update;
        }

        private static TransactionModel ToModel(TemplateAction action)
        {
            return action == TemplateAction.Insert ? TransactionModel.Insert : action == TemplateAction.Delete ? TransactionModel.Delete : TransactionModel.Update;
        }
    }
}

// Stand-in for the platform's transaction model (Pridavex.Model.Interaction): a transaction is a list of
// tables, each an Add, Change or Delete of rows of one table of a context's DataSet, written in XML as
//   <Add name="SDIncident"><inCol name="sdSummary">text</inCol> ... <Add name="SDIncidentActivity">...</Add></Add>
// (a nested table's rows belong to the row of the table around it). The engine's response names the
// rows it wrote: the first (RecordPrimary), the last (RecordCurrent) and all of them (RecordHistory).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Pridavex.Model.Interaction
{
    /// <summary>What a transaction does to a row; the spellings that mean the same share a value.</summary>
    public enum TransactionModel
    {
        None = 0,
        Insert = 1, Add = 1, ActionInsert = 1,
        Update = 2, Change = 2, ActionUpdate = 2,
        Remove = 3, Delete = 3, ActionDelete = 3,
        kMulti = 4,
    }

    /// <summary>One row a transaction wrote.</summary>
    public class Record
    {
        public string tableName { get; set; }
        public string uniqueId { get; set; }
        public TransactionModel action { get; set; }
    }

    public class TransactionContextResponse
    {
        public TransactionContextResponse()
        {
            RecordHistory = new List<Record>();
            Warnings = new string[0];
        }

        public Record RecordPrimary { get; set; }
        public Record RecordCurrent { get; set; }
        public List<Record> RecordHistory { get; set; }
        public string[] Warnings { get; set; }
    }

    /// <summary>A column value of a transaction table: text, or an XML element (Any).</summary>
    public class TransactionColumn
    {
        public string name;
        public string[] Text;
        public XmlElement Any;

        public TransactionColumn() { }

        public TransactionColumn(string name, string text)
        {
            this.name = name;
            Text = new[] { text };
        }
    }

    /// <summary>An Add, Change or Delete of one table; Items holds its columns and nested tables.</summary>
    public class TransactionTable
    {
        public string name;
        public TransactionModel action;
        public object[] Items = new object[0];

        public IEnumerable<TransactionColumn> Columns { get { return Items.OfType<TransactionColumn>(); } }
        public IEnumerable<TransactionTable> Tables { get { return Items.OfType<TransactionTable>(); } }

        /// <summary>The column of that name (any case), or null.</summary>
        public object FindItem(string columnName)
        {
            return Columns.FirstOrDefault(c => string.Equals(c.name, columnName, StringComparison.OrdinalIgnoreCase));
        }

        public void Add(object item)
        {
            Items = Items.Concat(new[] { item }).ToArray();
        }

        /// <summary>The table as an Add, Change or Delete element (what Read reads).</summary>
        public XmlElement ToXml(XmlDocument document)
        {
            XmlElement element = document.CreateElement(action == TransactionModel.Insert ? "Add" : action == TransactionModel.Delete ? "Delete" : "Change");
            element.SetAttribute("name", name);
            foreach (object item in Items)
            {
                var column = item as TransactionColumn;
                if (column == null)
                {
                    element.AppendChild(((TransactionTable)item).ToXml(document));
                    continue;
                }
                XmlElement inCol = document.CreateElement("inCol");
                inCol.SetAttribute("name", column.name);
                if (column.Any != null)
                    inCol.AppendChild(document.ImportNode(column.Any, true));
                else
                    inCol.InnerText = string.Concat(column.Text ?? new string[0]);
                element.AppendChild(inCol);
            }
            return element;
        }

        /// <summary>Reads an Add, Change or Delete element with its inCol and nested table elements.</summary>
        public static TransactionTable Read(XmlElement element)
        {
            TransactionModel action;
            if (!Enum.TryParse(element.LocalName, true, out action) || action == TransactionModel.None)
                throw new FormatException("Not a transaction table: " + element.LocalName);
            var table = new TransactionTable { name = element.GetAttribute("name"), action = action };
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                if (child.LocalName == "inCol")
                {
                    XmlElement xml = child.ChildNodes.OfType<XmlElement>().FirstOrDefault();
                    table.Add(xml != null ? new TransactionColumn { name = child.GetAttribute("name"), Any = xml }
                                          : new TransactionColumn(child.GetAttribute("name"), child.HasAttribute("value") ? child.GetAttribute("value") : child.InnerText));
                }
                else
                    table.Add(Read(child));
            }
            return table;
        }
    }

    /// <summary>
    /// The procedure types, kept by tree presentation id (treePresFK 10-16). The project's callers name
    /// them three ways: the tree (GetProcedureListEndpoint), the save and the dialog (SaveProcedureEndpoint,
    /// AddEditSDProcedure) and the transform (Transform.getProcType). The names of one id share its value.
    /// </summary>
    public enum ProcedureType
    {
        TRDedup = 10, AUDIT_PROCEDURE = 10, DispatchEvent = 10,
        RequestMapping = 11, RECONSIDERATION_PROCEDURE = 11, TicketStatus = 11,
        Escalation = 12, ESCALATION_PROCEDURE = 12, UnderMaintenance = 12,
        Goal = 13, GOAL_PROCEDURE = 13, TicketService = 13,
        StageEntryExit = 14, SHARED_CS = 14, AutomaticMaintenance = 14,
        TicketChange = 15, SHARED_DS = 15, ManualMaintenance = 15,
        SubProcedure = 16, SHARED_SCHEDULED = 16, EmailProcessing = 16,
    }

    /// <summary>One choice of a procedure step's list parameter.</summary>
    public class FLOWCHART_PARAMETER_LIST_ITEM
    {
        public string name { get; set; }
        public string value { get; set; }
        public string Value { get; set; }
    }

    public class FLOWCHART_PARAMETER_LIST_ITEMCollection : List<FLOWCHART_PARAMETER_LIST_ITEM> { }
}

// Stand-in for the platform's application plug-in base (Pridavex.Application.ApplicationBase, FormManager,
// ApplicationDataHelper): the members 009's desk maintenance dialogs use besides those of ApplicationBase.cs.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Hermes;
using Pridavex.Model.Interaction;

namespace Pridavex.Application
{
    public partial class ApplicationBase
    {
        /// <summary>Reads the dialog definition of that name (Xml/Form) in place of the plug-in's own.</summary>
        protected virtual void LoadDialogDefnFile(string dialogFileName)
        {
            this.dialogFileName = dialogFileName;
            dialogDocument = null;
            LoadDialogDefnFile();
        }

        /// <summary>A value of a multi-value field (value, its shown text) shown (fromControl false) or saved; the value as it is unless a plug-in translates it.</summary>
        protected virtual string TranslateFieldValueMulti(string fieldName, bool fromControl, string value, string sValue)
        {
            return value;
        }

        /// <summary>A ref of three parts.</summary>
        public static string CompoundRef(string outer, string middle, string inner)
        {
            return CompoundRef(CompoundRef(outer, middle), inner);
        }

        /// <summary>All the values of a (multi-value) field as the user left them; an empty array when it has none.</summary>
        public string[] GetDataValues(string fieldName)
        {
            DataObject posted = InteractionDialogRequest == null ? null : InteractionDialogRequest.DataObject;
            DataField field = posted != null && posted.DataRecord.Count > 0 ? posted.DataRecord[0].Find(fieldName) : null;
            if (field == null)
                field = RootDataRecord.Find(fieldName);
            return field == null ? new string[0] : field.FieldValue.Where(v => !string.IsNullOrEmpty(v.value)).Select(v => v.value).ToArray();
        }

        /// <summary>A text in the user's language (one language: the text itself).</summary>
        public string TranslateText(string text) { return Translate(text); }
    }

    public partial class FormManager
    {
        /// <summary>Makes the fields of a container (a section or the dialog's controls) editable or not, except those named.</summary>
        public static void SetEditable(bool editable, object container, params string[] except)
        {
            IEnumerable<ViewControl> controls = container is ViewContainerBase ? ((ViewContainerBase)container).Items
                : container as IEnumerable<ViewControl> ?? Enumerable.Empty<ViewControl>();
            foreach (ViewControl control in controls)
            {
                if (except.Contains(control.name, StringComparer.OrdinalIgnoreCase))
                    continue;
                if (control is ViewInputField)
                    ((ViewInputField)control).disabled = !editable;
                if (control is ViewContainerBase)
                    SetEditable(editable, control, except);
            }
        }

        /// <summary>The data object (a list) of that name of the form's record, added when the record lacks it.</summary>
        public DataObject FindDataObject(string name)
        {
            DataObject found = Owner != null ? Owner.FindDataObject(name)
                : string.Equals(RootDataObject.name, name, StringComparison.OrdinalIgnoreCase) ? RootDataObject : null;
            if (found != null)
                return found;
            if (RootDataObject.DataRecord.Count == 0)
                RootDataObject.DataRecord.Add(new DataRecord());
            RootDataObject.DataRecord[0].Add(found = new DataObject(name));
            return found;
        }
    }

    public static partial class ApplicationDataHelper
    {
        /// <summary>The rows a select statement gives on the platform connection.</summary>
        public static DataTable ExecuteDataTable(hermesHeader header, string commandText)
        {
            var manager = new DataManager(header.ConnString);
            DataTable rows = manager.ExecuteDataSet(commandText, CommandType.Text).Tables[0];
            manager.CloseConnection();
            return rows;
        }
    }
}

namespace Pridavex.Application
{
    public partial class ApplicationBase
    {
        /// <summary>
        /// A field bound to a column of a list (dbColumn="list.column", the list a view kasadmin.list) takes its
        /// value from the list's marked row, as the platform fills a dialog opened on a marked row; the value is
        /// kept in the posted record too, so that a save reads it as the user's.
        /// </summary>
        private string MarkedColumnValue(string fieldName, string dbColumn)
        {
            int dot = dbColumn.LastIndexOf('.');
            if (dot <= 0 || GetMarkedItems(dbColumn.Substring(0, dot)).Length == 0)
                return null;
            string list = dbColumn.Substring(0, dot);
            DataRow row = GetDataRow(hermes, list, "kasadmin." + list, list);
            if (row == null || !row.Table.Columns.Contains(dbColumn.Substring(dot + 1)) || row[dbColumn.Substring(dot + 1)] is DBNull)
                return null;
            string value = Convert.ToString(row[dbColumn.Substring(dot + 1)], System.Globalization.CultureInfo.InvariantCulture);
            DataObject posted = InteractionDialogRequest == null ? null : InteractionDialogRequest.DataObject;
            if (posted != null && posted.DataRecord.Count > 0)
                posted.DataRecord[0].Add(fieldName, value);
            return value;
        }

        /// <summary>A template table's data that the plug-in does not give and that names a list the request marks: the list's marked rows (the view kasadmin.list).</summary>
        private DataTable MarkedRowsOf(string listName)
        {
            if (string.IsNullOrEmpty(listName) || GetMarkedItems(listName).Length == 0)
                return null;
            return GetMarkedRows("kasadmin." + listName, listName);
        }
    }
}

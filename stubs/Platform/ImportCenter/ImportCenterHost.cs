// Stand-in for the platform's Import Center screen: finds a module's importer or exporter by its attribute, opens its
// form (the fields of its dialog definition, under the XML folder's ImportCenter; the plug-in fills them, the user's
// entries follow and post back), and then, for an import, takes the upload into its Import folder, validates and
// processes it; for an export, shows the grid (its count, pages and one page, searched on its searchable columns) and
// exports the selected items into a new file of its Export folder. Messages are shown through the plug-in's message
// map. The folders are the web site's ManagedFiles\ImportCenter\Import and \Export.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using Hermes;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.Module;

namespace Pridavex.ImportCenter
{
    public static class ImportCenterHost
    {
        /// <summary>The form field that holds the uploaded file.</summary>
        public const string UploadField = "IMPINF__uploadFileLocation";

        /// <summary>A folder of the Import Center (Import, Export) under the web site's managed files.</summary>
        public static string Folder(string kind)
        {
            return Directory.CreateDirectory(Util.GetPathWebRoot() + Path.Combine("ManagedFiles", "ImportCenter", kind)).FullName;
        }

        /// <summary>The plug-in class of a module that carries the attribute (importer or exporter) of that name, or null.</summary>
        public static Type FindPlugin<T>(string name, out T attribute) where T : PridavexImpExAttribute
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type type in types)
                {
                    attribute = type.GetCustomAttribute<T>();
                    if (attribute != null && attribute.Name == name && type.GetCustomAttribute<PridavexModuleAttribute>() != null)
                        return type;
                }
            }
            attribute = null;
            return null;
        }

        private static object Open<T>(string name, Type kind, out T attribute, TextWriter output) where T : PridavexImpExAttribute
        {
            Type type = FindPlugin(name, out attribute);
            if (type == null || !kind.IsAssignableFrom(type))
            {
                output.WriteLine("No {0} {1}", typeof(T) == typeof(PridavexImporterAttribute) ? "importer" : "exporter", name);
                return null;
            }
            output.WriteLine("{0} ({1}), module {2}", attribute.Name, attribute.DisplayName, type.GetCustomAttribute<PridavexModuleAttribute>().AssociatedModuleId);
            object plugin = Activator.CreateInstance(type, true);
            kind.GetProperty("SessionState").SetValue(plugin, new State(hermesHeader.FromSettings()));
            return plugin;
        }

        /// <summary>Uploads the file and imports it with the importer of that name and the user's form entries; false when it failed.</summary>
        public static bool Import(string name, string file, IList<KeyValuePair<string, string>> entries, TextWriter output)
        {
            PridavexImporterAttribute attribute;
            var importer = (IPridavexImporter)Open(name, typeof(IPridavexImporter), out attribute, output);
            if (importer == null)
                return false;
            string location = Path.Combine(Folder("Import"), Path.GetFileName(file));
            if (!string.Equals(Path.GetFullPath(file), location, StringComparison.Ordinal))
            {
                File.Delete(location);
                if (File.Exists(file))
                    File.Copy(file, location);
            }
            var request = new ImportRequest { FileLocation = location };
            request.FormFields = OpenForm(importer, attribute, entries, ui => ui.UpdatedFields.Add(new DataField(UploadField, location)), output);

            MessageMap messages = Messages(attribute);
            var validation = new ValidateResponse();
            importer.ValidateImport(request, validation);
            if (!Report(validation, messages, output))
                return false;
            var response = new ImportResponse();
            importer.ProcessImport(request, response);
            return Report(response, messages, output);
        }

        /// <summary>
        /// Shows the exporter's grid (page of rows, searches COLUMN=TEXT, COLUMN&lt;VALUE, COLUMN&gt;VALUE) after its form with
        /// the user's entries; with items, exports them into a new file of the Export folder. False when it failed.
        /// </summary>
        public static bool Export(string name, IList<KeyValuePair<string, string>> entries, IList<string> searches, int page, int rows, IList<string> items, TextWriter output)
        {
            PridavexExporterAttribute attribute;
            var exporter = (IPridavexExporter)Open(name, typeof(IPridavexExporter), out attribute, output);
            if (exporter == null)
                return false;
            FormFields form = OpenForm(exporter, attribute, entries, null, output);
            var ui = exporter as ExporterUI;
            if (ui != null && !ui.Ready)
            {
                output.WriteLine("The form is not complete: the grid waits for it.");
                return false;
            }

            DataTable schema = exporter.GetItemsGridSchema();
            var filters = new FilterSpecificationCollection();
            foreach (string search in searches)
            {
                int at = search.IndexOfAny(new[] { '=', '<', '>' });
                string column = at > 0 ? search.Substring(0, at) : search;
                if (at <= 0 || !exporter.ItemsGridSearchableColumns.Contains(column, StringComparer.OrdinalIgnoreCase))
                {
                    output.WriteLine("The grid cannot be searched on {0}; it can on {1}.", column, string.Join(", ", exporter.ItemsGridSearchableColumns));
                    return false;
                }
                var filter = new FilterSpecification
                {
                    fieldName = column,
                    comparison = search[at] == '<' ? KS_FILTER_COMPARISON.LessThan : search[at] == '>' ? KS_FILTER_COMPARISON.GreaterThan : KS_FILTER_COMPARISON.EQUAL,
                    filterType = schema.Columns.Contains(column) && schema.Columns[column].DataType == typeof(DateTime) ? "date" : "string",
                };
                filter.Value.Add(search.Substring(at + 1));
                filters.Add(filter);
            }

            int total = exporter.GetTotalItemsCount(form, filters);
            Dictionary<int, string> pages = exporter.GetItemsPager(rows, form, filters);
            output.WriteLine("{0} items, {1} a page; the pages start at {2}", total, rows, string.Join(", ", pages.Select(p => p.Key + " (" + p.Value + ")")));
            DataTable grid = exporter.GetItemsGrid((page - 1) * rows + 1, rows, form, filters);
            string id = exporter.ItemsGridIdentifierColumn;
            List<DataColumn> shown = schema.Columns.Cast<DataColumn>().Where(c => c.ColumnName != id).ToList();
            output.WriteLine("Page {0}: {1}\t{2}", page, id, string.Join("\t", shown.Select(c => c.Caption)));
            foreach (DataRow row in grid.Rows)
                output.WriteLine("{0}\t{1}", Text(row, id), string.Join("\t", shown.Select(c => Text(row, c.ColumnName))));
            if (items.Count == 0)
                return true;
            if (items.Count > 1 && !exporter.AllowMultipleSelection)
            {
                output.WriteLine("{0} exports one item at a time.", name);
                return false;
            }

            string file = Path.Combine(Folder("Export"), name + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture) + ".xml");
            var response = new ExportResponse { ExportFile = file, XmlTextWriter = new XmlTextWriter(file, new UTF8Encoding(false)) { Formatting = Formatting.Indented } };
            try
            {
                response.XmlTextWriter.WriteStartDocument();
                exporter.ProcessExport(new ExportRequest { ExportItems = items.ToList(), FormFields = form }, response);
            }
            finally
            {
                response.XmlTextWriter.Close();
            }
            if (!Report(response, Messages(attribute), output))
            {
                File.Delete(file);
                return false;
            }
            output.WriteLine("Export file: " + file);
            return true;
        }

        /// <summary>Opens the plug-in's form (its dialog definition's fields, then the plug-in fills them), applies the user's entries and posts them back; returns the form's fields.</summary>
        private static FormFields OpenForm(object plugin, PridavexImpExAttribute attribute, IList<KeyValuePair<string, string>> entries, Action<ImpExUI> upload, TextWriter output)
        {
            var form = new FormFields();
            var ui = plugin as ImpExUI;
            if (ui != null)
            {
                if (!string.IsNullOrEmpty(attribute.DialogDefinitionFile))
                    foreach (Field field in Screen.Load(Path.Combine(Util.GetPathXML(), "ImportCenter", attribute.DialogDefinitionFile)).MetaObjects.SelectMany(m => m.Items))
                    {
                        var data = new DataField { name = field.name };
                        var list = field as ConstrainedStringField;
                        if (list != null)
                            data.FieldValidValue.AddRange(list.FieldValidValue);
                        ui.Fields.Add(data);
                    }
                if (upload != null)
                    upload(ui);
                ui.Initialize();
                foreach (KeyValuePair<string, string> entry in entries)
                {
                    DataField data = ui.Fields.FirstOrDefault(f => string.Equals(f.name, entry.Key, StringComparison.OrdinalIgnoreCase));
                    if (data == null)
                        ui.Fields.Add(data = new DataField { name = entry.Key });
                    data.Value = entry.Value;
                    ui.UpdatedFields.Add(data);
                }
                if (entries.Count > 0)
                    foreach (MethodInfo handler in ui.GetType().GetMethods().Where(m => m.GetCustomAttribute<PridavexImpExUIPostBackHandlerAttribute>() != null))
                        handler.Invoke(ui, null);
                foreach (DataField field in ui.Fields)
                {
                    form[field.name] = field.Value;
                    output.WriteLine("Form: {0} = {1}{2}", field.name, field.Value, field.FieldValidValue.Count == 0 ? "" :
                        " (choices: " + string.Join(", ", field.FieldValidValue.Select(v => v.value + " " + v.name)) + ")");
                }
            }
            else
            {
                foreach (KeyValuePair<string, string> entry in entries)
                    form[entry.Key] = entry.Value;
            }
            return form;
        }

        private static MessageMap Messages(PridavexImpExAttribute attribute)
        {
            return string.IsNullOrEmpty(attribute.MessageMapFile) ? null : new MessageMap(attribute.MessageMapFile, hermesHeader.FromSettings().langId);
        }

        /// <summary>Prints the response's messages and errors; true when it has no error.</summary>
        private static bool Report(ImpExResponse response, MessageMap messages, TextWriter output)
        {
            foreach (KeyValuePair<string, string[]> message in response.Messages)
                output.WriteLine(Text(messages, message));
            foreach (KeyValuePair<string, string[]> error in response.Errors)
                output.WriteLine("Error: " + Text(messages, error));
            return response.Errors.Count == 0;
        }

        private static string Text(MessageMap messages, KeyValuePair<string, string[]> message)
        {
            string text = messages == null ? message.Key : messages.GetMessage(message.Key);
            return message.Value == null || message.Value.Length == 0 ? text : string.Format(text, message.Value);
        }

        private static string Text(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) ? Convert.ToString(row[column], CultureInfo.InvariantCulture) : "";
        }
    }
}

// Stand-in for the platform's view engine (Pridavex.Application: ViewDocument, ViewDocumentPlugin,
// FilterParameterHost and the host interfaces). A view definition (Xml/ViewDefinitions/<view>.xml, see
// ViewDefinition.cs) names its SQL, its fields, its context screen and the classes that host it: the view
// host (IViewHost) shapes the screen, the data host (IViewDocumentParameterHost, IDataRecordHost, and
// IDataFilterHost when it keeps the user's filter itself) gives each SQL parameter and builds each row's
// record. The engine runs the SQL with the filter's conditions (one per filtered field, by the field's
// operator), the sort and the row limit on the caller's connection; it keeps the user's filter of a view
// (dbo.adminFilterInstance) and the keys of a result for later paging (dbo.viewContextRow).
// ViewEngine.Run is the order the platform's view screen calls a view's hosts in: ApplyFilter,
// GetContextScreen, GetMetaComponents, GetValidValues per list field, then the query (GetParameter per SQL
// parameter, CreateDataRecord per row), then Dispose.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using Hermes;
using Pridavex.Model.Interaction;
using Pridavex.Model.ViewDefinition;
using VField = Pridavex.Model.ViewDefinition.Field;
using KeyField = Pridavex.Model.ViewDefinition.KeyField;

namespace Pridavex.Application
{
    /// <summary>The platform's parameters a view's SQL may name.</summary>
    public enum ParameterType
    {
        PartitionID, ScopeID, SessionID, AdminID, RoleID, LangID, UserName, RoleName, ScopeName,
    }

    public interface IViewDocumentParameterHost
    {
        SqlParameter GetParameter(string name);
        string GetWhereForFieldInstance(FieldInstance fieldInstance);
    }

    public interface IDataRecordHost
    {
        DataField CreateDataField(VField field, object value);
        DataRecord CreateDataRecord(SqlDataReader reader, int[] fieldIndexMap, VField[] fields, out string key);
    }

    /// <summary>A data host that keeps the user's filter of a view itself.</summary>
    public interface IDataFilterHost
    {
        FilterInstance GetAdminFilter(IFilterParameterHost host, string viewName);
        void UpdateAdminFilter(IFilterParameterHost host, string viewName, FilterInstance filterInstance);
        void DeleteAdminFilter(IFilterParameterHost host, string viewName);
    }

    public interface IViewHost
    {
        FilterInstance ApplyFilter(FilterInstance filterInstance, string viewName, ref bool filterChanged, IFilterParameterHost host);
        ViewComponent GetContextScreen(ViewDocument viewDoc, IFilterParameterHost host);
        MetaComponent[] GetMetaComponents(ViewDocument viewDoc, IFilterParameterHost host);
        void GetValidValues(ViewDocument viewDoc, IFilterParameterHost host, Pridavex.Model.Interaction.ConstrainedStringField field);
    }

    /// <summary>Builds a row's record: one field per view field, from the reader's column of it; the key field's value is the key.</summary>
    public class DataRecordHost : IDataRecordHost
    {
        public virtual DataField CreateDataField(VField field, object value)
        {
            return new DataField(field.name, value is DBNull ? null : value);
        }

        public virtual DataRecord CreateDataRecord(SqlDataReader reader, int[] fieldIndexMap, VField[] fields, out string key)
        {
            key = null;
            var record = new DataRecord();
            for (int i = 0; i < fields.Length; i++)
            {
                object value = fieldIndexMap[i] < 0 ? null : reader.GetValue(fieldIndexMap[i]);
                record.Items.Add(CreateDataField(fields[i], value));
                if (fields[i] is KeyField && value != null && !(value is DBNull))
                    key = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return record;
        }
    }

    /// <summary>A class that hosts a view for a plug-in (the caller): it shares the caller's message and data manager.</summary>
    public class ViewDocumentPlugin : GenericPluginBase
    {
        public ViewDocumentPlugin() { }

        /// <summary>The plug-in the view runs for.</summary>
        public GenericPluginBase Plugin { get; private set; }
        public ViewDocument ViewDocument { get; private set; }
        public IFilterParameterHost FilterHost { get; private set; }

        public void SetContext(TransactionPluginBase caller, ViewDocument viewDoc, IFilterParameterHost host)
        {
            if (caller != null)
            {
                Plugin = caller as GenericPluginBase ?? this;
                hermes = caller.hermes;
                ADODataManager = caller.ADODataManager;
            }
            if (viewDoc != null)
                ViewDocument = viewDoc;
            if (host != null)
                FilterHost = host;
        }
    }

    /// <summary>The platform's side of a view run for a plug-in: its header's parameters, its data manager, its marked rows.</summary>
    public class FilterParameterHost : IFilterParameterHost
    {
        private readonly TransactionPluginBase plugin;

        public FilterParameterHost(TransactionPluginBase plugin)
        {
            this.plugin = plugin;
        }

        public TransactionPluginBase Plugin { get { return plugin; } }

        public DataManager DataManager { get { return plugin.ADODataManager; } }
        public bool EnableDimensions { get { return false; } }
        public int TimeFormat { get { return plugin.hermes.HermesHeader.TimeFormat; } }
        public int TimeAdjustmentMinutes { get { return 0; } }

        /// <summary>The rows marked in the request the plug-in (or the plug-in it hosts a view for) got.</summary>
        public List<MarkedObject> MarkedObjects
        {
            get
            {
                var owner = plugin as GenericPluginBase;
                var hosted = plugin as ViewDocumentPlugin;
                if (hosted != null && hosted.Plugin != null && hosted.Plugin != hosted)
                    owner = hosted.Plugin;
                var marked = new List<MarkedObject>();
                if (owner == null)
                    return marked;
                if (owner.InteractionDialogRequest != null && owner.InteractionDialogRequest.MarkedObjects != null)
                    marked.AddRange(owner.InteractionDialogRequest.MarkedObjects);
                var data = owner.Request as DataRequest;
                if (data != null && data.MarkedObjects != null)
                    marked.AddRange(data.MarkedObjects);
                return marked;
            }
        }

        /// <summary>The row of that context (list) the user has selected: the first ID marked in it.</summary>
        public string GetContextID(string contextName, bool throwOnMissing)
        {
            MarkedObject marked = MarkedObjects.FirstOrDefault(m => string.Equals(m.objectName, contextName, StringComparison.OrdinalIgnoreCase) && m.ID.Count > 0);
            if (marked == null && throwOnMissing)
                throw new InvalidOperationException("No row of " + contextName + " is selected.");
            return marked == null ? null : marked.ID[0];
        }

        public DataRowView[] GetDataDocumentRows(string filter) { return new DataRowView[0]; }

        public object GetParameter(ParameterType parameterType, string name) { return GetParameter(parameterType); }

        public object GetParameter(ParameterType parameterType)
        {
            hermesHeader header = plugin.hermes.HermesHeader;
            switch (parameterType)
            {
                case ParameterType.PartitionID: return decimal.Parse(header.PartitionId, CultureInfo.InvariantCulture);
                case ParameterType.ScopeID: return header.ScopeID;
                case ParameterType.SessionID:
                    decimal session;
                    return decimal.TryParse(header.AppSessionId, NumberStyles.Number, CultureInfo.InvariantCulture, out session) ? session : 0m;
                case ParameterType.AdminID: return header.AdminID;
                case ParameterType.RoleID: return header.RoleID;
                case ParameterType.LangID: return header.langId;
                case ParameterType.UserName: return header.UserName;
                case ParameterType.RoleName: return header.RoleName;
                case ParameterType.ScopeName: return header.ScopeName;
            }
            return null;
        }

        /// <summary>A query parameter the plug-in gives (when it hosts view parameters); null otherwise.</summary>
        public SqlParameter GetParameter(string name)
        {
            var host = plugin as IViewDocumentParameterHost;
            return host == null ? null : host.GetParameter(name);
        }

        public string GetWhereForFieldInstance(FieldInstance fieldInstance)
        {
            var host = plugin as IViewDocumentParameterHost;
            return host == null ? null : host.GetWhereForFieldInstance(fieldInstance);
        }
    }

    /// <summary>A view: its definition, its hosts, its query and the user's filter and contexts of it.</summary>
    public class ViewDocument
    {
        private readonly ViewDefinitionFile definition;
        private readonly XmlDocument screen;
        private MetaComponent[] metaObjects;
        private ViewComponent contextScreen;

        private ViewDocument(ViewDefinitionFile definition)
        {
            this.definition = definition;
            if (definition.MetaScreen != null)
            {
                screen = new XmlDocument();
                screen.AppendChild(screen.ImportNode(definition.MetaScreen, true));
            }
            ChildViews = new List<ViewDocument>();
        }

        public string ViewName { get { return definition.name; } }
        public string ContextName { get { return string.IsNullOrEmpty(definition.contextName) ? definition.name : definition.contextName; } }
        public VField[] Fields { get { return definition.Fields.ToArray(); } }
        public List<ViewDocument> ChildViews { get; private set; }

        /// <summary>The definition's default sort (ascending), or null.</summary>
        public SortSpecification DefaultSort
        {
            get { return string.IsNullOrEmpty(definition.defaultSort) ? null : new SortSpecification { sortField = definition.defaultSort, sortOrder = KS_GLOBAL_SORT_ORDER.ASCENDING }; }
        }

        /// <summary>The field of that name (any case), or null.</summary>
        public VField this[string name]
        {
            get { return definition.Fields.FirstOrDefault(f => string.Equals(f.name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        /// <summary>The view host (IViewHost) the definition names, or null.</summary>
        public IViewHost ViewHost { get; private set; }

        /// <summary>The data host the definition names (or the plug-in the caller runs the view through), or null.</summary>
        public object DataHost { get; private set; }

        /// <summary>The definition's context screen (a MetaScreen document element).</summary>
        public XmlElement ContextScreenRootElement { get { return screen == null ? null : screen.DocumentElement; } }

        /// <summary>The definition file of a view (Xml/ViewDefinitions/name.xml).</summary>
        public static string DefinitionPath(string viewName)
        {
            return Path.Combine(Path.Combine(Util.GetPathXML(), "ViewDefinitions"), viewName + ".xml");
        }

        /// <summary>The view of that name, its hosts set up for the caller of the parameter host.</summary>
        public static ViewDocument Create(string viewName, IFilterParameterHost host, string roleName)
        {
            string path = DefinitionPath(viewName);
            if (!File.Exists(path))
                throw new FileNotFoundException("No view definition " + viewName, path);
            var doc = new ViewDocument(ViewDefinitionFile.Load(path));
            var parameterHost = host as FilterParameterHost;
            TransactionPluginBase caller = parameterHost == null ? null : parameterHost.Plugin;
            var callerPlugin = caller as ViewDocumentPlugin;
            if (caller != null && !string.IsNullOrEmpty(doc.definition.dataHost) && callerPlugin != null
                && callerPlugin.GetType().FullName == doc.definition.dataHost)
            {
                doc.DataHost = callerPlugin;
                if (callerPlugin.ViewDocument == null)
                    callerPlugin.SetContext(null, doc, host);
            }
            else
                doc.DataHost = doc.CreateHost(doc.definition.dataHost, callerPlugin != null && callerPlugin.Plugin != null ? callerPlugin.Plugin : caller, host);
            doc.ViewHost = doc.CreateHost(doc.definition.viewHost, callerPlugin != null && callerPlugin.Plugin != null ? callerPlugin.Plugin : caller, host) as IViewHost;
            foreach (string child in doc.definition.ChildViews)
                doc.ChildViews.Add(Create(child, host, roleName));
            return doc;
        }

        private object CreateHost(string className, TransactionPluginBase caller, IFilterParameterHost host)
        {
            if (string.IsNullOrEmpty(className))
                return null;
            object instance = Activator.CreateInstance(Pridavex.Context.KTransaction.FindType(className), true);
            var hosted = instance as ViewDocumentPlugin;
            if (hosted != null)
                hosted.SetContext(caller, this, host);
            return instance;
        }

        /// <summary>The meta-objects of the context screen (read once; hosts change them in place).</summary>
        public MetaComponent[] MetaObjects
        {
            get
            {
                if (metaObjects == null)
                {
                    var list = new List<MetaComponent>();
                    if (screen != null)
                        foreach (XmlElement element in screen.DocumentElement.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "MetaObject"))
                            list.Add(Read<MetaObjectType>(element));
                    metaObjects = list.ToArray();
                }
                return metaObjects;
            }
        }

        /// <summary>The context screen's view (read once; hosts change it in place).</summary>
        public ViewComponent GetContextScreen(IFilterParameterHost host)
        {
            if (contextScreen == null && screen != null)
            {
                XmlElement element = screen.DocumentElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == "ContextScreen");
                if (element != null)
                    contextScreen = FormManager.ReadContextScreen(element);
            }
            return contextScreen;
        }

        private static T Read<T>(XmlElement element)
        {
            var root = new XmlRootAttribute(element.LocalName) { Namespace = element.NamespaceURI };
            using (var reader = new XmlNodeReader(element))
                return (T)new XmlSerializer(typeof(T), root).Deserialize(reader);
        }

        /// <summary>The screen's field for a view field; a list field gets its valid values (given, or read by its SQL).</summary>
        public Pridavex.Model.Interaction.Field ConvertContextScreenField(IFilterParameterHost host, VField field)
        {
            Pridavex.Model.Interaction.Field result;
            var list = field as Pridavex.Model.ViewDefinition.ConstrainedStringField;
            if (list != null)
            {
                var constrained = new Pridavex.Model.Interaction.ConstrainedStringField();
                if (list.Items != null)
                    foreach (ListItem item in list.Items)
                        constrained.FieldValidValue.Add(new FieldValidValue(item.Value, item.value));
                if (!string.IsNullOrEmpty(list.source))
                    using (SqlDataReader reader = Execute(host, list.source, null))
                    {
                        while (reader.Read())
                        {
                            string value = Convert.ToString(reader[string.IsNullOrEmpty(list.sourceValue) ? 0 : reader.GetOrdinal(list.sourceValue)], CultureInfo.InvariantCulture);
                            string text = string.IsNullOrEmpty(list.sourceName) ? value : Convert.ToString(reader[list.sourceName], CultureInfo.InvariantCulture);
                            constrained.FieldValidValue.Add(new FieldValidValue(text, value));
                        }
                    }
                result = constrained;
            }
            else if (field is Pridavex.Model.ViewDefinition.KeyField)
                result = new Pridavex.Model.Interaction.KeyField();
            else if (field is Pridavex.Model.ViewDefinition.BooleanField)
                result = new Pridavex.Model.Interaction.BooleanField { trueValue = ((Pridavex.Model.ViewDefinition.BooleanField)field).trueValue, falseValue = ((Pridavex.Model.ViewDefinition.BooleanField)field).falseValue };
            else if (field is Pridavex.Model.ViewDefinition.DateTimeField)
                result = new Pridavex.Model.Interaction.DateTimeField();
            else if (field is Pridavex.Model.ViewDefinition.NumberField)
                result = new Pridavex.Model.Interaction.NumberField();
            else
                result = new Pridavex.Model.Interaction.StringField();
            result.name = field.name;
            result.caption = field.caption;
            result.hidden = field.hidden;
            result.hiddenSpecified = field.hiddenSpecified;
            result.visible = !field.hiddenSpecified || !field.hidden;
            result.visibleSpecified = field.visibleSpecified || field.hiddenSpecified;
            if (field.visibleSpecified)
                result.visible = field.visible;
            return result;
        }

        /// <summary>The context screen's meta-object of the list (named after the context), with these fields and the definition's controllers.</summary>
        public MetaObjectType BuildContextScreenMetaObject(IFilterParameterHost host, VField[] fields)
        {
            var metaObject = new MetaObjectType { name = ContextName };
            foreach (VField field in fields)
                metaObject.Items.Add(ConvertContextScreenField(host, field));
            MetaObjectType own = MetaObjects.OfType<MetaObjectType>().FirstOrDefault(m => m.name == ContextName);
            if (own != null)
                metaObject.Items1.AddRange(own.Items1);
            return metaObject;
        }

        // ---- the query ---------------------------------------------------------------------------

        private int[] FieldIndexMap(SqlDataReader reader)
        {
            var columns = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < reader.FieldCount; i++)
                if (!columns.ContainsKey(reader.GetName(i)))
                    columns.Add(reader.GetName(i), i);
            return definition.Fields.Select(f => { int i; return columns.TryGetValue(f.ColumnName, out i) ? i : -1; }).ToArray();
        }

        private string OrderBy(SortSpecification sort)
        {
            if (sort == null || string.IsNullOrEmpty(sort.sortField))
                return "";
            VField field = this[sort.sortField];
            if (field == null)
                return "";
            return " ORDER BY v." + Quote(field.ColumnName) + (sort.sortOrder == KS_GLOBAL_SORT_ORDER.DESC ? " DESC" : " ASC");
        }

        private static string Quote(string column) { return "[" + column.Replace("]", "]]") + "]"; }

        /// <summary>The rows of the view that the filter passes, in the sort's order: maxRows and the one after them, which tells the caller there are more (0: all).</summary>
        public SqlDataReader ExecuteQuery(IFilterParameterHost host, FilterInstance filter, int maxRows, SortSpecification sort)
        {
            var parameters = new List<SqlParameter>();
            string where = Where(host, filter, parameters);
            string sql = "SELECT " + (maxRows > 0 ? "TOP " + (maxRows + 1).ToString(CultureInfo.InvariantCulture) + " " : "") + "* FROM (" + definition.Query + ") v"
                         + (where.Length > 0 ? " WHERE " + where : "") + OrderBy(sort);
            return Execute(host, sql, parameters);
        }

        /// <summary>The rows of the view with these keys, in the sort's order.</summary>
        public SqlDataReader ExecuteQuery(IFilterParameterHost host, int startRow, int maxRows, string[] keys, SortSpecification sort)
        {
            var parameters = new List<SqlParameter>();
            VField key = definition.Fields.FirstOrDefault(f => f is KeyField);
            var names = new List<string>();
            foreach (string value in keys ?? new string[0])
            {
                string name = "@__k" + names.Count.ToString(CultureInfo.InvariantCulture);
                names.Add(name);
                parameters.Add(new SqlParameter(name, value));
            }
            string where = key == null || names.Count == 0 ? "1=0" : "v." + Quote(key.ColumnName) + " IN (" + string.Join(", ", names) + ")";
            return Execute(host, "SELECT * FROM (" + definition.Query + ") v WHERE " + where + OrderBy(sort), parameters);
        }

        /// <summary>The conditions of the filter's fields, their values as parameters.</summary>
        private string Where(IFilterParameterHost host, FilterInstance filter, List<SqlParameter> parameters)
        {
            var conditions = new List<string>();
            if (filter == null || filter.Field == null)
                return "";
            foreach (FieldInstance instance in filter.Field)
            {
                if (instance.choice == Operator._Expression)
                {
                    string expression = DataParameterHost == null ? host.GetWhereForFieldInstance(instance) : DataParameterHost.GetWhereForFieldInstance(instance);
                    if (!string.IsNullOrEmpty(expression))
                        conditions.Add("(" + expression + ")");
                    continue;
                }
                VField field = this[instance.name];
                bool custom = field == null && instance.choice == Operator.CustomFieldLike;
                if (field == null && !custom)
                    continue;
                if (instance.choice == Operator.NotNull || instance.choice == Operator.Null)
                {
                    conditions.Add("v." + Quote(field.ColumnName) + (instance.choice == Operator.NotNull ? " IS NOT NULL" : " IS NULL"));
                    continue;
                }
                if (instance.Value == null || instance.Value.Length == 0)
                    continue;
                var alternatives = new List<string>();
                foreach (string value in instance.Value)
                {
                    string name = "@__f" + parameters.Count.ToString(CultureInfo.InvariantCulture);
                    string column = custom ? "v.[customFields]" : "v." + Quote(field.ColumnName);
                    switch (instance.choice)
                    {
                        case Operator.Contains:
                            parameters.Add(new SqlParameter(name, "%" + value + "%"));
                            alternatives.Add(column + " LIKE " + name);
                            break;
                        case Operator.NotContains:
                            parameters.Add(new SqlParameter(name, "%" + value + "%"));
                            alternatives.Add(column + " NOT LIKE " + name);
                            break;
                        case Operator.CustomFieldLike:
                            string fieldName = instance.name.StartsWith("cf", StringComparison.OrdinalIgnoreCase) ? instance.name.Substring(2) : instance.name;
                            parameters.Add(new SqlParameter(name, "%fieldName=\"" + fieldName + "\"%>%" + value + "%<%"));
                            alternatives.Add(column + " LIKE " + name);
                            break;
                        default:
                            parameters.Add(new SqlParameter(name, value));
                            alternatives.Add(column + " " + Comparison(instance.choice) + " " + name);
                            break;
                    }
                }
                conditions.Add("(" + string.Join(" OR ", alternatives) + ")");
            }
            return string.Join(" AND ", conditions);
        }

        private static string Comparison(Operator choice)
        {
            switch (choice)
            {
                case Operator.NotEquals: return "<>";
                case Operator.GreaterThan: case Operator.DateAfter: return ">";
                case Operator.GreaterThanOrEqual: return ">=";
                case Operator.LessThan: case Operator.DateBefore: return "<";
                case Operator.LessThanOrEqual: return "<=";
                default: return "=";
            }
        }

        private IViewDocumentParameterHost DataParameterHost { get { return DataHost as IViewDocumentParameterHost; } }

        private static readonly Regex ParameterName = new Regex(@"@(\w+)");

        /// <summary>
        /// Runs SQL on the host's database: each @parameter it names is the data host's (GetParameter), else the
        /// parameter host's, else the platform's parameter of that name, else null.
        /// </summary>
        private SqlDataReader Execute(IFilterParameterHost host, string sql, List<SqlParameter> given)
        {
            // A connection of its own, closed with the reader: the hosts run their own queries while rows are read.
            var connection = new SqlConnection(host.DataManager.ADOConnectionString);
            connection.Open();
            var command = new SqlCommand(sql, connection);
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (given != null)
                foreach (SqlParameter parameter in given)
                {
                    command.Parameters.Add(parameter);
                    names.Add(parameter.ParameterName.TrimStart('@'));
                }
            foreach (Match match in ParameterName.Matches(sql))
            {
                string name = match.Groups[1].Value;
                if (!names.Add(name))
                    continue;
                SqlParameter parameter = DataParameterHost != null ? DataParameterHost.GetParameter(name) : null;
                if (parameter == null && !(host is FilterParameterHost && ((FilterParameterHost)host).Plugin == DataHost))
                    parameter = host.GetParameter(name);
                if (parameter == null)
                {
                    ParameterType type;
                    object value = Enum.TryParse(name, true, out type) ? host.GetParameter(type) : null;
                    parameter = new SqlParameter("@" + name, value ?? DBNull.Value);
                }
                parameter.ParameterName = "@" + name;
                command.Parameters.Add(parameter);
            }
            return command.ExecuteReader(CommandBehavior.CloseConnection);
        }

        /// <summary>The records of a reader, built by the data host (or plainly when it builds none), with their keys.</summary>
        public DataObject ReadRecords(SqlDataReader reader, int skip, int take, out int total, IDataRecordHost builder = null)
        {
            var records = new DataObject(ContextName);
            builder = builder ?? DataHost as IDataRecordHost ?? new DataRecordHost();
            int[] map = FieldIndexMap(reader);
            VField[] fields = Fields;
            total = 0;
            while (reader.Read())
            {
                total++;
                if (total <= skip || (take > 0 && records.DataRecord.Count >= take))
                    continue;
                string key;
                records.DataRecord.Add(builder.CreateDataRecord(reader, map, fields, out key));
            }
            records.totalRecords = total;
            return records;
        }

        // ---- the user's filter and contexts ----------------------------------------------------------

        private static int Admin(IFilterParameterHost host) { return Convert.ToInt32(host.GetParameter(ParameterType.AdminID), CultureInfo.InvariantCulture); }

        private static decimal Partition(IFilterParameterHost host) { return Convert.ToDecimal(host.GetParameter(ParameterType.PartitionID), CultureInfo.InvariantCulture); }

        /// <summary>The filter the user keeps for the view (dbo.adminFilterInstance on the view's dbo.context), or an empty one.</summary>
        public static FilterInstance GetAdminFilter(IFilterParameterHost host, string viewName)
        {
            DataManager dm = host.DataManager;
            dm.ClearParameterCache();
            dm.AddParameter("@adminId", SqlDbType.Int, ParameterDirection.Input, 0, Admin(host));
            dm.AddParameter("@viewName", SqlDbType.NVarChar, ParameterDirection.Input, 256, viewName);
            dm.AddParameter("@partitionId", SqlDbType.Decimal, ParameterDirection.Input, 26, Partition(host));
            object xml = dm.ExecuteScalar("SELECT afi.filterValues FROM dbo.adminFilterInstance afi INNER JOIN dbo.context c ON afi.contextFK = c.id " +
                                          "WHERE afi.adminId = @adminId AND c.ref = @viewName AND c.partitionId = @partitionId", CommandType.Text);
            dm.ClearParameterCache();
            return xml == null || xml is DBNull || string.IsNullOrEmpty((string)xml) ? new FilterInstance() : FilterInstance.Read((string)xml);
        }

        /// <summary>The filter of a list's marked object (its filter specifications).</summary>
        public static FilterInstance GetAdminFilter(IFilterParameterHost host, MarkedObject markedObject)
        {
            var filter = new FilterInstance();
            if (markedObject != null)
                filter.Field = markedObject.FilterSpecification.Select(ToFieldInstance).ToArray();
            return filter;
        }

        public FilterInstance GetAdminFilter(IFilterParameterHost host) { return GetAdminFilter(host, ViewName); }

        /// <summary>Keeps the user's filter of the view (the view's context is made when it has none).</summary>
        public static void UpdateAdminFilter(IFilterParameterHost host, string viewName, FilterInstance filterInstance)
        {
            DeleteAdminFilter(host, viewName);
            if (filterInstance == null)
                return;
            DataManager dm = host.DataManager;
            dm.AddParameter("@viewName", SqlDbType.NVarChar, ParameterDirection.Input, 256, viewName);
            dm.AddParameter("@partitionId", SqlDbType.Decimal, ParameterDirection.Input, 26, Partition(host));
            object context = dm.ExecuteScalar("SELECT id FROM dbo.context WHERE ref = @viewName AND partitionId = @partitionId", CommandType.Text);
            if (context == null || context is DBNull)
            {
                context = Util.GetKID();
                dm.AddParameter("@id", SqlDbType.Decimal, ParameterDirection.Input, 26, context);
                dm.ExecuteNonQuery("INSERT INTO dbo.context (id, ref, partitionId) VALUES (@id, @viewName, @partitionId)", CommandType.Text);
            }
            dm.ClearParameterCache();
            dm.AddParameter("@id", SqlDbType.Decimal, ParameterDirection.Input, 26, Util.GetKID());
            dm.AddParameter("@partitionId", SqlDbType.Decimal, ParameterDirection.Input, 26, Partition(host));
            dm.AddParameter("@context", SqlDbType.Decimal, ParameterDirection.Input, 26, context);
            dm.AddParameter("@adminId", SqlDbType.Int, ParameterDirection.Input, 0, Admin(host));
            dm.AddParameter("@filterValues", SqlDbType.NVarChar, ParameterDirection.Input, -1, filterInstance.ToXml());
            dm.ExecuteNonQuery("INSERT INTO dbo.adminFilterInstance (id, partitionId, contextFK, adminId, filterValues) VALUES (@id, @partitionId, @context, @adminId, @filterValues)", CommandType.Text);
            dm.ClearParameterCache();
        }

        public static void DeleteAdminFilter(IFilterParameterHost host, string viewName)
        {
            DataManager dm = host.DataManager;
            dm.ClearParameterCache();
            dm.AddParameter("@adminId", SqlDbType.Int, ParameterDirection.Input, 0, Admin(host));
            dm.AddParameter("@viewName", SqlDbType.NVarChar, ParameterDirection.Input, 256, viewName);
            dm.AddParameter("@partitionId", SqlDbType.Decimal, ParameterDirection.Input, 26, Partition(host));
            dm.ExecuteNonQuery("DELETE FROM dbo.adminFilterInstance WHERE id IN (SELECT afi.id FROM dbo.adminFilterInstance afi INNER JOIN dbo.context c ON afi.contextFK = c.id " +
                               "WHERE afi.adminId = @adminId AND c.ref = @viewName AND c.partitionId = @partitionId)", CommandType.Text);
            dm.ClearParameterCache();
        }

        /// <summary>A filter specification of a request as a filter field.</summary>
        public static FieldInstance ToFieldInstance(FilterSpecification specification)
        {
            Operator choice;
            switch (specification.comparison)
            {
                case KS_FILTER_COMPARISON.contains: case KS_FILTER_COMPARISON.startsWith: choice = Operator.Contains; break;
                case KS_FILTER_COMPARISON.NOT_EQUAL: choice = Operator.NotEquals; break;
                case KS_FILTER_COMPARISON.LESS_THAN: choice = Operator.LessThan; break;
                case KS_FILTER_COMPARISON.GREATER_THAN: choice = Operator.GreaterThan; break;
                case KS_FILTER_COMPARISON.LESS_THAN_OR_EQUAL_TO: choice = Operator.LessThanOrEqual; break;
                case KS_FILTER_COMPARISON.GREATER_THAN_OR_EQUAL_TO: choice = Operator.GreaterThanOrEqual; break;
                default: choice = Operator.Equal; break;
            }
            return new FieldInstance { name = specification.fieldName, choice = choice, choiceSpecified = true, Value = specification.Value.ToArray() };
        }

        private static string Session(IFilterParameterHost host) { return Convert.ToString(host.GetParameter(ParameterType.SessionID), CultureInfo.InvariantCulture); }

        /// <summary>Keeps the keys of the filtered, sorted view for the user's session under the context's name.</summary>
        public ContextRow[] CreateContextSnapshot(IFilterParameterHost host, FilterInstance filter, SortSpecification sort)
        {
            var keys = new List<string>();
            VField key = definition.Fields.FirstOrDefault(f => f is KeyField);
            using (SqlDataReader reader = ExecuteQuery(host, filter, 0, sort))
            {
                int ordinal = key == null ? -1 : reader.GetOrdinal(key.ColumnName);
                while (ordinal >= 0 && reader.Read())
                    keys.Add(Convert.ToString(reader.GetValue(ordinal), CultureInfo.InvariantCulture));
            }
            ClearContexts(host, ContextName);
            DataManager dm = host.DataManager;
            for (int i = 0; i < keys.Count; i++)
            {
                dm.ClearParameterCache();
                dm.AddParameter("@session", SqlDbType.NVarChar, ParameterDirection.Input, 100, Session(host));
                dm.AddParameter("@context", SqlDbType.NVarChar, ParameterDirection.Input, 100, ContextName);
                dm.AddParameter("@seq", SqlDbType.Int, ParameterDirection.Input, 0, i);
                dm.AddParameter("@key", SqlDbType.NVarChar, ParameterDirection.Input, 100, keys[i]);
                dm.ExecuteNonQuery("INSERT INTO dbo.viewContextRow (sessionId, contextName, seq, keyValue) VALUES (@session, @context, @seq, @key)", CommandType.Text);
            }
            dm.ClearParameterCache();
            return keys.Select(k => new ContextRow { Key = k }).ToArray();
        }

        /// <summary>The keys kept for the context, in order; null when none are kept.</summary>
        public ContextRow[] GetContextList(IFilterParameterHost host, string contextName)
        {
            DataManager dm = host.DataManager;
            dm.ClearParameterCache();
            dm.AddParameter("@session", SqlDbType.NVarChar, ParameterDirection.Input, 100, Session(host));
            dm.AddParameter("@context", SqlDbType.NVarChar, ParameterDirection.Input, 100, contextName);
            DataTable rows = dm.ExecuteDataSet("SELECT keyValue FROM dbo.viewContextRow WHERE sessionId = @session AND contextName = @context ORDER BY seq", CommandType.Text).Tables[0];
            dm.ClearParameterCache();
            return rows.Rows.Count == 0 ? null : rows.Rows.Cast<DataRow>().Select(r => new ContextRow { Key = Convert.ToString(r[0], CultureInfo.InvariantCulture) }).ToArray();
        }

        public void ClearContexts(IFilterParameterHost host, string contextName)
        {
            DataManager dm = host.DataManager;
            dm.ClearParameterCache();
            dm.AddParameter("@session", SqlDbType.NVarChar, ParameterDirection.Input, 100, Session(host));
            dm.AddParameter("@context", SqlDbType.NVarChar, ParameterDirection.Input, 100, contextName);
            dm.ExecuteNonQuery("DELETE FROM dbo.viewContextRow WHERE sessionId = @session AND contextName = @context", CommandType.Text);
            dm.ClearParameterCache();
        }
    }
}

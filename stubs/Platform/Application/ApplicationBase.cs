// Stand-in for the platform's application plug-in bases (Pridavex.Application): CommonPluginBase (an
// interaction plug-in without a form of its own: state kept per session, time formatting), ApplicationBase
// (a dialog whose definition file rX.xml, under the XML folder's Form folder, holds its form - meta-objects
// and view - its messages and the transaction template its save fills, or the name of a template file), WindowlessBase (saves at once),
// PostbackApplicationBase ([PostbackHandler] methods run for a controller of their name), FormManager (a
// form's meta-objects and nested view) and GetView/GetData (the view and data plug-ins of a view screen).
// ApplicationBase runs a request as the platform does:
//   opening: OnStart, LoadForm, ReadDataValues (ReadDataList per list field with a data source, TranslateFieldValue
//   per field),
//   OnDataLoaded, ModifyControls; a controller: a postback handler, else OnActionCommand, else Save/Cancel;
//   saving: LoadForm, OnActionCommand (the save goes on unless it handled the request), ReadDataValues and
//   ModifyControls (the plug-in is made anew for each request), Validate, SaveData (FillTemplateDataTable per data table of the template and
//   TranslateFieldValue(field, true, posted value) per field -> GetMarkedObjectNameOfTransaction ->
//   ExecuteTransaction), PostProcess (also at the end of any other request the dialog stays open after); then GenerateCompleteResponse. A failure is answered as a system error.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Hermes;
using Pridavex.AppFoundation.Common;
using Pridavex.Context;
using Pridavex.Model.Interaction;
using Pridavex.Model.ViewDefinition;
using IField = Pridavex.Model.Interaction.Field;
using VField = Pridavex.Model.ViewDefinition.Field;

namespace Pridavex.Application
{
    /// <summary>An interaction plug-in: state kept for the session, the platform's time formats.</summary>
    public partial class CommonPluginBase : GenericPluginBase
    {
        public CommonPluginBase() { }

        public CommonPluginBase(TransactionPluginBase caller) : base(caller) { }

        public override bool Process() { return true; }

        /// <summary>The form's view (none without a form).</summary>
        protected virtual ViewComponent RootControl { get { return null; } }

        /// <summary>Keeps an object for the session under the key (dbo.pluginState).</summary>
        public void SaveState(string key, object value)
        {
            ADODataManager.ClearParameterCache();
            ADODataManager.AddParameter("@session", SqlDbType.NVarChar, ParameterDirection.Input, 100, SessionID);
            ADODataManager.AddParameter("@key", SqlDbType.NVarChar, ParameterDirection.Input, 200, GetType().FullName + "|" + key);
            ADODataManager.ExecuteNonQuery("DELETE FROM dbo.pluginState WHERE sessionId = @session AND stateKey = @key", CommandType.Text);
            if (value != null)
            {
                ADODataManager.AddParameter("@state", SqlDbType.NVarChar, ParameterDirection.Input, -1, Util.SerializeObject(value));
                ADODataManager.ExecuteNonQuery("INSERT INTO dbo.pluginState (sessionId, stateKey, stateXml) VALUES (@session, @key, @state)", CommandType.Text);
            }
            ADODataManager.ClearParameterCache();
        }

        /// <summary>The object kept for the session under the key, or default.</summary>
        public T LoadState<T>(string key)
        {
            ADODataManager.ClearParameterCache();
            ADODataManager.AddParameter("@session", SqlDbType.NVarChar, ParameterDirection.Input, 100, SessionID);
            ADODataManager.AddParameter("@key", SqlDbType.NVarChar, ParameterDirection.Input, 200, GetType().FullName + "|" + key);
            object state = ADODataManager.ExecuteScalar("SELECT stateXml FROM dbo.pluginState WHERE sessionId = @session AND stateKey = @key", CommandType.Text);
            ADODataManager.ClearParameterCache();
            return state == null || state is DBNull ? default(T) : (T)Util.DeSerializeObject((string)state, typeof(T));
        }

        /// <summary>A time as the user reads it (the header's time format: 0 a 12-hour clock, else 24).</summary>
        public string FormatTime(DateTime when)
        {
            return when.ToString(hermes.HermesHeader.TimeFormat == 0 ? "MM/dd/yyyy hh:mm tt" : "MM/dd/yyyy HH:mm", CultureInfo.InvariantCulture);
        }

        /// <summary>A time relative to now ("5 minutes ago", "in 2 hours").</summary>
        public string FormatRelativeTime(DateTime when)
        {
            TimeSpan span = DateTime.Now - when;
            bool past = span >= TimeSpan.Zero;
            span = span.Duration();
            string amount = span.TotalDays >= 1 ? Unit((int)span.TotalDays, "day")
                : span.TotalHours >= 1 ? Unit((int)span.TotalHours, "hour")
                : Unit((int)span.TotalMinutes, "minute");
            return past ? amount + " ago" : "in " + amount;
        }

        private static string Unit(int count, string unit) { return count + " " + unit + (count == 1 ? "" : "s"); }
    }

    /// <summary>Marks a method run for the controller (postback) of that name: void M(PostbackEventArgs).</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class PostbackHandlerAttribute : Attribute
    {
        public PostbackHandlerAttribute(string name) { Name = name; }

        public string Name { get; private set; }
    }

    public enum PostbackResponse { PostbackComplete = 0, PostbackPartial = 1, PostbackFull = 2 }

    public class PostbackEventArgs : EventArgs
    {
        public string Name { get; set; }
        public string Argument { get; set; }
        public PostbackResponse Response { get; set; }
    }

    /// <summary>A form: its meta-objects and its view (nested containers and fields).</summary>
    public partial class FormManager
    {
        private readonly MetaObjectCollection metaObjects = new MetaObjectCollection();

        /// <summary>A form from a screen definition's root element (MetaObject elements and a View element).</summary>
        public FormManager(XmlElement root)
        {
            foreach (XmlElement element in root.ChildNodes.OfType<XmlElement>())
            {
                if (element.LocalName == "MetaObject")
                    metaObjects.Add(Read<MetaObjectType>(element));
                else if (element.LocalName == "View")
                    RootControl = Read<ViewContainerBase>(element);
                else if (element.LocalName == "ContextScreen")
                    RootControl = ReadContextScreen(element);
            }
            if (RootControl == null)
                RootControl = new ViewContainerBase();
        }

        private static T Read<T>(XmlElement element)
        {
            var root = new XmlRootAttribute(element.LocalName) { Namespace = element.NamespaceURI };
            using (var reader = new XmlNodeReader(element))
                return (T)new XmlSerializer(typeof(T), root).Deserialize(reader);
        }

        /// <summary>A context screen element's controls: the grid of its Selector and its Selection pane.</summary>
        public static ViewContextScreen ReadContextScreen(XmlElement element)
        {
            var screen = new ViewContextScreen();
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                if (child.LocalName == "Selector")
                    foreach (XmlElement grid in child.ChildNodes.OfType<XmlElement>())
                        screen.Add(Read<ViewGridContainer>(grid));
                else if (child.LocalName == "Selection")
                    screen.Add(Read<ViewSelection>(child));
            }
            return screen;
        }

        public MetaObjectCollection MetaObjects { get { return metaObjects; } }

        internal ApplicationBase Owner { get; set; }

        /// <summary>The root data object of the plug-in the form is open in (its record and messages).</summary>
        public DataObject RootDataObject { get { return Owner != null ? Owner.RootDataObject : island; } }

        /// <summary>The form's view.</summary>
        public ViewComponent RootControl { get; private set; }

        /// <summary>The control of that name (or bound to that field) and the container holding it; null when none.</summary>
        public ViewComponent FindControl(string name, out ViewContainerBase parent)
        {
            return Find(RootControl, name, null, out parent);
        }

        private static ViewComponent Find(ViewComponent control, string name, ViewContainerBase container, out ViewContainerBase parent)
        {
            parent = container;
            var single = control as ViewControl;
            var field = control as ViewField;
            if (single != null && (string.Equals(single.name, name, StringComparison.OrdinalIgnoreCase) || (field != null && string.Equals(field.fieldName, name, StringComparison.OrdinalIgnoreCase))))
                return control;
            var box = control as ViewContainerBase;
            IEnumerable<ViewControl> children = box != null ? box.Items : control as ViewControlCollection ?? Enumerable.Empty<ViewControl>();
            foreach (ViewControl child in children)
            {
                ViewComponent found = Find(child, name, box, out parent);
                if (found != null)
                    return found;
            }
            parent = null;
            return null;
        }

        public ViewComponent FindControl(string name)
        {
            ViewContainerBase parent;
            return FindControl(name, out parent);
        }

        public ViewComponent FindControlByFieldName(ViewComponent container, string fieldName)
        {
            ViewContainerBase parent;
            return Find(container, fieldName, null, out parent);
        }

        public ViewComponent FindControlByFieldName(ViewComponent container, string fieldName, out ViewContainerBase parentContainer)
        {
            return Find(container, fieldName, null, out parentContainer);
        }

        /// <summary>The controller (action) of that name of any meta-object, or null.</summary>
        public Controller FindActionByName(string name)
        {
            return metaObjects.SelectMany(m => m.Items1).FirstOrDefault(c => string.Equals(c.name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The meta-field of that name of any meta-object, or null.</summary>
        public IField FindField(string name)
        {
            return metaObjects.SelectMany(m => m.Items).FirstOrDefault(f => string.Equals(f.name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Sets a field's value in the record.</summary>
        public void AssignFieldValue(DataRecord record, string fieldName, object value)
        {
            record.Add(fieldName, value);
        }
    }

    /// <summary>A dialog plug-in (see the top of this file).</summary>
    public partial class ApplicationBase : CommonPluginBase
    {
        private const string FormFolder = "Form";
        protected string dialogFileName;
        protected XmlDocument dialogDocument;
        private FormManager form;
        private bool fatal;
        private bool complete;
        private bool postProcessed;
        private Dictionary<string, string> messages;
        private DataRecord original;

        public ApplicationBase() { }

        public ApplicationBase(string dialogFileName)
        {
            this.dialogFileName = dialogFileName;
        }

        /// <summary>A plug-in used by another one, sharing its message.</summary>
        public ApplicationBase(TransactionPluginBase caller) : base(caller) { }

        /// <summary>The id of the row the last transaction wrote first.</summary>
        public string ResponseId { get; protected set; }

        public virtual string WindowTitle { get { return null; } }

        /// <summary>The form (read by LoadForm).</summary>
        public FormManager Form { get { return form; } }

        protected override ViewComponent RootControl { get { return form == null ? null : form.RootControl; } }

        /// <summary>The form's meta-objects.</summary>
        public MetaComponent[] MetaObjects { get { return form == null ? new MetaComponent[0] : form.MetaObjects.Cast<MetaComponent>().ToArray(); } }

        /// <summary>The form's own meta-object (the definition's first).</summary>
        private MetaObjectType RootMetaObject { get { return form == null ? null : form.MetaObjects.FirstOrDefault(); } }

        public override bool Initialize()
        {
            bool ok = base.Initialize();
            LoadDialogDefnFile();
            // An action with nothing marked is answered at once: the plug-in neither reads its tickets nor runs.
            if (ok && Req.commandType != KS_REQUEST_ACTION_CMD_TYPES.CANCEL && AnswerNoneMarked(Req))
            {
                OnProcessed();
                return false;
            }
            return ok;
        }

        /// <summary>Reads the dialog definition (Xml/Form/rX.xml; a plug-in that names none, the one of its class's name
        /// when there is one) and its messages.</summary>
        protected virtual void LoadDialogDefnFile()
        {
            if (string.IsNullOrEmpty(dialogFileName) && File.Exists(Path.Combine(Path.Combine(Util.GetPathXML(), FormFolder), GetType().Name + ".xml")))
                dialogFileName = GetType().Name + ".xml";
            if (string.IsNullOrEmpty(dialogFileName) || dialogDocument != null)
                return;
            string path = Path.Combine(Path.Combine(Util.GetPathXML(), FormFolder), dialogFileName.Replace('\\', Path.DirectorySeparatorChar));
            dialogDocument = new XmlDocument { XmlResolver = null };
            dialogDocument.Load(path);
            messages = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (XmlElement message in dialogDocument.DocumentElement.GetElementsByTagName("MessageText").OfType<XmlElement>())
                messages[message.GetAttribute("key")] = message.InnerText;
        }

        /// <summary>The message of that key from the dialog definition (else the plug-in's message file), formatted with the arguments.</summary>
        public new string GetMessage(string key, params object[] args)
        {
            string text;
            if (messages == null || !messages.TryGetValue(key, out text))
            {
                try { return base.GetMessage(key, args); }
                catch (IOException) { text = key; }
            }
            return args == null || args.Length == 0 ? text : string.Format(text, args);
        }

        // ---- the request ---------------------------------------------------------------------------

        private InteractionDialogRequest Req
        {
            get { return InteractionDialogRequest ?? (InteractionDialogRequest = new InteractionDialogRequest { commandType = KS_REQUEST_ACTION_CMD_TYPES.KS_CMD_INIT_SCREEN, activeController = "" }); }
        }

        /// <summary>
        /// An action on marked rows names its answer to a request with none (no marked row, no row handed on, no
        /// argument) in its dialog definition: the message "noneMarked". Such a request is answered with it, as an
        /// error, and the action does not run (Initialize answers and gives false).
        /// </summary>
        protected bool AnswerNoneMarked(InteractionDialogRequest request)
        {
            string message;
            if (messages == null || !messages.TryGetValue("noneMarked", out message) || AnyMarked(request))
                return false;
            InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.ERROR;
            InteractionDialogResponse.responseMessage = message;
            AddMessage(KS_MESSAGE_TYPES.KS_MESSAGE_ERROR, message);
            complete = true;
            InteractionDialogResponse = GenerateCompleteResponse(request);
            return true;
        }

        /// <summary>
        /// Whether the request names rows to act on: the rows an opener handed on (an interactive DataObject: the
        /// marked rows as the opener found them, which the plug-in reads first), else a marked row or an argument.
        /// </summary>
        private static bool AnyMarked(InteractionDialogRequest request)
        {
            List<XmlElement> handedOn = (request.InteractiveInput ?? new InteractiveObjects()).Select(o => o.Any)
                .Where(e => e != null && e.LocalName == "DataObject").ToList();
            if (handedOn.Count > 0)
                return handedOn.Any(e => e.ChildNodes.OfType<XmlElement>().Any(r => r.LocalName == "DataRecord"));
            if (!string.IsNullOrEmpty(request.argument))
                return true;
            return request.MarkedObjects != null && request.MarkedObjects.Any(m => m != null && (m.selectionMode == KS_SELECTION_MODES.selectAll || (m.ID != null && m.ID.Any(id => !string.IsNullOrEmpty(id)))));
        }

        private static readonly string[] SaveNames = { "Save", "OK", "Submit", "Finish", "Apply" };

        public override bool Process()
        {
            InteractionDialogRequest request = Req;
            InteractionDialogResponse.activeAction = request.activeController;
            try
            {
                switch (request.commandType)
                {
                    case KS_REQUEST_ACTION_CMD_TYPES.KS_CMD_INIT_SCREEN:
                        OnStart();
                        Show();
                        break;
                    case KS_REQUEST_ACTION_CMD_TYPES.SAVE:
                        LoadForm();
                        if (OnActionCommand(request.activeController))
                            ModifyControls();
                        else
                            Save();
                        break;
                    case KS_REQUEST_ACTION_CMD_TYPES.CANCEL:
                        OnCancel();
                        SetComplete();
                        break;
                    case KS_REQUEST_ACTION_CMD_TYPES.REQUEST_START:
                        LoadForm();
                        OnChildActionStart();
                        break;
                    case KS_REQUEST_ACTION_CMD_TYPES.COMPLETED:
                        OnChildActionComplete(request.activeController);
                        Show();
                        break;
                    default:
                        Act(request.activeController ?? "");
                        break;
                }
                // Each request of a dialog that stays open ends with PostProcess (a save runs it itself).
                if (!postProcessed && !complete)
                    PostProcess();
            }
            catch (Exception ex)
            {
                Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                AddSystemError(inner.Message, GetType().FullName);
                Pridavex.AppFoundation.Common.SysLog.IfDebugThenLog(BusLog.Hermes, PartitionID, GetType().FullName + " failed: " + inner);
                InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.ERROR;
                InteractionDialogResponse.responseMessage = inner.Message;
            }
            InteractionDialogResponse = GenerateCompleteResponse(request);
            return true;
        }

        /// <summary>A controller pressed: its postback handler, else OnActionCommand, else a save or a cancel, else the form again.</summary>
        private void Act(string controller)
        {
            LoadForm();
            if (RunPostback(controller))
                return;
            if (OnActionCommand(controller))
            {
                ModifyControls();
                return;
            }
            if (SaveNames.Any(n => n.Equals(controller, StringComparison.OrdinalIgnoreCase)))
                Save();
            else if (controller.Equals("Cancel", StringComparison.OrdinalIgnoreCase))
            {
                OnCancel();
                SetComplete();
            }
            else
            {
                ReadDataValues();
                OnDataLoaded();
                ModifyControls();
            }
        }

        private bool RunPostback(string controller)
        {
            for (Type t = GetType(); t != null && t != typeof(ApplicationBase); t = t.BaseType)
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    foreach (PostbackHandlerAttribute attribute in method.GetCustomAttributes(typeof(PostbackHandlerAttribute), false))
                        if (attribute.Name.Equals(controller, StringComparison.OrdinalIgnoreCase))
                        {
                            // The handler first, then the form read, so that its lists are those the handler left.
                            var args = new PostbackEventArgs { Name = controller, Argument = Req.argument };
                            method.Invoke(this, new object[] { args });
                            ReadDataValues();
                            ModifyControls();
                            return true;
                        }
            return false;
        }

        private void Show()
        {
            if (LoadForm() == null)
                return;
            ReadDataValues();
            OnDataLoaded();
            ModifyControls();
        }

        /// <summary>A save: the form read again from the posted record and its controls set as on opening (the plug-in is
        /// made anew for each request), checked, saved.</summary>
        private void Save()
        {
            LoadForm();
            ReadDataValues();
            OnDataLoaded();
            ModifyControls();
            if (fatal)
            {
                InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.ERROR;
                return;
            }
            if (!Validate() || ValidationErrors.Count > 0)
            {
                InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.KS_CODE_DIALOG_VALIDATION_ERROR;
                return;
            }
            int rc = SaveData();
            if (rc < 0 || fatal)
            {
                InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.ERROR;
                return;
            }
            if (ValidationErrors.Count > 0)
            {
                InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.KS_CODE_DIALOG_VALIDATION_ERROR;
                return;
            }
            postProcessed = true;
            if (PostProcess() && !complete)
                SetComplete();
        }

        /// <summary>The dialog's response (code, message, interactive interface), as a plug-in overriding GetResponse reads it.</summary>
        protected override object GetResponse()
        {
            return InteractionDialogResponse;
        }

        /// <summary>The response common to the plug-in's answers: its response with an interactive interface of its own.</summary>
        public Response GenerateResponseCommon(Request request)
        {
            Response response = InteractionDialogResponse;
            response.InteractiveInterface = new InteractiveInterface();
            response.activeAction = request == null ? null : request.activeController;
            return response;
        }

        /// <summary>The response the plug-in answers with: its form (meta-objects and view) while it stays open.</summary>
        public virtual Response GenerateCompleteResponse(Request request)
        {
            Response response = InteractionDialogResponse;
            if (response.InteractiveInterface == null)
                response.InteractiveInterface = new InteractiveInterface();
            if (form != null && !complete)
            {
                response.InteractiveInterface.topLevelObjectName = RootDataObject.name;
                response.InteractiveInterface.Items.Clear();
                response.InteractiveInterface.Items.AddRange(form.MetaObjects);
                response.InteractiveInterface.View = form.RootControl as ViewContainerBase;
            }
            if (response.InteractiveInterface.MarkedObjects.Count == 0 && request != null && request.MarkedObjects != null)
                response.InteractiveInterface.MarkedObjects.AddRange(request.MarkedObjects);
            if (WindowTitle != null)
                response.windowTitle = WindowTitle;
            return response;
        }

        // ---- the steps the plug-ins override --------------------------------------------------------

        /// <summary>The dialog is opened (first request).</summary>
        protected virtual void OnStart() { }

        /// <summary>Reads the form of the dialog definition; null when it has none.</summary>
        protected virtual FormManager LoadForm()
        {
            if (form == null && dialogDocument != null)
            {
                form = new FormManager(dialogDocument.DocumentElement) { Owner = this };
                MetaObjectType root = RootMetaObject;
                if (root != null)
                    RootDataObject.name = root.name;
                DataRecord posted = PostedRecord;
                if (posted != null)
                {
                    foreach (DataField field in posted.Items)
                        RootDataRecord.Add(field.name, field.Value);
                    RootDataRecord.DataObjects.AddRange(posted.DataObjects);
                }
            }
            return form;
        }

        private DataRecord PostedRecord
        {
            get
            {
                DataObject posted = Req.DataObject;
                return posted == null || posted.DataRecord.Count == 0 ? null : posted.DataRecord[0];
            }
        }

        /// <summary>Fills the form's record: the list of each list field with a data source (ReadDataList), each field's value (TranslateFieldValue).</summary>
        protected virtual void ReadDataValues()
        {
            MetaObjectType root = RootMetaObject;
            if (root == null)
                return;
            foreach (IField field in root.Items.ToList())
            {
                DataRecord posted = PostedRecord;
                string current = posted == null ? RootDataRecord[field.name] : posted[field.name];
                var constrained = field as Pridavex.Model.Interaction.ConstrainedStringField;
                if (constrained != null && !string.IsNullOrEmpty(field.dataSource))
                {
                    LIST list = ReadDataList(field.name, field.dataSource, field.nameColumn, field.valueColumn, true, ref current);
                    if (list != null)
                    {
                        constrained.FieldValidValue.Clear();
                        foreach (Item item in list)
                            constrained.FieldValidValue.Add(new FieldValidValue(item.Name, item.Value));
                    }
                }
                if (string.IsNullOrEmpty(current) && !string.IsNullOrEmpty(field.dbColumn))
                    current = MarkedColumnValue(field.name, field.dbColumn);
                object value = TranslateFieldValue(field.name, false, current);
                if (value != null)
                    RootDataRecord.Add(field.name, value is DateTime ? ((DateTime)value).ToString("s", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            if (original == null)
            {
                original = new DataRecord();
                foreach (DataField field in RootDataRecord.Items)
                    original.Add(field.name, field.Value);
            }
        }

        private bool usePartitionIdForList = true;

        /// <summary>The valid values of a list field, from its data source (partition's rows when asked).</summary>
        protected virtual LIST ReadDataList(string fieldName, string sDataSourceName, string dataSourceNameColumn, string dataSourceValueColumn, bool usePartitionId, ref string currentValue)
        {
            usePartitionIdForList = usePartitionId;
            return ReadDataList(fieldName, sDataSourceName, dataSourceNameColumn, dataSourceValueColumn, ref currentValue);
        }

        protected virtual LIST ReadDataList(string fieldName, string sDataSourceName, string dataSourceNameColumn, string dataSourceValueColumn, ref string currentValue)
        {
            if (string.IsNullOrEmpty(sDataSourceName))
                return null;
            string nameColumn = string.IsNullOrEmpty(dataSourceNameColumn) ? "ref" : dataSourceNameColumn;
            string valueColumn = string.IsNullOrEmpty(dataSourceValueColumn) ? nameColumn : dataSourceValueColumn;
            var list = new LIST();
            var manager = new DataManager(hermes.HermesHeader.ConnString);
            if (usePartitionIdForList)
                manager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
            string sql = "SELECT " + nameColumn + ", " + valueColumn + " FROM " + sDataSourceName + (usePartitionIdForList ? " WHERE PartitionID = @PartitionID" : "") + " ORDER BY " + nameColumn;
            using (SqlDataReader reader = manager.ExecuteDataReader(sql, CommandType.Text))
                while (reader.Read())
                    list.AddItem(Convert.ToString(reader.GetValue(0), CultureInfo.InvariantCulture), Convert.ToString(reader.GetValue(1), CultureInfo.InvariantCulture));
            manager.CloseConnection();
            return list;
        }

        /// <summary>A field's value: shown in the form (fromControl false) or saved (true); the value as it is unless a plug-in translates it.</summary>
        protected virtual object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            return value;
        }

        protected virtual string TranslateFieldValueMulti(string fieldName, bool fromControl, string[] values)
        {
            return values == null ? null : string.Join(",", values);
        }

        /// <summary>The form's record is read.</summary>
        protected virtual void OnDataLoaded() { }

        /// <summary>Changes the form before it is shown.</summary>
        protected virtual void ModifyControls() { }

        /// <summary>A controller pressed; true when the plug-in handled it.</summary>
        protected virtual bool OnActionCommand(string actionCommand) { return false; }

        protected virtual void OnChildActionStart() { }

        protected virtual void OnChildActionComplete(string action) { }

        protected virtual void OnCancel() { }

        /// <summary>Checks the posted record against the form: a required field needs a value.</summary>
        protected virtual bool Validate()
        {
            MetaObjectType root = RootMetaObject;
            bool valid = true;
            if (root == null)
                return true;
            foreach (IField field in root.Items)
            {
                if (!field.required || (field.visibleSpecified && !field.visible) || field.hidden)
                    continue;
                if (string.IsNullOrWhiteSpace(GetValueFromUpdatedFieldCollection(field.name)))
                {
                    AddValidationError(field.name, string.Format("{0} is required.", string.IsNullOrEmpty(field.caption) ? field.name : field.caption));
                    valid = false;
                }
            }
            return valid;
        }

        /// <summary>Saves: fills the definition's transaction template and executes it. 0 on success, negative on failure.</summary>
        protected virtual int SaveData()
        {
            XmlElement template = dialogDocument == null ? null
                : dialogDocument.DocumentElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == "Transaction");
            if (template == null)
                return 0;
            // The definition holds the template, or names a template file of the XML folder (template="ServiceDesk\tX.xml").
            KTransactionTemplate filled = template.HasAttribute("template") ? KTransactionTemplate.Load(template.GetAttribute("template")) : KTransactionTemplate.FromElement(template);
            KTransaction transaction = filled.Fill(this,
                (data, field) => Given(TranslateFieldValue(field, true, PostedValue(field))),
                (data, name, action) => Given(FillTemplateDataTable(name, action) ?? MarkedRowsOf(name)));
            // A plug-in may set the action of the transaction's top-level table (Add or Update) itself.
            if (!string.IsNullOrEmpty(ActionOverride))
                transaction.Tables.ForEach(t => t.action = (TransactionModel)Enum.Parse(typeof(TransactionModel), ActionOverride, true));
            XmlElement element = transaction.ToXml();
            string objectName;
            GetMarkedObjectNameOfTransaction(element, out objectName);
            return ExecuteTransaction(element);
        }

        /// <summary>A value as the transaction takes it: an empty text is no value (the column is left as it is).</summary>
        private static object Given(object value)
        {
            return value is string && ((string)value).Length == 0 ? null : value;
        }

        private static DataTable Given(DataTable rows)
        {
            if (rows == null)
                return null;
            foreach (DataRow row in rows.Rows)
                foreach (DataColumn column in rows.Columns)
                    if (row[column] is string && ((string)row[column]).Length == 0)
                        row[column] = DBNull.Value;
            return rows;
        }

        private string PostedValue(string fieldName)
        {
            DataRecord posted = PostedRecord;
            return posted == null ? RootDataRecord[fieldName] : posted[fieldName];
        }

        /// <summary>The kind of transaction and the name of the table it writes (its first).</summary>
        protected virtual TransactionModel GetMarkedObjectNameOfTransaction(XmlElement transactionElement, out string name)
        {
            XmlElement first = transactionElement.ChildNodes.OfType<XmlElement>().FirstOrDefault();
            name = first == null ? null : first.GetAttribute("name");
            TransactionModel model;
            return first != null && Enum.TryParse(first.LocalName, true, out model) ? model : TransactionModel.None;
        }

        /// <summary>Runs the transaction on the platform connection; ResponseId is the id of the first row written. 0 on success.</summary>
        protected virtual int ExecuteTransaction(XmlElement transactionElement)
        {
            TransactionContextResponse response = KTransaction.Read(transactionElement.OuterXml).Run(hermes.HermesHeader, ADODataManager);
            if (response.RecordPrimary != null)
                ResponseId = response.RecordPrimary.uniqueId;
            MTTransaction.Response.Result = "0";
            return 0;
        }

        /// <summary>After a save (false keeps the dialog open) and after each other request of an open dialog.</summary>
        public virtual bool PostProcess() { return true; }

        // ---- helpers -----------------------------------------------------------------------------

        /// <summary>A field's value as the user left it (empty when the form has no such field).</summary>
        public string GetValueFromUpdatedFieldCollection(string fieldName)
        {
            return PostedValue(fieldName) ?? RootDataRecord[fieldName] ?? string.Empty;
        }

        /// <summary>A field's value as the form was first filled.</summary>
        public string GetValueFromOriginalFieldCollection(string fieldName)
        {
            return (original == null ? null : original[fieldName]) ?? string.Empty;
        }

        protected bool GetDataFieldAsBool(string fieldName)
        {
            string value = GetValueFromUpdatedFieldCollection(fieldName).Trim();
            return value.Equals("Y", StringComparison.OrdinalIgnoreCase) || value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        public void SetFieldValue(string fieldName, object value)
        {
            RootDataRecord.Add(fieldName, value);
        }

        public IField FindMetaField(string fieldName) { return form == null ? null : form.FindField(fieldName); }

        public MetaObjectType FindMetaObject(string name) { return form == null ? null : form.MetaObjects.Find(name); }

        public ViewComponent FindControlByName(string name)
        {
            ViewContainerBase parent;
            return form == null ? null : form.FindControl(name, out parent);
        }

        public ViewComponent FindControlByFieldName(string fieldName) { return FindControlByName(fieldName); }

        /// <summary>The field of the record of that name, added when the record lacks it.</summary>
        public DataField FindOrCreateDataField(string fieldName) { return FindDataField(fieldName); }

        public DataField FindDataField(string fieldName)
        {
            DataField field = RootDataRecord.Find(fieldName);
            if (field == null)
            {
                RootDataRecord.Add(fieldName, null);
                field = RootDataRecord.Find(fieldName);
            }
            return field;
        }

        public DataObject FindDataObject(string name)
        {
            return RootDataRecord.DataObjects.FirstOrDefault(o => o.name == name);
        }

        /// <summary>Adds a field to the form's meta-object.</summary>
        public void AddMetaField(IField field)
        {
            MetaObjectType root = RootMetaObject;
            if (root != null)
                root.Items.Add(field);
        }

        public void AddDataField(DataField field)
        {
            RootDataRecord.Items.RemoveAll(f => string.Equals(f.name, field.name, StringComparison.OrdinalIgnoreCase));
            RootDataRecord.Items.Add(field);
        }

        /// <summary>Sets a field's value unless the record has one.</summary>
        public void AddFieldValue(string fieldName, string value)
        {
            if (RootDataRecord.Find(fieldName) == null)
                RootDataRecord.Add(fieldName, value);
        }

        public void AddMessage(KS_MESSAGE_TYPES type, string text)
        {
            RootDataObject.DataObjectMessages.Add(new DataObjectMessage { type = type, text = text });
        }

        /// <summary>An error that keeps the dialog from saving.</summary>
        public void AddFatalError(string text)
        {
            fatal = true;
            AddMessage(KS_MESSAGE_TYPES.ERROR, text);
            InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.ERROR;
        }

        public void AddValidationMessage(string fieldName, string message) { AddValidationError(fieldName, message); }

        /// <summary>The dialog ends with success.</summary>
        public void SetComplete()
        {
            complete = true;
            InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.OK;
            InteractionDialogResponse.endDialog = true;
            InteractionDialogResponse.updateData = true;
        }

        /// <summary>The dialog stays open.</summary>
        public void SetContinue()
        {
            complete = false;
            InteractionDialogResponse.endDialog = false;
        }

        /// <summary>The rows of a table or view whose key (the list's view key, else id) is marked in that list.</summary>
        public DataTable GetMarkedRows(string sqlTable, string markedObjectName)
        {
            string[] keys = GetMarkedItems(markedObjectName);
            string keyColumn = "id";
            if (File.Exists(ViewDocument.DefinitionPath(markedObjectName)))
            {
                VField key = ViewDefinitionFile.Load(ViewDocument.DefinitionPath(markedObjectName)).Fields.FirstOrDefault(f => f is Pridavex.Model.ViewDefinition.KeyField);
                if (key != null)
                    keyColumn = key.ColumnName;
            }
            var manager = new DataManager(hermes.HermesHeader.ConnString);
            var names = new List<string>();
            for (int i = 0; i < keys.Length; i++)
            {
                names.Add("@k" + i.ToString(CultureInfo.InvariantCulture));
                manager.AddParameter(names[i], SqlDbType.NVarChar, ParameterDirection.Input, 100, keys[i]);
            }
            manager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
            string where = names.Count == 0 ? "1=0" : keyColumn + " IN (" + string.Join(", ", names) + ")";
            DataTable rows = manager.ExecuteDataSet("SELECT * FROM " + sqlTable + " WHERE " + where + " AND PartitionID = @PartitionID", CommandType.Text).Tables[0];
            manager.CloseConnection();
            return rows;
        }

        /// <summary>The marked row of a list (its first) from the table or view behind it; null when none is marked.</summary>
        public virtual DataRow GetDataRow(hermes message, string contextName, string sqlTable, string markedObjectName)
        {
            DataTable rows = GetMarkedRows(sqlTable, markedObjectName);
            return rows.Rows.Count == 0 ? null : rows.Rows[0];
        }

        /// <summary>A name as a file or folder name: without the characters a path may not hold.</summary>
        public static string SanitizePath(string name)
        {
            if (name == null)
                return null;
            char[] invalid = Path.GetInvalidFileNameChars();
            return new string(name.Where(c => !invalid.Contains(c)).ToArray());
        }

        /// <summary>A ref without white space and the separator of compound refs.</summary>
        public static string SanitizeRef(string value)
        {
            return value == null ? null : SanitizeName(value).Replace("||", "");
        }
    }

    /// <summary>A plug-in that acts at once on what is marked: its form is read (its fields, from the marked rows) and its save runs on the first request.</summary>
    public class WindowlessBase : ApplicationBase
    {
        public WindowlessBase() { }

        public WindowlessBase(string dialogFileName) : base(dialogFileName) { }

        public override bool Process()
        {
            InteractionDialogRequest request = InteractionDialogRequest ?? new InteractionDialogRequest { activeController = "" };
            InteractionDialogRequest = request;
            InteractionDialogResponse.activeAction = request.activeController;
            try
            {
                LoadForm();
                ReadDataValues();
                int rc = SaveData();
                if (rc >= 0)
                    SetComplete();
                else
                    InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.ERROR;
            }
            catch (Exception ex)
            {
                Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                AddSystemError(inner.Message, GetType().FullName);
                Pridavex.AppFoundation.Common.SysLog.IfDebugThenLog(BusLog.Hermes, PartitionID, GetType().FullName + " failed: " + inner);
                InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.ERROR;
                InteractionDialogResponse.responseMessage = inner.Message;
            }
            InteractionDialogResponse = GenerateCompleteResponse(request);
            return true;
        }
    }

    /// <summary>A dialog whose controllers run [PostbackHandler] methods.</summary>
    public class PostbackApplicationBase : ApplicationBase
    {
        public PostbackApplicationBase() { }

        public PostbackApplicationBase(string dialogFileName) : base(dialogFileName) { }
    }

    /// <summary>A wizard: a dialog of several steps (the steps are the dialog's own).</summary>
    public class WizardBase : ApplicationBase
    {
        public WizardBase(string dialogFileName) : base(dialogFileName) { }
    }
}

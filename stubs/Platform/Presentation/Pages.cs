// Stand-in for the platform's interaction framework (Pridavex.AppFoundation.Presentation): the bases of the
// project's screens (ContextPage), dialogs (DialogPage) and windowless controllers (WindowlessControllerDialog),
// the attributes that mark their handlers, and the request-type enums. A page is a Hermes transaction: it
// carries the signed-in user's header (hermes.HermesHeader) and can send messages. InteractionHost (beside
// this file) creates a page for a request, fills what the platform supplies (the request, marked objects,
// interactive objects, the screen definition, the root data record), calls the hooks and runs the handler
// the request names. Enums declare every member name the project uses; spellings that mean the same thing
// share a value.
using System;
using Hermes;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;

namespace Pridavex.AppFoundation.Presentation
{
    /// <summary>What a data request asks a [DataRequestHandler] for.</summary>
    public enum DataRequestType
    {
        /// <summary>The rows of a list (a page of them).</summary>
        Data = 0, GridData = 0, GetData = 0, LoadGrid = 0, Select = 0, Retrieve = 0,
        /// <summary>One row's details.</summary>
        Detail = 1, SelectItem = 1, NodeContent = 1,
        /// <summary>The record a form shows.</summary>
        LoadRecord = 2, LoadData = 2,
        Update = 3,
        Marked = 4,
        OnDefaultValue = 5,
        OnItemExpanding = 6,
    }

    /// <summary>What a value-list request asks a [ConstrainedStringDataHandler] for.</summary>
    public enum ConstrainedStringDataEventType
    {
        /// <summary>The valid values of the field (for its drop-down or its filter).</summary>
        GetFvv = 0, FVV = 0, GetFilterValidValues = 0, determineValues = 0,
        Update = 1,
        FIND = 2,
    }

    /// <summary>Marks a method run for a controller event: the event's name and, when given, the request's command type.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class InteractionControllerHandlerAttribute : Attribute
    {
        public InteractionControllerHandlerAttribute(string name)
        {
            Name = name;
        }

        public InteractionControllerHandlerAttribute(string name, KS_REQUEST_ACTION_CMD_TYPES commandType) : this(name)
        {
            CommandType = commandType;
            HasCommandType = true;
        }

        public string Name { get; private set; }
        public KS_REQUEST_ACTION_CMD_TYPES CommandType { get; private set; }
        public bool HasCommandType { get; private set; }

        public bool Matches(string eventName, KS_REQUEST_ACTION_CMD_TYPES commandType)
        {
            return string.Equals(Name, eventName, StringComparison.OrdinalIgnoreCase) && (!HasCommandType || CommandType == commandType);
        }
    }

    /// <summary>Marks a method that returns the DataObject for a data request on a meta-object (of that request type, when given).</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class DataRequestHandlerAttribute : Attribute
    {
        public DataRequestHandlerAttribute(string metaObjectName)
        {
            MetaObjectName = metaObjectName;
        }

        public DataRequestHandlerAttribute(string metaObjectName, DataRequestType requestType) : this(metaObjectName)
        {
            RequestType = requestType;
            HasRequestType = true;
        }

        public string MetaObjectName { get; private set; }
        public DataRequestType RequestType { get; private set; }
        public bool HasRequestType { get; private set; }

        public bool Matches(string objectName, DataRequestType requestType)
        {
            return string.Equals(MetaObjectName, objectName, StringComparison.OrdinalIgnoreCase) && (!HasRequestType || RequestType == requestType);
        }
    }

    /// <summary>Marks a method that returns the valid values of a constrained field of a meta-object.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ConstrainedStringDataHandlerAttribute : Attribute
    {
        public ConstrainedStringDataHandlerAttribute(string metaObjectName, string fieldName)
        {
            MetaObjectName = metaObjectName;
            FieldName = fieldName;
        }

        public ConstrainedStringDataHandlerAttribute(string metaObjectName, string fieldName, ConstrainedStringDataEventType eventType) : this(metaObjectName, fieldName)
        {
            EventType = eventType;
            HasEventType = true;
        }

        public string MetaObjectName { get; private set; }
        public string FieldName { get; private set; }
        public ConstrainedStringDataEventType EventType { get; private set; }
        public bool HasEventType { get; private set; }

        public bool Matches(string objectName, string fieldName, ConstrainedStringDataEventType eventType)
        {
            return string.Equals(MetaObjectName, objectName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(FieldName, fieldName, StringComparison.OrdinalIgnoreCase)
                && (!HasEventType || EventType == eventType);
        }
    }

    /// <summary>Marks a method that answers an export request on a meta-object.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class DataExportRequestHandlerAttribute : Attribute
    {
        public DataExportRequestHandlerAttribute(string metaObjectName)
        {
            MetaObjectName = metaObjectName;
        }

        public string MetaObjectName { get; private set; }
    }

    /// <summary>Marks a method that answers a request of the given type on a meta-object.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class RequestHandlerAttribute : Attribute
    {
        public RequestHandlerAttribute(string metaObjectName, Type requestType)
        {
            MetaObjectName = metaObjectName;
            RequestType = requestType;
        }

        public string MetaObjectName { get; private set; }
        public Type RequestType { get; private set; }
    }

    /// <summary>What a page gets from the platform and hands back: the common base of screens, dialogs and windowless controllers.</summary>
    public abstract class InteractionPage : TransactionPluginBase
    {
        protected InteractionPage()
        {
            InteractionRequest = new InteractionRequest();
            MarkedObjects = new MarkedObjectCollection();
            InteractiveObjects = new InteractiveObjects();
            MetaObjects = new MetaObjectCollection();
            Controls = this is ContextPage ? new ViewContextScreen() : this is DialogPage ? new ViewComponentCollection() : new ViewControlCollection();
            RootDataObject = new DataObject();
            RootDataObject.DataRecord.Add(new DataRecord());
            Response = new Response { code = KS_RESPONSE_CODES.OK };
        }

        public InteractionRequest InteractionRequest { get; internal set; }
        public MarkedObjectCollection MarkedObjects { get; internal set; }
        public InteractiveObjects InteractiveObjects { get; internal set; }
        /// <summary>The meta-objects of the page's screen definition.</summary>
        public MetaObjectCollection MetaObjects { get; internal set; }
        /// <summary>The view controls of the page's screen definition.</summary>
        public ViewControlCollection Controls { get; internal set; }
        /// <summary>The dialog's own object (named after the definition's first meta-object): its record and its messages.</summary>
        public DataObject RootDataObject { get; internal set; }
        public DataRecord RootDataRecord { get { return RootDataObject.DataRecord[0]; } }
        public Response Response { get; set; }

        public decimal PartitionId { get { return HermesHeader.PartitionId.ToDecimal(); } }
        public decimal Partition { get { return PartitionId; } }
        public int AdminId { get { return HermesHeader.AdminID; } }
        public decimal SessionId { get { return HermesHeader.AppSessionId.ToDecimal(); } }

        /// <summary>Set by SetInteractionResponseAsChained: (application, assembly, class).</summary>
        internal string[] ChainedTarget { get; private set; }

        /// <summary>The request of that type the page was sent with (view, data, export or value-list request), or null.</summary>
        public T GetRequest<T>() where T : class
        {
            InteractionRequest r = InteractionRequest;
            return r as T ?? r.ViewRequest as T ?? r.DataExportRequest as T ?? r.DataRequest as T ?? r.ConstrainedStringDataRequest as T;
        }

        /// <summary>The text in the user's language (the stand-in has one language).</summary>
        public string TranslateValue(string text) { return text; }

        public void AddSystemError(string message, Exception ex)
        {
            AddSystemError(message + " " + ex.Message, ex.TargetSite == null ? GetType().FullName : ex.TargetSite.DeclaringType + "." + ex.TargetSite.Name);
        }

        public void SetInteractionResponse() { SetInteractionResponse(KS_RESPONSE_CODES.OK); }

        public void SetInteractionResponse(KS_RESPONSE_CODES code) { SetInteractionResponse(code, false, false, null); }

        public void SetInteractionResponse(KS_RESPONSE_CODES code, string message) { SetInteractionResponse(code, false, false, message); }

        public void SetInteractionResponse(KS_RESPONSE_CODES code, bool endDialog) { SetInteractionResponse(code, endDialog, false, null); }

        public void SetInteractionResponse(KS_RESPONSE_CODES code, bool endDialog, bool updateData) { SetInteractionResponse(code, endDialog, updateData, null); }

        /// <summary>The response: its code, whether the dialog ends, whether its data goes back to the platform, a message.</summary>
        public void SetInteractionResponse(KS_RESPONSE_CODES code, bool endDialog, bool updateData, string message)
        {
            Response.code = code;
            Response.endDialog = endDialog;
            Response.updateData = updateData;
            Response.message = message;
        }

        /// <summary>Hands the request on to another page (application, assembly, class), with this page's interactive and marked objects.</summary>
        public void SetInteractionResponseAsChained(string application, string assembly, string className)
        {
            ChainedTarget = new[] { application, assembly, className };
        }

        /// <summary>Before the screen definition is read: the page may name it here.</summary>
        protected virtual void XmlFile_Loading() { }

        /// <summary>After the screen definition is read: MetaObjects and Controls are filled.</summary>
        protected virtual void XmlFile_Loaded() { }

        /// <summary>A value-list request no [ConstrainedStringDataHandler] answers.</summary>
        protected virtual FieldValidValueCollection OnUnhandledConstrainedStringDataRequest(string metaobjectName, string fieldName)
        {
            return new FieldValidValueCollection();
        }

        /// <summary>The file of the screen definition the page names (under the XML folder), or null.</summary>
        internal abstract string DefinitionFileName { get; }

        internal void CallXmlFileLoading() { XmlFile_Loading(); }
        internal void CallXmlFileLoaded() { XmlFile_Loaded(); }
        internal FieldValidValueCollection CallUnhandledConstrainedStringDataRequest(string metaobjectName, string fieldName)
        {
            return OnUnhandledConstrainedStringDataRequest(metaobjectName, fieldName);
        }
    }

    /// <summary>A context screen: a list or form in the main pane, its definition in ContextFileName.</summary>
    public abstract class ContextPage : InteractionPage
    {
        public string ContextFileName { get; set; }

        internal override string DefinitionFileName { get { return ContextFileName; } }
    }

    /// <summary>A dialog, its definition in DialogFileName: Dialog_Init on every request, Dialog_Start when it opens, Dialog_Return before it answers.</summary>
    public abstract partial class DialogPage : InteractionPage
    {
        public string DialogFileName { get; set; }

        internal override string DefinitionFileName { get { return DialogFileName; } }

        protected virtual void Dialog_Init() { }
        protected virtual void Dialog_Start() { }
        protected virtual void Dialog_Return() { }

        internal void CallDialogInit() { Dialog_Init(); }
        internal void CallDialogStart() { Dialog_Start(); }
        internal void CallDialogReturn() { Dialog_Return(); }
    }

    /// <summary>A controller with no window of its own: it acts on the marked rows and answers, or hands on to a dialog.</summary>
    public abstract class WindowlessControllerDialog : DialogPage { }
}

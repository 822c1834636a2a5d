// Stand-in for the platform's interaction request and response model (Pridavex.Model.Interaction): the
// request a screen, dialog or windowless controller receives (InteractionRequest with its marked objects,
// interactive objects, root data record and the data, value-list, export or view request it carries), the
// response it returns (InteractionResponse), the screen definition a page loads (Screen: meta-objects and
// view controls), the field types of meta-objects, and the KS_* enums. Enums declare every member name the
// project uses; spellings that mean the same thing share a value (the first one declared is the one written).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using Pridavex.AppFoundation.Presentation;

namespace Pridavex.Model.Interaction
{
    /// <summary>What kind of request reached a page: its opening, an action on a controller, a change, ...</summary>
    public enum KS_REQUEST_ACTION_CMD_TYPES
    {
        UNKNOWN = 0, REQUEST_NONE = 0,
        /// <summary>The page is opened: Dialog_Start runs.</summary>
        KS_CMD_INIT_SCREEN = 1, INITIAL = 1, Initialize = 1, KS_RQC_GETDLG = 1,
        KS_CMD_INVOKE_ACTION = 2, EXECUTE = 2, CMD_CONTROLLER_ACTION = 2, KS_REQUEST_ACTION_CMD_TYPE_ACTION = 2,
        SAVE = 3, COMMIT_REQUEST = 3, SUBMIT = 3,
        CANCEL = 4, Cancel = 4,
        VALUE_CHANGED = 5, KS_ACMD_CHANGED = 5, KS_ACMD_Change = 5,
        COMPLETED = 6, REQUEST_COMPLETED = 6, OnComplete = 6,
        REQUEST_START = 7, KS_ACMD_START = 7, ENTER_CONTROLLER_REQUEST = 7,
        KS_ACMD_CLOSE = 8,
        KS_ACMD_Event = 9,
        KS_ACMD_EventBack = 10,
        KS_ACMD_GetData = 11, AsyncDataCallback = 11, KS_REQUEST_ACTION_CMD_TYPE_DATA_REFRESH = 11,
        CMD_DIALOG_EVENT = 12,
        ERROR_RECOVER_REQUEST = 13,
        INSERT = 14,
        REQUEST = 15,
        CHOICE = 16,
        FORWARD = 17, KS_REQUEST_ACTION_CMD_NAVIGATE = 17,
        KS_REQUEST_ACTION_CMD_TYPE_MENUBAR_RESPONSE = 18,
        EditIntro = 19,
        Normal = 20,
    }

    /// <summary>What a page's response tells the platform to do.</summary>
    public enum KS_RESPONSE_CODES
    {
        NONE = 0,
        OK = 1, SUCCESS = 1, KS_CODE_SUCCESS = 1, KS_RESPONSE_CODE_SUCCESS = 1, kKS_RESPONSE_SUCCESS = 1, kseSUCCESS = 1, REQUEST_SUCCESS = 1, RESPONSE_SUCCESS = 1,
        ERROR = 2, NOK = 2, FAILURE = 2,
        KS_CODE_DIALOG_VALIDATION_ERROR = 3, FORM_VALIDATION = 3, ERROR_RETRY = 3,
        WARNING = 4, KS_RESPONSE_CODE_WITH_WARNING = 4,
        displaymessage = 5, RESPONSE_MESSAGE = 5, INFO = 5,
        COMPLETED = 6, KS_RCODE_EndDialog = 6, CLOSE_DIALOG = 6,
        CLOSEFROMPARENT = 7,
        CancelledCloseForm = 8, CancellationCloseForm = 8,
        SET_CONFIGURATION_DIALOG_MODIFIED = 9, KS_RCD_UPDATED = 9,
        DATA_CHANGED_REINITIALIZE = 10,
        KS_RCODE_GetComplete = 11,
        KS_RESPONSE_ACK = 12, PendingResponse = 12,
        PROGRESS_INDICATOR = 13,
        KS_NAV_FORWARD = 14,
        selected = 15,
    }

    public enum KS_MESSAGE_TYPES
    {
        ERROR = 0, Error = 0, error = 0, KS_MESSAGE_ERROR = 0, KS_MESSAGE_SEVERITY_ERROR = 0, KS_MSG_ERROR = 0, KS_TYPE_ERROR = 0, MSG_ERROR = 0, ErrorMessageType = 0,
        WARNING = 1, WARN = 1, warning = 1, KS_MSG_WARNING = 1, CLIENT_EXCLAMATION = 1,
        INFORMATION = 2, KS_MESSAGE_INFORMATION = 2, KS_M_MORE_INF = 2,
        Fatal = 3,
    }

    public enum DateTimeFieldPrecision
    {
        ALL = 0, DATETIME = 0,
        DATE = 1, Day = 1, DateTimeFieldPrecisionDay = 1,
        MINUTES = 2, Minute = 2, DateTimeFieldPrecisionMinute = 2,
    }

    public static class EnumNames
    {
        /// <summary>The first declared name of the value (enums here give one value several names).</summary>
        public static string Canonical(Enum value)
        {
            FieldInfo field = value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => Equals(f.GetValue(null), value));
            return field == null ? value.ToString() : field.Name;
        }
    }

    public class StringCollection : List<string> { }

    /// <summary>A message shown on a data object (on the root data object: for the whole dialog).</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class DataObjectMessage
    {
        [XmlAttribute]
        public string image { get; set; }

        [XmlIgnore]
        public KS_MESSAGE_TYPES type { get; set; }

        [XmlAttribute("type")]
        public string typeName
        {
            get { return EnumNames.Canonical(type); }
            set { type = (KS_MESSAGE_TYPES)Enum.Parse(typeof(KS_MESSAGE_TYPES), value, true); }
        }

        [XmlText]
        public string text { get; set; }
    }

    public class DataObjectMessageCollection : List<DataObjectMessage> { }

    /// <summary>A value a page keeps between requests or hands to the page that opened it; the platform carries it to and fro.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class InteractiveObject
    {
        [XmlAttribute]
        public string name { get; set; }

        /// <summary>The object itself: as the page set it, or as the request's text or element.</summary>
        [XmlIgnore]
        public object Value { get; set; }

        [XmlAttribute("type")]
        public string typeName
        {
            get { return Value == null || Value is string || Value is XmlElement ? null : Value.GetType().FullName; }
            set { }
        }

        [XmlText]
        public string Text
        {
            get { return Value == null || IsComplex(Value) ? null : DataRecord.ToText(Value); }
            set { if (value != null && !(Value is XmlElement)) Value = value; }
        }

        [XmlAnyElement]
        public XmlElement Element
        {
            get
            {
                if (Value is XmlElement)
                    return (XmlElement)Value;
                if (Value == null || !IsComplex(Value))
                    return null;
                var document = new XmlDocument();
                using (XmlWriter writer = document.CreateNavigator().AppendChild())
                    new XmlSerializer(Value.GetType()).Serialize(writer, Value);
                return document.DocumentElement;
            }
            set { if (value != null) Value = value; }
        }

        private static bool IsComplex(object value)
        {
            Type type = value.GetType();
            return !(type.IsPrimitive || type.IsEnum || value is string || value is decimal || value is DateTime || value is Guid);
        }

        /// <summary>The value as T: the object itself, its text converted, or its element read back.</summary>
        public bool TryGet<T>(out T result)
        {
            result = default(T);
            if (Value is T)
            {
                result = (T)Value;
                return true;
            }
            if (Value is string)
            {
                object converted;
                if (!DataRecord.TryConvert((string)Value, typeof(T), out converted))
                    return false;
                result = (T)converted;
                return true;
            }
            if (Value is XmlElement)
            {
                using (var reader = new XmlNodeReader((XmlElement)Value))
                    result = (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                Value = result;
                return true;
            }
            return false;
        }
    }

    public class InteractiveObjects : List<InteractiveObject>
    {
        /// <summary>Sets the value under the key (replacing one there).</summary>
        public void Add(string key, object value)
        {
            Remove(key);
            Add(new InteractiveObject { name = key, Value = value });
        }

        public void Remove(string key)
        {
            RemoveAll(o => o.name == key);
        }

        /// <summary>The value under the key as T; default(T) when there is none or it is not a T.</summary>
        public T FindValue<T>(string key)
        {
            InteractiveObject found = this.LastOrDefault(o => o.name == key);
            T value;
            return found != null && found.TryGet(out value) ? value : default(T);
        }
    }

    /// <summary>A request for the valid values of a constrained field of a meta-object.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class ConstrainedStringDataRequest
    {
        [XmlAttribute]
        public string objectName { get; set; }

        [XmlAttribute]
        public string fieldName { get; set; }

        [XmlAttribute]
        public ConstrainedStringDataEventType eventType { get; set; }
    }

    /// <summary>How a context screen is opened: its filter bar.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class ViewRequest
    {
        public ViewRequest() { FilterSpecification = new FilterSpecificationCollection(); }

        [XmlAttribute]
        public bool resetFilter { get; set; }

        [XmlAttribute]
        public string filterName { get; set; }

        [XmlElement("FilterSpecification")]
        public FilterSpecificationCollection FilterSpecification { get; set; }
    }

    /// <summary>
    /// One request to a page (the controller: its class name). commandType says what kind; eventName names the
    /// controller event an [InteractionControllerHandler] answers; a DataRequest (with dataRequestType), a
    /// ConstrainedStringDataRequest or a DataExportRequest asks the matching handler for data. xmlFile names the
    /// screen definition (under the XML folder) of a page that does not name its own.
    /// </summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    [XmlRoot("InteractionRequest", Namespace = InteractionNamespace.Uri)]
    public partial class InteractionRequest
    {
        public InteractionRequest()
        {
            MarkedObjects = new MarkedObjectCollection();
            InteractiveObjects = new InteractiveObjects();
        }

        [XmlAttribute]
        public string controller { get; set; }

        [XmlAttribute]
        public KS_REQUEST_ACTION_CMD_TYPES commandType { get; set; }

        [XmlAttribute]
        public string eventName { get; set; }

        [XmlAttribute]
        public string activeController { get; set; }

        [XmlAttribute]
        public string activeObjectName { get; set; }

        [XmlAttribute]
        public DataRequestType dataRequestType { get; set; }

        [XmlAttribute]
        public string xmlFile { get; set; }

        [XmlElement("MarkedObject")]
        public MarkedObjectCollection MarkedObjects { get; set; }

        [XmlElement("InteractiveObject")]
        public InteractiveObjects InteractiveObjects { get; set; }

        public DataRecord RootDataRecord { get; set; }

        public DataRequest DataRequest { get; set; }

        public ConstrainedStringDataRequest ConstrainedStringDataRequest { get; set; }

        public DataExportRequest DataExportRequest { get; set; }

        public ViewRequest ViewRequest { get; set; }

        public static InteractionRequest Read(string xml)
        {
            using (var reader = new StringReader(xml))
                return (InteractionRequest)new XmlSerializer(typeof(InteractionRequest)).Deserialize(reader);
        }
    }

    /// <summary>A field that failed the screen definition's check (required, length).</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class ValidationError
    {
        [XmlAttribute]
        public string fieldName { get; set; }

        [XmlText]
        public string message { get; set; }
    }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class SystemError
    {
        [XmlAttribute]
        public string location { get; set; }

        [XmlText]
        public string message { get; set; }
    }

    /// <summary>Where a page handed the request on (SetInteractionResponseAsChained), and that page's response when it was followed.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class ChainedResponse
    {
        [XmlAttribute]
        public string application { get; set; }

        [XmlAttribute]
        public string assembly { get; set; }

        [XmlAttribute("class")]
        public string className { get; set; }

        [XmlAttribute]
        public bool followed { get; set; }

        [XmlAttribute]
        public string reason { get; set; }

        public InteractionResponse InteractionResponse { get; set; }
    }

    /// <summary>What the platform gets back from a page: its response, errors, data, values and the objects it carries on.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    [XmlRoot("InteractionResponse", Namespace = InteractionNamespace.Uri)]
    public class InteractionResponse
    {
        public InteractionResponse()
        {
            SystemErrors = new List<SystemError>();
            ValidationErrors = new List<ValidationError>();
            DataObjects = new List<DataObject>();
            FieldValidValues = new FieldValidValueCollection();
            InteractiveObjects = new InteractiveObjects();
            MarkedObjects = new MarkedObjectCollection();
            MetaObjects = new List<MetaObjectType>();
            Controls = new ViewControlCollection();
        }

        [XmlAttribute]
        public string controller { get; set; }

        public Response Response { get; set; }

        [XmlElement("SystemError")]
        public List<SystemError> SystemErrors { get; set; }

        [XmlElement("ValidationError")]
        public List<ValidationError> ValidationErrors { get; set; }

        public DataObject RootDataObject { get; set; }

        [XmlElement("DataObject")]
        public List<DataObject> DataObjects { get; set; }

        [XmlArray("FieldValidValues"), XmlArrayItem("FieldValidValue")]
        public FieldValidValueCollection FieldValidValues { get; set; }

        public bool ShouldSerializeFieldValidValues() { return FieldValidValues != null && FieldValidValues.Count > 0; }

        [XmlElement("InteractiveObject")]
        public InteractiveObjects InteractiveObjects { get; set; }

        [XmlElement("MarkedObject")]
        public MarkedObjectCollection MarkedObjects { get; set; }

        [XmlElement("MetaObject")]
        public List<MetaObjectType> MetaObjects { get; set; }

        /// <summary>The view controls of the page's definition, as the page left them.</summary>
        [XmlArray("View")]
        [XmlArrayItem("StringField", typeof(ViewStringField))]
        [XmlArrayItem("SectionContainer", typeof(ViewSectionContainer))]
        [XmlArrayItem("FlashContainer", typeof(ViewFlashContainer))]
        [XmlArrayItem("TabstripContainer", typeof(ViewTabstripContainer))]
        [XmlArrayItem("GridContainer", typeof(ViewGridContainer))]
        [XmlArrayItem("Selection", typeof(ViewSelection))]
        [XmlArrayItem("ButtonField", typeof(ViewButtonField))]
        [XmlArrayItem("ComboboxField", typeof(ViewComboboxField))]
        [XmlArrayItem("CheckboxField", typeof(ViewCheckboxField))]
        [XmlArrayItem("ControllerReference", typeof(ViewControllerReference))]
        [XmlArrayItem("Container", typeof(ViewContainerBase))]
        public ViewControlCollection Controls { get; set; }

        public bool ShouldSerializeControls() { return Controls != null && Controls.Count > 0; }

        public ChainedResponse Chained { get; set; }

        public string ToXml()
        {
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add("", InteractionNamespace.Uri);
            using (var writer = new StringWriter())
            {
                using (XmlWriter xml = XmlWriter.Create(writer, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
                    new XmlSerializer(typeof(InteractionResponse)).Serialize(xml, this, namespaces);
                return writer.ToString();
            }
        }

        public static InteractionResponse Read(string xml)
        {
            using (var reader = new StringReader(xml))
                return (InteractionResponse)new XmlSerializer(typeof(InteractionResponse)).Deserialize(reader);
        }
    }

    // ---- view controls of a screen definition -------------------------------------------------------

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class ViewControl
    {
        [XmlAttribute]
        public string name { get; set; }
    }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class ViewStringField : ViewField
    {
        public ViewStringField() { editable = true; }
    }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class ViewSectionContainer : ViewFormContainer
    {
        [XmlAttribute]
        public string title { get; set; }

        [XmlAttribute]
        public bool collapsed { get; set; }

        [XmlIgnore]
        public bool collapsedSpecified { get; set; }

        [XmlAttribute]
        public bool border { get; set; }

        [XmlIgnore]
        public bool borderSpecified { get; set; }
    }

    public class ViewControlCollection : List<ViewControl>
    {
        /// <summary>The control of that name and type, or null.</summary>
        public T Find<T>(string name) where T : ViewControl
        {
            return this.OfType<T>().FirstOrDefault(c => c.name == name);
        }
    }

    /// <summary>A screen or dialog definition (ContextScreen, DialogScreen: the root element's name is free): its
    /// meta-objects (the first is the dialog's root object) and its view controls.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class Screen
    {
        public Screen()
        {
            MetaObjects = new List<MetaObjectType>();
            View = new ViewControlCollection();
        }

        [XmlElement("MetaObject")]
        public List<MetaObjectType> MetaObjects { get; set; }

        [XmlArray("View")]
        [XmlArrayItem("StringField", typeof(ViewStringField))]
        [XmlArrayItem("SectionContainer", typeof(ViewSectionContainer))]
        [XmlArrayItem("FlashContainer", typeof(ViewFlashContainer))]
        [XmlArrayItem("TabstripContainer", typeof(ViewTabstripContainer))]
        [XmlArrayItem("GridContainer", typeof(ViewGridContainer))]
        [XmlArrayItem("Selection", typeof(ViewSelection))]
        [XmlArrayItem("ButtonField", typeof(ViewButtonField))]
        [XmlArrayItem("ComboboxField", typeof(ViewComboboxField))]
        [XmlArrayItem("CheckboxField", typeof(ViewCheckboxField))]
        [XmlArrayItem("ControllerReference", typeof(ViewControllerReference))]
        [XmlArrayItem("Container", typeof(ViewContainerBase))]
        public ViewControlCollection View { get; set; }

        public static Screen Load(string path)
        {
            var document = new XmlDocument();
            document.Load(path);
            var root = new XmlRootAttribute(document.DocumentElement.LocalName) { Namespace = document.DocumentElement.NamespaceURI };
            using (var reader = new XmlNodeReader(document.DocumentElement))
                return (Screen)new XmlSerializer(typeof(Screen), root).Deserialize(reader);
        }
    }

    public class MetaObjectCollection : List<MetaObjectType>
    {
        public MetaObjectType Find(string name)
        {
            return this.FirstOrDefault(m => m.name == name);
        }

        public T Find<T>(string name) where T : MetaObjectType
        {
            return Find(name) as T;
        }
    }

    // ---- field types of meta-objects ------------------------------------------------------------------

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class StringField : Field { }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class KeyField : Field { }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class NumberField : Field
    {
        [XmlAttribute]
        public int precision { get; set; }

        [XmlIgnore]
        public bool precisionSpecified { get; set; }

        [XmlAttribute]
        public int scale { get; set; }

        [XmlIgnore]
        public bool scaleSpecified { get; set; }

        [XmlAttribute]
        public string promptAfter { get; set; }
    }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class BooleanField : Field
    {
        [XmlAttribute]
        public string trueValue { get; set; }

        [XmlAttribute]
        public string falseValue { get; set; }
    }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class DateTimeField : Field
    {
        [XmlAttribute]
        public DateTimeFieldPrecision precision { get; set; }

        [XmlIgnore]
        public bool precisionSpecified { get; set; }
    }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class ConstrainedStringField : StringField
    {
        public ConstrainedStringField() { FieldValidValue = new FieldValidValueCollection(); }

        [XmlElement("FieldValidValue")]
        public FieldValidValueCollection FieldValidValue { get; set; }
    }

    /// <summary>The fields of the platform's schedule control.</summary>
    public class ScheduleMetaObjectType
    {
        public bool includeExecution { get; set; }
        public bool includeRangeOfRecurrence { get; set; }
        public bool includeRecurrence { get; set; }
        public bool includeScheduleDateAndTime { get; set; }
        public bool disableDistributionWindow { get; set; }
        public bool disableOneTimeRecurrencePattern { get; set; }
        public bool disableMinutesRecurrencePattern { get; set; }
        public bool disableHourlyRecurrencePattern { get; set; }
        public bool disableDailyRecurrencePattern { get; set; }
        public bool disableWeeklyRecurrencePattern { get; set; }
        public bool disableMonthlyRecurrencePattern { get; set; }
        public bool disableYearlyRecurrencePattern { get; set; }
        public bool disablePowerUpIfOffline { get; set; }
        public KeyField id { get; set; }
        public StringField @ref { get; set; }
        public NumberField partitionId { get; set; }
        public NumberField tranId { get; set; }
        public NumberField effId { get; set; }
        public NumberField status { get; set; }
        public BooleanField hasUserData { get; set; }
        public StringField rowDesc { get; set; }
        public DateTimeField startTimeFrom { get; set; }
        public DateTimeField startDateFrom { get; set; }
        public DateTimeField startTimeTo { get; set; }
        public DateTimeField startDateTo { get; set; }
        public ConstrainedStringField recurrenceType { get; set; }
        public NumberField recurringMinutesInterval { get; set; }
        public NumberField recurringHoursInterval { get; set; }
        public NumberField recurringDaysInterval { get; set; }
        public NumberField recurringWeeksInterval { get; set; }
        public NumberField recurringMonthsInterval { get; set; }
        public NumberField recurringYearsInterval { get; set; }
        public BooleanField sundayFlag { get; set; }
        public BooleanField mondayFlag { get; set; }
        public BooleanField tuesdayFlag { get; set; }
        public BooleanField wednesdayFlag { get; set; }
        public BooleanField thursdayFlag { get; set; }
        public BooleanField fridayFlag { get; set; }
        public BooleanField saturdayFlag { get; set; }
        public NumberField monthlyIntervalType { get; set; }
        public NumberField monthday { get; set; }
        public ConstrainedStringField monthlySpecificOccurrence { get; set; }
        public ConstrainedStringField monthlySpecificDay { get; set; }
        public ConstrainedStringField yearlyIntervalType { get; set; }
        public ConstrainedStringField yearlySpecificMonth { get; set; }
        public NumberField yearDay { get; set; }
        public ConstrainedStringField yearlySpecificOccurrence { get; set; }
        public ConstrainedStringField yearlySpecificDay { get; set; }
        public ConstrainedStringField yearlySpecificMonth2 { get; set; }
        public ConstrainedStringField rangeOfRecurrenceType { get; set; }
        public DateTimeField rangeOfRecurrenceEndDateTime { get; set; }
        public NumberField rangeOfRecurrenceEndAfterInterval { get; set; }
        public BooleanField excludeTimeRange { get; set; }
        public DateTimeField excludeTimeFrom { get; set; }
        public DateTimeField excludeTimeTo { get; set; }
        public NumberField eventId { get; set; }
        public NumberField relatedObjectFK { get; set; }
        public NumberField submittedByFK { get; set; }
        public NumberField agentGuid { get; set; }
        public NumberField machGroupGuid { get; set; }
        public NumberField orgCalendarFK { get; set; }
        public BooleanField skipIfOffline { get; set; }
        public BooleanField powerUpIfOffline { get; set; }
        public BooleanField execWhenNextOnline { get; set; }
        public BooleanField reschedule { get; set; }
        public NumberField distribution { get; set; }
    }
}

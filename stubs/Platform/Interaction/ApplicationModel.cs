// Stand-in for more of the platform's interaction model (Pridavex.Model.Interaction), as the application
// plug-ins (Pridavex.Application: ApplicationBase and its kin) and the view engine use it: the request a
// plug-in dialog gets over the bus (InteractionDialogRequest: its command, the controller pressed, the marked
// rows, the interactive input, the posted record) and the members its response carries, the meta-components
// and controllers of a form (meta-objects, URL controllers, pre-controller prompts), the nested view
// components of a form (containers and fields, grids of a context screen), value lists (LIST, Item) and the
// filter choices of a field. Enums declare every member name the project uses; spellings that mean the same
// thing share a value.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Pridavex.Model.Interaction
{
    /// <summary>Anything a meta-object holds (fields) or is (meta-objects): it has a name.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public abstract class MetaComponent
    {
        [XmlAttribute]
        public string name { get; set; }
    }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public abstract class AbstractMetaObject : MetaComponent { }

    public class AbstractMetaObjectCollection : List<AbstractMetaObject> { }

    /// <summary>The fields of a meta-object.</summary>
    public class MetaComponentCollection : List<Field> { }

    public partial class Field
    {
        [XmlAttribute]
        public bool hidden { get; set; }

        [XmlIgnore]
        public bool hiddenSpecified { get; set; }

        /// <summary>The data source (table or view) a constrained field's values are read from, and its name and value columns.</summary>
        [XmlAttribute]
        public string dataSource { get; set; }

        [XmlAttribute]
        public string nameColumn { get; set; }

        [XmlAttribute]
        public string valueColumn { get; set; }
    }

    public partial class DateTimeField
    {
        [XmlAttribute]
        public bool useCustomSiteSetting { get; set; }
    }

    public partial class Controller
    {
        [XmlAttribute]
        public string caption { get; set; }

        [XmlAttribute]
        public string tooltip { get; set; }

        [XmlAttribute]
        public string image { get; set; }

        [XmlAttribute]
        public int minSelectionRequirement { get; set; }

        [XmlAttribute]
        public int maxSelectionRequirement { get; set; }

        /// <summary>A prompt shown before the controller runs (its answer comes back in the request).</summary>
        public PreController PreController { get; set; }
    }

    public partial class InteractionController
    {
        public InteractionController() { SubInteractionController = new List<SubInteractionController>(); }

        [XmlAttribute]
        public string conduit { get; set; }

        [XmlAttribute]
        public string plugin { get; set; }

        [XmlAttribute]
        public string className { get; set; }

        [XmlElement("SubInteractionController")]
        public List<SubInteractionController> SubInteractionController { get; set; }
    }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class SubInteractionController : Controller { }

    public enum KS_PAGE_LOCATIONS { Window = 0, Dialog = 1, Frame = 2 }

    public enum ControllerHost { Toolbar = 0, Selection = 1, Menu = 2, browser = 3 }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class ControllerProperty
    {
        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute]
        public string value { get; set; }
    }

    /// <summary>A controller that opens a page by URL (with the marked rows as a parameter when asked).</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class UrlController : Controller
    {
        public UrlController() { ControllerProperties = new List<ControllerProperty>(); }

        [XmlAttribute] public string pageName { get; set; }
        [XmlAttribute] public bool includeWindowId { get; set; }
        [XmlAttribute] public KS_PAGE_LOCATIONS pageLocation { get; set; }
        [XmlIgnore] public bool pageLocationSpecified { get; set; }
        [XmlAttribute] public ControllerHost host { get; set; }
        [XmlAttribute] public bool includeMarkedObjects { get; set; }
        [XmlAttribute] public string markedObjectParamName { get; set; }
        [XmlAttribute] public string markedObjectName { get; set; }
        [XmlAttribute] public bool rightClickFlag { get; set; }
        [XmlIgnore] public bool rightClickFlagSpecified { get; set; }
        [XmlAttribute] public bool isDefault { get; set; }

        [XmlElement("ControllerProperty")]
        public List<ControllerProperty> ControllerProperties { get; set; }
    }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    [XmlInclude(typeof(PreControllerPrompt))]
    [XmlInclude(typeof(PreControllerYesNo))]
    public class PreController
    {
        public object Item { get; set; }
    }

    /// <summary>A prompt for one text (its value comes back in the request's record under input).</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class PreControllerPrompt
    {
        [XmlAttribute] public string title { get; set; }
        [XmlAttribute] public string text { get; set; }
        [XmlAttribute] public string input { get; set; }
    }

    // ---- nested view components of a form ---------------------------------------------------------

    public enum KS_UNIT_TYPE { UNIT_TYPE_PIXEL = 0, KS_PIXEL = 0, px = 0, UNIT_TYPE_PERCENT = 1, KS_PERCENT = 1, PERCENT = 1, percent = 1, PERCENTAGE = 1 }

    public enum KS_CONTROL_TYPES { Text = 0, Percent = 1, Image = 2, Checkbox = 3 }

    /// <summary>A control of a form's view (any view control, or a context screen's controls): a field bound to a
    /// meta-field, or a container of controls.</summary>
    public interface ViewComponent
    {
        /// <summary>The control of that name and type within it (itself included), or null.</summary>
        T Find<T>(string name) where T : ViewControl;
    }

    public partial class ViewControl : ViewComponent
    {
        [XmlAttribute] public int width { get; set; }
        [XmlAttribute] public KS_UNIT_TYPE widthUnit { get; set; }
        [XmlAttribute] public int height { get; set; }
        [XmlAttribute] public KS_UNIT_TYPE heightUnit { get; set; }

        public bool ShouldSerializewidth() { return width != 0; }
        public bool ShouldSerializewidthUnit() { return width != 0; }
        public bool ShouldSerializeheight() { return height != 0; }
        public bool ShouldSerializeheightUnit() { return height != 0; }

        public virtual T Find<T>(string name) where T : ViewControl
        {
            return this as T != null && this.name == name ? (T)this : null;
        }
    }

    /// <summary>A control bound to a field of the form's record (fieldName, else its name).</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class ViewField : ViewInputField
    {
        private string field;

        [XmlAttribute]
        public string fieldName { get { return field ?? name; } set { field = value; } }

        [XmlIgnore] public bool editable { get; set; }
        [XmlIgnore] public bool editableSpecified { get; set; }

        /// <summary>Whether disabled was set (it is always written).</summary>
        [XmlIgnore] public bool disabledSpecified { get { return true; } set { } }

        /// <summary>editable as written: always (reading it marks it given).</summary>
        [XmlAttribute("editable")]
        public bool editableAttribute { get { return editable; } set { editable = value; editableSpecified = true; } }
    }

    [XmlType(Namespace = InteractionNamespace.Uri)] public class ViewDateTimeField : ViewField { }
    [XmlType(Namespace = InteractionNamespace.Uri)] public class ViewAmountField : ViewField { }
    [XmlType(Namespace = InteractionNamespace.Uri)] public class ViewIntegerField : ViewField { }
    [XmlType(Namespace = InteractionNamespace.Uri)] public class ViewQuantityField : ViewField { }
    [XmlType(Namespace = InteractionNamespace.Uri)] public class ViewRateField : ViewField { }
    [XmlType(Namespace = InteractionNamespace.Uri)] public class ViewMultiLineStringField : ViewField { }
    [XmlType(Namespace = InteractionNamespace.Uri)] public class ViewRadioField : ViewField { }

    /// <summary>A rich text (HTML) field; its images go to imageManagerFilePath.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class ViewRichTextField : ViewField
    {
        [XmlAttribute] public string imageManagerFilePath { get; set; }
    }

    /// <summary>The controls of a container.</summary>
    public partial class ViewComponentCollection : ViewControlCollection
    {
        public bool Remove(ViewComponent component) { return base.Remove(component as ViewControl); }
    }

    /// <summary>A container of controls (nested to any depth).</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class ViewContainerBase : ViewControl
    {
        public ViewContainerBase() { Items = new ViewComponentCollection(); }

        [XmlElement("StringField", typeof(ViewStringField))]
        [XmlElement("MultiLineStringField", typeof(ViewMultiLineStringField))]
        [XmlElement("ComboboxField", typeof(ViewComboboxField))]
        [XmlElement("DateTimeField", typeof(ViewDateTimeField))]
        [XmlElement("AmountField", typeof(ViewAmountField))]
        [XmlElement("IntegerField", typeof(ViewIntegerField))]
        [XmlElement("QuantityField", typeof(ViewQuantityField))]
        [XmlElement("RateField", typeof(ViewRateField))]
        [XmlElement("CheckboxField", typeof(ViewCheckboxField))]
        [XmlElement("RadioField", typeof(ViewRadioField))]
        [XmlElement("RichTextField", typeof(ViewRichTextField))]
        [XmlElement("ButtonField", typeof(ViewButtonField))]
        [XmlElement("SectionContainer", typeof(ViewSectionContainer))]
        [XmlElement("AttachmentContainer", typeof(ViewAttachmentContainer))]
        [XmlElement("ChainedComboboxContainer", typeof(ChainedComboboxContainer))]
        [XmlElement("GridContainer", typeof(ViewGridContainer))]
        [XmlElement("FormContainer", typeof(ViewFormContainer))]
        [XmlElement("ColumnContainer", typeof(ViewColumnContainer))]
        [XmlElement("DivisionContainer", typeof(ViewDivisionContainer))]
        [XmlElement("LabelField", typeof(ViewLabelField))]
        [XmlElement("ControllerReference", typeof(ControllerReference))]
        [XmlElement("ColumnSelectorField", typeof(ViewColumnSelectorField))]
        public ViewComponentCollection Items { get; set; }

        public override T Find<T>(string name)
        {
            T self = base.Find<T>(name);
            if (self != null)
                return self;
            foreach (ViewControl item in Items)
            {
                T found = item.Find<T>(name);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    public partial class ViewSectionContainer { }

    /// <summary>Combo boxes whose lists hang on one another (a category and its sub-categories).</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class ChainedComboboxContainer : ViewContainerBase
    {
        [XmlAttribute] public string title { get; set; }
        [XmlAttribute] public bool collapsed { get; set; }
        [XmlIgnore] public bool collapsedSpecified { get; set; }
        [XmlAttribute] public bool collapsible { get; set; }
        [XmlIgnore] public bool collapsibleSpecified { get; set; }
        [XmlAttribute] public bool editable { get; set; }
        [XmlIgnore] public bool editableSpecified { get; set; }
        [XmlAttribute] public bool disabled { get; set; }
        [XmlIgnore] public bool disabledSpecified { get; set; }
        [XmlAttribute] public bool border { get; set; }
        [XmlIgnore] public bool borderSpecified { get; set; }
    }

    /// <summary>A column of a grid drawn by another renderer than text.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class ViewGridColumn
    {
        [XmlAttribute] public string fieldName { get; set; }
        [XmlAttribute] public bool editable { get; set; }
        [XmlIgnore] public bool editableSpecified { get; set; }
        [XmlAttribute] public KS_CONTROL_TYPES renderer { get; set; }
    }

    public partial class ViewGridContainer
    {
        [XmlElement("GridColumn")]
        public List<ViewGridColumn> GridColumnRenderer
        {
            get { return columns ?? (columns = new List<ViewGridColumn>()); }
            set { columns = value; }
        }

        private List<ViewGridColumn> columns;

        public bool ShouldSerializeGridColumnRenderer() { return columns != null && columns.Count > 0; }
    }

    /// <summary>The part of a context screen that selects rows: its grid.</summary>
    public class ViewSelector
    {
        public ViewControl Item { get; set; }
    }

    /// <summary>A context screen's controls as a component: its grid (Selector) and its selection pane (_Selection).</summary>
    public partial class ViewContextScreen : ViewComponent
    {
        public ViewSelector Selector { get { return new ViewSelector { Item = this.OfType<ViewGridContainer>().FirstOrDefault() }; } }

        public ViewSelection _Selection { get { return Selection; } set { Selection = value; } }
    }

    // ---- value lists ---------------------------------------------------------------------------------

    /// <summary>One choice of a list: the text shown (Name) and the value kept (Value).</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class Item
    {
        public Item() { }

        public Item(string name, string value)
        {
            Name = name;
            Value = value;
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("value")]
        public string Value { get; set; }
    }

    /// <summary>A list of choices, in order.</summary>
    public class LIST : List<Item>
    {
        public void AddItem(string name, string value)
        {
            Add(new Item(name, value));
        }
    }

    /// <summary>The machine a form was opened for (none here: the stand-in has no agents).</summary>
    public partial class SelectedMachine
    {
        public decimal machineId { get; set; }
        public string machineName { get; set; }
    }

    /// <summary>A key of a view's row kept for the user's later paging or selection.</summary>
    public class ContextRow
    {
        public string Key { get; set; }
    }

    // ---- the request and response of a plug-in dialog -----------------------------------------------

    /// <summary>
    /// What a plug-in dialog gets: the command (its opening, a controller pressed, a save), the controller's name
    /// (activeController), the list it was opened from (activeObjectName), an argument, the marked rows, the
    /// interactive input the opener handed on, the posted record of the form (DataObject) and a pre-controller's answer.
    /// </summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class Request
    {
        public Request()
        {
            MarkedObjects = new MarkedObjectCollection();
            InteractiveInput = new InteractiveObjects();
        }

        [XmlAttribute] public KS_REQUEST_ACTION_CMD_TYPES commandType { get; set; }
        [XmlAttribute] public string activeController { get; set; }
        [XmlAttribute] public string activeObjectName { get; set; }
        [XmlAttribute] public string argument { get; set; }

        [XmlElement("MarkedObject")]
        public MarkedObjectCollection MarkedObjects { get; set; }

        [XmlElement("InteractiveObject")]
        public InteractiveObjects InteractiveInput { get; set; }

        /// <summary>The form's record as the user left it.</summary>
        public DataObject DataObject { get; set; }

        public PreController PreController { get; set; }
    }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    [XmlRoot("InteractionDialogRequest", Namespace = InteractionNamespace.Uri)]
    public class InteractionDialogRequest : Request
    {
        public string ToXml()
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(InteractionDialogRequest)).Serialize(writer, this);
                return writer.ToString();
            }
        }

        public static InteractionDialogRequest Read(string xml)
        {
            using (var reader = new StringReader(xml))
                return (InteractionDialogRequest)new XmlSerializer(typeof(InteractionDialogRequest)).Deserialize(reader);
        }
    }

    /// <summary>The form a plug-in dialog answers with: its meta-objects, its view and the marked rows it carries on.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class InteractiveInterface
    {
        public InteractiveInterface()
        {
            MarkedObjects = new MarkedObjectCollection();
            Items = new AbstractMetaObjectCollection();
        }

        [XmlAttribute] public string topLevelObjectName { get; set; }
        [XmlAttribute] public bool reconstructControlStructure { get; set; }

        [XmlElement("MarkedObject")]
        public MarkedObjectCollection MarkedObjects { get; set; }

        [XmlElement("MetaObject", typeof(MetaObjectType))]
        public AbstractMetaObjectCollection Items { get; set; }

        public ViewContainerBase View { get; set; }
    }

    public partial class Response
    {
        /// <summary>The response code, under the plug-ins' name for it.</summary>
        [XmlIgnore]
        public KS_RESPONSE_CODES responseCode { get { return code; } set { code = value; } }

        /// <summary>The message, under the plug-ins' name for it.</summary>
        [XmlIgnore]
        public string responseMessage { get { return message; } set { message = value; } }

        [XmlAttribute] public string id { get; set; }
        [XmlAttribute] public string activeAction { get; set; }
        [XmlAttribute] public string windowTitle { get; set; }
        [XmlAttribute] public string conduit { get; set; }
        [XmlAttribute] public string plugin { get; set; }
        [XmlAttribute] public string className { get; set; }
        [XmlAttribute] public string downloadFilePath { get; set; }
        [XmlAttribute] public bool reloadCurrentScreen { get; set; }
        [XmlIgnore] public bool reloadCurrentScreenSpecified { get; set; }

        public InteractiveInterface InteractiveInterface { get; set; }

        /// <summary>Values the plug-in hands back to the platform (and the page it goes on to).</summary>
        [XmlElement("InteractiveOutput")]
        public List<InteractiveObject> InteractiveOutput_
        {
            get { return output ?? (output = new List<InteractiveObject>()); }
            set { output = value; }
        }

        private List<InteractiveObject> output;

        public bool ShouldSerializeInteractiveOutput_() { return output != null && output.Count > 0; }
    }

    public partial class InteractiveObject
    {
        /// <summary>The value as an XML element (what the platform carries).</summary>
        [XmlIgnore]
        public XmlElement Any
        {
            get { return Value is string ? Wrap((string)Value) : Element; }
            set { Value = value; }
        }

        /// <summary>A text value as the element the XML serializer writes for a string.</summary>
        private static XmlElement Wrap(string text)
        {
            var document = new XmlDocument();
            using (XmlWriter writer = document.CreateNavigator().AppendChild())
                new XmlSerializer(typeof(string)).Serialize(writer, text);
            return document.DocumentElement;
        }
    }

    public partial class FieldValue
    {
        [XmlAttribute]
        public bool enabled { get; set; }

        public bool ShouldSerializeenabled() { return enabled; }
    }

    public partial class DataRecord
    {
        public DataField GetDataField(string name) { return Find(name); }
    }

    public partial class DataRequest
    {
        /// <summary>The view the request reads (the view engine's name of it).</summary>
        [XmlAttribute]
        public string viewName { get; set; }

        /// <summary>The filters, as an array.</summary>
        [XmlIgnore]
        public FilterSpecification[] _FilterSpecification
        {
            get { return FilterSpecification.ToArray(); }
            set
            {
                FilterSpecification.Clear();
                if (value != null)
                    FilterSpecification.AddRange(value);
            }
        }
    }

    public partial class FilterSpecification
    {
        [XmlIgnore]
        public string[] _Value { get { return Value.ToArray(); } }
    }
}

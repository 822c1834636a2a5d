// Stand-in for the platform's interaction metadata (Pridavex.Model.Interaction and
// Pridavex.AppFoundation.Presentation): the meta-objects that describe a screen's fields (of the field types
// in InteractionModel.cs) and controllers, the response a screen returns, and the Endpoint base of
// presentation-side plug-ins.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Pridavex.Model.Interaction
{
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class Controller
    {
        public Controller() { enabled = true; }

        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute]
        public bool enabled { get; set; }
    }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class InteractionController : Controller { }

    /// <summary>A field of a meta-object; IsValid checks a value against it (a required field needs a non-blank value).</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class Field : MetaComponent
    {
        [XmlAttribute]
        public bool required { get; set; }

        [XmlAttribute]
        public int maxLength { get; set; }

        [XmlIgnore]
        public bool maxLengthSpecified { get; set; }

        [XmlAttribute]
        public string caption { get; set; }

        [XmlAttribute]
        public string dbColumn { get; set; }

        [XmlAttribute]
        public bool visible
        {
            get { return isVisible; }
            set { isVisible = value; visibleSpecified = true; }
        }

        private bool isVisible;

        [XmlIgnore]
        public bool visibleSpecified { get; set; }

        public virtual bool IsValid(ref DataField dataField)
        {
            string value = dataField == null ? null : dataField.Value;
            if (required && string.IsNullOrWhiteSpace(value))
                return false;
            return maxLength <= 0 || value == null || value.Length <= maxLength;
        }
    }

    /// <summary>The description of a screen's object: its fields (Items) and its controllers (Items1).</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class MetaObjectType : AbstractMetaObject
    {
        public MetaObjectType()
        {
            Items = new MetaComponentCollection();
            Items1 = new List<Controller>();
            FilterSpecification = new FilterSpecificationCollection();
        }

        [XmlElement("Field", typeof(Field))]
        [XmlElement("StringField", typeof(StringField))]
        [XmlElement("KeyField", typeof(KeyField))]
        [XmlElement("NumberField", typeof(NumberField))]
        [XmlElement("BooleanField", typeof(BooleanField))]
        [XmlElement("DateTimeField", typeof(DateTimeField))]
        [XmlElement("ConstrainedStringField", typeof(ConstrainedStringField))]
        [XmlElement("MultiValueConstrainedStringField", typeof(MultiValueConstrainedStringField))]
        public MetaComponentCollection Items { get; set; }

        [XmlElement("Controller", typeof(Controller))]
        [XmlElement("InteractionController", typeof(InteractionController))]
        public List<Controller> Items1 { get; set; }

        /// <summary>The filters the object's list opens with.</summary>
        [XmlElement("FilterSpecification")]
        public FilterSpecificationCollection FilterSpecification { get; set; }

        /// <summary>The field of that name, else the controller of that name, else null (its members are reached by name).</summary>
        public dynamic Find(string itemName)
        {
            return (object)Items.FirstOrDefault(f => f.name == itemName) ?? Items1.FirstOrDefault(c => c.name == itemName);
        }

        public T Find<T>(string itemName) where T : class
        {
            return Find(itemName) as T;
        }
    }

    /// <summary>What a screen or dialog returns to the platform: its response code, whether the dialog ends,
    /// whether its data goes back (updateData), a message.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class Response
    {
        [XmlIgnore]
        public KS_RESPONSE_CODES code { get; set; }

        [XmlAttribute("responseCode")]
        public string responseCodeName
        {
            get { return EnumNames.Canonical(code); }
            set { code = (KS_RESPONSE_CODES)System.Enum.Parse(typeof(KS_RESPONSE_CODES), value, true); }
        }

        [XmlAttribute]
        public bool endDialog { get; set; }

        [XmlAttribute]
        public bool updateData { get; set; }

        [XmlAttribute]
        public string message { get; set; }

        [XmlAttribute]
        public bool isDirty { get; set; }

        [XmlIgnore]
        public bool isDirtySpecified { get; set; }
    }
}

namespace Pridavex.AppFoundation.Presentation
{
    /// <summary>A presentation-side endpoint: a message target whose errors go back on its response.</summary>
    public class Endpoint : Hermes.TransactionPluginBase { }
}

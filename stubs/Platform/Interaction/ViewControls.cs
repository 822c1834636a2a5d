// Stand-in for the platform's view controls (Pridavex.Model.Interaction), the ones the ticket screens (003) and
// the desk configuration dialogs (014) reach: a context screen's controls (ViewContextScreen, with the
// selection pane that shows the marked row's detail and notes), a dialog's (ViewFormContainer, with its
// controller references such as "save"), a grid and its reload interval, buttons, combo boxes, check boxes.
// A page's Controls is the screen's or the dialog's container; the host fills it from the definition's View.
using System.Linq;
using System.Xml.Serialization;

namespace Pridavex.Model.Interaction
{
    /// <summary>A control that can be disabled.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class ViewInputField : ViewControl
    {
        [XmlAttribute]
        public bool disabled { get; set; }
    }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class ViewComboboxField : ViewField { }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class ViewCheckboxField : ViewField { }

    /// <summary>A dialog's reference to one of its controllers (its save button, ...).</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class ViewControllerReference : ViewControl
    {
        [XmlAttribute]
        public bool hidden { get; set; }
    }

    /// <summary>A button: the controller it runs.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class ViewButtonField : ViewInputField
    {
        public ViewButtonField() { ControllerReference = new ViewControllerReference(); }

        public ViewControllerReference ControllerReference { get; set; }
    }

    /// <summary>A grid: reloadInterval is in seconds.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class ViewGridContainer : ViewControl
    {
        [XmlAttribute]
        public int reloadInterval { get; set; }
    }

    /// <summary>The pane of a context screen that shows the marked row (its detail and notes).</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class ViewSelection : ViewControl
    {
        /// <summary>The pane's tabs (null: it has none).</summary>
        [XmlElement("TabstripContainer")]
        public ViewTabstripContainer Tabstrip { get; set; }
    }

    /// <summary>A context screen's controls; Selection is its selection pane (null: the screen has none).</summary>
    public partial class ViewContextScreen : ViewControlCollection
    {
        public ViewSelection Selection
        {
            get { return this.OfType<ViewSelection>().FirstOrDefault(); }
            set
            {
                RemoveAll(c => c is ViewSelection);
                if (value != null)
                    Add(value);
            }
        }
    }

    /// <summary>A dialog's controls, or a form of them in its view (a section is one); ControllerReference its controller
    /// references, by name. A dialog page's controls read as one with the cast.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class ViewFormContainer : ViewContainer
    {
        public static explicit operator ViewFormContainer(ViewControlCollection controls)
        {
            var items = controls as ViewComponentCollection;
            if (items == null)
                throw new System.InvalidCastException();
            return new ViewFormContainer { Items = items };
        }

        [XmlIgnore]
        public ControllerReferenceCollection ControllerReference
        {
            get { return new ControllerReferenceCollection(Items); }
            set
            {
                Items.RemoveAll(c => c is ViewControllerReference);
                if (value != null)
                    Items.AddRange(value);
            }
        }
    }
}

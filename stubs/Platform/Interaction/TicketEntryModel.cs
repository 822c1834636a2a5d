// Stand-in for the parts of the platform's interaction model (Pridavex.Model.Interaction) that 009's ticket entry
// form uses: its containers (a form, columns, divisions, composite fields, attachments), label and status fields,
// controller references and their collections, the selection requirements of an action, the machine a form was
// opened for, a field's click configuration and what a plug-in's interactive interface carries (its root control,
// data island and update flags).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Pridavex.Model.Interaction
{
    /// <summary>A machine or machine group a form was opened for: its id and name.</summary>
    public class MachineRefItem
    {
        public decimal id { get; set; }
        public string @ref { get; set; }
    }

    public partial class SelectedMachine
    {
        public MachineRefItem Machine { get; set; }
        public MachineRefItem MachineGroup { get; set; }
    }

    public partial class Field
    {
        [XmlIgnore] public bool filterableSpecified { get; set; }
    }

    /// <summary>A field showing a status (a machine's), with what a click on it opens.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class StatusField : Field
    {
        public MetaClickConfiguration ClickConfiguration { get; set; }
    }

    public partial class InteractionController
    {
        [XmlAttribute] public string argument { get; set; }
    }

    /// <summary>How many marked rows an action needs at least.</summary>
    public static class ControllerMinSelectionRequirement
    {
        public const int None = 0;
        public const int One = 1;
    }

    /// <summary>How many marked rows an action takes at most (0: no limit).</summary>
    public static class ControllerMaxSelectionRequirement
    {
        public const int None = 0;
        public const int UnlimitedValues = 0;
        public const int One = 1;
    }

    public partial class ControllerReference
    {
        /// <summary>The platform function the referenced controller needs (the role's function rights).</summary>
        [XmlAttribute] public string funcListID { get; set; }
    }

    /// <summary>The controller references of a form or grid. Taken from a form, it writes through to the form.</summary>
    public class ControllerReferenceCollection : List<ViewControllerReference>
    {
        private readonly ViewComponentCollection owner;

        public ControllerReferenceCollection() { }

        internal ControllerReferenceCollection(ViewComponentCollection owner)
        {
            this.owner = owner;
            base.AddRange(owner.OfType<ViewControllerReference>());
        }

        public new void Add(ViewControllerReference reference)
        {
            base.Add(reference);
            if (owner != null)
                owner.Add(reference);
        }

        /// <summary>Takes the controller of that name off.</summary>
        public void Remove(string name)
        {
            RemoveAll(c => string.Equals(c.name, name, System.StringComparison.OrdinalIgnoreCase));
            if (owner != null)
                owner.RemoveAll(c => c is ViewControllerReference && string.Equals(c.name, name, System.StringComparison.OrdinalIgnoreCase));
        }

        public new void RemoveAt(int index)
        {
            ViewControllerReference reference = this[index];
            base.RemoveAt(index);
            if (owner != null)
                owner.Remove(reference);
        }

        public new void Clear()
        {
            base.Clear();
            if (owner != null)
                owner.RemoveAll(c => c is ViewControllerReference);
        }
    }

    public partial class ViewComponentCollection
    {
        public bool Contains(ViewComponent component) { return base.Contains(component as ViewControl); }
    }

    /// <summary>A container of controls (a section, a column).</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class ViewContainer : ViewContainerBase { }

    public partial class ViewDivisionContainer
    {
        [XmlAttribute] public bool collapsed { get; set; }
        [XmlIgnore] public bool collapsedSpecified { get; set; }
        [XmlIgnore] public bool collapsibleSpecified { get; set; }

        public override T Find<T>(string name)
        {
            return base.Find<T>(name) ?? Column.Select(c => c.Find<T>(name)).FirstOrDefault(f => f != null);
        }
    }

    /// <summary>Fields shown as one (an address).</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class ViewCompositeField : ViewContainerBase { }

    public partial class ViewStringField
    {
        [XmlAttribute] public string xtype { get; set; }
        [XmlAttribute] public string extensionConfiguration { get; set; }
    }

    public partial class ViewTabstripContainerTab
    {
        [XmlAttribute] public bool isSelected { get; set; }
        [XmlIgnore] public bool isSelectedSpecified { get; set; }
    }

    public partial class ViewGridColumn
    {
        [XmlAttribute] public bool disabled { get; set; }
        [XmlIgnore] public bool disabledSpecified { get; set; }
    }

    public partial class ViewGridContainer
    {
        private ControllerReferenceCollection references;

        [XmlElement("ControllerReference")]
        public ControllerReferenceCollection ControllerReference
        {
            get { return references ?? (references = new ControllerReferenceCollection()); }
            set { references = value; }
        }

        [XmlAttribute] public bool inlineEditor { get; set; }
    }

    /// <summary>The root control of a plug-in's interface.</summary>
    public class InteractiveRootControl
    {
        public ViewComponent Item { get; set; }
    }

    public partial class InteractiveInterface
    {
        private readonly InteractiveRootControl root = new InteractiveRootControl();

        [XmlIgnore] public InteractiveRootControl RootControl { get { return root; } }

        /// <summary>The root control as written (a container of the form's controls).</summary>
        [XmlElement("RootControl")]
        public ViewContainerBase RootControlView
        {
            get
            {
                var container = root.Item as ViewContainerBase;
                return container == null ? null : new ViewContainerBase { name = container.name, Items = container.Items };
            }
            set { root.Item = value; }
        }

        /// <summary>The form's data (its record), as the plug-in filled it.</summary>
        public DataObject DataObject { get; set; }

        [XmlAttribute] public bool verboseUpdates { get; set; }
        [XmlIgnore] public bool verboseUpdatesSpecified { get; set; }
        [XmlAttribute] public bool includeModel { get; set; }
        [XmlIgnore] public bool includeModelSpecified { get; set; }
    }

    public partial class DataField
    {
        protected override string ComponentName { get { return name; } }
    }

    public partial class DataObject : DataComponent
    {
        protected override string ComponentName { get { return name; } }
    }
}

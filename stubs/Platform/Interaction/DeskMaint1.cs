// Stand-in for the parts of the platform's interaction model (Pridavex.Model.Interaction) and shared model
// (Pridavex.Model.Shared) that 009's desk maintenance dialogs use: a tree node (the category tree a category
// dialog keeps between requests, the prompt its sub-category buttons ask before they run), a row's record status.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Pridavex.Model.Interaction
{
    /// <summary>A node of a tree: its id, caption and description, its child nodes; the root keeps the tree's depth and a path.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class TreeNode
    {
        public TreeNode() { TreeNodes = new List<TreeNode>(); }

        [XmlAttribute] public string id { get; set; }
        [XmlAttribute] public string caption { get; set; }
        [XmlAttribute] public string description { get; set; }
        [XmlAttribute] public int TreeNodeDepthLevel { get; set; }
        [XmlAttribute] public string FolderPath { get; set; }

        [XmlElement("TreeNode")]
        public List<TreeNode> TreeNodes { get; set; }
    }
}

namespace Pridavex.Model.Shared
{
    /// <summary>A row's status (kasadmin tables' status column).</summary>
    public enum RecordStatus : short { Inactive = 0, Active = 1, Deleted = 2 }
}

namespace Pridavex.Model.Interaction
{
    using System.Linq;

    public enum KS_CAPTION_POSITION { left = 0, top = 1, right = 2 }

    public enum KS_ACTION_BEHAVIORS { server = 0, client = 1 }

    public enum ViewLabelFieldBorderStyle { normal = 0, none = 1 }

    public enum ViewLabelFieldFontWeight { normal = 0, bold = 1 }

    /// <summary>A column of controls (of a division).</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class ViewColumnContainer : ViewContainerBase { }

    /// <summary>A division: a row of columns, named by containerName.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class ViewDivisionContainer : ViewContainerBase
    {
        public ViewDivisionContainer() { Column = new List<ViewColumnContainer>(); }

        [XmlIgnore] public string containerName { get { return name; } set { name = value; } }
        [XmlAttribute] public bool border { get; set; }
        [XmlAttribute] public bool collapsible { get; set; }
        [XmlAttribute] public KS_CAPTION_POSITION labelPosition { get; set; }

        [XmlElement("Column")]
        public List<ViewColumnContainer> Column { get; set; }
    }

    /// <summary>A label: a fixed text, or the field's value when dynamic.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class ViewLabelField : ViewControl
    {
        [XmlAttribute] public string staticText { get; set; }
        [XmlAttribute] public bool dynamic { get; set; }
        [XmlAttribute] public ViewLabelFieldBorderStyle borderStyle { get; set; }
        [XmlAttribute] public ViewLabelFieldFontWeight fontWeight { get; set; }
    }

    /// <summary>A frame showing a page of that URL.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class ViewIFrameField : ViewControl
    {
        [XmlAttribute] public string staticUrl { get; set; }
    }

    /// <summary>A picker of several values of a multi-value field (the chosen ones are the field's values).</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class ViewColumnSelectorField : ViewField { }

    /// <summary>A controller reference of a field (the controller its change runs).</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class ControllerReference : ViewControllerReference { }

    /// <summary>A yes/no question asked before the controller runs.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class PreControllerYesNo
    {
        [XmlAttribute] public string title { get; set; }
        [XmlAttribute] public string text { get; set; }
    }

    public partial class ViewComboboxField
    {
        [XmlElement] public ControllerReference ControllerReference { get; set; }
    }

    public partial class ViewButtonField
    {
        /// <summary>The button's field: its name.</summary>
        [XmlIgnore] public string fieldName { get { return name; } set { name = value; } }
    }

    public partial class ViewControllerReference
    {
        [XmlAttribute] public string funcListID { get; set; }
    }

    public partial class ViewFormContainer
    {
        /// <summary>Whether the user may edit the controls.</summary>
        [XmlIgnore] public bool editable { get; set; }
    }

    public partial class InteractionRequest
    {
        /// <summary>A pre-controller's answer (the text a prompt asked for, as its input).</summary>
        public PreController PreController { get; set; }
    }

    public partial class InteractionController
    {
        [XmlAttribute] public KS_ACTION_BEHAVIORS behavior { get; set; }
        [XmlAttribute] public ControllerHost host { get; set; }
    }

    public partial class Field
    {
        /// <summary>Whether required was set.</summary>
        [XmlIgnore] public bool requiredSpecified { get; set; }
    }

    public partial class MarkedObjectCollection
    {
        /// <summary>The marked objects as items: the object's name, its marked ids joined by commas.</summary>
        public static implicit operator Item[](MarkedObjectCollection marked)
        {
            return marked == null ? null : marked.Select(m => new Item(m.objectName, m.ID == null ? "" : string.Join(",", m.ID.Cast<string>()))).ToArray();
        }

        /// <summary>The marked objects as text: name=ids of each, joined by semicolons.</summary>
        public static implicit operator string(MarkedObjectCollection marked)
        {
            return marked == null ? null : string.Join(";", ((Item[])marked).Select(i => i.Name + "=" + i.Value));
        }
    }
}

// Stand-in for more of the platform's interaction model (Pridavex.Model.Interaction), as the report settings
// dialogs use it: the multi-value constrained field of a meta-object (a list the user picks several values
// from), the tabstrip view control with its tabs, the message a dialog writes on one field of its record,
// and the number reading of a record's field.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Pridavex.Model.Interaction
{
    /// <summary>A constrained field that takes several of its valid values (one DataField value each).</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class MultiValueConstrainedStringField : ConstrainedStringField { }

    /// <summary>A tab of a tabstrip: its controls.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public partial class ViewTabstripContainerTab : ViewContainerBase
    {
        [XmlAttribute]
        public string title { get; set; }
    }

    /// <summary>A tabstrip: its tabs and the one shown.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class ViewTabstripContainer : ViewControl
    {
        public ViewTabstripContainer() { Tabs = new List<ViewTabstripContainerTab>(); }

        [XmlAttribute]
        public string activeTab { get; set; }

        [XmlElement("Tab")]
        public List<ViewTabstripContainerTab> Tabs { get; set; }

        /// <summary>Shows the tab of that name; a name the tabstrip lacks is an error.</summary>
        public void SetActiveTab(string tabName)
        {
            if (!Tabs.Any(t => t.name == tabName))
                throw new ArgumentException(string.Format("Tabstrip {0} has no tab {1}.", name, tabName));
            activeTab = tabName;
        }
    }

    public partial class DataField
    {
        /// <summary>The message the dialog shows on this field (a value it refused).</summary>
        [XmlAttribute]
        public string validationMessage { get; set; }
    }
}

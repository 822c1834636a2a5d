// Stand-in for more of the platform's view definition model (Pridavex.Model.ViewDefinition), as the web grid
// (008's DataObjectGridView) reads a view: whether a field's width is declared, whether a field is a dimension
// (the grid leaves those out), and a status field's image per value (<StatusType value="Y" image="closed"/>).
using System.Xml.Serialization;
using Pridavex.Model.Interaction;

namespace Pridavex.Model.ViewDefinition
{
    public partial class Field
    {
        [XmlIgnore] public bool columnWidthSpecified { get; set; }
        [XmlAttribute] public bool dimensionable { get; set; }
    }

    public partial class StatusField
    {
        [XmlElement("StatusType")] public StatusType[] StatusType { get; set; }
    }

    /// <summary>The image (a name of the theme's images) a status field shows for a value.</summary>
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class StatusType
    {
        [XmlAttribute] public string value { get; set; }
        [XmlAttribute] public string image { get; set; }
    }
}

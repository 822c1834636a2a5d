// Stand-in for the platform's page summary of a view's result (Pridavex.Model.Interaction): its pages at a page
// size, each with the value its first row has in the sort field (what a pager lists to choose a page by).
using System.Xml.Serialization;

namespace Pridavex.Model.Interaction
{
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class PageSummary
    {
        [XmlElement("Page")] public Page[] _PAGE_ { get; set; }
    }

    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class Page
    {
        [XmlAttribute] public int pageNumber { get; set; }
        [XmlAttribute] public string sortFieldValue { get; set; }
    }
}

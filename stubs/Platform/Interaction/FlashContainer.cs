// Stand-in for the platform's embedded-editor control of a screen definition (<FlashContainer>): the
// variables (flashVars) the page hands the editor it embeds.
using System.Xml.Serialization;

namespace Pridavex.Model.Interaction
{
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class ViewFlashContainer : ViewControl
    {
        [XmlAttribute]
        public string flashVars { get; set; }
    }
}

// Stand-in for the platform's upload control of a dialog (Pridavex.Model.Interaction.ViewAttachmentContainer):
// where an uploaded file goes, the file types it takes and the controller run once a file is uploaded.
using System.Xml.Serialization;

namespace Pridavex.Model.Interaction
{
    [XmlType(Namespace = InteractionNamespace.Uri)]
    public class ViewAttachmentContainer : ViewContainerBase
    {
        public ViewAttachmentContainer() { ControllerReference = new ViewControllerReference(); }

        [XmlAttribute] public string objectName { get; set; }
        [XmlAttribute] public string containerName { get; set; }
        [XmlAttribute] public string uploadPath { get; set; }
        [XmlAttribute] public string allowedExtensions { get; set; }
        [XmlAttribute] public string title { get; set; }

        public ViewControllerReference ControllerReference { get; set; }
    }
}

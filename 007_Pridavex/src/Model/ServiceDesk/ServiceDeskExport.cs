/*
 * Defines XML-serializable shapes for a service desk export package and for the settings of an
 * export or import request. ServiceDeskExport groups a script export, a policy export, a service
 * desk definition and a list of incidents under one root element. Each child is written in its own
 * XML namespace, so the schemas for those parts can be reused. ExportDetail and ImportDetail hold
 * no logic; they are plain public fields that XmlSerializer reads and writes.
 */
using System.Xml.Serialization;

namespace Pridavex.Model.ServiceDesk
{

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2009/04/ServiceDesk/Export")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pridavex.com/vsa/2009/04/ServiceDesk/Export", IsNullable=false)]
    public class ServiceDeskExport {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.pridavex.com/vsa/2008/12/Scripting")]
        public Pridavex.Model.Interaction.ScriptExport ScriptExport;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskPolicy.xsd")]
        public SDPolicyExport ServiceDeskPolicyExport;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
        public ServiceDeskDefinition ServiceDeskDefinition;
        
        /// <summary>
        /// Each array entry is written as a repeated Incident element directly under the root, with
        /// no wrapping element; a null array writes no Incident elements.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Incident", Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
        public Incident[] Incident;
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2009/04/ServiceDesk/Export")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pridavex.com/vsa/2009/04/ServiceDesk/Export", IsNullable=false)]
    public class ExportDetail {
        
        public string Url;
        
        public string FileName;
        
        /// <summary>
        /// Each entry becomes a separate TicketID element rather than a wrapped list, so the
        /// element name differs from the field name.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("TicketID")]
        public string[] TicketIDs;
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2009/04/ServiceDesk/Export")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pridavex.com/vsa/2009/04/ServiceDesk/Export", IsNullable=false)]
    public class ImportDetail {
        
        public string FileName;
        
        /// <summary>
        /// This is a non-nullable bool, so an import document that omits the element deserializes
        /// with Overwrite set to false.
        /// </summary>
        public bool Overwrite;
    }
}

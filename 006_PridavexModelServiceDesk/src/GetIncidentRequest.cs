namespace Pridavex.Model.ServiceDesk {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("IncidentRequest", Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd", IsNullable=false)]
    public class GetIncidentRequest {
        
        private string incidentNumberField;
        
        private decimal incidentIdField;
        
        private bool incidentIdFieldSpecified;
        
        private bool includeNotesField;
        
        private bool includeNotesFieldSpecified;
        
        private bool includeDefinitionField;
        
        private bool includeDefinitionFieldSpecified;
        
        private bool includeAttachmentsField;
        
        private bool includeAttachmentsFieldSpecified;
        
        public string IncidentNumber {
            get {
                return this.incidentNumberField;
            }
            set {
                this.incidentNumberField = value;
            }
        }
        
        public decimal IncidentId {
            get {
                return this.incidentIdField;
            }
            set {
                this.incidentIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncidentIdSpecified {
            get {
                return this.incidentIdFieldSpecified;
            }
            set {
                this.incidentIdFieldSpecified = value;
            }
        }
        
        public bool IncludeNotes {
            get {
                return this.includeNotesField;
            }
            set {
                this.includeNotesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeNotesSpecified {
            get {
                return this.includeNotesFieldSpecified;
            }
            set {
                this.includeNotesFieldSpecified = value;
            }
        }
        
        public bool IncludeDefinition {
            get {
                return this.includeDefinitionField;
            }
            set {
                this.includeDefinitionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeDefinitionSpecified {
            get {
                return this.includeDefinitionFieldSpecified;
            }
            set {
                this.includeDefinitionFieldSpecified = value;
            }
        }
        
        public bool IncludeAttachments {
            get {
                return this.includeAttachmentsField;
            }
            set {
                this.includeAttachmentsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeAttachmentsSpecified {
            get {
                return this.includeAttachmentsFieldSpecified;
            }
            set {
                this.includeAttachmentsFieldSpecified = value;
            }
        }
    }
}

namespace Pridavex.Model.ServiceDesk {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/SDMessageTemplate.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/SDMessageTemplate.xsd", IsNullable=false)]
    public class SDMessageTemplates {
        
        private SDMessageTemplate[] messageTemplateField;
        
        [System.Xml.Serialization.XmlElementAttribute("MessageTemplate")]
        public SDMessageTemplate[] MessageTemplate {
            get {
                return this.messageTemplateField;
            }
            set {
                this.messageTemplateField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/SDMessageTemplate.xsd")]
    public class SDMessageTemplate {
        
        private string iDField;
        
        private string descriptionField;
        
        private string msgFromField;
        
        private string msgToField;
        
        private string subjectField;
        
        private string bodyField;
        
        private System.Xml.XmlElement htmlBodyField;
        
        public string ID {
            get {
                return this.iDField;
            }
            set {
                this.iDField = value;
            }
        }
        
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        public string MsgFrom {
            get {
                return this.msgFromField;
            }
            set {
                this.msgFromField = value;
            }
        }
        
        public string MsgTo {
            get {
                return this.msgToField;
            }
            set {
                this.msgToField = value;
            }
        }
        
        public string Subject {
            get {
                return this.subjectField;
            }
            set {
                this.subjectField = value;
            }
        }
        
        public string Body {
            get {
                return this.bodyField;
            }
            set {
                this.bodyField = value;
            }
        }
        
        public System.Xml.XmlElement HtmlBody {
            get {
                return this.htmlBodyField;
            }
            set {
                this.htmlBodyField = value;
            }
        }
    }
}

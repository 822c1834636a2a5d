namespace Pridavex.Model.ServiceDesk {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskPolicy.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskPolicy.xsd", IsNullable=false)]
    public class SDPolicyExport {
        
        private SDVariable[] sDVariablesField;
        
        private ServiceDeskPolicy[] serviceDeskPoliciesField;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("SDVariable", IsNullable=false)]
        public SDVariable[] SDVariables {
            get {
                return this.sDVariablesField;
            }
            set {
                this.sDVariablesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("ServiceDeskPolicy", IsNullable=false)]
        public ServiceDeskPolicy[] ServiceDeskPolicies {
            get {
                return this.serviceDeskPoliciesField;
            }
            set {
                this.serviceDeskPoliciesField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskPolicy.xsd")]
    public class ServiceDeskPolicy {
        
        private string nameField;
        
        private string descriptionField;
        
        private string hoursCoveredRuleField;
        
        private bool contactByEmailField;
        
        private bool contactByPhoneField;
        
        private bool contactByIMField;
        
        private bool accessToKnowledgeBaseField;
        
        private bool timeMeasuredAgainstCoveredHoursField;
        
        private VariableAssoc[] sDVariablesField;
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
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
        
        public string HoursCoveredRule {
            get {
                return this.hoursCoveredRuleField;
            }
            set {
                this.hoursCoveredRuleField = value;
            }
        }
        
        public bool ContactByEmail {
            get {
                return this.contactByEmailField;
            }
            set {
                this.contactByEmailField = value;
            }
        }
        
        public bool ContactByPhone {
            get {
                return this.contactByPhoneField;
            }
            set {
                this.contactByPhoneField = value;
            }
        }
        
        public bool ContactByIM {
            get {
                return this.contactByIMField;
            }
            set {
                this.contactByIMField = value;
            }
        }
        
        public bool AccessToKnowledgeBase {
            get {
                return this.accessToKnowledgeBaseField;
            }
            set {
                this.accessToKnowledgeBaseField = value;
            }
        }
        
        public bool TimeMeasuredAgainstCoveredHours {
            get {
                return this.timeMeasuredAgainstCoveredHoursField;
            }
            set {
                this.timeMeasuredAgainstCoveredHoursField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Variable", IsNullable=false)]
        public VariableAssoc[] SDVariables {
            get {
                return this.sDVariablesField;
            }
            set {
                this.sDVariablesField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskPolicy.xsd")]
    public class SDVariable {
        
        private string refField;
        
        private string descriptionField;
        
        private string setField;
        
        private bool internalFlagField;
        
        private string valueField;
        
        public string Ref {
            get {
                return this.refField;
            }
            set {
                this.refField = value;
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
        
        public string Set {
            get {
                return this.setField;
            }
            set {
                this.setField = value;
            }
        }
        
        public bool InternalFlag {
            get {
                return this.internalFlagField;
            }
            set {
                this.internalFlagField = value;
            }
        }
        
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskPolicy.xsd")]
    public class VariableAssoc {
        
        private string keyField;
        
        private string codeField;
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string key {
            get {
                return this.keyField;
            }
            set {
                this.keyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}

namespace Pridavex.Model.ServiceDesk {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Participant))]
    public class RefItem {
        
        private string refField;
        
        private decimal idField;
        
        private string descriptionField;
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string @ref {
            get {
                return this.refField;
            }
            set {
                this.refField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    public class Participant : RefItem {
        
        private bool isPoolField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool isPool {
            get {
                return this.isPoolField;
            }
            set {
                this.isPoolField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    public class CategoryItem {
        
        private RefItem itemField;
        
        private RefItem[] subCategoryField;
        
        public RefItem Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("SubCategory")]
        public RefItem[] SubCategory {
            get {
                return this.subCategoryField;
            }
            set {
                this.subCategoryField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    public class StageItem {
        
        private RefItem itemField;
        
        private string initializationField;
        
        private string exitField;
        
        private TimedProcedure escalationField;
        
        private TimedProcedure goalField;
        
        private RefItem[] nextStageField;
        
        private TransitionType stageTypeField;
        
        public RefItem Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        public string Initialization {
            get {
                return this.initializationField;
            }
            set {
                this.initializationField = value;
            }
        }
        
        public string Exit {
            get {
                return this.exitField;
            }
            set {
                this.exitField = value;
            }
        }
        
        public TimedProcedure Escalation {
            get {
                return this.escalationField;
            }
            set {
                this.escalationField = value;
            }
        }
        
        public TimedProcedure Goal {
            get {
                return this.goalField;
            }
            set {
                this.goalField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("NextStage")]
        public RefItem[] NextStage {
            get {
                return this.nextStageField;
            }
            set {
                this.nextStageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public TransitionType stageType {
            get {
                return this.stageTypeField;
            }
            set {
                this.stageTypeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    public class TimedProcedure {
        
        private int timeField;
        
        private Pridavex.Model.TimeInterval unitField;
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int time {
            get {
                return this.timeField;
            }
            set {
                this.timeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public Pridavex.Model.TimeInterval unit {
            get {
                return this.unitField;
            }
            set {
                this.unitField = value;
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    public enum TransitionType {
        
        Begin,
        
        Opn,
        
        End,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    public enum ServiceDeskType {
        
        Incident,
        
        Change,
        
        Problem,
        
        Request,
        
        // The other spellings a desk list request uses.
        helpDesk = Incident,
        
        changeManagement = Change,
        
        problemManagement = Problem,
        
        // The desk types of desk creation: a change request desk and a work order desk.
        ChangeRequest = Change,
        
        WorkOrder = Request,
        
        // The ticket entry form's desk types (009) that have no other name: an employee incident desk and an
        // asset manager desk.
        EmployeeIncident,
        
        AssetManager,
    }
}

namespace Pridavex.Model.ServiceDesk {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(IncidentSummary2))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Incident))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CreateUpdateIncidentRequest))]
    public class IncidentSummary {
        
        private string serviceDeskNameField;
        
        private string incidentNumberField;
        
        private string summaryField;
        
        private string descriptionField;
        
        private string statusField;
        
        private string priorityField;
        
        private string resolutionField;
        
        private string stageField;
        
        private string severityField;
        
        private string categoryField;
        
        private string subCategoryField;
        
        private string policyField;
        
        private System.DateTime createDateTimeField;
        
        private bool createDateTimeFieldSpecified;
        
        private System.DateTime lastEditDateTimeField;
        
        private bool lastEditDateTimeFieldSpecified;
        
        private System.DateTime closeDateTimeField;
        
        private bool closeDateTimeFieldSpecified;
        
        private decimal orgIDField;
        
        private bool orgIDFieldSpecified;
        
        private string organizationNameField;
        
        private string organizationField;
        
        private string workOrderField;
        
        private string organizationStaffNameField;
        
        private string organizationStaffField;
        
        private string organizationStaffEmailField;
        
        private string machineField;
        
        private decimal machineGuidField;
        
        private bool machineGuidFieldSpecified;
        
        private string machineGroupField;
        
        private decimal machineGroupGuidField;
        
        private bool machineGroupGuidFieldSpecified;
        
        private string submitterField;
        
        private string submitterEmailField;
        
        private string submitterPhoneField;
        
        private SubmitterType submitterTypeField;
        
        private bool submitterTypeFieldSpecified;
        
        private bool isUnreadField;
        
        private bool isUnreadFieldSpecified;
        
        private decimal inventoryAssetIDField;
        
        private bool inventoryAssetIDFieldSpecified;
        
        private decimal idField;
        
        private bool idFieldSpecified;
        
        public string ServiceDeskName {
            get {
                return this.serviceDeskNameField;
            }
            set {
                this.serviceDeskNameField = value;
            }
        }
        
        public string IncidentNumber {
            get {
                return this.incidentNumberField;
            }
            set {
                this.incidentNumberField = value;
            }
        }
        
        public string Summary {
            get {
                return this.summaryField;
            }
            set {
                this.summaryField = value;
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
        
        public string Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        public string Priority {
            get {
                return this.priorityField;
            }
            set {
                this.priorityField = value;
            }
        }
        
        public string Resolution {
            get {
                return this.resolutionField;
            }
            set {
                this.resolutionField = value;
            }
        }
        
        public string Stage {
            get {
                return this.stageField;
            }
            set {
                this.stageField = value;
            }
        }
        
        public string Severity {
            get {
                return this.severityField;
            }
            set {
                this.severityField = value;
            }
        }
        
        public string Category {
            get {
                return this.categoryField;
            }
            set {
                this.categoryField = value;
            }
        }
        
        public string SubCategory {
            get {
                return this.subCategoryField;
            }
            set {
                this.subCategoryField = value;
            }
        }
        
        public string Policy {
            get {
                return this.policyField;
            }
            set {
                this.policyField = value;
            }
        }
        
        public System.DateTime CreateDateTime {
            get {
                return this.createDateTimeField;
            }
            set {
                this.createDateTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CreateDateTimeSpecified {
            get {
                return this.createDateTimeFieldSpecified;
            }
            set {
                this.createDateTimeFieldSpecified = value;
            }
        }
        
        public System.DateTime LastEditDateTime {
            get {
                return this.lastEditDateTimeField;
            }
            set {
                this.lastEditDateTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LastEditDateTimeSpecified {
            get {
                return this.lastEditDateTimeFieldSpecified;
            }
            set {
                this.lastEditDateTimeFieldSpecified = value;
            }
        }
        
        public System.DateTime CloseDateTime {
            get {
                return this.closeDateTimeField;
            }
            set {
                this.closeDateTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CloseDateTimeSpecified {
            get {
                return this.closeDateTimeFieldSpecified;
            }
            set {
                this.closeDateTimeFieldSpecified = value;
            }
        }
        
        public decimal OrgID {
            get {
                return this.orgIDField;
            }
            set {
                this.orgIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OrgIDSpecified {
            get {
                return this.orgIDFieldSpecified;
            }
            set {
                this.orgIDFieldSpecified = value;
            }
        }
        
        public string OrganizationName {
            get {
                return this.organizationNameField;
            }
            set {
                this.organizationNameField = value;
            }
        }
        
        public string Organization {
            get {
                return this.organizationField;
            }
            set {
                this.organizationField = value;
            }
        }
        
        public string WorkOrder {
            get {
                return this.workOrderField;
            }
            set {
                this.workOrderField = value;
            }
        }
        
        public string OrganizationStaffName {
            get {
                return this.organizationStaffNameField;
            }
            set {
                this.organizationStaffNameField = value;
            }
        }
        
        public string OrganizationStaff {
            get {
                return this.organizationStaffField;
            }
            set {
                this.organizationStaffField = value;
            }
        }
        
        public string OrganizationStaffEmail {
            get {
                return this.organizationStaffEmailField;
            }
            set {
                this.organizationStaffEmailField = value;
            }
        }
        
        public string Machine {
            get {
                return this.machineField;
            }
            set {
                this.machineField = value;
            }
        }
        
        public decimal MachineGuid {
            get {
                return this.machineGuidField;
            }
            set {
                this.machineGuidField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MachineGuidSpecified {
            get {
                return this.machineGuidFieldSpecified;
            }
            set {
                this.machineGuidFieldSpecified = value;
            }
        }
        
        public string MachineGroup {
            get {
                return this.machineGroupField;
            }
            set {
                this.machineGroupField = value;
            }
        }
        
        public decimal MachineGroupGuid {
            get {
                return this.machineGroupGuidField;
            }
            set {
                this.machineGroupGuidField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MachineGroupGuidSpecified {
            get {
                return this.machineGroupGuidFieldSpecified;
            }
            set {
                this.machineGroupGuidFieldSpecified = value;
            }
        }
        
        public string Submitter {
            get {
                return this.submitterField;
            }
            set {
                this.submitterField = value;
            }
        }
        
        public string SubmitterEmail {
            get {
                return this.submitterEmailField;
            }
            set {
                this.submitterEmailField = value;
            }
        }
        
        public string SubmitterPhone {
            get {
                return this.submitterPhoneField;
            }
            set {
                this.submitterPhoneField = value;
            }
        }
        
        public SubmitterType SubmitterType {
            get {
                return this.submitterTypeField;
            }
            set {
                this.submitterTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SubmitterTypeSpecified {
            get {
                return this.submitterTypeFieldSpecified;
            }
            set {
                this.submitterTypeFieldSpecified = value;
            }
        }
        
        public bool IsUnread {
            get {
                return this.isUnreadField;
            }
            set {
                this.isUnreadField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsUnreadSpecified {
            get {
                return this.isUnreadFieldSpecified;
            }
            set {
                this.isUnreadFieldSpecified = value;
            }
        }
        
        public decimal InventoryAssetID {
            get {
                return this.inventoryAssetIDField;
            }
            set {
                this.inventoryAssetIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InventoryAssetIDSpecified {
            get {
                return this.inventoryAssetIDFieldSpecified;
            }
            set {
                this.inventoryAssetIDFieldSpecified = value;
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
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool idSpecified {
            get {
                return this.idFieldSpecified;
            }
            set {
                this.idFieldSpecified = value;
            }
        }
    }
}

namespace Pridavex.Model.ServiceDesk {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("GetNoteResponse", Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd", IsNullable=false)]
    [XmlInclude(typeof(Pridavex.Model.ServiceDesk.WorkOrderNote))]
    public class Note {
        
        private string userField;
        
        private System.DateTime timestampField;
        
        private bool timestampFieldSpecified;
        
        private string textField;
        
        private bool hiddenField;
        
        private decimal hoursWorkedField;
        
        private bool hoursWorkedFieldSpecified;
        
        private bool suppressNotifyField;
        
        private bool suppressNotifyFieldSpecified;
        
        private int taskNumberField;
        
        private bool taskNumberFieldSpecified;
        
        private bool billableField;
        
        private bool billableFieldSpecified;
        
        private decimal overrideBillRateField;
        
        private bool overrideBillRateFieldSpecified;
        
        private System.DateTime dateStartedField;
        
        private bool dateStartedFieldSpecified;
        
        private bool systemFlagField;
        
        private decimal idField;
        
        private bool idFieldSpecified;
        
        private bool deleteField;
        
        private bool deleteFieldSpecified;
        
        private string sessionTimeIDField;
        
        public string User {
            get {
                return this.userField;
            }
            set {
                this.userField = value;
            }
        }
        
        public System.DateTime Timestamp {
            get {
                return this.timestampField;
            }
            set {
                this.timestampField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TimestampSpecified {
            get {
                return this.timestampFieldSpecified;
            }
            set {
                this.timestampFieldSpecified = value;
            }
        }
        
        public string Text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
            }
        }
        
        public bool Hidden {
            get {
                return this.hiddenField;
            }
            set {
                this.hiddenField = value;
            }
        }
        
        public decimal HoursWorked {
            get {
                return this.hoursWorkedField;
            }
            set {
                this.hoursWorkedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HoursWorkedSpecified {
            get {
                return this.hoursWorkedFieldSpecified;
            }
            set {
                this.hoursWorkedFieldSpecified = value;
            }
        }
        
        public bool SuppressNotify {
            get {
                return this.suppressNotifyField;
            }
            set {
                this.suppressNotifyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SuppressNotifySpecified {
            get {
                return this.suppressNotifyFieldSpecified;
            }
            set {
                this.suppressNotifyFieldSpecified = value;
            }
        }
        
        public int TaskNumber {
            get {
                return this.taskNumberField;
            }
            set {
                this.taskNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TaskNumberSpecified {
            get {
                return this.taskNumberFieldSpecified;
            }
            set {
                this.taskNumberFieldSpecified = value;
            }
        }
        
        public bool Billable {
            get {
                return this.billableField;
            }
            set {
                this.billableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BillableSpecified {
            get {
                return this.billableFieldSpecified;
            }
            set {
                this.billableFieldSpecified = value;
            }
        }
        
        public decimal OverrideBillRate {
            get {
                return this.overrideBillRateField;
            }
            set {
                this.overrideBillRateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OverrideBillRateSpecified {
            get {
                return this.overrideBillRateFieldSpecified;
            }
            set {
                this.overrideBillRateFieldSpecified = value;
            }
        }
        
        public System.DateTime DateStarted {
            get {
                return this.dateStartedField;
            }
            set {
                this.dateStartedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DateStartedSpecified {
            get {
                return this.dateStartedFieldSpecified;
            }
            set {
                this.dateStartedFieldSpecified = value;
            }
        }
        
        public bool SystemFlag {
            get {
                return this.systemFlagField;
            }
            set {
                this.systemFlagField = value;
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
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool delete {
            get {
                return this.deleteField;
            }
            set {
                this.deleteField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool deleteSpecified {
            get {
                return this.deleteFieldSpecified;
            }
            set {
                this.deleteFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sessionTimeID {
            get {
                return this.sessionTimeIDField;
            }
            set {
                this.sessionTimeIDField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    public class WorkOrderNote : Note {
        
        private decimal workOrderActivityIDField;
        
        private bool workOrderActivityIDFieldSpecified;
        
        private decimal activityTypeIDField;
        
        private bool activityTypeIDFieldSpecified;
        
        private decimal resourceTypeIDField;
        
        private bool resourceTypeIDFieldSpecified;
        
        private bool includeOnInvoiceField;
        
        private bool includeOnInvoiceFieldSpecified;
        
        public decimal WorkOrderActivityID {
            get {
                return this.workOrderActivityIDField;
            }
            set {
                this.workOrderActivityIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WorkOrderActivityIDSpecified {
            get {
                return this.workOrderActivityIDFieldSpecified;
            }
            set {
                this.workOrderActivityIDFieldSpecified = value;
            }
        }
        
        public decimal ActivityTypeID {
            get {
                return this.activityTypeIDField;
            }
            set {
                this.activityTypeIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ActivityTypeIDSpecified {
            get {
                return this.activityTypeIDFieldSpecified;
            }
            set {
                this.activityTypeIDFieldSpecified = value;
            }
        }
        
        public decimal ResourceTypeID {
            get {
                return this.resourceTypeIDField;
            }
            set {
                this.resourceTypeIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ResourceTypeIDSpecified {
            get {
                return this.resourceTypeIDFieldSpecified;
            }
            set {
                this.resourceTypeIDFieldSpecified = value;
            }
        }
        
        public bool IncludeOnInvoice {
            get {
                return this.includeOnInvoiceField;
            }
            set {
                this.includeOnInvoiceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeOnInvoiceSpecified {
            get {
                return this.includeOnInvoiceFieldSpecified;
            }
            set {
                this.includeOnInvoiceFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd", IsNullable=false)]
    public class ServiceDeskDefinition {
        
        private string nameField;
        
        private string descriptionField;
        
        private bool requireTimeField;
        
        private bool displayMachineInfoField;
        
        private bool requireMachineInfoField;
        
        private bool displayOrgInfoField;
        
        private bool requireOrgInfoField;
        
        private bool displayCIField;
        
        private bool requireCIField;
        
        private bool allAdminsField;
        
        private bool autoStartClockField;
        
        private bool autoSaveClockField;
        
        private bool autoInsertNoteField;
        
        private bool autoInsertNoteHiddenField;
        
        private bool needStatusNoteField;
        
        private string sDPrefixField;
        
        private decimal defaultStatusField;
        
        private decimal defaultStageField;
        
        private decimal defaultPriorityField;
        
        private decimal defaultSeverityField;
        
        private decimal defaultResolutionField;
        
        private decimal defaultCategoryField;
        
        private decimal defaultSubCategoryField;
        
        private bool defaultServiceDeskField;
        
        private string templateNameField;
        
        private int templateTypeField;
        
        private bool templateTypeFieldSpecified;
        
        private ServiceDeskType serviceDeskTypeField;
        
        private bool serviceDeskTypeFieldSpecified;
        
        private string sequenceNameField;
        
        private string editingTemplateField;
        
        private string userEditingTemplateField;
        
        private bool showNotesPaneField;
        
        private bool showWorkOrdersField;
        
        private bool showSessionTimersField;
        
        private bool showTasksField;
        
        private bool allowDeleteNoteField;
        
        private bool sdProcedureAutoDSTField;
        
        private string sdProcedureTZNameField;
        
        private string emailDisplayNameField;
        
        private int autoArchiveTimeField;
        
        private double estimatedHoursField;
        
        private bool estimatedHoursFieldSpecified;
        
        private double actualHoursField;
        
        private bool actualHoursFieldSpecified;
        
        private string emailReaderField;
        
        private string administratorField;
        
        private string defaultPolicyField;

        private RefItem[] statusField;
        
        private Pridavex.Model.ServiceDesk.RefItem[] priorityField;
        
        private Pridavex.Model.ServiceDesk.RefItem[] severityField;
        
        private Pridavex.Model.ServiceDesk.RefItem[] resolutionField;
        
        private Pridavex.Model.ServiceDesk.RefItem[] taskStatusField;
        
        private Pridavex.Model.ServiceDesk.CategoryItem[] categoriesField;
        
        private Pridavex.Model.ServiceDesk.StageItem[] stagesField;

        private Participant[] participantsField;
        
        private Pridavex.Model.ServiceDesk.SelectedContact currentContactField;

        private RefItem[] submitterTypesField;

        private CustomFieldType[] customFieldsField;

        private AccessRights[] accessRightsField;
        
        private Pridavex.Model.ServiceDesk.RefItem[] noteTemplatesField;
        
        private string changeProcedureField;
        
        private decimal changeProcedureIDField;
        
        private bool changeProcedureIDFieldSpecified;
        
        private Pridavex.Model.ServiceDesk.TimedProcedure goalProcedureField;
        
        private Pridavex.Model.ServiceDesk.RefItem[] resourceTypesField;
        
        private Pridavex.Model.ServiceDesk.TaskDefinition[] taskDefinitionsField;
        
        private AssocPolicy[] assocPoliciesField;

        private string masterUnassignedOnlyField;
        
        private decimal idField;
        
        private bool idFieldSpecified;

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

        public bool RequireTime {
            get {
                return this.requireTimeField;
            }
            set {
                this.requireTimeField = value;
            }
        }

        public bool DisplayMachineInfo {
            get {
                return this.displayMachineInfoField;
            }
            set {
                this.displayMachineInfoField = value;
            }
        }
        
        public bool RequireMachineInfo {
            get {
                return this.requireMachineInfoField;
            }
            set {
                this.requireMachineInfoField = value;
            }
        }
        
        public bool DisplayOrgInfo {
            get {
                return this.displayOrgInfoField;
            }
            set {
                this.displayOrgInfoField = value;
            }
        }
        
        public bool RequireOrgInfo {
            get {
                return this.requireOrgInfoField;
            }
            set {
                this.requireOrgInfoField = value;
            }
        }
        
        public bool DisplayCI {
            get {
                return this.displayCIField;
            }
            set {
                this.displayCIField = value;
            }
        }
        
        public bool RequireCI {
            get {
                return this.requireCIField;
            }
            set {
                this.requireCIField = value;
            }
        }
        
        public bool AllAdmins {
            get {
                return this.allAdminsField;
            }
            set {
                this.allAdminsField = value;
            }
        }
        
        public bool AutoStartClock {
            get {
                return this.autoStartClockField;
            }
            set {
                this.autoStartClockField = value;
            }
        }
        
        public bool AutoSaveClock {
            get {
                return this.autoSaveClockField;
            }
            set {
                this.autoSaveClockField = value;
            }
        }
        
        public bool AutoInsertNote {
            get {
                return this.autoInsertNoteField;
            }
            set {
                this.autoInsertNoteField = value;
            }
        }
        
        public bool AutoInsertNoteHidden {
            get {
                return this.autoInsertNoteHiddenField;
            }
            set {
                this.autoInsertNoteHiddenField = value;
            }
        }
        
        public bool NeedStatusNote {
            get {
                return this.needStatusNoteField;
            }
            set {
                this.needStatusNoteField = value;
            }
        }
        
        public string SDPrefix {
            get {
                return this.sDPrefixField;
            }
            set {
                this.sDPrefixField = value;
            }
        }
        
        public decimal DefaultStatus {
            get {
                return this.defaultStatusField;
            }
            set {
                this.defaultStatusField = value;
            }
        }
        
        public decimal DefaultStage {
            get {
                return this.defaultStageField;
            }
            set {
                this.defaultStageField = value;
            }
        }
        
        public decimal DefaultPriority {
            get {
                return this.defaultPriorityField;
            }
            set {
                this.defaultPriorityField = value;
            }
        }
        
        public decimal DefaultSeverity {
            get {
                return this.defaultSeverityField;
            }
            set {
                this.defaultSeverityField = value;
            }
        }
        
        public decimal DefaultResolution {
            get {
                return this.defaultResolutionField;
            }
            set {
                this.defaultResolutionField = value;
            }
        }
        
        public decimal DefaultCategory {
            get {
                return this.defaultCategoryField;
            }
            set {
                this.defaultCategoryField = value;
            }
        }
        
        public decimal DefaultSubCategory {
            get {
                return this.defaultSubCategoryField;
            }
            set {
                this.defaultSubCategoryField = value;
            }
        }
        
        public bool DefaultServiceDesk {
            get {
                return this.defaultServiceDeskField;
            }
            set {
                this.defaultServiceDeskField = value;
            }
        }
        
        public string TemplateName {
            get {
                return this.templateNameField;
            }
            set {
                this.templateNameField = value;
            }
        }
        
        public int TemplateType {
            get {
                return this.templateTypeField;
            }
            set {
                this.templateTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TemplateTypeSpecified {
            get {
                return this.templateTypeFieldSpecified;
            }
            set {
                this.templateTypeFieldSpecified = value;
            }
        }
        
        public ServiceDeskType ServiceDeskType {
            get {
                return this.serviceDeskTypeField;
            }
            set {
                this.serviceDeskTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ServiceDeskTypeSpecified {
            get {
                return this.serviceDeskTypeFieldSpecified;
            }
            set {
                this.serviceDeskTypeFieldSpecified = value;
            }
        }
        
        public string SequenceName {
            get {
                return this.sequenceNameField;
            }
            set {
                this.sequenceNameField = value;
            }
        }
        
        public string EditingTemplate {
            get {
                return this.editingTemplateField;
            }
            set {
                this.editingTemplateField = value;
            }
        }
        
        public string UserEditingTemplate {
            get {
                return this.userEditingTemplateField;
            }
            set {
                this.userEditingTemplateField = value;
            }
        }
        
        public bool ShowNotesPane {
            get {
                return this.showNotesPaneField;
            }
            set {
                this.showNotesPaneField = value;
            }
        }
        
        public bool ShowWorkOrders {
            get {
                return this.showWorkOrdersField;
            }
            set {
                this.showWorkOrdersField = value;
            }
        }
        
        public bool ShowSessionTimers {
            get {
                return this.showSessionTimersField;
            }
            set {
                this.showSessionTimersField = value;
            }
        }
        
        public bool ShowTasks {
            get {
                return this.showTasksField;
            }
            set {
                this.showTasksField = value;
            }
        }
        
        public bool AllowDeleteNote {
            get {
                return this.allowDeleteNoteField;
            }
            set {
                this.allowDeleteNoteField = value;
            }
        }
        
        public bool sdProcedureAutoDST {
            get {
                return this.sdProcedureAutoDSTField;
            }
            set {
                this.sdProcedureAutoDSTField = value;
            }
        }
        
        public string sdProcedureTZName {
            get {
                return this.sdProcedureTZNameField;
            }
            set {
                this.sdProcedureTZNameField = value;
            }
        }
        
        public string emailDisplayName {
            get {
                return this.emailDisplayNameField;
            }
            set {
                this.emailDisplayNameField = value;
            }
        }
        
        public int autoArchiveTime {
            get {
                return this.autoArchiveTimeField;
            }
            set {
                this.autoArchiveTimeField = value;
            }
        }
        
        public double EstimatedHours {
            get {
                return this.estimatedHoursField;
            }
            set {
                this.estimatedHoursField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EstimatedHoursSpecified {
            get {
                return this.estimatedHoursFieldSpecified;
            }
            set {
                this.estimatedHoursFieldSpecified = value;
            }
        }
        
        public double ActualHours {
            get {
                return this.actualHoursField;
            }
            set {
                this.actualHoursField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ActualHoursSpecified {
            get {
                return this.actualHoursFieldSpecified;
            }
            set {
                this.actualHoursFieldSpecified = value;
            }
        }
        
        public string EmailReader {
            get {
                return this.emailReaderField;
            }
            set {
                this.emailReaderField = value;
            }
        }
        
        public string Administrator {
            get {
                return this.administratorField;
            }
            set {
                this.administratorField = value;
            }
        }

        public string DefaultPolicy
        {
            get
            {
                return this.defaultPolicyField;
            }
            set
            {
                this.defaultPolicyField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Item", IsNullable=false)]
        public RefItem[] Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Item", IsNullable=false)]
        public Pridavex.Model.ServiceDesk.RefItem[] Priority {
            get {
                return this.priorityField;
            }
            set {
                this.priorityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Item", IsNullable=false)]
        public Pridavex.Model.ServiceDesk.RefItem[] Severity {
            get {
                return this.severityField;
            }
            set {
                this.severityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Item", IsNullable=false)]
        public Pridavex.Model.ServiceDesk.RefItem[] Resolution {
            get {
                return this.resolutionField;
            }
            set {
                this.resolutionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Item", IsNullable=false)]
        public Pridavex.Model.ServiceDesk.RefItem[] TaskStatus {
            get {
                return this.taskStatusField;
            }
            set {
                this.taskStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Category", IsNullable=false)]
        public Pridavex.Model.ServiceDesk.CategoryItem[] Categories {
            get {
                return this.categoriesField;
            }
            set {
                this.categoriesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Stage", IsNullable=false)]
        public Pridavex.Model.ServiceDesk.StageItem[] Stages {
            get {
                return this.stagesField;
            }
            set {
                this.stagesField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Participant[] Participants {
            get {
                return this.participantsField;
            }
            set {
                this.participantsField = value;
            }
        }
        
        public Pridavex.Model.ServiceDesk.SelectedContact CurrentContact {
            get {
                return this.currentContactField;
            }
            set {
                this.currentContactField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Item", IsNullable=false)]
        public RefItem[] SubmitterTypes {
            get {
                return this.submitterTypesField;
            }
            set {
                this.submitterTypesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Field", IsNullable=false)]
        public CustomFieldType[] CustomFields {
            get {
                return this.customFieldsField;
            }
            set {
                this.customFieldsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("AccessRights")]
        public AccessRights[] AccessRights {
            get {
                return this.accessRightsField;
            }
            set {
                this.accessRightsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Item", IsNullable=false)]
        public Pridavex.Model.ServiceDesk.RefItem[] NoteTemplates {
            get {
                return this.noteTemplatesField;
            }
            set {
                this.noteTemplatesField = value;
            }
        }
        
        public string ChangeProcedure {
            get {
                return this.changeProcedureField;
            }
            set {
                this.changeProcedureField = value;
            }
        }
        
        public decimal ChangeProcedureID {
            get {
                return this.changeProcedureIDField;
            }
            set {
                this.changeProcedureIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ChangeProcedureIDSpecified {
            get {
                return this.changeProcedureIDFieldSpecified;
            }
            set {
                this.changeProcedureIDFieldSpecified = value;
            }
        }
        
        public Pridavex.Model.ServiceDesk.TimedProcedure GoalProcedure {
            get {
                return this.goalProcedureField;
            }
            set {
                this.goalProcedureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Item", IsNullable=false)]
        public Pridavex.Model.ServiceDesk.RefItem[] ResourceTypes {
            get {
                return this.resourceTypesField;
            }
            set {
                this.resourceTypesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Item", IsNullable=false)]
        public Pridavex.Model.ServiceDesk.TaskDefinition[] TaskDefinitions {
            get {
                return this.taskDefinitionsField;
            }
            set {
                this.taskDefinitionsField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public AssocPolicy[] AssocPolicies {
            get {
                return this.assocPoliciesField;
            }
            set {
                this.assocPoliciesField = value;
            }
        }
        
        public string MasterUnassignedOnly {
            get {
                return this.masterUnassignedOnlyField;
            }
            set {
                this.masterUnassignedOnlyField = value;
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd", IsNullable=false)]
    public class SelectedContact {
        
        private Pridavex.Model.ServiceDesk.RefItem contactNameField;
        
        private string phoneNumberField;
        
        private Pridavex.Model.ServiceDesk.RefItem organizationField;
        
        private string emailAddressField;
        
        private Pridavex.Model.ServiceDesk.OrgAddress orgAddressField;
        
        private string customerRegionField;
        
        public Pridavex.Model.ServiceDesk.RefItem ContactName {
            get {
                return this.contactNameField;
            }
            set {
                this.contactNameField = value;
            }
        }
        
        public string PhoneNumber {
            get {
                return this.phoneNumberField;
            }
            set {
                this.phoneNumberField = value;
            }
        }
        
        public Pridavex.Model.ServiceDesk.RefItem Organization {
            get {
                return this.organizationField;
            }
            set {
                this.organizationField = value;
            }
        }
        
        public string EmailAddress {
            get {
                return this.emailAddressField;
            }
            set {
                this.emailAddressField = value;
            }
        }
        
        public Pridavex.Model.ServiceDesk.OrgAddress OrgAddress {
            get {
                return this.orgAddressField;
            }
            set {
                this.orgAddressField = value;
            }
        }
        
        public string CustomerRegion {
            get {
                return this.customerRegionField;
            }
            set {
                this.customerRegionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    public class CreateUpdateIncidentRequest : Pridavex.Model.ServiceDesk.Incident {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd", IsNullable=false)]
    public class ServiceDeskDefinitionRequest {
        
        private string serviceDeskNameField;
        
        private decimal serviceDeskIDField;
        
        private bool serviceDeskIDFieldSpecified;
        
        public string ServiceDeskName {
            get {
                return this.serviceDeskNameField;
            }
            set {
                this.serviceDeskNameField = value;
            }
        }
        
        public decimal ServiceDeskID {
            get {
                return this.serviceDeskIDField;
            }
            set {
                this.serviceDeskIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ServiceDeskIDSpecified {
            get {
                return this.serviceDeskIDFieldSpecified;
            }
            set {
                this.serviceDeskIDFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd", IsNullable=false)]
    public class CreateIncidentResponse {
        
        private string incidentNumberField;
        
        private decimal incidentIDField;
        
        public string IncidentNumber {
            get {
                return this.incidentNumberField;
            }
            set {
                this.incidentNumberField = value;
            }
        }
        
        public decimal IncidentID {
            get {
                return this.incidentIDField;
            }
            set {
                this.incidentIDField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd", IsNullable=false)]
    public class GetNoteRequest {
        
        private decimal noteIDField;
        
        public decimal NoteID {
            get {
                return this.noteIDField;
            }
            set {
                this.noteIDField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("FindIncidentRequest", Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd", IsNullable=false)]
    public class IncidentListFilter {
        
        private string serviceDeskNameField;
        
        private string[] statusField;
        
        private string[] priorityField;
        
        private string[] stageField;
        
        private string summarySearchField;
        
        private string organizationField;
        
        private string organizationStaffField;
        
        private string machineField;
        
        private string machineGroupField;
        
        private string[] assigneeField;
        
        private string startingIncidentField;
        
        private int incidentCountField;
        
        private bool incidentCountFieldSpecified;
        
        private Pridavex.Model.ServiceDesk.IncidentFilterSort sortFieldField;
        
        public string ServiceDeskName {
            get {
                return this.serviceDeskNameField;
            }
            set {
                this.serviceDeskNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Status")]
        public string[] Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Priority")]
        public string[] Priority {
            get {
                return this.priorityField;
            }
            set {
                this.priorityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Stage")]
        public string[] Stage {
            get {
                return this.stageField;
            }
            set {
                this.stageField = value;
            }
        }
        
        public string SummarySearch {
            get {
                return this.summarySearchField;
            }
            set {
                this.summarySearchField = value;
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
        
        public string OrganizationStaff {
            get {
                return this.organizationStaffField;
            }
            set {
                this.organizationStaffField = value;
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
        
        public string MachineGroup {
            get {
                return this.machineGroupField;
            }
            set {
                this.machineGroupField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Assignee")]
        public string[] Assignee {
            get {
                return this.assigneeField;
            }
            set {
                this.assigneeField = value;
            }
        }
        
        public string StartingIncident {
            get {
                return this.startingIncidentField;
            }
            set {
                this.startingIncidentField = value;
            }
        }
        
        public int IncidentCount {
            get {
                return this.incidentCountField;
            }
            set {
                this.incidentCountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncidentCountSpecified {
            get {
                return this.incidentCountFieldSpecified;
            }
            set {
                this.incidentCountFieldSpecified = value;
            }
        }
        
        public Pridavex.Model.ServiceDesk.IncidentFilterSort SortField {
            get {
                return this.sortFieldField;
            }
            set {
                this.sortFieldField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("FindIncidentResponse", Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd", IsNullable=false)]
    public class IncidentList {
        
        private Pridavex.Model.ServiceDesk.IncidentSummary[] incidentField;
        
        private int totalIncidentsField;
        
        private bool totalIncidentsFieldSpecified;
        
        private string nextStartingIncidentField;
        
        [System.Xml.Serialization.XmlElementAttribute("Incident")]
        public Pridavex.Model.ServiceDesk.IncidentSummary[] Incident {
            get {
                return this.incidentField;
            }
            set {
                this.incidentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int totalIncidents {
            get {
                return this.totalIncidentsField;
            }
            set {
                this.totalIncidentsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool totalIncidentsSpecified {
            get {
                return this.totalIncidentsFieldSpecified;
            }
            set {
                this.totalIncidentsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string nextStartingIncident {
            get {
                return this.nextStartingIncidentField;
            }
            set {
                this.nextStartingIncidentField = value;
            }
        }
    }
}

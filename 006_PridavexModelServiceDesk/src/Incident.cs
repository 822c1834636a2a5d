namespace Pridavex.Model.ServiceDesk {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd", IsNullable=false)]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CreateUpdateIncidentRequest))]
    public class Incident : IncidentSummary {
        
        private bool isParticipantField;
        
        private bool isParticipantFieldSpecified;
        
        private bool isClosedField;
        
        private bool isClosedFieldSpecified;
        
        private System.DateTime currentStageEscalationDateTimeField;
        
        private bool currentStageEscalationDateTimeFieldSpecified;
        
        private System.DateTime currentGoalDateTimeField;
        
        private bool currentGoalDateTimeFieldSpecified;
        
        private string ownerField;
        
        private string participantField;
        
        private AssigneeType assigneeTypeField;
        
        private bool assigneeTypeFieldSpecified;
        
        private string assigneeField;
        
        private string assigneeEmailField;
        
        private System.DateTime actualCompletionDateField;
        
        private bool actualCompletionDateFieldSpecified;
        
        private System.DateTime expectedCompletionDateField;
        
        private bool expectedCompletionDateFieldSpecified;
        
        private System.DateTime actualResolutionDateField;
        
        private bool actualResolutionDateFieldSpecified;
        
        private System.DateTime promisedDateField;
        
        private bool promisedDateFieldSpecified;
        
        private bool isArchivedField;
        
        private bool isArchivedFieldSpecified;
        
        private bool isErrorField;
        
        private bool isErrorFieldSpecified;
        
        private bool isPoolAssigneeField;
        
        private bool isPoolAssigneeFieldSpecified;
        
        private string errorMessageField;
        
        private bool notifyField;
        
        private bool notifyFieldSpecified;
        
        private string currentStageField;
        
        private string resolutionNoteField;
        
        private System.DateTime lockTimeField;
        
        private bool lockTimeFieldSpecified;
        
        private string lockUserField;
        
        private int stageGoalTimeRemainingField;
        
        private bool stageGoalTimeRemainingFieldSpecified;
        
        private SourceType sourceTypeField;
        
        private bool sourceTypeFieldSpecified;
        
        private OrgAddress orgAddressField;
        
        private CustomField[] customFieldsField;
        
        private Note[] notesField;
        
        private Attachment[] attachmentsField;
        
        private RelatedIncident[] relatedIncidentsField;
        
        private TaskDetail[] taskField;
        
        private decimal estimatedHoursField;
        
        private bool estimatedHoursFieldSpecified;
        
        private decimal totalHoursField;
        
        private bool totalHoursFieldSpecified;
        
        private string previousStageField;
        
        private System.DateTime workPerformedDateTimeField;
        
        private bool workPerformedDateTimeFieldSpecified;
        
        private string editingTemplateField;
        
        private AdditionalContact[] additionalContactsField;
        
        private ServiceDeskDefinition serviceDeskDefinitionField;
        
        public bool IsParticipant {
            get {
                return this.isParticipantField;
            }
            set {
                this.isParticipantField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsParticipantSpecified {
            get {
                return this.isParticipantFieldSpecified;
            }
            set {
                this.isParticipantFieldSpecified = value;
            }
        }
        
        public bool IsClosed {
            get {
                return this.isClosedField;
            }
            set {
                this.isClosedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsClosedSpecified {
            get {
                return this.isClosedFieldSpecified;
            }
            set {
                this.isClosedFieldSpecified = value;
            }
        }
        
        public System.DateTime CurrentStageEscalationDateTime {
            get {
                return this.currentStageEscalationDateTimeField;
            }
            set {
                this.currentStageEscalationDateTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CurrentStageEscalationDateTimeSpecified {
            get {
                return this.currentStageEscalationDateTimeFieldSpecified;
            }
            set {
                this.currentStageEscalationDateTimeFieldSpecified = value;
            }
        }
        
        public System.DateTime CurrentGoalDateTime {
            get {
                return this.currentGoalDateTimeField;
            }
            set {
                this.currentGoalDateTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CurrentGoalDateTimeSpecified {
            get {
                return this.currentGoalDateTimeFieldSpecified;
            }
            set {
                this.currentGoalDateTimeFieldSpecified = value;
            }
        }
        
        public string Owner {
            get {
                return this.ownerField;
            }
            set {
                this.ownerField = value;
            }
        }
        
        public string Participant {
            get {
                return this.participantField;
            }
            set {
                this.participantField = value;
            }
        }
        
        public AssigneeType AssigneeType {
            get {
                return this.assigneeTypeField;
            }
            set {
                this.assigneeTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AssigneeTypeSpecified {
            get {
                return this.assigneeTypeFieldSpecified;
            }
            set {
                this.assigneeTypeFieldSpecified = value;
            }
        }
        
        public string Assignee {
            get {
                return this.assigneeField;
            }
            set {
                this.assigneeField = value;
            }
        }
        
        public string AssigneeEmail {
            get {
                return this.assigneeEmailField;
            }
            set {
                this.assigneeEmailField = value;
            }
        }
        
        public System.DateTime ActualCompletionDate {
            get {
                return this.actualCompletionDateField;
            }
            set {
                this.actualCompletionDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ActualCompletionDateSpecified {
            get {
                return this.actualCompletionDateFieldSpecified;
            }
            set {
                this.actualCompletionDateFieldSpecified = value;
            }
        }
        
        public System.DateTime ExpectedCompletionDate {
            get {
                return this.expectedCompletionDateField;
            }
            set {
                this.expectedCompletionDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExpectedCompletionDateSpecified {
            get {
                return this.expectedCompletionDateFieldSpecified;
            }
            set {
                this.expectedCompletionDateFieldSpecified = value;
            }
        }
        
        public System.DateTime ActualResolutionDate {
            get {
                return this.actualResolutionDateField;
            }
            set {
                this.actualResolutionDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ActualResolutionDateSpecified {
            get {
                return this.actualResolutionDateFieldSpecified;
            }
            set {
                this.actualResolutionDateFieldSpecified = value;
            }
        }
        
        public System.DateTime PromisedDate {
            get {
                return this.promisedDateField;
            }
            set {
                this.promisedDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PromisedDateSpecified {
            get {
                return this.promisedDateFieldSpecified;
            }
            set {
                this.promisedDateFieldSpecified = value;
            }
        }
        
        public bool IsArchived {
            get {
                return this.isArchivedField;
            }
            set {
                this.isArchivedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsArchivedSpecified {
            get {
                return this.isArchivedFieldSpecified;
            }
            set {
                this.isArchivedFieldSpecified = value;
            }
        }
        
        public bool IsError {
            get {
                return this.isErrorField;
            }
            set {
                this.isErrorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsErrorSpecified {
            get {
                return this.isErrorFieldSpecified;
            }
            set {
                this.isErrorFieldSpecified = value;
            }
        }
        
        public bool IsPoolAssignee {
            get {
                return this.isPoolAssigneeField;
            }
            set {
                this.isPoolAssigneeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsPoolAssigneeSpecified {
            get {
                return this.isPoolAssigneeFieldSpecified;
            }
            set {
                this.isPoolAssigneeFieldSpecified = value;
            }
        }
        
        public string ErrorMessage {
            get {
                return this.errorMessageField;
            }
            set {
                this.errorMessageField = value;
            }
        }
        
        public bool Notify {
            get {
                return this.notifyField;
            }
            set {
                this.notifyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NotifySpecified {
            get {
                return this.notifyFieldSpecified;
            }
            set {
                this.notifyFieldSpecified = value;
            }
        }
        
        public string CurrentStage {
            get {
                return this.currentStageField;
            }
            set {
                this.currentStageField = value;
            }
        }
        
        public string ResolutionNote {
            get {
                return this.resolutionNoteField;
            }
            set {
                this.resolutionNoteField = value;
            }
        }
        
        public System.DateTime LockTime {
            get {
                return this.lockTimeField;
            }
            set {
                this.lockTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LockTimeSpecified {
            get {
                return this.lockTimeFieldSpecified;
            }
            set {
                this.lockTimeFieldSpecified = value;
            }
        }
        
        public string LockUser {
            get {
                return this.lockUserField;
            }
            set {
                this.lockUserField = value;
            }
        }
        
        public int StageGoalTimeRemaining {
            get {
                return this.stageGoalTimeRemainingField;
            }
            set {
                this.stageGoalTimeRemainingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StageGoalTimeRemainingSpecified {
            get {
                return this.stageGoalTimeRemainingFieldSpecified;
            }
            set {
                this.stageGoalTimeRemainingFieldSpecified = value;
            }
        }
        
        public SourceType SourceType {
            get {
                return this.sourceTypeField;
            }
            set {
                this.sourceTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SourceTypeSpecified {
            get {
                return this.sourceTypeFieldSpecified;
            }
            set {
                this.sourceTypeFieldSpecified = value;
            }
        }
        
        public OrgAddress OrgAddress {
            get {
                return this.orgAddressField;
            }
            set {
                this.orgAddressField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Field", IsNullable=false)]
        public CustomField[] CustomFields {
            get {
                return this.customFieldsField;
            }
            set {
                this.customFieldsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Note[] Notes {
            get {
                return this.notesField;
            }
            set {
                this.notesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Attachment[] Attachments {
            get {
                return this.attachmentsField;
            }
            set {
                this.attachmentsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Incident", IsNullable=false)]
        public RelatedIncident[] RelatedIncidents {
            get {
                return this.relatedIncidentsField;
            }
            set {
                this.relatedIncidentsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Task")]
        public TaskDetail[] Task {
            get {
                return this.taskField;
            }
            set {
                this.taskField = value;
            }
        }
        
        public decimal EstimatedHours {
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
        
        public decimal TotalHours {
            get {
                return this.totalHoursField;
            }
            set {
                this.totalHoursField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TotalHoursSpecified {
            get {
                return this.totalHoursFieldSpecified;
            }
            set {
                this.totalHoursFieldSpecified = value;
            }
        }
        
        public string PreviousStage {
            get {
                return this.previousStageField;
            }
            set {
                this.previousStageField = value;
            }
        }
        
        public System.DateTime WorkPerformedDateTime {
            get {
                return this.workPerformedDateTimeField;
            }
            set {
                this.workPerformedDateTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WorkPerformedDateTimeSpecified {
            get {
                return this.workPerformedDateTimeFieldSpecified;
            }
            set {
                this.workPerformedDateTimeFieldSpecified = value;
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
        
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public AdditionalContact[] AdditionalContacts {
            get {
                return this.additionalContactsField;
            }
            set {
                this.additionalContactsField = value;
            }
        }
        
        public ServiceDeskDefinition ServiceDeskDefinition {
            get {
                return this.serviceDeskDefinitionField;
            }
            set {
                this.serviceDeskDefinitionField = value;
            }
        }
    }
}

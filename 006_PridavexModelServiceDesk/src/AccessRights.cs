namespace Pridavex.Model.ServiceDesk {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    public class AccessRights {
        
        private string roleNameField;
        
        private string[] roleTypeField;
        
        private string roleEditingTemplateField;
        
        private bool viewHiddenNotesField;
        
        private bool changeHiddenNotesField;
        
        private FieldRight[] fieldRightsField;
        
        public string RoleName {
            get {
                return this.roleNameField;
            }
            set {
                this.roleNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("RoleType")]
        public string[] RoleType {
            get {
                return this.roleTypeField;
            }
            set {
                this.roleTypeField = value;
            }
        }
        
        public string RoleEditingTemplate {
            get {
                return this.roleEditingTemplateField;
            }
            set {
                this.roleEditingTemplateField = value;
            }
        }
        
        public bool ViewHiddenNotes {
            get {
                return this.viewHiddenNotesField;
            }
            set {
                this.viewHiddenNotesField = value;
            }
        }
        
        public bool ChangeHiddenNotes {
            get {
                return this.changeHiddenNotesField;
            }
            set {
                this.changeHiddenNotesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Field", IsNullable=false)]
        public FieldRight[] FieldRights {
            get {
                return this.fieldRightsField;
            }
            set {
                this.fieldRightsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    public class FieldRight {
        
        private string fieldNameField;
        
        private AccessType accessTypeField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FieldName {
            get {
                return this.fieldNameField;
            }
            set {
                this.fieldNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public AccessType AccessType {
            get {
                return this.accessTypeField;
            }
            set {
                this.accessTypeField = value;
            }
        }
    }
    
    /// <summary>
    /// What a role may do with one ticket field. Edit is the default of a field that a role does
    /// not mention.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    public enum AccessType {
        
        Edit,
        
        ReadOnly,
        
        Hidden,
        
        Required,
        
        NoAccess,
        
        ReadOnlyWithBlank,
        
        ChangeReview,
        
        OptionalSkill,
        
        Sanitized,
        
        // The other spellings of these rights that the service code reads.
        Allow = Edit, ReadWrite = Edit,
        
        Mandatory = Required, MandatoryWrite = Required, MustCreate = Required,
        
        Disabled = NoAccess, None = NoAccess,
        
        Write = Edit, Read = ReadOnly,
        optional = Edit, Writeable = Edit, hidden = Hidden, required = Required, view = ReadOnly, Visible = ReadOnly,
    }
    
    /// <summary>
    /// The access codes stored in the field permission tables (accessCode column): 0 to 3 are
    /// the codes a role's field list is edited with, 4, 10 and 11 the custom field rights that
    /// are handled separately (see CustomFieldAccessRightKeys).
    /// </summary>
    public enum AccessCodes {
        
        Allow = 0,
        
        ReadOnly = 1,
        
        Hidden = 2,
        
        NoAccess = 3,
        
        Mandatory = 4,
        
        AllowChangeReview = 10,
        
        OptionalSkill = 11,
    }
    
    /// <summary>
    /// The custom field access codes read back by the role permission provider
    /// (accessCode in 4, 10, 11).
    /// </summary>
    public enum CustomFieldAccessRightKeys {
        
        Mandatory = 4,
        
        ChangeReview = 10,
        
        OptionalSkill = 11,
    }
    
    /// <summary>
    /// The field codes of a desk's ticket fields (FieldCode / FieldType columns).
    /// </summary>
    public enum FieldType {
        
        System = 1,
        
        Pool = 2,
    }
    
    public static class CustomFieldFieldKeys {
        
        /// <summary>
        /// Field code of a custom field in the desk field and permission tables.
        /// </summary>
        public enum FieldTypes {
            
            CustomField = 4,
        }
    }
    
    public static class Enumerations {
        
        /// <summary>
        /// Built-in platform roles, by role ID.
        /// </summary>
        public enum Roles {
            
            Administrator = 2,
        }
    }
}

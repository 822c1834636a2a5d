namespace Pridavex.Model.ServiceDesk {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    public class CustomFieldType {
        
        private string captionField;
        
        private string titleField;
        
        private string fieldNameField;
        
        private FieldFormat fieldFormatField;
        
        private string defaultValueField;
        
        private RefItem[] valuesField;
        
        private decimal idField;
        
        public string Caption {
            get {
                return this.captionField;
            }
            set {
                this.captionField = value;
            }
        }
        
        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        public string FieldName {
            get {
                return this.fieldNameField;
            }
            set {
                this.fieldNameField = value;
            }
        }
        
        public FieldFormat FieldFormat {
            get {
                return this.fieldFormatField;
            }
            set {
                this.fieldFormatField = value;
            }
        }
        
        public string DefaultValue {
            get {
                return this.defaultValueField;
            }
            set {
                this.defaultValueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Item", IsNullable=false)]
        public RefItem[] Values {
            get {
                return this.valuesField;
            }
            set {
                this.valuesField = value;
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
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    public enum FieldFormat {
        
        None,
        
        NVarChar,
        
        Text,
        
        Html,
        
        Encryted,
        
        Boolean,
        
        Decimal,
        
        Date,
        
        DateTime,
        
        List,
        
        Number,
        
        Currency,
        
        Duration,
        
        DoubleField,
        
        // The other spellings the ticket code names: members of their own, so that a format's name
        // (ToString) is always the one it was given; a desk stores it under its StoredName.
        TrueFalseField,
        
        Checkbox,
        
        FloatingPointField,
        
        ShortDateField,
        
        DateTimeField,
        
        DateAndTime,
        
        ListField,
        
        IntegerField,
        
        CurrencyField,
        
        Bit,
        
        fBool,
        
        DateOnly,
        
        fDateTime,
        
        fDateTime_Time,
        
        fString,
        
        fMoney,
        
        fNumber,
        
        fQuantity,
        
        fRate,
        
        fList,
    }
    
    /// <summary>
    /// The name under which a desk stores a format (JALDETRO.CustomFields.fieldFormat), the one 011 and 014 read:
    /// String, MultiLineString, RichText, Amt, Integer, Quantity, Rate, Date, Datetime, List or Boolean.
    /// </summary>
    public static class FieldFormatNames {
        
        public static string StoredName(this FieldFormat format) {
            switch (format) {
                case FieldFormat.Text: return "MultiLineString";
                case FieldFormat.Html: return "RichText";
                case FieldFormat.Currency: case FieldFormat.CurrencyField: case FieldFormat.fMoney: return "Amt";
                case FieldFormat.Number: case FieldFormat.IntegerField: case FieldFormat.fNumber: return "Integer";
                case FieldFormat.Decimal: case FieldFormat.DoubleField: case FieldFormat.FloatingPointField: case FieldFormat.Duration: case FieldFormat.fQuantity: return "Quantity";
                case FieldFormat.fRate: return "Rate";
                case FieldFormat.Date: case FieldFormat.ShortDateField: case FieldFormat.DateOnly: case FieldFormat.fDateTime: return "Date";
                case FieldFormat.DateTime: case FieldFormat.DateTimeField: case FieldFormat.DateAndTime: case FieldFormat.fDateTime_Time: return "Datetime";
                case FieldFormat.List: case FieldFormat.ListField: case FieldFormat.fList: return "List";
                case FieldFormat.Boolean: case FieldFormat.TrueFalseField: case FieldFormat.Checkbox: case FieldFormat.Bit: case FieldFormat.fBool: return "Boolean";
                default: return "String"; // None, NVarChar, Encryted, fString
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd")]
    public class CustomField {
        
        private string fieldNameField;
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string fieldName {
            get {
                return this.fieldNameField;
            }
            set {
                this.fieldNameField = value;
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
    [System.Xml.Serialization.XmlRootAttribute("CustomFields", Namespace="http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd", IsNullable=false)]
    public class CustomFieldValueCollection {
        
        private CustomField[] fieldField;
        
        [System.Xml.Serialization.XmlElementAttribute("Field")]
        public CustomField[] Field {
            get {
                return this.fieldField;
            }
            set {
                this.fieldField = value;
            }
        }
    }
}

/*
 * Defines the object model that XmlSerializer maps to and from procedure script XML. A Block holds
 * an ordered list of elements, each an If, Comment or Statement chosen by its element name. An If
 * carries a Condition with its Parameters, a Then and an optional Else, and their element lists
 * can again hold If, Comment and Statement nodes, so branches nest to any depth. Every node
 * derived from Base carries a depth attribute. Apart from constructor defaults and hooks that
 * control which attributes get written, the classes hold no logic.
 */
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;





namespace ServiceDesk.Procedures.ManageProcedures {
    /// <summary>
    /// XmlInclude lets the serializer recognise the listed derived types wherever a member is
    /// declared as Base; the element lists name their item types separately through XmlArrayItem.
    /// </summary>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(If))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Command))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Condition))]
    [System.Xml.Serialization.XmlTypeAttribute("Base")]
    public class Base {
        
        /// <summary>
        /// Backs the depth attribute on every derived node. Nothing in these classes sets or checks
        /// it, so callers must keep it consistent with the real nesting.
        /// </summary>
        private int depthField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int depth {
            get {
                return this.depthField;
            }
            set {
                this.depthField = value;
            }
        }
    }
    
    /// <summary>
    /// Shared base for If and Statement that adds the isDisabled and description attributes.
    /// </summary>
    public class Command : Base {
        
        private bool isDisabledField;
        
        private string descriptionField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool isDisabled {
            get {
                return this.isDisabledField;
            }
            set {
                this.isDisabledField = value;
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
        
        /// <summary>
        /// XmlSerializer reads a bool property named after a member plus Specified to decide
        /// whether to write that member. Because this one always returns true, the flag never
        /// suppresses description, and being getter-only it is not itself serialized.
        /// </summary>
        public bool descriptionSpecified {
            get {
                return true;
            }
        }
    }
    
    /// <summary>
    /// Top-level container of a script. The constructor makes Elements an empty list rather than
    /// null, so callers can Add to it straight away.
    /// </summary>
    public class Block {
        
        private string descriptionField;
        
        private List<Base> baseField;
        
        public Block() {
            this.baseField = new List<Base>();
        }
        
        /// <summary>
        /// The items are written inside an Elements wrapper element, each named If, Comment or
        /// Statement after its runtime type. On reading, the element name picks the class to
        /// create.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("If", typeof(If))]
        [System.Xml.Serialization.XmlArrayItemAttribute("Comment", typeof(Comment))]
        [System.Xml.Serialization.XmlArrayItemAttribute("Statement", typeof(Statement))]
        public List<Base> Elements {
            get {
                return this.baseField;
            }
            set {
                this.baseField = value;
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
    }
    
    /// <summary>
    /// A name/value pair written entirely as attributes, used by both Condition and Statement.
    /// </summary>
    public class Parameter {
        
        private string xsitypeField;
        
        private string nameField;
        
        private string valueField;
        
        public Parameter() {
            this.valueField = "";
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string xsitype {
            get {
                return this.xsitypeField;
            }
            set {
                this.xsitypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string value {
            // Null and empty both read back as "", so callers never receive null; for example,
            // setting value to null and then reading it gives "".
            get {
                if ((string.IsNullOrEmpty(this.valueField))) {
                    return "";
                }
                else {
                    return this.valueField;
                }
            }
            set {
                this.valueField = value;
            }
        }
        
        /// <summary>
        /// This uses XmlSerializer's ShouldSerialize pattern. Because it always returns true, the
        /// value attribute is always written, even as value="".
        /// </summary>
        public bool ShouldSerializevalue() {
            return true;
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute("Comment")]
    public class Comment : Base {
        
        private string descriptionField;
        
        /// <summary>
        /// This stays null until SetBlockNamespace is called, and a null string attribute is not
        /// written. A Comment therefore gets this attribute only after that call, whereas If and
        /// Statement set it in their constructors.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string xIzzo;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        public void SetBlockNamespace()
        {
            this.xIzzo = "http://www.pridavex.com/vsa/2008/12/Scripting";
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute("If")]
    public class If : Command {
        
        private Condition conditionField;


        private Then thenField;
        private Else elseField;

        /// <summary>
        /// A runtime-only flag that XmlIgnore keeps out of the XML in both directions; it starts as
        /// false.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InElse;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string xIzzo;
        
        /// <summary>
        /// The Condition is created up front so callers can add parameters at once. Then stays null
        /// until it is assigned, and Else starts as null, so no Else element is written for a fresh
        /// If.
        /// </summary>
        public If() {
            this.xIzzo = "http://www.pridavex.com/vsa/2008/12/Scripting";
            this.conditionField = new Condition();

            this.InElse = false;
            this.elseField = null;
        }
        
        public Condition Condition {
            get {
                return this.conditionField;
            }
            set {
                this.conditionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Then")]
        public Then ThenElement {
            get {
                return this.thenField;
            }
            set {
                this.thenField = value;
            }
        }

		/// <summary>
		/// Returns true only when an Else branch has been assigned.
		/// </summary>
		public bool ShouldSerializeElse() {
			return this.elseField != null;
		}

		[System.Xml.Serialization.XmlElementAttribute("Else")]
        public Else ElseElement {
            get {
                return this.elseField;
            }
            set {
                this.elseField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute("Condition")]
    public class Condition {
        
        private List<Parameter> parameterField;
        
        private string nameField;
        
        public Condition() {
            this.parameterField = new List<Parameter>();
        }
        
        /// <summary>
        /// XmlElement on a list flattens it, so each Parameter is a direct child of Condition with
        /// no wrapper element, unlike Block.Elements.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public List<Parameter> Parameter {
            get {
                return this.parameterField;
            }
            set {
                this.parameterField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }
    
    /// <summary>
    /// One scripted step, with its name, parameters, continueOnFail and osType attributes, plus the
    /// inherited disabled flag and description.
    /// </summary>
    public class Statement : Command {
        
        private List<Parameter> parameterField;
        
        private string nameField;
        
        private bool continueOnFailField;
        
        private string osTypeField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string xIzzo;
        
        public Statement() {
            this.parameterField = new List<Parameter>();
            // This chained assignment sets both the inherited isDisabled and continueOnFail to
            // false.
            this.isDisabled = this.continueOnFailField = false;
            // osType starts as an empty string rather than null, so the attribute is written as
            // empty instead of being omitted.
            this.osTypeField = string.Empty;
            this.xIzzo = "http://www.pridavex.com/vsa/2008/12/Scripting";
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public List<Parameter> Parameter {
            get {
                return this.parameterField;
            }
            set {
                this.parameterField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool continueOnFail {
            get {
                return this.continueOnFailField;
            }
            set {
                this.continueOnFailField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string osType {
            get {
                return this.osTypeField;
            }
            set {
                this.osTypeField = value;
            }
        }
        
        /// <summary>
        /// Like descriptionSpecified, this always returns true, so this flag never suppresses
        /// osType.
        /// </summary>
        public bool osTypeSpecified {
            get {
                return true;
            }
        }
    }
    
    /// <summary>
    /// The body of an If branch. Elements is a public field that the constructor makes non-null,
    /// and it holds the same three item types as Block.
    /// </summary>
    public class Then : Base {
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Statement", typeof(Statement))]
        [System.Xml.Serialization.XmlArrayItemAttribute("If", typeof(If))]
        [System.Xml.Serialization.XmlArrayItemAttribute("Comment", typeof(Comment))]
        public List<Base> Elements;
        
        public Then() {
            this.Elements = new List<Base>();
        }
    }
    
    /// <summary>
    /// The optional alternate branch of an If, built the same way as Then.
    /// </summary>
    public class Else : Base {
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Statement", typeof(Statement))]
        [System.Xml.Serialization.XmlArrayItemAttribute("Comment", typeof(Comment))]
        [System.Xml.Serialization.XmlArrayItemAttribute("If", typeof(If))]
        public List<Base> Elements;
        
        public Else() {
            this.Elements = new List<Base>();
        }
    }
}

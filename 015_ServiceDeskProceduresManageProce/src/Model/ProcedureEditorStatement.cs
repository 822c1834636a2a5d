using System.Xml.Serialization;

namespace ServiceDesk.Procedures.Model
{
    /// <summary>Where a statement goes in the editor: an If's condition, or a step of a block.</summary>
    public enum ProcedureStatementType
    {
        ConditionEditor,
        BlockEditor,
    }

    /// <summary>The kind of value a statement parameter takes (its xsi:type in the procedure XML).</summary>
    public enum ProcedureParameterType
    {
        Boolean,
        File,
        Integer,
        MultiLineString,
        Procedure,
        String,
        VariableDefinition,
    }

    /// <summary>
    /// A statement the editor offers (Procedures\SDProcedureEditorInitializationData.xml): Id is the line's
    /// RefId, FunctionId the name in the procedure XML (the action's or condition's class), FunctionName the
    /// editor's name for it; an If's condition compares its result (of ComparisonValue's type) with the
    /// line's operator. UseWithProcedureType, when given, names the procedure types it is for.
    /// </summary>
    public class ProcedureEditorStatement
    {
        [XmlAttribute] public string Id { get; set; }
        [XmlAttribute] public string FunctionId { get; set; }
        [XmlAttribute] public string FunctionName { get; set; }
        [XmlAttribute] public ProcedureStatementType Type { get; set; }
        [XmlAttribute] public string Description { get; set; }
        [XmlElement("Parameter")] public ProcedureEditorParameter[] FunctionParameters { get; set; }
        public ProcedureEditorParameter ComparisonValue { get; set; }
        [XmlElement("UseWithProcedureType")] public string[] UseWithProcedureType { get; set; }
    }

    /// <summary>A statement parameter; RestrictedValues, when given, are the values it may take.</summary>
    public class ProcedureEditorParameter
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public ProcedureParameterType Type { get; set; }
        [XmlAttribute] public string Description { get; set; }
        [XmlElement("RestrictedValue")] public ProcedureEditorRestrictedValuesType[] RestrictedValues { get; set; }
    }

    /// <summary>A value of a list: the key stored, the prompt shown.</summary>
    public class ProcedureEditorRestrictedValuesType
    {
        [XmlAttribute] public string Key { get; set; }
        [XmlAttribute] public string Prompt { get; set; }
    }

    /// <summary>A named list of values the editor's drop-downs show.</summary>
    public class ProcedureEditorStatementList
    {
        [XmlAttribute] public string ListId { get; set; }
        [XmlElement("Value")] public ProcedureEditorRestrictedValuesType[] ListValues { get; set; }
    }

    /// <summary>A text of the editor's own, translated into the user's language.</summary>
    public class ProcedureEditorStringResource
    {
        [XmlAttribute] public string ResourceId { get; set; }
        [XmlAttribute] public string ResourceValue { get; set; }
    }
}

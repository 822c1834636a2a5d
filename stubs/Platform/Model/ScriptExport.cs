// Stand-in for the platform's procedure export model (Pridavex.Model.Interaction): an exported procedure
// tree (ScriptExport) of folders and procedures, each procedure's body a block of statements and if-blocks
// with their parameters, as the scripting engine stores a body (<Block><Statement name=".."><Parameter
// name=".." value=".."/></Statement><If><Condition ../><Then>..</Then><Else>..</Else></If></Block>).
using System.Xml.Serialization;

namespace Pridavex.Model.Interaction
{
    [XmlType(Namespace = ScriptExport.Namespace)]
    [XmlRoot(Namespace = ScriptExport.Namespace, IsNullable = false)]
    public class ScriptExport
    {
        public const string Namespace = "http://www.pridavex.com/vsa/2008/12/Scripting";

        [XmlElement("Folder", typeof(ExportFolder))]
        [XmlElement("Procedure", typeof(ExportProcedure))]
        public ExportItem[] Items;
    }

    [XmlType(Namespace = ScriptExport.Namespace)]
    [XmlInclude(typeof(ExportFolder)), XmlInclude(typeof(ExportProcedure))]
    public abstract class ExportItem
    {
        [XmlAttribute]
        public string name;
    }

    [XmlType(Namespace = ScriptExport.Namespace)]
    public class ExportFolder : ExportItem
    {
        [XmlElement("Folder", typeof(ExportFolder))]
        [XmlElement("Procedure", typeof(ExportProcedure))]
        public ExportItem[] Items;
    }

    [XmlType(Namespace = ScriptExport.Namespace)]
    public class ExportProcedure : ExportItem
    {
        [XmlElement("Block")]
        public ExportBlock Body;
    }

    /// <summary>A run of statements and if-blocks (a body, a Then or an Else).</summary>
    [XmlType(Namespace = ScriptExport.Namespace)]
    [XmlRoot("Block", Namespace = ScriptExport.Namespace)]
    public class ExportBlock
    {
        [XmlElement("Statement", typeof(ExportStatement))]
        [XmlElement("If", typeof(ExportIf))]
        public ProcToken[] Items;
    }

    [XmlType(Namespace = ScriptExport.Namespace)]
    [XmlInclude(typeof(ExportStatement)), XmlInclude(typeof(ExportIf))]
    public abstract class ProcToken { }

    [XmlType(Namespace = ScriptExport.Namespace)]
    public class ExportStatement : ProcToken
    {
        [XmlAttribute]
        public string name;

        [XmlElement("Parameter")]
        public Parameter[] Parameter;
    }

    [XmlType(Namespace = ScriptExport.Namespace)]
    public class ExportIf : ProcToken
    {
        [XmlElement("Condition", typeof(Condition))]
        public object Item;

        public ExportBlock Then;

        public ExportBlock Else;
    }

    [XmlType(Namespace = ScriptExport.Namespace)]
    public class Condition
    {
        [XmlAttribute]
        public string name;

        [XmlElement("Parameter")]
        public Parameter[] Parameter;
    }

    [XmlType(Namespace = ScriptExport.Namespace)]
    public class Parameter
    {
        [XmlAttribute]
        public string name;

        [XmlAttribute]
        public string value;
    }
}

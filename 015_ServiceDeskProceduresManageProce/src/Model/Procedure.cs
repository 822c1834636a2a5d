using Newtonsoft.Json;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Procedures.Model
{
    /// <summary>What a procedure line is in the editor.</summary>
    public enum ProcedureLineType
    {
        Comment,
        If,
        Else,
        Statement,
    }

    /// <summary>How GetProcedureRequest.Id is read: the procedure's id, or (Guid) its tree node's id.</summary>
    public enum ProcedureIdType
    {
        Id,
        Guid,
    }

    /// <summary>A procedure as the editor shows it: its lines in order, each with its depth.</summary>
    public class Procedure
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ParentFolderId { get; set; }
        public ProcedureType Type { get; set; }
        public bool ReadOnly { get; set; }
        public ProcedureLine[] Lines { get; set; }

        /// <summary>The procedure as the editor sends it (the source kept beside the KProc body).</summary>
        public string JsonSerialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    /// One line: an If (RefId of its condition statement, Operator, ComparisonValue), an Else, a statement
    /// (RefId of the statement) or a comment (its text in ComparisonValue); ParameterValues in the order of
    /// the statement's parameters (none for an Else or a comment).
    /// </summary>
    public class ProcedureLine
    {
        public ProcedureLine()
        {
            ParameterValues = new ParameterValue[0];
        }

        public ProcedureLineType Type { get; set; }
        public int Depth { get; set; }
        public string RefId { get; set; }
        public string Operator { get; set; }
        public string ComparisonValue { get; set; }
        public ParameterValue[] ParameterValues { get; set; }
    }

    public class ParameterValue
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>A folder of the procedure tree: its sub-folders and procedures, and the type names it takes.</summary>
    public class ProcedureFolder
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ParentFolderId { get; set; }
        public ProcedureFolder[] Folders { get; set; }
        public Procedure[] Procedures { get; set; }
        public string[] ProcedureTypes { get; set; }
    }

    /// <summary>A variable the editor offers in procedures of the given types.</summary>
    public class ProcedureVariable
    {
        public string[] ProcedureTypes { get; set; }
        public string VariableString { get; set; }
    }
}

using System.Xml.Serialization;

namespace ServiceDesk.Procedures.Model
{
    // The JSON the procedure editor sends (through 016's provider) and gets back from the 015 endpoints.
    // Every request names the browser window whose presentation session it runs in.

    /// <summary>
    /// The editor's setup; each part the client already holds is named by its id, and left out of the
    /// answer when it is still current.
    /// </summary>
    public class GetProcedureEditorInitializationDataRequest
    {
        public string WebWindowId { get; set; }
        public string StatementListsId { get; set; }
        public string StatementsId { get; set; }
        public string StringResourcesId { get; set; }
    }

    /// <summary>The editor's setup, read from Procedures\SDProcedureEditorInitializationData.xml, with the tree and variables.</summary>
    public class GetProcedureEditorInitializationDataResponse
    {
        public string StatementListsId { get; set; }
        [XmlArrayItem("StatementList")] public ProcedureEditorStatementList[] StatementLists { get; set; }
        public string StatementsId { get; set; }
        [XmlArrayItem("Statement")] public ProcedureEditorStatement[] Statements { get; set; }
        [XmlArrayItem("Statement")] public ProcedureEditorStatement[] DynamicStatements { get; set; }
        public string StringResourcesId { get; set; }
        [XmlArrayItem("StringResource")] public ProcedureEditorStringResource[] StringResources { get; set; }
        public ProcedureFolder ProceduresRootFolder { get; set; }
        public ProcedureVariable[] Variables { get; set; }
    }

    public class GetProcedureListRequest
    {
        public string WebWindowId { get; set; }
    }

    public class GetProcedureListResponse
    {
        public ProcedureFolder ProceduresRootFolder { get; set; }
    }

    public class GetProcedureVariablesListRequest
    {
        public string WebWindowId { get; set; }
        public string PartitionId { get; set; }
    }

    public class GetProcedureVariablesListResponse
    {
        public ProcedureVariable[] Variables { get; set; }
    }

    /// <summary>The drop-down lists of the given keys (DEFAULTUSER, NOTETEMPLATES, SERVICEDESKNAME, ...).</summary>
    public class GetListByKeyRequest
    {
        public string WebWindowId { get; set; }
        public string[] ListKeys { get; set; }
    }

    public class GetListByKeyResponse
    {
        public ProcedureEditorStatementList[] StatementLists { get; set; }
    }

    public class GetProcedureRequest
    {
        public string WebWindowId { get; set; }
        public string Id { get; set; }
        public ProcedureIdType IdType { get; set; }
    }

    public class GetProcedureResponse
    {
        public Procedure Proc { get; set; }
    }

    /// <summary>A procedure to save: a new one (no Id) in the folder ParentFolderId, or a change of the procedure Id.</summary>
    public class SaveProcedureRequest
    {
        public string WebWindowId { get; set; }
        public Procedure ProcedureToSave { get; set; }
    }

    public class SaveProcedureResponse
    {
        public bool Success { get; set; }
        public string Id { get; set; }
        public string ErrorString { get; set; }
    }
}

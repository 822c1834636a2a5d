/*
 * Answers a request for the list of variables that procedures can use, keyed by procedure type.
 * The host calls Initialize first, which reads the JSON request text from the current Hermes
 * transaction, deserializes it into a GetProcedureVariablesListRequest and keeps its window and
 * partition ids in two fields. Process then fills a GetProcedureVariablesListResponse from
 * GetVariables, serializes it to compact JSON with null properties left out, and stores that text
 * as the data of a new response on the same transaction. The variable list comes from a fixed
 * table in GetVariables, so the content of the reply does not depend on the ids that were read.
 */
using Newtonsoft.Json;
using ServiceDesk.Procedures.Model;
using Hermes;

namespace ServiceDesk.Procedures.ManageProcedures
{
    /// <summary>
    /// Returns the related to the procedure variables
    /// </summary>
    class GetProcedureVariablesListEndpoint : TransactionGenericBase
    {
        /// <summary>
        /// Copied from the deserialized request in Initialize, so it stays null until Initialize
        /// has run successfully.
        /// </summary>
        string _webWindowId;
        /// <summary>
        /// Copied from the request's PartitionId in Initialize, and also null before that call has
        /// completed.
        /// </summary>
        string _partitionID;

        /// <summary>
        /// Reads the raw request text from the current transaction and turns it into a typed
        /// request. The non-generic DeserializeObject(string, Type) overload returns object, so the
        /// cast is needed. Malformed JSON makes Json.NET throw here, before the base class runs. If
        /// the body is the JSON literal null, the call returns null, and the property reads below
        /// then throw a NullReferenceException.
        /// </summary>
        public override bool Initialize()
        {
            //get the request string
            string data = this.hermes.MTTransaction.Request.Data;

            //deserialize the request string
            GetProcedureVariablesListRequest oRequest = (GetProcedureVariablesListRequest)Newtonsoft.Json.JsonConvert.DeserializeObject(data, typeof(GetProcedureVariablesListRequest));

            // Both ids are copied into fields so that they outlive this method; the deserialized
            // request object itself is not kept.
            _webWindowId = oRequest.WebWindowId;
            // The request property is PartitionId while the field is _partitionID, so a rename has
            // to keep the two matched by hand rather than by name.
            _partitionID = oRequest.PartitionId;

            // The overall result of initialization is whatever the base class returns, so a false
            // from the base is passed on unchanged. The two fields are assigned before this call,
            // so they hold the request values even when the base reports failure.
            return base.Initialize();
        }

        /// <summary>
        /// Builds the reply after Initialize has run and always reports success. It does not read
        /// the stored ids. The only input to the reply is the table from GetVariables, which is
        /// serialized with Formatting.None, so the JSON has no indentation or line breaks.
        /// NullValueHandling.Ignore drops any property whose value is null, on the response or on
        /// any nested entry, instead of writing it out as null.
        /// </summary>
        public override bool Process()
        {
            // A new response object is made on each call, so nothing from an earlier request can
            // leak into this reply.
            GetProcedureVariablesListResponse oResponse = new GetProcedureVariablesListResponse();

            // GetVariables never returns null, so with nulls ignored the Variables property is
            // still always present in the serialized JSON. Its array order is the order that
            // reaches the caller.
            oResponse.Variables = GetVariables();

            //build result
            string returnString = Newtonsoft.Json.JsonConvert.SerializeObject(oResponse, Formatting.None,
                new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });

            // Set the response property as the serialized json object
            this.hermes.MTTransaction.Response = new Hermes.response();
            // The response object was just replaced with a fresh Hermes.response, so any earlier
            // response on the transaction is discarded, and only Data is set on the new one.
            this.hermes.MTTransaction.Response.Data = returnString;

            // Success is returned unconditionally. A failure in serialization would surface as an
            // exception rather than as false.
            return true;
        }

        /// <summary>
        /// Returns the complete catalogue of procedure variables as new ProcedureVariable objects
        /// on every call, so a caller can change the array or its entries without affecting later
        /// calls or other callers. Being static, it can be used without an instance, and it needs
        /// neither Initialize nor the transaction. Each entry pairs one variable name with the set
        /// of procedure types that may use it.
        /// </summary>
        public static ProcedureVariable[] GetVariables()
        {
            // The table has two blocks with disjoint type sets. The first 41 entries are tagged
            // TICKET_DEDUP and TICKET_MAPPING. The next 63 are tagged ESCALATION, GOAL,
            // STAGE_ENTRY_EXIT, SUB_PROCEDURE and TICKET_CHANGE. Some names appear in both blocks
            // as separate entries, for example Assignee, Category, Machine, Priority, Status and
            // SubmitterName. Because the two type sets never overlap, filtering by one procedure
            // type yields each such name only once. Merging the entries by name instead would need
            // the two type arrays to be combined. Similar data can use different spellings in each
            // block, such as SubmitterEmail in the first and SubmitterEmailAddress in the second.
            // A name therefore has to be added to the block, or blocks, whose procedure types
            // should offer it. Each block is mostly alphabetical with exceptions, so the position
            // of an entry carries no meaning beyond its order in the reply.
            ProcedureVariable[] variables =
            {
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "Assignee" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "Body" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "Category" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "CCEmailAddr" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "EmailPriority" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "Hidden" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "ID" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "IsTicketRequest" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "Machine" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "MachineGroup" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "EmailHeaders" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "Organization" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "PartitionID" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "Priority" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "RawEml" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "ServiceDesk" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "Severity" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "SolutionType" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "SourceTag1" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "SourceTag2" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "SourceTag3" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "SourceTag6" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "SourceValue1" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "SourceValue2" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "SourceValue3" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "SourceValue4" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "SourceValue5" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "SourceValue6" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "SourceValue7" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "SourceValue8" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "SourceValue9" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "SourceValue10" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "SourceValue11" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "SourceValue12" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "Staff" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "Status" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "Subject" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "SubmitterEmail" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "SubmitterName" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "SubmitterPhone" },
            new ProcedureVariable { ProcedureTypes = new string[] {"TICKET_DEDUP", "TICKET_MAPPING"}, VariableString = "TargetEmailAddr" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "ActualTaskHours" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "AgentGuid" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "AllNotes" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "AllPublicNotes" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "ArchiveFlag" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "Assignee" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "AssigneeEmailAddress" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "Category" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "Changes" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "ChangesAsHtml" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "ClosedDateTime" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "CreateDateTime" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "Description" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "EditingUserName" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "EscalationDateTime" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "EscalationLevel" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "EstimatedTaskHours" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "ExpectedDueDate" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "FullMachineName" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "GoalDateTime" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "LastEditDateTime" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "LastPublicUpdate" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "Machine" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "MachineGroup" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "Manager" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "Organization" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "Owner" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "OwnerEmailAddress" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "PolicyName" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "Pool" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "PreviousStage" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "Priority" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "ProjectedDate" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "ReadFlag" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "RelatedTicketsAsBulletList" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "RelatedTicketsAsString" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "Resolution" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "ResolutionDateTime" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "ResolutionText" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "ServiceDesk" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "Severity" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "SourceType" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "Staff" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "StaffEmail" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "StaffPhone" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "Stage" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "StageStartDateTime" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "Status" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "SubmitterEmailAddress" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "SubmitterName" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "SubmitterType" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "Summary" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "TicketId" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "TicketURL" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "TotalHoursWorked" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "WorkOrder" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "WorkOrderName" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "WorkOrderNumber" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "WorkPerformedDateTime" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "CustomfieldId" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "ReasonforChange" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "BusinessAspectsofChange" },
            new ProcedureVariable { ProcedureTypes = new string[] {"ESCALATION", "GOAL", "STAGE_ENTRY_EXIT", "SUB_PROCEDURE", "TICKET_CHANGE"}, VariableString = "TechnicalImpact" },
            };
            // Note that we have to manually list these, which is unfortunately, but we do it once only.
            return variables;
        }
    }
}

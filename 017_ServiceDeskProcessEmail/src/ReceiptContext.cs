#region Imports

using System;
using System.Collections.Generic;
using System.Data;

using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using Pridavex.Scripting;

using ServiceDesk.Common.DataAccess.Asset;

#endregion

namespace ServiceDesk.ProcessEmail
{
    #region ReceiptContext Class

    /// <summary>
    /// Interface is only here in order to use Scripting. It provides 
    /// access to the custom fields of a received email or ticket request.
    /// </summary>
    public class ReceiptContext : IScriptProperty
    {
        #region Private Vars

        private string submitterEmail;
        private string submitterName;

        #endregion

        #region Fields
        /// <summary>
        /// TIcket ID
        /// </summary>
        public readonly decimal ID;

        /// <summary>
        /// Partition ID
        /// </summary>
        public readonly decimal PartitionID;

        internal readonly string Ref;

        /// <summary>
        /// TIcket Summary
        /// </summary>
        public readonly string Subject;

        /// <summary>
        /// TIcket details
        /// </summary> 
        public string Body;

        /// <summary>
        /// To address
        /// </summary>
        public readonly string TargetEmailAddr;

        /// <summary>
        /// CC address
        /// </summary>
        public readonly string CCEmailAddr;

        /// <summary>
        /// Headers extracted from message
        /// </summary>
        public readonly string EmailHeaders;

        /// <summary>
        /// Original email
        /// </summary>
        public readonly string RawEml;

        /// <summary>
        /// Email priority in string like "High", "Normal", "Low"
        /// </summary>
        public readonly string EmailPriority;

        /// <summary>
        /// Reply-To: address
        /// </summary>
        public readonly string ReplyToAddr;

        /// <summary>
        /// True when do not want the system create a ticket for the partiuclar email. 
        /// This flag has higher priority than HiddenFlag, which means UDF can override
        /// it later.
        /// </summary>
        public bool CancelTicketCreation;

        /// <summary>
        /// Template to be used to create notification. If empty, use the default template.
        /// </summary>
        public string EditingTemplate;

        /// <summary>
        /// Name of a service desk which will be used to create the ticket, if empty then use 
        /// default service desk specified on preferences page.
        /// </summary>
        public string ServiceDesk;
        /// <summary>
        /// CustomFieldList defined on GUI: bind by name from UI fields with users screen field names
        /// </summary>

        internal CustomFieldMap CustomFields;

        /// <summary>
        /// Notes that are queued here are read by other code in this assembly. This class itself
        /// never fills these lists.
        /// </summary>
        internal List<Note> AddedNotes;
        internal List<Note> AddedNotesWithTime;

        /// <summary>
        /// Ticket Assignee Ref
        /// </summary>
        public string Assignee;

        /// <summary>
        /// Ticket Status - will be guarenteed to be set on Status table name
        /// </summary>
        [ForeignKey(Table = "SDStatus", IncidentField = "Status")]
        public string Status;

        /// <summary>
        /// Ticket Priority - will be guarenteed to be set on Priority table name
        /// </summary>
        [ForeignKey(Table = "SDPriority", IncidentField = "Priority")]
        public string Priority;

        /// <summary>
        /// Ticket Severity - will be guarenteed to be set on Severity table name
        /// </summary>
        [ForeignKey(Table = "SDSeverity", IncidentField = "Severity")]
        public string Severity;

        /// <summary>
        /// Ticket Category - will be guarenteed to be set on Category table name
        /// </summary>
        [ForeignKey(Table = "SDCategory", IncidentField = "Category")]
        public string Category;

        /// <summary>
        /// Ticket SubCategory - will be guarenteed to be set on SubCategory table name
        /// </summary>
        [ForeignKey(Table = "SDSubCategory", IncidentField = "SubCategory")]
        public string SubCategory;

        /// <summary>
        /// Ticket SolutionType - will be guarenteed to be set on SolutionType table name
        /// </summary>
        [ForeignKey(Table = "SDSolutionType", IncidentField = "Resolution")]
        public string SolutionType;

        /// <summary>
        /// Ticket AssocMachineId
        /// </summary>
        public string Machine;

        /// <summary>
        /// Ticket AssocMachineGroupId
        /// </summary>
        public string MachineGroup;

        /// <summary>
        /// Ticket AssocOrgId
        /// </summary>
        [ForeignKey(Table = "Organization", Column = "REF", UseServiceDesk = false, IncidentField = "Organization")]
        public string Organization;

        /// <summary>
        /// Ticket Assignee Staff ID
        /// </summary>
        public string Staff;

        /// <summary>
        /// Ticket Phone
        /// </summary>
        public string SubmitterPhone;

        /// <summary>
        /// Allows the creation / update of hidden tickets
        /// </summary>
        public bool Hidden;

        /// <summary>
        /// The Ticket Type. For example if source type is 'Mail' then SourceValue1 is ticket id ('ref') and SourceValue2 is mailbox id ('partition_id')
        /// </summary>
        public readonly string SourceType;

        public readonly string SourceTag1;
        public readonly string SourceValue1;

        public readonly string SourceTag2;
        public readonly string SourceValue2;

        public readonly string SourceTag3;
        public readonly string SourceValue3;

        public readonly string SourceTag4;

        public readonly string SourceTag5;

        public readonly string SourceTag6;

        public readonly string SourceTag7;

        public readonly string SourceTag8;

        public readonly string SourceTag9;

        public readonly string SourceTag10;

        public readonly string SourceTag11;

        public readonly string SourceTag12;

        public readonly string SourceValue4;

        public readonly string SourceValue5;

        public readonly string SourceValue6;

        public readonly string SourceValue7;

        public readonly string SourceValue8;

        public readonly string SourceValue9;

        public readonly string SourceValue10;

        public readonly string SourceValue11;

        public readonly string SourceValue12;

        /// <summary>
        /// The ticket associated agent when associated to a Information Technology service desk. Only used in service desks created by the ticket request wizard.
        /// </summary>
        public readonly string AssocAssetId;

        /// <summary>
        /// True when the context was created from a ticket request record.
        /// </summary>
        public readonly bool IsTicketRequest;
        /// <summary>
        /// Holds 0, 1 or 2 according to the constructor that built the context. IsTicketRequest
        /// alone does not separate the two request kinds.
        /// </summary>
        internal readonly int IsTicketRequestVal;

        /// <summary>
        ///  Represents the ticket just created or updated. Is null otherwise.
        /// </summary>
        internal Incident Incident;


        /// <summary>
        /// This is copied from the receipt in the email constructor. Record-based contexts leave it
        /// false.
        /// </summary>
        public bool bExceededMaxChars;

        /// <summary>
        /// Specifies a ticket ID or reference.
        /// </summary>
        public readonly string ReuseIncidentId;

        /// <summary>
        /// True when this request was detected by checking the toqenKey. False if the previous
        /// "match" and "updated" flow was used.
        /// </summary>
        public bool DuplicateTicketRequest;

        /// <summary>
        /// Returns null when the context represents the Default service desk. Note due to backwards
        /// compatibility the EmailSourceRef is null in that situation.
        /// </summary>
        internal ServiceDeskDefinition ServiceDeskDef;

        /// <summary>
        /// This is filled only from an email receipt. Contexts built from records leave it null.
        /// </summary>
        internal Attachment[] Attachments;

        #endregion

        #region Constructors

        /// <summary>
        /// Loads the fields shared by both kinds of ticket request record. Missing submitter and
        /// machine columns become empty strings rather than null.
        /// </summary>
        private ReceiptContext(DataRecord dr)
        {
            // A record without a PartitionID column falls back to partition 1.
            this.PartitionID = dr.FindValue("PartitionID", (decimal)1);
            submitterEmail = dr.FindValue("SUBMITTEREMAILADDR", "");
            submitterName = dr.FindValue("SUBMITTERNAME", "");
            Machine = dr.FindValue("assocMachineID", "");
            MachineGroup = dr.FindValue("assocMachineGroupID", "");
        }

        /// <summary>
        /// Only the record constructors set Ref from the "ID" column. The email constructor takes
        /// it from receipt.REF instead.
        /// </summary>
        public ReceiptContext(DataRecord dr, bool ticRequest)
            : this(dr)
        {
            this.Ref = dr.FindValue("ID", "");
            this.Subject = dr.FindValue("SUBJ", "");
            this.ReuseIncidentId = dr.FindValue("SDINCIDENTREF", string.Empty);
            this.SourceType = dr.FindValue("SourceType", "");
            this.SourceValue1 = dr.FindValue("SourceValue1", "");
            this.SourceValue2 = dr.FindValue("SourceValue2", "");

            if (ticRequest)
            {// Ticket request:
                // Carriage returns are dropped before line feeds become breaks, so each CRLF turns
                // into a single break. For example, "a\r\nb\nc" becomes "a<br/>b<br/>c".
                this.Body = dr.FindValue("BODY", "").Replace("\r", "").Replace("\n", "<br/>");
                this.SourceTag1 = dr.FindValue("SourceTag1", "");
                this.SourceTag2 = dr.FindValue("SourceTag2", "");
                this.SourceTag3 = dr.FindValue("SourceTag3", "");
                this.SourceTag4 = dr.FindValue("SourceTag4", "");
                this.SourceTag5 = dr.FindValue("SourceTag5", "");
                this.SourceTag6 = dr.FindValue("SourceTag6", "");
                this.SourceTag7 = dr.FindValue("SourceTag7", "");
                this.SourceTag8 = dr.FindValue("SourceTag8", "");
                this.SourceTag9 = dr.FindValue("SourceTag9", "");
                this.SourceTag10 = dr.FindValue("SourceTag10", "");
                this.SourceTag11 = dr.FindValue("SourceTag11", "");
                this.SourceTag12 = dr.FindValue("SourceTag12", "");
                this.SourceValue3 = dr.FindValue("SourceValue3", "");
                this.SourceValue4 = dr.FindValue("SourceValue4", "");
                this.SourceValue5 = dr.FindValue("SourceValue5", "");
                this.SourceValue6 = dr.FindValue("SourceValue6", "");
                this.SourceValue7 = dr.FindValue("SourceValue7", "");
                this.SourceValue8 = dr.FindValue("SourceValue8", "");
                this.SourceValue9 = dr.FindValue("SourceValue9", "");
                this.SourceValue10 = dr.FindValue("SourceValue10", "");
                this.SourceValue11 = dr.FindValue("SourceValue11", "");
                this.SourceValue12 = dr.FindValue("SourceValue12", "");
                this.AssocAssetId = dr.FindValue("assocAssetId", "");
                // IsTicketRequestVal is 1 for a ticket request that carries source tags and
                // values.
                this.IsTicketRequestVal = 1;
            }
            else
            { // Service Desk Ticket Request only
                this.ServiceDesk = dr.FindValue("serviceDeskName", "");
                // IsTicketRequestVal is 2 for a service desk ticket request. This path reads only
                // the desk name, so the source tags, SourceValue3 to SourceValue12 and
                // AssocAssetId stay null.
                this.IsTicketRequestVal = 2;
            }
            // Both record-based paths mark the context as a ticket request, whatever the value of
            // ticRequest.
            IsTicketRequest = true;
        }

        /// <summary>
        /// Represents the received email with its ticket based information.
        /// </summary>
        /// <param name="receipt">The received email, cannot be null.</param>
        public ReceiptContext(Receipt receipt)
        {
            // The receipt must not be null, because its members are read without a check.
            this.PartitionID = receipt.PartitionID;
            this.Ref = receipt.REF;
            this.Subject = receipt.SDSubj;
            this.Body = receipt.SDBody;
            this.SourceType = receipt.SDSourceType;
            this.SourceValue1 = receipt.SDSourceRef1;
            this.SourceValue2 = receipt.SDSourceRef2;
            this.Hidden = receipt.HiddenFlag;
            this.TargetEmailAddr = receipt.TargetEmailAddr;
            this.submitterEmail = receipt.SubmitterEmailAddr;
            this.submitterName = receipt.SubmitterName;
            this.Machine = receipt.AssocMachineId;
            this.MachineGroup = receipt.AssocMachineGroupId;
            this.Attachments = receipt.Attachments;
            this.Incident = receipt.Incident;

            // ServiceDeskDef is taken only from an existing incident. For a new ticket it stays
            // null, and SetValue then stores any field name and value without checking them
            // against a definition.
            if ((this.Incident != null) && (this.Incident.ServiceDeskDefinition != null))
            {
                this.ServiceDeskDef = this.Incident.ServiceDeskDefinition;
            }
            this.CCEmailAddr = receipt.CCEmailAddr;
            this.RawEml = receipt.RawEml;
            this.EmailHeaders = receipt.EmailHeaders;
            this.ReplyToAddr = receipt.ReplyToAddr;
            this.EmailPriority = receipt.EmailPriority;
            this.bExceededMaxChars = receipt.bExceededMaxChars;
            this.ReuseIncidentId = receipt.ReuseIncidentId;
            // IsTicketRequestVal is 0 for contexts built from a received email.
            this.IsTicketRequestVal = 0;
            this.IsTicketRequest = false;

            // An asset is looked up by group name only when a machine group is given and no
            // machine is. In every other case AssocAssetId stays null.
            if (!string.IsNullOrWhiteSpace(receipt.AssocMachineGroupId) && string.IsNullOrWhiteSpace(receipt.AssocMachineId))
            {
                this.AssocAssetId = AssetDataProvider.GetInventoryAssetIDByMachineGroupName(receipt.AssocMachineGroupId, receipt.PartitionID).ToString();
            }
        }

        /// <summary>
        /// Convert a value that might be "null" to a normal null string
        /// </summary>
        /// <param name="row"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        private string GetNonNullValue(DataRow row, string columnName)
        {
            return row.IsNull(columnName) ? null : row[columnName].ToString();
        }

        /// <summary>
        /// Scripts can read the submitter email, but only code in this assembly can change it.
        /// </summary>
        public string SubmitterEmail
        {
            get { return submitterEmail; }
            internal set { submitterEmail = value; }
        }

        /// <summary>
        /// This is the same backing field as SubmitterEmail, so a set through either property
        /// changes both.
        /// </summary>
        public string SubmitterEmailAddress
        {
            get { return submitterEmail; }
            internal set { submitterEmail = value; }
        }


        public string SubmitterName
        {
            get { return submitterName; }
            internal set { submitterName = value; }
        }

        #endregion

        /// <summary>
        /// Returns true when the receipt will update an existing ticket. Returns false when it creates a new ticket.
        /// Note this value is only known for sure AFTER the ticket creation or update.
        /// </summary>
        public bool IsTicketUpdate
        {
            // This is false before the ticket is created or updated, even when the receipt will
            // later update an existing ticket.
            get { return Incident != null; }
        }

        #region Methods - IScriptProperty Members
        /// <summary>
        /// Every known custom field reports string, because SetValue only ever stores strings or
        /// null. Unknown names give null.
        /// </summary>
        public Type GetPropertyType(string propertyName)
        {

            Type t = null;
            if (CustomFields != null)
            {
                if (CustomFields.ContainsKey(propertyName))
                {
                    t = typeof(string);
                }
            }
            return t;
        }

        /// <summary>
        /// Returns null both for an unknown name and for a field stored as null, so callers cannot
        /// tell those two cases apart.
        /// </summary>
        public object GetValue(string propertyName)
        {
            object r = null;
            if (CustomFields != null)
            {
                if (CustomFields.ContainsKey(propertyName))
                {
                    r = CustomFields[propertyName];
                }
            }
            return r;
        }

        /// <summary>
        /// sets custom property from the script
        /// </summary>
        public void SetValue(string propertyName, object value)
        {
            // The map is created on the first set. Until then GetValue and GetPropertyType return
            // null for every name.
            if (CustomFields == null)
                CustomFields = new CustomFieldMap();

            // Use value from the definition when value is from a custom list.
            if (this.ServiceDeskDef != null)
            {
                // A null value is stored as an empty string here. This differs from the branch
                // without a definition, which keeps a null.
                string newValue = value != null ? value.ToString() : "";
                // When the definition has no custom field list, nothing is stored and nothing is
                // thrown.
                if (this.ServiceDeskDef.CustomFields != null)
                {
                    bool bNameFound = false;
                    foreach (CustomFieldType f in this.ServiceDeskDef.CustomFields)
                    {
                        // Field names match without regard to case, but the map key is the
                        // propertyName exactly as the script passed it. "Region" and "region" can
                        // therefore become two separate entries.
                        if (String.Compare(f.FieldName, propertyName, true) == 0)
                        {
                            bNameFound = true;
                            if (f.FieldFormat == FieldFormat.List)
                            {
                                // Validate the predefined set of values
                                bool bFound = false;
                                foreach (RefItem ri in f.Values)
                                {
                                    if (String.Compare(ri.Value, newValue, true) == 0)
                                    {
                                        // The stored value takes the casing of the list
                                        // definition, not the script's input. For example, "high"
                                        // matches the definition value "High" and is stored as
                                        // "High".
                                        newValue = ri.Value; // don't change the original value from the definition
                                        bFound = true;
                                        break;
                                    }
                                }
                                // Constraint on the enumeration values of the custom field.
                                if (bFound == false)
                                {
                                    // Nothing has been written to CustomFields when this throws,
                                    // so any earlier value for the field stays as it was.
                                    string errorMessageNoPartition = String.Format("CustomField '{0}' value '{1}' not found in list definition", propertyName, newValue);
                                    throw new ApplicationException(errorMessageNoPartition);
                                }
                            }
                            if (!(this.CustomFields.ContainsKey(propertyName)))
                            {
                                this.CustomFields.Add(propertyName, newValue);
                            }
                            else
                            {
                                this.CustomFields[propertyName] = newValue;
                            }
                            break;
                        }
                    }
                    // Once a service desk definition is present, only fields declared in it can be
                    // set. Any other name stops the script with an exception.
                    if (!bNameFound)
                    {
                        string errorMessageNoPartition = String.Format("ServiceDesk definition for '{0}' does not contain the CustomField '{1}'", this.ServiceDeskDef.Name, propertyName);
                        throw new ApplicationException(errorMessageNoPartition);
                    }
                }
            }
            else
            {
                if (!(this.CustomFields.ContainsKey(propertyName)))
                {
                    // A null is stored only when the key is new. Setting null on an existing key
                    // leaves its previous value in place.
                    if (value == null)
                    {
                        this.CustomFields.Add(propertyName, null);
                    }
                    else
                    {
                        this.CustomFields.Add(propertyName, value.ToString());
                    }
                }
                else if (value != null)
                {
                    this.CustomFields[propertyName] = value.ToString();
                }
            }
        }
        #endregion
    }
    #endregion
}

// The typed DataSets of 005's contexts that the repo lacks (each used only by its context), with their table
// adapters: each table has the columns of its database table that the contexts and the transactions on them
// read and write, and the relations that tie its rows to their parent rows; each adapter loads its table whole
// and saves its changes on the database table of the same name (on the 005 connection-string setting unless
// the context gives it the platform connection).
namespace Pridavex.Context.SDMaintMisc {
    using System.Data;

    /// <summary>The access rules of the desk roles.</summary>
    public partial class dsSDAccessRules : DataSet {
        /// <summary>
        /// Each table is added before any relation is built, because a DataRelation can only join
        /// tables that already belong to this DataSet. The typed properties are set in the same
        /// statements as the adds.
        /// </summary>
        public dsSDAccessRules() {
            DataSetName = "dsSDAccessRules";
            Tables.Add(SDAccess = new SDAccessDataTable());
            Tables.Add(SDAccessDtl = new SDAccessDtlDataTable());
            // Both columns are decimal: "id:d" from Base and "sdAccessFK:d". A DataRelation needs
            // equal column types. Passing false creates no unique or foreign-key constraint, so
            // detail rows can be filled before their rule rows, or without them.
            Relations.Add(new DataRelation("AccessDetails", SDAccess.Columns["id"], SDAccessDtl.Columns["sdAccessFK"], false));
        }

        /// <summary>
        /// Holds the same instance that was added to Tables. Code can reach it through this
        /// property or through Tables["SDAccess"].
        /// </summary>
        public SDAccessDataTable SDAccess { get; private set; }

        public SDAccessDtlDataTable SDAccessDtl { get; private set; }

        /// <summary>
        /// With Base in front, the table starts with the id key and the common columns. Then it
        /// adds rowDesc as text and two decimal foreign keys.
        /// </summary>
        public class SDAccessDataTable : SDMaintMiscTable { public SDAccessDataTable() : base("SDAccess", Base + "rowDesc sdRoleFK:d orgServDeskDefnFK:d") { } }

        /// <summary>
        /// For example, "accessType:i" becomes an int column and "fieldRef" a string column, since
        /// fieldRef has no kind. The column sdAccessFK is the child side of the AccessDetails
        /// relation.
        /// </summary>
        public class SDAccessDtlDataTable : SDMaintMiscTable { public SDAccessDtlDataTable() : base("SDAccessDtl", Base + "sdAccessFK:d fieldRef accessType:i") { } }

    }

    /// <summary>A desk's custom fields and their list values.</summary>
    public partial class dsSDAddFields : DataSet {
        /// <summary>
        /// The desk table is the parent of CustomFields, which in turn is the parent of the list
        /// values. The two relations therefore form a chain of three levels.
        /// </summary>
        public dsSDAddFields() {
            DataSetName = "dsSDAddFields";
            Tables.Add(CustomFields = new CustomFieldsDataTable());
            Tables.Add(CustomFieldListValues = new CustomFieldListValuesDataTable());
            Tables.Add(OrgServDeskDefn = new OrgServDeskDefnDataTable());
            // Rows of CustomFields are matched to a desk by deskID. Because no constraint is
            // created, custom fields whose desk is not loaded stay in the table.
            Relations.Add(new DataRelation("AddFields", OrgServDeskDefn.Columns["id"], CustomFields.Columns["deskID"], false));
            // GetChildRows on a custom field row follows this relation to the field's list values,
            // matched by customFieldID.
            Relations.Add(new DataRelation("Values", CustomFields.Columns["id"], CustomFieldListValues.Columns["customFieldID"], false));
        }

        public CustomFieldsDataTable CustomFields { get; private set; }

        public CustomFieldListValuesDataTable CustomFieldListValues { get; private set; }

        public OrgServDeskDefnDataTable OrgServDeskDefn { get; private set; }

        /// <summary>
        /// No Base here, so status, tranId, effId and hasUserData are absent. "id:d" still comes
        /// first, so id is made the primary key. "SDFieldFormat=fieldFormat" adds a string column
        /// named SDFieldFormat and stores fieldFormat under KTableAdapter.DbColumnProperty as its
        /// database name.
        /// </summary>
        public class CustomFieldsDataTable : SDMaintMiscTable { public CustomFieldsDataTable() : base("CustomFields", "id:d ref partitionId:d caption title fieldNameRef SDFieldFormat=fieldFormat defaultValue fieldOrder:i deskID:d") { } }

        /// <summary>
        /// Like CustomFields, this table does not use Base. fieldOrder is an int column, and
        /// customFieldID is the decimal column that links each value to its field.
        /// </summary>
        public class CustomFieldListValuesDataTable : SDMaintMiscTable { public CustomFieldListValuesDataTable() : base("CustomFieldListValues", "id:d ref partitionId:d listValue fieldOrder:i customFieldID:d") { } }

        /// <summary>
        /// Only the desk's description and prefix are added to the Base columns. This table serves
        /// mainly as the parent side of the AddFields relation.
        /// </summary>
        public class OrgServDeskDefnDataTable : SDMaintMiscTable { public OrgServDeskDefnDataTable() : base("OrgServDeskDefn", Base + "rowDesc sdPrefix") { } }

    }

    /// <summary>The covered hours (coverage schedules), their days and holidays.</summary>
    public partial class dsSDHoursCovered : DataSet {
        /// <summary>
        /// SDHours is the parent of two relations, one to the day rows and one to the holidays.
        /// Both are keyed on the same column name, SDHoursFK.
        /// </summary>
        public dsSDHoursCovered() {
            DataSetName = "dsSDHoursCovered";
            Tables.Add(SDHours = new SDHoursDataTable());
            Tables.Add(SDHoursDtl = new SDHoursDtlDataTable());
            Tables.Add(SDHoursHoliday = new SDHoursHolidayDataTable());
            // Each SDHoursDtl row points to its schedule through SDHoursFK. No constraint is
            // created, so a detail row with an unknown schedule id is still accepted.
            Relations.Add(new DataRelation("HoursDetails", SDHours.Columns["id"], SDHoursDtl.Columns["SDHoursFK"], false));
            // Holidays hang off the same parent id as the day rows. The two relations need
            // distinct names, because relation names must be unique within a DataSet.
            Relations.Add(new DataRelation("HoursHolidays", SDHours.Columns["id"], SDHoursHoliday.Columns["SDHoursFK"], false));
        }

        public SDHoursDataTable SDHours { get; private set; }

        public SDHoursDtlDataTable SDHoursDtl { get; private set; }

        public SDHoursHolidayDataTable SDHoursHoliday { get; private set; }

        public class SDHoursDataTable : SDMaintMiscTable { public SDHoursDataTable() : base("SDHours", Base + "rowDesc") { } }

        /// <summary>
        /// SDBegHour and SDEndHour are int columns, while startTime and endTime have no kind and
        /// are therefore strings, not DateTime. sdTimeZoneOffset is an int column, and
        /// SDHoursHolidayFK is a decimal reference.
        /// </summary>
        public class SDHoursDtlDataTable : SDMaintMiscTable { public SDHoursDtlDataTable() : base("SDHoursDtl", Base + "SDHoursFK:d SDDaysCovered SDBegHour:i SDEndHour:i startTime endTime sdTimeZone sdTimeZoneOffset:i SDHoursHolidayFK:d rowDesc") { } }

        /// <summary>
        /// "holidayDate:t" makes holidayDate a DateTime column. It is the only date-typed column in
        /// this DataSet.
        /// </summary>
        public class SDHoursHolidayDataTable : SDMaintMiscTable { public SDHoursHolidayDataTable() : base("SDHoursHoliday", Base + "SDHoursFK:d holidayDate:t rowDesc") { } }

    }

    /// <summary>The email readers of the desks and their status.</summary>
    public partial class dsSDMailConfigures : DataSet {
        /// <summary>
        /// TreePresNode is added as a table but takes part in no relation. Its rows are reached
        /// only through the table itself.
        /// </summary>
        public dsSDMailConfigures() {
            DataSetName = "dsSDMailConfigures";
            Tables.Add(SDEMailConfigure = new SDEMailConfigureDataTable());
            Tables.Add(SDEmailStatus = new SDEmailStatusDataTable());
            Tables.Add(TreePresNode = new TreePresNodeDataTable());
            // A status row belongs to a reader through currentConfigureFK. Both that column and
            // the id column are decimal, as the relation requires.
            Relations.Add(new DataRelation("EmailStatus", SDEMailConfigure.Columns["id"], SDEmailStatus.Columns["currentConfigureFK"], false));
        }

        public SDEMailConfigureDataTable SDEMailConfigure { get; private set; }

        public SDEmailStatusDataTable SDEmailStatus { get; private set; }

        public TreePresNodeDataTable TreePresNode { get; private set; }

        /// <summary>
        /// The four columns ending in Flag are one-character strings, because the "f" kind gives a
        /// string column with MaxLength 1. hostPort is an int column, and the three FK columns are
        /// decimal references.
        /// </summary>
        public class SDEMailConfigureDataTable : SDMaintMiscTable { public SDEMailConfigureDataTable() : base("SDEMailConfigure", Base + "emailAddress hostName hostType hostPort:i hostLoginName hostLoginPassword useSSLFlag:f hostReply parseHtmlFlag:f kProcReceiptMapFK:d kProcReceiptDupFK:d defaultServiceDeskFK:d disableReaderFlag:f") { } }

        /// <summary>
        /// pollInterval is an int column and lastPoll a DateTime column. currentConfigureFK ties
        /// the row to its reader.
        /// </summary>
        public class SDEmailStatusDataTable : SDMaintMiscTable { public SDEmailStatusDataTable() : base("SDEmailStatus", Base + "pollInterval:i lastPoll:t currentConfigureFK:d") { } }

        /// <summary>
        /// parentNodeFK refers to another TreePresNode row, but no relation is declared for it, so
        /// child nodes cannot be reached through GetChildRows.
        /// </summary>
        public class TreePresNodeDataTable : SDMaintMiscTable { public TreePresNodeDataTable() : base("TreePresNode", Base + "parentNodeFK:d treePresFK:d treeNodeTypeFK:d treeNodeName treeNodeObjectFK:d") { } }

    }

    /// <summary>The desk roles, their access rules and preferences.</summary>
    public partial class dsSDRoles : DataSet {
        /// <summary>
        /// SDRole is the parent of both SDAccess and SDIncidentAdmin. Both relations join on the
        /// sdRoleFK column.
        /// </summary>
        public dsSDRoles() {
            DataSetName = "dsSDRoles";
            Tables.Add(SDRole = new SDRoleDataTable());
            Tables.Add(SDAccess = new SDAccessDataTable());
            Tables.Add(SDIncidentAdmin = new SDIncidentAdminDataTable());
            // This relation links the role's access rows, and it is the same link that
            // dsSDAccessRules does not declare. In that DataSet, SDAccess is only the parent of
            // its detail rows.
            Relations.Add(new DataRelation("RoleAccess", SDRole.Columns["id"], SDAccess.Columns["sdRoleFK"], false));
            Relations.Add(new DataRelation("RoleAdmins", SDRole.Columns["id"], SDIncidentAdmin.Columns["sdRoleFK"], false));
        }

        public SDRoleDataTable SDRole { get; private set; }

        public SDAccessDataTable SDAccess { get; private set; }

        public SDIncidentAdminDataTable SDIncidentAdmin { get; private set; }

        public class SDRoleDataTable : SDMaintMiscTable { public SDRoleDataTable() : base("SDRole", Base + "rowDesc") { } }

        /// <summary>
        /// This type is separate from dsSDAccessRules.SDAccessDataTable even though the column list
        /// is identical, because each DataSet has its own nested table types.
        /// </summary>
        public class SDAccessDataTable : SDMaintMiscTable { public SDAccessDataTable() : base("SDAccess", Base + "rowDesc sdRoleFK:d orgServDeskDefnFK:d") { } }

        /// <summary>
        /// This is the widest column list in the file. It includes three color strings, two int
        /// parameters for incCalcMethod, and the int columns emailSendDelay and refreshInterval.
        /// </summary>
        public class SDIncidentAdminDataTable : SDMaintMiscTable { public SDIncidentAdminDataTable() : base("SDIncidentAdmin", Base + "sdParticipantFK:d sdRoleFK:d adminGroupId:i partnerUserFK:d defaultServDeskDefnFK:d color1 color2 color3 incCalcMethod incCalcParam1:i incCalcParam2:i columnSelect emailSendDelay:i refreshInterval:i") { } }

    }

    /// <summary>The policies with the covered hours and the procedure variables they set.</summary>
    public partial class dsSDPolicies : DataSet {
        /// <summary>
        /// SDPolicyKVarAssoc is the child of two relations: it joins one policy to one procedure
        /// variable. SDPolicy is also a child, of SDHours.
        /// </summary>
        public dsSDPolicies() {
            DataSetName = "dsSDPolicies";
            Tables.Add(SDHours = new SDHoursDataTable());
            Tables.Add(SDPolicy = new SDPolicyDataTable());
            Tables.Add(SDPolicyKVarAssoc = new SDPolicyKVarAssocDataTable());
            Tables.Add(KProcVar = new KProcVarDataTable());
            // The schedule is the parent here, so a policy row reaches its covered hours through
            // GetParentRow on this relation.
            Relations.Add(new DataRelation("PolicyHours", SDHours.Columns["id"], SDPolicy.Columns["SDHoursFK"], false));
            Relations.Add(new DataRelation("PolicyVariables", SDPolicy.Columns["id"], SDPolicyKVarAssoc.Columns["sdPolicyFK"], false));
            // Here the variable table is the parent of the association rows. A policy's variables
            // are found by going from the policy to its association rows, then to each row's
            // parent in KProcVar.
            Relations.Add(new DataRelation("Variable", KProcVar.Columns["id"], SDPolicyKVarAssoc.Columns["kProcVarFK"], false));
        }

        public SDHoursDataTable SDHours { get; private set; }

        public SDPolicyDataTable SDPolicy { get; private set; }

        public SDPolicyKVarAssocDataTable SDPolicyKVarAssoc { get; private set; }

        public KProcVarDataTable KProcVar { get; private set; }

        public class SDHoursDataTable : SDMaintMiscTable { public SDHoursDataTable() : base("SDHours", Base + "rowDesc") { } }

        /// <summary>
        /// The five flag columns are each a one-character string. SDHoursFK is the child side of
        /// PolicyHours.
        /// </summary>
        public class SDPolicyDataTable : SDMaintMiscTable { public SDPolicyDataTable() : base("SDPolicy", Base + "rowDesc SDHoursFK:d orgServDeskDefnFK:d contactEmailFlag:f contactPhoneFlag:f contactIMFlag:f accessKnowledgeFlag:f timeMeasuredFlag:f") { } }

        /// <summary>
        /// varValue is text. The association row holds the value that the policy gives the
        /// variable.
        /// </summary>
        public class SDPolicyKVarAssocDataTable : SDMaintMiscTable { public SDPolicyKVarAssocDataTable() : base("SDPolicyKVarAssoc", Base + "sdPolicyFK:d kProcVarFK:d varValue") { } }

        /// <summary>
        /// InternalFlag is a one-character string. KProcSet and KProcValue have no kind and are
        /// therefore strings.
        /// </summary>
        public class KProcVarDataTable : SDMaintMiscTable { public KProcVarDataTable() : base("KProcVar", Base + "rowDesc defaultValue KProcSet InternalFlag:f KProcValue") { } }

    }

    /// <summary>The desk participants with their users, roles and preferences.</summary>
    public partial class dsSDParticipants : DataSet {
        /// <summary>
        /// SDParticipant is a child of PartnerUser and of SDRole, and it is the parent of
        /// SDIncidentAdmin.
        /// </summary>
        public dsSDParticipants() {
            DataSetName = "dsSDParticipants";
            Tables.Add(SDParticipant = new SDParticipantDataTable());
            Tables.Add(PartnerUser = new PartnerUserDataTable());
            Tables.Add(SDRole = new SDRoleDataTable());
            Tables.Add(SDIncidentAdmin = new SDIncidentAdminDataTable());
            // The user table is the parent, so each participant finds its user with GetParentRow,
            // matched by partnerUserFK.
            Relations.Add(new DataRelation("ParticipantUser", PartnerUser.Columns["id"], SDParticipant.Columns["partnerUserFK"], false));
            Relations.Add(new DataRelation("ParticipantRole", SDRole.Columns["id"], SDParticipant.Columns["sdRoleFK"], false));
            // Admin rows are matched to participants by sdParticipantFK. They also have an
            // sdRoleFK column, but no relation ties them to SDRole in this DataSet.
            Relations.Add(new DataRelation("ParticipantAdmin", SDParticipant.Columns["id"], SDIncidentAdmin.Columns["sdParticipantFK"], false));
        }

        public SDParticipantDataTable SDParticipant { get; private set; }

        public PartnerUserDataTable PartnerUser { get; private set; }

        public SDRoleDataTable SDRole { get; private set; }

        public SDIncidentAdminDataTable SDIncidentAdmin { get; private set; }

        public class SDParticipantDataTable : SDMaintMiscTable { public SDParticipantDataTable() : base("SDParticipant", Base + "partnerUserFK:d sdRoleFK:d rowDesc") { } }

        /// <summary>
        /// Beyond the Base columns, only adminId is added, as an int column.
        /// </summary>
        public class PartnerUserDataTable : SDMaintMiscTable { public PartnerUserDataTable() : base("PartnerUser", Base + "adminId:i") { } }

        public class SDRoleDataTable : SDMaintMiscTable { public SDRoleDataTable() : base("SDRole", Base + "rowDesc") { } }

        /// <summary>
        /// This version has only the first five columns after Base that dsSDRoles' SDIncidentAdmin
        /// has. The color, calculation and interval columns are absent here.
        /// </summary>
        public class SDIncidentAdminDataTable : SDMaintMiscTable { public SDIncidentAdminDataTable() : base("SDIncidentAdmin", Base + "sdParticipantFK:d sdRoleFK:d adminGroupId:i partnerUserFK:d defaultServDeskDefnFK:d") { } }

    }

    /// <summary>The participant pools and their members.</summary>
    public partial class dsSDParticipantPools : DataSet {
        /// <summary>
        /// SDAssignPartPool works as a link table: each of its rows joins one participant to one
        /// pool, through two relations.
        /// </summary>
        public dsSDParticipantPools() {
            DataSetName = "dsSDParticipantPools";
            Tables.Add(SDParticipant = new SDParticipantDataTable());
            Tables.Add(SDParticipantPool = new SDParticipantPoolDataTable());
            Tables.Add(SDAssignPartPool = new SDAssignPartPoolDataTable());
            // A pool's members are found with GetChildRows on this relation. Each member row's
            // participant is then found through MemberParticipant.
            Relations.Add(new DataRelation("PoolMembers", SDParticipantPool.Columns["id"], SDAssignPartPool.Columns["sdParticipantPoolFK"], false));
            Relations.Add(new DataRelation("MemberParticipant", SDParticipant.Columns["id"], SDAssignPartPool.Columns["sdParticipantFK"], false));
        }

        public SDParticipantDataTable SDParticipant { get; private set; }

        public SDParticipantPoolDataTable SDParticipantPool { get; private set; }

        public SDAssignPartPoolDataTable SDAssignPartPool { get; private set; }

        /// <summary>
        /// This table has the same columns as dsSDParticipants' SDParticipant, but it is a separate
        /// nested type.
        /// </summary>
        public class SDParticipantDataTable : SDMaintMiscTable { public SDParticipantDataTable() : base("SDParticipant", Base + "partnerUserFK:d sdRoleFK:d rowDesc") { } }

        public class SDParticipantPoolDataTable : SDMaintMiscTable { public SDParticipantPoolDataTable() : base("SDParticipantPool", Base + "rowDesc orgServDeskDefnFK:d") { } }

        public class SDAssignPartPoolDataTable : SDMaintMiscTable { public SDAssignPartPoolDataTable() : base("SDAssignPartPool", Base + "sdParticipantFK:d sdParticipantPoolFK:d") { } }

    }

    /// <summary>The messages and their attachments.</summary>
    public partial class dsMessages : DataSet {
        /// <summary>
        /// Attachments are children of messages through messagesFK. There is no constraint, so
        /// attachment rows can be filled before their messages.
        /// </summary>
        public dsMessages() {
            DataSetName = "dsMessages";
            Tables.Add(MESSAGES = new MESSAGESDataTable());
            Tables.Add(MESSAGEATTACHMENTS = new MESSAGEATTACHMENTSDataTable());
            Relations.Add(new DataRelation("Attachments", MESSAGES.Columns["id"], MESSAGEATTACHMENTS.Columns["messagesFK"], false));
        }

        public MESSAGESDataTable MESSAGES { get; private set; }

        public MESSAGEATTACHMENTSDataTable MESSAGEATTACHMENTS { get; private set; }

        /// <summary>
        /// sentDateTime is the only DateTime column. msgTo, msgFrom, msgSubject and msgBody are
        /// strings without a MaxLength.
        /// </summary>
        public class MESSAGESDataTable : SDMaintMiscTable { public MESSAGESDataTable() : base("MESSAGES", Base + "msgTo msgFrom msgSubject msgBody sentDateTime:t") { } }

        public class MESSAGEATTACHMENTSDataTable : SDMaintMiscTable { public MESSAGEATTACHMENTSDataTable() : base("MESSAGEATTACHMENTS", Base + "messagesFK:d fileName") { } }

    }

    /// <summary>The message templates.</summary>
    public partial class dsSDTemplates : DataSet {
        /// <summary>
        /// This DataSet has a single table and no relations.
        /// </summary>
        public dsSDTemplates() {
            DataSetName = "dsSDTemplates";
            Tables.Add(SDTemplate = new SDTemplateDataTable());
        }

        public SDTemplateDataTable SDTemplate { get; private set; }

        /// <summary>
        /// sdTo, sdFrom, sdSubj and sdBody are text columns that follow the Base columns and
        /// rowDesc.
        /// </summary>
        public class SDTemplateDataTable : SDMaintMiscTable { public SDTemplateDataTable() : base("SDTemplate", Base + "rowDesc sdTo sdFrom sdSubj sdBody") { } }

    }

}

namespace Pridavex.Context.SDMaintMisc.dsSDAccessRulesTableAdapters {
    /// <summary>
    /// Each adapter passes its database table name to SDMaintMiscTableAdapter. That class builds a
    /// KTableAdapter with a SqlConnection taken from the ksubscribersConnectionString setting,
    /// which OnSettingsLoaded sets to the platform connection string.
    /// </summary>
    public class SDAccessTableAdapter : SDMaintMiscTableAdapter { public SDAccessTableAdapter() : base("SDAccess") { } }
    public class SDAccessDtlTableAdapter : SDMaintMiscTableAdapter { public SDAccessDtlTableAdapter() : base("SDAccessDtl") { } }
}

namespace Pridavex.Context.SDMaintMisc.dsSDAddFieldsTableAdapters {
    /// <summary>
    /// The names passed here match the TableName of the matching tables in dsSDAddFields. The
    /// adapter uses its own name, not the DataTable's, to reach the database.
    /// </summary>
    public class CustomFieldsTableAdapter : SDMaintMiscTableAdapter { public CustomFieldsTableAdapter() : base("CustomFields") { } }
    public class CustomFieldListValuesTableAdapter : SDMaintMiscTableAdapter { public CustomFieldListValuesTableAdapter() : base("CustomFieldListValues") { } }
    public class OrgServDeskDefnTableAdapter : SDMaintMiscTableAdapter { public OrgServDeskDefnTableAdapter() : base("OrgServDeskDefn") { } }
}

namespace Pridavex.Context.SDMaintMisc.dsSDHoursCoveredTableAdapters {
    /// <summary>
    /// These adapters sit in a namespace named after their DataSet, so SDHoursTableAdapter here is
    /// a separate class from the one in dsSDPoliciesTableAdapters.
    /// </summary>
    public class SDHoursTableAdapter : SDMaintMiscTableAdapter { public SDHoursTableAdapter() : base("SDHours") { } }
    public class SDHoursDtlTableAdapter : SDMaintMiscTableAdapter { public SDHoursDtlTableAdapter() : base("SDHoursDtl") { } }
    public class SDHoursHolidayTableAdapter : SDMaintMiscTableAdapter { public SDHoursHolidayTableAdapter() : base("SDHoursHoliday") { } }
}

namespace Pridavex.Context.SDMaintMisc.dsSDMailConfiguresTableAdapters {
    /// <summary>
    /// The connection created in the base constructor is not opened there. A caller can replace it
    /// through the Connection property before calling Fill or Update.
    /// </summary>
    public class SDEMailConfigureTableAdapter : SDMaintMiscTableAdapter { public SDEMailConfigureTableAdapter() : base("SDEMailConfigure") { } }
    public class SDEmailStatusTableAdapter : SDMaintMiscTableAdapter { public SDEmailStatusTableAdapter() : base("SDEmailStatus") { } }
    public class TreePresNodeTableAdapter : SDMaintMiscTableAdapter { public TreePresNodeTableAdapter() : base("TreePresNode") { } }
}

namespace Pridavex.Context.SDMaintMisc.dsSDRolesTableAdapters {
    /// <summary>
    /// Fill returns KTableAdapter's Fill result, and Update returns KTableAdapter's Update result,
    /// both for the table that is passed in.
    /// </summary>
    public class SDRoleTableAdapter : SDMaintMiscTableAdapter { public SDRoleTableAdapter() : base("SDRole") { } }
    public class SDAccessTableAdapter : SDMaintMiscTableAdapter { public SDAccessTableAdapter() : base("SDAccess") { } }
    public class SDIncidentAdminTableAdapter : SDMaintMiscTableAdapter { public SDIncidentAdminTableAdapter() : base("SDIncidentAdmin") { } }
}

namespace Pridavex.Context.SDMaintMisc.dsSDPoliciesTableAdapters {
    /// <summary>
    /// This adapter works on the same database table, SDHours, as the one in
    /// dsSDHoursCoveredTableAdapters. Only the DataSet it serves is different.
    /// </summary>
    public class SDHoursTableAdapter : SDMaintMiscTableAdapter { public SDHoursTableAdapter() : base("SDHours") { } }
    public class SDPolicyTableAdapter : SDMaintMiscTableAdapter { public SDPolicyTableAdapter() : base("SDPolicy") { } }
    public class SDPolicyKVarAssocTableAdapter : SDMaintMiscTableAdapter { public SDPolicyKVarAssocTableAdapter() : base("SDPolicyKVarAssoc") { } }
    public class KProcVarTableAdapter : SDMaintMiscTableAdapter { public KProcVarTableAdapter() : base("KProcVar") { } }
}

namespace Pridavex.Context.SDMaintMisc.dsSDParticipantsTableAdapters {
    /// <summary>
    /// Both the participant and role adapters here also exist under
    /// dsSDParticipantPoolsTableAdapters and dsSDRolesTableAdapters, with the same database table
    /// names.
    /// </summary>
    public class SDParticipantTableAdapter : SDMaintMiscTableAdapter { public SDParticipantTableAdapter() : base("SDParticipant") { } }
    public class PartnerUserTableAdapter : SDMaintMiscTableAdapter { public PartnerUserTableAdapter() : base("PartnerUser") { } }
    public class SDRoleTableAdapter : SDMaintMiscTableAdapter { public SDRoleTableAdapter() : base("SDRole") { } }
    public class SDIncidentAdminTableAdapter : SDMaintMiscTableAdapter { public SDIncidentAdminTableAdapter() : base("SDIncidentAdmin") { } }
}

namespace Pridavex.Context.SDMaintMisc.dsSDParticipantPoolsTableAdapters {
    /// <summary>
    /// Fill and Update are virtual, so a subclass can change how this table is loaded or saved.
    /// </summary>
    public class SDParticipantTableAdapter : SDMaintMiscTableAdapter { public SDParticipantTableAdapter() : base("SDParticipant") { } }
    public class SDParticipantPoolTableAdapter : SDMaintMiscTableAdapter { public SDParticipantPoolTableAdapter() : base("SDParticipantPool") { } }
    public class SDAssignPartPoolTableAdapter : SDMaintMiscTableAdapter { public SDAssignPartPoolTableAdapter() : base("SDAssignPartPool") { } }
}

namespace Pridavex.Context.SDMaintMisc.dsMessagesTableAdapters {
    /// <summary>
    /// The database table names are upper case, matching the TableName of the two tables in
    /// dsMessages.
    /// </summary>
    public class MESSAGESTableAdapter : SDMaintMiscTableAdapter { public MESSAGESTableAdapter() : base("MESSAGES") { } }
    public class MESSAGEATTACHMENTSTableAdapter : SDMaintMiscTableAdapter { public MESSAGEATTACHMENTSTableAdapter() : base("MESSAGEATTACHMENTS") { } }
}

namespace Pridavex.Context.SDMaintMisc.dsSDTemplatesTableAdapters {
    /// <summary>
    /// SDTemplate is the only adapter for dsSDTemplates, which has a single table.
    /// </summary>
    public class SDTemplateTableAdapter : SDMaintMiscTableAdapter { public SDTemplateTableAdapter() : base("SDTemplate") { } }
}

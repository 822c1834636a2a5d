/*
 * Builds and runs the SQL behind the service desk ticket grid, and wraps a set of smaller ticket
 * commands. buildTicketCommand turns the requested grid columns, and any matching custom fields,
 * into a SELECT list. It adds a fixed FROM/JOIN block and a WHERE string scoped by partition,
 * archive flag, incident type, desk, machine and org staff. The GetTicketGrid overloads hand those
 * pieces to a paged or unpaged command and run it, cleaning the search text first with
 * cleanSearchText when the partition has full-text search. GetTicketGridCommand returns the paged
 * command without running it. The remaining methods pass their parameters to single-purpose
 * commands for lookups, read flags, batched archiving and stripping HTML from ticket text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ServiceDesk.ContextFilters.enums;
using ServiceDesk.ContextFilters.DataAccess.ContextFilters;
using Pridavex.Model.Interaction;
using Pridavex.AppFoundation.Data;
using ServiceDesk.Common.DataAccess.Common;
using ServiceDesk.Common.DataAccess.CustomFields;
using Pridavex.AppFoundation.Common;
using ServiceDesk.ContextFilters;
using ServiceDesk.Common.Models;
using ServiceDesk.Common.enums;
using ServiceDesk.Common.DataAccess.Tickets.Commands;

namespace ServiceDesk.Common.DataAccess.Tickets
{
    /// <summary>
    /// Has only static members and keeps no state, so every grid call rebuilds its query and
    /// repeats the desk, machine, preference and org staff lookups.
    /// </summary>
    public class TicketsDataProvider
    {
        /// <summary>
        /// Computes the query pieces shared by both grid commands and the export command, returned
        /// through out parameters. It makes no query of its own beyond the lookups it needs.
        /// doTickets is always a new empty DataObject that callers overwrite. customFieldMappings
        /// stays empty unless deskRef resolves to a desk id above 0.
        /// </summary>
        private static void buildTicketCommand(GridColumnCollection gridColumns, string deskRef, decimal partitionID, decimal adminID, decimal scopeID, string scopeName, int roleID, string partnerUser,
                                               decimal sbOrgID, string adminGroup, string appSessionID,
                                               out DataObject doTickets, out decimal deskId, out StringBuilder ticketGridQuery, out string whereStatement, out DataObject customFieldMappings,
                                               bool includeKBArticles = false, bool includeArchiveTickets = false, bool onlyKBArticles = false)
        {
            doTickets = new DataObject();
            customFieldMappings = new DataObject();

            string machine = string.Empty;
            // The machine filter is looked up from the app session only for a caller with no admin
            // id, and never when only KB articles are requested; otherwise machine stays empty and
            // adds no WHERE condition.
            if (adminID == 0 && !onlyKBArticles)
            {
                machine = CommonDataProvider.GetMachineByAppSession(appSessionID);
            }
            decimal orgStaffID = 0;
            // partnerUser is expected to hold a number. If it does not parse, orgStaffID is 0, and
            // that 0 is still used in the SDIncidentRead join below.
            decimal.TryParse(partnerUser, out orgStaffID);

            // Supplies the calculation method, three colors and two day thresholds that are
            // formatted into the fn_GetColor call of the SELECT.
            SDAdminPreferences sdAdminPref = CommonDataProvider.GetSDAdminPreferences(partitionID, adminID.ToInt(), adminGroup);
            
            SDRoleType roleType = ContextFiltersDataProvider.GetSDRoleType(scopeID, scopeName, roleID, partitionID);
            decimal useOrgStaff = 0;
            // The org staff restriction applies only to a Partner role with a positive admin id;
            // any other case leaves useOrgStaff at 0 and the restriction is skipped.
            if (roleType == SDRoleType.Partner && adminID > 0)
            {
                useOrgStaff = CommonDataProvider.GetOrgStaffId(orgStaffID, partitionID);
            }


            // An empty or null deskRef means all desks, so deskId 0 later adds no desk condition
            // and loads no custom field mappings.
            if (!String.IsNullOrEmpty(deskRef))
            {
                deskId = CommonDataProvider.GetDeskId(deskRef, partitionID);
            }
            else
            {
                deskId = 0;
            }

            //here we need to figur out the correct custom field to select
            string customFieldsSelect = string.Empty;
            // Custom field definitions are loaded even when deskId is 0, passing "0" as the desk;
            // the grid column loop below matches requested columns against these records.
            DataObject customFields = CustomFieldsDataProvider.GetCustomFieldsByOrgServDesk(partitionID, deskId.ToString());
            if (deskId > 0)
            {
                customFieldsSelect = CommonDataProvider.GetCustomFieldsSelect(deskId);
            }

            ticketGridQuery = new StringBuilder();
            // The first seven columns are always selected, whatever grid columns are requested.
            // The color function receives the server's current local time as a formatted string,
            // together with the ticket's date fields and the admin's preferences.
            var selectQuery = new StringBuilder(
                string.Format("SELECT si.ID, si.PartitionID,  sj.ServiceDeskName, si.SDARCHIEVEFLAG as archive_flag, si.machineFK as agentGuid, IsNUll(u.showToolTip, 0) as _badgeId_,\r\n" +
                                "[kasadmin].fn_GetColor('{0}', '{1}', si.CreationDatetime, si.IncidentEditDateTime, si.expectedDueDate, si.promiseDateTime, si.lastPublicUpdate, '{2}', '{3}', '{4}', '{5}', '{6}') as org_serv_desk_color ",
                                DateTime.Now.ToString("yyyy'-'MM'-'dd HH':'mm':'ss"), sdAdminPref.CalcMethod, sdAdminPref.Color1, sdAdminPref.Color2, sdAdminPref.Color3, sdAdminPref.HighThresholdDays, sdAdminPref.MedThresholdDays));
            // Without a column list, only IncidentRef is added to the fixed columns.
            if (gridColumns != null)
            {
                // Each requested column can add up to two fragments. One comes from the switch on
                // the lower-cased name, and one comes from a custom field whose fieldNameRef
                // matches the name. Names matching neither add nothing.
                foreach (GridColumn column in gridColumns)
                {
                    switch (column.columnName.ToLower())
                    {
                        case "org_serv_desk_notifysent":
                            // The first matching WHEN wins. An entry in the e-mail sending view
                            // gives 'Q', then a lock time gives 'L'. A zero admin id gives a
                            // blank, and otherwise the read flag for this user is used, defaulting
                            // to 'N'. The admin id is formatted straight into the SQL.
                            selectQuery.AppendLine(string.Format(", CASE WHEN e.id IS NOT NULL THEN 'Q' \r\n" + "WHEN si.lockTime IS NOT NULL THEN 'L' \r\n"
                                + "WHEN {0} = 0 THEN ' ' ELSE ISNULL(ir.readFlag, 'N') \r\n" + "END as org_serv_desk_notifysent", adminID));
                            break;
                        case "online":
                            // Builds a single status number from the users, agentState and
                            // userIpInfo joins. The WHEN branches are tested in order, so a ticket
                            // with no matching agent row gets -999 before any online or idle test.
                            // The branches after that distinguish online/idle states by whether a
                            // login name is present.
                            selectQuery.AppendLine(", CASE WHEN u.agentGuid IS NULL THEN -999 \r\n"
                                            + "WHEN ISNULL(t.[online],199)=0 THEN 0 \r\n" + "WHEN t.[online]=1 AND ISNULL(t.[idle],0)=0 AND ISNULL(i.loginName, '') <> '' THEN 11 \r\n"
                                            + "WHEN t.[online]=1 AND ISNULL(t.[idle],0)=0 AND ISNULL(i.loginName, '') = '' THEN 12 \r\n" + "WHEN t.[online]=1 AND t.[idle]=1 AND ISNULL(i.loginName, '') <> '' THEN 21 \r\n"
                                            + "WHEN t.[online]=1 AND t.[idle]=1 AND ISNULL(i.loginName, '') = '' THEN 22 \r\n" + "WHEN ISNULL(u.suspendAgent,0)=1 THEN 198 ELSE (ISNULL(t.[online],199)+ISNULL(t.idle,0)) \r\n"
                                            + "END AS online");
                            break;
                        case "preview":
                            selectQuery.AppendLine(", 'I' as Preview");
                            break;
                        case "incidentref":
                            selectQuery.AppendLine(", si.REF as IncidentRef");
                            break;
                        case "sdsummary":
                            selectQuery.AppendLine(", si.sdsummary");
                            break;
                        case "stage":
                            selectQuery.AppendLine(", isnull(sj.Stage, '') as Stage");
                            break;
                        case "priority":
                            selectQuery.AppendLine(", isnull(sj.Priority, '') as Priority");
                            break;
                        case "category":
                            selectQuery.AppendLine(", isnull(si.categoryfulltext, '') AS Category");
                            break;
                        case "resolution":
                            selectQuery.AppendLine(", isnull(sj.SolutionType, '') as Resolution");
                            break;
                        case "assignee":
                            selectQuery.AppendLine(", isnull(sj.AssigneeName, '') as Assignee");
                            break;
                        case "owner":
                            selectQuery.AppendLine(", sj.owner");
                            break;
                        case "policyref":
                            selectQuery.AppendLine(", p.ref as policyRef");
                            break;
                        case "status":
                            selectQuery.AppendLine(", isnull(sj.status, '') as status");
                            break;
                        case "severity":
                            selectQuery.AppendLine(", isnull(sj.Severity, '') as Severity");
                            break;
                        case "submittername":
                            selectQuery.AppendLine(", si.submitterName");
                            break;
                        case "orgname":
                            selectQuery.AppendLine(", sj.OrganizationName as orgname");
                            break;
                        case "staffid":
                            selectQuery.AppendLine(", sj.StaffName as staffid");
                            break;
                        case "contactphone":
                            selectQuery.AppendLine(", si.submitterPhone as ContactPhone");
                            break;
                        case "machine":
                            selectQuery.AppendLine(", sj.Machine");
                            break;
                        case "displayname":
                            selectQuery.AppendLine(", ia.DisplayName");
                            break;
                        case "creationdttm":
                            selectQuery.AppendLine(", si.creationdatetime as creationdttm");
                            break;
                        case "editdttm":
                            selectQuery.AppendLine(", si.IncidentEditDateTime as editdttm");
                            break;
                        case "lastpublicupdate":
                            selectQuery.AppendLine(", si.lastPublicUpdate");
                            break;
                        case "closeddttm":
                            selectQuery.AppendLine(", si.ClosedDateTime as closeddttm");
                            break;
                        case "duedttm":
                            selectQuery.AppendLine(", si.expectedDueDate as duedttm");
                            break;
                        case "promisedttm":
                            selectQuery.AppendLine(", si.promiseDateTime as promisedttm");
                            break;
                        case "current_esc_datetime":
                            selectQuery.AppendLine(", si.currentstageescdatetime as current_esc_datetime");
                            break;
                        case "current_goal_datetime":
                            selectQuery.AppendLine(", si.currentstagegoaldatetime as current_goal_datetime");
                            break;
                        case "actualcompleteddate":
                            selectQuery.AppendLine(", si.actualresolutiondate as actualcompleteddate");
                            break;
                        case "lockuser":
                            selectQuery.AppendLine(", sj.lockUser");
                            break;
                        case "locktime":
                            selectQuery.AppendLine(", si.lockTime");
                            break;
                        case "sourcetype":
                            selectQuery.AppendLine(", si.sourceType");
                            break;
                        case "submitteremailaddr":
                            selectQuery.AppendLine(", si.submitterEmailAddr");
                            break;
                    }
                    //check For Custom Field Names
                    DataRecord cfr = customFields.FindDataRecord("fieldNameRef", column.columnName, true);
                    if (cfr != null)
                    {
                        var cfRecord = new JALDETROCustomField(cfr);
                        // Blob-typed custom fields are read from the cfvb join and all others from
                        // cfv. For example, a field with cfvRef X and FieldNameRef Y adds ",
                        // cfv.[X] as 'Y'".
                        var cfSelect = cfRecord.DataType == CustomFieldTypes.typeBlob ? "cfvb." : "cfv.";
                        cfSelect += String.Format("[{0}] as '{1}'", cfRecord.cfvRef, cfRecord.FieldNameRef);
                        selectQuery.AppendLine(string.Format(", {0}", cfSelect));
                    }
                }
            }
            else
            {
                selectQuery.AppendLine(", si.REF as IncidentRef");
            }

            // The FROM block is returned without a WHERE keyword; callers pass whereStatement
            // separately to the command. The SDIncidentRead join is keyed on orgStaffID, so the
            // read flag selected above belongs to the partner user given in partnerUser.
            ticketGridQuery.AppendLine(string.Format(
                "{0}\r\n FROM kasadmin.SDIncident AS si WITH (NOLOCK)\r\n" +
                "JOIN kasadmin.SDIncidentJoined as sj WITH (NOLOCK) ON SI.ID=sj.ID\r\n" +
                "LEFT JOIN JALDETRO.CustomFieldsValues cfv WITH (NOLOCK) ON cfv.entityId = si.id \r\n" +
                "LEFT JOIN JALDETRO.CustomFieldsValuesBlob cfvb WITH (NOLOCK) ON cfvb.entityId = si.id \r\n" +
                "LEFT JOIN kasadmin.SDPolicy p WITH (NOLOCK) ON si.policyRuleFK=p.ID\r\n" +
                "LEFT JOIN users u WITH (NOLOCK) ON si.MachineFK = u.agentGuid\r\n" +
                "LEFT JOIN userIpInfo i WITH (NOLOCK) ON u.agentGuid=i.agentGuid\r\n" +
                "LEFT JOIN agentState t WITH (NOLOCK) ON u.agentGuid=t.agentGuid\r\n" +
                "LEFT JOIN JALDETRO.vAssetsAndMachineGroups ia WITH (NOLOCK) ON si.inventoryAssetID = ia.ID\r\n" +
                "LEFT JOIN jaldetro.vTicketEmailSending e WITH (NOLOCK) on e.uniqueTag = si.ref \r\n" +
                "LEFT JOIN kasadmin.SDIncidentRead AS ir WITH (NOLOCK) ON ir.SDINCIDENTFK = si.id AND ir.partnerUserFK={1}", selectQuery.ToString(), orgStaffID));

            whereStatement = Environment.NewLine;
            //start where clause with given partitionID so it always gets passed as parameter 0 in ExecuteDataObject
            whereStatement += "si.partitionid = " + partitionID;

            // Archived tickets are dropped unless the caller opts in.
            if (!includeArchiveTickets)
            {
                whereStatement += " AND si.sdArchieveFlag='N'";
            }
            // Incident type 3 is the only type kept when onlyKBArticles is set. Otherwise type 1
            // is always kept, type 2 only when sbOrgID is 0, and type 3 only when
            // includeKBArticles is set. onlyKBArticles wins if both flags are set.
            if (onlyKBArticles)
            {
                whereStatement += " AND sj.incidentType=3";
            }
            else if (includeKBArticles)
            {
                whereStatement += " AND (sj.incidentType=1 OR (" + sbOrgID + " = 0 AND sj.incidentType=2) OR sj.incidentType=3)";
            }
            else
            {
                whereStatement += " AND (sj.incidentType=1 OR (" + sbOrgID + " = 0 AND sj.incidentType=2))";
            }
            if (deskId > 0)
            {
                whereStatement += " AND si.orgServDeskDefnFK = " + deskId;
            }

            if (!String.IsNullOrEmpty(machine))
            {
                // Single quotes in the machine name are doubled before it is placed inside the
                // quoted SQL literal.
                whereStatement += " AND sj.machinename = '" + machine.Replace("'", "''") + "'";
            }

            if (useOrgStaff > 0)
            {
                whereStatement = whereStatement + " AND si.orgStaffFK = " + useOrgStaff;
            }
            // Logs the full statement as it would read with the WHERE keyword added, although the
            // two parts stay separate in the out parameters.
            CommonFunctions.LogDebug(partitionID, ticketGridQuery.ToString() + Environment.NewLine + " WHERE " + whereStatement);

            if (deskId > 0)
            {
                customFieldMappings = CommonDataProvider.GetCustomFieldsForMapping(deskId);
            }
        }
        /// <summary>
        /// Paged ticket grid for a DataRequest. The query pieces are built first, from the
        /// request's own columns. The search text is then cleaned only if the partition has
        /// full-text search, and the paged GetTicketGrid command runs with the results returned
        /// under the name sbo_SDIncidents_List.
        /// </summary>
        public static DataObject GetTicketGrid(DataRequest request, string deskRef, decimal partitionID, decimal adminID, decimal scopeID, string scopeName, int roleID, string partnerUser,
                                               decimal sbOrgID, decimal viewID, string searchText, decimal agentGuid, string adminGroup, string appSessionID, bool includeArchivedTickets, string roleName,
                                               bool includeKBArticles = false, bool onlyKBArticles = false)
        {
            DataObject doTickets;
            decimal deskId;
            StringBuilder ticketGridQuery;
            string whereStatement;
            DataObject customFieldMapping;

            var cols = request.Columns;
            buildTicketCommand(cols,
                deskRef,
                partitionID,
                adminID,
                scopeID,
                scopeName,
                roleID,
                partnerUser,
                sbOrgID,
                adminGroup,
                appSessionID,
                out doTickets,
                out deskId,
                out ticketGridQuery,
                out whereStatement,
                out customFieldMapping,
                includeKBArticles,
                includeArchivedTickets,
                onlyKBArticles);

            try
            {
                if (ContextFiltersDataProvider.HasFullTextSearch(partitionID))
                {
                    cleanSearchText(ref searchText, partitionID);
                }
                doTickets = DataHelper.ExecuteDataObject(new GetTicketGrid(request,
                    ticketGridQuery.ToString(),
                    whereStatement,
                    customFieldMapping,
                    deskId,
                    viewID,
                    searchText,
                    roleID,
                    partitionID,
                    scopeID,
                    scopeName,
                    agentGuid,
                    includeArchivedTickets,
                    adminID,
                    roleName),
                "sbo_SDIncidents_List", CommonStrings.ApplicationName);
            }
            catch (Exception ex)
            {
                // Errors are told apart only by their message text. A full-text condition error is
                // rethrown as a new exception prefixed with an invalid-search-text message, and
                // any other error is thrown again.
                if (ex.Message.Contains("full-text search condition"))
                {
                    var msg = string.Format("Your Search Text is invalid.  {0}", ex.Message);
                    throw new Exception(msg);
                }
                else
                {
                    throw ex;
                }
            }


            return doTickets;
        }
        /// <summary>
        /// Rewrites free text into a full-text search expression in four passes. First it replaces
        /// stop words, then it quotes terms and joins neighbours into phrases. Next it drops
        /// trailing operators, and last it packs the words while skipping leading and repeated
        /// operators. A null or empty input is returned unchanged. The text is split on single
        /// spaces, so repeated spaces give empty entries, which every pass skips.
        /// </summary>
        private static void cleanSearchText(ref string searchText, decimal partitionId)
        {
            var originalText = searchText;

            if (string.IsNullOrEmpty(searchText))
            {
                return;
            }

            //Split the text into words
            string[] splitText = searchText.Split(' ');

            for (int i = 0; i < splitText.Length; i++)
            {
                //Replace stop words
                if (!string.IsNullOrEmpty(splitText[i]) && CommonStrings.SqlStopWords.Contains(splitText[i].Replace("\"", "").ToLower()))
                {
                    // A stop word becomes the operator "and". Any "and not" just before it, or a
                    // single "and" or "or" just before it, is blanked so that operators do not
                    // pile up. For example, if "the" is a stop word, "printer or the" becomes
                    // "printer", "", "and", and the final "and" is removed later.
                    if (i > 1 && splitText[i - 2].ToLower() == "and" && splitText[i - 1].ToLower() == "not")
                    {
                        splitText[i - 2] = "";
                        splitText[i - 1] = "";
                    }
                    else if (i > 0)
                    {
                        if (splitText[i - 1].ToLower() == "and" || splitText[i - 1].ToLower() == "or")
                        {
                            splitText[i - 1] = "";
                        }
                    }
                    CommonFunctions.LogWarn(partitionId, "cleanSearchText: Search Text adjusted, removed stop word \"{0}\" from original search text \"{1}\"", splitText[i], searchText);
                    splitText[i] = "and";
                }
            }

            //Search operators
            List<string> ops = new List<string>() { "and", "not", "or" };

            //Lets make sure proper poperties are wrapped in quotes
            for (int i = 0; i < splitText.Length; i++)
            {
                if (!string.IsNullOrEmpty(splitText[i]))
                {
                    //We dont want to wrap the operators
                    if (!ops.Contains(splitText[i].Replace("\"", "").ToLower()) && !String.IsNullOrEmpty(splitText[i].Replace("\"", "")))
                    {
                        var tempCl = string.Format(@"""{0}""", splitText[i].Replace("\"", ""));
                        splitText[i] = tempCl.Trim();
                    }
                    else
                    {
                        splitText[i] = splitText[i].Replace("\"", "").ToLower().Trim();
                    }

                    //Find any two word phrases
                    if (splitText.Length > (i + 1) && !ops.Contains(splitText[i]) && !ops.Contains(splitText[i + 1].Replace("\"", "").ToLower()))
                    {
                        var twoWordPhrase = string.Format(@"""{0} {1}""", splitText[i].Replace("\"", ""), splitText[i + 1].Replace("\"", ""));
                        splitText[i] = "";
                        splitText[i + 1] = twoWordPhrase.Trim();
                    }
                }
            }
            //Make sure the string doesnt end with an operator
            for (int i = splitText.Length - 1; i >= 0; --i)
            {
                if (!ops.Contains(splitText[i]) && !string.IsNullOrEmpty(splitText[i]))
                {
                    break;
                }

                //remove the last item
                splitText[i] = "";
            }

            searchText = "";
            var lastString = "";
            //Pack up the string
            foreach (string split in splitText)
            {
                if (!string.IsNullOrEmpty(split))
                {
                    //Must not start with an operator
                    if (ops.Contains(split.ToLower().Trim()) && string.IsNullOrEmpty(searchText))
                    {
                        continue;
                    }

                    //we didint have a previous operator, or we had a current operator and "not" is next
                    if (!ops.Contains(lastString) || !ops.Contains(split) || (lastString == "and" && split.ToLower().Trim() == "not"))
                    {
                        searchText += split.Trim() + " ";
                        lastString = split.ToLower().Trim();
                    }
                }
            }
            CommonFunctions.LogDebug(partitionId, "cleanSearchText, Text in: {0} Text Out: {1}", originalText, searchText);
            searchText = searchText.Trim();
        }
        /// <summary>
        /// Unpaged variant used with a MarkedObject. sdsummary and incidentref are always
        /// requested, whatever the caller shows. onlyKBArticles is not passed, so it stays false,
        /// and the GetTicketGridNotPaged command receives the same query pieces.
        /// </summary>
        public static DataObject GetTicketGrid(MarkedObject mo, string deskRef, decimal partitionID, decimal adminID, decimal scopeID, string scopeName, int roleID, string partnerUser,
                                               decimal sbOrgID, decimal viewID, string searchText, decimal agentGuid, string adminGroup, string appSessionID, bool includeArchivedTickets, string roleName,
                                               bool includeKBArticles = false)
        {
            DataObject doTickets;
            decimal deskId;
            StringBuilder ticketGridQuery;
            string whereStatement;
            DataObject customFieldMapping;

            var cols = new GridColumnCollection();
            //these two columns are needed for the email sending process so they must always be added here.
            var col = new GridColumn();
            col.columnName = "sdsummary";
            cols.Add(col);
            col = new GridColumn();
            col.columnName = "incidentref";
            cols.Add(col);

            buildTicketCommand(cols,
                deskRef,
                partitionID,
                adminID,
                scopeID,
                scopeName,
                roleID,
                partnerUser,
                sbOrgID,
                adminGroup,
                appSessionID,
                out doTickets,
                out deskId,
                out ticketGridQuery,
                out whereStatement,
                out customFieldMapping,
                includeKBArticles,
                includeArchivedTickets);

            try
            {
                if (ContextFiltersDataProvider.HasFullTextSearch(partitionID))
                {
                    cleanSearchText(ref searchText, partitionID);
                }
                doTickets = DataHelper.ExecuteDataObject(new GetTicketGridNotPaged(mo,
                    ticketGridQuery.ToString(),
                    whereStatement,
                    customFieldMapping,
                    deskId,
                    viewID,
                    searchText,
                    roleID,
                    partitionID,
                    scopeID,
                    scopeName,
                    agentGuid,
                    includeArchivedTickets,
                    adminID,
                    roleName),
                "sbo_SDIncidents_List", CommonStrings.ApplicationName);
            }
            catch (Exception ex)
            {
                // Only full-text errors are rethrown as invalid search text. Any other error is
                // rethrown as it is.
                if (ex.Message.Contains("full-text search condition"))
                {
                    var msg = string.Format("Your Search Text is invalid.  {0}", ex.Message);
                    throw new Exception(msg);
                }                
                throw;
            }

            return doTickets;
        }
        /// <summary>
        /// Builds the same paged GetTicketGrid command as the DataRequest overload, but returns it
        /// without running it. searchText is passed on exactly as given, with no cleanSearchText
        /// step, so full-text cleanup is not applied on this path.
        /// </summary>
        public static ContextPagedSelectCommand<TicketsContextFilter> GetTicketGridCommand(DataExportRequest request, string deskRef, decimal partitionID, decimal adminID, decimal scopeID, string scopeName, int roleID, string partnerUser,
                                               decimal sbOrgID, decimal viewID, string searchText, decimal agentGuid, string adminGroup, string appSessionID, bool includeArchivedTickets, string roleName,
                                               bool includeKBArticles = false, bool onlyKBArticles = false)
        {
            DataObject doTickets;
            decimal deskId;
            StringBuilder ticketGridQuery;
            string whereStatement;
            DataObject customFieldMapping;

            var cols = request.Columns;
            buildTicketCommand(cols,
                deskRef,
                partitionID,
                adminID,
                scopeID,
                scopeName,
                roleID,
                partnerUser,
                sbOrgID,
                adminGroup,
                appSessionID,
                out doTickets,
                out deskId,
                out ticketGridQuery,
                out whereStatement,
                out customFieldMapping,
                includeKBArticles,
                includeArchivedTickets,
                onlyKBArticles);

            return new GetTicketGrid(request,
                    ticketGridQuery.ToString(),
                    whereStatement,
                    customFieldMapping,
                    deskId,
                    viewID,
                    searchText,
                    roleID,
                    partitionID,
                    scopeID,
                    scopeName,
                    agentGuid,
                    includeArchivedTickets,
                    adminID,
                    roleName);
        }
        public static DataObject GetTicketRefs(decimal partitionID)
        {
            return DataHelper.ExecuteDataObject(new GetTicketRefs(partitionID), "Tickets", CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Returns 0 when no record matches the reference in the partition, or when the record has
        /// no ID value.
        /// </summary>
        public static decimal GetIncidentID(string incidentRef, decimal partitionID)
        {
            decimal incidentID = 0;
            DataRecord dr = DataHelper.ExecuteDataRecord(new GetIncidentID(incidentRef, partitionID), CommonStrings.ApplicationName);
            if (dr != null)
            {
                incidentID = dr.FindValue<decimal>("ID", 0);
            }
            return incidentID;
        }
        public static void DeleteRelatedItem(decimal relatedItemID, decimal partitionID)
        {
            DataHelper.ExecuteNonQuery(new DeleteRelatedItem(relatedItemID, partitionID), CommonStrings.ApplicationName);
        }
        #region Tickets

        /// <summary>
        /// Returns the record from the command as given. The caller has to handle a null result
        /// when nothing matches.
        /// </summary>
        public static DataRecord GetTicketByID(decimal id, decimal partitionID)
        {
            return DataHelper.ExecuteDataRecord(new GetTicketByID(id, partitionID), CommonStrings.ApplicationName);
        }
        public static DataRecord GetTicketByRef(string refName, decimal partitionID)
        {
            return DataHelper.ExecuteDataRecord(new GetTicketByRef(refName, partitionID), CommonStrings.ApplicationName);
        }
        public static DataObject GetTicketsForDesk(DataRequest request, string deskRef, decimal partitionID, decimal adminID, decimal scopeID, decimal sessionID, string searchText, int isSDAdmin, string partnerUser, decimal sbOrgID, string machineFilter, decimal orgStaff)
        {
            var doTickets = DataHelper.ExecuteDataObject(new GetTicketsForDesk(request, deskRef, partitionID, adminID, scopeID, sessionID, searchText, isSDAdmin, partnerUser, sbOrgID, machineFilter, orgStaff), "List", CommonStrings.ApplicationName);
            return doTickets;
        }
        /// <summary>
        /// The searchText argument is accepted but not passed to the GetTicketsForDeskNoSearch
        /// command.
        /// </summary>
        public static DataObject GetTicketsForDeskNoSearch(DataRequest request, string deskRef, decimal partitionID, decimal adminID, decimal scopeID, decimal sessionID, string scopeName, int roleID, string partnerUser, decimal sbOrgID, string machineFilter, string searchText)
        {
            var doTickets = DataHelper.ExecuteDataObject(new GetTicketsForDeskNoSearch(request, deskRef, partitionID, adminID, scopeID, sessionID, scopeName, roleID, partnerUser, sbOrgID, machineFilter), "List", CommonStrings.ApplicationName);
            return doTickets;
        }
        /// <summary>
        /// returns the total number of tickets archieved in each batch
        /// </summary>
        /// <param name="deskId"></param>
        /// <param name="partitionId"></param>
        /// <param name="deleteWhen"></param>
        /// <returns></returns>
        public static int AutoArchiveTickets(decimal deskId, decimal partitionId, DateTime deleteWhen)
        {
            // Runs the archive command again while a call reports exactly 1000 affected rows, and
            // returns the sum over all calls. For example, 2500 matching tickets give 1000, 1000
            // and 500, for a total of 2500. Exactly 2000 tickets need a third call that returns 0.
            int totalArchived = 0;
            int batchCount;
            do
            {
                batchCount = DataHelper.ExecuteNonQuery(new AutoArchiveTickets(deskId, partitionId, deleteWhen), CommonStrings.ApplicationName);
                totalArchived += batchCount;
            } while (batchCount == 1000);
            return totalArchived;
        }
        public static void UpdateUnreadFlag(string allRefsToUpdate, bool unread, decimal partitionID)
        {
            DataHelper.ExecuteNonQuery(new UpdateUnreadFlag(allRefsToUpdate, unread, partitionID), CommonStrings.ApplicationName);
        }

        public static void AddEditSDIncidentRead(decimal partitionID, string ticketId, string partnerUserId, string readFlag, string sysId, string sesId)
        {
            DataHelper.ExecuteNonQuery(new AddEditSDIncidentRead(partitionID, ticketId, partnerUserId, readFlag, sysId, sesId), CommonStrings.ApplicationName);
        }
        /// <summary>
        /// A missing ticket is only logged as a warning and nothing is written. Otherwise the
        /// description and then each note are run through CleanHtml, and an update is issued only
        /// for text that actually changed, so tickets without HTML cause no writes.
        /// </summary>
        public static void UpdateTicketRemoveHtml(string ticketRef, decimal partitionId)
        {
            var ticketRecord = DataHelper.ExecuteDataRecord(new GetTicketByRef(ticketRef, partitionId), CommonStrings.ApplicationName);
            if (ticketRecord == null)
            {
                CommonFunctions.LogWarn(partitionId, "(UpdateTicketRemoveHtml) Cannot Find Ticket, ticketRef: {0}, partitionId: {1}", ticketRef, partitionId);
                return;
            }
            // The ticket id read here keys both the note lookup and the description update; it
            // falls back to 0 if the record has no id.
            var ticketId = ticketRecord.FindValue<decimal>("id", 0);
            CommonFunctions.LogInfo(partitionId, "Removing HTML from ticket ref: {0}, ticketId: {1}, partitionId: {2}", ticketRecord.FindValue<string>("ref", ""), ticketId, partitionId);
            var currentTicketDesc = ticketRecord.FindValue<string>("sdDesc");
            var cleanedTicketDesc = CommonFunctions.CleanHtml(partitionId, currentTicketDesc);
            if (String.Compare(currentTicketDesc, cleanedTicketDesc) != 0)
            {
                DataHelper.ExecuteNonQuery(new UpdateTicketDescription(ticketId, cleanedTicketDesc), CommonStrings.ApplicationName);
            }
            var ticketNotes = DataHelper.ExecuteDataObject(new GetTicketNotes(ticketId), "TicketNotes", CommonStrings.ApplicationName);
            foreach (var note in ticketNotes.DataRecord)
            {
                var currentNote = note.FindValue<string>("sdNote", "");
                var noteId = note.FindValue<decimal>("id", 0);
                var cleanedNote = CommonFunctions.CleanHtml(partitionId, currentNote);
                if (String.Compare(currentNote, cleanedNote) != 0)
                {
                    DataHelper.ExecuteNonQuery(new UpdateTicketNote(noteId, cleanedNote), CommonStrings.ApplicationName);
                }
            }


        }

        /// <summary>
        /// Returns 0 when the command yields no record; otherwise it returns the deskCount value
        /// for the marked incidents.
        /// </summary>
        public static int GetCountOfServiceDesksForTicketList(MarkedObject incidentList, decimal partitionId)
        {
            int count = 0;
            var dr = DataHelper.ExecuteDataRecord(new GetCountOfServiceDesksForTicketList(incidentList, partitionId), CommonStrings.ApplicationName);
            if (dr != null)
            {
                count = dr.FindValue<int>("deskCount", 0);
            }
            return count;
        }


        /// <summary>
        /// Any returned record counts as true, whatever its fields contain; only a null record
        /// gives false.
        /// </summary>
        public static bool hasKBArticlesInIncidentList(MarkedObject incidentList, decimal partitionId)
        {
            var dr = DataHelper.ExecuteDataRecord(new HasKBArticlesInIncidentList(incidentList, partitionId), CommonStrings.ApplicationName);
            if (dr != null)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}

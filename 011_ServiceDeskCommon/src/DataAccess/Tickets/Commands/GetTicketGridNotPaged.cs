/*
 * Builds the unpaged ticket-grid query on the ContextSelectCommand base with a
 * TicketsContextFilter. The constructor takes the caller's query and where text verbatim, binds
 * @searchText, and fills the filter parameters and the column and sort maps through AddGridMaps.
 * It then rewrites the marked object's filter specification. All filters are cleared when the
 * selection mode is unselectAll. Otherwise MatchAssigneeFilters rewrites assignee values and
 * queries the database to expand each user into that user's pool refs. Initialize sets the
 * marked-object and context-id columns to si.Ref and si.ID.
 */
using System;
using System.Collections.Generic;
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using ServiceDesk.ContextFilters;
using ServiceDesk.ContextFilters.DataAccess.ContextFilters.Commands;

namespace ServiceDesk.Common.DataAccess.Tickets.Commands
{
    public class GetTicketGridNotPaged : ContextSelectCommand<TicketsContextFilter>
    {
        protected override void Initialize()
        {
            // Both columns are set before base.Initialize runs and refer to the alias si, which
            // the caller's ticketQuery must define.
            MarkedObjectColumnName = "si.Ref";
            ContextIdColumnName = "si.ID";

            base.Initialize();
        }

        private void buildCommand(MarkedObject mo, string ticketQuery, string whereStatement, DataObject customFieldMappings, decimal deskId, decimal viewId, string searchText, Int32 roleId, decimal partitionId, decimal scopeId, string scopeName, decimal agentGuid, bool includeArchivedTickets, decimal adminID, string roleName)
        {
            // @searchText is the only SQL parameter added here. The statement and where text are
            // used exactly as the caller passed them, and mo.Xml becomes the DataRequest filter
            // parameter.
            baseCommand.Parameters.AddWithValue("@searchText", searchText);

            BaseSqlStatement = ticketQuery;
            BaseWhereSqlStatement = whereStatement;

            AddGridMaps(FilterParameters, ColumnMap, SortColumnMap, mo.Xml, customFieldMappings, deskId, viewId, searchText, roleId, partitionId, scopeId, scopeName, agentGuid,
                includeArchivedTickets, adminID, roleName);
        }

        /// <summary>
        /// The context filter's parameters and the grid's column and sort maps; the paged grid
        /// (GetTicketGrid) fills its own the same way.
        /// </summary>
        internal static void AddGridMaps(Dictionary<string, string> FilterParameters, Dictionary<string, string> ColumnMap, Dictionary<string, string> SortColumnMap,
            string dataRequest, DataObject customFieldMappings, decimal deskId, decimal viewId, string searchText, Int32 roleId, decimal partitionId, decimal scopeId,
            string scopeName, decimal agentGuid, bool includeArchivedTickets, decimal adminID, string roleName)
        {
            // Dictionary.Add throws on an existing key. The dictionaries must therefore not
            // already hold these keys, and calling AddGridMaps twice on the same dictionaries
            // throws.
            FilterParameters.Add("DeskId", deskId.ToString());
            FilterParameters.Add("ViewId", viewId.ToString());
            FilterParameters.Add("SearchText", searchText);
            FilterParameters.Add("RoleId", roleId.ToString());
            FilterParameters.Add("PartitionId", partitionId.ToString());
            FilterParameters.Add("ScopeId", scopeId.ToString());
            FilterParameters.Add("ScopeName", scopeName);
            FilterParameters.Add("AgentGuid", agentGuid.ToString());
            // IncludeClosedTickets is always "Y". IncludeArchivedTickets follows the argument and
            // is rendered by bool.ToString as "True" or "False".
            FilterParameters.Add("IncludeClosedTickets", "Y");
            FilterParameters.Add("DataRequest", dataRequest);
            FilterParameters.Add("IncludeArchivedTickets", includeArchivedTickets.ToString());
            FilterParameters.Add("RoleName", roleName);

            #region ColumnMap and SortColumnMap

            // Each entry pairs a grid column name with the SQL expression it is read from. The
            // aliases si, sj, p, e and ir must all exist in the caller's query.
            ColumnMap.Add("IncidentRef", "si.Ref");
            ColumnMap.Add("ID", "si.ID");
            ColumnMap.Add("Category", "si.categoryfulltext");
            // The isnull wrappers show an empty string instead of NULL when a ticket has no joined
            // value. SortColumnMap below sorts on the raw sj columns without isnull.
            ColumnMap.Add("assignee", "isnull(sj.AssigneeName, '')");
            ColumnMap.Add("Stage", "isnull(sj.Stage, '')");
            ColumnMap.Add("status", "isnull(sj.status, '')");
            ColumnMap.Add("Priority", "isnull(sj.Priority, '')");
            ColumnMap.Add("Severity", "isnull(sj.Severity, '')");
            ColumnMap.Add("resolution", "isnull(sj.SolutionType, '')");
            ColumnMap.Add("policyRef", "p.ref");
            ColumnMap.Add("archive_flag", "si.SDARCHIEVEFLAG");
            ColumnMap.Add("orgname", "sj.OrganizationName");
            ColumnMap.Add("staffid", "sj.StaffName");
            ColumnMap.Add("contactphone", "si.submitterPhone");
            ColumnMap.Add("creationdttm", "si.creationdatetime");
            ColumnMap.Add("editdttm", "si.IncidentEditDateTime");
            ColumnMap.Add("closeddttm", "si.ClosedDateTime");
            ColumnMap.Add("duedttm", "si.expectedDueDate");
            ColumnMap.Add("promisedttm", "si.promiseDateTime");
            ColumnMap.Add("current_esc_datetime", "si.currentstageescdatetime");
            ColumnMap.Add("current_goal_datetime", "si.currentstagegoaldatetime");
            ColumnMap.Add("actualcompleteddate", "si.actualresolutiondate");

            // adminID is concatenated into the SQL as a literal. The CASE gives 'Q' when e.id
            // exists, else 'L' when the ticket has a lockTime, else ' ' when adminID is 0, else
            // the read flag with 'N' as its default. With adminID 0 the text reads WHEN 0 = 0, so
            // an unlocked ticket with no e row shows ' '.
            ColumnMap.Add("org_serv_desk_notifysent", "CASE WHEN e.id IS NOT NULL THEN 'Q' \r\nWHEN si.lockTime IS NOT NULL THEN 'L' \r\nWHEN " + adminID +
                " = 0 THEN ' ' ELSE ISNULL(ir.readFlag, 'N') \r\nEND");

            SortColumnMap.Add("assignee", "sj.AssigneeName");
            SortColumnMap.Add("Stage", "sj.Stage");
            SortColumnMap.Add("status", "sj.status");
            SortColumnMap.Add("Priority", "sj.Priority");
            SortColumnMap.Add("Severity", "sj.Severity");
            SortColumnMap.Add("SolutionType", "sj.SolutionType");
            SortColumnMap.Add("policyRef", "p.ref");
            SortColumnMap.Add("org_serv_desk_notifysent", "CASE WHEN e.id IS NOT NULL THEN 'Q' \r\nWHEN si.lockTime IS NOT NULL THEN 'L' \r\nWHEN " + adminID + 
                " = 0 THEN ' ' ELSE ISNULL(ir.readFlag, 'N') \r\nEND");

            // Each custom field adds its fieldNameRef as a column name, with cfvRef as its SQL
            // expression. Records missing either value are skipped. A fieldNameRef that repeats an
            // existing key makes Add throw.
            foreach (DataRecord dr in customFieldMappings.DataRecord)
            {
                string cfvRef = dr.FindValue<string>("cfvRef");
                string fieldNameRef = dr.FindValue<string>("fieldNameRef");

                if (!string.IsNullOrEmpty(fieldNameRef) && !string.IsNullOrEmpty(cfvRef))
                {
                    ColumnMap.Add(fieldNameRef, cfvRef);
                }
            }


            #endregion
        }

        public GetTicketGridNotPaged(MarkedObject mo, string ticketQuery, string whereStatement, DataObject customFieldMappings, decimal deskId, 
            decimal viewId, string searchText, Int32 roleId, decimal partitionId, decimal scopeId, string scopeName, decimal agentGuid, bool includeArchivedTickets, decimal adminID,
            string roleName)
            : base(new TicketsContextFilter(), mo)
        {
            buildCommand(mo, ticketQuery, whereStatement, customFieldMappings, deskId, viewId, searchText, roleId, partitionId, scopeId, scopeName, agentGuid,
                includeArchivedTickets, adminID, roleName);
            
            // The filter specification belongs to the caller's MarkedObject and is changed in
            // place, so the caller sees the cleared or rewritten filters afterwards.
            if (mo.selectionMode == KS_SELECTION_MODES.unselectAll)
            {
                //No ContextFilters being applied anyways.
                mo.FilterSpecification.Clear();
            }
            else
            {
                //check if the assignee column is being filtered on
                MatchAssigneeFilters(mo.FilterSpecification, deskId, partitionId);
            }
        }

        /// <summary>
        /// An assignee shown as "name (Pool)" is the pool, an assignee also stands for the pools of
        /// the desk the user is in, and "!NULL!" is the empty value.
        /// </summary>
        internal static void MatchAssigneeFilters(FilterSpecificationCollection filters, decimal deskId, decimal partitionId)
        {
                // Values are rewritten in place. The field-name test goes through ToLower, so
                // "Assignee" and "ASSIGNEE" both match.
                if (filters.Count > 0)
                {
                    foreach (FilterSpecification fs in filters)
                    {
                        for (int i = 0; i < fs.Value.Count; i++)
                        {
                            if (fs.fieldName.ToLower() == "assignee")
                            {
                                // For example, "Helpdesk (Pool)" becomes "Helpdesk". Replace
                                // removes every occurrence of " (Pool)", not just a trailing one.
                                if (fs.Value[i].Contains(" (Pool)"))
                                    fs.Value[i] = fs.Value[i].Replace(" (Pool)", "");
                                else if (fs.Value[i] == "!NULL!")
                                    fs.Value[i] = String.Empty;
                                else
                                {
                                    // A plain value is treated as a user ref. Blank or
                                    // whitespace-only values are left unchanged and trigger no
                                    // query.
                                    String val = fs.Value[i];

                                    if (!String.IsNullOrEmpty(val.Trim()))
                                    {
                                        // Lists the poolRef of each pool on this desk and
                                        // partition that has the user as a member. Single quotes
                                        // in the value are doubled before it is placed in the SQL
                                        // text, and deskId and partitionId are inserted as
                                        // numbers.
                                        string query = @" SELECT sdPool.poolRef ref
                                                FROM  kasadmin.SDPool sdPool
                                                JOIN kasadmin.SDPoolUser sdPoolUser on sdPool.id=sdpooluser.sdPoolFK
                                                JOIN partnerUser on sdPoolUser.partnerUserFK=partneruser.id
                                                JOIN kasadmin.orgServDeskDefn desk on sdPool.orgServDeskDefnFK= desk.id
                                                where desk.id=" + deskId + " AND desk.partitionid = " + partitionId + " AND partnerUser.ref = '" + val.Replace("'", "''") + "'";

                                        // Each non-blank plain value runs its own query, so a
                                        // filter with three user values makes up to three database
                                        // round trips.
                                        DataObject queryResult = DataHelper.ExecuteDataObject(new GetPoolsAndAssignees(query),
                                            "AllAssignees",CommonStrings.ApplicationName);

                                        foreach (DataRecord row in queryResult.DataRecord)
                                        {
                                            // A pool ref is appended only if it is not already in
                                            // the list. A user in two pools therefore adds two
                                            // values, and a pool that is already selected is not
                                            // duplicated. A missing ref reads as an empty string.
                                            if (!fs.Value.Contains(row.FindValue<string>("ref","")))
                                                fs.Value.Add(row.FindValue<string>("ref", ""));
                                        }
                                    }
                                }
                                
                                
                            }
                            else if (fs.Value[i] == "!NULL!")
                                fs.Value[i] = String.Empty;
                        }
                    }
                }
        }
    }
}

/*
 * Builds the SQL text that selects ticket IDs as v.ID, where v is the alias for the incident
 * table, for the tickets context filter. The session overload loads the user's admin, partition,
 * scope and agent values, reads the saved tickets filter bar to find the desk and view, and passes
 * a filled dictionary to the dictionary overload. That overload uses an unscoped query over
 * SDIncident for scope 2 or a system scope or role name, and a scoped table function otherwise. It
 * then adds the partition, any saved view's FROM and WHERE parts and an optional text search, and
 * logs the query at debug level before returning it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using ServiceDesk.ContextFilters.DataAccess.ContextFilters;
using ServiceDesk.ContextFilters.DataAccess.Desks;
using ServiceDesk.ContextFilters.enums;

namespace ServiceDesk.ContextFilters
{
    public class TicketsContextFilter : IContextFilter
    {
        /// <summary>
        /// Lists the filter names callers supply; the dictionary overload also reads AgentGuid,
        /// IncludeArchivedTickets and RoleName, which aren't in this list.
        /// </summary>
        public TicketsContextFilter()
        {
            RequiredFilterNames.Add("DeskId");
            RequiredFilterNames.Add("ViewId");
            RequiredFilterNames.Add("SearchText");
            RequiredFilterNames.Add("RoleId");
            RequiredFilterNames.Add("PartitionId");
            RequiredFilterNames.Add("ScopeId");
            RequiredFilterNames.Add("ScopeName");
            RequiredFilterNames.Add("IncludeClosedTickets");
            RequiredFilterNames.Add("DataRequest");
        }

        /// <summary>
        /// Adds no names, so RequiredFilterNames stays an empty collection, created on first
        /// access.
        /// </summary>
        public TicketsContextFilter(FilterSpecificationCollection fsColl)
        {
        }

        public string GenerateSqlStatement(int sessionId)
        {
            DataRecord userData = ContextFiltersDataProvider.GetFromSession(sessionId);
            // The type test fails when GetFromSession returns null, which falls through to the
            // exception below.
            if (userData is DataRecord)
            {
                decimal userAdminId = userData.FindValue<decimal>("adminID", 0);	// user guid
                decimal userPartitionId = userData.FindValue<decimal>("partitionId", 0);
                decimal userScopeId = userData.FindValue<decimal>("adminScopeFK", 0);
                decimal userAgentGUID = userData.FindValue<decimal>("agentGuid", 0);

                string deskRef = "", viewId = "", searchText = "", includeOpenTickets = "";
                // Only the desk reference, view ID and includeOpenTickets outputs are used here,
                // and the saved search text is ignored. GetLastFilterBarValues never changes
                // includeOpenTickets from "Y", so closed tickets are always included on this path.
                DesksDataProvider.GetLastFilterBarValues(userAdminId, userAgentGUID, userPartitionId, PageTypes.Tickets,
                                        out deskRef, out viewId, out searchText, out includeOpenTickets); 

                DataRecord desks =
                    DesksDataProvider.GetDesks(userPartitionId, deskRef);

                // When the desk record has no id value, deskId is 0, which later means no desk
                // condition.
                decimal deskId = desks.FindValue<decimal>("id", 0);
                
                Dictionary<string, string> filterValues =
                    new Dictionary<string, string>();

                // Fills every key the dictionary overload reads. SearchText is always empty here,
                // so session-built queries never take the search branch. ScopeName and RoleName
                // are empty as well, so the admin check rests on ScopeId alone.
                filterValues.Add("DeskId", deskId.ToString());
                filterValues.Add("ViewId", viewId);
                filterValues.Add("SearchText", "");
                filterValues.Add("RoleId", "0");
                filterValues.Add("PartitionId", userPartitionId.ToString());
                filterValues.Add("ScopeId", userScopeId.ToString());
                filterValues.Add("ScopeName", "");
                filterValues.Add("IncludeClosedTickets", includeOpenTickets);
                filterValues.Add("DataRequest", "");
                filterValues.Add("AgentGuid", "0");
                filterValues.Add("IncludeArchivedTickets", "false");
                filterValues.Add("RoleName", "");

                return GenerateSqlStatement(filterValues);
            }
            throw new Exception("Session ID is invalid");
        }

        /// <summary>
        /// Every key read below must be present, since a missing key throws KeyNotFoundException.
        /// IncludeClosedTickets counts as true only for exactly "Y".
        /// </summary>
        public string GenerateSqlStatement(Dictionary<string, string> filterValues)
        {
            #region Get relevant filters for this filter

            string searchText = filterValues["SearchText"];
            decimal deskId = filterValues["DeskId"].ToDecimal();
            decimal viewId = filterValues["ViewId"].ToDecimal();
            filterValues["RoleId"].ToInt();
            decimal partitionId = filterValues["PartitionId"].ToDecimal();
            decimal scopeId = filterValues["ScopeId"].ToDecimal();
            string scopeName = filterValues["ScopeName"];
            decimal agentGuid = filterValues["AgentGuid"].ToDecimal();
            bool includeClosedTickets = filterValues["IncludeClosedTickets"] == "Y";
            string dataRequest = filterValues["DataRequest"];
            bool includeArchivedTickets = filterValues["IncludeArchivedTickets"].ToBool();
            string rolename = filterValues["RoleName"];
            // Scope 2, a "system" scope name, or a "master" or "system" role name sends the query
            // straight to SDIncident instead of through a scoped function.
            bool isAdminGroupOrRoot = (scopeId == 2 || scopeName.ToLower() == "system" || rolename.ToLower() == "master" || rolename.ToLower() == "system");

            #endregion
            
            StringBuilder whereQuery = new StringBuilder();
            StringBuilder fromQuery = new StringBuilder();
            
            //We -need- to use this table because we're looking for records that exist in e.g.
            //the notes table OR in the ticket contents itself. If we use this original table, then
            //it doesn't get confused when it does a UNION. This is to do with the TicketsFilterGenerator
            //using '*' which then messes it up...
            if (isAdminGroupOrRoot)
            {
                fromQuery.Append("SELECT distinct v.ID FROM kasadmin.SDIncident v WITH (NOLOCK)");
                
                // A desk takes precedence over an agent; with neither, only the archive and
                // partition conditions apply. Example: deskId 5, partition 1, archives excluded
                // gives " v.orgServDeskDefnFK=5 AND v.sdArchieveFlag='N' AND v.partitionId=1 ".
                if (deskId > 0)
                {
                    whereQuery.Append(" v.orgServDeskDefnFK=" + deskId);
                }
                else if (agentGuid > 0)
                {
                    whereQuery.Append(" v.machineFK = " + agentGuid);
                }
                if (!includeArchivedTickets)
                {
                    // The leading AND is added only when a desk or agent condition already exists,
                    // so the clause never begins with AND.
                    if (whereQuery.Length == 0)
                    {
                        whereQuery.AppendFormat(" v.sdArchieveFlag='N' AND v.partitionId={0} ", partitionId);
                    }
                    else
                    {
                        whereQuery.AppendFormat(" AND v.sdArchieveFlag='N' AND v.partitionId={0} ", partitionId);
                    }
                }
            }
            else
            {
                //Normal user
                fromQuery.Append(createScopedTicketQuery(deskId, partitionId, scopeId, agentGuid, includeClosedTickets, includeArchivedTickets));
            }

            // Normal users always arrive here with an empty WHERE because scoping is done by the
            // table function. Admins arrive here empty when archives are included and no desk or
            // agent is set. Both then get only the partition condition.
            if (whereQuery.Length == 0)
            {
                whereQuery.AppendFormat("v.partitionId={0}", partitionId);
            }

            string fromFilter = "";
            string whereFilter = "";

            // A view ID of 0 or less means no saved view. The view's extra joins follow the base
            // FROM, and its conditions are ANDed on a new line.
            if (viewId > 0)
            {
                ContextFiltersDataProvider.GetWhereClauseForView(partitionId, viewId, deskId, dataRequest, out fromFilter, out whereFilter);
                if (!string.IsNullOrEmpty(whereFilter))
                {
                    whereQuery.AppendFormat(@"{0} AND {1}", Environment.NewLine, whereFilter);
                }
                if (!string.IsNullOrEmpty(fromFilter))                
                {
                    fromQuery.AppendFormat(" {0}", fromFilter);
                }
            }

            // The search text is never written into the SQL; every variant refers to an
            // @searchText parameter instead. Where a UNION is built, the FROM text, including any
            // view joins, and the full WHERE are repeated in both halves.
            if (!string.IsNullOrEmpty(searchText.Trim()))
            {
                StringBuilder query = new StringBuilder();
                
                // With note search on, a ticket matches if one of its activity notes or one of its
                // own columns matches, and UNION drops IDs found both ways. Partitions with
                // full-text search use CONTAINS; the others use LIKE on the same columns.
                if (ContextFiltersDataProvider.SearchNotes(partitionId))
                {
                    if (ContextFiltersDataProvider.HasFullTextSearch(partitionId))
                    {
                        query.AppendFormat(@"{1}{0}JOIN kasadmin.SDIncidentActivity a WITH (NOLOCK) ON a.sdIncidentFK=v.ID{0}WHERE CONTAINS(a.SDNote, {3}) AND {2} {0}UNION{0} {1}{0}WHERE CONTAINS((v.Ref, v.SDSummary, v.sdDesc, v.solutionNote),  {3}) AND {2} ", Environment.NewLine, fromQuery.ToString(), whereQuery.ToString(), "@searchText");
                    }
                    else
                    {
                        query.AppendFormat(@"{1}{0}JOIN kasadmin.SDIncidentActivity a WITH (NOLOCK) ON a.sdIncidentFK=v.ID{0}WHERE {2} AND SDNote LIKE {3} {0}UNION{0} {1}{0}WHERE {2} AND (v.Ref LIKE {3} OR v.SDSummary LIKE {3} OR v.sdDesc LIKE {3} OR v.solutionNote LIKE {3})", Environment.NewLine, fromQuery.ToString(), whereQuery.ToString(), "@searchText");
                    }
                }
                else
                {
                    if (ContextFiltersDataProvider.HasFullTextSearch(partitionId))
                    {
                        query.AppendFormat(@"{1}{0}WHERE CONTAINS((v.Ref, v.SDSummary, v.sdDesc, v.solutionNote), {3}) AND {2}", Environment.NewLine, fromQuery.ToString(), whereQuery.ToString(), "@searchText");
                    }
                    else
                    {
                        query.AppendFormat(@"{1}{0}WHERE {2} AND (v.Ref LIKE {3} OR v.SDSummary LIKE {3} OR v.sdDesc LIKE {3} OR v.solutionNote LIKE{3})", Environment.NewLine, fromQuery.ToString(), whereQuery.ToString(), "@searchText");
                    }
                }
                // The search query returns here, so the plain WHERE below is never added to it.
                LogDebug(partitionId,  string.Format("~TicketContextFilter Query: {0}{1}", Environment.NewLine, query.ToString()));
                return query.ToString();
            }

            // Without search text, the result is the FROM text, a new line, WHERE and the
            // conditions. Example: an admin with no desk, agent or view, with archives included
            // and partition 1, gets "SELECT distinct v.ID FROM kasadmin.SDIncident v WITH
            // (NOLOCK)", a new line, then "WHERE v.partitionId=1".
            fromQuery.AppendFormat("{0}WHERE {1}", Environment.NewLine, whereQuery.ToString());
            LogDebug(partitionId, string.Format("~TicketContextFilter Query: {0}{1}", Environment.NewLine, fromQuery.ToString()));
            
            return fromQuery.ToString();
        }

        /// <summary>
        /// Picks one of twelve scoped table functions. The desk ID is checked first, then the agent
        /// GUID, and otherwise all tickets are used; each of these splits into closed or open only,
        /// then with or without archives. Desk and agent variants take scope, partition and desk or
        /// agent, while the others take scope and partition.
        /// </summary>
        private static string createScopedTicketQuery(decimal deskID, decimal partitionId, decimal scopeId, decimal agentGuid, bool includeClosedTickets, bool includeArchivedTickets)
        {
            string query = "";

            if (deskID > 0)
            {
                //Get all scoped ticket id's by desk
                if (includeClosedTickets)
                {
                    if (includeArchivedTickets)
                    {
                        query = string.Format("SELECT v.ID FROM kasadmin.fnGetScopedTicketsByDeskIncludeArchive({0},{1},{2}) ticket ", scopeId, partitionId, deskID);
                    }
                    else
                    {
                        query = string.Format("SELECT v.ID FROM kasadmin.fnGetScopedTicketsByDesk({0},{1},{2}) ticket ", scopeId, partitionId, deskID);
                    }
                }
                else
                {
                    if (includeArchivedTickets)
                    {
                        query = string.Format("SELECT v.ID FROM kasadmin.fnGetScopedTicketsOpenByDeskIncludeArchive({0},{1},{2}) ticket ", scopeId, partitionId, deskID);
                    }
                    else
                    {
                        query = string.Format("SELECT v.ID FROM kasadmin.fnGetScopedTicketsOpenByDesk({0},{1},{2}) ticket ", scopeId, partitionId, deskID);
                    }
                }
            }
            else if (agentGuid > 0)
            {
                //Get all scoped ticket id's by agent
                if (includeClosedTickets)
                {
                    if (includeArchivedTickets)
                    {
                        query = string.Format("SELECT v.ID FROM kasadmin.fnGetScopedTicketsByAgentIncludeArchive({0},{1},{2}) ticket ", scopeId, partitionId, agentGuid);
                    }
                    else
                    {
                        query = string.Format("SELECT v.ID FROM kasadmin.fnGetScopedTicketsByAgent({0},{1},{2}) ticket ", scopeId, partitionId, agentGuid);
                    }
                }
                else
                {
                    if (includeArchivedTickets)
                    {
                        query = string.Format("SELECT v.ID FROM kasadmin.fnGetScopedTicketsOpenByAgentIncludeArchive({0},{1},{2}) ticket ", scopeId, partitionId, agentGuid);
                    }
                    else
                    {
                        query = string.Format("SELECT v.ID FROM kasadmin.fnGetScopedTicketsOpenByAgent({0},{1},{2}) ticket ", scopeId, partitionId, agentGuid);
                    }
                }
            }
            else
            {
                //Get all scoped ticket id's
                if (includeClosedTickets)
                {
                    if (includeArchivedTickets)
                    {
                        query = string.Format("SELECT v.ID FROM kasadmin.fnGetScopedTicketsIncludeArchive({0},{1}) ticket ", scopeId, partitionId);
                    }
                    else
                    {
                        query = string.Format("SELECT v.ID FROM kasadmin.fnGetScopedTickets({0},{1}) ticket ", scopeId, partitionId);
                    }
                }
                else
                {
                    if (includeArchivedTickets)
                    {
                        query = string.Format("SELECT v.ID FROM kasadmin.fnGetScopedTicketsOpenIncludeArchive({0},{1}) ticket ", scopeId, partitionId);
                    }
                    else
                    {
                        query = string.Format("SELECT v.ID FROM kasadmin.fnGetScopedTicketsOpen({0},{1}) ticket ", scopeId, partitionId);
                    }
                }
            }

            // Joins the function's rows, aliased ticket, back to sdincident as v, so the SELECT,
            // later WHERE clauses and ContextIdColumnName can refer to v.
            query += string.Format("{0}JOIN kasadmin.sdincident v WITH (NOLOCK) on v.id = ticket.id", Environment.NewLine);

            return query;
        }

        /// <summary>
        /// Matches the v alias that every generated query gives the incident table.
        /// </summary>
        public string ContextIdColumnName
        {
            get { return "v.id"; }
        }

        private Collection<string> _requiredFilterNames;
        /// <summary>
        /// Created on first read; the default constructor fills it through this getter.
        /// </summary>
        public Collection<string> RequiredFilterNames
        {
            get 
            {
                if (_requiredFilterNames == null)
                {
                    _requiredFilterNames = new Collection<string>();
                }
                return _requiredFilterNames;
            }
        }

        [Logger]
        public enum ServiceDeskLogs : int
        {
            Main = 0,
            EmailParser = 1
        }

        /// <summary>
        /// Sends the message under the Main entry of ServiceDeskLogs together with the partition
        /// ID.
        /// </summary>
        public static void LogDebug(decimal partitionId, string message)
        {
            SysLog.IfDebugThenLog(TicketsContextFilter.ServiceDeskLogs.Main, partitionId, message);
        }
    }
}

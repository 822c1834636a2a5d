/*
 * Turns a saved service-desk view, kept as XML in the view record's filterValues field, into
 * filter objects and into SQL join and where fragments. It also answers related lookups: whether
 * full-text search is available, a user's role type, and which pools are linked to a list of
 * assignees. Every database call goes through DataHelper with the same application name. GetView
 * is the shared first step for the three view methods, which then parse the XML under one
 * namespace. Two select commands in a second namespace read a stored filter choice and desk
 * definitions by partition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using ServiceDesk.ContextFilters.DataAccess.ContextFilters.Commands;
using ServiceDesk.ContextFilters.Models;

using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;

namespace ServiceDesk.ContextFilters.DataAccess.ContextFilters
{
    /// <summary>
    /// Static provider: it holds no per-instance state, and every member wraps one or more command
    /// objects run through DataHelper.
    /// </summary>
    public class ContextFiltersDataProvider
    {
        /// <summary>
        /// Passed as the last argument of every DataHelper call in this class, so all of its
        /// queries run under one application name.
        /// </summary>
        private const string APPLICATION_NAME = "ServiceDesk.ContextFilters";

        /// <summary>
        /// Returns the scalar from the SearchNotes command for the partition. The parameterless
        /// HasFullTextSearch uses it to decide whether the activity table must also support
        /// full-text search.
        /// </summary>
        public static bool SearchNotes(decimal partitionID)
        {
            return DataHelper.ExecuteScalar<bool>(new SearchNotes(partitionID), APPLICATION_NAME);
        }

        /// <summary>
        /// Two-step check. If the partition's search default, lower-cased and trimmed, is "like",
        /// the result is false without asking about the table. Otherwise the result is the
        /// full-text check for the named table.
        /// </summary>
        public static bool HasFullTextSearch(string ftTable, decimal partitionId)
        {
            //check if the db has been configured to not use full-text searches
            if (DataHelper.ExecuteScalar<string>(new GetSearchDefault(partitionId), APPLICATION_NAME).ToLower().Trim() == "like")
                return false;

            return DataHelper.ExecuteScalar<bool>(new HasFullTextSearch(ftTable), APPLICATION_NAME);
        }

        /// <summary>
        /// When notes are searched, both the incident table and the incident activity table must
        /// pass the full-text check. When they are not, only the incident table must pass. For
        /// example, if SearchNotes is false and the incident table has full-text search, the result
        /// is true whatever the activity table reports.
        /// </summary>
        public static bool HasFullTextSearch(decimal partitionId)
        {
            return (SearchNotes(partitionId) && HasFullTextSearch("kasadmin.SDIncident",partitionId) && HasFullTextSearch("kasadmin.SDIncidentActivity", partitionId)) || (!SearchNotes(partitionId) && HasFullTextSearch("kasadmin.SDIncident",partitionId));
        }

        /// <summary>
        /// The two shortcuts decide the admin role without touching the database. Only when neither
        /// applies is the role type read for the role and partition, and the integer is cast
        /// straight to the enum.
        /// </summary>
        public static enums.SDRoleType GetSDRoleType(decimal scopeId, string scopeName, int roleId, decimal partitionId)
        {
            // Scope id 2 always maps to SDAdmin, whatever the scope name or role id.
            if (scopeId == 2)
                return enums.SDRoleType.SDAdmin;

            // The scope name is compared case-insensitively, so "System" and "SYSTEM" also give
            // SDAdmin.
            if (scopeName.ToLower() == "system")
                return enums.SDRoleType.SDAdmin;

            // The cast below does not check the value, so any integer the query returns becomes an
            // SDRoleType value.
            int roleType = DataHelper.ExecuteScalar<int>(new GetSDRoleType(partitionId, roleId), APPLICATION_NAME);

            return (enums.SDRoleType)roleType;
        }

        /// <summary>
        /// Returns the single record produced by GetAdminIDFromSession for the session id, or
        /// whatever DataHelper returns when there is no row.
        /// </summary>
        public static DataRecord GetFromSession(int sessionID)
        {
            DataRecord sessionInfo = DataHelper.ExecuteDataRecord(new GetAdminIDFromSession(sessionID), APPLICATION_NAME);

            return sessionInfo;
        }

        /// <summary>
        /// Single point of access to a view record. GetViewFilter, GetServiceDeskNameForView and
        /// GetWhereClauseForView all call it and then read its filterValues field.
        /// </summary>
        public static DataRecord GetView(decimal viewID)
        {
            DataRecord vi = DataHelper.ExecuteDataRecord(new GetView(viewID), APPLICATION_NAME);

            return vi;
        }

        /// <summary>
        /// Widens each assignee filter so that it also carries the refs of the pools its users
        /// belong to on the given service desk. The collection is changed in place and also
        /// returned. A wildcard assignee filter is removed instead, and the method returns at once.
        /// That early return also ends the loop over fsColl right after the Remove.
        /// </summary>
        public static FilterSpecificationCollection AddAssigneePoolsToFilterSpecificationCollection(FilterSpecificationCollection fsColl, decimal partitionId, string serviceDesk)
        {
            foreach (FilterSpecification fs in fsColl)
            {
                // Only filters whose field name is "assignee" in any letter case are touched; all
                // others pass through unchanged.
                if (fs.fieldName.ToLower() == "assignee")
                {
                    // A "*" value means every assignee. Removing the filter drops the restriction
                    // entirely, and returning right away keeps the enumeration from continuing
                    // over the changed collection.
                    if (fs.Value.Contains("*"))
                    {
                        fsColl.Remove(fs);
                        return fsColl;
                    }

                    // Built as a comma-separated list of quoted literals for the IN clause. For
                    // values a and b it becomes 'a','b', once the trailing comma is cut below.
                    string assigneeWhereClause = "";
                    //build list of assignees in where clause
                    foreach (string a in fs.Value)
                    {
                        // Null values become empty strings, and single quotes are doubled so each
                        // value stays within its own quoted literal.
                        assigneeWhereClause += String.Format("'{0}',", (a ?? "").Replace("'", "''"));
                    }
                    // An assignee filter with no values yields an empty list and is skipped. An
                    // empty IN () list would otherwise be built.
                    if (assigneeWhereClause.Length == 0)
                        continue;
                    // Strips the final comma left by the loop: 'a','b', becomes 'a','b'.
                    assigneeWhereClause = assigneeWhereClause.Remove(assigneeWhereClause.LastIndexOf(","));

                    // Selects the pool refs of pools on the named desk in this partition that have
                    // at least one of the listed users as a member.
                    string sql = String.Format(@"SELECT sdPool.poolRef ref
                    FROM  kasadmin.SDPool sdPool
                    JOIN kasadmin.SDPoolUser sdPoolUser on sdPool.id=sdpooluser.sdPoolFK
                    JOIN partnerUser on sdPoolUser.partnerUserFK=partneruser.id
                    JOIN kasadmin.orgServDeskDefn desk on sdPool.orgServDeskDefnFK= desk.id
                    where desk.ref='{0}' AND desk.partitionid = {1} AND partnerUser.ref IN ({2})", (serviceDesk ?? "").Replace("'", "''"), partitionId, assigneeWhereClause);

                    // Results come back as a data object named "AllAssignees", and each record
                    // supplies a "ref" value.
                    var users = DataHelper.ExecuteDataObject(new GetPoolsAndAssignees(sql), "AllAssignees", APPLICATION_NAME);

                    // Pool refs are appended to the same Value list, so the filter ends up
                    // matching either the users or their pools.
                    foreach (DataRecord r in users.DataRecord)
                    {
                        // Contains keeps each ref to one entry, and a record without "ref"
                        // contributes an empty string.
                        if (!fs.Value.Contains(r.FindValue<String>("ref", "")))//if it is a duplicate it will not be added
                            fs.Value.Add(r.FindValue<String>("ref", ""));
                    }
                }
            }

            return fsColl;
        }

        /// <summary>
        /// Rebuilds the filter list from the view's stored XML and reports, through filterable, a
        /// flag per field name. The dictionary is always created, even when the view is missing or
        /// has no XML, and in that case it stays empty beside an empty filter list.
        /// </summary>
        public static FilterSpecificationCollection GetViewFilter(decimal viewID, out Dictionary<string, string> filterable)
        {
            FilterSpecificationCollection filters = new FilterSpecificationCollection();
            DataRecord view = GetView(viewID);
            XDocument viewDoc = new XDocument();
            filterable = new Dictionary<string, string>();

            if (view != null)
            {
                string filters_serialized = view.FindValue<String>("filterValues", "");
                if (!string.IsNullOrEmpty(filters_serialized))
                {
                    // Field and Value elements are looked up only in this namespace, so elements
                    // in any other namespace are ignored.
                    XNamespace ns = "http://www.pridavex.com/vsa/2008/09/PresentationServices";

                    viewDoc = XDocument.Parse(filters_serialized, LoadOptions.None);

                    foreach (XElement ViewFilterInstance in viewDoc.Descendants(ns + "Field"))
                    {
                        FilterSpecification fs = new FilterSpecification();
                        // Defaults to the stored name with its original casing; the switch below
                        // replaces only three names.
                        var filterName = ViewFilterInstance.Attribute("name").Value;

                        // Stored names are matched case-insensitively. "orgid" becomes "orgname",
                        // "policy" becomes "policyref", and "staffid" is rewritten in lower case.
                        switch (ViewFilterInstance.Attribute("name").Value.ToLower())
                        {
                            case "orgid":
                                filterName = "orgname";
                                break;
                            case "staffid":
                                filterName = "staffid";
                                break;
                            case "policy":
                                filterName = "policyref";
                                break;
                        }

                        // For a field stored as "OrgId", fieldName ends up as "orgname".
                        fs.fieldName = filterName;

                        //  Comparison
                        switch (ViewFilterInstance.Attribute("choice").Value)
                        {
                            // Only these three exact, case-sensitive choice values set a
                            // comparison. Any other choice leaves the FilterSpecification's
                            // default comparison.
                            case "EqualTo":
                                fs.comparison = KS_FILTER_COMPARISON.EQUAL;
                                break;
                            case "LessThan":
                                fs.comparison = KS_FILTER_COMPARISON.LESS_THAN;
                                break;
                            case "GreaterThan":
                                fs.comparison = KS_FILTER_COMPARISON.GREATER_THAN;
                                break;
                        }

                        // A notlike field is only marked "disabled" in filterable, and it is not
                        // added to the returned filters.
                        if (ViewFilterInstance.Attribute("choice").Value.ToLower() == "notlike")
                        {
                            // Dictionary.Add throws when two Field elements end up with the same
                            // name, for example "orgid" and "OrgId", which both map to "orgname".
                            filterable.Add(filterName, "disabled");
                        }
                        else
                        {
                            // The stored filterable attribute text is copied as is for every field
                            // that is not notlike.
                            filterable.Add(filterName, ViewFilterInstance.Attribute("filterable").Value);

                            // Each Value child becomes one entry, in document order.
                            foreach (XElement FilterValue in ViewFilterInstance.Elements(ns + "Value"))
                            {
                                fs.Value.Add(FilterValue.Value);
                            }

                            filters.Add(fs);
                        }
                    }
                }
            }

            return filters;
        }

        /// <summary>
        /// Returns the text of the first Value child of the one Field element named exactly
        /// "ServiceDeskName" with choice exactly "EqualTo". If there is no view, no XML, no such
        /// field or no Value child, it returns an empty string.
        /// </summary>
        public static string GetServiceDeskNameForView(decimal viewID)
        {
            DataRecord view = ContextFiltersDataProvider.GetView(viewID);
            if (view != null)
            {
                string filters_serialized = view.FindValue<String>("filterValues", "");
                if (!string.IsNullOrEmpty(filters_serialized))
                {
                    XNamespace ns = "http://www.pridavex.com/vsa/2008/09/PresentationServices";

                    XDocument viewDoc = XDocument.Parse(filters_serialized, LoadOptions.None);

                    // Unlike GetViewFilter, this query skips elements that lack either attribute
                    // instead of failing on them. The name and choice comparisons are
                    // case-sensitive.
                    var nodes =
                        from element in viewDoc.Descendants(ns + "Field")
                        let nameAttribute = element.Attribute("name")
                        let opAttribute = element.Attribute("choice")
                        where nameAttribute != null &&
                              nameAttribute.Value == "ServiceDeskName" &&
                              opAttribute != null &&
                              opAttribute.Value == "EqualTo"
                        select element;

                    // SingleOrDefault throws when more than one Field element matches, so a view
                    // must hold at most one service-desk equality filter.
                    var element2 = nodes.SingleOrDefault();

                    if (element2 != null)
                    {
                        var valueAttribute = element2.Element(ns + "Value");
                        if (valueAttribute != null)
                            return valueAttribute.Value;
                    }
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// Builds two SQL fragments that are meant to go after a query whose main row source is
        /// aliased v. joinClause collects LEFT JOINs, each on a new line. whereClause holds one
        /// parenthesised group per filter, with the groups joined by AND and the values inside a
        /// group joined by OR. Both outputs start empty, and they stay empty when viewID is not
        /// positive, the view is missing or it has no XML.
        /// </summary>
        public static void GetWhereClauseForView(decimal partitionId, decimal viewID, decimal deskID, string dataRequest, out string joinClause, out string whereClause)
        {
            joinClause = "";
            whereClause = "";
            if (viewID > 0)
            {
                DataRecord view = GetView(viewID);
                if (view != null)
                {
                    XNamespace ns = "http://www.pridavex.com/vsa/2008/09/PresentationServices";

                    string filters_serialized = view.FindValue<string>("filterValues", "");

                    if (!string.IsNullOrEmpty(filters_serialized))
                    {
                        XDocument viewDoc = XDocument.Parse(filters_serialized);
                        // dataRequest is optional. When it is empty, an empty document is used and
                        // contributes no request filters.
                        XDocument reqDoc = string.IsNullOrEmpty(dataRequest) ? new XDocument() : XDocument.Parse(dataRequest);

                        // One entry per Field element in the view. The name and choice attributes
                        // are read when the query is enumerated, so a missing attribute fails in
                        // the loop below rather than here.
                        var viewFilters = from ViewFilterInstance in viewDoc.Descendants(ns + "Field")
                                          select new
                                          {
                                              fieldName = ViewFilterInstance.Attribute("name").Value,
                                              fieldOperator = ViewFilterInstance.Attribute("choice").Value,
                                              fieldValues = ViewFilterInstance.Elements(ns + "Value")
                                          };

                        // From the request, only these seven field names, matched
                        // case-insensitively, are taken. Any other FilterSpecification in the
                        // request is ignored.
                        var dataRequestFilters = from FilterSpec in reqDoc.Descendants(ns + "FilterSpecification")
                                                 let fName = FilterSpec.Attribute("fieldName").Value.ToLower()
                                                 where (fName == "status" || fName == "priority" || fName == "policy" || fName == "severity" || fName == "category" || fName == "stage" || fName == "assignee")
                                                 select new 
                                                 {
                                                     fieldName = FilterSpec.Attribute("fieldName").Value,
                                                     fieldOperator = FilterSpec.Attribute("comparison").Value,
                                                     fieldValues = FilterSpec.Elements(ns + "Value")
                                                 };

                        // Merged filter list: view filters are added first, and request filters
                        // are folded into them by lower-cased field name.
                        List<FilterModel> filterModel = new List<FilterModel>();

                        foreach (var filter in viewFilters)
                        {
                            FilterModel fm = new FilterModel();

                            // Counting and then taking First re-enumerates the Value elements.
                            // This is cheap because they are read from the parsed document.
                            int valueCount = filter.fieldValues.Count();

                            //if no values, don't addit to the where statement
                            if (valueCount == 0)
                                continue;

                            //if there is one value and it is [object Object], it must be a date.  We will get date from the other filter spec
                            if (valueCount == 1 && filter.fieldValues.First().Value == "[object Object]")
                                continue;

                            // Names are lower-cased here, so the field switch below and the merge
                            // lookup work regardless of how the XML spells them.
                            fm.FieldName = filter.fieldName.ToLower();
                            fm.FieldOperator = filter.fieldOperator;

                            foreach (var value in filter.fieldValues)
                            {
                                fm.Values.Add(value.Value);
                            }

                            filterModel.Add(fm);
                        }


                        // Request filters pass the same empty and date-placeholder checks as view
                        // filters before they are merged.
                        foreach (var filter in dataRequestFilters)
                        {
                            FilterModel fm = new FilterModel();

                            int valueCount = filter.fieldValues.Count();

                            //if no values, don't addit to the where statement
                            if (valueCount == 0)
                                continue;

                            //if there is one value and it is [object Object], it must be a date.  We will get date from the other filter spec
                            if (valueCount == 1 && filter.fieldValues.First().Value == "[object Object]")
                                continue;

                            fm.FieldName = filter.fieldName.ToLower();
                            fm.FieldOperator = filter.fieldOperator;

                            foreach (var value in filter.fieldValues)
                            {
                                fm.Values.Add(value.Value);
                            }

                            //check to see if fieldname already exists in the view filters
                            FilterModel existingFilter = FilterModel.fieldNameExists(fm.FieldName, filterModel);
                            if (existingFilter != null)
                            {
                                //merge the values into the existing filter
                                foreach (String s in fm.Values)
                                {
                                    // Duplicate values are skipped, so a request repeating a view
                                    // value does not produce the same OR term twice.
                                    if (!existingFilter.Values.Contains(s))
                                        existingFilter.Values.Add(s);
                                }
                            }
                            else
                                filterModel.Add(fm);
                        }

                        // Each remaining filter becomes one bracketed group in the where clause.
                        foreach (FilterModel filter in filterModel)
                        {
                            //if no values, don't addit to the where statement
                            if (filter.Values.Count == 0)
                                continue;

                            //if there is one value and it is [object Object], it must be a date.  We will get date from the other filter spec
                            if (filter.Values.Count == 1 && filter.Values[0] == "[object Object]")
                                continue;

                            //this is a wildcard
                            if (filter.Values.Contains("*"))
                                continue;

                            // The first group opens with "(", and later groups with " AND (". The
                            // value loop below uses these endings to tell whether it is writing
                            // the first term of a group.
                            whereClause += string.IsNullOrEmpty(whereClause) ? "(" : " AND (";

                            string whereOp = "=";
                            // The operator is matched case-insensitively. Unrecognised operators,
                            // and the ones written as "equalto" or "eq", all become "=".
                            switch (filter.FieldOperator.ToLower())
                            {
                                case "equalto":
                                    whereOp = "=";
                                    break;
                                case "eq":
                                    whereOp = "=";
                                    break;
                                case "notlike":
                                    whereOp = "not like";
                                    break;
                                case "like":
                                    whereOp = "like";
                                    break;
                                case "null":
                                    whereOp = "is null";
                                    break;
                                case "notnull":
                                    whereOp = "is not null";
                                    break;
                                default:
                                    whereOp = "=";
                                    break;
                            }

                            string whereCol = "";
                            // Each case appends its own join and sets the column that values are
                            // compared against. A field that appears in the merged list once adds
                            // exactly one join.
                            switch (filter.FieldName.ToLower())
                            {
                                case "status":
                                    joinClause += Environment.NewLine + "LEFT JOIN kasadmin.SDStatus sts WITH (NOLOCK) on v.SDStatusFK = sts.ID";

                                    // With a positive desk id, the status join is limited to
                                    // statuses of that desk. With deskID 5 the join ends in "and
                                    // sts.orgServDeskDefnFK = 5".
                                    if (deskID > 0)
                                    {
                                        joinClause = joinClause + " and sts.orgServDeskDefnFK = " + deskID;
                                    }
                                    whereCol = "sts.codeRef";
                                    break;
                                case "priority":
                                    joinClause += Environment.NewLine + "LEFT JOIN kasadmin.SDpriority p WITH (NOLOCK) on v.sdpriorityfk = p.id";
                                    whereCol = "p.coderef";
                                    break;
                                case "severity":
                                    joinClause += Environment.NewLine + "LEFT JOIN kasadmin.SDSeverity s WITH (NOLOCK) on v.sdseverityfk = s.id";
                                    whereCol = "s.coderef";
                                    break;
                                case "category":
                                    joinClause += Environment.NewLine + "LEFT JOIN kasadmin.SDCategory c WITH (NOLOCK) on v.sdcategoryfk = c.id";
                                    // Text category values are compared against the view's own
                                    // full-text column. The c join is still needed for numeric
                                    // category ids, which the loop below matches as c.id.
                                    whereCol = "v.categoryFullText";
                                    break;
                                case "stage":
                                    joinClause += Environment.NewLine + "LEFT JOIN kasadmin.SDStage sg WITH (NOLOCK) on v.sdstagefk = sg.id";
                                    whereCol = "sg.coderef";
                                    break;
                                case "policy":
                                    joinClause += Environment.NewLine + "LEFT JOIN kasadmin.SDPolicy pl WITH (NOLOCK) on v.policyRuleFK = pl.id";
                                    whereCol = "pl.ref";
                                    break;
                                case "orgid":
                                    joinClause += Environment.NewLine + @"LEFT JOIN kasadmin.organization WITH (NOLOCK) on v.organizationFK= organization.id
LEFT JOIN kasadmin.org o WITH (NOLOCK) on organization.orgFK = o.id ";
                                    whereCol = "o.orgname";
                                    break;
                                case "staffid":
                                    joinClause += Environment.NewLine + "LEFT JOIN kasadmin.orgStaff os WITH (NOLOCK) on v.orgstafffk = os.id";
                                    whereCol = "os.stafffullname";
                                    break;
                                case "servicedeskname":
                                    joinClause += Environment.NewLine + "LEFT JOIN kasadmin.orgServDeskDefn d WITH (NOLOCK) on v.orgServDeskDefnFK = d.id";
                                    whereCol = "d.ref";
                                    break;
                                case "submittername":
                                    whereCol = "v.submitterName";
                                    break;
                                case "assignee":
                                    // The assignee join brings in both the pool, limited to the
                                    // given desk, and the assigned user. No column is set here,
                                    // because the value loop picks pol.poolRef or puAss.ref for
                                    // each value.
                                    joinClause += Environment.NewLine + "LEFT JOIN kasadmin.SDPool pol WITH (NOLOCK) on v.assigneePoolFK = pol.id and pol.orgServDeskDefnFK = " + deskID + @"
LEFT JOIN dbo.partnerUser puAss WITH (NOLOCK) on v.assigneePartnerUserFK = puAss.id";
                                    break;
                                case "owner":
                                    joinClause += Environment.NewLine + "LEFT JOIN dbo.partnerUser puOwner WITH (NOLOCK) on v.partnerUserFK = puOwner.id";
                                    whereCol = "puOwner.ref";
                                    break;
                            }

                            // Collects the non-pool assignee values as ", 'a', 'b'", so that their
                            // pools can be looked up once all values are written.
                            string userList = string.Empty;
                            foreach (string s in filter.Values)
                            {
                                // Null, empty and "!NULL!" values all become an empty string,
                                // which is written below as an ISNULL test. Single quotes in the
                                // rest are doubled.
                                string val = (String.IsNullOrEmpty(s) || s == "!NULL!" ? "" : s).Replace("'", "''");

                                if (filter.FieldName == "assignee")
                                {
                                    //if this is a pool (denoted by (pool) in the name we change our where column between users and pools
                                    if (val.Contains("(Pool)"))
                                    {
                                        val = val.Replace("(Pool)", "").Trim();
                                        whereCol = "pol.poolRef";
                                    }
                                    else
                                    {
                                        userList += ", '" + val + "'";
                                        whereCol = "puAss.ref";
                                    }
                                }

                                if (filter.FieldName == "category")
                                {
                                    // The first value of a group is written directly after its
                                    // opening bracket, and later values are preceded by " OR ".
                                    whereClause += whereClause.EndsWith("AND (") || whereClause == "(" ? "" : " OR ";

                                    if (val == "!NULL!" || val == "")
                                    {
                                        // An empty value matches rows where the column is null or
                                        // an empty string.
                                        whereClause += string.Format("ISNULL({0},'')=''", whereCol);
                                    }
                                    else
                                    {
                                        decimal categoryId = 0;
                                        // A category value that parses as a positive number is
                                        // matched by id. For example, "12" gives "c.id = 12",
                                        // while "Hardware" gives "v.categoryFullText =
                                        // 'Hardware'".
                                        decimal.TryParse(val, out categoryId);

                                        if (categoryId > 0)
                                            whereClause += " c.id = " + categoryId.ToString() + " ";
                                        else
                                        {
                                            whereClause += whereCol + " " + whereOp + " ";

                                            // Null operators take no literal, so a "null" filter
                                            // yields "column is null". In this branch "like"
                                            // values are not wrapped in % signs.
                                            if (!filter.FieldOperator.ToLower().Contains("null"))
                                                whereClause += "'" + val + "'";
                                        }
                                    }
                                }
                                else
                                {
                                    whereClause += whereClause.EndsWith("AND (") || whereClause == "(" ? "" : " OR ";

                                    if (val == "!NULL!" || val == "")
                                    {
                                        whereClause += string.Format("ISNULL({0},'')=''", whereCol);
                                    }
                                    else
                                    {
                                        whereClause += whereCol + " " + whereOp + " ";

                                        // Only for non-category fields, like and notlike values
                                        // are wrapped as '%val%'. For example, a notlike priority
                                        // value High gives "p.coderef not like '%High%'".
                                        if (!filter.FieldOperator.ToLower().Contains("null"))
                                            if (filter.FieldOperator.ToLower().Contains("like"))
                                            {
                                                whereClause += "'%" + val + "%'";
                                            }
                                            else
                                            {
                                                whereClause += "'" + val + "'";
                                            }
                                    }
                                }
                            }
                            // Substring(2) drops the leading ", ", so ", 'a', 'b'" is passed as
                            // "'a', 'b'".
                            if (userList.Length > 0)
                            {
                                var pools = ContextFiltersDataProvider.GetPoolsForDeskAndUsers(partitionId, userList.Substring(2), deskID);
                                if (pools != null)
                                {
                                    // Each pool of those users on this desk adds one more OR term
                                    // with the filter's operator. An assignee filter on user a
                                    // therefore also matches tickets assigned to a's pools. For
                                    // example, values a with pool P give "(puAss.ref = 'a' OR
                                    // pol.poolRef = 'P')".
                                    foreach (DataRecord r in pools.DataRecord)
                                    {
                                        string poolRef = r.FindValue<String>("poolref", "");
                                        whereClause += " OR pol.poolRef " + whereOp + " '" + (poolRef ?? "").Replace("'", "''") + "'";
                                    }
                                }
                            }
                            // Closes the group opened at the start of this filter's iteration.
                            // Only filters that passed the skip checks open and close a group.
                            whereClause += ")";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the pool lookup for an already quoted, comma-separated user list on a desk, and
        /// returns the rows as a data object named "Pools". GetWhereClauseForView reads the
        /// "poolref" value from each row.
        /// </summary>
        public static DataObject GetPoolsForDeskAndUsers(decimal partitionId, string userlist, decimal deskId)
        {
            return DataHelper.ExecuteDataObject(new GetPoolsForDeskAndUsers(partitionId, userlist, deskId), "Pools", APPLICATION_NAME);
        }
    }
}

namespace ServiceDesk.ContextFilters.DataAccess.Desks.Commands
{
    /// <summary>
    /// Reads the LastValues stored for one page type in a partition, keyed either by admin or by
    /// agent.
    /// </summary>
    public class GetDeskChosenFromFilter : SelectCommand
    {
        /// <summary>
        /// The partition and page type parameters are always bound. The where text then picks one
        /// of two owner keys.
        /// </summary>
        public GetDeskChosenFromFilter(decimal adminID, decimal agentGuid, decimal partitionID, ServiceDesk.ContextFilters.enums.PageTypes pageTypeId)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@pageTypeId", pageTypeId);
            BaseSqlStatement = @"select LastValues from JALDETRO.FilterValues";

            // A non-zero adminID selects by admin and ignores agentGuid. Only when adminID is 0 is
            // the row looked up by agentGuid.
            if (adminID != 0)
            {
                baseCommand.Parameters.AddWithValue("@adminID", adminID);
                BaseWhereSqlStatement = "partitionid = @partitionID and adminId = @adminID and pageTypeId = @pageTypeId";
            }
            else
            {
                baseCommand.Parameters.AddWithValue("@agentGuid", agentGuid);
                BaseWhereSqlStatement = "partitionid = @partitionID and agentGuid = @agentGuid and pageTypeId = @pageTypeId";
            }
        }
    }

    /// <summary>
    /// Looks up service-desk definitions by partition and desk ref, returning every column.
    /// </summary>
    public class GetDesks : SelectCommand
    {
        /// <summary>
        /// Both values are bound as parameters, and a null refName is passed to AddWithValue as
        /// given.
        /// </summary>
        public GetDesks(decimal partitionID, string refName)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@refName", refName);

            BaseSqlStatement = @"select * FROM kasadmin.orgServDeskDefn";
            BaseWhereSqlStatement = "partitionID = @partitionID and ref = @refName";
        }

    }
}

/*
 * Lets the import center list, page, filter and export Service Desk tickets for the service desk
 * chosen on the form. Initialize fills the service desk choices, and SessionState must be set
 * before any query or export runs. GetItemsGrid, GetItemsPager and GetTotalItemsCount each build a
 * fresh DataManager with the same partition, service desk and access rules. Each appends
 * GetFilterClauseFromFilter's clause, whose parameters go onto that same DataManager, so page
 * rows, page start markers and the total all cover one filtered set. ProcessExport passes the
 * chosen references to rImportIncidents through a ProxyTransactionHost built from the same State.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using ServiceDesk.Common;
using Pridavex.Model.Interaction;
using Pridavex.Module;

namespace Pridavex.ImportCenter.ServiceDesk
{

    //The Exporter entry point: The Import Center will look for this class.
    [PridavexExporter(Name = "SDIncidentExporter",
        DisplayName = "Service Desk Tickets",
        MessageMapFile = "SDIncidentsMessages.xml",
        DialogDefinitionFile = "SDIncidentsExportMessages.xml")]
    [PridavexModule(AssociatedModuleId = 18)]//Service Desk module
    class IncidentExporter : ExporterUI, IPridavexExporter
    {
        /// <summary>
        /// Assigned only through SessionState; every query method and ProcessExport read it, so it
        /// must be set before they are called.
        /// </summary>
        private Pridavex.Model.Interaction.State _state;

        /// <summary>
        /// Lowercase names of filterable columns taken from the joined alias sj.
        /// GetFilterClauseFromFilter lowercases each requested field name before looking it up
        /// here, so "Status" maps to sj.[Status], while any name not listed, such as SDSummary,
        /// maps to the incident alias si.
        /// </summary>
        private readonly List<String> sjTableFields = new List<string>()
        {
            "organizationname",
            "staffname",
            "category",
            "owner",
            "lockuser",
            "machine",
            "assigneename",
            "stage",
            "status",
            "priority",
            "severity",
            "solutiontype"
        };


        #region IPridavexExporter Members

        public Pridavex.Model.Interaction.State SessionState
        {
            set { _state = value; }
        }

        /// <summary>
        /// Get true as we want Service Desk exporter to support export multiple items
        /// </summary>
        public bool AllowMultipleSelection
        {
            get { return true; }
        }

        /// <summary>
        /// The field name used to uniquely identify the items displayed in ItemsGrid.
        /// </summary>
        public string ItemsGridIdentifierColumn
        {
            get
            {
                // Matches the Ref column returned by GetItemsGrid and the first column of
                // GetItemsGridSchema; the pager dictionary values are Ref values too.
                return "Ref";
            }
        }


        private string GetFilterClauseFromFilter(FilterSpecificationCollection filterFields, Hermes.DataManager dataManager)
        {
            StringBuilder filter = new StringBuilder();
            DateTime dtValue;
            string strValue;
            int paramIndex = 0;
            foreach (FilterSpecification item in filterFields)
            {
                // The counter advances even when a filter is skipped below, so names can have
                // gaps, such as @Filter0 and @Filter2, but never repeat within one call.
                string paramName = "@Filter" + paramIndex++;
                if (item.fieldName.Equals("ID", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The grid shows ID as an alias of Ref, so this filter targets si.Ref directly
                    // instead of a column named ID.
                    filter.Append(String.Format(" AND (si.Ref LIKE {0})", paramName));
                    // Only the first entry of Value is used, and the % on both sides makes it a
                    // substring match.
                    dataManager.AddParameter(paramName, SqlDbType.NVarChar, ParameterDirection.Input, 4000, "%" + item.Value[0] + "%");
                }
                else
                {
                    // The field name becomes a bracketed identifier with any ] doubled, so it
                    // stays one quoted name; filter values reach the SQL only as parameters.
                    string column = "[" + item.fieldName.Replace("]", "]]") + "]";
                    string field = sjTableFields.Contains(item.fieldName.ToLower()) ? "sj." + column : "si." + column;

                    switch (item.filterType)
                    {
                        case "date":
                            strValue = item.Value[0];
                            // A value that does not parse drops this filter entirely, with no
                            // clause and no parameter, so the query runs as if it had not been
                            // set.
                            if (!DateTime.TryParse(strValue, out dtValue))
                            {
                                continue;
                            }
                            // The parameter is midnight of the given day, so GreaterThan also
                            // keeps later times on that same day, while LessThan keeps only
                            // earlier days.
                            dataManager.AddParameter(paramName, SqlDbType.DateTime, ParameterDirection.Input, 0, dtValue.Date);//Ignore hour,minute
                            switch (item.comparison)
                            {
                                case KS_FILTER_COMPARISON.GreaterThan:
                                    filter.Append(String.Format(" AND ({0} > {1})", field, paramName));
                                    break;
                                case KS_FILTER_COMPARISON.LessThan:
                                    filter.Append(String.Format(" AND ({0} < {1})", field, paramName));
                                    break;
                                default://Actually, there is no equal for date
                                    // Any other comparison lands here and matches only stored
                                    // values equal to midnight of that day.
                                    filter.Append(String.Format(" AND ({0} = {1})", field, paramName));
                                    break;
                            }
                            break;
                        default://Varchar
                            // Every non-date filter type, whatever its comparison, becomes a
                            // substring LIKE match.
                            filter.Append(String.Format(" AND ({0} LIKE {1})", field, paramName));
                            dataManager.AddParameter(paramName, SqlDbType.NVarChar, ParameterDirection.Input, 4000, "%" + item.Value[0] + "%");
                            break;
                    }
                }
            }
            return filter.ToString();
        }

        /// <summary>
        /// The query numbers the access-checked, filtered tickets by Ref and keeps rows startRow
        /// through startRow + rowsPerPage - 1, so startRow is 1-based. For example, startRow 11
        /// with rowsPerPage 10 returns rows 11 to 20. Column aliases match GetItemsGridSchema.
        /// </summary>
        public DataTable GetItemsGrid(int startRow, int rowsPerPage, FormFields formFields, FilterSpecificationCollection filterSpecs)
        {
            // Get The Parameters
            string sServiceDesk = formFields["ServiceDesk"];

            // Execute the command
            Hermes.DataManager dataManager = new Hermes.DataManager();
            dataManager.ClearParameterCache();
            dataManager.AddParameter("@PartitionId", SqlDbType.Decimal, ParameterDirection.Input, 26, _state.PartitionId);
            dataManager.AddParameter("@ScopeId", SqlDbType.Decimal, ParameterDirection.Input, 26, _state.ScopeId);
            dataManager.AddParameter("@ServiceDeskId", SqlDbType.VarChar, ParameterDirection.Input, 100, sServiceDesk);
            dataManager.AddParameter("@AdminId", SqlDbType.Int, ParameterDirection.Input, 26, _state.AdminId);
            dataManager.AddParameter("@PartnerUserId", SqlDbType.Decimal, ParameterDirection.Input, 26, _state.HermesHeader.PartnerUserId);
            // A non-empty AdminId sets @IsAdmin to 1, which skips every scope check in the query.
            // Otherwise a ticket is shown only when the scope has the add-on for its service desk
            // and also maps its organization, machine or machine group; '*' in the organization or
            // group map matches all.
            dataManager.AddParameter("@IsAdmin", SqlDbType.Int, ParameterDirection.Input, 26, String.IsNullOrEmpty(_state.AdminId) ? 0 : 1);

            // Create the Filter
            string filter = GetFilterClauseFromFilter(filterSpecs, dataManager);

            // The filter sits inside the subquery, before ROW_NUMBER is applied, so numbering
            // counts only matching tickets and lines up with the pager and count queries. Archived
            // tickets, with a flag other than 'N', are excluded. startRow and the end row are ints
            // formatted straight into the text.
            string commandText = string.Format(@"
                SELECT rslt.Ref, rslt.Ref as ID, rslt.SDSummary, rslt.[Status], rslt.Stage, rslt.Priority, rslt.Severity, rslt.Category, 
                        rslt.SolutionType, rslt.SubmitterName, rslt.AssigneeName, rslt.[Owner], rslt.OrganizationName, rslt.StaffName, rslt.Machine,
                        rslt.CreationDateTime, rslt.IncidentEditDateTime, rslt.ClosedDateTime, rslt.ExpectedDueDate, rslt.PromiseDateTime,
                        rslt.CurrentStageEscDateTime, rslt.CurrentStageGoalDateTime, rslt.LockUser, rslt.LockTime
                FROM (SELECT ROW_NUMBER() OVER ( ORDER BY si.REF ) as RowNumber,
                            si.REF, sj.OrganizationName, sj.StaffName, sj.Category, sj.owner, sj.lockUser,
	                        sj.Machine, sj.AssigneeName, sj.Stage, sj.status, sj.Priority, sj.Severity, sj.SolutionType,
	                        si.CreationDateTime, si.IncidentEditDateTime, si.ClosedDateTime, si.expectedDueDate, si.promiseDateTime,
	                        si.CurrentStageEscDateTime, si.CurrentStageGoalDateTime, si.SDSummary,
	                        si.lockTime, si.submitterName
				    FROM  kasadmin.SDIncident AS si WITH (NOLOCK)
				    INNER JOIN kasadmin.SDIncidentJoined as sj WITH (NOLOCK) ON SI.ID=sj.ID
                    WHERE si.PartitionID=@PartitionId AND sj.ServiceDeskName=@ServiceDeskId AND
				        si.SDARCHIEVEFLAG = 'N' AND 
	                    (@IsAdmin=1 OR
	                    (EXISTS(SELECT sasa.[ID] FROM dbo.adminScopeAddons aso WITH (NOLOCK) INNER JOIN dbo.scopeToAdminScopeAddonMap sasa WITH (NOLOCK) ON sasa.adminScopeAddonFK=aso.ID WHERE sasa.adminScopeFK=@ScopeId AND aso.[Name]=sj.ServiceDeskName AND aso.PartitionID=@PartitionId) AND
	                    (EXISTS (SELECT OrgId FROM kasadmin.OrgIdMap WITH (NOLOCK) WHERE adminScopeFK=@ScopeId AND (orgIdMap.orgId='*' OR orgIdMap.orgFK=sj.orgFK)) OR 
	                    EXISTS (SELECT ID FROM scopeToMachMap WITH (NOLOCK) WHERE adminScopeFK=@ScopeId AND agentGuid=si.machineFK AND PartitionID=@PartitionId) OR
	                    EXISTS (SELECT groupId FROM groupIdMap WITH (NOLOCK) WHERE adminScopeFK=@ScopeId AND (groupId='*' OR groupId=sj.machineGroupName))
	                    ))) {0}) rslt
                WHERE rslt.RowNumber BETWEEN {1} AND {2}", filter, startRow, startRow + rowsPerPage - 1);
            DataSet ds = dataManager.ExecuteDataSet(commandText, CommandType.Text);
            // The single SELECT yields one table; a page beyond the last row returns it empty with
            // the same columns.
            DataTable dt = ds.Tables[0];
            return dt;
        }

        /// <summary>
        /// Return a dictionary (DataRowNumber/Ref) as the pager data. 
        /// The dictionary is used to construct a table which then is rendered as the pager.
        /// The dictionary MUST not be null even it is empty. 
        /// </summary>
        /// <param name="rowsPerPage"> Number of rows per page</param>
        /// <param name="formFields">A list of filed IDs and field values.</param>
        /// <param name="filterSpecs">A list of filed IDs and filtering operations used to apply the filtering.</param>
        /// <returns>A dictionary contain the ticket reference to start a new page.</returns>
        public Dictionary<int, string> GetItemsPager(int rowsPerPage, FormFields formFields, FilterSpecificationCollection filterSpecs)
        {
            Dictionary<int, string> pageDictionary = new Dictionary<int, string>();

            // Get input
            string sServiceDesk = formFields["ServiceDesk"];

            // execute command and 
            Hermes.DataManager dataManager = new Hermes.DataManager();
            dataManager.ClearParameterCache();
            dataManager.AddParameter("@PartitionId", SqlDbType.Decimal, ParameterDirection.Input, 26, _state.PartitionId);
            dataManager.AddParameter("@ScopeId", SqlDbType.Decimal, ParameterDirection.Input, 26, _state.ScopeId);
            dataManager.AddParameter("@ServiceDeskId", SqlDbType.VarChar, ParameterDirection.Input, 100, sServiceDesk);
            dataManager.AddParameter("@IsAdmin", SqlDbType.Int, ParameterDirection.Input, 26, String.IsNullOrEmpty(_state.AdminId) ? 0 : 1);
            // This value feeds the SQL modulo below; a value of 0 makes SQL Server raise a
            // divide-by-zero error.
            dataManager.AddParameter("@RowPerPage", SqlDbType.Int, ParameterDirection.Input, 0, rowsPerPage);//This is sql int type.

            // Create the Filter
            string filter = GetFilterClauseFromFilter(filterSpecs, dataManager);

            // Keeps the first row of each page. With 10 rows per page, row numbers 1, 11 and 21
            // pass the test, giving entries {1: first Ref, 11: eleventh Ref, 21: ...}, and each
            // key is a startRow for GetItemsGrid. With rowsPerPage 1 every remainder is 0, so no
            // row passes and the dictionary stays empty.
            string commandText = string.Format(@"
                SELECT Rslt.RowNumber, Rslt.Ref
                FROM (SELECT ROW_NUMBER() OVER ( ORDER BY si.REF ) as RowNumber, si.Ref
				    FROM  kasadmin.SDIncident AS si WITH (NOLOCK)
				    INNER JOIN kasadmin.SDIncidentJoined as sj WITH (NOLOCK) ON SI.ID=sj.ID
                    WHERE si.PartitionID=@PartitionId AND sj.ServiceDeskName=@ServiceDeskId AND
				        si.SDARCHIEVEFLAG = 'N' AND 
	                    (@IsAdmin=1 OR  
	                    (EXISTS(SELECT sasa.[ID] FROM dbo.adminScopeAddons aso WITH (NOLOCK) INNER JOIN dbo.scopeToAdminScopeAddonMap sasa WITH (NOLOCK) ON sasa.adminScopeAddonFK=aso.ID WHERE sasa.adminScopeFK=@ScopeId AND aso.[Name]=sj.ServiceDeskName AND aso.PartitionID=@PartitionId) AND
	                    (EXISTS (SELECT OrgId FROM kasadmin.OrgIdMap WITH (NOLOCK) WHERE adminScopeFK=@ScopeId AND (orgIdMap.orgId='*' OR orgIdMap.orgFK=sj.orgFK)) OR 
	                    EXISTS (SELECT ID FROM scopeToMachMap WITH (NOLOCK) WHERE adminScopeFK=@ScopeId AND agentGuid=si.machineFK AND PartitionID=@PartitionId) OR
	                    EXISTS (SELECT groupId FROM groupIdMap WITH (NOLOCK) WHERE adminScopeFK=@ScopeId AND (groupId='*' OR groupId=sj.machineGroupName))
	                    ))) {0}) Rslt
                WHERE Rslt.RowNumber % @RowPerPage = 1", filter);
            SqlDataReader reader = dataManager.ExecuteDataReader(commandText, CommandType.Text);
            while (reader.Read())
            {
                // Row numbers are unique within one result, so Add never meets a duplicate key
                // here.
                pageDictionary.Add(Convert.ToInt32(reader["RowNumber"].ToString()), reader["Ref"].ToString());
            }
            reader.Close();

            return pageDictionary;
        }

        /// <summary>
        /// Function used to export service desk tickets.  
        /// </summary>
        /// <param name="request">The export request.</param>
        /// <param name="response">The export response where export file should be generated.</param>
        public void ProcessExport(ExportRequest request, ExportResponse response)
        {
            try
            {
                // Adds the "NoItem" message and exports nothing when no tickets were selected.
                if (request.ExportItems == null || request.ExportItems.Count == 0)
                {
                    response.AddMessage("NoItem");
                    return;
                }

                // The proxy host carries the session State's header into rImportIncidents, whose
                // ExportTickets receives the response's XmlTextWriter and the selected references.
                Pridavex.ServiceDesk.rImportIncidents t = new Pridavex.ServiceDesk.rImportIncidents(new Pridavex.ImportCenter.ProxyTransactionHost(_state));
                // The path passed on starts at the first "ImportCenter" in ExportFile. If that
                // text is absent, IndexOf returns -1, Substring throws, and the catch below
                // reports the error.
                t.ExportTickets(response.ExportFile.Substring(response.ExportFile.IndexOf("ImportCenter")), 
                    response.XmlTextWriter, 
                    request.ExportItems.ToArray());
            }
            catch (Exception exp)
            {
                // A failure is both returned in the response with its stack trace and logged as a
                // system error; it is not rethrown.
                response.AddError("Exception: " + exp.Message + " Stack Trace: " + exp.StackTrace);
                CommonFunctions.InternalAddSystemError("Incidents Export : " + exp, this.GetType().FullName);
            }
        }

        // UI-facing Hooks/Events
        /// <summary>
        /// Add all the service desks
        /// </summary>
        public override void Initialize()
        {
            DataField fieldDefinition = FindDataField("serviceDesk");
            // Nothing is loaded when the dialog defines no serviceDesk field.
            if (fieldDefinition != null)
            {
                Hermes.DataManager dataManager = new Hermes.DataManager();
                dataManager.AddParameter("@SessionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 0, _state.SessionId);
                dataManager.AddParameter("@ScopeID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 0, _state.ScopeId);
                dataManager.AddParameter("@PartitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 0, _state.PartitionId);
                // fn_ScopeCanAccessSD limits the list to service desks the session's scope may use
                // within the current partition.
                using (SqlDataReader reader = dataManager.ExecuteDataReader(@"
                        SELECT REF, org_serv_desk_desc
                        FROM kasadmin.vbo_OrgServDeskDefns_List 
                        WHERE PartitionId=@PartitionID AND
                        dbo.fn_ScopeCanAccessSD(@SessionID, @ScopeID, REF, @PartitionID)=1 ", CommandType.Text))
                {
                    while (reader.Read())
                    {
                        // Each option shows the description followed by the reference in
                        // parentheses and stores the bare REF as its value.
                        fieldDefinition.FieldValidValue.Add(new FieldValidValue(reader["org_serv_desk_desc"].ToString() +
                            "(" + reader["Ref"].ToString() + ")", reader["Ref"].ToString()));
                    }
                    reader.Close();
                }
            }
        }

        // This is a postback method, so has to be public
        /// <summary>
        /// Post back when service desk is changed.
        /// </summary>
        [PridavexImpExUIPostBackHandler("serviceDeskSelected")]
        public void serviceDeskSelected()
        {
            // Flag page as ready
            _ready = true;
        }

        /// <summary>
        /// Return the schema for the columns of the items grid.
        /// </summary>
        /// <returns>The datatable object holding the columns to be displayed.</returns>
        public DataTable GetItemsGridSchema()
        {
            // Starts at 1 because Ref, at index 0, is the identifier column and keeps its default
            // caption. Each caption line sets the column added just before it, so Add and caption
            // lines must stay in pairs.
            int captionIndex = 1;
            DataTable itemsGridSchema = new DataTable();
            itemsGridSchema.Columns.Add(new DataColumn("Ref", typeof(string)));
            itemsGridSchema.Columns.Add(new DataColumn("ID", typeof(string)));
            itemsGridSchema.Columns[captionIndex++].Caption = "ID";
            itemsGridSchema.Columns.Add(new DataColumn("SDSummary", typeof(string)));
            itemsGridSchema.Columns[captionIndex++].Caption = "Summary";
            itemsGridSchema.Columns.Add(new DataColumn("Status", typeof(string)));
            itemsGridSchema.Columns[captionIndex++].Caption = "Status";
            itemsGridSchema.Columns.Add(new DataColumn("Stage", typeof(string)));
            itemsGridSchema.Columns[captionIndex++].Caption = "Stage";
            itemsGridSchema.Columns.Add(new DataColumn("Priority", typeof(string)));
            itemsGridSchema.Columns[captionIndex++].Caption = "Priority";
            itemsGridSchema.Columns.Add(new DataColumn("Severity", typeof(string)));
            itemsGridSchema.Columns[captionIndex++].Caption = "Severity";
            itemsGridSchema.Columns.Add(new DataColumn("Category", typeof(string)));
            itemsGridSchema.Columns[captionIndex++].Caption = "Category";
            itemsGridSchema.Columns.Add(new DataColumn("SolutionType", typeof(string)));
            itemsGridSchema.Columns[captionIndex++].Caption = "Resolution";
            itemsGridSchema.Columns.Add(new DataColumn("SubmitterName", typeof(string)));
            itemsGridSchema.Columns[captionIndex++].Caption = "Submitter";
            itemsGridSchema.Columns.Add(new DataColumn("AssigneeName", typeof(string)));
            itemsGridSchema.Columns[captionIndex++].Caption = "Assignee";
            itemsGridSchema.Columns.Add(new DataColumn("Owner", typeof(string)));
            itemsGridSchema.Columns[captionIndex++].Caption = "Owner";
            itemsGridSchema.Columns.Add(new DataColumn("OrganizationName", typeof(string)));
            itemsGridSchema.Columns[captionIndex++].Caption = "Organization";
            itemsGridSchema.Columns.Add(new DataColumn("StaffName", typeof(string)));
            itemsGridSchema.Columns[captionIndex++].Caption = "Staff";
            itemsGridSchema.Columns.Add(new DataColumn("Machine", typeof(string)));
            itemsGridSchema.Columns[captionIndex++].Caption = "Machine ID";
            // The timestamp columns from here on are typed DateTime; all earlier ones are string.
            itemsGridSchema.Columns.Add(new DataColumn("CreationDateTime", typeof(DateTime)));
            itemsGridSchema.Columns[captionIndex++].Caption = "Created";
            itemsGridSchema.Columns.Add(new DataColumn("IncidentEditDateTime", typeof(DateTime)));
            itemsGridSchema.Columns[captionIndex++].Caption = "Modified";
            itemsGridSchema.Columns.Add(new DataColumn("ClosedDateTime", typeof(DateTime)));
            itemsGridSchema.Columns[captionIndex++].Caption = "Closed";
            itemsGridSchema.Columns.Add(new DataColumn("ExpectedDueDate", typeof(DateTime)));
            itemsGridSchema.Columns[captionIndex++].Caption = "Due";
            itemsGridSchema.Columns.Add(new DataColumn("PromiseDateTime", typeof(DateTime)));
            itemsGridSchema.Columns[captionIndex++].Caption = "Promised";
            itemsGridSchema.Columns.Add(new DataColumn("CurrentStageEscDateTime", typeof(DateTime)));
            itemsGridSchema.Columns[captionIndex++].Caption = "Escalation";
            itemsGridSchema.Columns.Add(new DataColumn("CurrentStageGoalDateTime", typeof(DateTime)));
            itemsGridSchema.Columns[captionIndex++].Caption = "Stage Goal";
            itemsGridSchema.Columns.Add(new DataColumn("LockUser", typeof(string)));
            itemsGridSchema.Columns[captionIndex++].Caption = "Locked By";
            itemsGridSchema.Columns.Add(new DataColumn("LockTime", typeof(DateTime)));
            itemsGridSchema.Columns[captionIndex++].Caption = "Locked On";

            // Holds 24 columns, Ref plus 23 captioned ones, with the same names and order as the
            // SELECT list in GetItemsGrid.
            return itemsGridSchema;
        }

        /// <summary>
        /// Get the total tickets count. Used for paging.
        /// </summary>
        /// <param name="formFields">Form fields.</param>
        /// <param name="filterSpecs"> The filter specs.</param>
        /// <returns> The tickets count.</returns>
        public int GetTotalItemsCount(FormFields formFields, FilterSpecificationCollection filterSpecs)
        {
            // Get The Parameters
            int iResourceCount = 0;
            // Uses the same parameters as GetItemsPager except @RowPerPage, since nothing is paged
            // here.
            string sServiceDesk = formFields["ServiceDesk"];

            // Execute the command
            Hermes.DataManager dataManager = new Hermes.DataManager();
            dataManager.ClearParameterCache();
            dataManager.AddParameter("@PartitionId", SqlDbType.Decimal, ParameterDirection.Input, 26, _state.PartitionId);
            dataManager.AddParameter("@ScopeId", SqlDbType.Decimal, ParameterDirection.Input, 26, _state.ScopeId);
            dataManager.AddParameter("@ServiceDeskId", SqlDbType.VarChar, ParameterDirection.Input, 100, sServiceDesk);
            dataManager.AddParameter("@IsAdmin", SqlDbType.Int, ParameterDirection.Input, 26, String.IsNullOrEmpty(_state.AdminId) ? 0 : 1);

            // Create the Filter
            string filter = GetFilterClauseFromFilter(filterSpecs, dataManager);

            // Same FROM and WHERE as the grid and pager queries, with no numbering, so the total
            // equals the number of rows those paged queries can reach.
            string commandText = string.Format(@"SELECT COUNT(si.Ref)
				    FROM  kasadmin.SDIncident AS si WITH (NOLOCK)
				    INNER JOIN kasadmin.SDIncidentJoined as sj WITH (NOLOCK) ON SI.ID=sj.ID
                    WHERE si.PartitionID=@PartitionId AND sj.ServiceDeskName=@ServiceDeskId AND
				        si.SDARCHIEVEFLAG = 'N' AND 
	                    (@IsAdmin=1 OR  
	                    (EXISTS(SELECT sasa.[ID] FROM dbo.adminScopeAddons aso WITH (NOLOCK) INNER JOIN dbo.scopeToAdminScopeAddonMap sasa WITH (NOLOCK) ON sasa.adminScopeAddonFK=aso.ID WHERE sasa.adminScopeFK=@ScopeId AND aso.[Name]=sj.ServiceDeskName AND aso.PartitionID=@PartitionId) AND
	                    (EXISTS (SELECT OrgId FROM kasadmin.OrgIdMap WITH (NOLOCK) WHERE adminScopeFK=@ScopeId AND (orgIdMap.orgId='*' OR orgIdMap.orgFK=sj.orgFK)) OR 
	                    EXISTS (SELECT ID FROM scopeToMachMap WITH (NOLOCK) WHERE adminScopeFK=@ScopeId AND agentGuid=si.machineFK AND PartitionID=@PartitionId) OR
	                    EXISTS (SELECT groupId FROM groupIdMap WITH (NOLOCK) WHERE adminScopeFK=@ScopeId AND (groupId='*' OR groupId=sj.machineGroupName))
	                    ))) {0}", filter);
            // COUNT yields a SQL int, which arrives as a boxed Int32, so the direct cast holds; if
            // nothing comes back, the count stays 0.
            object o = dataManager.ExecuteScalar(commandText, CommandType.Text);
            if (o != null)
            {
                iResourceCount = (int)o;
            }

            return iResourceCount;
        }

        public List<string> ItemsGridSearchableColumns
        {
            get
            {
                // Builds a new list on each read with 23 names, every grid column except Ref. All
                // except ID are real column names that GetFilterClauseFromFilter brackets
                // directly, and ID is mapped there to si.Ref.
                List<string> filterFields = new List<string>();
                filterFields.Add("ID");
                filterFields.Add("SDSummary");
                filterFields.Add("Status");
                filterFields.Add("Stage");
                filterFields.Add("Priority");
                filterFields.Add("Severity");
                filterFields.Add("Category");
                filterFields.Add("SolutionType");
                filterFields.Add("SubmitterName");
                filterFields.Add("AssigneeName");
                filterFields.Add("Owner");
                filterFields.Add("OrganizationName");
                filterFields.Add("StaffName");
                filterFields.Add("Machine");
                filterFields.Add("CreationDateTime");
                filterFields.Add("IncidentEditDateTime");
                filterFields.Add("ClosedDateTime");
                filterFields.Add("ExpectedDueDate");
                filterFields.Add("PromiseDateTime");
                filterFields.Add("CurrentStageEscDateTime");
                filterFields.Add("CurrentStageGoalDateTime");
                filterFields.Add("LockUser");
                filterFields.Add("LockTime");

                return filterFields;
            }
        }

        /// <summary>
        /// Indicating that folder only display is also supported,
        /// Value true, means the folder only display is supported. Value false, means the folder only display is not supported.
        /// </summary>
        public bool SupportsFolderOnlyDisplay
        {
            get
            {
                // We will support folder only display because we store tickets in different service desks in different folders.
                return true;
            }
        }
        #endregion
    }
}

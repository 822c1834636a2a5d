/*
 * Lists the service desk definitions that the current session's scope may access, and writes a
 * single chosen definition out as XML for the export center. GetItemsGridSchema describes the
 * grid's columns. GetItemsGrid, GetItemsPager and GetTotalItemsCount each run a query against the
 * same definitions view, with the same access check and the same filter clause from
 * GetFilterClauseFromFilter, so page rows, pager entries and totals agree. Their results are
 * ordered by description or only counted. ProcessExport hands the selected REF to the service desk
 * serializer, which writes into the response's XML writer. SessionState must be set before any
 * query or export runs, because every one of them reads the session, scope and partition ids from
 * it.
 */
namespace Pridavex.ImportCenter.ServiceDesk
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Reflection;
    using System.Text;
    using System.Web;
    using System.Xml;

    using Hermes;
    using Pridavex.ImportCenter;
    using Pridavex.Module;
    using Pridavex.Model.Interaction;

    using global::ServiceDesk.Common;

    [Pridavex.Module.PridavexModule(AssociatedModuleId = PridavexModules.ServiceDesk),
    Pridavex.Module.PridavexExporter(Name = "SDDefinitionsExporter", DisplayName = "Service Desk Definitions", MessageMapFile = "SDDefinitionsMessages.xml", DialogDefinitionFile = "SDDefinitionsExportMessages.xml")]
    class DefinitionExporter : ExporterUI, IPridavexExporter
    {
        /// <summary>
        /// Session state supplied through SessionState; it is null until the host sets it, and
        /// every query and the export dereference it.
        /// </summary>
        State _state = null;

        #region IPridavexExporter Members

        /// <summary>
        /// Write-only; the host assigns the session here before calling the grid or export methods.
        /// </summary>
        public Pridavex.Model.Interaction.State SessionState
        {
            set { this._state = value; }
        }

        /// <summary>
        /// Only one definition can be selected, which matches ProcessExport rejecting more than one
        /// item.
        /// </summary>
        public bool AllowMultipleSelection
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The grid column whose values are passed back as ExportItems, here the definition's REF.
        /// </summary>
        public string ItemsGridIdentifierColumn
        {
            get
            {
                return "REF";
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; null becomes an empty string.
        /// </summary>
        private static string EscapeSqlLiteral(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Builds a string of " AND (...)" conditions that callers append after the access check in
        /// their WHERE clauses; an empty collection yields an empty string, leaving the query
        /// unfiltered.
        /// </summary>
        private string GetFilterClauseFromFilter(FilterSpecificationCollection filterFields)
        {
            StringBuilder builder = new StringBuilder();
            foreach (FilterSpecification filterSpec in filterFields)
            {
                // ID exists only as an alias in the outer SELECT, so it cannot be used in the
                // inner WHERE; filtering on ID is redirected to the REF column it copies.
                if (filterSpec.fieldName.Equals("ID", StringComparison.InvariantCultureIgnoreCase))
                {
                    builder.Append(string.Format(" AND (REF LIKE '%{0}%')", EscapeSqlLiteral(filterSpec.Value[0])));
                }
                else if (this.ItemsGridSearchableColumns.Exists(column => column.Equals(filterSpec.fieldName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    // The field name is inserted only after it matched an entry in
                    // ItemsGridSearchableColumns, and only the first filter value is used, as a
                    // contains match.
                    builder.Append(string.Format(" AND ({0} LIKE '%{1}%')", filterSpec.fieldName, EscapeSqlLiteral(filterSpec.Value[0])));
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns one page of rows numbered by description order; startRow is 1-based, e.g.
        /// startRow 11 with rowsPerPage 10 returns rows 11 through 20.
        /// </summary>
        public DataTable GetItemsGrid(int startRow, int rowsPerPage, FormFields formFields, FilterSpecificationCollection filterSpecs)
        {
            string filterClause = this.GetFilterClauseFromFilter(filterSpecs);

            // ClearParameterCache runs before the query because this query carries no parameters,
            // and everything is formatted into the text.
            DataManager mgr = new DataManager(CommonStrings.ApplicationName, false);
            mgr.ClearParameterCache();

            // The inner query numbers only rows that pass fn_ScopeCanAccessSD and the filter, so
            // the numbering, and with it the paging, follows what this scope can see.
            string query = string.Format(@"
                SELECT REF, org_serv_desk_default, REF As ID, org_serv_desk_desc 
                FROM (
                    SELECT ROW_NUMBER() OVER ( ORDER BY org_serv_desk_desc ) as rowNumber, org_serv_desk_default, REF, org_serv_desk_desc
                    FROM kasadmin.vbo_OrgServDeskDefns_List 
                    WHERE dbo.fn_ScopeCanAccessSD({0}, {1}, REF, {2})=1 {3}) RSLT 
                WHERE RSLT.rowNumber BETWEEN {4} AND {5}",
                this._state.SessionId,
                this._state.ScopeId,
                this._state.PartitionId,
                filterClause,
                startRow,
                startRow + rowsPerPage - 1);

            // The first table of the data set holds the page; its columns are in the order that
            // GetItemsGridSchema declares.
            DataSet ds = mgr.ExecuteDataSet(query, CommandType.Text);
            DataTable dt = ds.Tables[0];

            return dt;
        }


        /// <summary>
        /// Maps the first row number of each page to that row's description, so a pager can label
        /// pages; with rowsPerPage 10 the keys are 1, 11, 21 and so on.
        /// </summary>
        public Dictionary<int, string> GetItemsPager(int rowsPerPage, FormFields formFields, FilterSpecificationCollection filterSpecs)
        {
            Dictionary<int, string> pageDict = new Dictionary<int, string>();
            string filterClause = this.GetFilterClauseFromFilter(filterSpecs);
            
            DataManager mgr = new DataManager(CommonStrings.ApplicationName, false);
            mgr.ClearParameterCache();

            // The modulo test keeps rows 1, rowsPerPage+1, 2*rowsPerPage+1, which are the same
            // page starts GetItemsGrid uses for its BETWEEN range.
            string query = string.Format(@"
                SELECT rowNumber, org_serv_desk_desc FROM ( 
                    SELECT ROW_NUMBER() OVER ( ORDER BY org_serv_desk_desc ) as rowNumber, org_serv_desk_desc
                    FROM kasadmin.vbo_OrgServDeskDefns_List 
                    WHERE dbo.fn_ScopeCanAccessSD({0}, {1}, REF, {2})=1 {3}) RSLT 
                WHERE RSLT.rowNumber % {4} = 1 ",
                this._state.SessionId,
                this._state.ScopeId,
                this._state.PartitionId,
                filterClause,
                rowsPerPage);

            SqlDataReader reader = mgr.ExecuteDataReader(query, CommandType.Text);
            while (reader.Read())
            {
                // Row numbers from ROW_NUMBER are unique, so Add cannot meet a duplicate key here.
                pageDict.Add(Convert.ToInt32(reader["rowNumber"].ToString()), reader["org_serv_desk_desc"].ToString());
            }
            reader.Close();

            return pageDict;
        }

        /// <summary>
        /// Exports exactly one definition; zero items adds a NoItems error, and more than one
        /// raises an exception that the catch block turns into an error.
        /// </summary>
        public void ProcessExport(ExportRequest request, ExportResponse response)
        {
            try
            {
                // The checkbox values are compared with "Y", so any other value, including a
                // missing one, disables that option.
                if (request.ExportItems != null && request.ExportItems.Count == 1)
                {
                    bool exportTemplate = request.FormFields["chkExportTemplate"] == "Y";
                    bool exportProcedures = request.FormFields["chkExportProcedures"] == "Y";
                    bool sendEmailNotification = false;

                    string refServDesc = request.ExportItems[0];

                    MaintServDesk.rExportServDesk serviceDesk = new MaintServDesk.rExportServDesk();
                    // The serializer writes straight into response.XmlTextWriter, using a
                    // transaction host built from the session, and it never sends an email
                    // notification because that flag is fixed to false.
                    serviceDesk.SerializeServiceDesk(refServDesc, exportTemplate, exportProcedures,
                                                    sendEmailNotification, new ProxyTransactionHost(this._state), response.XmlTextWriter);
                }
                else if (request.ExportItems == null || request.ExportItems.Count == 0)
                {
                    // No exception is raised in this case, so nothing reaches the system error
                    // log.
                    response.AddError("NoItems");
                }
                else
                {
                    // Thrown only to reach the catch below, which reports its message together
                    // with a stack trace.
                    throw new Exception("Please select only one service desk for export.");
                }
            }
            catch (Exception ex)
            {
                // Every failure is both returned to the caller as an error text and logged as a
                // system error under this class's full name.
                response.AddError("Exception: " + ex.Message + " Stack Trace: " + ex.StackTrace );
                CommonFunctions.InternalAddSystemError("ServiceDesk Definition Export : " + ex, this.GetType().FullName);
            }
        }

        /// <summary>
        /// The exporter needs no setup, so the UI is marked ready at once.
        /// </summary>
        public override void Initialize()
        {
            ///READY FLAG... enables the UI and executes ProcessExport() OnTransfer
            ///if the export runs into an error the UI can be set to false and display the error.
            this._ready = true;
        }

        /// <summary>
        /// this dataTable is used by the content UI to generate the data table
        /// to be bound to and displayed in the grid.
        /// </summary>
        /// <returns></returns>
        public DataTable GetItemsGridSchema()
        {

            // Column order matches the SELECT in GetItemsGrid; the captions below are set by
            // index, so reordering the columns would move the captions onto the wrong ones.
            DataTable schema = new DataTable();
            schema.Columns.Add(new DataColumn("REF", typeof(string)));
            schema.Columns.Add(new DataColumn("org_serv_desk_default", typeof(string)));
            schema.Columns.Add(new DataColumn("ID", typeof(string)));

            schema.Columns.Add(new DataColumn("org_serv_desk_desc", typeof(string)));

            // KeyValue Key="EXTEXP.SDDEF.GRIDHEADER.DEFAULT">Default</KeyValue>
            schema.Columns[1].Caption = "Default";

            // KeyValue Key="EXTEXP.SDDEF.GRIDHEADER.ID">ID</KeyValue> (REF is hidden from user)
            schema.Columns[2].Caption = "ID";

            // KeyValue Key="EXTEXP.SDDEF.GRIDHEADER.DESCRIPTION">Description</KeyValue>
            schema.Columns[3].Caption = "Description";

            return schema;
        }

        /// <summary>
        /// Counts with the same access check and filter as GetItemsGrid, so the total matches the
        /// pages that can be fetched.
        /// </summary>
        public int GetTotalItemsCount(FormFields formFields, FilterSpecificationCollection filterSpecs)
        {
            int count = 0;
            string filterClause = this.GetFilterClauseFromFilter(filterSpecs);
            DataManager dataManager = new DataManager(CommonStrings.ApplicationName, false);
            dataManager.ClearParameterCache();

            // Unlike the paged queries there is no row numbering here, only the count.
            string query = string.Format( "SELECT COUNT(REF) FROM kasadmin.vbo_OrgServDeskDefns_List WHERE dbo.fn_ScopeCanAccessSD({0}, {1}, REF, {2})=1 {3}",
                                          this._state.SessionId,
                                          this._state.ScopeId,
                                          this._state.PartitionId,
                                          filterClause);

            object objCount = dataManager.ExecuteScalar(query, CommandType.Text);

            if (objCount != null)
            {
                // COUNT returns an int, so the unboxing cast holds; the zero default stays only if
                // the scalar comes back null.
                count = (int)objCount;
            }
            return count;
        }

        /// <summary>
        /// A new list is built on every read, and GetFilterClauseFromFilter reads it once for every
        /// filter spec; the three names here are the only fields the filter clause inserts as
        /// column names.
        /// </summary>
        public List<string> ItemsGridSearchableColumns
        {
            get
            {
                List<string> columns = new List<string>();
                columns.Add("org_serv_desk_default");
                columns.Add("ID");
                columns.Add("org_serv_desk_desc");
                return columns;
            }
        }

        /// <summary>
        /// The exporter reports that it supports folder-only display.
        /// </summary>
        public bool SupportsFolderOnlyDisplay
        {
            get { return true; }
        }

        #endregion
    }
}

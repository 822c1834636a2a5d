/*
 * Lists the partition's service desk message templates for the export center and writes the
 * selected ones out as XML. GetItemsGrid, GetItemsPager and GetTotalItemsCount query the same
 * templates view, filtered by partition through SQL parameters and ordered by Ref, and all of them
 * add the same filter clause from GetFilterClauseFromFilter. ProcessExport passes the selected
 * Refs to the template exporter, which writes to the response's XML writer. It then reports the
 * templates that were skipped for lack of service desk access. SessionState must be set before any
 * of these methods run, since each reads the partition or session from it.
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

    using Pridavex.Module;
    using Pridavex.ImportCenter;

    [Pridavex.Module.PridavexModule(AssociatedModuleId = PridavexModules.ServiceDesk),
    Pridavex.Module.PridavexExporter(Name = "SDMsgTemplateExporter", DisplayName = "Service Desk Message Templates", MessageMapFile = "SDMsgTemplateMessages.xml")]
    class MessageTemplateExporter : IPridavexExporter
    {
        /// <summary>
        /// Session state from the host; its partition id feeds every query, and the export
        /// transaction host is built from it.
        /// </summary>
        Pridavex.Model.Interaction.State _state= null;

        #region IPridavexExporter Members

        public Pridavex.Model.Interaction.State SessionState
        {
            set { this._state = value; }
        }

        /// <summary>
        /// Several templates can be exported together, and ProcessExport passes them all at once.
        /// </summary>
        public bool AllowMultipleSelection
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Ref values from this column are returned as ExportItems.
        /// </summary>
        public string ItemsGridIdentifierColumn
        {
            get
            {
                return "Ref";
            }
        }

        /// <summary>
        /// Doubles single quotes so a filter value can sit inside a quoted SQL literal, e.g. it's
        /// becomes it''s; null gives an empty string.
        /// </summary>
        private static string EscapeSqlLiteral(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Returns " AND ..." conditions appended after the partition test; fields outside
        /// ItemsGridSearchableColumns are ignored, and an empty collection adds no condition.
        /// </summary>
        private string GetFilterClauseFromFilter(Pridavex.Model.Interaction.FilterSpecificationCollection filterFields)
        {
            StringBuilder builder = new StringBuilder();
            foreach (Pridavex.Model.Interaction.FilterSpecification filterSpec in filterFields)
            {
                // ID is only an alias in the outer SELECT, so a filter on it is applied to the Ref
                // column it copies.
                if (filterSpec.fieldName.Equals("ID", StringComparison.InvariantCultureIgnoreCase))
                {
                    builder.Append(string.Format(" AND (REF LIKE '%{0}%')", EscapeSqlLiteral(filterSpec.Value[0])));
                }
                else if (this.ItemsGridSearchableColumns.Exists(column => column.Equals(filterSpec.fieldName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    builder.Append(string.Format(" AND ({0} LIKE '%{1}%')", filterSpec.fieldName, EscapeSqlLiteral(filterSpec.Value[0])));
                }
            }
            return builder.ToString();
        }

        public DataTable GetItemsGrid(int startRow, int rowsPerPage, FormFields formFields, Pridavex.Model.Interaction.FilterSpecificationCollection filterSpecs)
        {
            string filterClause = this.GetFilterClauseFromFilter(filterSpecs);

            // The parameter cache is cleared before the parameters of this query are added.
            Hermes.DataManager mgr = new Hermes.DataManager();
            mgr.ClearParameterCache();
            // Partition and row bounds go in as parameters, while the filter clause is still
            // formatted into the query text.
            mgr.AddParameter("@PartitionId", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, this._state.PartitionId);
            mgr.AddParameter("@StartRow", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, startRow);
            mgr.AddParameter("@EndRow", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, startRow + rowsPerPage - 1);

            // Row numbers are given after the partition and filter tests, so paging follows the
            // filtered set.
            string query = string.Format(@"
                SELECT Rslt.Ref, Rslt.Ref As ID,  Rslt.org_serv_desk_desc
                FROM (SELECT ROW_NUMBER() OVER ( ORDER BY Ref ) as RowNumber, Ref, org_serv_desk_desc
				    FROM kasadmin.vbo_SDTemplates_List
                    WHERE PartitionID=@PartitionId {0}) Rslt
                WHERE rslt.RowNumber BETWEEN @StartRow AND @EndRow",
                filterClause);

            DataSet ds = mgr.ExecuteDataSet(query, CommandType.Text);
            DataTable dt = ds.Tables[0];

            return dt;
        }


        /// <summary>
        /// Maps each page's first row number to that row's Ref; with 20 rows per page the keys are
        /// 1, 21, 41 and so on.
        /// </summary>
        public Dictionary<int, string> GetItemsPager(int rowsPerPage, FormFields formFields, Pridavex.Model.Interaction.FilterSpecificationCollection filterSpecs)
        {
            Dictionary<int, string> pageDict = new Dictionary<int, string>();
            string filterClause = this.GetFilterClauseFromFilter(filterSpecs);
            Hermes.DataManager mgr = new Hermes.DataManager();
            
            mgr.ClearParameterCache();
            mgr.AddParameter("@PartitionId", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, this._state.PartitionId);
            // The page size is bound as an int so the modulo test runs on integers.
            mgr.AddParameter("@RowPerPage", System.Data.SqlDbType.Int, System.Data.ParameterDirection.Input, 26, rowsPerPage);

            // Keeps the rows whose number leaves remainder 1, which are the first rows of each
            // page in GetItemsGrid.
            string query = string.Format(@"
                SELECT Rslt.RowNumber, Rslt.Ref, Rslt.org_serv_desk_desc
                FROM (SELECT ROW_NUMBER() OVER ( ORDER BY Ref ) as RowNumber, Ref, org_serv_desk_desc
				    FROM kasadmin.vbo_SDTemplates_List
                    WHERE PartitionID=@PartitionId {0}) Rslt
                WHERE Rslt.RowNumber % @RowPerPage = 1",
                  filterClause);

            SqlDataReader reader = mgr.ExecuteDataReader(query, CommandType.Text);
            while (reader.Read())
            {
                // Unlike the definitions exporter, the pager label here is the Ref, not the
                // description.
                pageDict.Add(Convert.ToInt32(reader["RowNumber"].ToString()), reader["Ref"].ToString());
            }
            reader.Close();

            return pageDict;
        }

        /// <summary>
        /// Exports all selected templates in one call, then reports any that the exporter skipped.
        /// </summary>
        public void ProcessExport(ExportRequest request, ExportResponse response)
        {
            Dictionary<string, string> exportTemplates = null;
            try
            {
                // With no selection, this is reported as a message rather than an error and the
                // method returns; the finally block then finds nothing to report.
                if (request.ExportItems == null || request.ExportItems.Count == 0)
                {
                    response.AddMessage("NoItem");
                    return;
                }

                ProxyTransactionHost host = new ProxyTransactionHost(this._state);

                Pridavex.ServiceDesk.rMessageTemplateImportExport export = new Pridavex.ServiceDesk.rMessageTemplateImportExport(host);

                // The returned dictionary lists skipped templates, keyed by template with the
                // reason as the value, while the exported ones are written to
                // response.XmlTextWriter.
                exportTemplates = export.ExportMessageTemplate(request.ExportItems.ToArray(),
                                                               false, host, response.XmlTextWriter);

            }
            catch (Exception ex)
            {
                response.AddError("Exception: " + ex.Message + " Stack Trace: " + ex.StackTrace);
                global::ServiceDesk.Common.CommonFunctions.InternalAddSystemError("Message Templates Export : " + ex, GetType().FullName);
            }
            finally
            {
                // This runs even after an exception; if the export threw before returning, the
                // dictionary is still null and no skip messages are added.
                if (exportTemplates != null && exportTemplates.Count > 0)
                {
                    // Above 50 skipped templates only a summary message is added; otherwise the
                    // summary is followed by one line per template, e.g. 3 skipped give 4
                    // messages.
                    if (exportTemplates.Count > 50)
                    {
                        /// <KeyValue Key="EXTEXP.SD.MSGTEMPLATE.EXPORTMANYSKIPPED">{0} templates were skipped at export because you do not have access to associated service desks.
                        response.AddMessage("TemplateExportManySkipped");
                    }
                    else
                    {
                        /// <KeyValue Key="EXTEXP.SD.MSGTEMPLATE.EXPORTSOMESKIPPED">1 or more templates was skipped during export because you do not have access to the associated service desks.</KeyValue>
                        response.AddMessage("TemplateExportSomeSkipped");

                        foreach (KeyValuePair<string, string> kp in exportTemplates)
                        {
                            /// <KeyValue Key="EXTEXP.SD.MSGTEMPLATE.TEMPLATEEXPORTERRORFORMAT">Template={0} Error={1}</KeyValue>
                            response.AddMessage("TemplateExportErrorFormat", kp.Key, kp.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the data table schema for the message template exporter. The values
        /// for the DataColumns must defined and match DataField Labels as defined in SDMsgTemplateMessages.xml
        /// </summary>
        /// <returns></returns>
        public DataTable GetItemsGridSchema()
        {

            // Column order matches GetItemsGrid's SELECT, and captions below are set by index; Ref
            // at index 0 gets no caption.
            DataTable schema = new DataTable();
            schema.Columns.Add(new DataColumn("Ref", typeof(string)));
            schema.Columns.Add(new DataColumn("ID", typeof(string)));

            schema.Columns.Add(new DataColumn("org_serv_desk_desc", typeof(string)));

            // KeyValue Key="EXTEXP.SDDEF.GRIDHEADER.ID">ID</KeyValue> (Ref is hidden from user)
            schema.Columns[1].Caption = "ID";

            // KeyValue Key="EXTEXP.SDDEF.GRIDHEADER.DESCRIPTION">Description</KeyValue>
            schema.Columns[2].Caption = "Description";

            return schema;
        }

        /// <summary>
        /// Counts with the same partition test and filter as the grid, so the total agrees with the
        /// pages.
        /// </summary>
        public int GetTotalItemsCount(FormFields formFields, Pridavex.Model.Interaction.FilterSpecificationCollection filterSpecs)
        {
            int count = 0;
            string filterClause = this.GetFilterClauseFromFilter(filterSpecs);
            Hermes.DataManager dataManager = new Hermes.DataManager();
            dataManager.ClearParameterCache();

            dataManager.AddParameter("@PartitionId", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, this._state.PartitionId);

            // The partition is bound as a parameter and the filter clause is inserted as text, as
            // in the grid query.
            string query = string.Format("SELECT COUNT(Ref) FROM kasadmin.vbo_SDTemplates_List WHERE PartitionID=@PartitionId {0};", filterClause);
            object objCount = dataManager.ExecuteScalar(query, System.Data.CommandType.Text);

            if (objCount != null)
            {
                // COUNT yields an int, so the unboxing cast holds; zero stays only when the scalar
                // is null.
                count = (int)objCount;
            }
            return count;
        }

        /// <summary>
        /// A new list is built on each read; only ID and org_serv_desk_desc can be filtered, and ID
        /// is redirected to Ref.
        /// </summary>
        public List<string> ItemsGridSearchableColumns
        {
            get
            {
                List<string> columns = new List<string>();
                columns.Add("ID");
                columns.Add("org_serv_desk_desc");
                return columns;
            }
        }

        public bool SupportsFolderOnlyDisplay
        {
            get { return true; }
        }
        #endregion
    }
}

using System;
using System.Collections;
using System.Collections.Generic;

using System.Data;
using System.Xml;

using Pridavex.Model.Interaction;
using Pridavex.Model.ViewDefinition;
using Pridavex.Application;
using Pridavex.AppFoundation.Common;

using Hermes;
using Hermes.Transport;
using ServiceDesk.Common;

namespace Pridavex.ServiceDesk
{
    /// <summary>
    /// Export the selected Service Desk
    /// </summary>
    public class rExportServiceDesk : ApplicationBase
    {
        #region Member Variables
        /// <summary>
        /// Create  a Transaction that does not refer to the specific data instance by key
        /// </summary>
        private bool makeTemplate;
        #endregion

        #region Activation Methods

        /// <summary>
        /// Construct response
        /// </summary>
        protected override int SaveData()
        {
            // Only the first marked Service Desk is exported; any further marked items are
            // ignored, and an empty selection fails when serviceDesks[0] is read.
            DataManager dm = new DataManager(CommonStrings.ApplicationName, false);

            // The values returned are the Ref values and constructor will resolve those to Service Desk datarows
            string[] serviceDesks = GetMarkedItems("vbo_OrgServDeskDefns_List");
            string customFileName = base.GetValueFromUpdatedFieldCollection("txtFileName");
            // The checkbox value is compared with "Y" exactly, so any other value, including an
            // empty one, exports a keyed transaction rather than a template.
            this.makeTemplate = base.GetValueFromUpdatedFieldCollection("chkExportTemplate").Equals("Y");

            // gets strange at first but TransactionTemplate is bound to a specific namespace, tr
            // This allows compatibility with the remote listening service (MaintMain\MATrans.cs)
            // which wants to make sure it's own namespaces are used for interpretting the transactions
            // But remote listening service also has to accept other Transaction namespaces of later dates
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(new NameTable());
            // The "tr" prefix must map to this namespace for the SelectSingleNode query below to
            // find the Transaction element in the dialog document.
            nsmgr.AddNamespace("tr", "http://www.pridavex.com/vsa/2008/06/Transaction");

            XmlElement docElement = this.dialogDocument.DocumentElement;
            XmlWriterSettings xs = new XmlWriterSettings();
            xs.Indent = true;

            // we want to stay in the data layer with the sp_ base transactions
            dm.AddParameter("@ServDeskRef", SqlDbType.NVarChar, ParameterDirection.Input, 100, serviceDesks[0]);
            dm.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);

            // Service Desk DataRow is needed to instruct which teplate should be used
            // AND is also needed to get data instance (data row) values for the service dest
            DataRow serviceDesk;
            // Rows[0] below assumes the REF exists in this partition; if the query returns no row,
            // the export fails with an exception before any file is written.
            using (DataSet ds = dm.ExecuteDataSet(String.Format("SELECT * FROM kasadmin.OrgServDeskDefn WHERE REF=@ServDeskRef AND PartitionID=@PartitionID"), CommandType.Text))
            {
                serviceDesk = ds.Tables[0].Rows[0];
            }

            // The transaction is cloned so that data binding fills a copy, leaving the dialog
            // document's template untouched for later requests.
            XmlElement exportDoc = (XmlElement)docElement.SelectSingleNode("tr:Transaction", nsmgr).Clone();
            Transaction t = new Transaction(exportDoc);

            // Binding must happen before the element is written, because the data source rewrites
            // REF values when a template is being made.
            t.DataBind(new ServiceDeskDataSource(makeTemplate), serviceDesk);

            // Indent is set so the exported file can be read by hand; the writer is closed
            // explicitly to flush the file.
            XmlWriter writer = XmlWriter.Create(ExportHelper.GetExportFileName(ExportType.ServiceDesks, customFileName), xs);
            exportDoc.WriteTo(writer);
            writer.Close();

            return 1;
        }

        /// <summary>
        /// Supplies field values and child tables for Transaction.DataBind. Each table fetched,
        /// except CustomFieldListValues, is cached by template name so that FK columns can later be
        /// resolved to REF values.
        /// </summary>
        private class ServiceDeskDataSource : ITemplateDataSource
        {
            #region Member Variables
            /// <summary>
            /// Incrementing field for Custom field table mapping
            /// </summary>
            private IEnumerator customFieldIterator;
            /// <summary>
            /// Cached Service Desk specific tables
            /// </summary>
            private Dictionary<string, DataTable> serviceDeskTables = new Dictionary<string, DataTable>();
            /// <summary>
            /// There are two pass to generate transaction, first to make it generic and second to make it apply to a specified
            /// key value.  
            /// </summary>
            private bool makeTemplate;
            #endregion

            #region Constructor
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="makeTemplate"></param>
            public ServiceDeskDataSource(bool makeTemplate)
            {
                this.makeTemplate = makeTemplate;
            }
            #endregion

            #region Member Methods
            /// <summary>
            /// Returns null for a null column and for an FK whose table has not been cached yet or
            /// whose ID is not found. A table must therefore be filled before any FK field that
            /// points at it is read.
            /// </summary>
            public object GetFieldValue(object dataInstance, string fieldName)
            {
                DataRow dr = (DataRow)dataInstance;
                object ret = null;
                if (!dr.IsNull(fieldName))
                {
                    // For a column such as "SDStageFK", the cache key is "SDStage", and the stored
                    // ID is replaced by that row's REF so the file carries no database IDs.
                    if (fieldName.EndsWith("FK"))
                    {
                        decimal fk = (decimal)dr[fieldName];
                        DataTable dt;
                        // fairly controlled vocabulary for FKs, but need to lookup aganst in-memory set
                        if (serviceDeskTables.TryGetValue(fieldName.Substring(0, fieldName.Length - 2), out dt))
                        {
                            // The loop does not stop at a match, so if two rows share an ID, the
                            // last REF found wins.
                            foreach (DataRow r in dt.Rows)
                                if (fk == (decimal)r["ID"])
                                {
                                    ret = (string)r["REF"];
                                }
                        }
                    }
                    else
                    {
                        // When making templates the key field of the main table (if present) MUST be replaced by this label
                        // that will be interpretted when the template is used to instruct it to be generic
                        if (makeTemplate && fieldName.Equals("REF"))
                            return "[$ID$]";

                        // In template mode only the main key "REF" is made generic; the other
                        // columns keep their actual values.
                        ret = dr[fieldName].ToString();
                    }
                }
                return ret;
            }

            public DataTable FillTemplateDataTable(object dataInstance, string templateName, TemplateAction action)
            {
                DataRow dr = (DataRow)dataInstance;   // Service Desk defn row - just make this once in data source called from TransactionTemplate.SaveTemplateData - it is our record for validation the templateName exists
                decimal id;
                DataManager dm = new DataManager(CommonStrings.ApplicationName, false);
                DataTable dt;

                string query = null;

                // CustomFieldListValues is filled once per custom field, in the order of the
                // CustomFields rows, so this template must come after CustomFields. Each call
                // moves the iterator on by one row, and calling past the last row throws.
                if (templateName.Equals("CustomFieldListValues"))
                {
                    if (customFieldIterator.MoveNext())
                    {
                        DataRow iteratorCF = (DataRow)customFieldIterator.Current;
                        id = (decimal)iteratorCF["ID"];
                        // Each CustomField in iterator points to CustomFieldListValueses
                        // TemplateName holds real table name needed
                        query = String.Format("SELECT * FROM kasadmin.{0} WHERE CustomFieldID=@ID", templateName);
                    }
                    else
                    {
                        // This exception is raised when CustomFieldListValues is requested more
                        // times than there are CustomFields rows, or before CustomFields has been
                        // filled.
                        throw new ApplicationException("End of custom field iterator");
                    }
                }
                else
                {
                    id = (decimal)dr["ID"];
                    // Some very particular queries
                    if (templateName.Equals("SDStageTran"))
                    {
                        // we read appropriate Stage ID's from the SDStage table                        
                        query = String.Format("SELECT *, s1.REF as FromStageRef, s2.REF as ToStageRef FROM kasadmin.{0} INNER JOIN kasadmin.SDStage s1 ON s1.ID=FromStageFK INNER JOIN kasadmin.SDStage s2 ON S2.ID=ToStageFK WHERE {0}.OrgServDeskDefnFK=@ID", templateName);
                    }
                    else if (templateName.Equals("SDStage"))
                    {
                        // we read appropriate REF fields from the corresponding Procedures
                        // Share Files Tree                        
                        query = String.Format("SELECT *, p1.REF as StageKProcRef, p2.REF as EscKProcRef, p3.REF as GoalKProcRef FROM kasadmin.{0} LEFT JOIN dbo.TreePresNode p1 ON p1.ID=StageKProcFK LEFT JOIN dbo.TreePresNode p2 ON p2.ID=EscKProcFK LEFT JOIN dbo.TreePresNode p3 ON p3.ID=GoalKProcFK WHERE {0}.OrgServDeskDefnFK=@ID", templateName);
                    }
                    else
                    {
                        // The template name is inserted into the SQL as a table name, so it must
                        // be an existing kasadmin table with an OrgServDeskDefnFK column.
                        query = String.Format("SELECT * FROM kasadmin.{0} WHERE OrgServDeskDefnFK=@ID", templateName);
                    }
                }

                dm.AddParameter("@ID", SqlDbType.Decimal, ParameterDirection.Input, 26, id);

                // Load DataTable contents into the generic transaction                
                using (DataSet ds = dm.ExecuteDataSet(query, CommandType.Text))
                {
                    // Adding to the cache throws on a duplicate key, so each template other than
                    // CustomFieldListValues may be filled only once per data source.
                    dt = ds.Tables[0];
                    // don't like to cache the CustomField, as key is CustomFieldContext
                    if (!templateName.Equals("CustomFieldListValues"))
                        serviceDeskTables.Add(templateName, dt);
                }

                // If making master transaction WITHOUT specific id as key then must make key passed to transaction generic, [$ID$] row names for the whole table.
                if (makeTemplate)
                {
                    // Child REFs built as "<deskRef>||rest" become "[$ID$]||rest". For example,
                    // "HD||Open" turns into "[$ID$]||Open", while REFs without that prefix are
                    // left as they are.
                    string prfxRef = dr["REF"].ToString() + "||";
                    foreach (DataRow mdr in dt.Rows)
                    {
                        string mref = mdr["REF"].ToString();
                        if (mref.StartsWith(prfxRef))
                            mdr["REF"] = "[$ID$]" + "||" + mref.Substring(prfxRef.Length, mref.Length - prfxRef.Length);
                    }
                }

                // CustomFields is the master of CustomFieldListValues
                // must make an iterator in local method scope
                if (templateName.Equals("CustomFields"))
                    customFieldIterator = dt.Rows.GetEnumerator();

                // The connection is closed only after the DataSet has been read; an exception
                // thrown earlier skips this call.
                dm.CloseConnection();

                return dt;
            }

            /// <summary>
            /// The name returned is the field value itself, and no new name is ever supplied.
            /// </summary>
            public string GetNameValue(object data, string fieldName, out string newName)
            {
                newName = null;
                return (string)GetFieldValue(data, fieldName);
            }
            #endregion
        }
        #endregion
    }
}

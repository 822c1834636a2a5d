/*
 * Imports and exports service desk policies and their process variables as XML in the
 * SDPolicyExport shape. On import, CreatePolicies deserializes the document, creates every
 * variable before any policy, and returns a map from each failed name to its message. A name that
 * already exists in the current partition counts as done, unless policies are to be overwritten.
 * On export, GetAllPolicies reads each named policy and its variable links from database views and
 * collects the linked variables once each, and ExportPolicy serializes the result. Every query
 * starts by clearing the shared ADODataManager parameters, and every lookup by name is limited to
 * the current PartitionID.
 */
using Hermes;
using Pridavex.AppFoundation.Common;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Pridavex.ServiceDesk
{
    public class rPolicyImportExport : GenericPluginBase
    {
        #region Constructor

        public rPolicyImportExport() : base("IncidentEntryErrors.xml")
        {
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one also calls Initialize after passing the
        /// caller and IncidentEntryErrors.xml to the base.
        /// </summary>
        public rPolicyImportExport(TransactionPluginBase caller)
            : base(caller, "IncidentEntryErrors.xml")
        {
            Initialize();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Determines whether the specified file path is valid.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>
        ///   <c>true</c> if the specified file path is valid; otherwise, <c>false</c>.
        /// </returns>
        public bool IsValid(string filePath)
        {
            return true;
        }

        /// <summary>
        /// Creates the policies.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns></returns>
        public Dictionary<string, string> CreatePolicies(bool overwrite, XmlReader reader)
        {
            // The reader must hold an SDPolicyExport document. A document of another shape makes
            // Deserialize throw, and nothing is created.
            XmlSerializer xmlSerializer = typeof(SDPolicyExport).GetXmlSerializer();
            SDPolicyExport import = (SDPolicyExport)xmlSerializer.Deserialize(reader);
            return CreatePolicies(overwrite, import);
        }

        /// <summary>
        /// Creates the policies.
        /// </summary>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        /// <param name="import">The import.</param>
        /// <returns></returns>
        public Dictionary<string, string> CreatePolicies(bool overwrite, SDPolicyExport import)
        {
            string failureMessage;
            // Maps a variable Ref or a policy name to the reason it failed; an empty map means
            // everything was created or already present. Variables and policies share this map and
            // only the first entry for a key is kept, so if a variable and a policy with the same
            // name both fail, only the variable's message is reported.
            Dictionary<string, string> failedItems = new Dictionary<string, string>();

            //Create variables
            if (import.SDVariables != null && import.SDVariables.Length > 0)
            {
                // Variables go in before policies. Policies link to variables by a code that
                // matches a variable's Ref.
                foreach (var variable in import.SDVariables)
                {
                    // A failure does not stop the loop; later variables and all policies are still
                    // attempted.
                    if (!AddVariable(variable, out failureMessage))
                    {
                        //add error information
                        if (!failedItems.ContainsKey(variable.Ref))
                        {
                            failedItems.Add(variable.Ref, failureMessage);
                        }
                    }
                }
            }

            //Create policies
            if (import.ServiceDeskPolicies != null && import.ServiceDeskPolicies.Length > 0)
            {
                foreach (var policy in import.ServiceDeskPolicies)
                {
                    // The overwrite flag applies only to policies. An existing variable is always
                    // left as it is.
                    if (!AddPolicy(overwrite, policy, out failureMessage))
                    {
                        //add error information
                        if (!failedItems.ContainsKey(policy.Name))
                        {
                            failedItems.Add(policy.Name, failureMessage);
                        }
                    }
                }
            }

            return failedItems;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Adds the variable.
        /// </summary>
        /// <param name="variable">The variable.</param>
        /// <param name="failMessage">The failure message.</param>
        /// <returns></returns>
        private bool AddVariable(SDVariable variable, out string failMessage)
        {
            // Starts as a failure. It turns true only when the variable already exists or its
            // creation returns no warnings.
            bool success = false;
            failMessage = string.Empty;

            //dupicate checking
            ADODataManager.ClearParameterCache();
            ADODataManager.AddParameter("@PartitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, PartitionID);
            ADODataManager.AddParameter("@Ref", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, variable.Ref);
            object result = ADODataManager.ExecuteScalar("SELECT ID FROM kasadmin.KProcVar WHERE partitionID=@PartitionID AND REF=@Ref", CommandType.Text);

            // A variable whose Ref already exists in this partition counts as success and is left
            // unchanged, so importing the same variable again changes nothing.
            if (result == null || result == DBNull.Value)
            {
                //clean to start
                try
                {
                    // The tAddVariable transaction creates the variable. Any warning in the
                    // response leaves success false with an empty message, while an exception
                    // supplies its message instead.
                    var response = CreateTransaction(@"ServiceDesk\tAddVariable.xml", variable, "MaintServDesk");
                    if (response.Warnings.Length == 0)
                    {
                        success = true;
                    }
                }
                catch (Exception ex)
                {
                    failMessage = ex.Message;
                }
            }
            else //already exits
            {
                success = true;
            }

            return success;
        }


        /// <summary>
        /// Adds the policy.
        /// </summary>
        /// <param name="policy">The policy.</param>
        /// <param name="failMessage">The failure message.</param>
        /// <returns></returns>
        private bool AddPolicy(bool overwrite, ServiceDeskPolicy policy, out string failMessage)
        {
            bool success = false;
            // Set when no policy with this name remains in the partition, so a new one may be
            // created below.
            bool availalbe = false;
            failMessage = string.Empty;

            //dupicate checking
            ADODataManager.ClearParameterCache();
            ADODataManager.AddParameter("@PartitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, PartitionID);
            ADODataManager.AddParameter("@Ref", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, policy.Name);
            object result = ADODataManager.ExecuteScalar("SELECT ID FROM kasadmin.vbo_SDPolicies_General WHERE partitionID=@PartitionID AND REF=@Ref", CommandType.Text);

            if (result == null || result == DBNull.Value)
            {
                availalbe = true;
            }
            else //already exits
            {
                // With overwrite, the existing policy is removed through sp_PolicyDelete and then
                // created again below. A delete that affects no rows gives the "Cannot overwrite"
                // message and no new policy.
                if (overwrite)
                {
                    decimal id;
                    // If the found ID does not parse as a decimal, nothing is deleted or created,
                    // and the method returns false with an empty message.
                    if (decimal.TryParse(result.ToString(), out id))
                    {
                        ADODataManager.ClearParameterCache();
                        ADODataManager.AddParameter("@ID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, id);
                        var returnValue = ADODataManager.ExecuteNonQuery("kasadmin.sp_PolicyDelete", CommandType.StoredProcedure);

                        if (returnValue > 0)
                        {
                            availalbe = true;
                        }
                        else //unable to remove
                        {
                            failMessage = "Cannot overwrite this policy.";
                        }
                    }
                }
                else //without overwriting
                {
                    // Without overwrite, an existing policy counts as success and is left
                    // unchanged, the same way existing variables are treated.
                    success = true;
                }
            }
            if (availalbe)
            {
                //clean to start
                try
                {
                    // Created the same way as variables: no warnings means success, and an
                    // exception's message becomes the failure reason.
                    var response = CreateTransaction(@"ServiceDesk\tAddPolicy.xml", policy, "MaintServDesk");
                    if (response.Warnings.Length == 0)
                    {
                        success = true;
                    }
                }
                catch (Exception ex)
                {
                    failMessage = ex.Message;
                }
            }

            return success;
        }

        /// <summary>
        /// Fills the template data table.
        /// </summary>
        /// <param name="dataInstance">The data instance.</param>
        /// <param name="templateName">Name of the template.</param>
        /// <param name="action">The action.</param>
        /// <returns></returns>
        public override DataTable FillTemplateDataTable(object dataInstance, string templateName, TemplateAction action)
        {
            // Only the SDVariables template is filled here. For any other template name, or when
            // that field is not a VariableAssoc array, null is returned.
            DataTable dataTable = null;

            //dynamically populate list

            if (templateName == "SDVariables")
            {
                object o = ApplicationDataHelper.GetFieldValue(dataInstance, templateName);
                VariableAssoc[] inVariables = o as VariableAssoc[];
                if (inVariables != null)
                {
                    dataTable = CreateVariableTable(templateName);
                    foreach (var item in inVariables)
                    {
                        // Values are added in the column order that CreateVariableTable sets up:
                        // key, code, Value.
                        dataTable.Rows.Add(item.key, item.code, item.Value);
                    }
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Processes this instance.
        /// </summary>
        /// <returns></returns>
        public override bool Process()
        {
            return true;
        }


        #endregion

        #region Export Policy

        /// <summary>
        /// The policies are gathered by GetAllPolicies and written to the writer as a single
        /// serialized SDPolicyExport.
        /// </summary>
        public void ExportPolicy(string[] policyNames, bool exportVariables, TransactionPluginBase host, XmlWriter writer)
        {
            SDPolicyExport policy = GetAllPolicies(policyNames, exportVariables);

            XmlSerializer xmlSerializer = typeof(SDPolicyExport).GetXmlSerializer();
            xmlSerializer.Serialize(writer, policy);
        }

        /// <summary>
        /// Names with no policy in this partition are skipped. If no policy is found at all,
        /// neither array is set on the result. Variables are attached only when exportVariables is
        /// set and at least one was found.
        /// </summary>
        public SDPolicyExport GetAllPolicies(string[] policyNames, bool exportVariables)
        {
            var result = new SDPolicyExport();
            var xferVars = new List<SDVariable>();
            var xferPolicies = new List<ServiceDeskPolicy>();

            if (policyNames != null && policyNames.Length > 0)
            {
                foreach (var pol in policyNames)
                {
                    var policy = GetPolicy(pol);
                    if (policy != null)
                    {
                        xferPolicies.Add(policy);

                        if (policy.SDVariables != null)
                        {
                            foreach (var varFK in policy.SDVariables)
                            {
                                // Checked against the Refs collected so far, so if policies A and
                                // B both link variable V, V is fetched once. A code with no
                                // KProcVar row is not added and is looked up again if another link
                                // names it.
                                if (!xferVars.Exists(p => p.Ref == varFK.code))
                                {
                                    var v = GetSDVariable(varFK.code);
                                    if (v != null)
                                    {
                                        xferVars.Add(v);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (xferPolicies.Count > 0)
            {
                result.ServiceDeskPolicies = xferPolicies.ToArray();

                if (exportVariables && xferVars.Count > 0)
                {
                    result.SDVariables = xferVars.ToArray();
                }
            }

            return (result);
        }

        private DataTable CreateVariableTable(string tableName)
        {
            // The column names and their order must match the values FillTemplateDataTable adds
            // for each VariableAssoc.
            DataTable tableVariables = new DataTable(tableName)
            {
                Columns =
                {
                    { "key", typeof (string)},
                    {"code", typeof (string)},
                    {"Value", typeof (string)}
                }
            };

            return tableVariables;
        }

        /// <summary>
        /// Executes the select query.
        /// </summary>
        /// <param name="strSQL">The string SQL.</param>
        /// <returns>Returns an applicationdatareader to allow the consumer to use using to dispose of the reader</returns>
        private SafeDataReader ExecuteSelectQuery(string strSQL)
        {
            // Runs with the parameters the caller added just before. The SafeDataReader is
            // returned open, so the caller's using block disposes it.
            var reader = (ADODataManager.ExecuteDataReader(strSQL,CommandType.Text));
            var safeReader = new SafeDataReader(reader);
            return safeReader;
        }

        /// <summary>
        /// Makes two queries: first the policy's general settings row, then the variable links for
        /// the same policy name.
        /// </summary>
        private ServiceDeskPolicy GetPolicy(string policyName)
        {
            string strSQL;
            ServiceDeskPolicy policy = null;

            ADODataManager.ClearParameterCache ();
            ADODataManager.AddParameter("@PartitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, PartitionID);
            ADODataManager.AddParameter("@Ref", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, policyName);
            strSQL = "SELECT * FROM kasadmin.vbo_SDPolicies_General WHERE PartitionID = @PartitionID AND Ref = @Ref;";

            using (var dr = ExecuteSelectQuery(strSQL))
            {
                // Only the first matching row is read; if there is none, policy stays null.
                if (dr.Read())
                {
                    policy = new ServiceDeskPolicy();
                    policy.Name = dr.GetString("REF");
                    policy.Description = dr.GetString("org_serv_desk_desc");
                    policy.HoursCoveredRule = dr.GetString("org_serv_desk_hours");
                    policy.ContactByEmail = dr.GetBoolean("org_serv_desk_contact_email");
                    policy.ContactByPhone = dr.GetBoolean("org_serv_desk_contact_phone");
                    policy.ContactByIM = dr.GetBoolean("org_serv_desk_contact_im");
                    policy.AccessToKnowledgeBase = dr.GetBoolean("org_serv_desk_access_knowledge");
                    policy.TimeMeasuredAgainstCoveredHours = dr.GetBoolean("org_serv_desk_time_measured");
                }
            }

            ADODataManager.ClearParameterCache();
            ADODataManager.AddParameter("@PartitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, PartitionID);
            ADODataManager.AddParameter("@Ref", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, policyName);
            // Each link row maps REF to key, pVariable to code and pValue to Value. GetAllPolicies
            // uses code to look up the variable by its Ref.
            strSQL = "SELECT * FROM kasadmin.vbo_SDPolicies_Vars WHERE PartitionID = @PartitionID AND pol_ref = @Ref;";
            using (var dr = ExecuteSelectQuery(strSQL))
            {
                var vars = new List<VariableAssoc>();
                while (dr.Read())
                {
                    VariableAssoc varassoc = new VariableAssoc();
                    varassoc.key = dr.GetString("REF");
                    varassoc.code = dr.GetString("pVariable");
                    varassoc.Value = dr.GetString("pValue");
                    vars.Add(varassoc);
                }

                // SDVariables is set only when at least one link row was found.
                if (vars.Count > 0)
                {
                    policy.SDVariables = vars.ToArray();
                }
            }
            return policy;
        }

        private SDVariable GetSDVariable(string variableName)
        {
            string strSQL;
            SDVariable variable = null;

            ADODataManager.ClearParameterCache();
            ADODataManager.AddParameter("@PartitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, PartitionID);
            ADODataManager.AddParameter("@Ref", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, variableName);
            strSQL = "SELECT * FROM [kasadmin].[KProcVar] WHERE PartitionID = @PartitionID AND Ref = @Ref;";
            using (var dr = ExecuteSelectQuery(strSQL))
            {
                // Only the first row with this Ref in the partition is used; with no row, null is
                // returned.
                if (dr.Read())
                {
                    variable = new SDVariable();
                    variable.Ref = dr.GetString("REF");
                    variable.Description = dr.GetString("rowDesc");
                    variable.Set = dr.GetString("KProcSet");
                    variable.InternalFlag = dr.GetBoolean("InternalFlag");
                    variable.Value = dr.GetString("KProcValue");
                }
            }
            return variable;
        }

        #endregion
    }
}

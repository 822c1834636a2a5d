/*
 * Answers a procedure-editor startup request by returning the editor's static data as JSON.
 * Initialize reads the window id and three section ids the client already holds, and Process must
 * run after it. Process loads the data from an XML file and nulls each section whose id matches
 * the client's copy. For users who are not admins it strips some dynamic statements. It then
 * attaches the folder tree and variable list from the sibling endpoints, translates display texts
 * into the session language, and serializes with nulls omitted, so unchanged sections are left out
 * of the response.
 */
using Hermes;
using Pridavex.AppFoundation.Common;
using Pridavex.WebFoundation.Session;
using ServiceDesk.Procedures.Model;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System;
using Newtonsoft.Json;
using System.IO;

namespace ServiceDesk.Procedures.ManageProcedures
{
    internal class GetProcedureInitializationDataEndpoint : TransactionGenericBase
    {
        /// <summary>
        /// Set by Initialize and read by Process, so both calls must happen on the same instance.
        /// </summary>
        private string _webWindowId;
        /// <summary>
        /// Ids of sections the client already has; Process compares them with the ids in the loaded
        /// XML to decide which sections to resend.
        /// </summary>
        private string _StatementListsId;
        private string _StatementsId;
        private string _StringResourcesId;

        public override bool Initialize()
        {
            string hermesReqDataJSON = this.hermes.MTTransaction.Request.Data;

            GetProcedureEditorInitializationDataRequest hermesReqData = JsonConvert.DeserializeObject<GetProcedureEditorInitializationDataRequest>(hermesReqDataJSON);

            _webWindowId = hermesReqData.WebWindowId;
            _StatementListsId = hermesReqData.StatementListsId;
            _StatementsId = hermesReqData.StatementsId;
            _StringResourcesId = hermesReqData.StringResourcesId;

            return base.Initialize();
        }

        public override bool Process()
        {
            PresentationSession pSession = PresentationSessionManager.Instance.GetPresentationSession(_webWindowId);
            // PartitionId is held as a string in the header; decimal.Parse throws if it is not
            // numeric.
            decimal partitionId = decimal.Parse(pSession.HermesHeader.PartitionId);
            string languageCode = pSession.CurrentLanguageCode.ObtuseLanguageCode;
            // Get the procedure initialization data
            GetProcedureEditorInitializationDataResponse hermesRspData = LoadProcedureInitializationData();

            // A plain string comparison, so two nulls also count as a match. Example: the client
            // sends StatementListsId "7" and the file has "7", so StatementLists becomes null and
            // is dropped by NullValueHandling.Ignore below.
            if (_StatementListsId == hermesRspData.StatementListsId) // client current
            {
                hermesRspData.StatementLists = null;
            }
            if (_StatementsId == hermesRspData.StatementsId) // client current
            {
                hermesRspData.Statements = null;
            }
            if (_StringResourcesId == hermesRspData.StringResourcesId) // client current
            {
                hermesRspData.StringResources = null;
            }
            // Removal applies only when all three admin checks fail. The role comparison is an
            // exact, case-sensitive match on "SD Admin".
            if (!pSession.IsMasterAdmin && !(pSession.HermesHeader.IsSaaSAdmin) && !(pSession.HermesHeader.RoleName.Equals("SD Admin")))
            {
                RemoveExecuteCommands(hermesRspData, partitionId);
            }
            hermesRspData.ProceduresRootFolder = GetProcedureListEndpoint.GetRootFolder(partitionId, pSession.HermesHeader.AppSessionId.ToDecimal(), pSession.HermesHeader.AdminID);
            hermesRspData.Variables = GetProcedureVariablesListEndpoint.GetVariables();
            // Runs after the cache checks and the removal, so nulled sections and removed
            // statements are never translated.
            localizeInitData(hermesRspData, languageCode);

            // Ignoring nulls turns the sections nulled above into missing members rather than
            // explicit nulls.
            string hermesRspDataJSON = JsonConvert.SerializeObject(hermesRspData, Newtonsoft.Json.Formatting.None,
                                                                  new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

            this.hermes.MTTransaction.Response = new Hermes.response();
            this.hermes.MTTransaction.Response.Data = hermesRspDataJSON;
            return true;
        }

        /// <summary>
        /// Translates display texts in place into languageCode across four sections. For Statements
        /// and DynamicStatements it covers each description, each function parameter's description,
        /// each restricted value's prompt, and the comparison value's description. It also covers
        /// StatementLists prompts and StringResources values. Null arrays and null or empty strings
        /// are skipped, so partial data is allowed.
        /// </summary>
        private void localizeInitData(GetProcedureEditorInitializationDataResponse initData, string languageCode)
        {
            UtilDataAware util = new UtilDataAware();

            // Statements may already be null here because the client's copy was current.
            if (initData.Statements != null)
            {
                for (int i = 0; i < initData.Statements.Length; i++ )
                {
                    if (!String.IsNullOrEmpty(initData.Statements[i].Description))
                        initData.Statements[i].Description = util.Translate(initData.Statements[i].Description, languageCode);

                    if (initData.Statements[i].FunctionParameters != null)
                    {
                        for (int j = 0; j < initData.Statements[i].FunctionParameters.Length; j++)
                        {
                            if (!String.IsNullOrEmpty(initData.Statements[i].FunctionParameters[j].Description))
                                initData.Statements[i].FunctionParameters[j].Description = util.Translate(initData.Statements[i].FunctionParameters[j].Description, languageCode);

                            if (initData.Statements[i].FunctionParameters[j].RestrictedValues != null)
                            {
                                for (int k = 0; k < initData.Statements[i].FunctionParameters[j].RestrictedValues.Length; k++)
                                {
                                    if (!String.IsNullOrEmpty(initData.Statements[i].FunctionParameters[j].RestrictedValues[k].Prompt))
                                        initData.Statements[i].FunctionParameters[j].RestrictedValues[k].Prompt = util.Translate(initData.Statements[i].FunctionParameters[j].RestrictedValues[k].Prompt, languageCode);
                                }
                            }
                        }
                    }

                    if (initData.Statements[i].ComparisonValue != null)
                    {
                        if (!String.IsNullOrEmpty(initData.Statements[i].ComparisonValue.Description))
                            initData.Statements[i].ComparisonValue.Description = util.Translate(initData.Statements[i].ComparisonValue.Description, languageCode);
                    }
                }
            }

            // DynamicStatements has no cache id, so whatever is left after RemoveExecuteCommands
            // is always translated.
            if (initData.DynamicStatements != null)
            {
                for (int i = 0; i < initData.DynamicStatements.Length; i++)
                {
                    if (!String.IsNullOrEmpty(initData.DynamicStatements[i].Description))
                        initData.DynamicStatements[i].Description = util.Translate(initData.DynamicStatements[i].Description, languageCode);

                    if (initData.DynamicStatements[i].FunctionParameters != null)
                    {
                        for (int j = 0; j < initData.DynamicStatements[i].FunctionParameters.Length; j++)
                        {
                            if (!String.IsNullOrEmpty(initData.DynamicStatements[i].FunctionParameters[j].Description))
                                initData.DynamicStatements[i].FunctionParameters[j].Description = util.Translate(initData.DynamicStatements[i].FunctionParameters[j].Description, languageCode);

                            if (initData.DynamicStatements[i].FunctionParameters[j].RestrictedValues != null)
                            {
                                for (int k = 0; k < initData.DynamicStatements[i].FunctionParameters[j].RestrictedValues.Length; k++)
                                {
                                    if (!String.IsNullOrEmpty(initData.DynamicStatements[i].FunctionParameters[j].RestrictedValues[k].Prompt))
                                        initData.DynamicStatements[i].FunctionParameters[j].RestrictedValues[k].Prompt = util.Translate(initData.DynamicStatements[i].FunctionParameters[j].RestrictedValues[k].Prompt, languageCode);
                                }
                            }
                        }
                    }

                    if (initData.DynamicStatements[i].ComparisonValue != null)
                    {
                        if (!String.IsNullOrEmpty(initData.DynamicStatements[i].ComparisonValue.Description))
                            initData.DynamicStatements[i].ComparisonValue.Description = util.Translate(initData.DynamicStatements[i].ComparisonValue.Description, languageCode);
                    }
                }
            }

            // Only the list value prompts are translated; other list members keep their file
            // values.
            if (initData.StatementLists != null)
            {
                for (int i = 0; i < initData.StatementLists.Length; i++)
                {
                    if (initData.StatementLists[i].ListValues != null)
                    {
                        for(int j = 0; j < initData.StatementLists[i].ListValues.Length; j++)
                        {
                            if (!String.IsNullOrEmpty(initData.StatementLists[i].ListValues[j].Prompt))
                                initData.StatementLists[i].ListValues[j].Prompt = util.Translate(initData.StatementLists[i].ListValues[j].Prompt, languageCode);
                        }
                    }
                }
            }

            // Only ResourceValue is translated; the resource keys stay unchanged.
            if (initData.StringResources != null)
            {
                for (int i = 0; i < initData.StringResources.Length; i++)
                {
                    if (!String.IsNullOrEmpty(initData.StringResources[i].ResourceValue))
                        initData.StringResources[i].ResourceValue = util.Translate(initData.StringResources[i].ResourceValue, languageCode);
                }
            }
        }

        /// <summary>
        /// Public and static, so it can be used outside a transaction. It reads the file under the
        /// folder given by Util.GetPathXML(). FileMode.Open throws if the file does not exist, and
        /// the deserialized object is a fresh copy on each call.
        /// </summary>
        public static GetProcedureEditorInitializationDataResponse LoadProcedureInitializationData()
        {
            string xmlFileName = @"Procedures\SDProcedureEditorInitializationData.xml";

            string filePath = Path.Combine(Util.GetPathXML(), xmlFileName);

            XmlSerializer serializer = typeof(GetProcedureEditorInitializationDataResponse).GetXmlSerializer();
            GetProcedureEditorInitializationDataResponse returnValue = null;

            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                XmlReader reader = XmlReader.Create(fs);
                returnValue = (GetProcedureEditorInitializationDataResponse)serializer.Deserialize(reader);
                fs.Close();
            }
            return returnValue;
        }

        /// <summary>
        /// Takes the named execute functions out of DynamicStatements by building a list, removing
        /// matches, and writing a new array back. DynamicStatements must be non-null because ToList
        /// is called on it directly. Names are compared exactly and case-sensitively. Find returns
        /// only the first match, so each lookup removes at most one entry. Example: [A,
        /// executeSqlQuery, executeShellCommand] becomes [A].
        /// </summary>
        private void RemoveExecuteCommands(GetProcedureEditorInitializationDataResponse resp, decimal partitionId)
        {
            var dynamicStatements = resp.DynamicStatements.ToList();

            // remove executeSqlNonQuery
            var statement = dynamicStatements.Find(x => x.FunctionName.Equals("executeSqlNonQuery"));
            if (statement != null)
            {
                dynamicStatements.Remove(statement);
            }

            // remove executeSqlQuery
            statement = dynamicStatements.Find(x => x.FunctionName.Equals("executeSqlQuery"));
            if (statement != null)
            {
                dynamicStatements.Remove(statement);
            }

            // remove executeSqlQuery
            statement = dynamicStatements.Find(x => x.FunctionName.Equals("executeSqlQuery"));
            if (statement != null)
            {
                dynamicStatements.Remove(statement);
            }

            // remove executeShellCommand
            statement = dynamicStatements.Find(x => x.FunctionName.Equals("executeShellCommand"));
            if (statement != null)
            {
                dynamicStatements.Remove(statement);
            }
            
            // executeExternalScript is handled like the other commands: its first match is
            // removed.
            statement = dynamicStatements.Find(x => x.FunctionName.Equals("executeExternalScript"));
            if (statement != null)
            {
                dynamicStatements.Remove(statement);
            }

            // convert back to array
            resp.DynamicStatements = dynamicStatements.ToArray();
        }
    }
}

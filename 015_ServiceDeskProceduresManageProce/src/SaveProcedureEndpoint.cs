/*
 * Saves a procedure sent as JSON by the flash editor and returns a JSON result. Initialize must
 * run before Process: it parses the request and loads the editor initialization data. Process
 * decides whether the procedure is new or existing. It converts the request to XML plus a list of
 * cross-reference values, then writes the old tree node, the SD procedure row, the JALDETRO copy
 * and the xref rows. New procedures insert the tree node first and delete it again if a later step
 * throws. Any exception in Process is turned into a response with Success false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hermes;
using Newtonsoft.Json;
using Pridavex.WebFoundation.Session;
using ServiceDesk.Common;
using enums = ServiceDesk.Common.enums;
using ServiceDesk.Common.DataAccess.Procedures.SDProcedures;
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.Models;
using ServiceDesk.Procedures.Model;
using ServiceDesk.Common.DataAccess.Procedures.JALDETROProcedures;

namespace ServiceDesk.Procedures.ManageProcedures
{
    class SaveProcedureEndpoint : TransactionGenericBase
    {
        #region Fields

        /// <summary>
        /// These fields are filled by Initialize and only read by Process.
        /// </summary>
        private string _webWindowId = null;
        private SaveProcedureRequest _req = null;
        private GetProcedureEditorInitializationDataResponse _initData = null;
        private string _ID = null;

        #endregion

        #region Methods

        public override bool Initialize()
        {
            string dataParam = hermes.MTTransaction.Request.Data;
            // The transaction's request data is the JSON body of a SaveProcedureRequest.
            _req = JsonConvert.DeserializeObject<SaveProcedureRequest>(dataParam);
            _webWindowId = _req.WebWindowId;

            // Load initialization data
            _initData = GetProcedureInitializationDataEndpoint.LoadProcedureInitializationData();

            // An empty or null id marks the request as a new procedure in Process.
            _ID = _req.ProcedureToSave.Id;

            return base.Initialize();
        }

        public override bool Process()
        {
            SaveProcedureResponse response = new SaveProcedureResponse();
            try
            {
                //Retrieve session for this endpoint's webWindowId
                PresentationSession session = PresentationSessionManager.Instance.GetPresentationSession(_webWindowId);

                // A fresh key is taken up front and is kept as the procedure id only for new
                // procedures. The isNew test below is true only when ParentFolderId is set and _ID
                // is empty. For example, parent "42" with id "" is new, while parent "" with id
                // "7", or both set, is treated as an existing procedure.
                decimal procId = base.GetKID();

                // need to determine if this procedure already exists before creating an entry in the old tree
                bool isNew = !(string.IsNullOrEmpty(_req.ProcedureToSave.ParentFolderId) || !String.IsNullOrEmpty(_ID));

                decimal treeNodeFK = 0;

                int procedureType;
                string parentFolderFk = _req.ProcedureToSave.ParentFolderId;

                if (!isNew)
                {
                    // isActive starts true only when both ids are present. The first lookup uses
                    // that flag, and if nothing is found the opposite flag is tried and isActive
                    // flips to match the record found.
                    bool isActive = false; 
                    procId = _ID.ToDecimal();
                    if (!String.IsNullOrEmpty(_req.ProcedureToSave.ParentFolderId) &&
                        !String.IsNullOrEmpty(_ID))
                    {
                        // Edit procedure
                        isActive = true;
                    }
                    // if the procedure is not a treeNode get the current treePresNodeFK from SDProcedures.Obj for the ProcType
                    procedureType = getProcTypeID(_req.ProcedureToSave.Type);
                    DataRecord rec = null;

                    rec = SDProceduresDataProvider.GetProcedure(session.HermesHeader.PartitionId.ToDecimal(), _ID, isActive);
                    if(rec == null)
                    {
                        rec = SDProceduresDataProvider.GetProcedure(session.HermesHeader.PartitionId.ToDecimal(), _ID, !isActive);
                        if(rec != null)
                        {
                            isActive = !isActive;
                        }
                    }

                    // The stored id replaces _ID only when the active record was found.
                    if(isActive && rec != null)
                    {
                        procId = rec.FindValue<decimal>("id", 0);
                    }

                    // Both the tree node key and parentFolderFk come from the same
                    // "treepresnodefk" column of the stored record.
                    treeNodeFK = rec.FindValue<decimal>("treepresnodefk");
                    parentFolderFk = rec.FindValue<string>("treepresnodefk");
                }
                else
                {
                    // we need the procedure type as int
                    DataRecord rs = SDProceduresDataProvider.GetOldTreeData(parentFolderFk.ToDecimal());

                    // procedureType should be the parent folder ID since the old procedures don't have a type
                    // when parentFolder is not found it means is one of the init procedures
                    if (rs == null)
                    {
                        // Without an old tree row, the parent folder id itself is parsed as the
                        // type, e.g. "13" gives 13.
                        procedureType = parentFolderFk.ToInt();
                    }
                    else
                    {
                        // The fallback 10 is the number getProcTypeID gives AUDIT_PROCEDURE.
                        procedureType = rs.FindValue<int>("treepresfk", 10);
                    }
                }

                string xmlData = "";

                // convert the flash Procedure to its Xml equivalent and get back the list of fields or flows to insert in the treePresNodeXRef table
                Transform t = new Transform();
                // The transform fills xmlData through the out parameter and returns
                // "fieldId,mapType" strings that addXRef parses.
                List<string> valuesForXRef = t.FlashToKProc(_req, _initData, out xmlData);

                // A null description becomes an empty string before it is stored.
                string description = String.IsNullOrEmpty(_req.ProcedureToSave.Description) ? "" : _req.ProcedureToSave.Description;

                OldTreeNode nodeInfo = new OldTreeNode();
                nodeInfo.name = _req.ProcedureToSave.Name;
                nodeInfo.description = description;
        
                nodeInfo.shareFK = session.HermesHeader.AdminID; 
        
                nodeInfo.treePresFK = procedureType;
                                                
                nodeInfo.parentFolderFK = parentFolderFk.ToDecimal();
                nodeInfo.treeNodeObjectFK = procId;
                nodeInfo.treeNodeTypeFK = 10301;
                nodeInfo.treeNodeRef1 = "";
                nodeInfo.treeNodeCategory = "SCRIPT";
                nodeInfo.treeNodeIcon = "SCRIPT";
                nodeInfo.treeNodeRef2 = "";
                nodeInfo.tranID = session.HermesHeader.TranID;
                nodeInfo.effID = session.HermesHeader.EffectiveID;
                nodeInfo.partitionID = session.HermesHeader.PartitionId.ToDecimal();

                // Commands queued here are executed together by ProcessSqlCommandsInTransaction.
                Queue<NonQueryCommand> cmds = new Queue<NonQueryCommand>();

                // The tree node is inserted before the transaction because its key is needed for
                // the xref rows and the procedure row. If any later step throws, the catch deletes
                // that node and rethrows to the outer handler.
                if (isNew)
                {
                    // create the node in the sdTreePres table
                    treeNodeFK = SDProceduresDataProvider.InsertIntoOldTree(nodeInfo);

                    try
                    {
                        // insert xref rows
                        if (valuesForXRef.Count > 0)
                        {
                            addXRef(cmds, valuesForXRef, session.HermesHeader.PartitionId.ToDecimal(), treeNodeFK);
                            // execute cmds
                            if (cmds.Count > 0)
                            {
                                CommonFunctions.ProcessSqlCommandsInTransaction(cmds);
                            }
                        }

                        SDProceduresDataProvider.AddProcedure(procId, _req.ProcedureToSave.Name, procedureType, treeNodeFK, description,
                            xmlData, session.HermesHeader.PartitionId.ToDecimal(), session.HermesHeader.TranID, session.HermesHeader.EffectiveID, 1, "N");
                        JALDETROProceduresDataProvider.AddProcedure(procId, session.HermesHeader.PartitionId.ToDecimal(), _req.ProcedureToSave.JsonSerialize());
                        CommonFunctions.saveToAppLog(enums.eAppLogEventId.AddSuccess, session.HermesHeader.PartitionId.ToDecimal(), hermes.HermesHeader.langId,
                            hermes.HermesHeader.UserName, enums.SD_ApplicationLogSystemNameEnum.Procedure.ToString(),
                            _req.ProcedureToSave.Name, enums.LoggingActions.Add);
                    }
                    catch (Exception ex)
                    {
                        // some error occurred so delete the old tree node
                        SDProceduresDataProvider.DeleteFromOldTree(treeNodeFK);
                        // rethrow the exception
                        throw ex;
                    }
                }
                else
                {
                    // An edit renames the tree node and updates both procedure stores before the
                    // xref rows are rebuilt.
                    SDProceduresDataProvider.RenameOldTreeNode(nodeInfo);
                    SDProceduresDataProvider.UpdateProcedure(procId, _req.ProcedureToSave.Name, procedureType, treeNodeFK, description,
                        xmlData);
                    JALDETROProceduresDataProvider.EditProcedure(procId, session.HermesHeader.PartitionId.ToDecimal(), _req.ProcedureToSave.JsonSerialize(), DateTime.Now);
                    // delete old xref rows
                    NonQueryCommand deleteXrefCommmand = SDProceduresDataProvider.DeleteTreePresNodeXref(treeNodeFK, session.HermesHeader.PartitionId.ToDecimal());
                    // The delete is queued ahead of the inserts, so the old xref rows are removed
                    // before the new ones are added in the same transaction.
                    cmds.Enqueue(deleteXrefCommmand);
                    if (valuesForXRef.Count > 0)
                    {
                        addXRef(cmds, valuesForXRef, session.HermesHeader.PartitionId.ToDecimal(), treeNodeFK);

                    }
                    //Enqueue transaction as a whole
                    CommonFunctions.ProcessSqlCommandsInTransaction(cmds);

                    CommonFunctions.saveToAppLog(enums.eAppLogEventId.EditSuccess, session.HermesHeader.PartitionId.ToDecimal(), hermes.HermesHeader.langId,
                            hermes.HermesHeader.UserName, enums.SD_ApplicationLogSystemNameEnum.Procedure.ToString(),
                            _req.ProcedureToSave.Name,  enums.LoggingActions.Edit);
                }

                response.Success = true;
                // The returned id is the fresh key for a new procedure, or the resolved id for an
                // existing one.
                response.Id = procId.ToString();
                hermes.MTTransaction.Response = new Hermes.response();
                hermes.MTTransaction.Response.Data = JsonConvert.SerializeObject(response);
                return true;
            }
            catch (Exception ex)
            {
                // The exception message is recorded as a system error and also returned to the
                // caller in ErrorString, with Process returning false.
                base.AddSystemError(ex.Message, this.GetType().Name);
                response.Success = false;
                response.ErrorString = ex.Message;
                hermes.MTTransaction.Response = new Hermes.response();

                hermes.MTTransaction.Response.Data = JsonConvert.SerializeObject(response);
                return false;
            }
        }

        /// <summary>
        /// Each entry is split on commas: part 0 becomes the field id and part 1 the map type, e.g.
        /// "1234,2" gives field 1234 and map type 2. Each row gets its own key. Commands are only
        /// queued here; the caller executes them.
        /// </summary>
        private void addXRef(Queue<NonQueryCommand> cmds, List<string> valuesForXRef, decimal partitionID, decimal treePresNodeFK)
        {
            string[] vals;
            decimal fieldID;
            int mapType;
            foreach (string s in valuesForXRef)
            {
                vals = s.Split(',');
                fieldID = vals[0].ToDecimal();
                mapType = vals[1].ToInt();
                // add the xref stmt to the queue
                NonQueryCommand cmd = SDProceduresDataProvider.AddTreePresNodeXref(base.GetKID(), treePresNodeFK, fieldID, partitionID, mapType);
                cmds.Enqueue(cmd);
            }
        }

        /// <summary>
        /// Maps the editor's procedure type to the numeric type stored with the procedure, from 10
        /// to 16. Unlisted values fall back to 16, the same value as SHARED_SCHEDULED.
        /// </summary>
        private int getProcTypeID(ProcedureType type)
        {
            switch (type)
            {
                case ProcedureType.AUDIT_PROCEDURE:
                    return 10;
                case ProcedureType.RECONSIDERATION_PROCEDURE:
                    return 11;
                case ProcedureType.ESCALATION_PROCEDURE:
                    return 12;
                case ProcedureType.GOAL_PROCEDURE:
                    return 13;
                case ProcedureType.SHARED_CS:
                    return 14;
                case ProcedureType.SHARED_DS:
                    return 15;
                case ProcedureType.SHARED_SCHEDULED:
                    return 16;
                default:
                    return 16;
            }
        }
        #endregion
    }
}

/*
 * Builds the tree of procedure folders for the procedure manager. Process resolves the session,
 * parses the partition, app-session and admin ids, and returns JSON whose only content is the root
 * folder. GetRootFolder, which the initialization endpoint also calls, creates a fixed root with
 * seven type folders in a set order. GetTree names each type folder and assigns its key. GetFolder
 * fills it by turning flat rows from the data provider into subfolders that each hold the
 * procedures that follow them.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.Serialization;
using System.Xml.XPath;
using Newtonsoft.Json;

using Hermes;
using Pridavex.AppFoundation.Common;
using Pridavex.WebFoundation.Session;
using ServiceDesk.Common.DataAccess.Procedures;
using SDProcedures = ServiceDesk.Common.DataAccess.Procedures.SDProcedures;
using System.Collections.Generic;
using Pridavex.Model.Interaction;
using ServiceDesk.Procedures.Model;


namespace ServiceDesk.Procedures.ManageProcedures
{
    public class GetProcedureListEndpoint : TransactionGenericBase 
	{
        private string _webWindowId;

        public override bool Initialize()
        {
            string hermesReqDataJSON = this.hermes.MTTransaction.Request.Data;

            GetProcedureListRequest hermesReqData = JsonConvert.DeserializeObject<GetProcedureListRequest>(hermesReqDataJSON);
            _webWindowId = hermesReqData.WebWindowId;

            return base.Initialize();
        }

        public override bool Process()
        {
            PresentationSession pSession = PresentationSessionManager.Instance.GetPresentationSession(_webWindowId);

            // All three ids come from the session header; decimal.Parse throws on a non-numeric
            // value.
            decimal partitionId = decimal.Parse(pSession.HermesHeader.PartitionId);
            decimal appSessionId = decimal.Parse(pSession.HermesHeader.AppSessionId);
            decimal adminId = pSession.HermesHeader.AdminID.ToDecimal();

            GetProcedureListResponse hermesRspData = this.GetProcedureList(partitionId, appSessionId, adminId);

            string hermesRspDataJSON = JsonConvert.SerializeObject(hermesRspData, Newtonsoft.Json.Formatting.None,
                                                                   new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

            this.hermes.MTTransaction.Response = new Hermes.response();
            this.hermes.MTTransaction.Response.Data = hermesRspDataJSON;
            return true;
        }

        private GetProcedureListResponse GetProcedureList(decimal partitionID, decimal appSessionID, decimal adminID)
        {
            GetProcedureListResponse resp = new GetProcedureListResponse() 
            { 
                ProceduresRootFolder = GetRootFolder(partitionID, appSessionID, adminID)
            };

            return resp;
        }

        /// <summary>
        /// The root is always Id "-1"; each of the seven type folders has ParentFolderId "0".
        /// </summary>
        public static ProcedureFolder GetRootFolder(decimal partitionID, decimal appSessionID, decimal adminID)
        {
            ProcedureFolder root = new ProcedureFolder()
            {
                Id = "-1",
                Name = "root",
                ParentFolderId = "0"
            };

            ProcedureFolder stageProcedureVersion = GetTree(partitionID, ProcedureType.StageEntryExit, "Stage Entry or Exit", getProcTypeID(ProcedureType.StageEntryExit), appSessionID, adminID, "STAGE_ENTRY_EXIT");
            ProcedureFolder ticketProcedureVersion = GetTree(partitionID, ProcedureType.TicketChange, "Ticket Change", getProcTypeID(ProcedureType.TicketChange), appSessionID, adminID, "TICKET_CHANGE");
            ProcedureFolder ticketRequestProcedureVersion = GetTree(partitionID, ProcedureType.TRDedup, "Ticket Request De-Dup", getProcTypeID(ProcedureType.TRDedup), appSessionID, adminID, "TICKET_DEDUP");
            ProcedureFolder ticketRequestMappingProcedureVersion = GetTree(partitionID, ProcedureType.RequestMapping, "Ticket Request Mapping", getProcTypeID(ProcedureType.RequestMapping), appSessionID, adminID, "TICKET_MAPPING");
            ProcedureFolder goalProcedureVersion = GetTree(partitionID, ProcedureType.Goal, "Goal", getProcTypeID(ProcedureType.Goal), appSessionID, adminID, "GOAL");
            ProcedureFolder escalationProcedureVersion = GetTree(partitionID, ProcedureType.Escalation, "Escalation", getProcTypeID(ProcedureType.Escalation), appSessionID, adminID, "ESCALATION");
            ProcedureFolder subProcedureVersion = GetTree(partitionID, ProcedureType.SubProcedure, "Sub-Procedures", getProcTypeID(ProcedureType.SubProcedure), appSessionID, adminID, "SUB_PROCEDURE");
            // Array positions follow the GetTree calls above, so changing the order here changes
            // the order of the tree.
            ProcedureFolder[] folders = new ProcedureFolder[7];

            folders[0] = stageProcedureVersion;
            folders[1] = ticketProcedureVersion;
            folders[2] = ticketRequestProcedureVersion;
            folders[3] = ticketRequestMappingProcedureVersion;
            folders[4] = goalProcedureVersion;
            folders[5] = escalationProcedureVersion;
            folders[6] = subProcedureVersion;

            root.Folders = folders;

            return root;
        }

        /// <summary>
        /// The type folder's Id is the key from getProcTypeID as text, for example Goal gives 13
        /// and so Id "13". ProcedureTypes holds the single enumName, which GetFolder also copies
        /// onto each subfolder.
        /// </summary>
        private static ProcedureFolder GetTree(decimal partitionID, ProcedureType procType, string parentName, int treePresFK, decimal appSessionID, decimal adminID, string enumName)
        {
            ProcedureFolder treeData = new ProcedureFolder()
            {
                Id = treePresFK.ToString(),
                Name = parentName,
                ParentFolderId = "0"   
            };

            treeData.ProcedureTypes = new string[1];
            treeData.ProcedureTypes[0] = enumName;

            GetFolder(partitionID, treeData, treePresFK, appSessionID, adminID, procType, enumName);

            return treeData;
        }

        /// <summary>
        /// Walks the rows in the order returned. A row whose ref is "shared" in any case is
        /// skipped. A row whose TreeNodeTypeFK is not 10301 starts a new folder; any other row
        /// becomes a procedure in the current folder. Grouping therefore depends on each folder row
        /// coming before its procedures.
        /// </summary>
        private static void GetFolder(decimal partitionID, ProcedureFolder pf, int treePresFK, decimal appSessionID, decimal adminID, ProcedureType procType, string enumName)
        {
            DataObject data = SDProcedures.SDProceduresDataProvider.GetOldTreeData(partitionID, treePresFK, appSessionID, adminID);

            List<ProcedureFolder> foldersOut = new List<ProcedureFolder>();
            string curParentFolder = "";
            ProcedureFolder curFolder = new ProcedureFolder();
            List<Procedure> curellenProcedures = new List<Procedure>();
            foreach (DataRecord dr in data.DataRecord)
            {
                int type = dr.FindValue<int>("TreeNodeTypeFK", 0);
                string refVal = dr.FindValue<string>("ref", "");
                // FindValue defaults make a missing TreeNodeTypeFK read as 0, so such a row is
                // treated as a folder.
                if ((type != 10301) && (refVal.ToLower() != "shared"))
                {
                    // Closes the previous folder by copying its pending procedures into an array
                    // and adding it to the output. The first folder row skips this step because
                    // curParentFolder is still empty.
                    if (!String.IsNullOrEmpty(curParentFolder))
                    {
                        Procedure[] procedures = new Procedure[curellenProcedures.Count];
                        for (int i = 0; i < curellenProcedures.Count; i++)
                        {
                            procedures[i] = curellenProcedures[i];
                        }
                        curFolder.Procedures = procedures;
                        foldersOut.Add(curFolder);

                        curFolder = null;
                        curellenProcedures.Clear();
                    }

                    curFolder = new ProcedureFolder()
                    {
                        Id = dr.FindValue<string>("id", "0"),
                        Name = refVal
                    };
                    // The first folder's parent is its own id; each later folder's parent is the
                    // previous folder's id. Example: folder rows 5, 8 and 9 give parents "5", "5"
                    // and "8".
                    curFolder.ParentFolderId = (String.IsNullOrEmpty(curParentFolder) ? curFolder.Id : curParentFolder);

                    curFolder.ProcedureTypes = new string[1];
                    curFolder.ProcedureTypes[0] = enumName;

                    curParentFolder = curFolder.Id;
                }
                else if(refVal.ToLower() != "shared")
                {
                    Procedure procedureOut = new Procedure();
                    procedureOut.Id = dr.FindValue<string>("id", "0");
                    procedureOut.Name = dr.FindValue<string>("ref", "");
                    // A procedure row that comes before any folder row gets an empty
                    // ParentFolderId and joins the initial unnamed folder.
                    procedureOut.ParentFolderId = curParentFolder;
                    procedureOut.Type = procType;

                    curellenProcedures.Add(procedureOut);
                }
            }

            {
                // Flushes the last open folder. If it has procedures it is added, which also
                // covers procedures with no folder row, using the initial empty folder. If it has
                // none, it is added only when at least one folder row was seen. With no usable
                // rows, pf.Folders becomes an empty array.
                Procedure[] procedures = new Procedure[curellenProcedures.Count];
                {
                    for (int i = 0; i < curellenProcedures.Count; i++)
                    {
                        procedures[i] = curellenProcedures[i];
                    }

                    if (procedures.Length > 0)
                    {
                        curFolder.Procedures = procedures;
                        foldersOut.Add(curFolder);
                    }
                    else if(curFolder != null && !String.IsNullOrEmpty(curParentFolder))
                    {
                        foldersOut.Add(curFolder);
                    }

                    pf.Folders = foldersOut.ToArray();
                }
            }
        }

        /// <summary>
        /// Gives the tree key that is passed to GetOldTreeData and used as the type folder's Id.
        /// SubProcedure and any value not listed both give 16.
        /// </summary>
        private static int getProcTypeID(ProcedureType type)
        {
            switch (type)
            {
                case ProcedureType.TRDedup:
                    return 10;
                case ProcedureType.RequestMapping:
                    return 11;
                case ProcedureType.Escalation:
                    return 12;
                case ProcedureType.Goal:
                    return 13;
                case ProcedureType.StageEntryExit:
                    return 14;
                case ProcedureType.TicketChange:
                    return 15;
                case ProcedureType.SubProcedure:
                default:
                    return 16;
            }
        }
	}
}

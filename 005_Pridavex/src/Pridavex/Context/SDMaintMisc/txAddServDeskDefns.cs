/*
 * Adds service desk definitions by running the base transaction first, then completing each new
 * desk row and saving again. For each desk row that is Added or Detached, it draws a sequence
 * string from a stored procedure and rebuilds that desk's category hierarchy from pipe-joined
 * codes. It also adds Begin and End stage rows when none exist, and makes sure four procedure tree
 * folders named after the desk REF exist. After ContextSave returns a positive value, every desk
 * row in the table is registered as a scope add-on and its stage graph is rendered to an image
 * file. Execute returns the base transaction's result, not the save count.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Hermes;

namespace Pridavex.Context.SDMaintMisc
{
    /// <summary>
    /// Transaction component for service desk definition add operations
    /// </summary>
    public class txAddServDeskDefns : KTransactionEngine

	{
        /// <summary>
        /// Column searched by LocateFirst when looking for an existing stage row by its reference.
        /// </summary>
        public const string STAGE_REF_COLUMN = "ref";

        /// <summary>
        /// Separates the desk REF from the stage name in a stage reference, so the name "New"
        /// becomes a reference such as "HR||New".
        /// </summary>
        public const string STAGE_REF_JOINER = "||";

        /// <summary>
        /// Stage name used both as the codeRef and as the reference suffix of the begin stage.
        /// </summary>
        public const string STAGE_REF_SUFFIX_NEW = "New";

        /// <summary>
        /// Stage name used both as the codeRef and as the reference suffix of the end stage.
        /// </summary>
        public const string STAGE_REF_SUFFIX_CLS = "Close";

        /// <summary>
        /// stageTranType value that marks a desk's begin stage; existing rows are matched
        /// case-insensitively.
        /// </summary>
        public const string STAGE_TYP_BGN = "Begin";

        /// <summary>
        /// stageTranType value that marks a desk's end stage; existing rows are matched
        /// case-insensitively.
        /// </summary>
        public const string STAGE_TYP_END = "End";

		
		#region "Constructors"
    
		public txAddServDeskDefns() {}

		public txAddServDeskDefns(decimal idEffective, decimal idPartition, decimal idTransaction) : base(idEffective, idPartition, idTransaction) {}
		#endregion

		#region "Protected methods"

        /// <summary>
        /// Assures the tree structure for the service desk is present.
        /// </summary>
        /// <param name="cxTarget">The target. Note that contents are not evaluated</param>
        /// <param name="serviceDeskRef">The service desk reference.</param>
        /// <param name="treeNodeType">Type of the tree node.</param>
        private void FindOrCreateProcedureTreeFolder(KContextDetailSet cxTarget, String serviceDeskRef, Decimal treeNodeType)
        {

            // Asks sp_CheckTreeName whether a FOLDER item named after the desk REF already exists
            // under folder 3 for the given presentation type; the answer comes back through
            // @treeNodeID.
            SqlCommand cmd = new SqlCommand("sp_CheckTreeName", ConnAsHdm);

            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.AddWithValue("@PartitionID", this.PartitionId);

            cmd.Parameters.AddWithValue("@folderID", new Decimal(3));

            cmd.Parameters.AddWithValue("@itemType", "FOLDER");

            cmd.Parameters.AddWithValue("@itemName", serviceDeskRef);

            cmd.Parameters.AddWithValue("@treePresFK", treeNodeType);

            // The output starts at 0, so a value still 0 after the call is read as not found.
            var treeNodeIdParam = new SqlParameter("@treeNodeID", System.Data.SqlDbType.Decimal, 26) { Direction = ParameterDirection.Output, Value = 0 };

            cmd.Parameters.Add(treeNodeIdParam);

            cmd.ExecuteNonQuery();

            if ((Decimal)treeNodeIdParam.Value == 0) // Not found...
            {

                Decimal adminID = 0;

                // With no admin on the header (AdminID 0) the folder is shared with admin 2;
                // otherwise it is shared with the current admin.
                if (this.HermesHeader.AdminID == 0)
                {
                    adminID = 2;

                }
                else
                {
                    adminID = this.HermesHeader.AdminID;
                }

                // Creates the folder as a child of node 3 with node type 101 and the same
                // presentation type, stamped with the header's transaction and effective ids.
                cmd = new SqlCommand("sp_AddTreeNode", ConnAsHdm);

                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.AddWithValue("@PartitionID", this.PartitionId);

                cmd.Parameters.AddWithValue("@ParentNode", new Decimal(3));

                cmd.Parameters.AddWithValue("@REF", serviceDeskRef);

                cmd.Parameters.AddWithValue("@ShareFK", adminID);

                cmd.Parameters.AddWithValue("@TreePresFK", treeNodeType);

                cmd.Parameters.AddWithValue("@treeNodeTypeFK", new Decimal(101));

                cmd.Parameters.AddWithValue("@TreeNodeIcon", "FOLDER");

                cmd.Parameters.AddWithValue("@TreeNodeCategory", DBNull.Value);

                cmd.Parameters.AddWithValue("@TreeNodeREF1", DBNull.Value);

                cmd.Parameters.AddWithValue("@TreenodeREF2", DBNull.Value);

                cmd.Parameters.AddWithValue("@treeNodeName", DBNull.Value);

                cmd.Parameters.AddWithValue("@treeNodeObjectFK", DBNull.Value);

                cmd.Parameters.AddWithValue("@TRANID", this.HermesHeader.TranID);

                cmd.Parameters.AddWithValue("@EFFID", this.HermesHeader.EffectiveID);

                var genIdParam = new SqlParameter("@GENID", System.Data.SqlDbType.Decimal, 26) { Direction = ParameterDirection.Output };

                cmd.Parameters.Add(genIdParam);

                cmd.ExecuteNonQuery();

            }
        }

		#endregion

		#region "Public Members"

		/// <summary>
		/// Throws ArgumentException unless the connection type is Hermes and both DataManager and
		/// ConnAsHdm are set.
		/// </summary>
		public override int Execute(KTransactionBase txCustom, KContextDetailSet cxTarget) {
			
			if (ConnType != KContext.ConnectionTypes.Hermes){
				throw new ArgumentException("Only ConnectionTypes.HDM supported!", ConnType.ToString());
            }

            if (this.DataManager == null || this.ConnAsHdm == null)
            {
                throw new ArgumentException("Missing Hermes DataManager and/or Connection!");
            }

			// The base transaction runs before any desk row is edited, and its return value is
			// what Execute returns.
			int rc = base.Execute(txCustom, cxTarget);

            //verify if any category is assigned as sub-category of category being added, rename code if required, and add new if required
            Hermes.DataManager oDM = this.DataManager;

			int rowsEffected = cxTarget.RowsEffected;

            var contents = cxTarget.ContextContents;

            // orgServDefns holds the SDStage rows and servDesks holds the OrgServDeskDefn rows.
            DataTable orgServDefns = cxTarget.ContextContent("SDStage");
            DataTable servDesks = cxTarget.ContextContent("OrgServDeskDefn");

            foreach (DataRow servDeskRow in servDesks.Rows)
            {

                dsOrgServDeskDefns.OrgServDeskDefnRow servDesk = (dsOrgServDeskDefns.OrgServDeskDefnRow)servDeskRow;

                // Only rows in the Added or Detached state get the new-desk setup; rows in other
                // states are seen only by the post-save loop.
                if (servDeskRow.RowState == DataRowState.Detached || servDeskRow.RowState == DataRowState.Added)
                {
                    int counter = 0;

                    String seqString = "";

                    // Clears cached parameters from earlier calls so that sp_GetSequenceString
                    // receives only these three.
                    oDM.ClearParameterCache();

                    oDM.AddParameter("@STARTNO", SqlDbType.Int, ParameterDirection.Input, 0, counter);

                    oDM.AddParameter("@PartitionId", SqlDbType.Decimal, ParameterDirection.Input, 0, this.PartitionId);

                    // @SEQUENCESTR is an output of up to 30 characters, read back after the call
                    // by procedure and parameter name.
                    oDM.AddParameter("@SEQUENCESTR", SqlDbType.NVarChar, ParameterDirection.Output, 30, seqString);

                    oDM.ExecuteNonQuery("dbo.sp_GetSequenceString", CommandType.StoredProcedure);

                    seqString = Convert.ToString(oDM.GetParameterValue("dbo.sp_GetSequenceString", "@SEQUENCESTR"));


                    // The sequence name and a sync-central flag of N are written inside one edit.
                    servDesk.BeginEdit();

                    servDesk.SEQUENCENAME = seqString;

                    servDesk.SYNCCENTRALFLAG = "N";

                    servDesk.EndEdit();


                    // Rebuilds the category tree from joined codes. At depth d it handles codes
                    // with d+1 parts: "A|B" (the desk export's full path; "A||B" splits alike) at
                    // depth 1 is linked to the row whose code is "A" and renamed "B". Parents are renamed at lower depths first, so later lookups
                    // find them by their short code.
                    var category = servDesk.GetSDCategoryRows().ToList();

                    // Depths 1 to 5 handle codes of 2 to 6 parts; codes with one part, or with
                    // seven or more, keep their code as is.
                    var maxDepth = 5;

                    for (var depth = 1; depth <= maxDepth; depth++)
                    {

                        string[] stringSeparators = new string[] { "|" };

                        if (category.Count > 0)
                        {

                            // Picks codes with exactly depth+1 non-empty parts. Each pass renames
                            // its matches to a single part, so a later depth never picks them
                            // again.
                            var result = category.FindAll(cx =>
                                    cx.CODEREF.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries).Count() == depth + 1);

                            if (result.Count > 0)
                            {

                                foreach (var cx in result)
                                {

                                    var results = cx.CODEREF.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);

                                    var parentRow = (dsOrgServDeskDefns.SDCategoryRow) null;

                                    if (results.Count() > 1)
                                    {

                                        //discover the parent category row if such parent tree exists in the category tree.
                                        for (var x = 0; x < depth; x++)
                                        {
                                            // The first part matches any category code. Each later
                                            // part must also match a row whose SDCATEGORYFK is the
                                            // previous match, so for "A|B|C" at depth 2 the parent
                                            // is the row coded B under the row coded A.
                                            if (x == 0)
                                            {
                                                parentRow = category.Find(cx1 =>
                                                    cx1.CODEREF.Equals(results[x],StringComparison.InvariantCultureIgnoreCase));
                                            }
                                            else
                                            {
                                                // Once a step finds nothing, parentRow is null, this
                                                // lookup also yields null, and the chain stays
                                                // broken.
                                                parentRow = category.Find(cx1 =>
                                                    cx1.CODEREF.Equals(results[x], StringComparison.InvariantCultureIgnoreCase) &&
                                                        ! cx1.IsSDCATEGORYFKNull() && parentRow != null && cx1.SDCATEGORYFK == parentRow.ID);
                                            }
                                        }

                                    }
                                    //if parent tree exists, make that as category parent
                                    if (parentRow != null)
                                    {
                                        // The parent link is set only when the whole chain
                                        // resolved; otherwise SDCATEGORYFK keeps its value.
                                        cx.SDCATEGORYFK = parentRow.ID;
                                    }

                                    // The code becomes its last part either way, so "A|B|C"
                                    // becomes "C".
                                    cx.CODEREF = results[depth];
                                    
                                }
                            }
                        }
                    }


                    // Here we need to get the tasks and inject new setup stages.

                    // Check to see if setup is already in place.
                    var cond = string.Format("ORGSERVDESKDEFNFK='{0}'", servDesk.ID);
                    // Each flag stays true unless a stage row of this desk already has
                    // stageTranType Begin (for New) or End (for Close).
                    var bInsertNew = true;
                    var bInsertCls = true;

                    foreach (dsOrgServDeskDefns.SDStageRow row in orgServDefns.Rows)
                    {
                        if(row.orgServDeskDefnFK == servDesk.ID)
                        {
                            if (row.stageTranType.Equals(STAGE_TYP_BGN, StringComparison.InvariantCultureIgnoreCase))
                                bInsertNew = false;
                            else if (row.stageTranType.Equals(STAGE_TYP_END, StringComparison.InvariantCultureIgnoreCase))
                                bInsertCls = false;
                        }
                    }


                    // The lookup key is the desk REF with spaces removed plus "||New", so "Help
                    // Desk" gives "HelpDesk||New"; LocateFirst also gets the desk filter cond and
                    // the partition.
                    var key = servDesk.REF.Replace(" ", "") + STAGE_REF_JOINER + STAGE_REF_SUFFIX_NEW;
                    var temp = base.LocateFirst(orgServDefns, STAGE_REF_COLUMN, key, cond, this.PartitionId);

                    // A begin stage is added only when no Begin-typed row exists for the desk and
                    // no row matches the key.
                    if (bInsertNew & temp == null)
                    {
                        temp = NewStageDataRow(orgServDefns, servDesk.ID, servDesk.REF, STAGE_REF_SUFFIX_NEW, STAGE_TYP_BGN);
                        orgServDefns.Rows.Add(temp);
                    }

                    key = servDesk.REF.Replace(" ", "") + STAGE_REF_JOINER + STAGE_REF_SUFFIX_CLS;
                    // Same lookup for the close stage, with key "HelpDesk||Close" in the example
                    // above.
                    temp = base.LocateFirst(orgServDefns, STAGE_REF_COLUMN, key, cond, this.PartitionId);
                    if (temp == null)
                    {
                        if (bInsertCls)
                        {
                            // An end stage is added only when no End-typed row exists for the desk
                            // and no row matched the close key.
                            temp = NewStageDataRow(orgServDefns, servDesk.ID, servDesk.REF, STAGE_REF_SUFFIX_CLS, STAGE_TYP_END);
                            orgServDefns.Rows.Add(temp);
                        }
                    }

                    //Additional procedure tree folders

                    String treeNodeRef = servDesk.REF;
                    // One folder is ensured per presentation type 12, 13, 14 and 15, each named
                    // after the desk REF with its spaces kept.
                    FindOrCreateProcedureTreeFolder(cxTarget, treeNodeRef, new Decimal(12));
                    FindOrCreateProcedureTreeFolder(cxTarget, treeNodeRef, new Decimal(13));
                    FindOrCreateProcedureTreeFolder(cxTarget, treeNodeRef, new Decimal(14));
                    FindOrCreateProcedureTreeFolder(cxTarget, treeNodeRef, new Decimal(15));
                }
            }

            // Saves the edited desks, categories and stages; the add-on registration and rendering
            // below run only when this returns a positive value.
            int overallRc = cxTarget.ContextSave();


            if (overallRc > 0)
            {
                // This loop covers every row in the desk table, not only the rows set up above.
                foreach (dsOrgServDeskDefns.OrgServDeskDefnRow servDeskRow in servDesks.Rows)
                {

                    string sdprefix = servDeskRow.REF;

                    base.DataManager.ClearParameterCache();

                    // Registers the desk's SDPREFIX as a SERVDESK add-on in the header's scope,
                    // for the current user.
                    base.DataManager.AddParameter("@PArtitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, base.PartitionId);
                    base.DataManager.AddParameter("@addonRef", SqlDbType.NVarChar, ParameterDirection.Input, 100, servDeskRow.SDPREFIX);
                    base.DataManager.AddParameter("@scopeRef", SqlDbType.NVarChar, ParameterDirection.Input, 100, this.HermesHeader.ScopeName);
                    base.DataManager.AddParameter("@sessionAdmin", SqlDbType.NVarChar, ParameterDirection.Input, 100, this.UserName);
                    base.DataManager.AddParameter("@addonType", SqlDbType.NVarChar, ParameterDirection.Input, 10, "SERVDESK");
                    base.DataManager.ExecuteNonQuery("sp_AddAdminScopeAddonToScope", CommandType.StoredProcedure);

                    var imageRoot = new System.IO.DirectoryInfo(Util.GetPathWebManagedFiles());

                    // Partition 1 writes directly into the managed-files root; any other partition
                    // writes under Tenant/<PartitionId>, and missing folders are created.
                    if (this.PartitionId != new Decimal(1))
                    {
                        imageRoot = new System.IO.DirectoryInfo(System.IO.Path.Combine(imageRoot.FullName, "Tenant"));
                        if (!imageRoot.Exists) { imageRoot.Create(); }

                        imageRoot = new System.IO.DirectoryInfo(System.IO.Path.Combine(imageRoot.FullName, this.PartitionId.ToString()));
                        if (!imageRoot.Exists) { imageRoot.Create(); }
                    }

                    // The file name is the desk REF followed by "Stages.gif", so REF "HR" gives
                    // HRStages.gif.
                    var pngPath = System.IO.Path.Combine(imageRoot.FullName, string.Format("{0}Stages.gif", sdprefix));

                    global::ServiceDesk.Common.CommonFunctions.LogDebug(this.PartitionId, "Rendering stage graph '{0}'", pngPath);

                    var renderer = new Pridavex.ServiceDesk.StageRenderer();
                    // Builds the stage graph from the desk REF and partition, then writes it to
                    // that path as a GIF.
                    renderer.CreateGraph(sdprefix, this.PartitionId);
                    renderer.SaveAs(pngPath, Pridavex.ServiceDesk.ImageType.GIF);
                }
            }

            return rc;
		}


        /// <summary>
        /// Builds a stage row with reference sFRef||sName, type sType, code sName, description
        /// "Auto Generated" and foreign key dFKey; the caller adds it to the table.
        /// </summary>
        private dsOrgServDeskDefns.SDStageRow NewStageDataRow(DataTable dtStage, decimal dFKey, string sFRef, string sName, string sType)
        {
          var dr = (dsOrgServDeskDefns.SDStageRow)base.CreateDataRow(dtStage, null, sFRef + STAGE_REF_JOINER + sName);
          // EndEdit sits in finally, so the row leaves edit mode even if a setter throws.
          dr.BeginEdit();
          try
          {
              dr.stageTranType = sType;
              dr.codeRef = sName;
              dr.rowDesc = "Auto Generated";
              dr.orgServDeskDefnFK = dFKey;
          }
          finally
          {
              dr.EndEdit();
          }

          return dr;
        }

		#endregion
	} // class txAddServDeskDefns

} // namespace Pridavex.Context.SDMaintMisc

using System;
using System.Data;
using System.IO;
using Hermes;
using ServiceDesk.Common;

namespace Pridavex.Context.SDMaintMisc
{
    /// <summary>
    /// Transaction component for Service Desk maintenance changes.
    /// </summary>
    public class txChgServDeskDefns : KTransactionEngine
	{
        #region "Constructors"
		public txChgServDeskDefns() {}

        public txChgServDeskDefns(decimal idEffective, decimal idPartition, decimal idTransaction)
            : base(idEffective, idPartition, idTransaction) { }
		#endregion

        #region "Public Members"
        public override int Execute(KTransactionBase txCustom, KContextDetailSet cxTarget)
        {
            // Only the Hermes connection type is supported, because later steps call DataManager
            // directly.
            if (ConnType != KContext.ConnectionTypes.Hermes)
            {
                throw new ArgumentException("Only ConnectionTypes.HDM supported!", ConnType.ToString());
            }

            if (this.DataManager == null || this.ConnAsHdm == null)
            {
                throw new ArgumentException("Missing Hermes DataManager and/or Connection!");
            }

            // Any exception is logged and rethrown, so the caller sees the change fail.
            int rc = 0;

            try
            {
                // Phase 1: perform any preparatory operations before either the Hermes context is saved or phase 2 processing.
                rc = this.ExecutePhase1(txCustom, cxTarget);

                // Phase 2: Perform the usual context save
                rc += base.Execute(txCustom, cxTarget);

                // Phase 3: Perform adjustment of entities based upon certain differences between new and old values.
                rc += this.ExecutePhase2(txCustom, cxTarget);

                // The final changes to the context are saved.
                cxTarget.ContextSave();

                // Phase 4: Perform postrequisite tasks that might not fit the usual save model; such as file manipulation.
                // NOTE THIS WILL ACCRUE NO CHANGES UNLESS WE'VE SUCCCESSFULLY IDENTIFIED ONE OR MORE CONTEXT DETAIL ROWS ALREADY.
                rc += this.ExecutePhase3(txCustom, cxTarget);
            }
            catch(Exception ex)
            {
                CommonFunctions.LogException(PartitionId, ex, "txChgServDeskDefns failed to process");
                throw;
            }

            return rc;
        }

        /// <summary>
        /// Performs the Phase 1 operations.
        /// </summary>
        /// <param name="txCustom">The tx custom.</param>
        /// <param name="cxTarget">The cx target.</param>
        /// <returns></returns>
        public virtual int ExecutePhase1(KTransactionBase txCustom, KContextDetailSet cxTarget)
        {
            // Extension hook for subclasses; by default it does nothing and adds 0 to the result.
            return 0;
        }

        /// <summary>
        /// Clears, on each desk row and on its tickets, any reference to lookup rows deleted in
        /// this change set.
        /// </summary>
        public virtual int ExecutePhase2(KTransactionBase txCustom, KContextDetailSet cxTarget)
        {
            DataTable dtOrgServDeskDefn = cxTarget.ContextContent("OrgServDeskDefn");

            foreach (dsOrgServDeskDefns.OrgServDeskDefnRow row in dtOrgServDeskDefn.Rows)
            {
                CheckForDeletedForeignKey(row, cxTarget.ContextContent("SDCategory"), "sdCategoryFK");
                CheckForDeletedForeignKey(row, cxTarget.ContextContent("SDPriority"), "sdPriorityFK");
                CheckForDeletedForeignKey(row, cxTarget.ContextContent("SDSolutionType"), "sdSolutionTypeFK");
                CheckForDeletedForeignKey(row, cxTarget.ContextContent("SDSeverity"), "sdSeverityFK");
                CheckForDeletedForeignKey(row, cxTarget.ContextContent("SDStage"), "sdStageFK");
                CheckForDeletedForeignKey(row, cxTarget.ContextContent("SDStatus"), "sdStatusFK");
            }

            return 0;
        }

        public virtual int ExecutePhase3(KTransactionBase txCustom, KContextDetailSet cxTarget)
        {
            DataTable dtOrgServDeskDefn = cxTarget.ContextContent("OrgServDeskDefn");
            foreach (dsOrgServDeskDefns.OrgServDeskDefnRow row in dtOrgServDeskDefn.Rows)
            {
                // The diagram is redrawn only when stage rows are in the change set; if
                // CreateGraph returns false, the old image is left unchanged.
                if (cxTarget.ContextContent("SDStage").Rows.Count > 0)
                {
                    var sdprefix = row.REF;

                    // Note: the image filepaths ONLY make sense in this way.
                    var imageRoot = new System.IO.DirectoryInfo(Util.GetPathWebManagedFiles());

                    if (this.PartitionId != new Decimal(1))
                    {
                        imageRoot = new System.IO.DirectoryInfo(System.IO.Path.Combine(imageRoot.FullName, "Tenant"));
                        if (!imageRoot.Exists) { imageRoot.Create(); }

                        imageRoot = new System.IO.DirectoryInfo(System.IO.Path.Combine(imageRoot.FullName, this.PartitionId.ToString()));
                        if (!imageRoot.Exists) { imageRoot.Create(); }
                    }

                    var pngPath = System.IO.Path.Combine(imageRoot.FullName, string.Format("{0}Stages.gif", sdprefix));

                    global::ServiceDesk.Common.CommonFunctions.LogDebug(this.PartitionId, "Rendering stage graph '{0}'", pngPath);

                    var renderer = new Pridavex.ServiceDesk.StageRenderer();
                    if (renderer.CreateGraph(sdprefix, this.PartitionId))
                    {
                        renderer.SaveAs(pngPath, Pridavex.ServiceDesk.ImageType.GIF);
                    }
                }

                //see if any of the schema change happened. Schema change can be
                // 1) Priority, 2) SolutionType, 3)Severity, 4) Stage, 5)Status
                // These changes may/ require database changes. Hence we are forcing to change the Incidents refering to this particular change
                if (cxTarget.ContextContent("AdminGroup").Rows.Count > 0 || cxTarget.ContextContent("CustomFields").Rows.Count > 0 || cxTarget.ContextContent("SDPriority").Rows.Count > 0 || cxTarget.ContextContent("SDSolutionType").Rows.Count > 0 || cxTarget.ContextContent("SDSeverity").Rows.Count > 0 || cxTarget.ContextContent("SDStage").Rows.Count > 0 || cxTarget.ContextContent("SDStatus").Rows.Count > 0)
                {
                    Hermes.DataManager dmUpdateIncidents = this.DataManager;

                    dmUpdateIncidents.ClearParameterCache();
                    // The parameter collection is also cleared, because a cleared cache alone
                    // could still leave earlier parameters such as @ServiceDeskID in place.
                    dmUpdateIncidents.GetParameterCollection.Clear();

                    dmUpdateIncidents.AddParameter("@PartitionId", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionId);
                    dmUpdateIncidents.AddParameter("@ServiceDeskId", SqlDbType.Decimal, ParameterDirection.Input, 26, row.ID);

                    dmUpdateIncidents.ExecuteNonQuery("UPDATE kasadmin.SDIncident set PartitionId=@PartitionId WHERE PartitionId=@PartitionId AND OrgServDeskDefnFK=@ServiceDeskId", CommandType.Text);
                }
            }
            return 0;
        }

        private void CheckForDeletedForeignKey(dsOrgServDeskDefns.OrgServDeskDefnRow drServiceDesk, DataTable childTable, string incidentColumnName)
        {
            // GetChanges returns null when nothing was deleted, hence the null check; deleted rows
            // expose their ID only through the Original version.
            DataTable dtChild = childTable.GetChanges(DataRowState.Deleted);
            if (dtChild != null && dtChild.Rows.Count > 0)
            {
                Hermes.DataManager dm = this.DataManager;
                foreach (DataRow row in dtChild.Rows)
                {
                    var foreignKey = (Decimal)row["ID", DataRowVersion.Original];
                    var incidentValue = drServiceDesk[incidentColumnName];
                    // The desk's default is nulled only when it is a decimal equal to the deleted
                    // id; a DBNull value is left alone.
                    if (incidentValue is Decimal && foreignKey == (Decimal)incidentValue)
                    {
                        drServiceDesk[incidentColumnName] = DBNull.Value;
                    }

                    dm.ClearParameterCache();
                    dm.GetParameterCollection.Clear();
                    dm.AddParameter("@ServiceDeskID", SqlDbType.Decimal, ParameterDirection.Input, 26, drServiceDesk.ID);
                    dm.AddParameter("@foreignValue", SqlDbType.Decimal, ParameterDirection.Input, 26, foreignKey);
                    // The column name is put into the SQL text, so it must be one of the fixed
                    // names passed in by ExecutePhase2; only the values go in as parameters.
                    dm.ExecuteNonQuery(String.Format("UPDATE [kasadmin].[SDIncident] SET {0}=NULL WHERE orgServDeskDefnFK=@ServiceDeskID AND {0}=@foreignValue", incidentColumnName), CommandType.Text);
                }
            }
        }

        #endregion
    } // class txChgServDeskDefns

}

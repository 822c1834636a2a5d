/*
 * Marks each incident row in the context as read or unread for the user running the transaction.
 * Execute first checks the connection type and data manager, then lets the base class fill the
 * dataset, and finally walks every SDIncident row it loaded. For each row it records the editing
 * user and passes a read state derived from the row's MARKUNREADFLAG to UpdateReadFlag. All
 * changes are persisted by one context save at the end.
 */
using System;
using Hermes;
using System.Data;
using ServiceDesk.Common;

namespace Pridavex.Context.SDIncidents
{
    public class txMrkIncident : txIncidentBase
    {
        private const string FAILURE = "txMrkIncident Custom Transaction Engine failed";

        public txMrkIncident()
            : base()
        { }

        public txMrkIncident(decimal idEffective, decimal idPartition,
                        decimal idTransaction)
            : base(idEffective, idPartition, idTransaction)
        { }

        /// <summary>
        /// Calling this function! iterate throught rows and cells and signal modifications
        /// as an event to the context.
        /// </summary>
        /// <param name="txCustom"></param>
        /// <param name="cxTarget"></param>
        /// <returns></returns>
        public override int Execute(KTransactionBase txCustom, KContextDetailSet cxTarget)
        {
            Pridavex.AppFoundation.Common.SysLog.Assert(ServiceDeskLogs.SdCm, !txCustom.IsTxCustom || !txCustom.IsTxChange, "Expecting a custom 'mark' transaction!");

            // Only HDM connections are accepted, so any other type fails before the dataset is
            // touched.
            if (!ConnType.Equals(KContext.ConnectionTypes.HDM))
                throw new ArgumentException("Only ConnectionTypes.HDM supported!", ConnType.ToString());

            if (DataManager == null || ConnAsHdm == null)
                throw new ArgumentException("Missing Hermes DataManager and/or Connection!");
            
            // The base call loads the rows the loop below reads, and its return value is the
            // method's result.
            int result = base.Execute(txCustom, cxTarget);
            
            DataManager serviceDeskDataManager = DataManager;
            
            dsSDIncidents ds = (dsSDIncidents)cxTarget.ContextContents;
            DataTable dt = ds.SDIncident;
            decimal partitionId = PartitionId;
            CommonFunctions.LogDebug(partitionId, "txMrkIncident.Execute(txCustom, cxTarget) Rows: {0}", dt.Rows.Count);
            int iRow = 0;
            // With zero rows nothing is marked, but the context is still saved.
            foreach (DataRow incidentRow in dt.Rows)
            {
                dsSDIncidents.SDIncidentRow dr = (dsSDIncidents.SDIncidentRow)incidentRow;
                if (Pridavex.AppFoundation.Common.SysLog.IsDebugEnabled(ServiceDeskLogs.SdCm, partitionId))
                {
                    CommonFunctions.LogDebug(partitionId, " Modify Incident: {0}", KContextDataHelper.DumpDataRow(dr));
                }


                iRow++;
                incidentRow.BeginEdit();
                try
                {
                    // The editor key is looked up from the session user name in the PartnerUser
                    // content.
                    dr.editingpartnerUserFK = Dereference(cxTarget.ContextContent("PartnerUser"), UserName, PartitionId);
                    // For example, a flag of "y" upper-cases to "Y" and gives false, while a null
                    // or "N" flag gives true.
                    bool bNewUnread = (dr["MARKUNREADFLAG"].Equals(System.DBNull.Value) || !dr.markUnreadFLAG.ToUpper().Equals("Y"));
                    Pridavex.AppFoundation.Common.SysLog.Assert(ServiceDeskLogs.SdCm, dr.IseditingpartnerUserFKNull(), "IncidentEditor must be known");
                    if (!dr.IseditingpartnerUserFKNull())
                        UpdateReadFlag(cxTarget, dr, bNewUnread, dr.editingpartnerUserFK);
                }
                finally
                {
                    if (Pridavex.AppFoundation.Common.SysLog.IsDebugEnabled(ServiceDeskLogs.SdCm, partitionId))
                    {
                        CommonFunctions.LogDebug(partitionId, " Update Incident: {0}", KContextDataHelper.DumpDataRow(dr));
                    }

                    // EndEdit runs in finally, so the row's edit is closed even when
                    // UpdateReadFlag throws.
                    incidentRow.EndEdit();
                }

            }

            // One save commits the changes to all rows together.
            cxTarget.ContextSave();


            return result;
        }
    }
}

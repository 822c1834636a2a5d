/*
 * Handles the "unarchive" action by reloading the rows marked in the archived-ticket list without
 * paging, using the same user, session, partition and scope arguments as the list screen. It joins
 * the rows' ids into a comma-separated string and clears their archive flag in one update call.
 */
using System;

using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;
using Pridavex.Model.Interaction;

using ServiceDesk.Common.DataAccess.ArchivedTickets;


namespace ServiceDesk.Operations.ArchivedTickets.Dialogs
{
    public class UnarchiveDialogScreen : WindowlessControllerDialog
    {

        #region Handlers

        [InteractionControllerHandler("unarchive", default(KS_REQUEST_ACTION_CMD_TYPES))]
        private void HandleUnArchive()
        {
            try
            {
                // Same four checks as the list handler, so this query is built from the same user
                // arguments as the list.
                bool isSystemOutsider =
                    hermes.HermesHeader.ScopeID == 2m ||
                    hermes.HermesHeader.ScopeName.ToLower() == "system" ||
                    hermes.HermesHeader.RoleName.ToLower() == "master" ||
                    hermes.HermesHeader.RoleName.ToLower() == "system";

                DataObject records = ArchivedTicketsDataProvider.SelectArchivedTicketsNotPaged(MarkedObjects.Find("vbo_SDIncidents_ListArch"),
                    hermes.HermesHeader.PartnerUserId.ToDecimal(),
                    hermes.HermesHeader.AppSessionId, PartitionId, hermes.HermesHeader.ScopeID, isSystemOutsider);

                // Ids are joined with no leading comma, e.g. 12, 15 and 20 become "12,15,20".
                string ids = ""; string id;
                foreach (DataRecord rec in records.DataRecord)
                {
                    id = rec.FindValue("id", "");
                    ids += string.IsNullOrEmpty(ids) ? id : "," + id;
                }

                // Passing false clears the flag. When no rows are found, an empty id string is
                // passed.
                ArchivedTicketsDataProvider.UpdateArchiveFlag(PartitionId, ids, false);
            }
            catch (Exception Ex)
            {
                // Errors are reported instead of thrown.
                AddSystemError(Ex);
            }
        }
        
        #endregion
    }
}

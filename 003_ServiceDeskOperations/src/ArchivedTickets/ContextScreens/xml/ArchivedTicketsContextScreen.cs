/*
 * Sets the refresh period of the "TicketsGrid" grid from stored preferences when the page loads,
 * serves the archived-ticket list for "vbo_SDIncidents_ListArch", and supplies dropdown value
 * lists for that list's filter fields. The status, stage, priority, severity, category and
 * assignee lists each start with a translated "none" entry, then add values limited to the desk
 * read by getDeskChosen. If no desk is stored, only that entry remains. Fields with no handler of
 * their own fall to OnUnhandledConstrainedStringDataRequest, which looks up custom-field list
 * values for that desk and field. The desk is read again each time a list is built.
 */
using System;
using System.Collections.Generic;

using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;
using Pridavex.Model.Interaction;

using ServiceDesk.Common.DataAccess.Preferences;
using ServiceDesk.Common.DataAccess.ArchivedTickets;
using ServiceDesk.Common.DataAccess.Desks;
using ServiceDesk.Common.DataAccess.Categories;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.CustomFields;


namespace ServiceDesk.Operations.ArchivedTickets.ContextScreens.xml
{
    public class ArchivedTicketsContextScreen : ContextPage
    {
        protected override void XmlFile_Loaded()
        {
            base.XmlFile_Loaded();

            try
            {
                // Used when no preference record exists; it is also passed to FindValue as the
                // fallback for a missing "refreshInterval" key.
                int interval = CommonStrings.Default_RefreshInterval;
                DataRecord sdPreference = PreferencesDataProvider.GetSDPreferences(PartitionId, AdminId, hermes.HermesHeader.RoleName, hermes.HermesHeader.langId);
                // interval in minutes
                if (sdPreference != null)
                    interval = sdPreference.FindValue("refreshInterval", CommonStrings.Default_RefreshInterval);
                // If the grid is not found, its own reload interval stays unchanged; otherwise
                // minutes become seconds, e.g. 5 becomes 300.
                ViewGridContainer viewGrid = this.Controls.Find<ViewGridContainer>("TicketsGrid");
                if (viewGrid != null)
                    viewGrid.reloadInterval = interval * 60;
            }
            catch (Exception Ex)
            {
                // Failures in the preference lookup or the grid search are reported rather than
                // thrown, so the page still loads.
                AddSystemError(Ex);
            }
        }

        #region Handlers

        /// <summary>
        /// Builds the list page through the provider from the request plus the user, session,
        /// partition and scope taken from the header.
        /// </summary>
        [DataRequestHandler("vbo_SDIncidents_ListArch")]
        private DataObject ArchivedTicketsDataHandler(DataRequest value)
        {
            DataObject data = new DataObject();

            // True if any one of the four header checks holds; ToLower makes the name checks
            // case-insensitive, so a role of "Master" also matches.
            bool isSystemOutsider =
                hermes.HermesHeader.ScopeID == 2m ||
                hermes.HermesHeader.ScopeName.ToLower() == "system" ||
                hermes.HermesHeader.RoleName.ToLower() == "master" ||
                hermes.HermesHeader.RoleName.ToLower() == "system";
            data = ArchivedTicketsDataProvider.SelectArchivedTickets(value,
                hermes.HermesHeader.PartnerUserId.ToDecimal(),
                hermes.HermesHeader.AppSessionId, PartitionId, hermes.HermesHeader.ScopeID, isSystemOutsider
                );
            // Sets the result's name to the requested metaobject after the provider returns it.
            data.name = "vbo_SDIncidents_ListArch";

            return data;
        }

        #endregion

        #region ConstrainedStringDataHandlers

        [ConstrainedStringDataHandler("vbo_SDIncidents_ListArch", "servicedeskname")]
        private FieldValidValueCollection ServiceDeskNameFVV()
        {
            // Unlike the other filter lists, this one does not depend on the stored desk.
            FieldValidValueCollection fvvCol = DesksDataProvider.GetDesksFVV(PartitionId, SessionId, hermes.HermesHeader.ScopeID, 'N');
            return fvvCol;
        }

        [ConstrainedStringDataHandler("vbo_SDIncidents_ListArch", "status")]
        private FieldValidValueCollection StatusFVV()
        {
            FieldValidValueCollection FVVColl = new FieldValidValueCollection();

            FieldValidValue ddlItem = new FieldValidValue();
            // The leading entry has only a translated name, giving the user an option for no
            // value. Desk-specific values follow it.
            ddlItem.name = TranslateValue("-- No Status --");
            FVVColl.Add(ddlItem);

            FVVColl.AddRange(getFVVForFilters("SDStatus"));

            return FVVColl;
        }

        [ConstrainedStringDataHandler("vbo_SDIncidents_ListArch", "stage")]
        private FieldValidValueCollection StageFVV()
        {
            FieldValidValueCollection FVVColl = new FieldValidValueCollection();

            FieldValidValue ddlItem = new FieldValidValue();
            ddlItem.name = TranslateValue("-- No Stage --");
            FVVColl.Add(ddlItem);

            FVVColl.AddRange(getFVVForFilters("SDStage"));

            return FVVColl;
        }

        [ConstrainedStringDataHandler("vbo_SDIncidents_ListArch", "priority")]
        private FieldValidValueCollection PriorityFVV()
        {
            FieldValidValueCollection FVVColl = new FieldValidValueCollection();

            FieldValidValue ddlItem = new FieldValidValue();
            ddlItem.name = TranslateValue("-- No Priority --");
            FVVColl.Add(ddlItem);

            FVVColl.AddRange(getFVVForFilters("SDpriority"));

            return FVVColl;
        }

        [ConstrainedStringDataHandler("vbo_SDIncidents_ListArch", "severity")]
        private FieldValidValueCollection SeverityFVV()
        {
            FieldValidValueCollection FVVColl = new FieldValidValueCollection();

            FieldValidValue ddlItem = new FieldValidValue();
            ddlItem.name = TranslateValue("-- No Severity --");
            FVVColl.Add(ddlItem);

            FVVColl.AddRange(getFVVForFilters("SDSeverity"));

            return FVVColl;
        }

        [ConstrainedStringDataHandler("vbo_SDIncidents_ListArch", "category")]
        private FieldValidValueCollection CategoryFVV()
        {
            FieldValidValueCollection FVVColl = new FieldValidValueCollection();

            FieldValidValue ddlItem = new FieldValidValue();
            ddlItem.name = TranslateValue("-- No Category --");
            FVVColl.Add(ddlItem);

            FVVColl.AddRange(getFVVForFilters("SDCategory"));

            return FVVColl;
        }

        [ConstrainedStringDataHandler("vbo_SDIncidents_ListArch", "assigneename")]
        private FieldValidValueCollection AssigneeFVV()
        {
            FieldValidValueCollection FVVColl = new FieldValidValueCollection();

            FieldValidValue ddlItem = new FieldValidValue();
            ddlItem.name = TranslateValue("-- No Assignee --");
            FVVColl.Add(ddlItem);

            FVVColl.AddRange(getFVVForFilters("Assignee"));

            return FVVColl;
        }

        #endregion

        #region Auxiliary methods

        /// <summary>
        /// Only the desk is returned; the other three saved values are read and discarded. The
        /// values come from those saved for the RecentConsole page type.
        /// </summary>
        private string getDeskChosen()
        {
            string desk = "", showCompleted = "", fromDate = "", toDate = "";
            DesksDataProvider.GetLastFilterBarValues(
                AdminId, hermes.HermesHeader.agentGuid, PartitionId, ServiceDesk.ContextFilters.enums.PageTypes.RecentConsole, out desk, out showCompleted, out fromDate, out toDate
                );
            return desk;
        }

        protected override FieldValidValueCollection OnUnhandledConstrainedStringDataRequest(string metaobjectName, string fieldName)
        {
            FieldValidValueCollection FVVColl = new FieldValidValueCollection();

            // Requests for any other metaobject get an empty collection.
            if (metaobjectName.Equals("vbo_SDIncidents_ListArch"))
            {
                string desk = getDeskChosen();

                // For example, desk "HR" and field "region" give "HR||region||%"; an empty desk
                // gives "||region||%".
                string listname = desk + "||" + fieldName + "||" + "%";

                DataObject cflValues = CustomFieldsDataProvider.GetCustomFieldListValues(PartitionId, listname);
                string lv;
                foreach (DataRecord item in cflValues.DataRecord)
                {
                    lv = item.FindValue("listValue", string.Empty);
                    // Blank list values are skipped, and each remaining value serves as both
                    // arguments of the entry.
                    if (!string.IsNullOrEmpty(lv))
                        FVVColl.Add(new FieldValidValue(lv, lv));
                }
            }

            return FVVColl;
        }

        private FieldValidValueCollection getFVVForFilters(string tableName)
        {
            FieldValidValueCollection FVVCol = new FieldValidValueCollection();
            string desk = getDeskChosen();
            // With no stored desk the result stays empty, so each caller's list holds only its
            // leading "none" entry.
            if (!string.IsNullOrEmpty(desk))
            {
                // Categories and assignees have their own provider calls; any other table name
                // goes to the generic desk lookup unchanged.
                if (tableName == "SDCategory")
                    FVVCol = CategoriesDataProvider.GetCategoriesUsedInADesk(desk, PartitionId);
                else if (tableName == "Assignee")
                    FVVCol = DesksDataProvider.GetAssigneesByDesk(PartitionId, hermes.HermesHeader.ScopeID, desk);
                else
                    FVVCol = DesksDataProvider.GetFVVByDesk(tableName, desk, PartitionId);
            }

            return FVVCol;
        }

        #endregion
    }
}

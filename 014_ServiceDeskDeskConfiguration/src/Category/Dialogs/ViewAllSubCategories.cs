/*
 * Shows the category paths of a service desk, either for one marked standard category or for every
 * category of a marked desk, and lets them be exported. Dialog_Start picks the mode: with no
 * category marked it loads the whole desk and locks the view-all checkbox; otherwise it loads that
 * category. Both loaders put viewAllForDesk, chosenCategory, deskName and a "categoryInfo" data
 * object into RootDataRecord, and the checkbox handler reloads through the same two methods. The
 * export handler rebuilds the same query as a command from the request's own marked objects, drops
 * the ID and badge columns and writes the rows to a stored CSV document.
 */
using System;
using System.Collections.Generic;

using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;
using Pridavex.Model.Interaction;

using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Categories;
using Pridavex.AppFoundation;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.DeskConfiguration.Category.Dialogs
{
    public class ViewAllSubCategories : DialogPage
    {
        #region ctor
        public ViewAllSubCategories() : base()
        {
            // Screen layout loaded for this dialog, relative to the application's dialog folder.
            DialogFileName = @"ServiceDesk\DeskConfiguration\Category\Dialogs\xml\ViewAllSubCategoriesDialogScreen.xml";
        }
        #endregion

        protected override void Dialog_Start()
        {
            try
            {
                // An empty ID means no single standard category is marked, so the dialog falls
                // back to the desk marked in the desk list.
                string chosenCatID = CommonFunctions.GetIdFromMarkedObjectString(MarkedObjects.Find("vbo_OrgServDeskDefns_StdCategory"));
                if (string.IsNullOrEmpty(chosenCatID))
                {
                    string chosenDesk = CommonFunctions.GetIdFromMarkedObjectString(MarkedObjects.Find("vbo_OrgServDeskDefns_List"));

                    ViewCheckboxField viewAllForDiskControl = Controls.Find<ViewCheckboxField>("viewAllForDesk");
                    // The box is locked here because with no category marked the unchecked branch
                    // of HandleChangeViewAll would have no category ID to load.
                    viewAllForDiskControl.disabled = true;

                    getAllCategories(chosenDesk);
                }
                else
                    getSpecificCategories(chosenCatID);

                // Runs only after the record has been filled; if a loader throws, it is skipped
                // and the error is added to the dialog instead.
                base.Dialog_Start();
            }
            catch (Exception ex)
            {
                AddSystemError(ex);
            }
        }

        /// <summary>
        /// Looks up the category by its marked reference and shows its own paths, with the view-all
        /// flag set to "0" so the checkbox starts cleared; codeRef and deskName default to empty
        /// when missing.
        /// </summary>
        private void getSpecificCategories(string chosenCatID)
        {
            DataObject dataObject = new DataObject();

            RootDataRecord.Add("viewAllForDesk", "0");

            DataRecord catRecord = CategoriesDataProvider.GetCategoriesByRef(PartitionId, chosenCatID);
            RootDataRecord.Add("chosenCategory", catRecord.FindValue<string>("codeRef", ""));
            RootDataRecord.Add("deskName", catRecord.FindValue<string>("deskName", ""));
            // The path query takes the record's numeric id, not the marked reference string.
            dataObject = CategoriesDataProvider.GetCategoryAllPaths(catRecord.FindValue<decimal>("id"), PartitionId);

            // The name must be "categoryInfo" so the export handler's handler key and marked
            // object lookup match this data object.
            dataObject.name = "categoryInfo";
            RootDataRecord.Add(dataObject);
        }

        private void getAllCategories(string chosenDesk)
        {
            // Here the desk value itself is passed to the path query, and the same string is
            // stored as deskName.
            DataObject dataObject = CategoriesDataProvider.GetCategoryAllPaths(chosenDesk, PartitionId);

            RootDataRecord.Add("deskName", chosenDesk);
            RootDataRecord.Add("viewAllForDesk", "1");
            // The label shown in place of a category code is the translated word "All".
            RootDataRecord.Add("chosenCategory", this.TranslateValue("All"));

            dataObject.name = "categoryInfo";
            RootDataRecord.Add(dataObject);
        }

        #region InteractionControllerHandlerAttribute Handlers

        [InteractionControllerHandler("changeViewAll")]
        private void HandleChangeViewAll()
        {
            // The checkbox value arrives in the record: "1" means show the whole desk, any other
            // value reloads the marked category.
            if (RootDataRecord.FindValue<string>("viewAllForDesk") == "1")
            {
                // deskName is whatever the last loader stored, so after a category load it is that
                // category's deskName; it is empty if absent.
                string chosenDesk = RootDataRecord.FindValue<string>("deskName", string.Empty);
                getAllCategories(chosenDesk);
            }
            else
            {
                string chosenCatID = CommonFunctions.GetIdFromMarkedObjectString(MarkedObjects.Find("vbo_OrgServDeskDefns_StdCategory"));
                getSpecificCategories(chosenCatID);
            }

            // The dirty flag is cleared before asking the client to reinitialize, so reloading the
            // view does not prompt to save.
            surpressDontSaveBox();
            base.SetInteractionResponse(KS_RESPONSE_CODES.DATA_CHANGED_REINITIALIZE, true, true);
        }

        [DataExportRequestHandler("categoryInfo")]
        [RequestHandler("categoryInfo", typeof(DataExportRequest))]
        private void DataExportRequest(DataExportRequest dataExportRequest)
        {
            try
            {
                SelectCommand cmd;
                // Read from the export request rather than the dialog, so the export follows what
                // the request marks; an empty value selects the desk-wide query.
                string devDeskID = CommonFunctions.GetIdFromMarkedObjectString(dataExportRequest.MarkedObjects.Find("vbo_OrgServDeskDefns_StdCategory"));
                MarkedObject markedObjectCategory = dataExportRequest.MarkedObjects.Find("categoryInfo");
                if (string.IsNullOrEmpty(devDeskID))
                {
                    string chosenDesk = CommonFunctions.GetIdFromMarkedObjectString(dataExportRequest.MarkedObjects.Find("vbo_OrgServDeskDefns_List"));
                    cmd = CategoriesDataProvider.GetCategoryAllPathsCmd(markedObjectCategory, chosenDesk, this.PartitionId);
                } else
                {
                    DataRecord catRecord = CategoriesDataProvider.GetCategoriesByRef(PartitionId, devDeskID);
                    cmd = CategoriesDataProvider.GetCategoryAllPathsCmd(markedObjectCategory, catRecord.FindValue<decimal>("id"), this.PartitionId); 
                    
                }
                // The ID and _badgeId_ columns are removed from the requested fields before the
                // file is written.
                ExportFilter exportfilter = new ExportFilter(dataExportRequest, new HashSet<string> { "ID", "_badgeId_" });
                DataExportRequest dataExportRequest2 = exportfilter.RemoveExportFields();

                // The CSV is stored for the current admin and partition under the request's
                // document ID, and expires one day from now; the using block disposes it once
                // saved.
                using (StoredDocument doc = new StoredDocument("ServiceDesk", "Export Tickets.csv", false, base.AdminId.ToString(), base.AdminId.ToInt(), base.PartitionId, dataExportRequest2.documentId.ToGuid(), DateTime.Now.AddDays(1)))
                {
                    doc.SaveFile(cmd, dataExportRequest2);
                }
            }
            catch (Exception ex)
            {
                AddSystemError(ex);
            }
        }

        #endregion

        #region private methods

        private void surpressDontSaveBox()
        {
            // The response is cast, changed and assigned back; isDirtySpecified is set so the
            // false value is actually sent.
            Response response = (Response)Response;
            response.isDirty = false;
            response.isDirtySpecified = true;
            Response = response;
        }

        #endregion

        #region InteractionControllerHandlerAttribute overrides

        protected override void Dialog_Canceled()
        {
            // On cancel the parent is told to close this dialog before the base cancel handling
            // runs.
            base.SetInteractionResponse(KS_RESPONSE_CODES.CLOSEFROMPARENT, true, true);
            
            base.Dialog_Canceled();
        }
        #endregion

    }
}

/*
 * Wraps the view commands. GetSDViews returns the runnable views as a DataObject named "Views",
 * GetViewChosenFromFilter returns a single ref string, and a view's desk name comes from
 * ContextFiltersDataProvider.
 */
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;

using ServiceDesk.ContextFilters.DataAccess.ContextFilters;
using ServiceDesk.Common.DataAccess.SDViews.Commands;

namespace ServiceDesk.Common.DataAccess.SDViews
{
    public class SDViewsDataProvider
    {
        public static DataObject GetSDViews(decimal adminID, decimal partitionID, decimal roleID, string contextFilterType = "sbo_SDIncidents_List")
        {
            return DataHelper.ExecuteDataObject(new GetSDViews(adminID, partitionID, roleID, contextFilterType), "Views", CommonStrings.ApplicationName);
        }

        public static string GetViewChosenFromFilter(decimal adminID, decimal partitionID)
        {
            // Starts as an empty string, so when no record comes back, or the record has no ref,
            // the result is an empty string rather than null.
            string viewSelected = "";

            DataRecord view = DataHelper.ExecuteDataRecord(new GetViewChosenFromFilter(adminID, partitionID), CommonStrings.ApplicationName);

            if (view != null)
            {
                viewSelected = view.FindValue<string>("ref", "");
            }

            return viewSelected;
        }

        public static string GetViewsServiceDeskName(decimal viewId)
        {
            return ContextFiltersDataProvider.GetServiceDeskNameForView(viewId);
        }
    }
}

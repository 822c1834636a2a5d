/*
 * Supplies category data to a knowledge-base selection dialog that has no window. The framework
 * picks each handler by control name and request type. For the top list's default value, the desk
 * id comes from the "||SD=" marker in the private session when it is present; otherwise the
 * partition's knowledge-base desk is looked up, and that desk's root categories are loaded.
 * Expanding levels two to five loads the children of the first marked node. Unlike
 * SelectionDialog, this class never consults saved filter-bar values.
 */
using System;

using Hermes;
using Pridavex.AppFoundation.Presentation;
using System;
using Pridavex.Model;
using Pridavex.Model.Interaction;
using Hermes;
using Pridavex.AppFoundation;
using Pridavex.AppFoundation.DocumentEngine;
using ServiceDesk.Common.DataAccess.Desks;
using ServiceDesk.Common;

namespace MaintServDesk.IncidentEntry
{
    /// <summary>
    /// Only "cboCategory" is bound for the default value here, whereas SelectionDialog also answers
    /// "category".
    /// </summary>
    public class SelectionDialogKB : WindowlessControllerDialog
    {
        // Place data request member methods here.
        [DataRequestHandler("cboCategory", DataRequestType.OnDefaultValue)]
        private DataObject GetCategory1(DataRequest value)
        {
            // DeskId starts empty and is then set by exactly one of the three branches below.
            string DeskId = "";
            string title = "";
            if (!string.IsNullOrEmpty(hermes.HermesHeader.PrivateSession))
            {
                if (hermes.HermesHeader.PrivateSession.IndexOf("||SD=") > -1)
                {
                    // Takes the text after the last marker, so "x||SD=7||SD=9" yields "9". When
                    // the marker ends the string, the id stays empty and is passed on without any
                    // lookup.
                    DeskId = hermes.HermesHeader.PrivateSession.Substring(hermes.HermesHeader.PrivateSession.LastIndexOf("||SD=") + 5);
                }
                else
                {
                    DeskId = ServiceDesk.Common.DataAccess.Desks.DesksDataProvider.GetKBDeskRef(this.PartitionId);
                }
            }
            else
            {
                // When there is no private session the knowledge-base desk is looked up; a
                // session without the marker does the same.
                DeskId = ServiceDesk.Common.DataAccess.Desks.DesksDataProvider.GetKBDeskRef(this.PartitionId);
            }

            // The first filter value, or an empty string when none is given, narrows the root
            // categories by title.
            title = getSearchFilter(value.FilterSpecification);

            // The desk id chosen above scopes which categories are returned, together with the
            // partition.
            DataObject dataObjectResponse = ServiceDesk.Common.DataAccess.Categories.CategoriesDataProvider.GetCategories(this.PartitionId, DeskId, title);
            dataObjectResponse.name = "GetCategory1";
            return dataObjectResponse;
        }

        /// <summary>
        /// Levels two to five repeat one body and differ only in the control name and the response
        /// name, so keep them in step when changing any one.
        /// </summary>
        [DataRequestHandler("Category2", DataRequestType.OnItemExpanding)]
        private DataObject GetCategory2(DataRequest value)
        {
            DataObject dataObjectData = new DataObject();
            // Only the first marked node is expanded. With nothing marked, an empty object that
            // still carries the handler's name is returned.
            if (value.MarkedObjects.Count > 0)
            {
                // The id parsed from the marked-object string selects whose child categories are
                // fetched in this partition.
                string CategoryId = ServiceDesk.Common.CommonFunctions.GetIdFromMarkedObjectString(value.MarkedObjects[0]);
                string title = getSearchFilter(value.FilterSpecification);
                dataObjectData = ServiceDesk.Common.DataAccess.Categories.CategoriesDataProvider.GetCategoriesChild(this.PartitionId, CategoryId, title);
                dataObjectData.name = "GetCategory2";
                return dataObjectData;
            }
            else
            {
                dataObjectData.name = "GetCategory2";
                return dataObjectData;
            }
        }

        [DataRequestHandler("Category3", DataRequestType.OnItemExpanding)]
        private DataObject GetCategory3(DataRequest value)
        {
            DataObject dataObjectData = new DataObject();
            if (value.MarkedObjects.Count > 0)
            {
                string CategoryId = ServiceDesk.Common.CommonFunctions.GetIdFromMarkedObjectString(value.MarkedObjects[0]);
                string title = getSearchFilter(value.FilterSpecification);
                dataObjectData = ServiceDesk.Common.DataAccess.Categories.CategoriesDataProvider.GetCategoriesChild(this.PartitionId, CategoryId, title);
                dataObjectData.name = "GetCategory3";
                return dataObjectData;
            }
            else
            {
                dataObjectData.name = "GetCategory3";
                return dataObjectData;
            }
        }

        [DataRequestHandler("Category4", DataRequestType.OnItemExpanding)]
        private DataObject GetCategory4(DataRequest value)
        {
            DataObject dataObjectData = new DataObject();
            if (value.MarkedObjects.Count > 0)
            {
                string CategoryId = ServiceDesk.Common.CommonFunctions.GetIdFromMarkedObjectString(value.MarkedObjects[0]);
                string title = getSearchFilter(value.FilterSpecification);
                dataObjectData = ServiceDesk.Common.DataAccess.Categories.CategoriesDataProvider.GetCategoriesChild(this.PartitionId, CategoryId, title);
                dataObjectData.name = "GetCategory4";
                return dataObjectData;
            }
            else
            {
                dataObjectData.name = "GetCategory4";
                return dataObjectData;
            }
        }

        [DataRequestHandler("Category5", DataRequestType.OnItemExpanding)]
        private DataObject GetCategory5(DataRequest value)
        {
            DataObject dataObjectData = new DataObject();
            if (value.MarkedObjects.Count > 0)
            {
                string CategoryId = ServiceDesk.Common.CommonFunctions.GetIdFromMarkedObjectString(value.MarkedObjects[0]);
                string title = getSearchFilter(value.FilterSpecification);
                dataObjectData = ServiceDesk.Common.DataAccess.Categories.CategoriesDataProvider.GetCategoriesChild(this.PartitionId, CategoryId, title);
                dataObjectData.name = "GetCategory5";
                return dataObjectData;
            }
            else
            {
                dataObjectData.name = "GetCategory5";
                return dataObjectData;
            }
        }

        /// <summary>
        /// Returns the first value of the first filter specification, or an empty string when the
        /// collection is empty. Any later specifications or values are ignored.
        /// </summary>
        private string getSearchFilter(FilterSpecificationCollection filterSpec)
        {
            string filter = "";
            if (filterSpec.Count > 0)
            {
                filter = filterSpec[0].Value[0];
            }
            return filter;
        }
    }
}

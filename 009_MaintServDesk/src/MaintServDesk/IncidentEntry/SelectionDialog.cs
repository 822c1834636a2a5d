/*
 * Supplies category data to a dialog that has no window of its own. The framework picks each
 * handler by control name and request type. The default-value request for the top category list
 * first chooses a category definition: it looks for a marker in the private session and otherwise
 * uses the agent's saved filter-bar values for the incident edit page. It then loads that
 * definition's root categories. Expanding a node at levels two to five loads the children of the
 * first marked item. Each handler narrows results by the first filter value and names the response
 * after itself.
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
using System.Linq;
using ServiceDesk.Common.DataAccess.Desks;

namespace MaintServDesk.IncidentEntry
{
    /// <summary>
    /// Handler methods are private and are reached only through their DataRequestHandler
    /// attributes, so renaming a method does not unhook it, but changing an attribute string does.
    /// </summary>
    public class SelectionDialog : WindowlessControllerDialog
    {
        // Place data request member methods here.
        [DataRequestHandler("cboCategory", DataRequestType.OnDefaultValue)]
        [DataRequestHandler("category", DataRequestType.OnDefaultValue)]
        private DataObject GetCategory1(DataRequest value)
        {
            // All locals start empty so that the provider calls below always receive strings, even
            // when no source supplies a value.
            string categoryDefID = "";
            string orgID = "";
            string ticketTypeID = "";
            string title = "";
            string param1 = "";

            // It might come from a Wizard with a Previous ID click.
            if (!string.IsNullOrEmpty(hermes.HermesHeader.PrivateSession) && hermes.HermesHeader.PrivateSession.IndexOf("||SD=") > -1)
            {
                // The id is everything after the last "||SD=" marker, and the offset 5 skips the
                // marker itself. For a session of "abc||SD=42" the marker starts at index 3, so
                // the substring begins at 8 and yields "42".
                categoryDefID = hermes.HermesHeader.PrivateSession.Substring(hermes.HermesHeader.PrivateSession.LastIndexOf("||SD=") + 5);
            }

            // This branch covers both a session without the marker and a marker with nothing after
            // it, since either leaves the id empty. The saved filter-bar selection for the
            // incident edit page then supplies the definition.
            if (string.IsNullOrEmpty(categoryDefID))
            {
                ServiceDesk.Common.DataAccess.Desks.DesksDataProvider.GetLastFilterBarValues(this.AdminId, hermes.HermesHeader.agentGuid, this.PartitionId, ServiceDesk.ContextFilters.enums.PageTypes.EditIncident, out categoryDefID, out orgID, out ticketTypeID, out param1);
                
            }

            // An empty title is passed on when the request carries no filter specification.
            title = getSearchFilter(value.FilterSpecification);

            DataObject dataObjectResponse = ServiceDesk.Common.DataAccess.Categories.CategoriesDataProvider.GetCategories(this.PartitionId, categoryDefID, title);
            // The name is set after the provider call, so it replaces whatever name the provider
            // gave the object.
            dataObjectResponse.name = "GetCategory1";
            return dataObjectResponse;
        }

        /// <summary>
        /// Levels two to five share the same body and differ only in the control they answer and
        /// the name stamped on the result, so a change to one usually belongs in all four.
        /// </summary>
        [DataRequestHandler("Category2", DataRequestType.OnItemExpanding)]
        private DataObject GetCategory2(DataRequest value)
        {
            DataObject dataObjectData = new DataObject();
            // Only the first marked item is used, as the node being expanded. With none marked, an
            // empty but named object is returned so that the control still gets a reply.
            if (value.MarkedObjects.Count > 0)
            {
                // The marked-object string is reduced to a category id, whose children are then
                // fetched within the current partition.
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
        /// Reads the first value of the first filter specification. Further specifications and
        /// values are ignored, and an empty collection yields an empty string.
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

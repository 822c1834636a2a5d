/*
 * Builds the "All Incidents" search page: at load time it fills the view drop-down, picks the
 * current view and adjusts which fields can be filtered. It then serves the grid's data and the
 * value lists of its drop-downs. The filter bar values stored for this agent (desk, view,
 * clear-view name, filter text) are read through DesksDataProvider and written back through
 * CommonDataProvider.SaveAdminFilterInstance on both page load and each grid request. As a result,
 * the last choices carry over between visits. Drop-down lists depend on the desk stored for the
 * Tickets page, so an empty desk there gives each list only its leading placeholder entry.
 */
using System;
using Pridavex.AppFoundation.Presentation;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;

using System.Collections.Generic;
using System.Xml.Serialization;

using ServiceDesk.Common.DataAccess.CustomFields;
using ServiceDesk.Common.DataAccess.Desks;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Tickets;
using ServiceDesk.Common.DataAccess.Common;
using ServiceDesk.Common.DataAccess.Preferences;
using ServiceDesk.Common.DataAccess.SDViews;
using ServiceDesk.Common.DataAccess.Categories;
using ServiceDesk.ContextFilters.DataAccess.ContextFilters;
using ServiceDesk.ContextFilters.enums;



namespace ServiceDesk.Operations.SearchAll.ContextScreens
{

    /// <summary>
    /// Page controller bound to the "SearchIncidents" meta object; the framework calls
    /// XmlFile_Loaded while building the page and routes data requests to the attributed handlers
    /// below.
    /// </summary>
    public class SearchAllContextScreen : Pridavex.AppFoundation.Presentation.ContextPage
    {
        /// <summary>
        /// Page key under which this screen's filter bar values are loaded and saved; getDeskChosen
        /// reads the Tickets page's values instead.
        /// </summary>
        private static PageTypes PAGE_TYPE = PageTypes.AllIncidents;


        /*-----------------------------------------------------------------
        Called when a ContextPage is being constructed by the server.
        Here, the page schema is adjusted according to conditions that are
        checked at runtime.
        */
        protected override void XmlFile_Loaded()
        {
            base.XmlFile_Loaded();
                                    
            /*
                based on the filter bar settings we are supposed to modify the view schema at runtime
             */
            try
            {

                // The filterName in this request, when present, wins over the stored view for both
                // the drop-down selection and the view filter below.
                var viewRequest = this.GetRequest<ViewRequest>();
             
                #region have to get the filter bar setting and build the view schema accordingly
                // The cast assumes the schema contains a "SearchIncidents" meta object; if it does
                // not, the exception is caught at the bottom and reported.
                MetaObjectType seachIncidents = (MetaObjectType)this.MetaObjects.Find("SearchIncidents");

                //first add the no view
                if (seachIncidents.FilterView.Count == 0)
                {
                    // The list is filled only while empty, so loading the page again does not
                    // duplicate entries; "0" is the value that stands for no view throughout this
                    // class.
                    seachIncidents.FilterView.Add(new FilterView()
                    {
                        name = TranslateValue("-- No View --"),
                        value = "0"
                    });
                    //get the view names and create enums for each one of them
                    Pridavex.Model.Interaction.DataObject ds = SDViewsDataProvider.GetSDViews(AdminId, PartitionId, hermes.HermesHeader.RoleID, "SearchIncidents");
                    // Each view record supplies its "ref" as the shown name and its "ID" as the
                    // value, so a selected view's value is a numeric ID string.
                    foreach (Pridavex.Model.Interaction.DataRecord dr in ds.DataRecord)
                    {
                        seachIncidents.FilterView.Add(new FilterView()
                        {
                            name = dr.FindValue<string>("ref"),
                            value = dr.FindValue<string>("ID")
                        });

                    }
                }

                // These are filled by GetLastFilterBarValues; only viewname is used here, the rest
                // are required out arguments.
                var deskname = string.Empty;
                var viewname = string.Empty;
                string strclearviewname = "";
                string filtertext = "";

                //get the last inf used  and use that to build the page  
                DesksDataProvider.GetLastFilterBarValues(AdminId,
                                                         hermes.HermesHeader.agentGuid,
                                                         PartitionId,
                                                         PAGE_TYPE,
                                                         out deskname,
                                                         out viewname,
                                                         out strclearviewname,
                                                         out filtertext);

                #region 5.8.3 update context filter
                // Selection precedence: request filterName, then the stored view, then "0".
                // Example: no filterName and stored view "12" selects "12"; both empty selects
                // "0".
                if (String.IsNullOrEmpty(viewRequest.filterName))
                {
                    if (string.IsNullOrEmpty(viewname))
                        seachIncidents.currentFilterSelection = "0";
                    else
                        seachIncidents.currentFilterSelection = viewname;
                }
                else
                {
                    seachIncidents.currentFilterSelection = viewRequest.filterName;
                }

                // Context Filters
                // the view in the request is used, otherwise the last selected view
                string selectedView = string.IsNullOrEmpty(viewRequest.filterName) ? viewname : viewRequest.filterName;

                FilterSpecificationCollection filterSpecCollection = new FilterSpecificationCollection();

                #region xml filter for view
                // Unlike currentFilterSelection, selectedView can be empty; both empty and "0"
                // skip the view filter lookup.
                if (!string.IsNullOrEmpty(selectedView) && selectedView != "0")
                {
                    decimal viewId;
                    // The return value is ignored, so a value that is not numeric leaves viewId at
                    // 0.
                    decimal.TryParse(selectedView, out viewId);

                    // Get a dictionary of filter information containing masks and values.
                    var dictContextFilter = new Dictionary<string, string>();
                    // Keys are field names and values are their settings for the chosen view.
                    ContextFiltersDataProvider.GetViewFilter(viewId, out dictContextFilter);

                    //update context filter fields 

                    foreach (KeyValuePair<string, string> filter in dictContextFilter)
                    {
                        // Only entries whose value is "disabled" in any letter case are acted on;
                        // every other value leaves the field as the schema defined it.
                        if (filter.Value.ToLower().Equals("disabled"))
                        {
                            // The switch compares the lower-cased key, but the Find calls use the
                            // key as stored, so a key "PolicyRef" matches the "policyref" case and
                            // looks up the field "PolicyRef".
                            switch (filter.Key.ToLower())
                            {
                                //Enumeration and ConstrainedStringField Fields
                                case "status":
                                case "priority":
                                case "severity":
                                case "category":
                                case "policyref":
                                case "stage":
                                case "assignee":

                                    // The null check skips keys whose field is absent from the
                                    // meta object or is a different field type.
                                    if (seachIncidents.Find<Pridavex.Model.Interaction.ConstrainedStringField>(filter.Key) != null)
                                        seachIncidents.Find<Pridavex.Model.Interaction.ConstrainedStringField>(filter.Key).filterable = Pridavex.Model.Interaction.FilterChoice.available;

                                    break;
                                // Free-text fields are looked up as StringField rather than
                                // ConstrainedStringField, since Find is typed.
                                case "orgname":
                                case "staffid":
                                case "submittername":
                                case "owner":
                                    if (seachIncidents.Find<Pridavex.Model.Interaction.StringField>(filter.Key) != null)
                                        seachIncidents.Find<Pridavex.Model.Interaction.StringField>(filter.Key).filterable = Pridavex.Model.Interaction.FilterChoice.available;

                                    break;
                            }
                        }
                    }

                }
                #endregion

                #endregion

                #endregion


                #region get the refreshinterval and update the page refresh interval
                // The default applies when there are no stored preferences or the record lacks
                // "refreshInterval".
                var refreshInterval = CommonStrings.Default_RefreshInterval;
                Pridavex.Model.Interaction.DataRecord dr1 = PreferencesDataProvider.GetSDPreferences(PartitionId, AdminId, hermes.HermesHeader.RoleName,
                                                                                  hermes.HermesHeader.langId);
                if (dr1 != null)
                {
                    refreshInterval = dr1.FindValue<int>("refreshInterval", CommonStrings.Default_RefreshInterval);
                }
                var refreshGrid = this.Controls.Find<ViewGridContainer>("TicketsGrid");
                // The stored interval is multiplied by 60 before it reaches the grid, so a
                // preference of 5 gives a reloadInterval of 300.
                if (refreshGrid != null) refreshGrid.reloadInterval = refreshInterval * 60;
                
                // Records the view chosen at load time with an empty desk name and no search text,
                // so a later grid request reads this view back.
                CommonDataProvider.SaveAdminFilterInstance(AdminId, hermes.HermesHeader.agentGuid, PartitionId, PAGE_TYPE, "", selectedView, null);
                #endregion

            }
            catch (Exception ex)
            {
                // Errors are reported to the page instead of thrown, so any changes made before
                // the failure stay in the schema.
                AddSystemError(ex);
            }
        }

        /*-----------------------------------------------------------------
        Data Handlers bound to user interaction with a DataControl.
        When any DataControl makes a request for data, this method is called 
        to supply data for that DataControl.
         
        -----------Data Operations Grid----------------
        Gets filtered ops tickets data depending on the request
        this is fired every time when Prev,Next,PageNumber buttons are pressed
        on ops grid. ie:with latest filter values, this will be fired
        */

        [Pridavex.AppFoundation.Presentation.DataRequestHandler("SearchIncidents", Pridavex.AppFoundation.Presentation.DataRequestType.Update)]
        private Pridavex.Model.Interaction.DataObject SearchAllDataHandler(DataRequest request)
        {
            #region get user values and build query
            // A missing search element becomes an empty string, and surrounding spaces are removed
            // before it is saved and used in the query.
            string _searchEle = request.searchElement == null ? "" : request.searchElement.Trim();


            var strDefaultDeskName = "";
            var viewname = "";
            string strclearviewname = "";
            string filtertext = "";

            // The stored desk and view are read again on each grid request, so the query follows
            // the last saved filter bar state, not values carried from page load; the desk then
            // limits the assignee pools added to the request's filter specification.
            DesksDataProvider.GetLastFilterBarValues(AdminId,
                                                     hermes.HermesHeader.agentGuid,
                                                     PartitionId,
                                                     PAGE_TYPE,
                                                     out strDefaultDeskName,
                                                     out viewname,
                                                     out strclearviewname,
                                                     out filtertext);

            // 5.8.3 Context Filter
            // ADDS ASSIGNEE's FILTER FOR MY ASSIGNEE POOLS
            request.FilterSpecification = ContextFiltersDataProvider.AddAssigneePoolsToFilterSpecificationCollection(request.FilterSpecification, PartitionId, strDefaultDeskName);
            #endregion 

            

            #region save information
            // Saves the desk, view and trimmed search text before querying, so the next request or
            // page load starts from them.
            CommonDataProvider.SaveAdminFilterInstance(AdminId, hermes.HermesHeader.agentGuid, PartitionId, PAGE_TYPE, strDefaultDeskName, viewname, _searchEle);
            #endregion

            // An empty view becomes "0" so that ToDecimal below receives a numeric string meaning
            // no view.
            viewname = string.IsNullOrEmpty(viewname) ? "0" : viewname;
            DataObject _dataObject = null;

            string roleName = hermes.HermesHeader.RoleName;

            // The request, including its filter specification with the assignee pools, is passed
            // whole; the scope name is lower-cased before use.
            _dataObject = TicketsDataProvider.GetTicketGrid(request, "",
                                   PartitionId,
                                   AdminId,
                                   hermes.HermesHeader.ScopeID,
                                   hermes.HermesHeader.ScopeName.ToLower(),
                                   hermes.HermesHeader.RoleID,
                                   hermes.HermesHeader.PartnerUserId,
                                   0,
                                   viewname.ToDecimal(),
                                    _searchEle,
                                   0,
                                   roleName,
                                   hermes.HermesHeader.AppSessionId, true, hermes.HermesHeader.RoleName, true, false);

            // The ID of the incident currently marked in the grid, if any, is taken from the
            // request's marked objects.
            var idOfSelectedIncident = CommonFunctions.GetIdFromMarkedObjectString(request.MarkedObjects.Find("SearchIncidents"));

            #region Managing the selection in case there is a record that was marked.
            //managing the selection in case there is a record that was marked
            if (!string.IsNullOrEmpty(idOfSelectedIncident))
            {
                DataRecord selectedTickRecord = _dataObject.FindDataRecord("IncidentRef", idOfSelectedIncident);

                // When the marked incident is not among the returned records, the marking is
                // cleared so the grid does not keep a selection it no longer shows.
                if (selectedTickRecord == null)
                {
                    _dataObject.clearMarkedObject = true;
                }


            }
            #endregion

            // The returned data object is named after the meta object it fills.
            _dataObject.name = "SearchIncidents";

            return _dataObject;

        }

#region Service Desk Name
        [Pridavex.AppFoundation.Presentation.ConstrainedStringDataHandler("SearchIncidents", "servicedeskname", ConstrainedStringDataEventType.Update)]
        private Pridavex.Model.Interaction.FieldValidValueCollection ServiceDeskNameFVV()
        {
            // Desk choices come from the data provider for this partition, session and scope; the
            // 'Y' flag is passed through unchanged.
            Pridavex.Model.Interaction.FieldValidValueCollection fvvCol = DesksDataProvider.GetDesksFVV(PartitionId, SessionId, hermes.HermesHeader.ScopeID, 'Y');

            return fvvCol;
        } 
        #endregion

#region status
        /// <summary>
        /// Each of these value-list handlers returns a placeholder entry first, then the values for
        /// the desk found by getDeskChosen.
        /// </summary>
        [Pridavex.AppFoundation.Presentation.ConstrainedStringDataHandler("SearchIncidents", "status", ConstrainedStringDataEventType.Update)]
        private Pridavex.Model.Interaction.FieldValidValueCollection StatusFVV()
        {
            Pridavex.Model.Interaction.FieldValidValueCollection fvv = new Pridavex.Model.Interaction.FieldValidValueCollection();
            Pridavex.Model.Interaction.FieldValidValue fieldValObj = new Pridavex.Model.Interaction.FieldValidValue();
            // The placeholder gets only a translated name and no value, so it always appears
            // first, even when the desk lookup gives nothing.
            fieldValObj.name = TranslateValue("-- No Status --");
            fvv.Add(fieldValObj);

            // "SDStatus" reaches the generic GetFVVByDesk branch of getFVVForFilters.
            fvv.AddRange(getFVVForFilters("SDStatus"));

            return fvv;
        } 
        #endregion

#region stage
        /// <summary>
        /// Same pattern as StatusFVV, reading the "SDStage" values.
        /// </summary>
        [Pridavex.AppFoundation.Presentation.ConstrainedStringDataHandler("SearchIncidents", "stage", ConstrainedStringDataEventType.Update)]
        private Pridavex.Model.Interaction.FieldValidValueCollection StageFVV()
        {
            Pridavex.Model.Interaction.FieldValidValueCollection fvv = new Pridavex.Model.Interaction.FieldValidValueCollection();
            Pridavex.Model.Interaction.FieldValidValue fieldValObj = new Pridavex.Model.Interaction.FieldValidValue();

            fieldValObj.name = TranslateValue("-- No Stage --");
            fvv.Add(fieldValObj);

            fvv.AddRange(getFVVForFilters("SDStage"));

            return fvv;
        } 
        #endregion

#region priority
        /// <summary>
        /// Same pattern, reading "SDpriority"; getFVVForFilters matches table names exactly, so
        /// this spelling only matters to the data provider.
        /// </summary>
        [Pridavex.AppFoundation.Presentation.ConstrainedStringDataHandler("SearchIncidents", "priority", ConstrainedStringDataEventType.Update)]
        private Pridavex.Model.Interaction.FieldValidValueCollection PriorityFVV()
        {
            Pridavex.Model.Interaction.FieldValidValueCollection fvv = new Pridavex.Model.Interaction.FieldValidValueCollection();
            Pridavex.Model.Interaction.FieldValidValue fieldValObj = new Pridavex.Model.Interaction.FieldValidValue();

            fieldValObj.name = TranslateValue("-- No Priority --");
            fvv.Add(fieldValObj);

            fvv.AddRange(getFVVForFilters("SDpriority"));

            return fvv;
        } 
        #endregion

#region policy
        /// <summary>
        /// Fills the "policyRef" field, which the view filter code above reaches as the lower-cased
        /// key "policyref".
        /// </summary>
        [Pridavex.AppFoundation.Presentation.ConstrainedStringDataHandler("SearchIncidents", "policyRef", ConstrainedStringDataEventType.Update)]
        private Pridavex.Model.Interaction.FieldValidValueCollection PolicyFVV()
        {
            Pridavex.Model.Interaction.FieldValidValueCollection fvv = new Pridavex.Model.Interaction.FieldValidValueCollection();
            Pridavex.Model.Interaction.FieldValidValue fieldValObj = new Pridavex.Model.Interaction.FieldValidValue();

            fieldValObj.name = TranslateValue("-- No Policy --");
            fvv.Add(fieldValObj);

            fvv.AddRange(getFVVForFilters("SDPolicy"));

            return fvv;
        } 
        #endregion

#region severity
        /// <summary>
        /// Same pattern, reading "SDSeverity" through the generic branch.
        /// </summary>
        [Pridavex.AppFoundation.Presentation.ConstrainedStringDataHandler("SearchIncidents", "severity", ConstrainedStringDataEventType.Update)]
        private Pridavex.Model.Interaction.FieldValidValueCollection SeverityFVV()
        {
            Pridavex.Model.Interaction.FieldValidValueCollection fvv = new Pridavex.Model.Interaction.FieldValidValueCollection();
            Pridavex.Model.Interaction.FieldValidValue fieldValObj = new Pridavex.Model.Interaction.FieldValidValue();

            fieldValObj.name = TranslateValue("-- No Severity --");
            fvv.Add(fieldValObj);

            fvv.AddRange(getFVVForFilters("SDSeverity"));

            return fvv;
        } 
        #endregion

#region category
        /// <summary>
        /// "SDCategory" is the one table name sent to CategoriesDataProvider instead of the generic
        /// desk lookup.
        /// </summary>
        [Pridavex.AppFoundation.Presentation.ConstrainedStringDataHandler("SearchIncidents", "category", ConstrainedStringDataEventType.Update)]
        private Pridavex.Model.Interaction.FieldValidValueCollection CategoryFVV()
        {
            Pridavex.Model.Interaction.FieldValidValueCollection fvv = new Pridavex.Model.Interaction.FieldValidValueCollection();
            Pridavex.Model.Interaction.FieldValidValue fieldValObj = new Pridavex.Model.Interaction.FieldValidValue();

            fieldValObj.name = TranslateValue("-- No Category --");
            fvv.Add(fieldValObj);

            fvv.AddRange(getFVVForFilters("SDCategory"));

            return fvv;
        } 
        #endregion

#region resolution
        [Pridavex.AppFoundation.Presentation.ConstrainedStringDataHandler("SearchIncidents", "resolution", ConstrainedStringDataEventType.Update)]
        private Pridavex.Model.Interaction.FieldValidValueCollection ResolutionFVV()
        {
            Pridavex.Model.Interaction.FieldValidValueCollection fvv = new Pridavex.Model.Interaction.FieldValidValueCollection();
            Pridavex.Model.Interaction.FieldValidValue fieldValObj = new Pridavex.Model.Interaction.FieldValidValue();

            fieldValObj.name = TranslateValue("-- No Resolution --");
            fvv.Add(fieldValObj);

            // The resolution field reads its values from "SDSolutionType".
            fvv.AddRange(getFVVForFilters("SDSolutionType"));

            return fvv;
        } 
        #endregion

#region assignee
        /// <summary>
        /// "Assignee" is not a table name here; getFVVForFilters sends it to GetAssigneesByDesk for
        /// the chosen desk.
        /// </summary>
        [Pridavex.AppFoundation.Presentation.ConstrainedStringDataHandler("SearchIncidents", "assignee", ConstrainedStringDataEventType.Update)]
        private Pridavex.Model.Interaction.FieldValidValueCollection AssigneeFVV()
        {
            Pridavex.Model.Interaction.FieldValidValueCollection fvv = new Pridavex.Model.Interaction.FieldValidValueCollection();
            Pridavex.Model.Interaction.FieldValidValue fieldValObj = new Pridavex.Model.Interaction.FieldValidValue();

            fieldValObj.name = TranslateValue("-- No Assignee --");
            fvv.Add(fieldValObj);

            fvv.AddRange(getFVVForFilters("Assignee"));

            return fvv;
        } 
        #endregion

        #region Desk Chosen
        private string getDeskChosen()
        {
            //Note: First we will get the desk chosen from the database and store it in a string.
            var strDefaultDeskName = "";
            var viewname = "";
            var filtertextNA = "";
            string strclearviewname = "";
            // Reads the filter bar state of PageTypes.Tickets, not PAGE_TYPE, and returns only the
            // desk name; the other outputs are required out arguments.
            DesksDataProvider.GetLastFilterBarValues(AdminId, hermes.HermesHeader.agentGuid, PartitionId, PageTypes.Tickets, out strDefaultDeskName, out viewname, out strclearviewname, out filtertextNA);

            return strDefaultDeskName;
        }
        #endregion


        /// <summary>
        /// Called by the framework for constrained fields that have no attributed handler; here
        /// these are treated as custom fields of the chosen desk.
        /// </summary>
        protected override Pridavex.Model.Interaction.FieldValidValueCollection OnUnhandledConstrainedStringDataRequest(string metaobjectName, string fieldName)
        {
            Pridavex.Model.Interaction.FieldValidValueCollection collection = new Pridavex.Model.Interaction.FieldValidValueCollection();

            // Other meta objects get an empty collection.
            if (metaobjectName.Equals("SearchIncidents"))
            {
                string strDesk = getDeskChosen();
                // Builds the pattern handed to the custom field lookup, e.g. desk "IT" and field
                // "Region" give "IT||Region||%"; with no desk chosen it starts with "||".
                string filterString = strDesk + "||" + fieldName + "||%";
                Pridavex.Model.Interaction.DataObject customFieldDO = CustomFieldsDataProvider.GetCustomFieldListValues(PartitionId, filterString);
                foreach (Pridavex.Model.Interaction.DataRecord dr in customFieldDO.DataRecord)
                {
                    // A missing "listValue" reads as empty and is skipped, so no blank entries
                    // reach the drop-down.
                    string listVal = dr.FindValue<string>("listValue", string.Empty);

                    if (!string.IsNullOrEmpty(listVal))
                    {
                        // The list value is used as both the shown name and the stored value.
                        collection.Add(new Pridavex.Model.Interaction.FieldValidValue(listVal, listVal));
                    }
                }
            }


            return collection;
        }

        //get fvv's for the filter dropdowns of the desk chosen
        private Pridavex.Model.Interaction.FieldValidValueCollection getFVVForFilters(string tableName)
        {
            // Stays empty when no desk is chosen, so callers then return only their placeholder
            // entry.
            Pridavex.Model.Interaction.FieldValidValueCollection collection = new Pridavex.Model.Interaction.FieldValidValueCollection();

            string strDesk = getDeskChosen();
            if (!string.IsNullOrEmpty(strDesk))
            {
                //Then we get the ValidVAlues collection for the Dropdown after passing the desk ID as argument.
                if (tableName == "SDCategory")
                {
                    // Categories are looked up by desk and partition only; the other branches pass
                    // the partition first.
                    collection = CategoriesDataProvider.GetCategoriesUsedInADesk(strDesk, PartitionId);
                }
                else if (tableName == "Assignee")
                {
                    // Assignees for the desk are also limited by the scope ID from the header.
                    collection = DesksDataProvider.GetAssigneesByDesk(PartitionId, hermes.HermesHeader.ScopeID, strDesk);
                }
                else
                {
                    //Database specific procedure since it deals with the UID and the Tref (unlike CAT. which deals only UID)
                    collection = DesksDataProvider.GetFVVByDesk(tableName, strDesk, PartitionId);
                }
            }

            return collection;
        }
    }
}

/*
 * Resolves which service desk and saved view the knowledge base list shows, builds its filters,
 * and serves its grid rows, record detail, notes, CSV export and dropdown values. XmlFile_Loading
 * fills _serviceDeskChosen and _viewChosenID from the request, from the stored filter-bar values,
 * or from the default desk the scope can access. XmlFile_Loaded reads those two fields to fill the
 * view dropdown, build the filter specification and save them as the admin filter instance. The
 * data handlers do not read the fields. They re-read the stored filter-bar values through
 * GetLastFilterBarValues, so they see whatever desk and view XmlFile_Loaded or the grid handler
 * last saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pridavex.AppFoundation.Common; 
using Pridavex.AppFoundation.Data;
using Pridavex.AppFoundation.Presentation;
using Pridavex.Model.Interaction;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Common;
using ServiceDesk.Common.DataAccess.CustomFields;
using ServiceDesk.Common.DataAccess.Desks;
using ServiceDesk.Common.DataAccess.Notes;
using ServiceDesk.Common.DataAccess.Preferences;
using ServiceDesk.Common.DataAccess.Tickets;
using ServiceDesk.ContextFilters;
using ServiceDesk.ContextFilters.DataAccess.ContextFilters;
using ServiceDesk.ContextFilters.enums;
using ServiceDesk.Common.DataAccess.Categories;
using ServiceDesk.Common.DataAccess.SDViews;


namespace ServiceDesk.Operations.KnowledgeBase.ContextScreens
{
    public class KBContextScreen : ContextPage
    {
        /// <summary>
        /// Desk reference picked while loading. Empty after loading means the scope can access no
        /// desk; XmlFile_Loaded then filters on the "no desks" placeholder instead.
        /// </summary>
        protected string _serviceDeskChosen = "";
        /// <summary>
        /// Saved view ID restored from the stored filter-bar values. It is set only when the
        /// request has no filter specifications or no filterName; empty or "0" means no view.
        /// </summary>
        protected string _viewChosenID = "";
        /// <summary>
        /// Page key under which this screen's filter-bar values are stored, deleted and read back.
        /// </summary>
        private static PageTypes PAGE_TYPE = PageTypes.KB;
        protected override void XmlFile_Loading()
        {
            base.XmlFile_Loading();

            try
            {
                var roleID = hermes.HermesHeader.RoleID;
                var request = GetRequest<Pridavex.Model.Interaction.ViewRequest>();
                // A reset deletes the stored filter for this page and skips the restore below. The
                // desk can then still come from the request's filterName or filter specifications,
                // or else from the default-desk fallback.
                if (request.resetFilter)
                {
                    DesksDataProvider.DeleteAdminFilter(AdminId, "", PartitionId, PAGE_TYPE);
                }
                else
                {
                    // Stored values are restored only when the request lacks either its filter
                    // specifications or a view name. Of the four outputs, only the desk and the
                    // view ID are kept, in the fields.
                    if (request.FilterSpecification.Count == 0 || String.IsNullOrEmpty(request.filterName))
                    {
                        var serviceDeskChosen = string.Empty;
                        var viewChosen = string.Empty;
                        var searchChosen = string.Empty;
                        DesksDataProvider.GetLastFilterBarValues(AdminId,  hermes.HermesHeader.agentGuid ,PartitionId, PAGE_TYPE,out _serviceDeskChosen, out _viewChosenID, out searchChosen, out viewChosen);
                    }
                }
                var serviceDeskName = "";
                // filterName holds a view ID, and "0" means no view. A non-numeric value makes
                // Convert.ToDecimal throw; the catch below then skips the access check and the
                // fallback that follow.
                if (!string.IsNullOrEmpty(request.filterName) && !request.filterName.Equals("0"))
                {
                    serviceDeskName = SDViewsDataProvider.GetViewsServiceDeskName(Convert.ToDecimal(request.filterName));
                    // The view's own desk replaces any desk restored from the stored values.
                    if (!string.IsNullOrEmpty(serviceDeskName))
                        _serviceDeskChosen = serviceDeskName;

                }
                // When the view gave no desk, the first filter named ServiceDeskName (matched
                // case-insensitively) supplies it. An empty value list ends the search and keeps
                // the current desk.
                if (string.IsNullOrEmpty(serviceDeskName))
                {
                    foreach (var filter in request.FilterSpecification)
                    {
                        if (filter.fieldName.ToLower() == "servicedeskname")
                        {
                            if (filter.Value == null || filter.Value.Count <= 0) break;
                            _serviceDeskChosen = filter.Value[0].ToString();
                            break; // go out of for
                        }
                    }
                }
                // If they pass in a Desk they can't access, start them over with the first desk they can access
                if (!string.IsNullOrEmpty(_serviceDeskChosen))
                {
                    if (!DesksDataProvider.ScopeCanAccessKB(PartitionId, SessionId, hermes.HermesHeader.ScopeID, _serviceDeskChosen))
                    {
                        _serviceDeskChosen = string.Empty;
                    }
                }
                // Runs both when no desk was found and when the access check cleared it. A null
                // record leaves the desk empty.
                if (string.IsNullOrEmpty(_serviceDeskChosen))
                {
                    var dr = DesksDataProvider.GetDesksKBDefaultorTop1(PartitionId, SessionId, hermes.HermesHeader.ScopeID);
                    if (dr != null)
                    {
                        _serviceDeskChosen = dr.FindValue<string>("ref");
                    }
                }


            }
            catch (Exception error)
            {
                // The error is recorded and loading carries on with whatever the fields already
                // held.
                AddSystemError(error);
            }

        }

        protected override void XmlFile_Loaded()
        {
            base.XmlFile_Loaded();

            try
            {
                var request = GetRequest<Pridavex.Model.Interaction.ViewRequest>();

                // Fill in the tickets grid information , the ids
                var mo = (MetaObjectType)MetaObjects.Find("KnowledgeBase_List");
                // The view list is filled only when empty. The first entry is "-- No View --" with
                // value "0", followed by one entry per saved view for this role, each named by its
                // ref and valued by its ID.
                if (mo.FilterView.Count == 0)
                {
                    var fv = new Pridavex.Model.Interaction.FilterView { name = this.TranslateValue("-- No View --"), value = "0" };
                    mo.FilterView.Add(fv);
                    DataObject sdViews = SDViewsDataProvider.GetSDViews(AdminId, PartitionId, Convert.ToDecimal(hermes.HermesHeader.RoleID), "KnowledgeBase_List");
                    foreach (DataRecord dr in sdViews.DataRecord)
                    {
                        fv = new Pridavex.Model.Interaction.FilterView { name = dr.FindValue<string>("ref"), value = dr.FindValue<string>("ID") };
                        mo.FilterView.Add(fv);
                    }


                }
                // Dropdown precedence: the request's filterName first, then the restored view ID,
                // then "0".
                if (string.IsNullOrEmpty(request.filterName))
                {
                    if (string.IsNullOrEmpty(_viewChosenID))
                    {
                        mo.currentFilterSelection = "0";
                    }
                    else
                    {
                        mo.currentFilterSelection = _viewChosenID;
                    }
                }
                else
                {
                    mo.currentFilterSelection = request.filterName;
                }

                // Same precedence as the dropdown selection, except an empty value stays empty
                // instead of becoming "0"; both mean no view below.
                var vchosen = string.IsNullOrEmpty(request.filterName) ? _viewChosenID : request.filterName;
                var filterSpec = new FilterSpecificationCollection();

                #region Set the filters and hide the ones that are disabled in the SD View

                if (!(string.IsNullOrEmpty(vchosen) || vchosen == "0"))
                {
                    decimal viewID;
                    // A value that does not parse leaves viewID at 0.
                    decimal.TryParse(vchosen, out viewID);
                    var curFilterSpecField= new Dictionary<string, string>();
                    // Returns the view's saved filters and a map from field name to its state.
                    // Only entries whose state is "disabled" (any case) have an effect below.
                    filterSpec = ContextFiltersDataProvider.GetViewFilter(viewID, out curFilterSpecField);
                    foreach (var filterSpecField in curFilterSpecField)
                    {                        
                        if (filterSpecField.Value.ToLower() == "disabled")
                        {
                            // The switch compares the lowercased key, but Find uses the key as
                            // stored. Keys outside these two groups are ignored. The first group
                            // are constrained (dropdown) fields, the second are free-text fields.
                            switch (filterSpecField.Key.ToLower())
                            {
                                case "status":
                                case "priority":
                                case "severity":
                                case "category":
                                case "stage":
                                case "policyref":
                                case "assignee":
                                    if (mo.Find<ConstrainedStringField>(filterSpecField.Key) != null)
                                    {
#pragma warning disable 612,618
                                        mo.Find<ConstrainedStringField>(filterSpecField.Key).filterable = FilterChoice.disabled;
#pragma warning restore 612,618
                                    }
                                    break;
                                case "orgname":
                                case "staffid":
                                case "submittername":
                                case "owner":
                                    if (mo.Find<StringField>(filterSpecField.Key) != null)
                                    {
#pragma warning disable 612,618
                                        mo.Find<StringField>(filterSpecField.Key).filterable = FilterChoice.disabled;
#pragma warning restore 612,618
                                    }
                                    break;


                            }

                        }
                    }
                }
            
                #endregion


                if (!string.IsNullOrEmpty(_serviceDeskChosen))
                {
                    // Add the Scope restriction also
                    filterSpec = ContextFiltersDataProvider.AddAssigneePoolsToFilterSpecificationCollection(filterSpec, PartitionId, _serviceDeskChosen);
                    // for a saved view, the filter with this information gets wiped out, so we need to keep it separate
                    var tmpSpec = new FilterSpecification();
                    tmpSpec.Value.Add(_serviceDeskChosen);
                tmpSpec.comparison = KS_FILTER_COMPARISON.EqualTo;
                    tmpSpec.fieldName = "ServiceDeskName";
                    filterSpec.Add(tmpSpec);
                    mo.FilterSpecification = filterSpec;
                }
                else
                {
                    // With no desk, the grid is filtered on the same translated placeholder that
                    // ServiceDeskNameFVV offers when the scope has no desks.
                    var tmpSpec = new FilterSpecification();
                    tmpSpec.Value.Add(this.TranslateValue("-- No Service Desks in Scope --"));
                tmpSpec.comparison = KS_FILTER_COMPARISON.EqualTo;
                    tmpSpec.fieldName = "ServiceDeskName";
                    filterSpec.Add(tmpSpec);
                    mo.FilterSpecification = filterSpec;

                }



                // Persists the desk and view, with vchosen possibly empty. TicketsDataHandler, the
                // export and the dropdown handlers read these back instead of the fields.
                CommonDataProvider.SaveAdminFilterInstance(AdminId, hermes.HermesHeader.agentGuid, PartitionId, PAGE_TYPE, _serviceDeskChosen, vchosen);
                // The desk's own notes-pane setting, which the user preference below may override.
                bool showNotesPane = DesksDataProvider.ShowNotesPane(_serviceDeskChosen, PartitionId);

                //Set Up user prefs
                var refreshInterval = CommonStrings.Default_RefreshInterval;
                var prefs = PreferencesDataProvider.GetSDPreferences(PartitionId, AdminId, hermes.HermesHeader.RoleName, hermes.HermesHeader.langId);
                if (prefs != null)
                {
                    // A "Y" or "N" preference overrides the desk setting; any other value keeps
                    // it.
                    var val = prefs.FindValue("showNotesPaneFlag", (showNotesPane ? "Y" : "N"));
                    if (val.Equals("Y"))
                        showNotesPane = true;
                    else if (val.Equals("N"))
                        showNotesPane = false;
                    // refreshInterval is multiplied by 60 below, so a preference of 5 gives a
                    // reloadInterval of 300.
                    refreshInterval = prefs.FindValue("refreshInterval", CommonStrings.Default_RefreshInterval);
                }
                if (!showNotesPane)
                {
                    // Clears the root screen's Selection when the notes pane is off. The cast
                    // throws if Controls is not a ViewContextScreen, and the catch below records
                    // it.
                    var cs = (ViewContextScreen) Controls;
                    cs.Selection = null;
                }
                // The grid control may be absent, in which case no interval is set.
                var gc = Controls.Find<ViewGridContainer>("TicketsGrid");
                if (gc != null)
                {
                    gc.reloadInterval = (refreshInterval * 60);
                }

            }
            catch (System.Exception error)
            {
                AddSystemError(error);
            }
        }


        /// <summary>
        /// Supplies the list rows. It reads the stored desk and view, then re-saves them together
        /// with the current trimmed search text, which the export later reads back. An empty view
        /// becomes "0". With no stored desk it returns an empty object whose DataRecord is null.
        /// </summary>
        [Pridavex.AppFoundation.Presentation.DataRequestHandler("KnowledgeBase_List", DataRequestType.GridData)]
        DataObject TicketsDataHandler(DataRequest request)
        {
            var searchString = request.searchElement == null ? "" : request.searchElement.Trim();
            var serviceDeskChosen = "";
            var viewChosen = "";
            var searchChosen = "";
            var searchTerm = "";
            // Here only the desk and the view are used; the search comes from the request, not
            // from the stored values.
            DesksDataProvider.GetLastFilterBarValues(AdminId, hermes.HermesHeader.agentGuid, PartitionId, PAGE_TYPE
                , out serviceDeskChosen, out viewChosen
                , out searchChosen, out searchTerm
                );
            CommonDataProvider.SaveAdminFilterInstance(AdminId, hermes.HermesHeader.agentGuid, PartitionId, PAGE_TYPE, serviceDeskChosen, viewChosen, searchString);

            viewChosen = string.IsNullOrEmpty(viewChosen) ? "0" : viewChosen;
            DataObject dataObject = null;
            var roleName = hermes.HermesHeader.RoleName;
            if (!String.IsNullOrEmpty(serviceDeskChosen))
            {
                dataObject = TicketsDataProvider.GetTicketGrid(request, serviceDeskChosen
                    , PartitionId, AdminId, hermes.HermesHeader.ScopeID, hermes.HermesHeader.ScopeName.ToLower(), hermes.HermesHeader.RoleID
                    , hermes.HermesHeader.PartnerUserId, 0, viewChosen.ToDecimal(), searchString, 0, roleName, hermes.HermesHeader.AppSessionId, false, hermes.HermesHeader.RoleName
                    , true, true);

                // Debug logging of the record count, the request XML and the result XML, enabled
                // per partition.
                if (SysLog.IsDebugEnabled((Enum)ServiceDeskLogs.OperationsDB, PartitionId))
                {
                    CommonFunctions.LogDebug(PartitionId, $"KB Context Screen after db call {Environment.NewLine} Number Records: {dataObject.DataRecord.Count}{Environment.NewLine}DataRequest: {Environment.NewLine}{CommonFunctions.PrintXML(request.Xml)}");
                    CommonFunctions.LogDebug(PartitionId, $"KB Context Screen Start of xml {Environment.NewLine}{CommonFunctions.PrintXML(dataObject.DataRecord.Xml)}");
                }

                // The ticket may have gone out of scope 


                string keyTicketID = CommonFunctions.GetIdFromMarkedObjectString(request.MarkedObjects.Find("KnowledgeBase_List"));
                // If the record marked in the grid is not among the returned rows, the client is
                // told to clear the mark.
                if (!String.IsNullOrEmpty(keyTicketID))
                {
                    var drFound = dataObject.FindDataRecord("IncidentRef", keyTicketID);
                    if (drFound == null)
                    {
                        // ticket out of scope or data
                        dataObject.clearMarkedObject = true;
                    }
                }
            }
            else
            {
                dataObject = new DataObject();
                dataObject.DataRecord = null;
            }
            dataObject.name = "KnowledgeBase_List";
            return dataObject;
        }

        /// <summary>
        /// Supplies the detail of the record marked in the list. It returns an empty object named
        /// "Ticket" when nothing is marked or the reference finds no record.
        /// </summary>
        [Pridavex.AppFoundation.Presentation.DataRequestHandler("KnowledgeBase_List", DataRequestType.NodeContent)]
        private DataObject TicketsHandler(DataRequest request)
        {
            var keyTicketID = CommonFunctions.GetIdFromMarkedObjectString(request.MarkedObjects.Find("KnowledgeBase_List"));
            
            DataObject dataObject = new DataObject();
            dataObject.name = "Ticket";

            if (!String.IsNullOrEmpty(keyTicketID))
            {
                DataRecord dr = TicketsDataProvider.GetTicketByRef(keyTicketID, PartitionId);
                if (dr != null)
                {
                    dataObject.DataRecord.Add(dr);
                }

            }
            return dataObject;
        }

        /// <summary>
        /// Exports the list as CSV. Desk, view and search text all come from the stored filter-bar
        /// values rather than the request, so the export follows the last saved grid state. The
        /// view defaults to "0" as in the grid handler.
        /// </summary>
        [Pridavex.AppFoundation.Presentation.RequestHandler("KnowledgeBase_List", typeof(DataExportRequest))]
        [Pridavex.AppFoundation.Presentation.DataExportRequestHandler("KnowledgeBase_List")]
        void DataExportRequest(DataExportRequest dataExportRequest)
        {

            var serviceDeskChosen = "";
            var viewChosen = "";
            var searchTerm = "";
            var urlDecodedSearchString = "";
            DesksDataProvider.GetLastFilterBarValues(AdminId, hermes.HermesHeader.agentGuid, PartitionId, PAGE_TYPE
                , out serviceDeskChosen, out viewChosen
                , out urlDecodedSearchString, out searchTerm
             );
            viewChosen = string.IsNullOrEmpty(viewChosen) ? "0" : viewChosen;

            // Drops the integrationType and integrationTooltip columns from the exported fields.
            var request = new ExportFilter(dataExportRequest, new HashSet<string>()
            {
                "integrationType",
                "integrationTooltip"
            }).RemoveExportFields();

            var roleName = hermes.HermesHeader.RoleName;
            var contextPagedSelectCommand =
                                TicketsDataProvider.GetTicketGridCommand(request, serviceDeskChosen
                                            , PartitionId, AdminId, hermes.HermesHeader.ScopeID, hermes.HermesHeader.ScopeName.ToLower(), hermes.HermesHeader.RoleID
                                            , hermes.HermesHeader.PartnerUserId, 0, viewChosen.ToDecimal(), urlDecodedSearchString, 0, roleName
                                            , hermes.HermesHeader.AppSessionId, false, hermes.HermesHeader.RoleName
                                            , true, true);
            
            // The stored document expires one day after creation and is disposed once the file is
            // saved.
            using (var file = new StoredDocument("ServiceDesk", "Export Tickets.csv", false, AdminId.ToString(), AdminId.ToInt(), PartitionId, request.documentId.ToGuid(), DateTime.Now.AddDays(1)))
            {
                file.SaveFile(contextPagedSelectCommand, request);
            }
        }

        /// <summary>
        /// Notes for the record marked in the list. With no mark it returns an empty object, still
        /// named "Notes".
        /// </summary>
        [Pridavex.AppFoundation.Presentation.DataRequestHandler("Notes", DataRequestType.GridData)]
        private DataObject NotesDataHandler(DataRequest request)
        {
            string keyTicketID = CommonFunctions.GetIdFromMarkedObjectString(request.MarkedObjects.Find("KnowledgeBase_List"));
            DataObject dataObject = new DataObject();
            if (!String.IsNullOrEmpty(keyTicketID))
            {
                dataObject = NotesDataProvider.GetNotesByTicketRef(request, keyTicketID, PartitionId, Convert.ToDecimal(hermes.HermesHeader.RoleID));
            }
            dataObject.name = "Notes";
            return dataObject;
        }

        /// <summary>
        /// Desks the scope can access. When there are none, a single translated placeholder is
        /// returned, the same one XmlFile_Loaded filters on.
        /// </summary>
        [Pridavex.AppFoundation.Presentation.ConstrainedStringDataHandler("KnowledgeBase_List", "servicedeskname", Pridavex.AppFoundation.Presentation.ConstrainedStringDataEventType.FVV)]
        private FieldValidValueCollection ServiceDeskNameFVV()
        {

            FieldValidValueCollection fvValidValueCollection = DesksDataProvider.GetDesksKBFVV(PartitionId, SessionId, hermes.HermesHeader.ScopeID);
            MetaObjectType mo = (MetaObjectType)MetaObjects.Find("KnowledgeBase_List");
            if (fvValidValueCollection.Count == 0)
            {
                var noSDsNotice = TranslateValue("-- No Service Desks in Scope --");
                fvValidValueCollection.Add(new Pridavex.Model.Interaction.FieldValidValue(noSDsNotice, noSDsNotice));
            }
            return fvValidValueCollection;
        }

        /// <summary>
        /// A translated "no status" entry comes first, followed by the statuses of the stored desk,
        /// or nothing more when no desk is stored.
        /// </summary>
        [Pridavex.AppFoundation.Presentation.ConstrainedStringDataHandler("KnowledgeBase_List", "status", Pridavex.AppFoundation.Presentation.ConstrainedStringDataEventType.FVV)]
        private FieldValidValueCollection StatusFVV()
        {
            FieldValidValueCollection fvValidValueCollection = new FieldValidValueCollection();
            var noStatus = new Pridavex.Model.Interaction.FieldValidValue() { name = TranslateValue("-- No Status --") };
            fvValidValueCollection.Add(noStatus);
            fvValidValueCollection.AddRange(getFVVForFilters("SDStatus"));
            return fvValidValueCollection;

        }

        /// <summary>
        /// Same pattern as StatusFVV, with stage values of the stored desk.
        /// </summary>
        [Pridavex.AppFoundation.Presentation.ConstrainedStringDataHandler("KnowledgeBase_List", "stage", Pridavex.AppFoundation.Presentation.ConstrainedStringDataEventType.FVV)]
        private FieldValidValueCollection StageFVV()
        {
            FieldValidValueCollection fvValidValueCollection = new FieldValidValueCollection();
            var noStage = new Pridavex.Model.Interaction.FieldValidValue() { name = TranslateValue("-- No Stage --") };
            fvValidValueCollection.Add(noStage);
            fvValidValueCollection.AddRange(getFVVForFilters("SDStage"));
            return fvValidValueCollection;

        }

        /// <summary>
        /// Same pattern, but category values come from the categories used in the stored desk.
        /// </summary>
        [Pridavex.AppFoundation.Presentation.ConstrainedStringDataHandler("KnowledgeBase_List", "category", Pridavex.AppFoundation.Presentation.ConstrainedStringDataEventType.FVV)]
        private FieldValidValueCollection CategoryFVV()
        {
            FieldValidValueCollection fvValidValueCollection = new FieldValidValueCollection();
            var noCategory = new Pridavex.Model.Interaction.FieldValidValue() { name = TranslateValue("-- No Category --") };
            fvValidValueCollection.Add(noCategory);
            fvValidValueCollection.AddRange(getFVVForFilters("SDCategory"));

            return fvValidValueCollection;

        }

        /// <summary>
        /// Fallback for dropdown fields without their own handler, treated as custom fields of the
        /// stored desk. For desk "IT" and field "region" the lookup ref is "IT||region||%", and
        /// with no stored desk it is "||region||%". Empty list values are skipped. Other meta
        /// objects get an empty collection.
        /// </summary>
        protected override FieldValidValueCollection OnUnhandledConstrainedStringDataRequest(string metaobjectName, string fieldName)
        {
            var fvvCollection = new FieldValidValueCollection();
            if (metaobjectName.Equals("KnowledgeBase_List"))
            {
                var deskChosen = getDeskChosen();

                var customFieldRef = deskChosen + "||" + fieldName + "||%";
                var dr = CustomFieldsDataProvider.GetCustomFieldListValues(PartitionId, customFieldRef);
                foreach (DataRecord dro in dr.DataRecord)
                {
                    var value = dro.FindValue("listValue", string.Empty);
                    if (!string.IsNullOrEmpty(value))
                    {
                        fvvCollection.Add(new Pridavex.Model.Interaction.FieldValidValue(value, value));
                    }
                }
            }

            return fvvCollection;
        }

        /// <summary>
        /// Reads the desk from the stored filter-bar values, not from _serviceDeskChosen.
        /// </summary>
        private string getDeskChosen()
        {
            var serviceDeskChosen = "";
            var viewChosen = "";
            var searchTerm = "";
            var urlDecodedSearchString = "";
            DesksDataProvider.GetLastFilterBarValues(AdminId, hermes.HermesHeader.agentGuid, PartitionId, PAGE_TYPE
                , out serviceDeskChosen, out viewChosen
                , out urlDecodedSearchString, out searchTerm);
            return serviceDeskChosen;
        }

        /// <summary>
        /// "SDCategory" is routed to the categories provider and every other table name to the desk
        /// provider. With no stored desk the result is an empty collection.
        /// </summary>
        private FieldValidValueCollection getFVVForFilters(string tableName)
        {
            FieldValidValueCollection fvColl = new FieldValidValueCollection();
            var deskChosen = getDeskChosen();

            if (!string.IsNullOrEmpty(deskChosen))
            {
                if (tableName == "SDCategory")
                {
                    fvColl = CategoriesDataProvider.GetCategoriesUsedInADesk(deskChosen, PartitionId);
                }
                else
                {
                    fvColl = DesksDataProvider.GetFVVByDesk(tableName, deskChosen, PartitionId);
                }
            }
            return fvColl;
        }
    }
}

/*
 * Builds the tickets context screen: it picks a service desk and saved view when the layout loads,
 * then serves the ticket grid, the ticket detail, the notes, the CSV export and the filter
 * drop-down lists. XmlFile_Loading works out the desk from a reset, the stored filter bar, the
 * requested view or a filter value. It falls back to the scope's default or first desk, then
 * points ContextFileName at a layout file per partition, desk and role. XmlFile_Loaded reads the
 * instance fields set during loading, builds the view list and the filters, and persists the desk
 * and view choice. The data, export and list handlers later read that persisted filter-bar state
 * back instead of the fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hermes;
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Data;
using Pridavex.AppFoundation.Presentation;
using Pridavex.Model.Interaction;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Categories;
using ServiceDesk.Common.DataAccess.CustomFields;
using ServiceDesk.Common.DataAccess.Desks;
using ServiceDesk.Common.DataAccess.Preferences;
using ServiceDesk.Common.DataAccess.Tickets;
using ServiceDesk.ContextFilters;
using ServiceDesk.ContextFilters.DataAccess.ContextFilters;
using ServiceDesk.ContextFilters.enums;
using ServiceDesk.Common.DataAccess.Common;
using ServiceDesk.Common.DataAccess.SDViews;
using ServiceDesk.Common.DataAccess.Notes;
using SysLog = Pridavex.AppFoundation.Common.SysLog;

namespace ServiceDesk.Operations.Tickets.ContextScreens
{
    public class TicketsContextScreen : ContextPage
    {
        #region Fields

        /// <summary>
        /// Desk reference set in XmlFile_Loading and read by XmlFile_Loaded to build the desk
        /// filter; empty means no accessible desk was found.
        /// </summary>
        protected string _serviceDeskChosen = "";
        /// <summary>
        /// Saved view ID from the stored filter bar; XmlFile_Loaded uses it only when the request
        /// carries no filterName, and treats empty as "0".
        /// </summary>
        protected string _viewChosenID = "";

        /// <summary>
        /// Key under which this page's filter-bar state is saved and read back by every handler
        /// here.
        /// </summary>
        private static PageTypes PAGE_TYPE = PageTypes.TicketsContextScreen;

        #endregion
        #region Form Events

        /// <summary>
        /// Chooses the desk and the layout file in a fixed order: stored state or reset, then the
        /// requested view, then request filters, then scope check, then default or first desk. Each
        /// later step only runs, or only overrides, when the earlier ones left a usable desk or
        /// none.
        /// </summary>
        protected override void XmlFile_Loading()
        {
            base.XmlFile_Loading();

            try
            {
                // The role ID becomes part of the per-role layout file name and of the generator
                // message.
                int rolePermission = HermesHeader.RoleID;

                ViewRequest viewRequest = GetRequest<ViewRequest>();

                // A reset deletes the stored filter, so the fields stay empty and the fallbacks
                // below decide the desk.
                if (viewRequest.resetFilter)
                {
                    DesksDataProvider.DeleteAdminFilter(AdminId, HermesHeader.agentGuid, PartitionId, PAGE_TYPE);
                }
                else if (viewRequest.FilterSpecification.Count == 0 || string.IsNullOrEmpty(viewRequest.filterName))
                {
                    string viewIdChosen, searchElement;

                    DesksDataProvider.GetLastFilterBarValues(AdminId, HermesHeader.agentGuid, PartitionId, PAGE_TYPE, out _serviceDeskChosen, out _viewChosenID, out viewIdChosen, out searchElement);
                }


                // Tracks whether the requested view supplied a desk; "0" is the "-- No View --"
                // entry and is skipped.
                string tempServicedeskChoose = "";
                if (!string.IsNullOrEmpty(viewRequest.filterName) && !viewRequest.filterName.Equals("0"))
                {                    
                    // The view's own desk overrides any stored desk; an empty result leaves the
                    // stored value in place.
                    tempServicedeskChoose = SDViewsDataProvider.GetViewsServiceDeskName(viewRequest.filterName.ToDecimal());
                    if (!string.IsNullOrEmpty(tempServicedeskChoose))
                    {
                        _serviceDeskChosen = tempServicedeskChoose;
                    }
                }

                // Only when the view gave no desk, the first filter named servicedeskname (any
                // case) is used; the loop stops at that filter even if its value list is empty.
                if (string.IsNullOrEmpty(tempServicedeskChoose))
                {
                    foreach (FilterSpecification filter in viewRequest.FilterSpecification)
                    {
                        if (filter.fieldName.ToLower() == "servicedeskname")
                        {
                            if (filter.Value != null && filter.Value.Count > 0)
                            {
                                _serviceDeskChosen = filter.Value[0].ToString();
                            }
                            break;
                        }

                    }
                }

                // A desk outside the caller's scope is cleared so the default-desk fallback below
                // can replace it.
                if (!string.IsNullOrEmpty(_serviceDeskChosen) &&
                    !DesksDataProvider.ScopeCanAccess(PartitionId, SessionId, HermesHeader.ScopeID, _serviceDeskChosen))
                {
                    _serviceDeskChosen = string.Empty;
                }


                // Falls back to the scope's default desk, then to its first desk; both may return
                // null, leaving no desk.
                if (string.IsNullOrEmpty(_serviceDeskChosen))
                {
                    DataRecord defaultDesk = DesksDataProvider.GetDefaultDesk(PartitionId, SessionId, HermesHeader.ScopeID);

                    if (defaultDesk == null)
                    {
                        defaultDesk = DesksDataProvider.GetFirstDesk(PartitionId, SessionId, HermesHeader.ScopeID);
                    }

                    if (defaultDesk != null)
                    {
                        _serviceDeskChosen = defaultDesk.FindValue<string>("ref");
                    }
                }
                // With no desk at all, the generic layout file is used instead of a generated one.
                if (string.IsNullOrEmpty(_serviceDeskChosen))
                {
                    ContextFileName = @"Form\ServiceDesk\Operations\Tickets\ContextScreens\xml\TicketsContextScreen.xml";
                }
                else
                {
                    // Example: root R, partition 5, desk "IT", role 3 checks
                    // R\xml\Form\...\xml\5\ContextScreen_IT_3.xml.
                    string physicalPath = Util.GetPathVSARoot() + @"\xml\";
                    string contextPath = @"Form\ServiceDesk\Operations\Tickets\ContextScreens\xml\" + PartitionId + @"\";
                    string contextFile = "ContextScreen_" + _serviceDeskChosen + "_" + rolePermission + ".xml";

                    // A missing layout is generated by the ServiceDesk HandleContextScreens
                    // message, keyed by the numeric desk ID.
                    if (!System.IO.File.Exists(physicalPath + contextPath + contextFile))
                    {
                        decimal deskId = CommonDataProvider.GetDeskId(_serviceDeskChosen, PartitionId);
                        // Message format is partition|deskId|role, e.g. "5|12|3".
                        string messageParameters = string.Format("{0}|{1}|{2}", PartitionId, deskId, rolePermission);

                        //Calling this message sometimes times out so we're trying to call twice.  
                        SendMessage(messageParameters, "ServiceDesk", "ServiceDesk.Common", "HandleContextScreens");

                        // If the waited call still produced no file, a one-way send is made, which
                        // does not wait for completion.
                        if (!System.IO.File.Exists(physicalPath + contextPath + contextFile))
                        {
                            SendMessageOneWay(messageParameters, "ServiceDesk", "ServiceDesk.Common", "HandleContextScreens");
                        }
                    }

                    // The path is assigned whether or not the file exists after both attempts.
                    ContextFileName = contextPath + contextFile;
                }
            }
            catch (Exception ex)
            {
                // Any failure is reported through AddSystemError, and ContextFileName keeps
                // whatever value it had by then.
                AddSystemError(ex);
            }
        }

        /// <summary>
        /// Applies the choices made in XmlFile_Loading to the tickets metaobject: view list,
        /// selected view, view-driven hidden fields, desk filter, saved filter state, notes pane
        /// and grid refresh.
        /// </summary>
        protected override void XmlFile_Loaded()
        {
            base.XmlFile_Loaded();

            try
            {
                ViewRequest viewRequest = GetRequest<ViewRequest>();

                // All filter and view settings below are made on the sbo_SDIncidents_List
                // metaobject.
                MetaObjectType tickets = (MetaObjectType)AbstractMetaObjectCollectionExtensions.Find(MetaObjects, "sbo_SDIncidents_List");

                // The view list is only filled when empty, so an already populated list is not
                // duplicated.
                if ((tickets).FilterView.Count == 0)
                {
                    FilterViewCollection filterViews = tickets.FilterView;

                    FilterView viewDefaultOption = new FilterView();

                    // Entry "0" stands for no view and is what the selection falls back to.
                    viewDefaultOption.name = TranslateValue("-- No View --");
                    viewDefaultOption.value = "0";

                    filterViews.Add(viewDefaultOption);

                    // One option per view available to this admin and role, showing "ref" and
                    // carrying "ID" as the value.
                    DataObject getView = SDViewsDataProvider.GetSDViews(AdminId, PartitionId, HermesHeader.RoleID, "sbo_SDIncidents_List");

                    foreach (DataRecord row in getView.DataRecord)
                    {
                        FilterView viewOption = new FilterView();

                        viewOption.name = row.FindValue<string>("ref");
                        viewOption.value = row.FindValue<string>("ID");

                        filterViews.Add(viewOption);
                    }
                }

                // A view named in the request wins; otherwise the stored view, or "0" when none
                // was stored.
                if (string.IsNullOrEmpty(viewRequest.filterName))
                {
                    if (string.IsNullOrEmpty(_viewChosenID))
                    {
                        tickets.currentFilterSelection = "0";
                    }
                    else
                    {
                        tickets.currentFilterSelection = _viewChosenID;
                    }
                }
                else
                {
                    tickets.currentFilterSelection = viewRequest.filterName;
                }

                // Same precedence as the selection, so filters come from the view that is shown as
                // selected.
                string viewName = string.IsNullOrEmpty(viewRequest.filterName) ? _viewChosenID : viewRequest.filterName;


                FilterSpecificationCollection filterSpecification = new FilterSpecificationCollection();

                // Only a real view ("0" or empty excluded) contributes filters and hidden fields.
                if (!string.IsNullOrEmpty(viewName) && viewName != "0")
                {
                    decimal viewNameAsDecimal;

                    // A non-numeric name leaves 0 as the view ID passed to GetViewFilter.
                    decimal.TryParse(viewName, out viewNameAsDecimal);

                    Dictionary<string, string> viewDisabledFields = new Dictionary<string, string>();

                    // Replaces the empty collection with the view's filters and returns per-field
                    // states through viewDisabledFields.
                    filterSpecification = ContextFiltersDataProvider.GetViewFilter(viewNameAsDecimal, out viewDisabledFields);

                    foreach (KeyValuePair<string, string> row in viewDisabledFields)
                    {
                        // Only fields marked "disabled" (any case) are hidden, and only those in
                        // the two lists below; other keys are ignored.
                        if (row.Value.ToLower() == "disabled")
                        {
                            switch (row.Key.ToLower())
                            {
                                case "status":
                                case "priority":
                                case "severity":
                                case "category":
                                case "stage":
                                case "policyref":
                                case "assignee":
                                    // Constrained list fields and plain text fields are looked up
                                    // by different types; a field missing from the metaobject is
                                    // skipped.
                                    if (MetaobjectExtensions.Find<ConstrainedStringField>(tickets, row.Key) != null)
                                    {
                                        MetaobjectExtensions.Find<ConstrainedStringField>(tickets, row.Key).filterable = FilterChoice.NOT_SHOW;
                                    }
                                    break;
                                case "orgname":
                                case "staffid":
                                case "submittername":
                                case "owner":
                                    if (MetaobjectExtensions.Find<StringField>(tickets, row.Key) != null)
                                    {
                                        MetaobjectExtensions.Find<StringField>(tickets, row.Key).filterable = FilterChoice.NOT_SHOW;
                                    }
                                    break;


                            }
                        }

                    }
                }

                // The desk filter and assignee pools are appended after the view filters, so both
                // apply together.
                if (!string.IsNullOrEmpty(_serviceDeskChosen))
                {
                    filterSpecification = ContextFiltersDataProvider.AddAssigneePoolsToFilterSpecificationCollection(filterSpecification, PartitionId, _serviceDeskChosen);

                    FilterSpecification servicedeskFilter = new FilterSpecification();

                    servicedeskFilter.Value.Add(_serviceDeskChosen);
                    servicedeskFilter.comparison = KS_FILTER_COMPARISON.EQUAL_TO;
                    servicedeskFilter.fieldName = "ServiceDeskName";

                    filterSpecification.Add(servicedeskFilter);
                    tickets.FilterSpecification = filterSpecification;
                }
                else
                {
                    // With no desk, the grid is filtered on the translated "no desks" text, the
                    // same text ServiceDeskNameFVV offers when the desk list is empty.
                    FilterSpecification servicedeskFilter = new FilterSpecification();

                    servicedeskFilter.Value.Add(TranslateValue("-- No Service Desks in Scope --"));
                    servicedeskFilter.comparison = KS_FILTER_COMPARISON.EQUAL_TO;
                    servicedeskFilter.fieldName = "ServiceDeskName";

                    filterSpecification.Add(servicedeskFilter);
                    tickets.FilterSpecification = filterSpecification;
                }

                // Persists desk, view and an empty search in the slot order that the data, export
                // and list handlers read back.
                CommonDataProvider.SaveAdminFilterInstance(AdminId, HermesHeader.agentGuid, PartitionId, PAGE_TYPE, _serviceDeskChosen, viewName, null);

                // The desk's setting is the default; a preference of "Y" or "N" overrides it, and
                // any other value keeps the desk's setting.
                bool showNotesPane = DesksDataProvider.ShowNotesPane(_serviceDeskChosen, PartitionId);
                int refreshInterval = CommonStrings.Default_RefreshInterval;


                DataRecord prefRecord = PreferencesDataProvider.GetSDPreferences(PartitionId, AdminId, HermesHeader.RoleName, HermesHeader.langId);

                if (prefRecord != null)
                {
                    string showNotesPaneEnum = prefRecord.FindValue<string>("showNotesPaneFlag", showNotesPane ? "Y" : "N");

                    if(showNotesPaneEnum.Equals("Y"))
                    {
                        showNotesPane = true;
                    }
                    else if(showNotesPaneEnum.Equals("N"))
                    {
                        showNotesPane = false;
                    }

                    // Refresh interval falls back to the common default when the preference has
                    // none.
                    refreshInterval = prefRecord.FindValue<int>("refreshInterval", ServiceDesk.Common.CommonStrings.Default_RefreshInterval);
                }

                if (!showNotesPane)
                {
                    // Hiding the notes pane is done by clearing the screen's Selection.
                    ViewContextScreen viewContextScreen = (ViewContextScreen)Controls;

                    viewContextScreen.Selection = null;

                }

                ViewGridContainer grid = Controls.Find<ViewGridContainer>("TicketsGrid");

                if (grid != null)
                {
                    // The interval is multiplied by 60, so a preference of 5 becomes 300.
                    grid.reloadInterval = refreshInterval * 60;
                }
            }
            catch (Exception ex)
            {
                AddSystemError(ex);
            }
        }

        #endregion
        #region Data Request Handlers

        /// <summary>
        /// Serves the ticket grid from the stored filter-bar state rather than the instance fields,
        /// re-saving that state with the current search text each time.
        /// </summary>
        [DataRequestHandler("sbo_SDIncidents_List", DataRequestType.Data)]
        private DataObject TicketsDataHandler(DataRequest request)
        {
            // A null search text becomes empty; surrounding spaces are trimmed.
            string searchElement = (request.searchElement == null) ? "" : request.searchElement.Trim();
            string viewIdChosen = "";
            string searchElement2 = "";
            string servicedeskChosen = "";
            string ticketIdChosen = "";

            // The first out value is the slot XmlFile_Loaded saved the desk into; it drives the
            // assignee pools and the grid query here.
            DesksDataProvider.GetLastFilterBarValues(AdminId, HermesHeader.agentGuid, PartitionId, PAGE_TYPE, out viewIdChosen, out ticketIdChosen, out searchElement2, out servicedeskChosen);
            request.FilterSpecification = ContextFiltersDataProvider.AddAssigneePoolsToFilterSpecificationCollection(request.FilterSpecification, PartitionId, viewIdChosen);

            //Save the admin filter
            CommonDataProvider.SaveAdminFilterInstance(AdminId, HermesHeader.agentGuid, PartitionId, PAGE_TYPE, viewIdChosen, ticketIdChosen, searchElement);

            // On initial view, ticketIdChosen is null. The grid does have a value.
            ticketIdChosen = string.IsNullOrEmpty(ticketIdChosen) ? "0" : ticketIdChosen;

            DataObject views = null;
            string roleName = HermesHeader.RoleName;
    
            // With nothing in the first slot, an empty DataObject with a null record list is
            // returned.
            if (!string.IsNullOrEmpty(viewIdChosen))
            {
                views = TicketsDataProvider.GetTicketGrid(request, viewIdChosen, PartitionId, AdminId, HermesHeader.ScopeID, HermesHeader.ScopeName.ToLower(),
                    HermesHeader.RoleID, HermesHeader.PartnerUserId, 0, ticketIdChosen.ToDecimal(), searchElement, 0, roleName, HermesHeader.AppSessionId, false, HermesHeader.RoleName);

                // Debug logging writes the record count, the request XML and the result XML, only
                // when debug is on for this partition.
                if (SysLog.IsDebugEnabled(ServiceDeskLogs.System, PartitionId))
                {
                    CommonFunctions.LogDebug(PartitionId, String.Format("TicketsContext Screen after db call {0} Number Records: {1}{0}DataRequest: {0}{2}", Environment.NewLine, views.DataRecord.Count, CommonFunctions.PrintXML(request.Xml)));
                    CommonFunctions.LogDebug(PartitionId, String.Format("TicketsContext Screen Start of xml {0}{1}", Environment.NewLine, CommonFunctions.PrintXML(views.DataRecord.Xml)));
                }

                // If the marked ticket is not in the new results, the client is told to clear its
                // selection.
                string ticketId = CommonFunctions.GetIdFromMarkedObjectString(request.MarkedObjects.Find("sbo_SDIncidents_List"));

                if (!string.IsNullOrEmpty(ticketId))
                {
                    DataRecord ticket = views.FindDataRecord("IncidentRef", ticketId);

                    if (ticket == null)
                    {
                        views.clearMarkedObject = true;
                    }
                }
            }
            else
            {
                views = new DataObject();
                views.DataRecord = null;
            }


            // The name is set on both branches so the client matches the response to the grid.
            views.name = "sbo_SDIncidents_List";

            return views;
        }


        /// <summary>
        /// Returns a "Ticket" object holding the marked ticket, or no record when nothing is marked
        /// or the reference is not found.
        /// </summary>
        [DataRequestHandler("sbo_SDIncidents_List", DataRequestType.Detail)]
        private DataObject TicketsHandler(DataRequest request)
        {
            string ticketId = CommonFunctions.GetIdFromMarkedObjectString(request.MarkedObjects.Find("sbo_SDIncidents_List"));

            DataObject sdIncidentsDetail = new DataObject();
            sdIncidentsDetail.name = "Ticket";

            if (!string.IsNullOrEmpty(ticketId))
            {
                DataRecord ticket = TicketsDataProvider.GetTicketByRef(ticketId, PartitionId);

                if (ticket != null)
                {
                    sdIncidentsDetail.DataRecord.Add(ticket);
                }
            }

            return sdIncidentsDetail;
        }

        /// <summary>
        /// Exports the grid as CSV with the same stored state and query as TicketsDataHandler, but
        /// builds the select command and lets StoredDocument write the file.
        /// </summary>
        [RequestHandler("sbo_SDIncidents_List", typeof(DataExportRequest))]
        [DataExportRequestHandler("sbo_SDIncidents_List")]
        private void DataExportRequest(DataExportRequest dataExportRequest)
        {
            string viewIdChosen = "";
            string searchElement = "";
            string servicedeskChosen = "";
            string ticketIdChosen = "";

            DesksDataProvider.GetLastFilterBarValues(AdminId, HermesHeader.agentGuid, PartitionId, PAGE_TYPE, out viewIdChosen, out ticketIdChosen, out searchElement, out servicedeskChosen);

            // On initial view, ticketIdChosen is null. The grid does have a value.
            ticketIdChosen = string.IsNullOrEmpty(ticketIdChosen) ? "0" : ticketIdChosen;

            // integrationType and integrationTooltip are removed from the exported columns.
            var exportRequest = new ExportFilter(dataExportRequest, new HashSet<string> { "integrationType", "integrationTooltip" })
                .RemoveExportFields();

            string roleName = HermesHeader.RoleName;

            var selectCommand = TicketsDataProvider.GetTicketGridCommand(
                exportRequest,
                viewIdChosen,
                PartitionId,
                AdminId,
                HermesHeader.ScopeID,
                HermesHeader.ScopeName.ToLower(),
                HermesHeader.RoleID,
                HermesHeader.PartnerUserId,
                0,
                ticketIdChosen.ToDecimal(),
                searchElement,
                0,
                roleName,
                HermesHeader.AppSessionId,
                false,
                HermesHeader.RoleName);


            // The document is stored under the request's document ID and expires one day after
            // creation; using disposes it after saving.
            using (var staredDocument = new StoredDocument("ServiceDesk", "Export Tickets.csv", false, AdminId.ToString(),
                AdminId.ToInt(), PartitionId, exportRequest.documentId.ToGuid(), DateTime.Now.AddDays(1)))
            {
                staredDocument.SaveFile(selectCommand, exportRequest);
            }
        }


        /// <summary>
        /// Returns the marked ticket's notes, or an empty "Notes" object when no ticket is marked.
        /// </summary>
        [DataRequestHandler("Notes", DataRequestType.Data)]
        private DataObject NotesDataHandler(DataRequest request)
        {
            string ticketId = CommonFunctions.GetIdFromMarkedObjectString(request.MarkedObjects.Find("sbo_SDIncidents_List"));

            DataObject noteList = new DataObject();

            if (!string.IsNullOrEmpty(ticketId))
            {
                noteList = NotesDataProvider.GetNotesByTicketRef(request, ticketId, PartitionId, HermesHeader.RoleID);
            }

            noteList.name = "Notes";

            return noteList;
        }

        #endregion
        #region FVV Request Handlers

        /// <summary>
        /// When no desk is in scope, a single placeholder entry is returned so the list is never
        /// empty.
        /// </summary>
        [ConstrainedStringDataHandler("sbo_SDIncidents_List", "servicedeskname", ConstrainedStringDataEventType.GetFvv)]
        private FieldValidValueCollection ServiceDeskNameFVV()
        {
            FieldValidValueCollection fvvList = DesksDataProvider.GetDesksFVV(PartitionId, SessionId, HermesHeader.ScopeID, 'N');

            if (fvvList.Count == 0)
            {
                string noServiceDesk = TranslateValue("-- No Service Desks in Scope --");
                fvvList.Add(new FieldValidValue(noServiceDesk, noServiceDesk));
            }

            return fvvList;
        }

        /// <summary>
        /// Each fixed list starts with a translated "none" entry that has a name only, followed by
        /// the stored desk's values from getFVVForFilters.
        /// </summary>
        [ConstrainedStringDataHandler("sbo_SDIncidents_List", "status", ConstrainedStringDataEventType.GetFvv)]
        private FieldValidValueCollection StatusFVV()
        {
            FieldValidValueCollection stausList = new FieldValidValueCollection();
            FieldValidValue noStatus = new FieldValidValue();

            noStatus.name = TranslateValue("-- No Status --");

            stausList.Add(noStatus);
            stausList.AddRange(getFVVForFilters("SDStatus"));

            return stausList;
        }

        [ConstrainedStringDataHandler("sbo_SDIncidents_List", "stage", ConstrainedStringDataEventType.GetFvv)]
        private FieldValidValueCollection StageFVV()
        {
            FieldValidValueCollection stageList = new FieldValidValueCollection();
            FieldValidValue noStage = new FieldValidValue();

            noStage.name = TranslateValue("-- No Stage --");

            stageList.Add(noStage);
            stageList.AddRange(getFVVForFilters("SDStage"));

            return stageList;
        }


        [ConstrainedStringDataHandler("sbo_SDIncidents_List", "priority", ConstrainedStringDataEventType.GetFvv)]
        private FieldValidValueCollection PriorityFVV()
        {
            FieldValidValueCollection priorityList = new FieldValidValueCollection();
            FieldValidValue noPriority = new FieldValidValue();

            noPriority.name = TranslateValue("-- No Priority --");

            priorityList.Add(noPriority);
            priorityList.AddRange(getFVVForFilters("SDpriority"));

            return priorityList;
        }

        [ConstrainedStringDataHandler("sbo_SDIncidents_List", "policyRef", ConstrainedStringDataEventType.GetFvv)]
        private FieldValidValueCollection PolicyFVV()
        {
            FieldValidValueCollection policyList = new FieldValidValueCollection();
            FieldValidValue noPolicy = new FieldValidValue();

            noPolicy.name = TranslateValue("-- No Policy --");

            policyList.Add(noPolicy);
            policyList.AddRange(getFVVForFilters("SDPolicy"));

            return policyList;
        }

        [ConstrainedStringDataHandler("sbo_SDIncidents_List", "severity", ConstrainedStringDataEventType.GetFvv)]
        private FieldValidValueCollection SeverityFVV()
        {
            FieldValidValueCollection severityList = new FieldValidValueCollection();
            FieldValidValue noSeverity = new FieldValidValue();

            noSeverity.name = TranslateValue("-- No Severity --");

            severityList.Add(noSeverity);
            severityList.AddRange(getFVVForFilters("SDSeverity"));

            return severityList;
        }

        [ConstrainedStringDataHandler("sbo_SDIncidents_List", "category", ConstrainedStringDataEventType.GetFvv)]
        private FieldValidValueCollection CategoryFVV()
        {
            FieldValidValueCollection categoryList = new FieldValidValueCollection();
            FieldValidValue noCategory = new FieldValidValue();

            noCategory.name = TranslateValue("-- No Category --");

            categoryList.Add(noCategory);
            categoryList.AddRange(getFVVForFilters("SDCategory"));

            return categoryList;
        }

        [ConstrainedStringDataHandler("sbo_SDIncidents_List", "resolution", ConstrainedStringDataEventType.GetFvv)]
        private FieldValidValueCollection ResolutionFVV()
        {
            FieldValidValueCollection resolutionList = new FieldValidValueCollection();
            FieldValidValue noResolution = new FieldValidValue();

            noResolution.name = TranslateValue("-- No Resolution --");

            resolutionList.Add(noResolution);
            resolutionList.AddRange(getFVVForFilters("SDSolutionType"));

            return resolutionList;
        }

        [ConstrainedStringDataHandler("sbo_SDIncidents_List", "assignee", ConstrainedStringDataEventType.GetFvv)]
        private FieldValidValueCollection AssigneeFVV()
        {
            FieldValidValueCollection assigneeList = new FieldValidValueCollection();
            FieldValidValue notAssigned = new FieldValidValue();

            notAssigned.name = TranslateValue("-- No Assignee --");

            assigneeList.Add(notAssigned);
            assigneeList.AddRange(getFVVForFilters("Assignee"));

            return assigneeList;
        }

        /// <summary>
        /// Returns the first out value, the slot in which XmlFile_Loaded saved the desk.
        /// </summary>
        private string getDeskChosen()
        {
            string viewIdChosen = "";
            string searchElement = "";
            string servicedeskChosen = "";
            string ticketIdChosen = "";

            DesksDataProvider.GetLastFilterBarValues(AdminId, HermesHeader.agentGuid, PartitionId, PAGE_TYPE, out viewIdChosen, out searchElement, out servicedeskChosen, out ticketIdChosen);

            return viewIdChosen;
        }

        /// <summary>
        /// Supplies values for fields with no dedicated handler, treated as desk custom-field
        /// lists; other metaobjects get an empty list.
        /// </summary>
        protected override FieldValidValueCollection OnUnhandledConstrainedStringDataRequest(string metaobjectName, string fieldName)
        {
            FieldValidValueCollection fvvList = new FieldValidValueCollection();

            if (metaobjectName.Equals("sbo_SDIncidents_List"))
            {
                string servicedeskChosen = getDeskChosen();

                // Query is desk||field||%, e.g. "IT||Location||%".
                string queryParameters = servicedeskChosen + "||" + fieldName + "||%";

                DataObject fvvRecords = CustomFieldsDataProvider.GetCustomFieldListValues(PartitionId, queryParameters);

                foreach (DataRecord row in fvvRecords.DataRecord)
                {
                    // Rows with an empty or missing listValue are skipped.
                    string customValue = row.FindValue<string>("listValue", string.Empty);

                    if (!string.IsNullOrEmpty(customValue))
                    {
                        fvvList.Add(new FieldValidValue(customValue, customValue));
                    }
                }
            }

            return fvvList;
        }
        /// <summary>
        /// Returns desk-specific values for a lookup table, or an empty list when no desk is
        /// stored; categories and assignees use their own queries and every other table name is
        /// looked up by name.
        /// </summary>
        private FieldValidValueCollection getFVVForFilters(string tableName)
        {
            FieldValidValueCollection fvvList = new FieldValidValueCollection();

            string servicedeskChosen = getDeskChosen();

            if (!string.IsNullOrEmpty(servicedeskChosen))
            {
                if (tableName == "SDCategory")
                {
                    fvvList = CategoriesDataProvider.GetCategoriesUsedInADesk(servicedeskChosen, PartitionId);
                }
                else if (tableName == "Assignee")
                {
                    fvvList = DesksDataProvider.GetAssigneesByDesk(PartitionId, HermesHeader.ScopeID, servicedeskChosen);
                }
                else
                {
                    fvvList = DesksDataProvider.GetFVVByDesk(tableName, servicedeskChosen, PartitionId);
                }
            }

            return fvvList;
        }

        #endregion

    }
}

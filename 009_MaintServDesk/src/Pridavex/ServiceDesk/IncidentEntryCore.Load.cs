/*
 * Loads an incident into an entry form and builds the form's state from it. Session state comes
 * from LoadSessionData, or from CreateSessionData when none is passed, and it must exist before
 * LoadForm runs, because an empty file name is resolved from the selected incidents and the desk
 * definition name. LoadForm picks a form definition and then trims its actions by function access.
 * LoadIncident copies one incident into the shared session fields. Create loads the field
 * controls, may drop Edit mode to View, and then fills the related-incident and task grids. Most
 * steps time themselves only when ProcessTimings debug logging is on for the partition.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Pridavex.Model;
using Pridavex.Model.Interaction;
using Pridavex.Model.CoreModels.Messaging;
using Pridavex.Application;
using Pridavex.Reporting;
using Pridavex.Reporting.Common;
using Pridavex.Model.ServiceDesk;
using Pridavex.AppFoundation.Common;

using Hermes;
using Pridavex.AppFoundation;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Asset;
using ServiceDesk.Common.DataAccess.Categories;
using System.Data.SqlClient;
using System.Data;

namespace Pridavex.ServiceDesk
{
    public abstract partial class IncidentEntryCore
    {
        /// <summary>
        /// Shared session state that the load, validation and grid methods read and write; it stays
        /// null until LoadSessionData or CreateSessionData assigns it.
        /// </summary>
        public PrivateSessionData SessionData
        {
            get { return sessionData; }
        }

        /// <summary>
        /// Casts the loaded form to the shared FormManager type, so it needs a form of that type to
        /// be loaded already; the two properties below rely on the same cast.
        /// </summary>
        public ViewComponent RootControl
        {
            get { return ((Pridavex.Model.Shared.FormManager)form).RootControl; }
        }

        public MetaComponent[] MetaObjects
        {
            get { return ((Pridavex.Model.Shared.FormManager)form).MetaObjects; }
        }

        public DataObject DataIsland
        {
            get { return ((Pridavex.Model.Shared.FormManager)form).RootDataObject; }
        }

        /// <summary>
        /// Before any session data exists, the dirty flag comes from the local isDirty field; after
        /// that, the session's own flag is used.
        /// </summary>
        public virtual bool IsDirty
        {
            get
            {
                if (sessionData == null)
                    return isDirty;
                return sessionData.IsDirty;
            }
        }

        /// <summary>
        /// Returns no title by default; derived entry types can override it to supply one.
        /// </summary>
        public virtual String WindowTitle { get { return null; } }

        /// <summary>
        /// Starts an empty session whose selection comes from GetSelectedIncidents; unlike the
        /// other branch of LoadSessionData, it does not call BuildAccessRights.
        /// </summary>
        public virtual void CreateSessionData()
        {
            sessionData = new PrivateSessionData();
            sessionData.SelectedIncidents = GetSelectedIncidents();
        }

        /// <summary>
        /// The parameter shadows the field of the same name. A null argument creates fresh state;
        /// otherwise the given state is adopted and access rights are rebuilt for it.
        /// </summary>
        public virtual void LoadSessionData(PrivateSessionData sessionData)
        {
            Stopwatch watch = null;

            // The stopwatch exists only when timing logs are enabled, so watch stays null
            // otherwise and the closing log call is skipped.
            if (SysLog.IsDebugEnabled(ServiceDeskLogs.ProcessTimings, host.PartitionID))
            {
                watch = new Stopwatch();
                watch.Start();
            }
            
            if (sessionData == null)
            {
                CreateSessionData();
            }
            else
            {
                // The this qualifier is required here, because the plain name refers to the
                // parameter.
                this.sessionData = sessionData;
                BuildAccessRights();
            }

            if (watch != null)
            {
                CommonFunctions.LogDebug(ServiceDeskLogs.ProcessTimings, host.PartitionID, "IncidentEntryCore::LoadSessionData  '{0}'", watch.Elapsed);
            }
        }

        /// <summary>
        /// Entry forms always ask for session data by default.
        /// </summary>
        public virtual bool NeedsSessionData()
        {
            return true;
        }

        /// <summary>
        /// Hook that runs before actions are filtered; derived classes can change the edit mode
        /// here, and the base leaves it unchanged.
        /// </summary>
        protected virtual void SetEditMode()
        {
            // base will always allow editing
        }

        /// <summary>
        /// Rebuilds the root container's action list so that only permitted actions remain, in
        /// their original order. It expects the root control to be a ViewFormContainer and does
        /// nothing when no form is given.
        /// </summary>
        protected void DoAllowedHandling(FormManager form)
        {
            if (form != null)
            {
                SetEditMode();
                ViewFormContainer root = this.RootControl as ViewFormContainer;

                // Holds the old list, then installs an empty collection; survivors are added back
                // one at a time below.
                ControllerReferenceCollection currentActions = root.ControllerReference;
                root.ControllerReference = new ControllerReferenceCollection();

                Int32 id;
                foreach (ControllerReference control in currentActions) 
                {
                    // An action is kept when its funcListID is not an integer, such as an empty or
                    // non-numeric value, or when the form allows that function. For example, "42"
                    // is kept only if IsFunctionAllowed(42) returns true.
                    if (!Int32.TryParse(control.funcListID, out id) || form.IsFunctionAllowed(id))
                    {
                        // The base class allows only the cancel action; derived classes widen this
                        // through IsActionAllowed.
                        if (IsActionAllowed(control.name))
                        {
                            root.ControllerReference.Add(control);
 
                            // Allowed but disabled actions stay in the list, and the matching
                            // Controller found by name is switched off.
                            if (!IsActionEnabled(control.name))
                            {
                                Controller meta = ((Pridavex.Model.Shared.FormManager)form).FindActionByName(control.name);
                                meta.enabled = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves which form definition to load, loads it through the host, applies the
        /// function-access filtering, and reports whether a form came back.
        /// </summary>
        protected virtual bool LoadForm(string fileName)
        {
            Stopwatch watch = null;

            if (SysLog.IsDebugEnabled(ServiceDeskLogs.ProcessTimings, host.PartitionID))
            {
                watch = new Stopwatch();
                watch.Start();
            }
            
            // A page path ending in .aspx is replaced by the fixed tabbed definition in the same
            // folder. For example, "a\b\Edit.aspx" becomes "a\b\Fixed_Width_Tabbed.xml". This
            // assumes the path uses backslash separators.
            if (!string.IsNullOrEmpty(fileName) && fileName.LastIndexOf(".aspx") > 0)
            {
                fileName = fileName.Remove(fileName.LastIndexOf("\\")); 
                fileName += "\\Fixed_Width_Tabbed.xml";
            }
            
            // Keeps the path that is actually requested, so it can be written to the debug log
            // later.
            string pathFileDbg = fileName;
            
            // With no file name given, the choice depends on session state, so sessionData must
            // already be set at this point.
            if (string.IsNullOrEmpty(fileName))
            {
                // determine file name
                if (sessionData.SelectedIncidents == null || sessionData.SelectedIncidents.Length == 0)
                {
                    // editing an incident that has been just created 
                    SessionData.EditMode = EditMode.EditLocate;
                    // With no selected incidents, the Locate form is used and the mode is set to
                    // EditLocate.
                    form = host.LoadForm("Incident_Locate.xml");
                    // When a private session string exists, a "||SD=FromLocate" marker is removed
                    // from it. Without that marker, the whole string is replaced with
                    // "||SD=noMarkedObjectFound".
                    if (host.HermesPrivateSession != null)
                    {
                        if (!host.HermesPrivateSession.Contains("||SD=FromLocate"))
                        {
                            host.HermesPrivateSession = "||SD=noMarkedObjectFound";
                        }
                        else
                        {
                            host.HermesPrivateSession = host.HermesPrivateSession.Replace("||SD=FromLocate", "");
                        }
                    }
                }
                else
                {
                    // An .aspx editing template is mapped to the fixed tabbed XML. The form key is
                    // then formatted from the partition, the desk definition name and the template
                    // name.
                    string templateFileName = this.EditingTemplate;
                    if (templateFileName.LastIndexOf(".aspx") > 0)
                        templateFileName = "Fixed_Width_Tabbed.xml";
                    pathFileDbg = String.Format(CommonStrings.EditingTemplates_Key, host.PartitionID, sessionData.sOrgServDeskDefn, templateFileName);
                    form = host.LoadForm(String.Format(CommonStrings.EditingTemplates_Key, host.PartitionID, sessionData.sOrgServDeskDefn, templateFileName));
                }
            }
            else
            {
                form = host.LoadForm(fileName);
            }

            // Logs the resolved path without a timing category.
            CommonFunctions.LogDebug(host.PartitionID, pathFileDbg);

            // Do the functional access handling 
            DoAllowedHandling(form);

            if (watch != null)
            {
                CommonFunctions.LogDebug(ServiceDeskLogs.ProcessTimings, host.PartitionID, "IncidentEntryCore::LoadForm  '{0}'", watch.Elapsed);
            }

            // Success means only that the host returned a form; a null form skips the access
            // handling above.
            return form != null;
        }

        /// <summary>
        /// Rebuilds the task grid's records from the current incident's tasks and then from pending
        /// session tasks. It does nothing, apart from timing, when the form has no TasksGrid meta
        /// object.
        /// </summary>
        protected void LoadTasksGrid()
        {
            Stopwatch watch = null;

            if (SysLog.IsDebugEnabled(ServiceDeskLogs.ProcessTimings, host.PartitionID))
            {
                watch = new Stopwatch();
                watch.Start();
            }

            MetaObjectType tasksMeta = this.FindMetaObject(TasksGrid);

            if (tasksMeta != null)
            {
                // In Edit mode, the grid's action references and meta items are cleared, so the
                // task grid shows no action menu.
                if (sessionData.EditMode == EditMode.Edit)
                {
                    ViewGridContainer grid = (ViewGridContainer)this.FindControlByFieldName(TasksGrid);
                    if (grid != null)
                        grid.ControllerReference.Clear();
                    if (tasksMeta != null)
                        tasksMeta.Items1.Clear();
                }

                // The data object is emptied first, so each call rebuilds the grid from scratch
                // instead of appending to it.
                DataObject tagr = this.FindDataObject(TasksGrid);
                tagr.DataRecord.Clear();

                // Tasks with a null or empty type are shown, and any type other than an exact,
                // case-sensitive "Delete" is shown too. Entries from the incident and from the
                // session list are both added, with no merging between them.
                if (sessionData.CurrentIncident != null && sessionData.CurrentIncident.Task != null)
                {
                    foreach (TaskDetail t in sessionData.CurrentIncident.Task)
                    {
                        if (string.IsNullOrEmpty(t.TaskType))
                        {
                            AddTask(tagr, t);
                        }
                        else if (!t.TaskType.Equals("Delete"))
                        {
                            AddTask(tagr, t);
                        }
                    }
                }

                if (sessionData.Tasks != null && sessionData.Tasks.Count > 0)
                {
                    foreach (TaskDetail task in sessionData.Tasks)
                    {
                        if (string.IsNullOrEmpty(task.TaskType))
                        {
                            AddTask(tagr, task);
                        }
                        else if (!task.TaskType.Equals("Delete"))
                        {
                            AddTask(tagr, task);
                        }
                    }
                }

                // The total record count is set to match the rows just added.
                tagr.totalRecords = tagr.DataRecord.Count;
            }
            if (watch != null)
            {
                CommonFunctions.LogDebug(ServiceDeskLogs.ProcessTimings, host.PartitionID, "IncidentEntryCore::LoadTaskGrid  '{0}'", watch.Elapsed);
            }
        }

        /// <summary>
        /// Fills the related-incidents grid and then always calls LoadTasksGrid, even when the form
        /// has no related-incidents meta object.
        /// </summary>
        protected virtual void LoadGrids()
        {
            Stopwatch watch = null;

            if (SysLog.IsDebugEnabled(ServiceDeskLogs.ProcessTimings, host.PartitionID))
            {
                watch = new Stopwatch();
                watch.Start();
            }

            MetaObjectType relateMeta = this.FindMetaObject(FieldRelatedIncidents);

            if (relateMeta != null)
            {
                // In Edit mode, the related-incidents grid keeps only the ViewRelated action: its
                // view references are hidden and its meta controllers are removed.
                if (sessionData.EditMode == EditMode.Edit)
                {
                    // just showing the related incidents allow menu
                    ViewGridContainer grid = (ViewGridContainer)this.FindControlByFieldName(FieldRelatedIncidents);

                    if (grid != null)
                    {
                        foreach (ControllerReference cr in grid.ControllerReference)
                        {
                            if (cr.name != "ViewRelated")
                                cr.hidden = true;
                        }
                    }

                    // hide all but View for edit pages ( non-Locate )
                    for (int i = relateMeta.Items1.Count - 1; i >= 0; i--)
                    {
                        // The loop walks backward, so removing an item does not shift the indexes
                        // still to be visited.
                        Controller c = relateMeta.Items1[i];
                        if (c.name != "ViewRelated")
                            relateMeta.Items1.Remove(c);
                    }

                }

                // Rows come from the incident's existing relations first and then from incidents
                // queued to be linked, with no removal of duplicates.
                DataObject relatedIncidentsDataObject = this.FindDataObject(FieldRelatedIncidents);
                relatedIncidentsDataObject.DataRecord.Clear();

                if (sessionData.CurrentIncident != null && sessionData.CurrentIncident.RelatedIncidents != null)
                {
                    foreach (RelatedIncident i in sessionData.CurrentIncident.RelatedIncidents)
                    {
                        AddRelatedIncident(relatedIncidentsDataObject, i);
                    }
                }

                if ( sessionData.IncidentsToLink != null)
                {
                    foreach (RelatedIncident i in sessionData.IncidentsToLink)
                    {
                        AddRelatedIncident(relatedIncidentsDataObject, i);
                    }
                }
                relatedIncidentsDataObject.totalRecords = relatedIncidentsDataObject.DataRecord.Count;
                
            }
            if (watch != null)
            {
                CommonFunctions.LogDebug(ServiceDeskLogs.ProcessTimings, host.PartitionID, "IncidentEntryCore::LoadGrids  '{0}'", watch.Elapsed);
            }

            // The LoadGrids timing is logged before this call, so the task grid's time is not
            // included in it.
            LoadTasksGrid();
        }

        /// <summary>
        /// Makes the incident form read-only. It marks IncidentForm not editable, removes note
        /// sections from formGeneral and historyForm, clears the note grid's actions, and leaves
        /// only ViewRelated in the related-incidents actions.
        /// </summary>
        protected virtual void DisableEdit(Boolean enable)
        {
            ViewFormContainer incidentForm = (ViewFormContainer)FindControlByFieldName("IncidentForm");
            if (incidentForm != null)
            {
                incidentForm.editable = false;
            }

            // Use the form, default to the main form
            ViewFormContainer formContainer = (ViewFormContainer)FindControlByFieldName("formGeneral");
            // When formGeneral is absent, the note section is looked up under IncidentForm
            // instead.
            if (formContainer == null)
            {
                formContainer = incidentForm;
            }

            ViewSectionContainer notesSection = (ViewSectionContainer)this.FindControlByFieldName("noteSection", formContainer);
            if (notesSection != null)
            {
                // The section is removed only when it is a direct item of the chosen container.
                if (formContainer.Items.Contains(notesSection))
                    formContainer.Items.Remove(notesSection);
            }

            // Use the form, default to the main form
            formContainer = (ViewFormContainer)FindControlByFieldName("historyForm");
            // The history form uses the same fallback to IncidentForm, and formContainer then
            // stays set to it for the note grid lookup below.
            if (formContainer == null)
            {
                formContainer = incidentForm;
            }

            notesSection = (ViewSectionContainer)this.FindControlByFieldName("noteSection", formContainer);
            if (notesSection != null)
            {
                if (formContainer.Items.Contains(notesSection))
                    formContainer.Items.Remove(notesSection);
            }

            // hide the add/delete menu items
            ViewGridContainer gridContainer = (ViewGridContainer)this.FindControlByFieldName("noteGrid", formContainer);
            // clear the Controller reference which will result in no action menu
            if (gridContainer != null)
                gridContainer.ControllerReference.Clear();

            // The noteGrid meta object is found by name alone, so its items are cleared whichever
            // container held the grid.
            MetaObjectType gridMeta = this.FindMetaObject("noteGrid");
            if (gridMeta != null)
                gridMeta.Items1.Clear();

            // Related Incidents read-only changes are handled from the Controller datafield's .hidden = true value
            gridContainer = (ViewGridContainer)this.FindControlByFieldName(FieldRelatedIncidents);

            if (gridContainer != null)
            {
                foreach (ControllerReference cr in gridContainer.ControllerReference)
                {
                    if (cr.name != "ViewRelated")
                        cr.hidden = true;
                }
            }

            // hide the add/delete menu items
            gridMeta = this.FindMetaObject(FieldRelatedIncidents);
            if (gridMeta != null)
            {
                // Controllers are collected first and removed afterward, so the list is not
                // changed while it is being indexed.
                List<Controller> markedItemsForDelete = new List<Controller>();
                for ( int i = 0; i < gridMeta.Items1.Count; i++ ) 
                {
                      Controller c = gridMeta.Items1[i];
                      if (c.name != "ViewRelated")
                          markedItemsForDelete.Add(c);
                }

                foreach (Controller c in markedItemsForDelete)
                    gridMeta.Items1.Remove(c);
            }

        }

        /// <summary>
        /// Fetches an incident and copies its fields into the session. It returns false and clears
        /// the session's desk definition when the incident is not found.
        /// </summary>
        protected bool LoadIncident(string incidentNumber, Boolean bFromFieldControl = false)
        {
            bool success = false;
            Stopwatch watch = null;

            if (SysLog.IsDebugEnabled(ServiceDeskLogs.ProcessTimings, host.PartitionID))
            {
                watch = new Stopwatch();
                watch.Start();
            }

            // Incident staff is refreshed only when the session has no desk definition yet;
            // otherwise the session's definition is reused for the incident.
            Boolean refreshIncidentStaff = (SessionData.ServiceDeskDefinition != null ? false : true);// When the sessionData contains the service desk, do not update the incident staff members
            Incident inc = GetIncident(incidentNumber, refreshIncidentStaff);

            if (watch != null)
            {
                CommonFunctions.LogDebug(ServiceDeskLogs.ProcessTimings, host.PartitionID, "IncidentEntryCore::LoadIncident::GetIncident  '{0}'", watch.Elapsed);
            }

            // Clearing the definition means the next load requests a staff refresh.
            if (inc == null)
            {
                SessionData.ServiceDeskDefinition = null;
                success = false;
            }
            else
            {
                if (!refreshIncidentStaff)
                {
                    inc.ServiceDeskDefinition = SessionData.ServiceDeskDefinition;
                }

                PrivateSessionData tempsd = SessionData;

                tempsd.CurrentIncident = inc;
                tempsd.bArchive = inc.IsArchived;
                tempsd.bNoNotify = inc.Notify;

                // sAssignee carries a type prefix: "U" plus a user, "P" plus a pool participant
                // ref, or "D" plus a pool name. Other assignee types get XmlNullValue, and an
                // unspecified type gets an empty string.
                if (inc.AssigneeTypeSpecified)
                {
                    if (inc.AssigneeType == AssigneeType.Pool)
                    {
                        // The exact-type check means only IncidentEntryCoreEdit itself, not its
                        // subclasses, assigns a pool incident flagged as pool assignee to the
                        // current user.
                        if (inc.IsPoolAssigneeSpecified && (inc.IsPoolAssignee == true) && (this.GetType() == typeof(IncidentEntryCoreEdit)))
                        {
                            tempsd.sAssignee = "U" + CurrentUserName;
                        }
                        else
                        {
                            // The pool name comes from the PoolName message formatted with the
                            // assignee. The first pool participant whose Value equals it supplies
                            // the ref; if none match, sAssignee keeps whatever value it had
                            // before.
                            string poolName = string.Format(GetMessage("PoolName"), inc.Assignee);

                            if (inc.ServiceDeskDefinition != null && inc.ServiceDeskDefinition.Participants != null)
                            {
                                if (bFromFieldControl)
                                {
                                    tempsd.sAssignee = "D" + poolName;
                                }
                                else
                                {
                                    foreach (Participant pv in inc.ServiceDeskDefinition.Participants)
                                    {
                                        if (pv.isPool && poolName.Equals(pv.Value))
                                        {
                                            string refVal = "P" + pv.@ref;
                                            {
                                                tempsd.sAssignee = refVal;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                tempsd.sAssignee = String.Empty;
                            }
                        }
                    }
                    else if (inc.AssigneeType == AssigneeType.User)
                    {
                        tempsd.sAssignee = "U" + inc.Assignee;
                    }
                    else
                    {
                        tempsd.sAssignee = Util.XmlNullValue;
                    }
                }
                else
                {
                    tempsd.sAssignee = String.Empty;
                }

                // Retrieve Category from CategoryDefRef, because the incidentCategoryName doesn't contain the full hierarchy
                if (string.IsNullOrEmpty(inc.Category) == false) // if null, the category level of the session data will be set to nill at the following statements
                {
                    // Loads the category chain for the incident's category ref, ordered by LEVEL
                    // descending. Rows one through five fill sCategory through sCategory5, and any
                    // later rows are ignored.
                    DataManager dataManager = new DataManager(CommonStrings.ApplicationName, false);

                    dataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, host.PartitionID);
                    dataManager.AddParameter("@ref", SqlDbType.VarChar, ParameterDirection.Input, defaultWidth, inc.Category);
                    string sqlRead = "select * from [kasadmin].[fn_GetCategoryParentsByRef](@ref, @PartitionID) ORDER BY [LEVEL] desc";
                    using (SqlDataReader rdr = dataManager.ExecuteDataReader(sqlRead, CommandType.Text))
                    {
                        // For example, three rows set sCategory, sCategory2 and sCategory3, and
                        // leave sCategory4 and sCategory5 at their previous values.
                        int count = 1;
                        while (rdr.Read())
                        {
                            string val = rdr["ref"].ToString();

                            switch (count)
                            {
                                case 1:
                                    tempsd.sCategory = val;
                                    break;
                                case 2:
                                    tempsd.sCategory2 = val;
                                    break;
                                case 3:
                                    tempsd.sCategory3 = val;
                                    break;
                                case 4:
                                    tempsd.sCategory4 = val;
                                    break;
                                case 5:
                                    tempsd.sCategory5 = val;
                                    break;
                            }
                            count++;
                        }
                    }
                }
                else
                {
                    // Only the first level is set to the null marker here; levels two to five keep
                    // their earlier values.
                    tempsd.sCategory = Util.XmlNullValue;
                }

                tempsd.sContactEmail = inc.OrganizationStaffEmail;
                tempsd.sDescription = inc.Description;
                tempsd.sIncidentNo = incidentNumber;
                tempsd.sMachine = inc.Machine;

                if (inc.MachineGuidSpecified)
                {
                    tempsd.dMachineID = inc.MachineGuid;
                }

                tempsd.sMachineGroupID = inc.MachineGroup;
                tempsd.sOrganization = inc.OrganizationName;
                tempsd.sOrganizationID = inc.Organization;
                // Only the first address line is copied.
                if (inc.OrgAddress != null && inc.OrgAddress.Address != null && inc.OrgAddress.Address.Length > 0)
                {
                    tempsd.sOrganizationAddress = inc.OrgAddress.Address[0];
                }
                if (inc.OrgAddress != null)
                {
                    tempsd.sOrganizationAddressCity = inc.OrgAddress.City;
                    tempsd.sOrganizationAddressState = inc.OrgAddress.State;
                    tempsd.sOrganizationAddressZipCode = inc.OrgAddress.Zip;
                    tempsd.sOrganizationAddressCountry = inc.OrgAddress.Country;
                }

                // A missing ServiceDeskDefinition leaves the desk name and the custom fields
                // below empty.
                tempsd.sOrgServDeskDefn = inc.ServiceDeskDefinition != null ? inc.ServiceDeskDefinition.Name : null;
                tempsd.sOwner = inc.Owner;
                tempsd.sParticipant = inc.Participant;
                // The partner user is taken from the same Owner value as sOwner.
                tempsd.sPartnerUser = inc.Owner;
                tempsd.sPolicy = inc.Policy;
                tempsd.sPriority = NullableValue(inc.Priority);
                tempsd.sSeverity = NullableValue(inc.Severity);
                tempsd.sSolutionDesc = inc.ResolutionNote;
                tempsd.sSolutionType = NullableValue(inc.Resolution);
                tempsd.sStaff = inc.OrganizationStaffName;
                tempsd.sStage = inc.Stage;
                tempsd.sStatus = NullableValue(inc.Status);
                tempsd.sSubmitterEmailAddr = inc.SubmitterEmail;
                tempsd.sSubmitterName = inc.Submitter;
                tempsd.sContactPhone = inc.SubmitterPhone;

                // The work order is fetched from the host only when the incident carries a work
                // order number.
                if (!string.IsNullOrEmpty(inc.WorkOrder))
                {
                    string sWorkOrder = inc.WorkOrder;
                    tempsd.WorkOrderNumber = inc.WorkOrder;
                    tempsd.WorkOrder = host.GetWorkOrder(sWorkOrder);
                }

                // Each date is copied only when its Specified flag is set; an unflagged date
                // leaves the session's previous value in place.
                if (inc.CreateDateTimeSpecified)
                {
                    tempsd.dtCreate = inc.CreateDateTime;
                }
                if (inc.LastEditDateTimeSpecified)
                {
                    tempsd.dtEdit = inc.LastEditDateTime;
                }
                if (inc.CloseDateTimeSpecified)
                {
                    tempsd.dtClosed = inc.CloseDateTime;
                }
                if (inc.ExpectedCompletionDateSpecified)
                {
                    tempsd.dtDueDate = inc.ExpectedCompletionDate;
                }
                if (inc.CurrentStageEscalationDateTimeSpecified)
                {
                    tempsd.dtEscalation = inc.CurrentStageEscalationDateTime;
                }
                if (inc.CurrentGoalDateTimeSpecified)
                {
                    tempsd.dtGoal = inc.CurrentGoalDateTime;
                }
                if (inc.PromisedDateSpecified)
                {
                    tempsd.dtPromised = inc.PromisedDate;
                }
                if (inc.ActualResolutionDateSpecified)
                {
                    tempsd.dtResolution = inc.ActualResolutionDate;
                }
                if (inc.SubmitterTypeSpecified)
                {
                    tempsd.sSubmitterType = inc.SubmitterType.ToString();
                }
                tempsd.sSummary = inc.Summary;

                tempsd.ServiceDeskDefinition = inc.ServiceDeskDefinition;

                tempsd.EditingTemplate = EditingTemplate;

                // An asset ID of 0 counts as none and is not copied. The name lookup below uses
                // the session's ID, which may still hold a value from an earlier load.
                if (inc.InventoryAssetID != 0)
                {
                    tempsd.InventoryAssetID = inc.InventoryAssetID;
                }

                // Retrieve and set the named value
                if (tempsd.InventoryAssetID != null)
                {
                    DataRecord asset = AssetDataProvider.GetAssetByID((decimal)sessionData.InventoryAssetID, host.PartitionID);
                    if (asset != null)
                    {
                        tempsd.InventoryAssetName = asset.GetStringField("DisplayName");
                    }
                }

                // Records the moment this incident was loaded into the session.
                tempsd.dtStart = System.DateTime.Now;

                CustomFieldType[] definitionFields = inc.ServiceDeskDefinition != null ? inc.ServiceDeskDefinition.CustomFields : null;
                if (definitionFields != null)
                {
                    // use the column name
                    // be case insensitive
                    Dictionary<string, string> transmittedValues = new Dictionary<string, string>();
                    if (inc.CustomFields != null)
                    {
                        foreach (CustomField cf in inc.CustomFields)
                        {
                            if (!String.IsNullOrEmpty(cf.fieldName))
                            {
                                string key = cf.fieldName.ToLower();

                                if (!transmittedValues.ContainsKey(key))
                                    transmittedValues.Add(key, cf.Value);
                                else
                                {
                                    // handle duplication, only use the non-default
                                    foreach (CustomFieldType c in definitionFields)
                                    {
                                        if (key.Equals(c.FieldName, StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            if (cf.Value != c.DefaultValue)
                                                transmittedValues[key] = cf.Value;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // A new dictionary is built with one entry per definition field, using the
                    // incident's value or else the default; incident values whose names are not in
                    // the definition are dropped.
                    tempsd.CustomFieldValues = new StringDictionary();

                    foreach (CustomFieldType cft in definitionFields)
                    {
                        string value;
                        string key = cft.FieldName.ToLower();

                        if (transmittedValues.ContainsKey(key))
                            value = transmittedValues[key];
                        else
                            value = cft.DefaultValue;

                        // Boolean values are lowercased, so "True" becomes "true", and an empty
                        // Date value becomes "!NULL!".
                        if (cft.FieldFormat == FieldFormat.Boolean)
                        {
                            value = value.ToLower();
                        }
                        // Default value is not set for Date picker field
                        else if ((cft.FieldFormat == FieldFormat.Date) && string.IsNullOrEmpty(value))
                        {
                            value = "!NULL!";
                        }

                        tempsd.CustomFieldValues.Add(key, value);
                    }
                }

                if (inc.WorkPerformedDateTimeSpecified)
                {
                    // This writes through the sessionData field, which is the same object as
                    // tempsd here.
                    sessionData.dtWorkPerformed = inc.WorkPerformedDateTime;
                }

                // clear out
                SessionData.dHoursWorked = null;
                // Per-edit entry fields such as hours worked, the note and the toggled notes are
                // reset, so a reload starts with no pending input.
                SessionData.sNote = null;
                SessionData.ToggledNotes = null;

                // A selected contact is built only when the incident has an organization ref. Its
                // contact name is added only when a staff ref exists, and its phone comes from the
                // submitter phone.
                if (!string.IsNullOrEmpty(inc.Organization))
                {
                    tempsd.SelectedContact = new SelectedContact();
                    tempsd.SelectedContact.Organization = new RefItem();
                    tempsd.SelectedContact.Organization.@ref = inc.Organization;
                    tempsd.SelectedContact.Organization.Value = inc.OrganizationName;
                    if (inc.OrgIDSpecified)
                    {
                        tempsd.SelectedContact.Organization.id = inc.OrgID;
                    }

                    if (!string.IsNullOrEmpty(inc.OrganizationStaff))
                    {
                        tempsd.SelectedContact.ContactName = new RefItem();

                        tempsd.SelectedContact.ContactName.Value = inc.OrganizationStaffName;
                        tempsd.SelectedContact.ContactName.@ref = inc.OrganizationStaff;
                    }

                    tempsd.SelectedContact.PhoneNumber = tempsd.sContactPhone;
                }

                success = true;
                if (watch != null)
                {
                    CommonFunctions.LogDebug(ServiceDeskLogs.ProcessTimings, host.PartitionID, "IncidentEntryCore::LoadIncident  '{0}'", watch.Elapsed);
                }
            }

            return success;
        }

        /// <summary>
        /// The base class allows only cancel, so DoAllowedHandling removes every other action
        /// unless a derived class overrides this.
        /// </summary>
        protected virtual bool IsActionAllowed(String actionName)
        {
            return actionName == ActionCancel;
        }

        protected virtual bool IsActionEnabled(String actionName)
        {
            return true;
        }

        /// <summary>
        /// Returns the text unchanged.
        /// </summary>
        protected String FormatAttachments(string text)
        {
            return text;
        }

        /// <summary>
        /// Any field change marks the session dirty; returning false reports the change as not
        /// handled here.
        /// </summary>
        protected virtual bool OnFieldChanged(string name, string value)
        {
            sessionData.IsDirty = true;
            return false;
        }

        /// <summary>
        /// Requires a summary, then lets each mapped field validate itself against one shared
        /// binding context.
        /// </summary>
        protected virtual void ValidateControls()
        {
            DataBindingContext context = new DataBindingContext(sessionData, host, accessRights);

            // Summary
            if (string.IsNullOrEmpty(sessionData.sSummary))
            {
                AddValidationMessage(FieldSummary, KS_MESSAGE_TYPES.CLIENT_EXCLAMATION, GetMessage("NoSummary"));
            }

            foreach (KeyValuePair<string, FieldMap> mapping in controls)
            {
                mapping.Value.Validate(context);
            }
        }

        /// extract the category values based on the refName
        private FieldValidValueCollection prefillCategory(string refName, int level, string deskRef)
        {
            // Unlike the other methods in this class, this one times itself and logs on every
            // call, without checking whether debug logging is enabled.
            Stopwatch watch = new Stopwatch();
            watch.Start();
            
            FieldValidValueCollection collection = new FieldValidValueCollection();
            // Level 1 lists the desk's top categories by deskRef; any other level lists the
            // children of refName.
            if (level == 1)
            {
                collection = CategoriesDataProvider.GetCategoriesFVV(host.PartitionID, deskRef);
            }
            else
            {
                collection = CategoriesDataProvider.GetCategoriesChildFVV(host.PartitionID, refName);
            }
            watch.Stop();
            CommonFunctions.LogDebug(ServiceDeskLogs.ProcessTimings, host.PartitionID, "IncidentEntryCore::prefillCategory  '{0}'", watch.Elapsed);
            return collection;
        }

        /// <summary>
        /// Builds the form's contents. It clears the form unless validation errors are pending,
        /// loads the field controls, and may drop to View mode before filling the grids.
        /// </summary>
        public void Create()
        {
            Stopwatch watch = null;

            if (SysLog.IsDebugEnabled(ServiceDeskLogs.ProcessTimings, host.PartitionID))
            {
                watch = new Stopwatch();
                watch.Start();
            }
            if (!hasValidationErrors)
            {
                form = null;
            }

            LoadFieldControls();

            DataBindingContext context = new DataBindingContext(sessionData, host, accessRights);
            // An Edit session with no editable fields becomes View, so LoadGrids then skips its
            // Edit-only action pruning.
            if (!HasEditableFields(context, viewForm) && sessionData.EditMode == EditMode.Edit)
                SessionData.EditMode = EditMode.View;

            LoadGrids();

            if (watch != null)
            {
                CommonFunctions.LogDebug(ServiceDeskLogs.ProcessTimings, host.PartitionID, "IncidentEntryCore::Create  '{0}'", watch.Elapsed);
            }
        }
    }

}

/*
 * Handles the named commands that the incident entry form raises, and turns each one into a
 * `FormCommandResponse` that tells the caller whether to repaint the form, close the window or do
 * nothing. Every case works on the shared `sessionData`. Most cases then call `LoadFieldControls`
 * and `LoadGrids` so that the form shows the changed state, and many hand values to the host
 * through `host.SerializeOutput`. The save commands follow one order: `ValidateControls`, then
 * `WriteTransaction` only if there are no validation errors, then `Create` and a rebind.
 * `GetSelectedStageValue` serves the related-incident view, and `FillInOrgFields` copies a chosen
 * contact's organization into the session and into the form fields.
 */
namespace Pridavex.ServiceDesk
{
    using Pridavex.AppFoundation.Common;
    using Pridavex.Model.Interaction;
    using Pridavex.Model.ServiceDesk;
    using global::ServiceDesk.Common;
    using global::ServiceDesk.Common.DataAccess.Defaults;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;

    public abstract partial class IncidentEntryCore
    {
        /// <summary>
        /// The response starts as None and is changed only by the cases that need a repaint or a
        /// window close. A command name that matches no case has no side effects and returns None.
        /// </summary>
        public virtual FormCommandResponse OnFormCommand(string commandName)
        {
            // The stopwatch is created only when debug logging is on for the entry form in this
            // partition. Otherwise it stays null and the timing log at the end of each save case
            // is skipped.
            Stopwatch watch = null;
            FormCommandResponse response = FormCommandResponse.None;

            // The save cases pass `o` as the out parameter of `WriteTransaction`. `ActionSave`
            // then chooses its follow-up steps from it. Its initial false matters only to cases
            // that never write.
            bool o = false;

            switch (commandName)
            {
                case "WorkOrderChanged":
                    // Only a repaint with reloaded controls and grids is needed here. No session
                    // value changes.
                    response = FormCommandResponse.Repaint;

                    this.LoadFieldControls();
                    this.LoadGrids();
                    break;

                case "LineItemChanged":
                    // This scans the work order lines for the one whose ID string equals the
                    // selected line. A match copies its resource type, default rate and activity
                    // type into the session. There is no break, so if several lines share the ID
                    // the last one wins. If none match, the session is left as it was. The
                    // response stays None.
                    foreach (WorkOrderActivity activity in this.sessionData.WorkOrder.Lines)
                        if (sessionData.WorkOrderLine.Equals(activity.ID.ToString()))
                        {
                            sessionData.ResourceType = activity.ResourceTypeID.ToString();
                            sessionData.BillRate = activity.DefaultResourceRate;

                            // `ActivityTypeID` is nullable. A missing activity type is stored as
                            // `Hermes.Util.XmlNullValue`, the same value the `ResourceTypeChanged`
                            // case tests for.
                            if (activity.ActivityTypeID != null)
                                sessionData.ActivityType = activity.ActivityTypeID.Value.ToString();
                            else
                                sessionData.ActivityType = Hermes.Util.XmlNullValue;
                        }

                    this.LoadFieldControls();
                    this.LoadGrids();

                    break;

                case "ResourceTypeChanged":
                    // The lookup is skipped when no resource type is chosen, meaning the value is
                    // empty or equals `Hermes.Util.XmlNullValue`. The break inside the loop means
                    // the first resource type with a matching ID supplies the rate.
                    if (!string.IsNullOrEmpty(sessionData.ResourceType)
                        && sessionData.ResourceType != Hermes.Util.XmlNullValue)
                        foreach (ResourceType type in this.ResourceTypes)
                            if (sessionData.ResourceType.Equals(type.ID.ToString()))
                            {
                                sessionData.BillRate = type.BillRate;

                                // The assignment inside the condition sets `UseOverrideRate` to
                                // true exactly when the type has an override rate. `OverrideRate`
                                // is written only in that case, so when the flag is false it keeps
                                // whatever value it held before.
                                if (sessionData.UseOverrideRate = type.OverrideRate != null)
                                    sessionData.OverrideRate = type.OverrideRate.Value;

                                break;
                            }

                    this.LoadFieldControls();
                    this.LoadGrids();

                    // After the reload, the history tab is marked selected so that the repainted
                    // form opens on it. Both flags are set together, and nothing happens if the
                    // form has no control named `historyTab`.
                    ViewTabstripContainerTab tab = (ViewTabstripContainerTab)FindControlByFieldName("historyTab");

                    if (tab != null)
                    {
                        tab.isSelected = true;
                        tab.isSelectedSpecified = true;
                    }

                    response = FormCommandResponse.Repaint;
                    break;

                case "ShowOrgDetail":
                    // This hands the selected organization's ID to the host under the list key.
                    // The form itself is not changed, so no repaint is requested.
                    host.SerializeOutput("sdb_Organizations_List", SessionData.sOrganizationID);
                    break;

                case ActionChangeEntryForm:
                    // Switching the entry form rebuilds the controls and grids from the current
                    // session, then repaints.
                    LoadFieldControls();
                    LoadGrids();

                    response = FormCommandResponse.Repaint;

                    break;

                case "ViewRelated":
                    // Only the first marked row of the related-incidents grid is shown. When
                    // nothing is marked, the case does nothing at all.
                    string[] objs = this.GetMarkedObjects(FieldRelatedIncidents);

                    if (objs != null && objs.Length > 0)
                    {
                        // The incident's service desk definition supplies the code lists used
                        // below to turn the stored codes into display values.
                        Incident incident = this.GetIncident(objs[0], true);
                        ServiceDeskDefinition sd = incident.ServiceDeskDefinition;

                        DataObject relatedIncidentsForm = FindDataObject("RelatedIncidentForm");

                        // One record in `RelatedIncidentForm` is reused. It is created on first
                        // use, so each view overwrites the same record instead of adding another.
                        if (relatedIncidentsForm.DataRecord.Count == 0)
                            relatedIncidentsForm.DataRecord.Add(new DataRecord());

                        DataRecord record = relatedIncidentsForm.DataRecord[0];

                        SetFieldValue(record, "txtPriority", GetCodeRef(sd.Priority, incident.Priority));
                        SetFieldValue(record, "desc", incident.Description);

                        if (incident.Notes != null)
                        {
                            StringBuilder sb = new StringBuilder();

                            // A hidden note is included only when the first access-rights entry
                            // grants `ViewHiddenNotes`. Notes are joined with two HTML line breaks
                            // between them and none at the start; for example, visible notes a, b
                            // and c give "a<br/><br/>b<br/><br/>c".
                            foreach (Note note in incident.Notes)
                                if (!note.Hidden || (sd.AccessRights != null && sd.AccessRights[0].ViewHiddenNotes))
                                {
                                    if (sb.Length > 0)
                                        sb.Append("<br/><br/>");

                                    sb.Append(note.Text);
                                }

                            SetFieldValue(record, "txtNotes", sb.ToString());
                        }

                        SetFieldValue(record, "SDSUMMARY", incident.Summary);
                        // Status, stage, severity, category and resolution are written only when
                        // the incident has a value. Otherwise the reused record keeps whatever an
                        // earlier view put in that field.
                        if (!string.IsNullOrEmpty(incident.Status))
                            SetFieldValue(record, "status", GetCodeRef(sd.Status, incident.Status));

                        if (!string.IsNullOrEmpty(incident.Stage))
                            SetFieldValue(record, "stage", GetSelectedStageValue(sd.Stages, incident.Stage));

                        if (!string.IsNullOrEmpty(incident.Severity))
                            SetFieldValue(record, "severity", GetCodeRef(sd.Severity, incident.Severity));

                        if (!string.IsNullOrEmpty(incident.Category))
                        {
                            // The incident category is lowercased before it is matched against the
                            // refs returned by `GetCategories`.
                            RefItem[] categories = GetCategories(sd);
                            SetFieldValue(record, "category", GetCodeRef(categories, incident.Category.ToLower()));
                        }

                        if (!string.IsNullOrEmpty(incident.Resolution))
                            SetFieldValue(record, "resolution", GetCodeRef(sd.Resolution, incident.Resolution));

                        SetFieldValue(record, "submitterName", incident.Submitter);
                        SetFieldValue(record, "assignee", incident.Assignee);
                        SetFieldValue(record, "Owner", incident.Owner);
                        SetFieldValue(record, "orgName", incident.OrganizationName);
                        SetFieldValue(record, "Staffid", incident.OrganizationStaffName);
                        SetFieldValue(record, "Machine", incident.Machine);

                        // The creation date is always written. The other dates are skipped when
                        // they equal `DateTime.MinValue`, which this code treats as "not set".
                        // `ToString` formats each date with the current culture.
                        SetFieldValue(record, "creationdttm", incident.CreateDateTime.ToString());
                        if (incident.LastEditDateTime != DateTime.MinValue)
                            SetFieldValue(record, "editdttm", incident.LastEditDateTime.ToString());
                        if (incident.CloseDateTime != DateTime.MinValue)
                            SetFieldValue(record, "closeddttm", incident.CloseDateTime.ToString());
                        if (incident.ExpectedCompletionDate != DateTime.MinValue)
                            SetFieldValue(record, "duedttm", incident.ExpectedCompletionDate.ToString());
                        if (incident.PromisedDate != DateTime.MinValue)
                            SetFieldValue(record, "promisedttm", incident.PromisedDate.ToString());

                        SetFieldValue(record, "ServiceDeskName", incident.ServiceDeskDefinition.Name);

                        // Only the grids are reloaded, and the response stays None.
                        this.LoadGrids();
                    }

                    break;

                case "FindMachine":
                    // Nothing is sent unless a contact has been selected. The chosen
                    // organization's ref is always sent. `hasPrimaryContact` becomes true only
                    // when the contact name has both a value and a ref and the session has staff
                    // text, and the flag is sent in either case.
                    if (sessionData.SelectedContact != null)
                    {
                        host.SerializeOutput("chosenOrg", this.sessionData.SelectedContact.Organization.@ref);

                        bool hasPrimaryContact = false;

                        if ((sessionData.SelectedContact.ContactName != null)
                            && (sessionData.SelectedContact.ContactName.Value != null)
                            && (!string.IsNullOrEmpty(sessionData.SelectedContact.ContactName.@ref))
                            && (!string.IsNullOrEmpty(sessionData.sStaff)))
                        {
                            hasPrimaryContact = true;
                            host.SerializeOutput("currentPrimaryContact", sessionData.SelectedContact.ContactName.Value);
                        }

                        host.SerializeOutput("hasPrimaryContact", hasPrimaryContact);
                    }

                    break;

                case "LocateContactPhone":
                case "LocateContactName":
                    // Both phone and name lookups search by contact rather than by organization.
                    // The staff and organization filters are passed on when present. At most one
                    // `LookupFilter` follows: by contact name if staff is set, otherwise by
                    // organization ID if that is set, otherwise none.
                    host.SerializeOutput("LookupByOrg", "false");

                    if (!string.IsNullOrEmpty(sessionData.sStaff))
                        host.SerializeOutput("LookupStaffFilter", this.sessionData.sStaff);

                    // `sOrganization` is tested only for null, so an empty organization name is
                    // still sent as a filter.
                    if (sessionData.sOrganization != null)
                        host.SerializeOutput("LookupOrgFilter", this.sessionData.sOrganization);

                    // The break inside this block ends the case. When a contact name filter is
                    // sent, the organization-ID filter below is never sent as well.
                    if (!string.IsNullOrEmpty(sessionData.sStaff))
                    {
                        LookupFilter filter01 = new LookupFilter();

                        filter01.ContactName = sessionData.sStaff;
                        host.SerializeOutput("LookupFilter", filter01);

                        break;
                    }

                    if (!string.IsNullOrEmpty(sessionData.sOrganizationID))
                    {
                        LookupFilter filter02 = new LookupFilter();

                        filter02.OrgRef = sessionData.sOrganizationID;
                        host.SerializeOutput("LookupFilter", filter02);
                    }

                    break;

                case "LocateContactOrg":
                    // This lookup searches by organization. A filter on organization name is sent
                    // only when the session holds an organization name.
                    host.SerializeOutput("LookupByOrg", "true");

                    if (sessionData.sOrganization != null)
                    {
                        LookupFilter filter03 = new LookupFilter();

                        filter03.OrganizationName = sessionData.sOrganization;
                        host.SerializeOutput("LookupFilter", filter03);

                        host.SerializeOutput("LookupOrgFilter", this.sessionData.sOrganization);
                    }

                    break;

                case "OpenIncident":
                    // A blank incident number and a number that `LoadIncident` rejects both end
                    // the same way: the form is reloaded and an `InvalidIncidentNo` error is
                    // attached to the incident number field. All three paths repaint.
                    if (!string.IsNullOrEmpty(SessionData.sNewIncidentNo))
                    {
                        if (LoadIncident(SessionData.sNewIncidentNo, false))
                        {
                            // A successful load opens the incident for editing.
                            this.SessionData.EditMode = EditMode.EditRequest;

                            // The incident is read again to get its stored number. `sIncidentNo`
                            // and the single-entry `SelectedIncidents` array take that value, not
                            // the typed text.
                            Incident inc = GetIncident(SessionData.sNewIncidentNo, true);

                            this.SessionData.sIncidentNo = inc.IncidentNumber;
                            this.SessionData.SelectedIncidents = new string[]{inc.IncidentNumber};

                            LoadForm(string.Empty);
                            Create();
                        }
                        else
                        {
                            LoadForm(string.Empty);
                            this.AddValidationMessage(
                                FieldIncidentNumber, KS_MESSAGE_TYPES.ERROR, this.GetMessage("InvalidIncidentNo"));
                        }
                    }
                    else
                    {
                        LoadForm(string.Empty);
                        this.AddValidationMessage(FieldIncidentNumber, KS_MESSAGE_TYPES.ERROR, this.GetMessage("InvalidIncidentNo"));
                    }

                    response = FormCommandResponse.Repaint;
                    break;

                case "ViewIncident":
                    // This follows the same steps as `OpenIncident`. The only difference is that a
                    // successful load sets `EditMode.View` instead of `EditRequest`.
                    if (!string.IsNullOrEmpty(SessionData.sNewIncidentNo))
                    {
                        if (LoadIncident(SessionData.sNewIncidentNo, false))
                        {
                            this.SessionData.EditMode = EditMode.View;

                            Incident inc = GetIncident(SessionData.sNewIncidentNo, true);

                            this.SessionData.sIncidentNo = inc.IncidentNumber;
                            this.SessionData.SelectedIncidents = new string[] { inc.IncidentNumber };

                            LoadForm(string.Empty);
                            Create();
                        }
                        else
                        {
                            LoadForm(string.Empty);
                            this.AddValidationMessage(
                                FieldIncidentNumber, KS_MESSAGE_TYPES.ERROR, this.GetMessage("InvalidIncidentNo"));
                        }
                    }
                    else
                    {
                        LoadForm(string.Empty);
                        this.AddValidationMessage(FieldIncidentNumber, KS_MESSAGE_TYPES.ERROR, this.GetMessage("InvalidIncidentNo"));
                    }

                    response = FormCommandResponse.Repaint;
                    break;

                case ActionSave:
                    // The optional timing covers validation, the write and all follow-up steps, up
                    // to the log call at the end of the case.
                    if (SysLog.IsDebugEnabled(ServiceDeskLogs.ServiceDeskEntryForm, host.PartitionID))
                    {
                        watch = new Stopwatch();
                        watch.Start();
                    }

                    ValidateControls();

                    // When validation fails, the form is bound again to the current session. The
                    // user's entries and the validation messages are then sent back without
                    // anything being written.
                    if (!this.hasValidationErrors)
                    {
                        // The host is told to reload on cancel only once validation has passed and
                        // a write is about to be attempted.
                        host.SerializeOutput("reloadOnCancel", true);

                        response = FormCommandResponse.Repaint;

                        // The return value of `WriteTransaction` is not used here; only `o`
                        // decides what follows. When `o` is false, the full refresh below runs.
                        // When it is true, the form is switched to view mode with its save actions
                        // turned off.
                        WriteTransaction(host, false, out o);

                        if (!o)
                        {

                            // If the saved incident is now closed, the ticket is marked closed,
                            // editing is disabled, the mode becomes View, a warning is added, and
                            // the Save and Save-and-Close actions are disabled. Each action is
                            // disabled only if the form contains it.
                            if (sessionData.CurrentIncident.IsClosed)
                            {
                                SetTicketStatus(sessionData.CurrentIncident.IncidentNumber, TicketStatus.Closed);
                                DisableEdit(true);
                                SessionData.EditMode = EditMode.View;
                                this.AddValidationMessage(
                                    null, KS_MESSAGE_TYPES.WARN, GetMessage("CannotEditClosedTicket"));

                                Controller ci = form.FindActionByName(ActionSave);
                                if (ci != null)
                                    ci.enabled = false;

                                ci = form.FindActionByName(ActionSaveAndClose);
                                if (ci != null)
                                    ci.enabled = false;
                            }

                            // The dirty flag is cleared and `Create` rebuilds the form. The
                            // pending incident links are then emptied, because this write has
                            // already run with them.
                            this.sessionData.IsDirty = false;

                            Create();

                            if (sessionData.IncidentsToLink != null)
                                sessionData.IncidentsToLink.Clear();

                            this.LoadGrids();
                            // Both start and create times are reset to `DateTime.MinValue`.
                            // `AddNote` treats a `MinValue` start as "no start recorded", so after
                            // a save a desk that requires time needs hours worked for the next
                            // note.
                            this.sessionData.dtStart = DateTime.MinValue;
                            this.sessionData.dtCreate = DateTime.MinValue;
                        }
                        else
                        {
                            // Here `o` was true after the write: the form drops to view mode, both
                            // save actions are turned off, and the form is rebuilt.
                            this.SessionData.EditMode = EditMode.View;

                            Controller ci = form.FindActionByName(ActionSave);
                            if (ci != null)
                                ci.enabled = false;

                            ci = form.FindActionByName(ActionSaveAndClose);
                            if (ci != null)
                                ci.enabled = false;

                            Create();
                        }
                    }
                    else
                    {
                        DataBindingContext sendInfoToClient = new DataBindingContext(this.sessionData, host, this.accessRights);
                        this.form.DataBind(this.controls, sendInfoToClient, true);
                    }

                    if (watch != null)
                        CommonFunctions.LogDebug(ServiceDeskLogs.ServiceDeskEntryForm, host.PartitionID,
                            "IncidentEntryCore::OnFormCommand::ActionSave  '{0}'", watch.Elapsed);

                    break;

                case ActionSaveAndClose:
                    if (SysLog.IsDebugEnabled(ServiceDeskLogs.ServiceDeskEntryForm, host.PartitionID))
                    {
                        watch = new Stopwatch();
                        watch.Start();
                    }

                    ValidateControls();

                    if (!this.hasValidationErrors)
                    {
                        // The window closes only when this write succeeds. `isDirty` keeps the
                        // session's last dirty flag, and then `sessionData` is released.
                        if (WriteTransaction(host, true, out o))
                        {
                            response = FormCommandResponse.CompleteAndCloseWindow;
                            this.isDirty = this.sessionData.IsDirty;
                            this.sessionData = null;
                        }
                        else
                        {
                            // A failed write keeps the window open. `Create` rebuilds the form and
                            // the rebind sends the entered data back to the client.
                            Create();

                            DataBindingContext sendInfoToClient = new DataBindingContext(this.sessionData, host, this.accessRights);
                            this.form.DataBind(this.controls, sendInfoToClient, true);
                        }
                    }
                    else
                    {
                        // Validation errors take the same rebuild-and-rebind path as a failed
                        // write, so the messages appear on the still-open form.
                        Create();

                        DataBindingContext sendInfoToClient = new DataBindingContext(this.sessionData, host, this.accessRights);
                        this.form.DataBind(this.controls, sendInfoToClient, true);
                    }

                    if (watch != null)
                        CommonFunctions.LogDebug(ServiceDeskLogs.ServiceDeskEntryForm, host.PartitionID,
                            "IncidentEntryCore::OnFormCommand::ActionSaveAndClose  '{0}'", watch.Elapsed);

                    break;

                case ActionSaveAndNew:
                    if (SysLog.IsDebugEnabled(ServiceDeskLogs.ServiceDeskEntryForm, host.PartitionID))
                    {
                        watch = new Stopwatch();
                        watch.Start();
                    }

                    ValidateControls();

                    // The write result and `o` are not checked here. `IsDirty` is cleared after
                    // any write attempt that passed validation, and the response stays None.
                    if (!this.hasValidationErrors)
                    {
                        host.SerializeOutput("reloadOnCancel", true);
                        WriteTransaction(host, false, out o);

                        this.sessionData.IsDirty = false;
                    }

                    if (watch != null)
                        CommonFunctions.LogDebug(ServiceDeskLogs.ServiceDeskEntryForm, host.PartitionID,
                            "IncidentEntryCore::OnFormCommand::ActionSaveAndNew  '{0}'", watch.Elapsed);

                    break;

                case ActionCancel:
                    // Cancel closes the window without writing. It keeps the dirty flag in
                    // `isDirty` before `sessionData` is dropped.
                    response = FormCommandResponse.CancelAndCloseWindow;
                    this.isDirty = this.sessionData.IsDirty;
                    this.sessionData = null;

                    break;

                case ActionCopyTicket:
                    // Only the current incident number is handed to the host under the
                    // `sessiondata` key. The form is not changed.
                    host.SerializeOutput("sessiondata", sessionData.sIncidentNo); // Copy Incident

                    break;

                case "AddNote":
                    // Both checks run before returning, so the time error and the length error can
                    // appear together.
                    bool validationError = false;

                    // Time is required only when the desk definition sets `RequireTime` and the
                    // session has neither hours worked nor a recorded start time.
                    if (this.sessionData.ServiceDeskDefinition.RequireTime && (!this.sessionData.dHoursWorked.HasValue && this.sessionData.dtStart == DateTime.MinValue))
                    {
                        AddValidationMessage(FieldNoteHoursWorked, KS_MESSAGE_TYPES.ERROR, "Hours worked must be entered.");
                        validationError = true;
                    }

                    if (!string.IsNullOrEmpty(this.sessionData.sNote))
                    {
                        // The limit is the partition's default maximum length for the rich text
                        // editor. For example, with a limit of 4000, a note of 4001 characters
                        // fails and the message shows 4000.
                        decimal maxHTMLEditorLength = DefaultsDataProvider.GetDefaultRTEMaxLengthAllowed(host.PartitionID);

                        if (this.sessionData.sNote.Length > maxHTMLEditorLength)
                        {
                            AddValidationMessage("note", KS_MESSAGE_TYPES.ERROR, String.Format(GetMessage("NoteMaxLengthError"), maxHTMLEditorLength.ToString()));
                            validationError = true;
                        }
                    }

                    // On any error, the note is not queued and nothing is reloaded. The typed text
                    // stays in the session so it can be corrected.
                    if (validationError)
                        break;

                    if (this.sessionData.NotesToAdd == null)
                        this.sessionData.NotesToAdd = new List<Note>();

                    // Each new note is inserted at index 0, so `NotesToAdd` runs newest first. The
                    // note text and hours are then cleared, ready for the next entry.
                    this.sessionData.NotesToAdd.Insert(0, CreateNote());
                    this.sessionData.sNote = null;
                    this.sessionData.dHoursWorked = null;

                    LoadFieldControls();
                    LoadGrids();

                    break;

                // The template text is appended to the current note. A null note simply becomes
                // the template, because string concatenation treats null as empty.
                case FieldNoteTemplate:
                    string noteTemplate = host.GetNoteTemplate(this.sessionData.sNoteTemplate);

                    if (noteTemplate != null)
                    {
                        this.sessionData.sNote = this.sessionData.sNote + noteTemplate;
                        this.sessionData.IsDirty = true;

                        // The note text field's first value is written directly so that the editor
                        // shows the combined text. A value is added first if the field has none.
                        DataField dtField = (DataField)this.FindDataField(FieldNoteText);

                        if (dtField != null)
                        {
                            if (dtField.FieldValue.Count == 0)
                                dtField.FieldValue.Add(new FieldValue());

                            dtField.FieldValue[0].value = this.SessionData.sNote;
                        }
                    }

                    // The form is reloaded and the history tab selected even when no template was
                    // found. In that case the note itself is unchanged.
                    this.LoadFieldControls();
                    this.LoadGrids();

                    ViewTabstripContainerTab tab2 = (ViewTabstripContainerTab)FindControlByFieldName("historyTab");

                    if (tab2 != null)
                    {
                        tab2.isSelected = true;
                        tab2.isSelectedSpecified = true;
                    }

                    response = FormCommandResponse.Repaint;

                    break;

                case "EditTask":
                case "ViewTask":
                case "AddTaskNote":
                    {
                        // If the incident is already saved, the task id is passed;
                        // otherwise the task's sequence number is passed.
                        TaskDetail taskDetail = new TaskDetail();
                        // Only the first marked row of the tasks grid is used.
                        string[] allTaskNos = GetMarkedObjects(TasksGrid);
                        string taskNumber = allTaskNos[0];
                        decimal taskNo = 0;
                        bool found = false;

                        // The saved-task lookup parses the marked value as a decimal ID. It runs
                        // only when the current incident has a task list.
                        if (sessionData.CurrentIncident != null && sessionData.CurrentIncident.Task != null)
                        {
                            taskNo = decimal.Parse(taskNumber);
                            foreach (TaskDetail td in sessionData.CurrentIncident.Task)
                                if (td.id.Equals(taskNo))
                                {
                                    taskDetail = td;
                                    found = true;
                                }
                        }

                        // When there is no saved task list, or no saved ID matched, the value is
                        // parsed as an int sequence number and matched against the session's task
                        // list. Neither loop breaks, so the last match wins.
                        if (!found)
                        {
                            int seqNo = int.Parse(taskNumber);
                            foreach (TaskDetail td in sessionData.Tasks)
                                if (td.taskNumber.Equals(seqNo))
                                {
                                    taskDetail = td;
                                    found = true;
                                }
                        }

                        // The task detail is sent only when a match was found. The service desk
                        // definition is sent every time.
                        if (found)
                            host.SerializeOutput("TaskDetail", taskDetail);
                        host.SerializeOutput("TaskServiceDesk", this.sessionData.ServiceDeskDefinition);
                        break;
                    }

                case "DelTask":
                    {
                        // `flagTask` records whether a saved task was flagged. When it stays
                        // false, the fallback below looks up the task by sequence number.
                        bool flagTask = false;
                        string[] taskNumbers = GetMarkedObjects(TasksGrid);
                        string taskNumber = taskNumbers[0];
                        List<Note> notes = new List<Note>();
                        //delete the task
                        {
                            if (sessionData.CurrentIncident != null && sessionData.CurrentIncident.Task != null)
                            {
                                // A task is deleted by setting its `TaskType` to "Delete" rather
                                // than removing it from its list.
                                decimal taskId = decimal.Parse(taskNumber);
                                foreach (TaskDetail td in sessionData.CurrentIncident.Task)
                                {
                                    if (td.id.Equals(taskId))
                                    {
                                        // If the host reports notes for this saved task, an
                                        // `ApplicationException` with the `CannotDeleteTask`
                                        // message is thrown. Nothing is flagged and the grids are
                                        // not reloaded.
                                        bool hasTaskNotes = host.GetTaskNotes(taskNumber);
                                        if (hasTaskNotes)
                                        {
                                            throw new ApplicationException(GetMessage("CannotDeleteTask"));
                                        }
                                        else
                                        {
                                            td.TaskType = "Delete";
                                            flagTask = true;

                                            //delete the notes in the NotesToAdd with the same taskNumber from TasksGrid
                                            int taskValue = td.taskNumber;
                                            if ((sessionData.NotesToAdd != null) && (sessionData.NotesToAdd.Count > 0))
                                            {
                                                // Matching pending notes are first gathered into a
                                                // separate list and then removed. Removing them
                                                // while enumerating `NotesToAdd` itself would make
                                                // the `List` enumerator throw.
                                                foreach (Note note in sessionData.NotesToAdd)
                                                {
                                                    if (note.TaskNumber == taskValue)
                                                    {
                                                        notes.Add(note);
                                                    }
                                                }
                                                if ((notes != null) && (notes.Count > 0))
                                                {
                                                    foreach (Note nt in notes)
                                                    {
                                                        sessionData.NotesToAdd.Remove(nt);
                                                    }
                                                }
                                            }//if1
                                        }//else 
                                        // Only the first saved task with the matching ID is
                                        // handled.
                                        break;
                                    }//if
                                }//foreach 
                            }//if
                            if (!flagTask)
                            {
                                // An unsaved task is found by its sequence number. Its pending
                                // notes with that same number are removed the same way as above.
                                int seqNo = int.Parse(taskNumber);
                                foreach (TaskDetail td in sessionData.Tasks)
                                {
                                    if (td.taskNumber.Equals(seqNo))
                                    {
                                        td.TaskType = "Delete";
                                        if ((sessionData.NotesToAdd != null) && (sessionData.NotesToAdd.Count > 0))
                                        {
                                            foreach (Note note in sessionData.NotesToAdd)
                                            {
                                                if (note.TaskNumber == seqNo)
                                                {
                                                    notes.Add(note);
                                                }
                                            }
                                            if ((notes != null) && (notes.Count > 0))
                                            {
                                                foreach (Note nt in notes)
                                                {
                                                    sessionData.NotesToAdd.Remove(nt);
                                                }
                                            }
                                        }//if1
                                        break;
                                    }
                                }
                            }
                        }
                        // The grids are reloaded so the deleted task's state and the pruned notes
                        // show up. The response stays None.
                        LoadGrids();
                        break;
                    }
            }//switch-case

            return response;
        }

        /// <summary>
        /// This matches stage refs to the value ignoring case, and returns the display value of the
        /// first stage that matches. For example, refs "Open" and "Closed" with a value of "open"
        /// return the Open item's value. It returns "" for an empty value or when nothing matches.
        /// </summary>
        private string GetSelectedStageValue(StageItem[] items, string currentValue)
        {
            string toReturn = "";

            if (!string.IsNullOrEmpty(currentValue))
                foreach (StageItem item in items)
                    if (toReturn == "" && string.Compare(item.Item.@ref, currentValue, true) == 0)
                        toReturn = item.Item.Value;

            return toReturn;
        }

        /// <summary>
        /// This copies the contact's organization name, ref and address into the session, using
        /// only the first address line, then writes those fields to the form. Phone, name and email
        /// are written from values the session already holds, not from the contact.
        /// </summary>
        private void FillInOrgFields(SelectedContact contact)
        {
            this.sessionData.SelectedContact = contact;
            sessionData.sOrganization = contact.Organization.Value;
            sessionData.sOrganizationID = contact.Organization.@ref;
            sessionData.sOrganizationAddress = contact.OrgAddress.Address[0];
            sessionData.sOrganizationAddressCity = contact.OrgAddress.City;
            sessionData.sOrganizationAddressState = contact.OrgAddress.State;
            sessionData.sOrganizationAddressZipCode = contact.OrgAddress.Zip;
            sessionData.sOrganizationAddressCountry = contact.OrgAddress.Country;
            this.SetFieldValue(FieldContactOrganization, sessionData.sOrganization);
            this.SetFieldValue(FieldContactOrganizationID, sessionData.sOrganizationID);
            this.SetFieldValue(FieldContactPhone, sessionData.sSubmitterPhone);
            this.SetFieldValue(FieldContactName, sessionData.sStaff);
            this.SetFieldValue(FieldContactEmail, sessionData.sContactEmail);
            this.SetFieldValue(FieldContactOrganizationAddress, sessionData.sOrganizationAddress);
            this.SetFieldValue(FieldContactOrganizationCity, sessionData.sOrganizationAddressCity);
            this.SetFieldValue(FieldContactOrganizationState, sessionData.sOrganizationAddressState);
            this.SetFieldValue(FieldContactOrganizationZipCode, sessionData.sOrganizationAddressZipCode);
            this.SetFieldValue(FieldContactOrganizationCountry, sessionData.sOrganizationAddressCountry);

            // The loaded-work-orders flag is cleared. When `WorkOrders` is not null, the selected
            // work order number is reset to `Hermes.Util.XmlNullValue`.
            loadedWorkOrders = false;

            if (WorkOrders != null)
                this.sessionData.WorkOrderNumber = Hermes.Util.XmlNullValue;

            // The customer region is copied only when the contact has one and the custom field
            // values already contain the `customerregion` key. The form field `cfCustomerRegion`
            // then gets exactly one value: the new region.
            if (contact.CustomerRegion != null)
            {
                Dictionary<string, string> customFldValues = (Dictionary<string, string>)sessionData.CustomFieldValues;
                if (customFldValues.ContainsKey("customerregion"))
                {
                    customFldValues["customerregion"] = contact.CustomerRegion;
                    DataField customerReg = form.FindDataField("cfCustomerRegion") as DataField;
                    if (customerReg != null)
                    {
                        customerReg.FieldValue.Clear();
                        FieldValue field = new FieldValue();
                        field.value = contact.CustomerRegion;
                        customerReg.FieldValue.Add(field);
                    }
                }
            }
        }
    }
}

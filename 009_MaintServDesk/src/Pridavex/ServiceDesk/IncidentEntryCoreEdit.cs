/*
 * Drives the edit screen for an existing service-desk ticket, keeping per-user state in
 * SessionData between requests. Loading fills field controls and the note grid according to the
 * user's access rights and edit mode. Note edits, deletions and hidden-flag toggles are recorded
 * in SessionData.ToggledNotes and SessionData.NotesToAdd. WriteTransaction later turns these into
 * one Incident update, plus an XML packet listing deleted note ids. Editing needs a lock, taken
 * through SetTicketStatus(TicketStatus.Open) and released with TicketStatus.Unlock when the window
 * closes or the user moves to another selected ticket.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Pridavex.AppFoundation;
using Pridavex.AppFoundation.Common;
using Pridavex.Application;
using Pridavex.Reporting.Common;
using Pridavex.Model.Interaction;
using Pridavex.Model.CoreModels.Messaging;
using Pridavex.Model.ServiceDesk;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Defaults;
using ServiceDesk.Common.Models;
using ServiceDesk.Common.DataAccess;

namespace Pridavex.ServiceDesk
{
    /// <summary>
    /// Edit-mode specialisation of IncidentEntryCore: it overrides the grid, field, command, action
    /// and save hooks of the base class and works on the incident held in
    /// SessionData.CurrentIncident.
    /// </summary>
    public class IncidentEntryCoreEdit : IncidentEntryCore
    {
        #region Constructor

        public IncidentEntryCoreEdit(IIncidentHost host)
            : base(host)
        {
            // The partition is cached once from the host. Later it is used for logging, the
            // service-desk list query and the delete-note packet.
            partitionID = host.PartitionID;
        }

        #endregion
        #region Private Data

        /// <summary>
        /// Lazily filled cache behind SelectedTickets; null means not read yet.
        /// </summary>
        private string[] tickets = null;
        /// <summary>
        /// Partition of the host, fixed for the lifetime of this instance.
        /// </summary>
        private decimal partitionID;
        #endregion Private Data

        #region Properties

        /// <summary>
        /// Returns a list of selected tickets 
        /// </summary>
        protected virtual string[] SelectedTickets
        {
            // Reads SessionData.SelectedIncidents on first access only. The array is then kept for
            // this instance, so a later change to the session list is not picked up here.
            // Prev/Next navigation and the action checks rely on the order of this array.
            get
            {
                if (tickets == null)
                {
                    // populate incidents
                    tickets = SessionData.SelectedIncidents;
                }
                return tickets;
            }
        }
        /// <summary>
        /// Builds one grid row from a note and appends it to data.DataRecord, so data must not be
        /// null. Fields are written under the names the grid columns use ("id", "note", "hidden",
        /// and so on). Optional values are written as empty strings rather than left out.
        /// </summary>
        private void FormatNote(DataObject data, Note note, GlobalSettings globalSettings)
        {
            DataRecord noteRecord = new DataRecord();
            noteRecord.AddField("id", note.id.ToString());
            // The row colour comes from the global settings for this particular note.
            noteRecord.AddField("color", globalSettings.GetNoteColor(note));
            string user = note.User;
            if (user == null)
            {
                // A note with no recorded user is shown under the localized "UnknownUser" text
                // instead of an empty cell.
                user = GetMessage("UnknownUser");
            }
            noteRecord.AddField("noteAdmin", user);
            if (note.TimestampSpecified)
            {
                noteRecord.AddField("noteTime", note.Timestamp);
            }
            else
            {
                noteRecord.AddField("noteTime", String.Empty);
            }

            if (note.HoursWorkedSpecified)
            {
                // Hours are shown with one decimal place. Minutes are derived as 60 × hours with
                // two decimals, e.g. HoursWorked 1.25 gives noteMinutes "75.00".
                noteRecord.AddField("noteHours", note.HoursWorked.ToString("N01"));
                noteRecord.AddField("noteMinutes", String.Format("{0:0.00}", System.Decimal.Multiply(new decimal(60), note.HoursWorked)));
            }
            else
            {
                noteRecord.AddField("noteHours", String.Empty);
                noteRecord.AddField("noteMinutes", String.Empty);
            }
            noteRecord.AddField("note", note.Text);
            // The hidden flag is rendered as "Y" or "N" text rather than a boolean.
            noteRecord.AddField("hidden", note.Hidden ? "Y" : "N");
            if (note.TaskNumber == 0)
            {
                // Task number 0 means the note belongs to no task, so the cell is left blank
                // instead of showing 0.
                noteRecord.AddField("task", "");
            }
            else
            {
                noteRecord.AddField("task", note.TaskNumber);
            }
            noteRecord.AddField("systemFlag", note.SystemFlag);
            data.DataRecord.Add(noteRecord);
        }

        #endregion
        
        #region IncidentEntryCore implementation
        /// <summary>
        /// Loads all incident notes
        /// </summary>
        protected override void LoadGrids()
        {
            // Rebuilds the note grid from session state. It first lets the base class load its
            // grids, then sets column editability and controllers from the GridNotes and
            // HiddenNote rights. Finally it refills the rows: pending notes first, then the
            // incident's saved notes. The stopwatch exists only when UX debug logging is on for
            // this partition, and the elapsed time is logged at the end.
            Stopwatch json_timer = null;
            if (SysLog.IsDebugEnabled(ServiceDeskLogs.UX, host.PartitionID))
            {
                json_timer = new Stopwatch();
                json_timer.Start();
            }
            
            base.LoadGrids();
            ViewGridContainer noteGridView = (ViewGridContainer)FindControlByFieldName("noteGrid");
            MetaObjectType metaObj = FindMetaObject("noteGrid");
            AccessType noteAccess = GetAccessRight("GridNotes");
            AccessType hiddenAccess = GetAccessRight("HiddenNote");

            // Note text is editable unless GridNotes access is Disabled or the session is in View
            // mode.
            bool canEditNotes = (noteAccess != AccessType.Disabled && (SessionData.EditMode != EditMode.View) );

            // Editing the hidden flag needs full Edit access on HiddenNote and a non-View session.
            // Seeing hidden notes only needs any access other than Hidden.
            bool canEditHidden = (hiddenAccess == AccessType.Edit && (SessionData.EditMode != EditMode.View));
            bool canSeeHidden = (hiddenAccess != AccessType.Hidden);
		
            // When the grid control or its meta object is missing, no column, controller or row
            // work is done at all.
            if (metaObj != null && noteGridView != null)
            {
                // The inline editor for the whole grid follows the note-edit right.
                noteGridView.inlineEditor = canEditNotes;
                foreach (ViewGridColumn gridCol in noteGridView.GridColumnRenderer)
                {
                    if (gridCol.fieldName.Equals("hidden", StringComparison.InvariantCultureIgnoreCase))
                    {
                        gridCol.editable = canEditHidden;
                        gridCol.editableSpecified = true;
                        gridCol.disabled = !canEditHidden;
                        gridCol.disabledSpecified = true;
                    }
                    else if (gridCol.fieldName.Equals("note", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (!canEditNotes)
                        {
                            // Without edit rights the note column is switched to a plain text
                            // renderer, so it is no longer shown through an editor control.
                            gridCol.renderer = KS_CONTROL_TYPES.Text;
                        }
                        gridCol.editable = canEditNotes;
                        gridCol.editableSpecified = true;
                        gridCol.disabled = !canEditNotes;
                        gridCol.disabledSpecified = true;
                    }
                }

                foreach (Controller controller in metaObj.Items1)
                {
                    InteractionController interController = (InteractionController)controller;
                    if (interController.name.Equals("deleteNote"))
                    {
                        // The deleteNote button is tied to the same right as editing note text.
                        interController.enabled = canEditNotes;
                    }
                }
                
                PrivateSessionData sessionData = SessionData;
                {
                    // When the hidden column is editable inline, the separate toggleHidden
                    // controller is removed from the meta object. This removal persists on that
                    // object for later calls.
                    if (canEditHidden)
                    {
                        foreach (Controller controller in metaObj.Items1)
                        {
                            InteractionController interController = (InteractionController)controller;
                            if (interController.name.Equals("toggleHidden"))
                            {
                                // The loop must stop right after Remove, because changing Items1
                                // while it is being enumerated would make the next MoveNext throw.
                                metaObj.Items1.Remove(interController);
                                break;
                            }
                        }
                    }
                    DataObject dataObj = FindDataObject("noteGrid");

                    if (dataObj != null)
                    {
                        // Rows are cleared before refilling, so calling LoadGrids again (as
                        // deleteNote does) does not duplicate notes.
                        dataObj.DataRecord.Clear();
                    }

                    // A single counter limits both loops together to 100 rows. Each note
                    // decrements first, so notes 1 to 100 bring it down to 0, and the 101st makes
                    // it -1 and stops. Pending notes use up the budget before saved notes.
                    int nCnt = 100;
                    {
                        GlobalSettings settings = GlobalSettings;
                        //
                        // add all notes to add to grid
                        //
                        if (sessionData.NotesToAdd != null)
                        {
                            foreach (Note note in sessionData.NotesToAdd)
                            {
                                // Pending notes are not filtered by the delete or hidden checks
                                // applied to saved notes below.
                                if (--nCnt < 0)
                                {
                                    // only allow max alloted configuration notes
                                    break;
                                }
                                FormatNote(dataObj, note, settings);
                            }
                        }
                        //
                        // add existing notes to grid
                        //
                        if (sessionData.CurrentIncident.Notes != null)
                        {
                            foreach (Note note in sessionData.CurrentIncident.Notes)
                            {
                                // Notes marked for deletion by deleteNote stay in the incident's
                                // list until saved, but they are no longer shown.
                                if (note.delete)
                                {
                                    continue;
                                }
                                // Hidden notes are left out for users whose HiddenNote right is
                                // Hidden.
                                if ((note.Hidden && !canSeeHidden))
                                {
                                    continue;
                                }
                                if (--nCnt < 0)
                                {
                                    // only allow max alloted configuration notes
                                    break;
                                }
  
                                FormatNote(dataObj, note, settings);
                            }
                        }
                        // totalRecords reflects only the rows actually added, after the 100-row
                        // limit and the filters.
                        dataObj.totalRecords = dataObj.DataRecord.Count;
                    }
                }
            }
            if (json_timer != null)
            {
                CommonFunctions.LogDebug(ServiceDeskLogs.UX, host.PartitionID, "IncidentEntryCoreEdit::LoadGrids  '{0}'", json_timer.Elapsed);
            }
        }
        private Note FindNote(decimal noteId)
        {
            // Linear search over the current incident's saved notes by id. It stops at the first
            // match. It returns null when there is no incident, no notes or no match. Notes in
            // NotesToAdd are not searched, which is why callers treat null as "pending or
            // unknown".
            Note note = null;
            if (SessionData.CurrentIncident != null &&
                SessionData.CurrentIncident.Notes != null)
            {
                IEnumerator notes = SessionData.CurrentIncident.Notes.GetEnumerator();
                while (note == null && notes.MoveNext())
                {
                    Note check = (Note)notes.Current;
                    if (check.id == noteId)
                    {
                        note = check;
                    }
                }
            }
            return note;
        }
        private string NullableValue(string value)
        {
            // Null or empty input is replaced with Hermes.Util.XmlNullValue; any other value is
            // returned unchanged.
            if( string.IsNullOrEmpty(value) ) { value = Hermes.Util.XmlNullValue; }
            return value;
        }
        protected bool SetTicketStatus(TicketStatus ticketStatus)
        {
            // Tries to move the current ticket into Edit mode and returns true only on success. A
            // missing incident, a closed incident, or a lock held by another user each disable the
            // form, force View mode and add a warning. Only when the ticket is unlocked, or locked
            // by the current user, is the status change sent through the two-argument overload for
            // sIncidentNo.
            bool rc = false;
            if( SessionData == null || SessionData.CurrentIncident == null)
            {
                DisableEdit(true);
                SessionData.EditMode = EditMode.View;
                AddValidationMessage(null, KS_MESSAGE_TYPES.warning, GetMessage("TicketNotFound"));
            }
            else if (SessionData.CurrentIncident.IsClosed)
            {
                DisableEdit(true);
                SessionData.EditMode = EditMode.View;
                AddValidationMessage(null, KS_MESSAGE_TYPES.warning, GetMessage("CannotEditClosedTicket"));
            }
            else if (SessionData.CurrentIncident.LockUser == null || SessionData.CurrentIncident.LockUser.Equals(CurrentUserName))
            {
                SetTicketStatus(SessionData.sIncidentNo, ticketStatus);
                SessionData.EditMode = EditMode.Edit;
                rc = true;
            }
            else
            {
                DisableEdit(true);
                SessionData.EditMode = EditMode.View;
                // The TicketLocked message is formatted with the name of the user who holds the
                // lock.
                AddValidationMessage(null, KS_MESSAGE_TYPES.warning, String.Format(GetMessage("TicketLocked"), SessionData.CurrentIncident.LockUser));
            }
            return rc;
        }
        protected override void SetEditMode()
        {
            // Only a pending EditRequest asks for the lock here. Other modes leave the edit state
            // as it is.
            if (SessionData.EditMode == EditMode.EditRequest)
            {
                SetTicketStatus(TicketStatus.Open);
            }
        }
        public override void UpdateData(DataObject data)
        {
            // Applies inline grid edits posted from the view to the session's note objects. Only
            // rows that really change a note are recorded in ToggledNotes and mark the session
            // dirty.
            if (data.name.Equals("noteGrid") && data.DataRecord != null)
            {
                foreach (DataRecord record in data.DataRecord)
                {
                    decimal noteId = record.GetNumberField("id");
                    string text = record.GetStringField("note");
                    // hidden stays null unless the posted row actually carries a "hidden" data
                    // field. This way a row without that column cannot clear the note's hidden
                    // flag.
                    bool? hidden = null;
                    foreach (DataComponent item in record.Items)
                    {
                        if (item.name == "hidden" && item is DataField)
                        {
                            hidden = record.GetBooleanField("hidden");
                            break;
                        }
                    }
                    Note note = FindNote(noteId);
                    if (note == null)
                    {
                        // When the id matches no saved note, a new local Note is used so the
                        // comparison below can run. That object is not added to the incident or to
                        // NotesToAdd here.
                        note = new Note();
                    }
                    // Non-breaking space characters are turned into the "&nbsp;" entity before the
                    // comparison and before the text is stored.
                    text = text.Replace("\u00A0", "&nbsp;");
                    
                    // A change counts when exactly one of the old and new texts is empty, when
                    // both are non-empty and differ ignoring case, or when a posted hidden value
                    // differs from the note. A change of letter case alone therefore is not
                    // recorded.
                    if ((string.IsNullOrEmpty(note.Text) && !string.IsNullOrEmpty(text)) ||
                        ( (!string.IsNullOrEmpty(note.Text)) && (string.IsNullOrEmpty(text))  ) ||
                        ( (!string.IsNullOrEmpty(note.Text)) && (!string.IsNullOrEmpty(text)) &&
                          ( ! String.Equals(text, note.Text, StringComparison.InvariantCultureIgnoreCase)))||
                        (hidden.HasValue && note.Hidden != hidden.Value)
                        )
                    {
                        if (SessionData.ToggledNotes == null)
                        {
                            SessionData.ToggledNotes = new StringDictionary();
                        }
                        // ToggledNotes works as a set of note ids (the values are always null).
                        // WriteTransaction walks it to decide which notes to send. The ContainsKey
                        // check keeps a repeated edit from adding the same key twice.
                        if (!SessionData.ToggledNotes.ContainsKey(noteId.ToString()))
                        {
                            SessionData.ToggledNotes.Add(noteId.ToString(), null);
                        }
                        note.Text = text;
                        if (hidden.HasValue)
                        {
                            note.Hidden = hidden.Value;
                        }
                        SessionData.IsDirty = true;
                    }
                }
            }
        }
        /// <summary>
        /// Handles a command sent from the view.  Commands are typically sent when a button is clicked.
        /// </summary>
        public override FormCommandResponse OnFormCommand(string commandName)
        {
            // Dispatches view commands by name. Note commands act on the rows marked in noteGrid.
            // Navigation and close commands release the lock on the ticket being left while in
            // Edit mode. Any unknown command goes to the base class. The response tells the host
            // whether to repaint, close, or do nothing.
            FormCommandResponse rc = FormCommandResponse.None;
            PrivateSessionData sessionData = SessionData;
            if (commandName == "deleteNote")  // delete comment
            {
                // Marked row ids come back as strings and are parsed as decimals. A value that
                // does not parse makes Decimal.Parse throw.
                string[] masterIds = GetMarkedObjects("noteGrid");
                if (masterIds != null)
                {
                    foreach (string masterId in masterIds)
                    {
                        decimal noteId = Decimal.Parse(masterId);
                        Note note = FindNote(noteId);
                        // A note not saved yet is dropped from the pending notes.
                        if (note == null)
                        {
                            // For a note that exists only in NotesToAdd, the entry is removed
                            // outright. If Find returns null, Remove finds nothing and the list is
                            // unchanged.
                            if (sessionData.NotesToAdd != null)
                                sessionData.NotesToAdd.Remove(sessionData.NotesToAdd.Find(n => n.id == noteId));
                            continue;
                        }
                        // Saved notes are only flagged. The delete happens at save time, when
                        // WriteTransaction collects the flagged ids into the delete packet.
                        note.delete = true;
                        note.deleteSpecified = true;
                        if (sessionData.ToggledNotes == null)
                        {
                            sessionData.ToggledNotes = new StringDictionary();
                        }
                        if (!sessionData.ToggledNotes.ContainsKey(noteId.ToString()))
                        {
                            sessionData.ToggledNotes.Add(noteId.ToString(), null);
                        }
                    }
                    // The grid is rebuilt so flagged and removed notes disappear before the
                    // repaint.
                    LoadGrids();
                    sessionData.IsDirty = true;
                    rc = FormCommandResponse.Repaint;
                }
            }
            else if (commandName == "toggleHidden")  // toggle hidden comment
            {
                string[] masterIds = GetMarkedObjects("noteGrid");
                if (masterIds != null)
                {
                    if (sessionData.ToggledNotes == null)
                    {
                        sessionData.ToggledNotes = new StringDictionary();
                    }
                    ViewGridContainer gridView = (ViewGridContainer)FindControlByFieldName("noteGrid");
                    foreach (string masterId in masterIds)
                    {
                        decimal noteId = Decimal.Parse(masterId);
                        Note note = FindNote(noteId);
                        
                        // The note stays in the pending set, which may already hold it for an
                        // edit of its text.
                        if (!sessionData.ToggledNotes.ContainsKey(masterId))
                        {
                            sessionData.ToggledNotes.Add(masterId, null);
                        }
                        if (note != null)
                        {
                            // The flag is flipped in memory and the matching grid cell is updated
                            // in place with the localized Yes/No text. The command returns None,
                            // so no full repaint is requested.
                            note.Hidden = !note.Hidden;
                            string strNoteId = note.id.ToString();
                            DataObject dataObj = FindDataObject("noteGrid");

                            foreach (DataRecord record in dataObj.DataRecord)
                            {
                                DataField field = (DataField)FindDataField(record, "id");
                                // Rows are matched by the string form of the note id against the
                                // first value of the row's "id" field.
                                if (field.FieldValue[0].value.Equals(strNoteId))
                                {
                                    field = (DataField)FindDataField(record, "hidden");
                                    field.FieldValue[0].value = note.Hidden ? GetMessage("Yes") : GetMessage("No");
                                    break;
                                }
                            }
                        }
                    }
                    rc = FormCommandResponse.None;
                }
            }
            else if (commandName == "split")  // split incident from comment
            {
                string[] ids = GetMarkedObjects("noteGrid");
                if (ids != null)
                {
                    // Only the first marked note is used as the split point, and the window is
                    // then closed as completed.
                    SplitIncident(SessionData.sIncidentNo, decimal.Parse(ids[0]));
                    rc = FormCommandResponse.CompleteAndCloseWindow;
                }
            }
            else if (commandName == ActionRefresh)
            {
                // Refresh reloads the ticket. If the session was editing, the lock is requested
                // again through the checked overload, so a ticket that has since been closed or
                // locked by someone else drops back to View mode.
                if (LoadIncident(sessionData.sIncidentNo, false))
                {
                    // reload the current incident and lock
                    if (sessionData.EditMode == EditMode.Edit)
                    {
                        SetTicketStatus(TicketStatus.Open);
                    }
                }
            }
            else if (commandName == ActionCancel || commandName == ActionSaveAndClose)
            {
                // With no session or no current incident, the command is only logged, and the
                // response stays None.
                if( sessionData == null )
                {
                    CommonFunctions.LogWarn(partitionID, string.Format("Processing command {0} and there is no session data", commandName));
                }
                else if( sessionData.CurrentIncident == null )
                {
                    CommonFunctions.LogWarn(partitionID, string.Format("Processing command {0} and there is no current incident", commandName));
                }
                else
                {
                    // The number is read before the base command runs, and that value is used
                    // afterwards for the unlock.
                    string incidentNumber = sessionData.CurrentIncident.IncidentNumber;
                    rc = base.OnFormCommand(commandName);
                    // The lock is released only when the base call actually closes the window and
                    // the session was editing. Example: SaveAndClose in Edit mode returning
                    // CompleteAndCloseWindow unlocks the ticket; the same command in View mode
                    // does not.
                    if ((rc == FormCommandResponse.CancelAndCloseWindow || rc == FormCommandResponse.CompleteAndCloseWindow) && sessionData.EditMode == EditMode.Edit)
                    {
                        SetTicketStatus(
                            incidentNumber, 
                            TicketStatus.Unlock);
                    }
                }
			}
            else if (commandName == ActionPrev)
            {
                string[] keys = SelectedTickets;
                // The search starts at index 1 because the first ticket has no previous one; when
                // the current ticket is first, nothing happens and the response stays None.
                for (int i = 1; i < keys.Length; i++)
                {
                    if (keys[i] == sessionData.sIncidentNo)
                    {
                        if (sessionData.EditMode == EditMode.Edit)
                        {
                            // The ticket being left is unlocked before sIncidentNo moves on, so
                            // the unlock targets the old number.
                            SetTicketStatus(sessionData.sIncidentNo, TicketStatus.Unlock);
                        }
                        //NOTE: this will fix issue with the 'Editing By: xxx', we have to set this to point the new ticket we are requesting.
                        sessionData.sIncidentNo = keys[i - 1];
                        
                        if (!LoadIncident(keys[i - 1], false))
                        {
                            AddValidationMessage(null, KS_MESSAGE_TYPES.error, GetMessage("TicketMissing"));
                        }
                        
                        // Landing on a closed ticket while in Edit mode drops the session to View
                        // mode with a warning.
                        if (SessionData.EditMode == EditMode.Edit && sessionData.CurrentIncident.IsClosed)
                        {
                            // this is closed - go to view mode
                            SessionData.EditMode = EditMode.View;
                            AddValidationMessage(null, KS_MESSAGE_TYPES.warning, GetMessage("CannotEditClosedTicket"));
                        }
                        // update the actions
                        InteractionController action;
                        // Save and SaveAndClose are enabled only for an open ticket. Create then
                        // rebuilds the form for the newly loaded incident, and Repaint is
                        // returned.
                        action = (InteractionController)this.form.FindActionByName(ActionSave);
                        if (action != null) 
                        { 
                            action.enabled = !sessionData.CurrentIncident.IsClosed;
                        }
                        action.enabled = false;
                        action = (InteractionController)this.form.FindActionByName(ActionSaveAndClose);
                        if (action != null) 
                        { 
                            action.enabled = !sessionData.CurrentIncident.IsClosed;
                        }
                        Create();
                        
                        rc = FormCommandResponse.Repaint;
                        break;
                    }
                }
            }
            else if (commandName == ActionNext)
            {
                //just go to the next one in the list since it the list is in descending order (i.e. - bigger number first)
                string[] keys = sessionData.SelectedIncidents;
                // Mirrors ActionPrev, moving to index i + 1 of sessionData.SelectedIncidents, read
                // directly rather than through the cached SelectedTickets.
                for (int i = 0; i < keys.Length; i++)
                {
                    if (keys[i] == sessionData.sIncidentNo)
                    {
                        if (sessionData.EditMode == EditMode.Edit)
                        {
                            SetTicketStatus(sessionData.sIncidentNo, TicketStatus.Unlock);
                        }
						//NOTE: this will fix issue with the 'Editing By: xxx', we have to set this to point the new ticket we are requesting.
                        sessionData.sIncidentNo = keys[i + 1];
                        if (!LoadIncident(keys[i + 1], false))
                        {
                            AddValidationMessage(null, KS_MESSAGE_TYPES.error, GetMessage("TicketMissing"));
                        }
                        
                        if (SessionData.EditMode == EditMode.Edit && sessionData.CurrentIncident.IsClosed)
                        {
                            // this is closed - go to view mode
                            SessionData.EditMode = EditMode.View;
                            AddValidationMessage(null, KS_MESSAGE_TYPES.warning, GetMessage("CannotEditClosedTicket"));
                        }
                        // update the actions
                        InteractionController action;
                        action = (InteractionController)this.form.FindActionByName(ActionSave);
                        if (action != null) 
                        { 
                            action.enabled = !sessionData.CurrentIncident.IsClosed;
                        }
                        action.enabled = false;
                        action = (InteractionController)this.form.FindActionByName(ActionSaveAndClose);
                        if (action != null) 
                        { 
                            action.enabled = !sessionData.CurrentIncident.IsClosed;
                        }
                        Create();
                        
                        rc = FormCommandResponse.Repaint;
                        break;
                    }
                }
            }
            else if (commandName == ActionEdit) // allow edits
            {
                // The form is rebuilt and repainted only when the lock was obtained. On failure,
                // SetTicketStatus has already put the form in View mode with a warning.
                if (SetTicketStatus(TicketStatus.Open))
                {
                    Create();
                    
                    rc = FormCommandResponse.Repaint;
                }
            }
            else
            {
                // Any other command goes to the base class unchanged.
                rc = base.OnFormCommand(commandName);
            }
            return rc;
        }
        protected override bool IsActionAllowed(string actionName)
        {
            // Decides whether an action appears at all. Save, SaveAndClose, Copy and Print appear
            // outside View mode. Edit appears only in View mode. Prev/Next appear only when more
            // than one ticket is selected. Anything else is decided by the base class.
            bool allowed;
            switch (actionName)
            {
                case ActionSave :
                case ActionSaveAndClose:
                    allowed = (this.SessionData.EditMode != EditMode.View);
                    break;
                case ActionNext:
                case ActionPrev:
                    allowed = (SelectedTickets != null) && (SelectedTickets.Length > 1);
                    break;
                case ActionCopyTicket:
                case ActionPrintTicket:
                    allowed = (this.SessionData.EditMode != EditMode.View);
                    break;
                case ActionEdit:
                    allowed = (this.SessionData.EditMode == EditMode.View);
                    break;
                default:
                    allowed = base.IsActionAllowed(actionName);
                    break;
            }
            return allowed;
        }

        protected override bool IsActionEnabled(string actionName)
        {
            // Decides whether a visible Prev/Next action can be clicked, based on where the
            // current ticket sits in SelectedTickets. Other actions defer to the base class.
            bool enabled = true;
            switch (actionName)
            {
                case ActionPrev:
                    int index = -1;
                    if (SelectedTickets != null)
                    {
                        for (int i = 0; i < SelectedTickets.Length && index < 0; i++)
                        {
                            if (SelectedTickets[i] == SessionData.sIncidentNo)
                            {
                                index = i;
                            }
                        }
                    }
                    // Prev is disabled when the current ticket is not in the list (index -1) or is
                    // first (index 0). Example: with three tickets and the current one at index 0,
                    // Prev is off and Next is on.
                    if (index <= 0 )
                    {
                        enabled = false;
                    }
                    break;
                case ActionNext:
                    int uIndex = -1;
                    if (SelectedTickets != null)
                    {
                        for (int i = 0; i < SelectedTickets.Length && uIndex < 0; i++)
                        {
                            if (SelectedTickets[i] == SessionData.sIncidentNo)
                            {
                                uIndex = i;
                            }
                        }
                    }
                    // Next is disabled when the ticket is not found or sits at the last index.
                    // With three tickets and the current one at index 2, Next is off.
                    if (uIndex < 0 || uIndex == SelectedTickets.Length - 1)
                    {
                        enabled = false;
                    }
                    break;
                default:
                    enabled = base.IsActionEnabled(actionName);
                    break;
            }

            return enabled;
        }
        protected override void LoadFieldControls()
        {
            // Prepares every field control before the form is shown. It loads the first selected
            // ticket if none is loaded and falls back to default access rights. It applies access
            // tweaks, lets the base class fill default values, and then sets up the session-timer
            // button, service-desk list, incident-number field, stage choices and assignee
            // context.
            Stopwatch json_timer = null;
            if (SysLog.IsDebugEnabled(ServiceDeskLogs.UX, host.PartitionID))
            {
                json_timer = new Stopwatch();
                json_timer.Start();
            }
            PrivateSessionData sessionData = SessionData;
            if (sessionData.CurrentIncident == null)
            {
                // With no current incident, the first selected ticket is loaded. If that fails,
                // the method stops with an error and no fields are built.
                if (SelectedTickets != null && SelectedTickets.Length > 0)
                {
                    if (!LoadIncident(SelectedTickets[0], true))
                    {
                        AddValidationMessage(null, KS_MESSAGE_TYPES.error, GetMessage("TicketMissing"));
                        return;
                    }
                }
                // A service-desk definition without access rights falls back to default rights
                // with a warning. If even those are missing, the definition is dropped and the
                // method stops with a MissingRole error.
                if (sessionData.ServiceDeskDefinition != null && sessionData.ServiceDeskDefinition.AccessRights == null)
                {
                    sessionData.DefaultAccessRights = GetDefaultAccessRights();
                    if (sessionData.DefaultAccessRights != null)
                    {
                        AddValidationMessage(null, KS_MESSAGE_TYPES.warning, GetMessage("DefaultRole"));
                    }
                    else
                    {
                        sessionData.ServiceDeskDefinition = null;
                        AddValidationMessage(null, KS_MESSAGE_TYPES.error, GetMessage("MissingRole"));
                        return;
                    }
                }
            }

            // build the fields
            BuildAccessRights();
            
            // Without a current user name, an OrgName right of Required or Edit is lowered to
            // Disabled.
            if (CurrentUserName == null)
            {
                AccessType ortType = GetAccessRight("OrgName");
                if (ortType == AccessType.Required || ortType == AccessType.Edit)
                {
                    SetAccessRight("OrgName", AccessType.Disabled);
                }
            }
            // With the automatic clock, NoteTime is hidden because WriteTransaction derives the
            // hours from dtStart.
            if (sessionData.ServiceDeskDefinition != null && sessionData.ServiceDeskDefinition.AutoSaveClock)
            { 
                SetAccessRight("NoteTime", AccessType.Hidden); 
            }
            // The session start time is set only once, on the first load. Later loads keep it, so
            // the automatic hours cover the whole editing session.
            if (sessionData.dtStart == DateTime.MinValue)
            {
                sessionData.dtStart = DateTime.Now;
            }
            UpdateAssignees();

            // retrieves and populates default values for all entry fields
            base.LoadFieldControls();
            
            if (sessionData.ServiceDeskDefinition != null && sessionData.ServiceDeskDefinition.ShowSessionTimers)
            {
                // setup our window configuration
                ViewStringField field = (ViewStringField)FindControlByFieldName("sessionTimersButton");
                if (field != null)
                {
                    // The placeholders in the button configuration are filled: {0} with the
                    // formatted window title, {1} with the incident id and {2} with the definition
                    // id.
                    field.extensionConfiguration = field.extensionConfiguration.Replace("{0}", String.Format(GetMessage("ViewTicketWindowTitle"), sessionData.CurrentIncident.IncidentNumber)).Replace("{1}", sessionData.CurrentIncident.id.ToString()).Replace("{2}", sessionData.ServiceDeskDefinition.id.ToString());
                }
                Field visField = FindMetaField("unnamed", "sessionTimersButton");
                if (visField != null)
                {
                    // The timer field is unhidden unless the automatic clock is on, and made
                    // visible only in Edit mode.
                    if (!sessionData.ServiceDeskDefinition.AutoSaveClock)
                    {
                        visField.hidden = false;
                    }
                    if (sessionData.EditMode == EditMode.Edit)
                    {
                        visField.visible = true;
                    }
                }
            }
            // Set the service desk reference as a default value
            ViewComboboxField control = (ViewComboboxField)FindControlByFieldName(FieldServiceDesk);
            if (control != null)
            {
                // The service-desk combobox is always read-only on this screen.
                control.editable = false;
                control.editableSpecified = true;
                control.disabled = true;
                control.disabledSpecified = true;
                // When the session holds no desk list, the choices are cleared and reloaded from
                // the vbo_OrgServDeskDefns_List view for this partition. Each row's "ref" column
                // is used as both name and value.
                if (sessionData.ServiceDesks == null)
                {
                    DataField dataField = (DataField)FindDataField(FieldServiceDesk);
                    Field metaField = FindMetaField("unnamed", FieldServiceDesk);
                    ConstrainedStringField metaConstrainedField = (ConstrainedStringField)metaField;
                    metaConstrainedField.FieldValidValue.Clear();

                    Hermes.DataManager dataMgr = new Hermes.DataManager(CommonStrings.ApplicationName, false);
                    dataMgr.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.partitionID);
                    String cmdTxt = "SELECT * FROM kasadmin.vbo_OrgServDeskDefns_List WHERE PartitionId=@PartitionId";
                    using (SqlDataReader reader = dataMgr.ExecuteDataReader(cmdTxt, CommandType.Text))
                    {
                        while (reader.Read())
                        {
                            Item i = new Item();
                            i.Name = (string)reader["ref"];
                            i.Value = i.Name;
                            AddFieldValidValue(dataField, i.Value, i.Name);
                        }
                    };

                }
            }
            // Set the incident number as a default value
            ViewStringField incident = FindControlByFieldName(FieldIncidentNumber) as ViewStringField;
            if (incident != null)
            {
                // The incident number can be typed only in EditLocate mode. In every other mode it
                // is locked.
                if (SessionData.EditMode == EditMode.EditLocate)
                {
                    incident.editable = true;
                    incident.editableSpecified = true;
                    incident.disabled = false;
                    incident.disabledSpecified = true;
                    // Set flag to show message that ticket name was not found
                    bool isMissingLocateMarkedTicket = false;
                    // A "noMarkedObjectFound" marker in the private session is consumed. It is
                    // replaced by a "FromLocate" marker and the errorMessage field is made
                    // visible.
                    if (!string.IsNullOrEmpty(this.host.HermesPrivateSession) && this.host.HermesPrivateSession.Contains("||SD=noMarkedObjectFound"))
                    {
                        isMissingLocateMarkedTicket = true;
                        this.host.HermesPrivateSession = "";
                    }
                    if (isMissingLocateMarkedTicket)
                    {
                        // set the value to show the message on next screen
                        this.host.HermesPrivateSession = "||SD=FromLocate";
                        Field field = FindMetaField("unnamed", "errorMessage");
                        if (field != null){
                            field.visible = true;
                            field.visibleSpecified = true;
                        }
                    }
                }
                else
                {
                    incident.editable = false;
                    incident.editableSpecified = true;
                    incident.disabled = true;
                    incident.disabledSpecified = true;
                }
            }
            // Set the property stage as a default value
            ViewComboboxField stageField = (ViewComboboxField)FindControlByFieldName(FieldPropStage);
            DataField stageDataField = (DataField)FindDataField(FieldPropStage);
            if (stageField != null && sessionData.ServiceDeskDefinition != null && sessionData.ServiceDeskDefinition.Stages != null)
            {
                foreach (StageItem item in sessionData.ServiceDeskDefinition.Stages)
                {
                    // The stage shown is the session's current stage, or the Begin stage when none
                    // is set. Its successor stages from NextStage are added as the only other
                    // choices. The loop stops at the first match.
                    if ((sessionData.sStage == null && item.stageType == TransitionType.Begin) ||
                        item.Item.@ref == sessionData.sStage)
                    {
                        AddFieldValidValue(stageDataField, item.Item.Value, item.Item.@ref);
                        stageDataField.FieldValue[0].value = item.Item.@ref;
                        if (item.NextStage != null)
                        {
                            foreach (RefItem refItem in item.NextStage)
                            {
                                AddFieldValidValue(stageDataField, refItem.Value, refItem.@ref);
                            }
                        }
                        break;
                    }
                }
            }
            
            // When a definition is set, this overwrites the private session value, including any
            // locate marker written above, so the assignee list is filtered to that definition.
            if (!string.IsNullOrEmpty(sessionData.sOrgServDeskDefn))
            {
                // set the servicedeskdefn context filter so assignee only displays assignee for that servicedeskdefn
                this.host.HermesPrivateSession = "||SD=" + sessionData.sOrgServDeskDefn; 
            }

            if (json_timer != null)
            {
                CommonFunctions.LogDebug(ServiceDeskLogs.UX, host.PartitionID, "IncidentEntryCoreEdit::LoadFieldControls  '{0}'", json_timer.Elapsed);
            }
        }
        /// <summary>
        /// Indicates a field control's value has been modified.
        /// </summary>
        protected override bool OnFieldChanged(string name, string value)
        {
            // Handles a changed field value. Typing an incident number loads that ticket, and the
            // method then returns true whether or not the load worked. A stage change only updates
            // the session and returns false.
            bool dirty = false;
            if (name.Equals(FieldIncidentNumber, StringComparison.InvariantCultureIgnoreCase))
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // The typed number is kept in sNewIncidentNo before the load is tried. An
                    // empty value adds the same InvalidIncidentNo error.
                    SessionData.sNewIncidentNo = value;
                    if (!LoadIncident(value, false))
                    {
                        AddValidationMessage(FieldIncidentNumber, KS_MESSAGE_TYPES.error, GetMessage("InvalidIncidentNo"));
                    }
                }
                else
                {
                    AddValidationMessage(FieldIncidentNumber, KS_MESSAGE_TYPES.error, GetMessage("InvalidIncidentNo"));
                }
                dirty = true;
                // In EditLocate mode, typing a number only finds a ticket, so the session is not
                // marked dirty. In other modes the change counts as an edit.
                if (SessionData.EditMode == EditMode.EditLocate)
                {
                    SessionData.IsDirty = false;
                }
                else
                {
                    SessionData.IsDirty = true;
                }
            }
            else if (name.Equals(FieldPropStage, StringComparison.InvariantCultureIgnoreCase))
            {
                // The chosen stage is stored as the session's current stage, which
                // LoadFieldControls uses to build the stage choices.
                SessionData.sStage = value;
                SessionData.IsDirty = true;
            }
            return dirty;

        }
        protected override void ValidateControls()
        {
            // After the base checks, an empty or missing service-desk definition adds a
            // required-field error.
            base.ValidateControls();
            // Check to see if we have a valid Service desk
            if (SessionData.sOrgServDeskDefn == null || SessionData.sOrgServDeskDefn.Length ==0)
            {
                AddValidationMessage(FieldServiceDesk, KS_MESSAGE_TYPES.error, "Service Desk must be defined.");
            }
        }
        /// <summary>
        /// Saves the ticket changes
        /// </summary>
        protected override bool WriteTransaction(IIncidentHost host, bool close, out bool ticketDeleted)
        {
            // Builds an Incident holding only the changes (properties, notes, links and custom
            // fields), sends it through host.UpdateIncident, and returns whether the screen can
            // carry on. ticketDeleted comes from the host and tells whether the update removed the
            // ticket. Any exception resets the form, is logged and shown, and returns false.
            Stopwatch json_timer = null;
            bool canContinue = true;
            
            ticketDeleted = false;
            if (SysLog.IsDebugEnabled(ServiceDeskLogs.UX, host.PartitionID))
            {
                json_timer = new Stopwatch();
                json_timer.Start();
            }
            String sDeletedNotePacket = String.Empty;
            PrivateSessionData sessionData = SessionData;
			// With the automatic clock and no hours entered, hours are the time since dtStart. A
			// start 90 minutes ago gives 1.5.
			if ((sessionData.dHoursWorked == null) && (sessionData.dtStart != DateTime.MinValue) && (sessionData.ServiceDeskDefinition.AutoSaveClock)) 
            { 
                sessionData.dHoursWorked = (decimal)DateTime.Now.Subtract(sessionData.dtStart).TotalHours; 
            }
            
            try
            {
                Incident modifiedIncident = new Incident();
                modifiedIncident.IncidentNumber = sessionData.sIncidentNo;
                UpdateProperties(modifiedIncident);

                List<Note> newNoteList = new List<Note>();
                // Every id in ToggledNotes that still matches a saved note is sent back in the
                // notes list, flagged deletes included. Ids that match no saved note are skipped
                // here; pending notes travel through NotesToAdd below.
                if ((sessionData.ToggledNotes != null) && (sessionData.ToggledNotes.Count > 0))
                {
                    List<decimal> deletedIds = new List<decimal>();
                    foreach (KeyValuePair<string, string> toggledNote in sessionData.ToggledNotes)
                    {
                        decimal noteId = decimal.Parse(toggledNote.Key);
                        Note note = FindNote(noteId);
                        if (note != null)
                        {
                            if (note.deleteSpecified && note.delete)
                            {
                                deletedIds.Add(note.id);
                            }
                            newNoteList.Add(note);
                        }
                    }
                    // Flagged ids are serialized into an IncidentDeleteCmnd XML string without the
                    // XML declaration. The string goes to UpdateIncident as a separate argument.
                    // It stays empty when nothing is deleted.
                    if (deletedIds.Count > 0)
                    {
                        global::ServiceDesk.Common.Models.IncidentDeleteCmnd incidentDeleteCmd = new global::ServiceDesk.Common.Models.IncidentDeleteCmnd() {
                                                     Incidents = null,
                                                     Notes = deletedIds.ToArray(),
                                                     sessionId = host.SessionID,
                                                     userId = CurrentUserName,
                                                     partitionId = this.partitionID,
                                                     XmlCommand = ""
                                                   };
                        StringBuilder sb = new StringBuilder();
                        XmlSerializer xmlSerializer = typeof(global::ServiceDesk.Common.Models.IncidentDeleteCmnd).GetXmlSerializer();
                        System.Xml.XmlWriterSettings xmlSettings = new System.Xml.XmlWriterSettings();
                        xmlSettings.OmitXmlDeclaration = true;
                        System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(sb, xmlSettings);
                        xmlSerializer.Serialize(xmlWriter, incidentDeleteCmd);
                        xmlWriter.Close();
                        sDeletedNotePacket = sb.ToString();
                    }
                }
                // Add a last minute note if there is one
                if (!string.IsNullOrEmpty(sessionData.sNote) || sessionData.dHoursWorked.HasValue)
                {
                    // An over-long note stops the save before anything is sent. The message
                    // carries the partition's maximum length. The pending lists are not cleared on
                    // this path.
                    if (!string.IsNullOrEmpty(sessionData.sNote))
                    {
                        Decimal defMaxLength = global::ServiceDesk.Common.DataAccess.Defaults.DefaultsDataProvider.GetDefaultRTEMaxLengthAllowed(host.PartitionID);
                        if ((Decimal)sessionData.sNote.Length > defMaxLength)
                        {
                            this.AddValidationMessage("note", KS_MESSAGE_TYPES.error, String.Format(GetMessage("NoteMaxLengthError"), defMaxLength.ToString()));
                            return false;
                        }
                    }
                    // A note text or a number of hours (entered or derived above) is enough to
                    // create one extra note.
                    newNoteList.Add(CreateNote());
                }

                if (sessionData.NotesToAdd != null)
                {
                    foreach (Note note in sessionData.NotesToAdd)
                    {
                        newNoteList.Add(note);
                    }
                }
                // Notes and related incidents are attached only when there are any, so empty lists
                // are not sent.
                if (newNoteList.Count > 0)
                {
                    modifiedIncident.Notes = newNoteList.ToArray();
                }
                if (sessionData.IncidentsToLink != null && sessionData.IncidentsToLink.Count > 0)
                {
                    modifiedIncident.RelatedIncidents = sessionData.IncidentsToLink.ToArray();
                }

                modifiedIncident.ServiceDeskDefinition = sessionData.ServiceDeskDefinition;
                UpdateCustomFields(modifiedIncident);

                host.UpdateIncident(modifiedIncident, out ticketDeleted, sDeletedNotePacket);
                
                // Write Information to Application Log
                CommonFunctions.saveToAppLog(global::ServiceDesk.Common.enums.eAppLogEventId.MODIFY_INCIDENT, host.PartitionID, host.HermesLangID, host.CurrentUserName,
                                              "Ticket", modifiedIncident.IncidentNumber, global::ServiceDesk.Common.enums.LoggingActions.WRITE);
                    
                if (!close)
                {
                    // Only when the form stays open: a deleted ticket resets the form to an empty
                    // load with a message and returns false, and otherwise the ticket is reloaded
                    // to show the saved state.
                    if (ticketDeleted == true)
                    {
                        NullForm();
                        
                        
                        base.LoadForm("");
                        string message = string.Format(GetMessage("ProcedureDelete"), modifiedIncident.IncidentNumber);
                        AddValidationMessage(null, KS_MESSAGE_TYPES.error, message);
                        canContinue = false;
                    }
                    else
                    {
                        LoadIncident(sessionData.sIncidentNo, false);
                    }
                }
            
                // Pending tasks and notes are cleared after a successful update so they are not
                // sent again on the next save. ToggledNotes is not cleared here.
                if (SessionData.Tasks != null && SessionData.Tasks.Count > 0)
                {
                    SessionData.Tasks.Clear();
                }
                if (SessionData.NotesToAdd != null && SessionData.NotesToAdd.Count > 0)
                {
                    SessionData.NotesToAdd.Clear();
                }
                if (json_timer != null)
                {
                    CommonFunctions.LogDebug(ServiceDeskLogs.UX, host.PartitionID, "IncidentEntryCoreEdit::WriteTransaction  '{0}'", json_timer.Elapsed);
                }
            }
            catch (Exception e)
            {
                // On failure the form is reset the same way as for a deleted ticket before the
                // error text is shown.
                NullForm();
                base.LoadForm("");                
                CommonFunctions.LogException(this.partitionID, e, "Error saving incident");
                AddValidationMessage(null, KS_MESSAGE_TYPES.error, e.Message);
                canContinue = false;
            }

            return canContinue;
        }

        #endregion

        #region Overrides

        protected override string EditingTemplate
        {
            get
            {
                // The template is chosen in this order: session template, the user template of the
                // definition, the role template, and finally the definition template. The first
                // non-empty value wins. A role template of "*TicketTemplate*" means the incident's
                // own template. Only if that is empty does the definition template apply.
                string template = SessionData.EditingTemplate;
                if (string.IsNullOrEmpty(template))
                {
                    template = SessionData.ServiceDeskDefinition.UserEditingTemplate;
                }
                if (string.IsNullOrEmpty(template))
                {
                    template = RoleEditingTemplate;
                    if ((template != null) && (template == "*TicketTemplate*"))
                    {
                        template = SessionData.CurrentIncident.EditingTemplate;
                    }
                    if (string.IsNullOrEmpty(template))
                    {
                        template = SessionData.ServiceDeskDefinition.EditingTemplate;
                    }
                }
                return template;
            }
        }

        public override string WindowTitle
        {
            get
            {
                // Null when there is no session; otherwise the localized title formatted with the
                // current incident number.
                return (SessionData == null) ? null : string.Format(GetMessage("EditTicketWindowTitle"), SessionData.sIncidentNo);
            }
        }

        #endregion // Overrides
    }
}

/*
 * Drives the new-ticket form: it picks and loads a service desk, prepares session defaults and
 * access rights, renders pending notes into the note grid, and saves the session as a new
 * incident. Data flows from the session into the form in LoadFieldControls and LoadGrids. It flows
 * back out in WriteTransaction, which builds an Incident, creates it through the host and then
 * attaches queued notes with a follow-up update. Choosing a desk reloads the form, controls and
 * grids in that order. Save and New resets the session only when createdTicket was raised during
 * the save. The initialLoad flag, raised by CreateSessionData, separates the first load from later
 * ones.
 */
using System;
using System.Collections.Generic;

using Hermes;

using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;

using JALDETRO = Pridavex.Model.ServiceDesk;
using ks = Pridavex.Model.Interaction;
using global::ServiceDesk.Common;
using global::ServiceDesk.Common.DataAccess.Asset;
using global::ServiceDesk.Common.DataAccess.Defaults;
using global::ServiceDesk.Common.DataAccess.Desks;
using global::ServiceDesk.Common.enums;

namespace Pridavex.ServiceDesk
{
	/// <summary>
	/// Helper class.
	/// </summary>
	public class IncidentEntryCoreNew : IncidentEntryCore
	{
		#region data members

		/// <summary>
		/// Set only in WriteTransaction when CreateIncident returns a response; cleared before Save
		/// and New so it reflects that save alone.
		/// </summary>
		private bool createdTicket;
		/// <summary>
		/// Raised by CreateSessionData. It enables form-select mode for asset-manager desks and the
		/// reading of machine markers from the host.
		/// </summary>
		private bool initialLoad;
		private Dictionary<string, Item> sServDeskList = new Dictionary<string, Item>();

		#endregion

		#region constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="IncidentEntryCoreNew"/> class.
		/// </summary>
		/// <param name="host">The host.</param>
		public IncidentEntryCoreNew(IIncidentHost host)
			: base(host)
		{
		}
		#endregion

		/// <summary>
		/// Called when [form command].
		/// </summary>
		/// <param name="commandName">Name of the command.</param>
		/// <returns></returns>
		public override FormCommandResponse OnFormCommand(string commandName)
		{
			FormCommandResponse response;

			if (commandName == FieldServiceDesk)
			{
				// IndexOf returns -1 when the marker is absent and Remove(-1) throws, so the host
				// session string must already contain "||SD=".
				this.host.HermesPrivateSession = this.host.HermesPrivateSession.Remove(this.host.HermesPrivateSession.IndexOf("||SD="));
				this.host.HermesPrivateSession = "||SD=" + this.SessionData.ServiceDeskDefinition.Name;

				this.LoadForm(string.Empty);
				this.LoadFieldControls();
				this.LoadGrids();

				response = FormCommandResponse.Repaint;
			}
			else if (commandName == ActionSaveAndNew)
			{
				this.createdTicket = false;
				response = base.OnFormCommand(commandName);
				// Only a successful create resets the form; otherwise the base response stands.
				if (this.createdTicket)
				{
					var sd = this.SessionData;

					//before clearing the session save the last selected contact data for the next ticket to be defaulted
					SelectedContact selectedContact = sd.SelectedContact;

					//clear the old ticket data
					sd.IsDirty = false;

					this.SetDefaultValues();
					sd.dHoursWorked = 0;
					sd.dtPromised = DateTime.MinValue;
					sd.dtStart = DateTime.MinValue;
					sd.IncidentsToLink = null;
					sd.NotesToAdd = null;
					sd.sDescription = null;
					sd.sIncidentDesc = null;
					sd.sNewIncidentflag = true;
					sd.sNote = null;
					sd.sNoteTemplate = null;
					sd.sSolutionDesc = null;
					sd.sSummary = null;

					//set the selected contact's information back after clearing the session data
					if (selectedContact != null)
					{
						sd.SelectedContact = selectedContact;
						// Both the organization display text and its reference are restored; the
						// contact name is copied only when present.
						sd.sOrganization = selectedContact.Organization.Value;
						sd.sOrganizationID = selectedContact.Organization.@ref;
						if (selectedContact.ContactName != null)
						{
							sd.sStaff = selectedContact.ContactName.Value;
						}
						sd.sContactPhone = selectedContact.PhoneNumber;
						sd.sContactEmail = selectedContact.EmailAddress;
					}

					// re-load the new (or clearer) session data
					this.Create();
					response = FormCommandResponse.Repaint;
				}
			}
			else
			{
				response = base.OnFormCommand(commandName);
			}
			return response;
		}

		/// <summary>
		/// Determines whether [is action allowed] [the specified action name].
		/// </summary>
		/// <param name="actionName">Name of the action.</param>
		/// <returns>
		/// 	<c>true</c> if [is action allowed] [the specified action name]; otherwise, <c>false</c>.
		/// </returns>
		protected override bool IsActionAllowed(string actionName)
		{
			bool allowed;
			// Switching the entry form is always allowed; both save actions need a loaded desk
			// definition.
			if (actionName == ActionChangeEntryForm)
			{
				allowed = true;
			}
			else if (actionName == ActionSaveAndClose || actionName == ActionSaveAndNew)
			{
				allowed = this.SessionData.ServiceDeskDefinition != null;
			}
			else
			{
				allowed = base.IsActionAllowed(actionName);
			}
			return allowed;
		}

		/// <summary>
		/// Adds the note to the note grid data.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="note"></param>
		private void FormatNote(DataObject data, JALDETRO.Note note)
		{
			DataRecord responseRecord = new DataRecord();

			responseRecord.AddField("id", note.id.ToString());

			// Colors are checked in order, so a hidden note that also has a task gets the hidden
			// color; "0" means no highlight.
			if (note.Hidden)
			{
				responseRecord.AddField("color", "#FFCC00");
			}
			else if (note.TaskNumber != 0)
			{
				responseRecord.AddField("color", "#66CCFF");
			}
			else
			{
				responseRecord.AddField("color", "0");
			}

			string user = note.User;
			if (user == null)
			{
				user = GetMessage("UnknownUser");
			}
			responseRecord.AddField("noteAdmin", user);

			if (note.TimestampSpecified)
			{
				responseRecord.AddField("noteTime", note.Timestamp);
			}
			else
			{
				responseRecord.AddField("noteTime", string.Empty);
			}

			if (note.HoursWorkedSpecified)
			{
				// Hours are shown with one decimal place and minutes are truncated toward zero:
				// 1.5 hours gives "1.5" and 90, while 0.51 hours gives 30 minutes.
				responseRecord.AddField("noteHours", note.HoursWorked.ToString("N01"));
				responseRecord.AddField("noteMinutes", (int)(60M * note.HoursWorked));
			}
			else
			{
				responseRecord.AddField("noteHours", string.Empty);
				responseRecord.AddField("noteMinutes", string.Empty);
			}

			//	Appends the attachment IDs to the end of the note text to display the download link in the grid.
			responseRecord.AddField("note", FormatAttachments(note.Text));

			responseRecord.AddField("hidden", note.Hidden ? "Y" : "N");

			// A task number of zero means no task and renders as an empty cell.
			if (note.TaskNumber == 0)
			{
				responseRecord.AddField("task", "");
			}
			else
			{
				responseRecord.AddField("task", note.TaskNumber);
			}

			responseRecord.AddField("systemFlag", note.SystemFlag);

			data.DataRecord.Add(responseRecord);
		}

		/// <summary>
		/// Called when [field changed].
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		protected override bool OnFieldChanged(string name, string value)
		{
			var result = false;
			// Only the service-desk field, compared case-insensitively, is handled; it returns
			// true and switches the form to edit mode.
			if (name.Equals(FieldServiceDesk, StringComparison.InvariantCultureIgnoreCase))
			{
				this.GetServiceDeskDefinition(value);
				result = true;
				this.SessionData.EditMode = EditMode.Edit;
			}
			return result;
		}

		/// <summary>
		/// Loads the field controls.
		/// </summary>
		protected override void LoadFieldControls()
		{
			var s = this.SessionData;

			#region 1. Load service desks
			var anyError = false;
			// The desk list is built once per session; later loads go straight to the field
			// defaults.
			if (s.ServiceDesks == null)
			{
				string sddefault;
				Item[] list = GetServiceDesks(out sddefault, out var serviceDeskType);

				// No desks means no role. The error is recorded, and anyError later skips access
				// rights and the base control load.
				if (list == null || list.Length == 0)
				{
					anyError = true;
					this.AddValidationMessage(null, KS_MESSAGE_TYPES.ERROR, GetMessage("NoRole"));
				}
				else
				{
					var items = new List<RefItem>();
					foreach (var item in list)
					{
						var refItem = new RefItem();
						// Each desk item's Value becomes the RefItem reference and its Name the
						// display text.
						refItem.@ref = item.Value;
						refItem.Value = item.Name;
						items.Add(refItem);
					}

					// Get the current engaged service desk (admin or employee)
					var engagedSDName = string.Empty;
					var deskType = global::ServiceDesk.ContextFilters.enums.PageTypes.None;

					// Only employee-incident desks look up filter-bar values for the incident page
					// type; other desk types use None.
					if (serviceDeskType == ServiceDeskType.EmployeeIncident) deskType = global::ServiceDesk.ContextFilters.enums.PageTypes.ServiceDeskIncidents;

					var fmSDSelectionMode = string.Empty;
					var fmViewSelectionMode = string.Empty;
					var fmOrgSelectionMode = string.Empty;
					// Filter-bar history is keyed by machine id when there is no user name but a
					// current machine, otherwise by admin id when it is positive. If neither case
					// applies, engagedSDName stays empty.
					if (this.host.CurrentUserName == null && this.host.CurrentMachine != null)
					{
						DesksDataProvider.GetLastFilterBarValues(0, this.host.CurrentMachine.Machine.id.ToString(), this.host.PartitionID,
							deskType, out engagedSDName, out fmSDSelectionMode, out fmViewSelectionMode, out fmOrgSelectionMode);
					}
					else if (this.host.AdminID > 0)
					{
						DesksDataProvider.GetLastFilterBarValues(this.host.AdminID, "0", this.host.PartitionID,
							deskType, out engagedSDName, out fmSDSelectionMode, out fmViewSelectionMode, out fmOrgSelectionMode);
					}

					// The default returned by GetServiceDesks is replaced by the last engaged
					// desk, or by the first listed desk's reference when that is empty.
					sddefault = engagedSDName;

					if (string.IsNullOrEmpty(sddefault))
						sddefault = items[0].@ref;

					// Replaces the whole host session string with the desk marker that the
					// desk-switch command later searches for.
					host.HermesPrivateSession = "||SD=" + sddefault;

					s.ServiceDesks = items.ToArray();

					if (s.ServiceDeskDefinition == null)
					{
						if (!string.IsNullOrEmpty(this.SessionData.sOrgServDeskDefn))
						{
							CommonFunctions.LogInfo(this.host.PartitionID, "sOrgServDeskDefn '{0}' != NULL and we don't have a ServiceDeskDefinition", this.SessionData.sOrgServDeskDefn);
						}

						if (!string.IsNullOrEmpty(sddefault))
						{
							s.ServiceDeskDefinition = this.GetServiceDeskDefinition(sddefault);
						}
						else
						{
							CommonFunctions.LogInfo(this.host.PartitionID, "DefaultSericeDesk '{0}' IsNullOrEmpty", sddefault);
						}
					}
				}

				// This check sits inside the list-building branch, so form-select mode can start
				// only on the load that builds the list.
				if (this.initialLoad && serviceDeskType == ServiceDeskType.AssetManager)
				{
					s.EditMode = EditMode.FormSelect;
				}
			}

			// Any later load goes back to edit mode, overriding the form-select choice.
			if (!this.initialLoad)
			{
				s.EditMode = EditMode.Edit;
			}

			// Empty status, priority, severity, category, assignee and solution type are all set
			// to the Hermes XML null marker.
			if (string.IsNullOrEmpty(s.sStatus))
			{
				s.sStatus = Hermes.Util.XmlNullValue;
			}

			if (string.IsNullOrEmpty(s.sPriority))
			{
				s.sPriority = Hermes.Util.XmlNullValue;
			}

			if (string.IsNullOrEmpty(s.sSeverity))
			{
				s.sSeverity = Hermes.Util.XmlNullValue;
			}

			if (string.IsNullOrEmpty(s.sCategory))
			{
				s.sCategory = Hermes.Util.XmlNullValue;
			}

			if (string.IsNullOrEmpty(s.sAssignee))
			{
				s.sAssignee = Hermes.Util.XmlNullValue;
			}

			if (string.IsNullOrEmpty(s.sSolutionType))
			{
				s.sSolutionType = Hermes.Util.XmlNullValue;
			}
			#endregion

			if (s.ServiceDeskDefinition != null)
			{
				#region Default the contact information from the service desk definition
				// The desk's current contact fills in contact details only when no contact is
				// chosen, so a contact kept by Save and New is not overwritten.
				if (s.SelectedContact == null && s.ServiceDeskDefinition.CurrentContact != null)
				{
					s.SelectedContact = s.ServiceDeskDefinition.CurrentContact;
					s.sOrganization = s.ServiceDeskDefinition.CurrentContact.Organization.@ref;
					s.sStaff = s.ServiceDeskDefinition.CurrentContact.ContactName.Value;
					s.sContactPhone = s.ServiceDeskDefinition.CurrentContact.PhoneNumber;
				}
				#endregion

				// The policy is reset to the desk's default on every load.
				s.sPolicy = s.ServiceDeskDefinition.DefaultPolicy;
			}

			// The machine comes from the current machine when there is one. Otherwise, on the
			// first load only, the first "AgentGuid" marker from the host is parsed as the machine
			// id, and decimal.Parse throws if it is not numeric.
			var currentMachine = CurrentMachine;
			if (currentMachine != null)
			{
				s.dMachineID = currentMachine.Machine.id;
				s.sMachine = currentMachine.Machine.@ref;
				s.sMachineGroupID = currentMachine.MachineGroup.@ref;

				// Find the associated asset id for this machine if one exists
				decimal iInventoryAssetID = 0;
				// A positive asset id is passed on as if the FindMachine child action had
				// completed with that asset.
				iInventoryAssetID = AssetDataProvider.GetInventoryAssetIDByAgentGuid(currentMachine.Machine.id, this.host.PartitionID);
				if (iInventoryAssetID > 0)
					OnChildActionComplete("FindMachine", iInventoryAssetID, true, true);
			}
			else if (this.initialLoad)
			{
				decimal machId = 0;
				var assetMarkers = this.host.GetMarkedObjects("AgentGuid");
				if (assetMarkers != null && assetMarkers.Length > 0)
				{
					machId = decimal.Parse(assetMarkers[0]);

					// Find the associated asset id for this machine if one exists
					decimal iInventoryAssetID = 0;
					iInventoryAssetID = AssetDataProvider.GetInventoryAssetIDByAgentGuid(machId, this.host.PartitionID);
					if (iInventoryAssetID > 0)
						OnChildActionComplete("FindMachine", iInventoryAssetID, true, true);
				}
			}


			if (!anyError)
			{
				this.UpdateAssignees();

				if (this.BuildAccessRights())
				{
					// Fixed overrides: summary and desk name are required, stage and ID are
					// hidden, and a read-only description becomes writeable.
					this.SetAccessRight("Summary", AccessType.Required);
					this.SetAccessRight("ServiceDeskName", AccessType.Required);
					this.SetAccessRight("Stage", AccessType.Hidden);

					var access = this.GetAccessRight("Description");
					if (access == AccessType.ReadOnly)
					{
						this.SetAccessRight("Description", AccessType.Writeable);
					}

					this.SetAccessRight("ID", AccessType.Hidden);

					// If we have an external user, do not allow them to change the Organization information
					if (CurrentUserName == null)
					{
						access = this.GetAccessRight("OrgName");
						// Hidden or read-only organization access stays as it is; only editable
						// states are downgraded.
						if (access == AccessType.Required || access == AccessType.Writeable)
						{
							this.SetAccessRight("OrgName", AccessType.ReadOnly);
						}
					}
					else if (s.ServiceDeskDefinition.RequireOrgInfo)
					{
						// This branch reads the desk definition, so one must be loaded here.
						SetAccessRight("OrgName", AccessType.Required);
					}
				}
				else
				{
					// Without access rights the desk is dropped and MissingRole is reported, but
					// the base control load below still runs.
					s.ServiceDeskDefinition = null;
					this.AddValidationMessage(null, KS_MESSAGE_TYPES.ERROR, GetMessage("MissingRole"));
				}

				base.LoadFieldControls();

				var buttonField = this.FindMetaField("unnamed", "sessionTimersButton");
				if (buttonField != null)
				{
					// Set after the base load, so the session-timers button stays off on new
					// tickets.
					buttonField.hidden = true;
					buttonField.visible = false;
				}
			}
		}

		/// <summary>
		/// Loads the grids.
		/// </summary>
		protected override void LoadGrids()
		{
			base.LoadGrids();

			var noteGrid = (ViewGridContainer)this.FindControlByFieldName("noteGrid");
			var noteGridMeta = this.FindMetaObject("noteGrid");

			var data = this.FindDataObject("noteGrid");
			if (data != null)
			{
				// Cleared first so repeated loads do not duplicate rows; only pending session
				// notes are shown.
				data.DataRecord.Clear();

				var max = 100;

				var ss = this.SessionData;

				if (ss.NotesToAdd != null)
				{
					// Keeping threshold of 100.
					foreach (var note in ss.NotesToAdd)
					{
						// The pre-decrement caps output at 100 rows: the 100th note brings max to
						// 0 and is added, and the 101st brings it to -1 and stops the loop.
						if (--max < 0)
						{
							break;
						}

						this.FormatNote(data, note);
					}
				}
				// The total counts the rows shown, not all pending notes.
				data.totalRecords = data.DataRecord.Count;
			}
		}

		/// <summary>
		/// Creates the session data.
		/// </summary>
		public override void CreateSessionData()
		{
			base.CreateSessionData();
			// Set after the base call so the next LoadFieldControls treats this as the first load.
			this.initialLoad = true;
		}

		/// <summary>
		/// Loads the incident entry form.
		/// </summary>
		/// <param name="fileName">Deprecated parameter. Its value will be ignored.</param>
		/// <returns></returns>
		protected override bool LoadForm(string fileName)
		{
			bool isValid;
			// Form-select mode loads the fixed service-request form. Otherwise the template is
			// tried under the newer key first and the older key second, each formatted from
			// partition, desk definition name and template.
			if (this.SessionData.EditMode == EditMode.FormSelect)
			{
				isValid = base.LoadForm(@"ServiceRequest.xml");
			}
			else
			{
				var template = this.EditingTemplate;
				if (!base.LoadForm(string.Format(global::ServiceDesk.Common.CommonStrings.EditingTemplates_KeyNew, this.host.PartitionID, this.SessionData.sOrgServDeskDefn, template)))
				{
					isValid = base.LoadForm(string.Format(global::ServiceDesk.Common.CommonStrings.EditingTemplates_Key, this.host.PartitionID, this.SessionData.sOrgServDeskDefn, template));

					// The predefined template doesn't have a history tab.
					// Hide the control if the form has a history tab.
					if (isValid)
					{
						var tabstrip = (ViewTabstripContainer)this.FindControlByFieldName("incidentFormTabstrip");
						if (tabstrip != null)
						{
							var historyTab = (ViewTabstripContainerTab)this.FindControlByFieldName("historyTab", tabstrip);
							if (historyTab != null)
							{
								tabstrip.Tabs.Remove(historyTab);
							}
						}
						else
						{
							// A form without a tab strip loses the note section, note text and
							// note grid instead, each removed from its own parent container when
							// found.
							var incidentForm = (ViewFormContainer)this.FindControlByFieldName("IncidentForm");
							ks.ViewContainerBase parent;
							var noteSection = (ViewSectionContainer)this.FindControlByFieldName("noteSection", out parent);
							var parentCon = parent as ViewContainer;
							if (noteSection != null && parentCon != null)
							{
								parentCon.Items.Remove(noteSection);
							}

							var noteText = (ViewRichTextField)this.FindControlByFieldName(FieldNoteText, out parent);
							parentCon = parent as ViewContainer;
							if (noteText != null && parentCon != null)
							{
								parentCon.Items.Remove(noteText);
							}

							var noteGrid = (ViewGridContainer)this.FindControlByFieldName("noteGrid", out parent);
							parentCon = parent as ViewContainer;
							if (noteGrid != null && parentCon != null)
							{
								parentCon.Items.Remove(noteGrid);
							}
						}
					}
				}
				else
				{
					// The newer key loaded, so no controls are removed.
					isValid = true;
				}
			}
			return isValid;
		}

		/// <summary>
		/// Validates the incident entry controls.
		/// </summary>
		protected override void ValidateControls()
		{
			if (string.IsNullOrEmpty(this.SessionData.sOrgServDeskDefn))
			{
				// The message text is fixed rather than taken from the host's messages.
				this.AddValidationMessage(FieldServiceDesk, KS_MESSAGE_TYPES.ERROR, "Service Desk must be defined.");
			}
			base.ValidateControls();
		}

		/// <summary>
		/// Writes the transaction.
		/// </summary>
		/// <param name="host">The host.</param>
		/// <param name="close">if set to <c>true</c> [close].</param>
		/// <param name="ticketDeleted">if set to <c>true</c> [ticket deleted].</param>
		/// <returns></returns>
		protected override bool WriteTransaction(IIncidentHost host, bool close, out bool ticketDeleted)
		{
			bool success = true;
			ticketDeleted = false;
			var s = this.SessionData;

			if (s.dtStart != DateTime.MinValue)
			{
				// The time since dtStart becomes hours worked, overwriting any earlier value: a
				// start 90 minutes ago gives 1.5.
				s.dHoursWorked = (decimal)DateTime.Now.Subtract(s.dtStart).TotalHours;
			}

			var iincident = new JALDETRO.Incident();

			try
			{
				UpdateProperties(iincident);

				iincident.SourceTypeSpecified = true;
				iincident.SourceType = JALDETRO.SourceType.InboundPhone;

				// HasValue is true for any assigned hours, including zero, so a note is created
				// whenever hours are set, even without text.
				if (!string.IsNullOrEmpty(s.sNote) || s.dHoursWorked.HasValue)
				{

					if (!string.IsNullOrEmpty(s.sNote))
					{
						var defaultNoteSize = DefaultsDataProvider.GetDefaultRTEMaxLengthAllowed(host.PartitionID);

						// An over-long note stops the save before anything reaches the host, and
						// the partition's limit is quoted in the message.
						if (s.sNote.Length > defaultNoteSize)
						{
							this.AddValidationMessage("note", KS_MESSAGE_TYPES.ERROR, string.Format(GetMessage("NoteMaxLengthError"), defaultNoteSize.ToString()));
							return false;
						}
					}

					iincident.Notes = new JALDETRO.Note[1] { this.CreateNote() };
				}

				if (s.IncidentsToLink != null && s.IncidentsToLink.Count > 0)
				{
					iincident.RelatedIncidents = s.IncidentsToLink.ToArray();
				}

				this.UpdateCustomFields(iincident);

				iincident.ServiceDeskDefinition = s.ServiceDeskDefinition;

				// Any non-null response counts as created; a null response skips the note update
				// and leaves createdTicket unchanged.
				JALDETRO.CreateIncidentResponse response = host.CreateIncident(iincident);

				if (response != null)
				{
					createdTicket = true;
				}

				if (createdTicket && s.NotesToAdd != null && s.NotesToAdd.Count > 0)
				{
					//After the incident is saved, we will add the notes after the incident is created because create disallows edit notes to create a ticket.
					JALDETRO.Incident incident = new JALDETRO.Incident();
					// The stored incident is read back by number, the desk definition just sent is
					// put on it, and all queued notes go in one update.
					incident = host.GetIncident(response.IncidentNumber, false);
					incident.ServiceDeskDefinition = iincident.ServiceDeskDefinition;
					var noteList = new List<JALDETRO.Note>();
					foreach (var noteItem in s.NotesToAdd)
					{
						noteList.Add(noteItem);
					}
					incident.Notes = noteList.ToArray();
					host.UpdateIncident(incident, out ticketDeleted, "");
				}

				CommonFunctions.saveToAppLog(
					eAppLogEventId.TicketCreated_IBC,
						 host.PartitionID,
					host.HermesLangID,
						 host.CurrentUserName,
						 "Ticket",
						 iincident.IncidentNumber,
						 LoggingActions.TicketCreated);
			}
			catch (Exception ex)
			{
				// Any failure, including one in the note update after creation, ends here. The
				// incident number is copied to the session, the exception is logged and shown, and
				// false is returned even if the ticket was already created.
				s.sIncidentNo = iincident.IncidentNumber;

				CommonFunctions.LogException(host.PartitionID, ex, "Exception saving incident");
				this.AddValidationMessage(null, KS_MESSAGE_TYPES.ERROR, ex.Message);

				return false;
			}

			return success;

		}


		/// <summary>
		/// The template falls through four sources in order: the session's template, the desk's
		/// user template, the role template, and the desk's template. The desk's template also
		/// replaces an empty role template or the literal "*TicketTemplate*". A desk definition
		/// must be loaded whenever the session template is empty.
		/// </summary>
		protected override string EditingTemplate
		{
			get
			{
				var result = SessionData.EditingTemplate;
				if (string.IsNullOrEmpty(result))
				{
					result = SessionData.ServiceDeskDefinition.UserEditingTemplate;
				}

				if (string.IsNullOrEmpty(result))
				{
					result = RoleEditingTemplate;
					if (string.IsNullOrEmpty(result) || result == "*TicketTemplate*")
					{
						result = SessionData.ServiceDeskDefinition.EditingTemplate;
					}
				}
				return result;
			}
		}

		public override string WindowTitle
		{
			get
			{
				// The title comes from the host's new-ticket message.
				return GetMessage("NewTicketWindowTitle");
			}
		}
	}
}

/*
 * Applies the result of a finished child action, such as a picker or dialog, to the open incident
 * form, chosen by the command name. Each branch reads the action's output through
 * host.GetActionArgument or GetActionArgument and writes it into sessionData, the state shared by
 * every branch. It then pushes values into form fields and reloads controls or grids. Session
 * values are always written before the form is refreshed, so reloads such as LoadFieldControls and
 * LoadTasksGrid see the new data. The returned FormCommandResponse tells the caller whether to
 * repaint, close the window, or do nothing.
 */
using System;
using System.Collections.Generic;

using ServiceDesk.Common.DataAccess.Orgs;
using ServiceDesk.Common.DataAccess.Defaults;

using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using ServiceDesk.Common.DataAccess.Asset;

namespace Pridavex.ServiceDesk
{
	public abstract partial class IncidentEntryCore
	{
		/// <summary>
		/// Returns None unless a branch sets another response, and an unknown command name also
		/// gives None. chosenID, fromNew and overrideCurrentPrimaryContact are read only by the
		/// FindMachine branch.
		/// </summary>
		public FormCommandResponse OnChildActionComplete(string commandName, decimal chosenID = 0, bool fromNew = false, bool overrideCurrentPrimaryContact = true)
		{
			FormCommandResponse response = FormCommandResponse.None;
			switch (commandName)
			{
				case "FindIncident":
					{
						// A null or empty selection changes nothing and leaves the response as
						// None.
						string chosenItem = (string)host.GetActionArgument("SelectedItem", typeof(string));
						if (!String.IsNullOrEmpty(chosenItem))
						{
							// The number goes through OnFieldChanged and then Create, unlike
							// FindIncidentLocate below, which only sets the field value and calls
							// nothing further.
							OnFieldChanged(FieldIncidentNumber, chosenItem);
							Create();
							response = FormCommandResponse.Repaint;
						}
					}
					break;

				case "FindIncidentLocate":
					{
						string chosenItem = (string)host.GetActionArgument("SelectedItem", typeof(string));
						if (!String.IsNullOrEmpty(chosenItem))
						{
							SetFieldValue(FieldIncidentNumber, chosenItem);
							response = FormCommandResponse.Repaint;
						}
					}
					break;

				// All three locate commands share this block. With useRootOrg false, every one of
				// them takes the first branch. With useRootOrg true, only LocateContactOrg takes
				// it, and LocateContactName and LocateContactPhone go to the else branch.
				case "LocateContactName":
				case "LocateContactPhone":
				case "LocateContactOrg":
					{
						SelectedContact selectedContact = (SelectedContact)host.GetActionArgument("SelectedContact", typeof(SelectedContact));
						bool useRootOrg = DefaultsDataProvider.GetDefaultUseRootOrgForStaff(this.host.PartitionID);
						if (!useRootOrg || (commandName != "LocateContactName" && commandName != "LocateContactPhone"))
						{
							// When useRootOrg is true (only LocateContactOrg reaches here then),
							// the contact details are written only if no staff name is set yet.
							// When it is false they are always overwritten. The org fields are
							// filled in either case.
							if ((useRootOrg && String.IsNullOrEmpty(this.sessionData.sStaff)) || !useRootOrg)
							{
								// A null ContactName keeps the previous sStaff, but phone and
								// email are still replaced with whatever the selection carries.
								if (selectedContact.ContactName != null)
								{
									sessionData.sStaff = selectedContact.ContactName.Value;
								}
								sessionData.sSubmitterPhone = selectedContact.PhoneNumber;
								sessionData.sContactEmail = selectedContact.EmailAddress;
								sessionData.sContactPhone = selectedContact.PhoneNumber;
							}
							FillInOrgFields(selectedContact);
						}
                        else
                        {
                            // The else branch copies ContactName field by field into a new
                            // RefItem, so sessionData ends up with its own RefItem and not the one
                            // held by the selection.
                            if (this.sessionData.SelectedContact == null)
                            {
                                this.sessionData.SelectedContact = new SelectedContact();
                            }
                            this.sessionData.sStaff = selectedContact.ContactName.Value;
                            this.sessionData.sSubmitterPhone = selectedContact.PhoneNumber;
                            this.sessionData.sContactEmail = selectedContact.EmailAddress;
                            this.sessionData.sContactPhone = selectedContact.PhoneNumber;
                            this.sessionData.SelectedContact.ContactName = new RefItem();
                            this.sessionData.SelectedContact.ContactName.Value = selectedContact.ContactName.Value;
                            this.sessionData.SelectedContact.ContactName.@ref = selectedContact.ContactName.@ref;
                            this.sessionData.SelectedContact.ContactName.id = selectedContact.ContactName.id;
                            this.sessionData.SelectedContact.PhoneNumber = selectedContact.PhoneNumber;
                            this.sessionData.SelectedContact.EmailAddress = selectedContact.EmailAddress;

                            SetFieldValue(FieldContactName, this.sessionData.sStaff);
                            SetFieldValue(FieldContactEmail, this.sessionData.sContactEmail);
                            SetFieldValue(FieldContactPhone, this.sessionData.sContactPhone);
                            // Org fields are filled only when no organization ID is set yet, so
                            // choosing a contact here does not replace an organization already
                            // chosen.
                            if (string.IsNullOrEmpty(this.sessionData.sOrganizationID))
                            {
                                FillInOrgFields(selectedContact);
                            }
                        }

                        // Every locate command ends here: controls are reloaded, the form
                        // repaints, and the session is marked dirty.
                        LoadFieldControls();
						response = FormCommandResponse.Repaint;
						sessionData.IsDirty = true;
					}
					break;

				case "FindMachine":
					{
						// A positive chosenID means an asset was picked. Zero or less clears
						// InventoryAssetID to null and resets all the machine fields.
						if (chosenID > 0)
						{
							this.sessionData.InventoryAssetID = chosenID;

							DataRecord assetInformation = AssetDataProvider.GetAssetByID(chosenID, host.PartitionID);
							// If no asset record comes back, InventoryAssetID stays set and the
							// other machine and name fields keep their previous values.
							if (assetInformation != null)
							{
								this.sessionData.InventoryAssetName = assetInformation.GetStringField("displayName");
								// An empty machGroupName clears the machine fields but keeps
								// InventoryAssetID and InventoryAssetName.
								if (!String.IsNullOrEmpty(assetInformation.GetStringField("machGroupName")))
								{
									this.sessionData.dMachineID = assetInformation.GetNumberField("agentGuid");
									// An agentGuid of 0 leaves sMachine null even though the asset
									// has a display name and a group.
									this.sessionData.sMachine = (sessionData.dMachineID == 0 ? null : this.sessionData.InventoryAssetName);
									this.sessionData.sMachineGroupID = assetInformation.GetStringField("machGroupName");
									if (!string.IsNullOrEmpty(this.sessionData.sMachineGroupID))
									{
										// The staff organization found for the group replaces any
										// Organization already held in SelectedContact.
										DataRecord staffOrg = OrgsDataProvider.GetOrgStaffByGroupName(this.sessionData.sMachineGroupID,  host.PartitionID);
										if (staffOrg != null)
										{
											if (sessionData.SelectedContact == null)
											{
												sessionData.SelectedContact = new SelectedContact();
											}
											sessionData.SelectedContact.Organization = new RefItem();
											sessionData.SelectedContact.Organization.id = staffOrg.GetNumberField("id");
											sessionData.SelectedContact.Organization.@ref = staffOrg.GetStringField("ref");

											this.sessionData.sOrganization = staffOrg.GetStringField("orgName");
											this.sessionData.sOrganizationID = staffOrg.GetStringField("ref");
											// When fromNew is set, only the session values are
											// updated here. The break further down then skips the
											// machine control update, the dirty flag and the
											// repaint, so the response stays None.
											if (!fromNew)
											{
												SetFieldValue(FieldContactOrganization, sessionData.sOrganization);
												SetFieldValue(FieldContactOrganizationID, sessionData.sOrganizationID);
											}
											// The primary contact is replaced only when
											// overrideCurrentPrimaryContact is true and the org
											// has a nonempty staffFullName, which serves as both
											// ref and Value. Phone and email go only to form
											// fields, not to sContactPhone or sContactEmail. These
											// form writes are not guarded by fromNew.
											if (overrideCurrentPrimaryContact && !String.IsNullOrEmpty(staffOrg.GetStringField("staffFullName")))
											{
												sessionData.SelectedContact.ContactName = new RefItem();
												sessionData.SelectedContact.ContactName.id = staffOrg.GetNumberField("primaryStaffFK");
												sessionData.SelectedContact.ContactName.@ref = staffOrg.GetStringField("staffFullName");
												sessionData.SelectedContact.ContactName.Value = staffOrg.GetStringField("staffFullName");

												this.sessionData.sStaff = staffOrg.GetStringField("staffFullName");
												SetFieldValue(FieldContactName, sessionData.sStaff);
												SetFieldValue(FieldContactPhone, staffOrg.GetStringField("PhoneNumber"));
												SetFieldValue(FieldContactEmail, staffOrg.GetStringField("EmailAddress"));
											}
										}
									}
								}
								else
								{
									this.sessionData.sMachine = null;
									this.sessionData.dMachineID = 0;
									this.sessionData.sMachineGroupID = null;
								}
							}
						}
						else
						{
							this.sessionData.InventoryAssetID = null;
							this.sessionData.sMachine = null;
							this.sessionData.dMachineID = 0;
							this.sessionData.sMachineGroupID = null;
						}

						// Leaving here returns None and skips UpdateMachineControl and IsDirty.
						if (fromNew)
						{
							break;
						}

						UpdateMachineControl();

						sessionData.IsDirty = true;
						response = FormCommandResponse.Repaint;
						break;
					}

				case "AddIncident":
					{
						// A null selection skips the linking and the dirty flag, but the related
						// tab below is still selected.
						string chosenItem = (string)GetActionArgument("SelectedItem", typeof(string));
						if (chosenItem != null)
						{
							// check for issue linking to itself
							if (chosenItem.Equals(sessionData.sIncidentNo))
							{
								// A self link reports an error, yet IsDirty is still set further
								// down because that assignment sits outside this if/else.
								AddValidationMessage(FieldRelatedIncidents, KS_MESSAGE_TYPES.KS_MESSAGE_ERROR, GetMessage("CircularLink"));
							}
							else
							{
								// Duplicates are checked against both the pending IncidentsToLink
								// list and the incident's saved RelatedIncidents, and each loop
								// stops at the first match. For example, if INC-5 is already saved
								// as related, choosing INC-5 reports AlreadyLinked and adds
								// nothing.
								bool foundDuplicate = false;
								if (sessionData.IncidentsToLink == null)
								{
									sessionData.IncidentsToLink = new List<RelatedIncident>();
								}
								else
								{
									System.Collections.IEnumerator ie = sessionData.IncidentsToLink.GetEnumerator();
									while (!foundDuplicate && ie.MoveNext())
									{
										RelatedIncident ri = (RelatedIncident)ie.Current;
										foundDuplicate = ri.IncidentNumber.Equals(chosenItem);
									}
								}
								// With no CurrentIncident, only the pending list is checked.
								if (!foundDuplicate && sessionData.CurrentIncident != null)
								{
									if (sessionData.CurrentIncident.RelatedIncidents != null)
									{
										System.Collections.IEnumerator ie = sessionData.CurrentIncident.RelatedIncidents.GetEnumerator();
										while (!foundDuplicate && ie.MoveNext())
										{
											RelatedIncident ri = (RelatedIncident)ie.Current;
											foundDuplicate = ri.IncidentNumber.Equals(chosenItem);
										}
									}
								}
								if (foundDuplicate)
								{
									AddValidationMessage(FieldRelatedIncidents, KS_MESSAGE_TYPES.KS_MESSAGE_ERROR, String.Format(GetMessage("AlreadyLinked"), chosenItem));
								}
								else
								{
									// The status display text is found by matching rel.Status
									// against the refs in the definition's Status list. No match
									// leaves rinc.Status unset, and if several match, the last one
									// wins.
									Incident rel = GetIncident(chosenItem, true);
									RelatedIncident rinc = new RelatedIncident();
									rinc.IncidentNumber = rel.IncidentNumber;
									rinc.Summary = rel.Summary;
									if (rel.ServiceDeskDefinition.Status != null)
									{
										foreach (RefItem status in rel.ServiceDeskDefinition.Status)
										{
											if (rel.Status == status.@ref)
											{
												rinc.Status = status.Value;
											}
										}
									}
									// The link is stored in the session before the grid is looked
									// up, so it is kept even when the grid cannot be found.
									sessionData.IncidentsToLink.Add(rinc);
									// need to add to the grid
									DataObject envField = FindDataObject(FieldRelatedIncidents);
									if (envField != null)
									{
										AddRelatedIncident(envField, rinc);
									}
									else
									{
										AddValidationMessage(FieldRelatedIncidents, KS_MESSAGE_TYPES.KS_MESSAGE_ERROR, "Cannot find the grid FieldRelatedIncidentGrid");
									}
								}
							}
							sessionData.IsDirty = true;
						}

						// select the relation tab
						ViewTabstripContainerTab container = (ViewTabstripContainerTab)FindControlByFieldName("relatedTab");
						if (container != null)
						{
							container.isSelected = true;
							container.isSelectedSpecified = true;
						}
					}
					break;
				case ActionCopyTicket:
					{
						// Only the exact string "Y" links the copied incident. That incident is
						// fetched by the numeric kbArticleID argument through host.GetIncident.
						string copy_linkIncidents = (string)GetActionArgument("linkIncidents", typeof(string));
						if (copy_linkIncidents.Equals("Y"))
						{
							decimal kbID = (decimal)GetActionArgument("kbArticleID", typeof(decimal));

							Incident theIncident = host.GetIncident(kbID, true);
							RelatedIncident rinc = new RelatedIncident();
							rinc.IncidentNumber = theIncident.IncidentNumber;
							rinc.Summary = theIncident.Summary;

							// The status text is looked up the same way as in AddIncident: the
							// last Status ref that matches gives the display value.
							if (theIncident.ServiceDeskDefinition.Status != null)
							{
								foreach (RefItem status in theIncident.ServiceDeskDefinition.Status)
								{
									if (theIncident.Status == status.@ref)
									{
										rinc.Status = status.Value;
									}
								}
							}

							// Unlike AddIncident, this does not check for duplicates or a
							// missing grid.
							if (sessionData.IncidentsToLink == null)
							{
								sessionData.IncidentsToLink = new List<RelatedIncident>();
							}
							sessionData.IncidentsToLink.Add(rinc);
							DataObject envField = FindDataObject(FieldRelatedIncidents);
							AddRelatedIncident(envField, rinc);
						}
						string deleteOriginalIncident = (string)GetActionArgument("deleteOriginalIncident", typeof(string));
						// Only the exact string "delete" closes the window. Any other value leaves
						// the response as None and the session intact.
						if (deleteOriginalIncident.Equals("delete"))
						{
							response = FormCommandResponse.CancelAndCloseWindow;
							// need to save our dirty flag before clearing out the session data or the window will automatically ask if you want to close
							this.isDirty = sessionData.IsDirty;
							// sessionData is null from here on. The break that follows ensures
							// nothing else in this call touches it.
							this.sessionData = null;
						}
					}
					break;
				// Handle the tasklist commands
				case "AddTask":
					{
						//Retrieve the task detail from the command arguments
						TaskDetail td = new TaskDetail();
						td = (TaskDetail)GetActionArgument("Task", typeof(TaskDetail));
						// The new number is one more than the highest taskNumber among saved tasks
						// and pending tasks whose TaskType is empty or anything but "Delete". For
						// example, saved tasks 1 and 3 give 4; a pending task 4 marked Delete is
						// ignored, so the new task also gets 4. With no tasks at all, the number
						// is 1.
						int uniqueTaskNumber = 1;
						if (sessionData.CurrentIncident != null && sessionData.CurrentIncident.Task != null)
						{
							foreach (TaskDetail currentTaskItem in sessionData.CurrentIncident.Task)
							{
								if (currentTaskItem.taskNumber >= uniqueTaskNumber)
									uniqueTaskNumber = currentTaskItem.taskNumber + 1;
							}
						}
						if (sessionData.Tasks != null)
						{
							foreach (TaskDetail newTaskItem in sessionData.Tasks)
							{
								if (String.IsNullOrEmpty(newTaskItem.TaskType))
								{
									if (newTaskItem.taskNumber >= uniqueTaskNumber)
										uniqueTaskNumber = newTaskItem.taskNumber + 1;
								}
								else if (!newTaskItem.TaskType.Equals("Delete"))
								{
									if (newTaskItem.taskNumber >= uniqueTaskNumber)
										uniqueTaskNumber = newTaskItem.taskNumber + 1;
								}
							}
						}
						td.taskNumber = uniqueTaskNumber;
						// The id mirrors the task number, and idSpecified is set alongside it as
						// for the other Specified pairs.
						td.id = td.taskNumber;
						td.idSpecified = true;
						//Add this task to the task list
						if (sessionData.Tasks == null)
							sessionData.Tasks = new List<TaskDetail>();
						sessionData.Tasks.Add(td);

						// Only the tasks grid is reloaded. IsDirty is not set and the response
						// stays None.
						LoadTasksGrid();
						break;
					}
				case "EditTask":
					{
						//We want to retrieve the edited task and update that task in the existing list.
						TaskDetail td = new TaskDetail();
						// The edited task is matched by taskNumber. Saved tasks are searched
						// first, and the pending list only when no saved task matches. Every
						// matching entry is updated because neither loop breaks.
						bool matchfound = false;
						td = (TaskDetail)GetActionArgument("Task", typeof(TaskDetail));
						if (sessionData.CurrentIncident != null && sessionData.CurrentIncident.Task != null)
						{
							foreach (TaskDetail ti in sessionData.CurrentIncident.Task)
							{
								int taskNumber = ti.taskNumber;
								if (taskNumber.Equals(td.taskNumber))
								{
									matchfound = true;
									ti.Summary = td.Summary;
									ti.Description = td.Description;
									ti.EstimatedHours = td.EstimatedHours;
									ti.EstimatedHoursSpecified = true;
									ti.UpdateTime = DateTime.Now;
									ti.UpdateTimeSpecified = true;
									if (td.PromiseDateSpecified == true)
									{
										ti.PromiseDate = td.PromiseDate;
										ti.PromiseDateSpecified = true;
									}
									else
									{
										// With no promise date given, PromiseDate becomes now but
										// is marked unspecified. UpdateTime is always stamped with
										// now.
										ti.PromiseDate = DateTime.Now;
										ti.PromiseDateSpecified = false;
									}
									ti.Assignee = td.Assignee;
								}
							}
						}
						//This handles mixes where some edits are to exisitng tasks and others are ones we just added.
						if (!matchfound && sessionData.Tasks != null)
						{
							foreach (TaskDetail ti in sessionData.Tasks)
							{
								int taskNumber = ti.taskNumber;
								if (taskNumber.Equals(td.taskNumber))
								{
									// These are the same field updates as for saved tasks, applied
									// to a task that exists only in the session.
									ti.Summary = td.Summary;
									ti.Description = td.Description;
									ti.EstimatedHours = td.EstimatedHours;
									ti.EstimatedHoursSpecified = true;
									ti.UpdateTime = DateTime.Now;
									ti.UpdateTimeSpecified = true;
									if (td.PromiseDateSpecified == true)
									{
										ti.PromiseDate = td.PromiseDate;
										ti.PromiseDateSpecified = true;
									}
									else
									{
										ti.PromiseDate = DateTime.Now;
										ti.PromiseDateSpecified = false;
									}
									ti.Assignee = td.Assignee;
								}
							}
						}
						//Reload the tasks grid
						LoadTasksGrid();
						break;
					}
				case "AddTaskNote":
					{
						//Retrieve the task note from the command arguments
						Note n = new Note();
						// Note ids run from 1 in the order notes are added, so the third note
						// added gets id 3.
						n = (Note)GetActionArgument("TaskNote", typeof(Note));
						if (sessionData.NotesToAdd == null)
							sessionData.NotesToAdd = new List<Note>();
						n.id = sessionData.NotesToAdd.Count + 1;
						n.idSpecified = true;

						//Add this task note to the note list
						sessionData.NotesToAdd.Add(n);

						//Retrieve the task's percent complete and task status from the command arguments
						string pc = (string)GetActionArgument("percentComplete", typeof(string));
						string ts = (string)GetActionArgument("TaskStatus", typeof(string));
						bool oldmatchfound = false;
						//test for modifications to existing tasks at the source
						if (!String.IsNullOrEmpty(pc) || !String.IsNullOrEmpty(ts))
						{
							if (sessionData.CurrentIncident != null && sessionData.CurrentIncident.Task != null)
							{
								//Locate the task and set the new task status and percent complete values
								foreach (TaskDetail ti in sessionData.CurrentIncident.Task)
								{
									// The task is found by the note's TaskNumber, saved tasks
									// first and then pending ones, the same order as in EditTask.
									int taskNo = ti.taskNumber;
									if (taskNo.Equals(n.TaskNumber))
									{
										oldmatchfound = true;
										if (!String.IsNullOrEmpty(pc))
										{
											ti.PercentComplete = Int32.Parse(pc);
											ti.PercentCompleteSpecified = true;
										}
										if (!String.IsNullOrEmpty(ts))
										{
											ti.TaskStatus = ts;
										}
									}
								}
							}
							//test for modifications to new tasks in the session list
							//This handles mixes where some edits are to exisitng tasks and others are ones we just added.
							if (!oldmatchfound && sessionData.Tasks != null)
							{
								//Locate the task and set the new task status and percent complete values
								foreach (TaskDetail ti in sessionData.Tasks)
								{
									int taskNo = ti.taskNumber;
									if (taskNo.Equals(n.TaskNumber))
									{
										if (!String.IsNullOrEmpty(pc))
										{
											ti.PercentComplete = Int32.Parse(pc);
											ti.PercentCompleteSpecified = true;
										}
										if (!String.IsNullOrEmpty(ts))
										{
											ti.TaskStatus = ts;
										}
									}
								}
							}
						}
						// All grids are reloaded, not just tasks, since the notes list changed as
						// well. The response stays None.
						LoadGrids();
						break;
					}
			}
			// The response is None unless a branch above set Repaint or CancelAndCloseWindow.
			return response;
		}
	}
}

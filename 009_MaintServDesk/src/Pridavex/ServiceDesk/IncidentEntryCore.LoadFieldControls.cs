/*
 * Builds the incident entry page's field controls from the form definition, the session data and
 * the user's access rights. It first loads the form, or keeps the loaded one when validation
 * errors are pending. When billing and work orders are on, it fills in default activity, resource
 * and rate values, then binds the form. Next it walks every mapped control and turns its access
 * right into visible, required and editable flags on the metadata field and the view control. It
 * then removes the sections, tabs and controls the user may not reach, fills in the editing
 * template choices and pre-fills the category chain from the session's category values. Last, it
 * hides the category levels beyond the desk's depth.
 */
using ServiceDesk.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web;
using Pridavex.Application;
using Pridavex.AppFoundation;
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.DocumentEngine;
using Pridavex.Model;
using Pridavex.Model.CoreModels;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using ServiceDesk.Common.DataAccess.Common;
using ServiceDesk.Common.DataAccess.Categories;
using ApplicationException = System.ApplicationException;

namespace Pridavex.ServiceDesk
{
	public abstract partial class IncidentEntryCore 
	{

		/// <summary>
		/// Prepares page to load all of the field controls.
		/// </summary>
		protected virtual void LoadFieldControls()
		{
			// The stopwatch is created only when performance debug logging is enabled; otherwise s
			// stays null and the closing elapsed-time log is skipped.
			Stopwatch s = null;
            if (SysLog.IsDebugEnabled(ServiceDeskLogs.PerformanceData, host.PartitionID))
            {
                s = new Stopwatch();
                s.Start();
            }

			// A fresh form is loaded when none exists or when no validation errors are pending; a
			// form that is already loaded while errors are pending is kept, and only
			// DoAllowedHandling is applied to it.
			if (form == null || !hasValidationErrors)
			{
				if (!LoadForm(""))
				{
					// Before throwing MissingForm, a one-way message is sent carrying the key
					// "partition|desk"; for example, partition 3 and desk 12 give "3|12".
					decimal deskID = CommonDataProvider.GetDeskId(SessionData.sOrgServDeskDefn, host.PartitionID);
					string hashform = string.Format("{0}|{1}", host.PartitionID, deskID);
					CommonDataProvider.SendMessageOneWay("", "ServiceDesk.ServiceDesk.Common.HandleTemplateFiles", hashform);
					throw new ApplicationException(string.Format(GetMessage("MissingForm"), EditingTemplate));
				}
			}
			else
			{
				if (form != null)
				{
					DoAllowedHandling(form);
				}
			}

			// The session timers button and the printed ticket id are set only when the session
			// holds a current incident.
			if (sessionData.CurrentIncident != null)
			{
				SetFieldValue("sessionTimersButton", sessionData.CurrentIncident.id.ToString());
				SetPrintTicketId(sessionData.CurrentIncident.IncidentNumber);
			}

			//Set Access for User Defined Fields
			SetAccessUserDefinedFields();
			
			// This variable is reused below for the "orgSection" and "tasksSection" containers,
			// not only for work orders.
			ViewSectionContainer wrkOrdSection;
			// IF RUNNING ON PREMIUM SERVICEDESK
			if (host.IsServiceBillingInstalled() && sessionData.ServiceDeskDefinition != null &&
			    sessionData.ServiceDeskDefinition.ShowWorkOrders)
			{
				//Loads work orders
				LoadWorkOrders();
				// An activity type the session already holds is never replaced; an empty one
				// starts as the XML null value and takes the ID of the first ActivityType flagged
				// IsDefault, if there is one.
				if (string.IsNullOrEmpty(sessionData.ActivityType))
				{
					sessionData.ActivityType = Hermes.Util.XmlNullValue;
					foreach (ActivityType actType in ActivityTypes)
					{
						if (actType.IsDefault)
						{
							sessionData.ActivityType = actType.ID.ToString();
							break;
						}
					}
				}

				// The first default resource type supplies the bill rate, and UseOverrideRate is
				// true only when that type has an OverrideRate. The early break keeps
				// OverrideRate.Value from being read when the override is null. If no type is a
				// default, the resource type stays empty and the rates are unchanged.
				if (string.IsNullOrEmpty(sessionData.ResourceType))
				{
					foreach (ResourceType resType in ResourceTypes)
					{
						if (resType.IsDefault)
						{
							sessionData.ResourceType = resType.ID.ToString();
							sessionData.BillRate = resType.BillRate;
							sessionData.UseOverrideRate = resType.OverrideRate.HasValue;
							if (sessionData.UseOverrideRate == false)
								break;
							sessionData.OverrideRate = resType.OverrideRate.Value;
							break;
						}
					}
				}
			}

			returnedNoteTemplates = false;

			// The same binding context is passed to each FieldMap.GetAccessRight in the access
			// loop below.
			DataBindingContext dbContext = new DataBindingContext(sessionData, host, accessRights);
			form.DataBind(controls, dbContext, true);
			
			// These rate values are written into the data fields after binding. The bill rate goes
			// to both the bill rate and the default rate fields; the override flag "Y" and the
			// override amount are written only when UseOverrideRate is set.
			DataField dataField = (DataField)FindDataField(FieldPropBillRate);
			if (dataField != null)
			{
				dataField.Value = sessionData.BillRate.ToString();
			}
			dataField = (DataField)FindDataField(FieldPropDefaultRate);
			if (dataField != null)
			{
				dataField.Value = sessionData.BillRate.ToString();
			}
			if (sessionData.UseOverrideRate)
			{
				dataField = (DataField)FindDataField(FieldPropUseOverrideRate);
				if (dataField != null)
				{
					dataField.Value = "Y";
				}
				dataField = (DataField)FindDataField(FieldPropOverrideRate);
				if (dataField != null)
				{
					dataField.Value = sessionData.OverrideRate.ToString();
				}
			}

			ViewField viewField = null;
			Field field = null;
			AccessType accessType;
			bool showCategory = true;
			// Only maps that have a view control on the page are processed, plus the category map,
			// whose UI is the "chainedCombos" container rather than a single view field. A map
			// with no metadata adds a Fatal validation message and is skipped.
			foreach (KeyValuePair<string, FieldMap> pair in controls)
			{
				FieldMap fieldMap = pair.Value;
				viewField = (ViewField)FindControlByFieldName(fieldMap.ControlFieldName);
				if (viewField != null || fieldMap.ControlFieldName == FieldPropCategory)
				{
					field = (Field)form.FindMetaField("unnamed", fieldMap.ControlFieldName);
					if (field == null)
					{
						AddValidationMessage(null, KS_MESSAGE_TYPES.Fatal, string.Format("The field name '{0}' is missing metadata", fieldMap.ControlFieldName));
					}
					else
					{
						accessType = fieldMap.GetAccessRight(dbContext);
						// Category access is applied to the chained combobox container; if that
						// container is absent, showCategory becomes false, which later skips the
						// category pre-fill.
						if (fieldMap.ControlFieldName == FieldPropCategory)
						{
							ChainedComboboxContainer chainedControl = (ChainedComboboxContainer)FindControlByFieldName("chainedCombos");
							if (chainedControl != null)
							{
								// Overriding access after create to SR
								if (sessionData.EditMode == EditMode.Create && accessType != AccessType.NoAccess)
								{
									accessType = AccessType.ReadOnly;
								}

								// Each value is set together with its ...Specified flag, following
								// the XmlSerializer pattern in which an unset flag leaves the
								// value out. NoAccess collapses the chain, locks it and clears its
								// title, and it also turns off the category pre-fill.
								if (accessType == AccessType.NoAccess)
								{
									chainedControl.collapsed = true;
									chainedControl.collapsedSpecified = true;
									chainedControl.collapsible = false;
									chainedControl.collapsibleSpecified = true;
									chainedControl.editable = false;
									chainedControl.editableSpecified = true;
									chainedControl.disabled = true;
									chainedControl.disabledSpecified = true;
									chainedControl.border = false;
									chainedControl.borderSpecified = true;
									chainedControl.title = "";
									showCategory = false;
								}
								else if (accessType == AccessType.Required)
								{
									field.required = true;
									field.requiredSpecified = true;
									chainedControl.disabled = false;
									chainedControl.disabledSpecified = true;
									chainedControl.editable = true;
									chainedControl.editableSpecified = true;
								}
								else if (accessType == AccessType.ReadOnly)
								{
									// ReadOnly only disables the chain; the required flag and the
									// editable flag keep whatever the form definition gave them.
									chainedControl.disabled = true;
									chainedControl.disabledSpecified = true;

								}
								else
								{
									field.required = false;
									field.requiredSpecified = true;
									chainedControl.disabled = false;
									chainedControl.disabledSpecified = true;
									chainedControl.editable = true;
									chainedControl.editableSpecified = true;
								}
							}
							else
							{
								showCategory = false;
							}
						}
						else
						{
							 // Overriding access on Locate Record
							if (sessionData.EditMode == EditMode.EditLocate && viewField.fieldName.Equals(FieldIncidentNumber))
							{
								// In EditLocate the incident number is never hidden: NoAccess is
								// raised to ReadOnly and other rights are kept. Because the Create
								// override is an else-if, it cannot also apply to this field.
								if (accessType == AccessType.NoAccess)
								{
									accessType = AccessType.ReadOnly;
								}
							}
							// Overriding access after create to SR
							else if (sessionData.EditMode == EditMode.Create && accessType != AccessType.NoAccess)
							{
								accessType = AccessType.ReadOnly;
							}

							// Rights are tested in order, so a ViewLabelField with NoAccess or
							// Required takes those branches, while any other right makes it
							// non-editable.
							if (accessType == AccessType.NoAccess)
							{
								field.visible = false;
								field.visibleSpecified = true;
								field.hidden = true;
								field.hiddenSpecified = true;
							}
							else if (accessType == AccessType.Required)
							{
								field.required = true;
								field.requiredSpecified = true;
								viewField.editable = true;
								viewField.editableSpecified = true;
							}
							else if (accessType == AccessType.ReadOnly || viewField is ViewLabelField)
							{
								viewField.editable = false;
								viewField.editableSpecified = true;
								ViewComboboxField comboField = viewField as ViewComboboxField;
								if (comboField != null)
								{
									// Combobox fields are also disabled, because marking them
									// non-editable alone is not treated as enough here.
									viewField.disabled = true;
								}
								// Only the contact organization string field has its client xtype
								// switched to "kstring".
								if (viewField.fieldName == FieldContactOrganizationID)
								{
									ViewStringField stringField = viewField as ViewStringField;
									if (stringField != null)
									{
										stringField.xtype = "kstring";
									}
								}
							}
							else if (accessType == AccessType.ReadOnlyWithBlank)
							{
								// ReadOnlyWithBlank leaves the view control untouched and writes
								// "Y" into the same-named field of the root data object's first
								// record, so that record must exist.
								DataField dataFld = form.RootDataObject.DataRecord[0].GetDataField(fieldMap.ControlFieldName);
								if (dataFld != null)
								{
									dataFld.Value = "Y";
								}
							}
							else if (accessType == AccessType.Hidden)
							{
							    // Hidden combines the NoAccess hiding with the same "Y" write into
							    // the first data record.
							    field.visible = false;
							    field.visibleSpecified = true;
							    field.hidden = true;
							    field.hiddenSpecified = true;

							    DataField dataFld = form.RootDataObject.DataRecord[0].GetDataField(fieldMap.ControlFieldName);
							    if (dataFld != null)
							    {
							        dataFld.Value = "Y";
							    }
							}
							else
							{
								// Any other right clears the required flag and makes the control
								// editable.
								field.required = false;
								field.requiredSpecified = true;
								viewField.editable = true;
								viewField.editableSpecified = true;
							}
						}
					}
				}
			}

			// The section removals below dereference viewForm, so the page is expected to have
			// either "formGeneral" or, as a fallback, "IncidentForm".
			viewForm = (ViewFormContainer) FindControlByFieldName("formGeneral");
			if (viewForm == null)
			{
				viewForm = (ViewFormContainer) FindControlByFieldName("IncidentForm");
			}

			// These lookups index controls by key, so the map must hold the description, solution
			// note, note text, hours worked and submitter machine entries.
			accessType = GetAccessRight(controls[FieldDescription].AccessRightName);
			if (accessType == AccessType.NoAccess)
			{
				ViewSectionContainer container = (ViewSectionContainer)FindControlByFieldName("secDescription");
				if (container != null && viewForm.Items.Contains(container))
				{
					viewForm.Items.Remove(container);
				}
			}

			// Without the OrgAddress right, only the address subsection inside "orgSection" is
			// removed; the rest of the organization section stays.
			accessType = GetAccessRight("OrgAddress");
			if (accessType == AccessType.NoAccess)
			{
				wrkOrdSection = (ViewSectionContainer)FindControlByFieldName("orgSection");
				if (wrkOrdSection != null)
				{
					ViewSectionContainer container = (ViewSectionContainer)FindControlByFieldName("orgAddressSection", wrkOrdSection);
					if (container != null)
					{
						wrkOrdSection.Items.Remove(container);
					}
				}
			}

			// The resolution section may sit either on the main form or inside "historyForm", so
			// the main form is checked first and the history form is checked only if the section
			// is not there.
			accessType = GetAccessRight(controls[FieldNoteSolution].AccessRightName);
			if (accessType == AccessType.NoAccess)
			{
				ViewSectionContainer container = (ViewSectionContainer)FindControlByFieldName("secResolution");
				if (container != null)
				{
					if (viewForm.Items.Contains(container))
					{
						viewForm.Items.Remove(container);
					}
					else
					{
						ViewFormContainer noteFormContainer = (ViewFormContainer) FindControlByFieldName("historyForm");
						if (noteFormContainer != null && noteFormContainer.Items.Contains(container))
						{
							noteFormContainer.Items.Remove(container);
						}
					}
				}
			}

			accessType = GetAccessRight(controls[FieldNoteText].AccessRightName);
			if (accessType == AccessType.NoAccess)
			{
				ViewSectionContainer container = (ViewSectionContainer)FindControlByFieldName("noteSection");
				if (container != null)
				{
					if (viewForm.Items.Contains(container))
					{
						viewForm.Items.Remove(container);
					}
					else
					{
						ViewFormContainer noteFormContainer = (ViewFormContainer) FindControlByFieldName("historyForm");
						if (noteFormContainer != null && noteFormContainer.Items.Contains(container))
						{
							noteFormContainer.Items.Remove(container);
						}
					}
				}
			}

			ViewField viewFieldHours;
			if (sessionData.ServiceDeskDefinition != null)
			{
				viewFieldHours = (ViewField)FindControlByFieldName(FieldNoteHoursWorked);
				field = (Field)form.FindMetaField("unnamed", FieldNoteHoursWorked);
				if (viewFieldHours != null)
				{
					accessType = GetAccessRight(controls[FieldNoteHoursWorked].AccessRightName);
					// The hours field is hidden and made optional when the desk auto-saves the
					// clock or access is NoAccess. Otherwise it is required when access is
					// Required, and also when RequireTime is set, but only for an exact
					// IncidentEntryCoreEdit instance; a class derived from it takes the else
					// branch.
					if (sessionData.ServiceDeskDefinition.AutoSaveClock || accessType == AccessType.NoAccess)
					{
						field.visible = false;
						viewFieldHours.disabled = true;
						field.required = false;
					}
					else
					{
						field.visible = true;
						viewFieldHours.disabled = false;
                        if (this.GetType() == typeof(IncidentEntryCoreEdit))
                        {
                            field.required = sessionData.ServiceDeskDefinition.RequireTime || accessType == AccessType.Required;
                        }
                        else
                        {
                            field.required = accessType == AccessType.Required;
                        }
					}
				}

				//Sets image directory
				viewFieldHours = (ViewField)FindControlByFieldName(FieldDescription);
				if (viewFieldHours != null)
				{
					// Only rich text fields receive AttachmentDirectory as their image manager
					// path; other field kinds are left alone.
					ViewRichTextField htmlField = viewFieldHours as ViewRichTextField;
					if (htmlField != null)
					{
						htmlField.imageManagerFilePath = AttachmentDirectory;
					}
				}

				viewFieldHours = (ViewField)FindControlByFieldName(FieldNoteText);
				if (viewFieldHours != null)
				{
					ViewRichTextField htmlField = viewFieldHours as ViewRichTextField;
					if (htmlField != null)
					{
						htmlField.imageManagerFilePath = AttachmentDirectory;
					}
				}

				//Note tab search attachment directory
				ViewFormContainer historyForm = (ViewFormContainer)FindControlByFieldName("historyForm");

				// The note text inside "historyForm" is looked up under that container, apart from
				// the top-level note text found just above, so it gets the attachment path too.
				viewFieldHours = (ViewField)form.FindControlByFieldName(historyForm, FieldNoteText);
				if (viewFieldHours != null)
				{
					ViewRichTextField htmlField = viewFieldHours as ViewRichTextField;
					if (htmlField != null)
					{
						htmlField.imageManagerFilePath = AttachmentDirectory;
					}
				}

				// Without the submitter machine right, the machine division is collapsed and
				// locked closed rather than removed.
				if (GetAccessRight(controls[FieldSubmitterMachine].AccessRightName) == AccessType.NoAccess)
				{
					ViewDivisionContainer viewDivMachine = (ViewDivisionContainer) FindControlByFieldName("divMachine");
					if (viewDivMachine != null)
					{
						viewDivMachine.collapsed = true;
						viewDivMachine.collapsedSpecified = true;
						viewDivMachine.collapsible = false;
						viewDivMachine.collapsibleSpecified = true;
					}
				}

				viewFieldHours = (ViewField)form.FindControlByFieldName(historyForm, FieldNoteText);
				if (viewFieldHours != null)
				{
					ViewRichTextField htmlField = viewFieldHours as ViewRichTextField;
					if (htmlField != null)
					{
						htmlField.imageManagerFilePath = AttachmentDirectory;
					}
				}

				UpdateMachineControl();
			}

			//Hides the delete note button
			if (sessionData.ServiceDeskDefinition != null)
			{
				string hasNotePermission = host.GetRolePermissionInfo(sessionData.ServiceDeskDefinition.id, "noteDeleteFlag");
				// An explicit "N" role permission blocks note deletion; an empty permission falls
				// back to the desk's AllowDeleteNote; any other non-empty value allows it. For
				// example, an empty permission with AllowDeleteNote false removes the selection
				// requirement from the delete button.
				if ((string.IsNullOrEmpty(hasNotePermission) && !sessionData.ServiceDeskDefinition.AllowDeleteNote) || hasNotePermission == "N")
				{
					MetaObjectType metaObject = FindMetaObject("noteGrid");
					if (metaObject != null)
					{
						// This controller instance serves only as a type sample: every item of
						// exactly that type named "deleteNote" gets maxSelectionRequirement None.
						InteractionController controller = new InteractionController();
						foreach (Object o in metaObject.Items1)
						{
							if (o.GetType() == controller.GetType())
							{
								controller = (InteractionController) o;
								if (controller.name == "deleteNote")
								{
									controller.maxSelectionRequirement = ControllerMaxSelectionRequirement.None;
								}
							}
						}
					}
				}

				// Tasks are never shown on desks that show work orders. Otherwise a non-empty
				// "tasksFlag" decides ("Y" shows, any other value hides), and an empty one falls
				// back to the desk's ShowTasks.
				bool showTasks = false;
				wrkOrdSection = (ViewSectionContainer) FindControlByFieldName("tasksSection");
				if (sessionData.ServiceDeskDefinition.ShowWorkOrders)
				{
					showTasks = false;
				}
				else
				{
					string hasTasksPermission = host.GetRolePermissionInfo(sessionData.ServiceDeskDefinition.id, "tasksFlag");
					if (!string.IsNullOrEmpty(hasTasksPermission))
					{
						if (hasTasksPermission.Equals("Y"))
						{
							showTasks = true;
						}
					}
					else if(sessionData.ServiceDeskDefinition.ShowTasks)
					{
						showTasks = true;
					}
				}

				if (!showTasks)
				{
					// Hiding removes the tasks tab when both the tabstrip and the tab exist;
					// failing that, it removes the tasks section from the main form.
					ViewTabstripContainer vtc = (ViewTabstripContainer)FindControlByFieldName("incidentFormTabstrip");
					ViewTabstripContainerTab tab = (ViewTabstripContainerTab)FindControlByFieldName("tasksTab");
					if (vtc != null && tab != null)
					{
						if (vtc.Tabs.Contains(tab))
						{
							vtc.Tabs.Remove(tab);
						}
					}
					else if (wrkOrdSection != null && viewForm.Items.Contains(wrkOrdSection))
					{
						viewForm.Items.Remove(wrkOrdSection);
					}
				}
			}


			// Work order controls are hidden unless billing is installed, a desk is loaded, the
			// desk shows work orders and the session is a customer. Without a work order the
			// activity control goes; without the BillRate right the rate controls written earlier
			// are removed.
			if (!host.IsServiceBillingInstalled() || sessionData.ServiceDeskDefinition == null || !sessionData.ServiceDeskDefinition.ShowWorkOrders || !sessionData.IsCustomer)
			{
				HideWorkOrders();
			}
			else
			{
				
				if (sessionData.WorkOrder == null)
				{

					RemoveControl(FieldPropWorkOrderActivity);
				}
				else
				{

					accessType = GetAccessRight("BillRate");
					// Bill rate and default rate need the bill rate access right
					if (accessType == AccessType.NoAccess)
					{
						RemoveControl(FieldPropBillRate);
						RemoveControl(FieldPropDefaultRate);
					}
				}
			}


			//Session Timers Access
			string permission = null;
			if (sessionData.ServiceDeskDefinition != null)
			{
				// A non-empty "sessionTimersFlag" permission overrides the desk's
				// ShowSessionTimers on the session's desk definition: "Y" sets it true and any
				// other value sets it false. An empty permission leaves it unchanged.
				permission = host.GetRolePermissionInfo(sessionData.ServiceDeskDefinition.id, "sessionTimersFlag");
				if (!string.IsNullOrEmpty(permission))
				{
					if (permission.Equals("Y"))
					{
						sessionData.ServiceDeskDefinition.ShowSessionTimers = true;
					}
					else
					{
						sessionData.ServiceDeskDefinition.ShowSessionTimers = false;
					}
				}

				ConstrainedStringField conStringField =  (ConstrainedStringField)FindMetaField("unnamed", FieldEditingTemplate);
				if (conStringField != null)
				{
					// The editing template choices are appended to the field's existing valid
					// values, read for the user's language and the partition.
					LIST items = Hermes.ReadDataLists.ReadDataListEditingTemplates(sessionData.ServiceDeskDefinition, host.LanguageID, host.PartitionID.ToString());
					foreach (Item current in items)
					{
						conStringField.FieldValidValue.Add(new FieldValidValue(current.Name, current.Value));
					}
				}
			}

			// The contact email string field is made non-editable after the access loop, so it
			// stays locked even when its access right is Required.
			ViewField vField = (ViewField)FindControlByFieldName(FieldContactEmail);
			ViewStringField vStringField = vField as ViewStringField;
			if (vStringField != null)
			{
				vStringField.editable = false;
			}

			//Initializing tickets to the same category as the search.
			if (!string.IsNullOrEmpty(sessionData.sCategory))
			{
				// The category levels cascade: a level is filled only when every level above it
				// was filled, and its choices come from prefillCategory called with the parent
				// level's value. For example, sCategory "A", sCategory2 "B" and an empty
				// sCategory3 give Category2 the children of "A" with "B" selected, and leave
				// levels 3 to 5 untouched.
				if (showCategory)
				{
					ChainedComboboxContainer chainedControl = (ChainedComboboxContainer)FindControlByFieldName("chainedCombos");
					string lastValue = "";

					DataField dataField1;
					dataField1 = (DataField)FindDataField(FieldPropCategory);
					if (dataField1 != null)
					{
						// lastValue always tracks the deepest level filled so far; the chained
						// combobox title is built from it below.
						lastValue = dataField1.Value = sessionData.sCategory;
					}

					FieldValidValueCollection answers = new FieldValidValueCollection();
					if (!string.IsNullOrEmpty(sessionData.sCategory2))
					{
						answers = prefillCategory(sessionData.sCategory, 2, "");
						ConstrainedStringField conDropdown;
						conDropdown = (ConstrainedStringField)FindMetaField("unnamed", "Category2");
						if (conDropdown != null)
						{
							conDropdown.FieldValidValue.Clear();
							conDropdown.FieldValidValue.AddRange(answers);
						}

						dataField1 = (DataField)FindDataField("Category2");
						if (dataField1 != null)
						{
							dataField1.Value = sessionData.sCategory2.ToString();
							lastValue = sessionData.sCategory2.ToString();
						}

						if (!string.IsNullOrEmpty(sessionData.sCategory3))
						{
							answers = prefillCategory(sessionData.sCategory2, 3, "");
							ConstrainedStringField conDropdown3;
							conDropdown3 = (ConstrainedStringField)FindMetaField("unnamed", "Category3");
							if (conDropdown3 != null)
							{
								conDropdown3.FieldValidValue.Clear();
								conDropdown3.FieldValidValue.AddRange(answers);
							}

							dataField1 = (DataField)FindDataField("Category3");
							if (dataField1 != null)
							{
								dataField1.Value = sessionData.sCategory3.ToString();
								lastValue = sessionData.sCategory3.ToString();
							}

							if (!string.IsNullOrEmpty(sessionData.sCategory4))
							{
								answers = prefillCategory(sessionData.sCategory3, 4, "");
								ConstrainedStringField conDropdown4;
								conDropdown4 = (ConstrainedStringField)FindMetaField("unnamed", "Category4");
								if (conDropdown4 != null)
								{
									conDropdown4.FieldValidValue.Clear();
									conDropdown4.FieldValidValue.AddRange(answers);

								}

								dataField1 = (DataField)FindDataField("Category4");
								if (dataField1 != null)
								{
									dataField1.Value = sessionData.sCategory4.ToString();
									lastValue = sessionData.sCategory4.ToString();
								}


								if (!string.IsNullOrEmpty(sessionData.sCategory5))
								{
									answers = prefillCategory(sessionData.sCategory4, 5, "");
									ConstrainedStringField conDropdown5;
									conDropdown5 = (ConstrainedStringField)FindMetaField("unnamed", "Category5");
									if (conDropdown5 != null)
									{
										conDropdown5.FieldValidValue.Clear();
										conDropdown5.FieldValidValue.AddRange(answers);
									}

									dataField1 = (DataField)FindDataField("Category5");
									if (dataField1 != null)
									{
										dataField1.Value = sessionData.sCategory5.ToString();
										lastValue = sessionData.sCategory5.ToString();
									}
								}
							}
						}
					}

					if (chainedControl != null)
					{
                        if (!string.IsNullOrEmpty(lastValue))
                        {
                            // The chain title gets " - " plus the codeRef of the deepest selected
                            // category when that category is found. In Create mode the chain is
                            // also expanded but disabled.
                            DataRecord cat = CategoriesDataProvider.GetCategoriesByRef(host.PartitionID, lastValue);
                            if (cat != null)
                            {
                                chainedControl.title = chainedControl.title + " - " + cat.GetStringField("codeRef");
                            }
                        }
						if (sessionData.EditMode == EditMode.Create)
						{
							chainedControl.collapsed = false;
							chainedControl.collapsedSpecified = true;
							chainedControl.disabled = true;
							chainedControl.disabledSpecified = true;
						}
					}
				}
			}

			int levels, i;
			Field fieldCategory;
			if (sessionData.ServiceDeskDefinition != null)
			{
				// Levels above the desk's maximum are hidden. For example, a maximum of 3 hides
				// Category4 and Category5, and a maximum of 5 or more hides none. Only visible is
				// cleared here, not hidden.
				levels = CategoriesDataProvider.GetMaxCategoryLevelsByDesk(sessionData.ServiceDeskDefinition.id, host.PartitionID);
				for (i = levels + 1; i <= 5; i++)
				{
					fieldCategory = (Field)form.FindMetaField("unnamed", "Category" + i.ToString());
					if (fieldCategory != null)
					{
						fieldCategory.visible = false;
					}
				}
			}

            // The elapsed time is logged only when the stopwatch was started at entry.
            if (s != null)
			CommonFunctions.LogDebug(ServiceDeskLogs.PerformanceData, host.PartitionID, "IncidentEntryCore::LoadFieldControls  '{0}'", s.Elapsed);
		}
	}
}

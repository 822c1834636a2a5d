using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Hermes;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using ComponentCollection = System.Collections.ObjectModel.Collection<System.ComponentModel.IComponent>;

namespace Pridavex.ServiceDesk
{
	public abstract partial class IncidentEntryCore
	{
		private ControlCollection controls = new ControlCollection();
		
		protected const string ActionSave = "Save";
		protected const string ActionCancel = "Cancel";
		protected const string ActionLocateContact = "Locate";
		protected const string ActionSaveAndNew = "SaveAndNew";
		protected const string ActionSaveAndClose = "SaveAndClose";
		protected const string ActionCreateKBArticle = "CreateKBArticle";
		protected const string ActionCopyTicket = "CopyTicket";
		protected const string ActionEdit = "Edit";
		protected const string ActionRefresh = "Refresh";
		protected const string ActionPrev = "Previous";
		protected const string ActionNext = "Next";
		protected const string ActionPrintTicket = "PrintTicket";
		protected const string ActionChangeEntryForm = "ChangeEntryForm";

		protected const string FieldServiceDesk = "cboServiceDesk";
		protected const string FieldIncidentNumber = "txtIncidentNo";
		protected const string FieldContactOrganization = "txtContactOrg";
		protected const string FieldContactOrganizationID = "txtContactOrgID";
		protected const string FieldPropWorkOrder = "cboWorkOrder";
		protected const string FieldContactOrganizationAddress = "txtContactOrgAddress";
		protected const string FieldContactOrganizationCity = "txtContactOrgAddressCity";
		protected const string FieldContactOrganizationState = "txtContactOrgAddressState";
		protected const string FieldContactOrganizationZipCode = "txtContactOrgAddressZipCode";
		protected const string FieldContactOrganizationCountry = "txtContactOrgAddressCountry";
		protected const string FieldContactPhone = "txtContactPhone";
		protected const string FieldContactName = "txtContactName";
		protected const string FieldContactEmail = "txtContactEmail";
		protected const string FieldSummary = "txtSummary";
		protected const string FieldDescription = "txtDescription";
		protected const string FieldEditingTemplate = "cboEntryForm";
		protected const string FieldSubmitterOrganization = "txtSubmitterOrg";
		protected const string FieldSubmitterLocation = "txtSubmitterLoc";
		protected const string FieldSubmitterMachineGroup = "txtMachineGroup";
		protected const string FieldSubmitterMachine = "txtMachine";
		protected const string FieldSubmitterType = "cboSubmitterType";
		protected const string FieldSubmitterName = "txtSubmitterName";
		protected const string FieldSubmitterEmail = "txtSubmitterEmail";
		protected const string FieldSubmitterPhone = "txtSubmitterPhone";
		protected const string FieldPropStatus = "cboStatus";
		protected const string FieldPropPriority = "cboPriority";
		protected const string FieldPropSeverity = "cboSeverity";
		protected const string FieldPropCategory = "cboCategory";
		protected const string FieldPropSolution = "cboSolutionType";
		protected const string FieldPropStage = "cboStage";
		protected const string FieldPropAssignee = "cboAssignee";
		protected const string FieldPropOwner = "cboOwner";
		protected const string FieldNoteText = "txtNote";
		protected const string FieldNoteHidden = "chkNoteHidden";
		protected const string FieldNoteSuppress = "chkNoteSuppressed";
		protected const string FieldNoteHoursWorked = "txtHours";
		protected const string FieldNoteTemplate = "ddlNoteTemplate";
		protected const string FieldBillable = "chkBillable";
		protected const string FieldNoteSolution = "txtNoteSolution";
		protected const string FieldUploader = "uploader1";
		protected const string FieldCreationDate = "txtCreationDate";
		protected const string FieldEditDate = "txtEditDate";
		protected const string FieldClosedDate = "txtClosedDate";
		protected const string FieldEscalationDate = "txtEscalationDate";
		protected const string FieldGoalDate = "txtGoalDate";
		protected const string FieldResolutionDate = "txtResolutionDate";
		protected const string FieldPromisedDate = "dtPromisedDate";
		protected const string FieldPolicy = "txtPolicy";
		protected const string FieldRelatedIncidents = "FieldRelatedIncidentGrid";
		protected const string TasksGrid = "tasksGrid";
		protected const string FieldWorkPerformed = "dtWorkPerformed";
		protected const string FieldPropWorkOrderActivity = "cboActivity";
		protected const string FieldPropResourceType = "cboResourceType";
		protected const string FieldPropActivityType = "cboActivityType";
		protected const string FieldPropBillRate = "standardRate";
		protected const string FieldPropOverrideRate = "overrideRate";
		protected const string FieldPropDefaultRate = "defaultRate";
		protected const string FieldPropUseOverrideRate = "chkOverrideRate";
		protected const string FieldPropShowOnInvoice = "chkShowOnInvoice";
		protected const string FieldSessionTimersButton = "sessiontimersbutton";
		protected const string FieldNoteTime = "dtNoteTime";

		const int defaultWidth = 100;
		PrivateSessionData sessionData;
		Dictionary<string, AccessType> accessRights;	// settings specific to current incident.
		protected IIncidentHost host;
		protected FormManager form;
		ViewFormContainer viewForm;
		bool hasValidationErrors = false;
		bool isDirty = false;
		bool returnedNoteTemplates = false;
		protected abstract bool WriteTransaction(IIncidentHost host, bool close, out bool ticketDeleted);
		protected abstract string EditingTemplate { get; }
		MetaClickConfiguration machineStatusClickConfig;
		ResourceType[] resourceTypes;
		bool loadedResourceTypes = false;
		bool loadedActivityTypes = false;
		bool loadedWorkOrders = false;
		ActivityType[] activityTypes;
		RefItem[] workOrderItems;

		public IncidentEntryCore(IIncidentHost host)
		{
			this.host = host;
			// Each entry ties a screen control name to a data name and a session property, plus an
			// optional items source or validator. The four address parts and the two fields named
			// from the "Category" and "ResourceType" data names share their first name, so access
			// checks keyed on it apply to all of them at once.
			this.controls.AddRange(new FieldMap[] {
						new CustomItemsFieldMap(FieldServiceDesk, "ServiceDeskName", "sOrgServDeskDefn", new GetItemsHandler(GetServiceDesks)),
						new FieldMap(FieldContactOrganization, "OrgName", "sOrganization", new ValidationHandler(ValidateOrg)),
						new FieldMap(FieldContactName, "StaffID", "sStaff", new ValidationHandler(ValidateField)),
						new FieldMap(FieldContactPhone, "ContactPhone", "sContactPhone", new ValidationHandler(ValidateField)),
						new FieldMap(FieldContactOrganizationID, "OrgID", "sOrganizationID"),
						new FieldMap(FieldContactOrganizationAddress, "OrgAddress", "sOrganizationAddress"),
						new FieldMap(FieldContactOrganizationCity, "OrgAddress", "sOrganizationAddressCity"),
						new FieldMap(FieldContactOrganizationState, "OrgAddress", "sOrganizationAddressState"),
						new FieldMap(FieldContactOrganizationZipCode, "OrgAddress", "sOrganizationAddressZipCode"),
						new FieldMap(FieldContactOrganizationCountry, "OrgAddress", "sOrganizationAddressCountry"),
						new FieldMap(FieldContactEmail, "ContactEmail", "sContactEmail"),
						new CustomItemsFieldMap(FieldPropWorkOrder, "WorkOrder", "WorkOrderNumber", new GetItemsHandler(GetWorkOrders), new ValidationHandler(ValidateWorkOrder)),
						new FieldMap(FieldIncidentNumber, "ID", "sIncidentNo"),
						new FieldMap(FieldSummary, "Summary", "sSummary"),
						new FieldMap(FieldDescription, "Description", "sDescription", new ValidationHandler(ValidateField)),
						new FieldMap(FieldSubmitterLocation, null, "sLocation"),
						new FieldMap(FieldSubmitterMachineGroup, null, "sMachineGroupID", new ValidationHandler(ValidateMachineGroup)),
						new FieldMap(FieldSubmitterMachine, "MachineID", "InventoryAssetName", new ValidationHandler(ValidateMachine)),
						new FieldMap(FieldSubmitterType, null, "sSubmitterType", "SubmitterTypes"),
						new FieldMap(FieldSubmitterName, "SubmitterName", "sSubmitterName", new ValidationHandler(ValidateField)),
						new FieldMap(FieldSubmitterEmail, "SubmitterEmailAddr", "sSubmitterEmailAddr", new ValidationHandler(ValidateField)),
						new FieldMap(FieldSubmitterPhone, "ContactPhone", "sSubmitterPhone", new ValidationHandler(ValidateField)),
						new FieldMap(FieldPropStage, "Stage", "sStage", new ValidationHandler(ValidateField)),
						new FieldMap(FieldPropStatus, "Status", "sStatus", "Status", new ValidationHandler(ValidateField)),
						new FieldMap(FieldPropPriority, "Priority", "sPriority", "Priority", new ValidationHandler(ValidateField)),
						new FieldMap(FieldPropSeverity, "Severity", "sSeverity", "Severity", new ValidationHandler(ValidateField)),
						new CustomItemsFieldMap(FieldPropCategory, "Category", "sCategory", new GetItemsHandler(GetCategories), new ValidationHandler(ValidateField)),
						new CustomItemsFieldMap("Category2", "Category", "sCategory2", new GetItemsHandler(GetCategoriesChain)),
						new CustomItemsFieldMap("Category3", "Category", "sCategory3", new GetItemsHandler(GetCategoriesChain)),
						new CustomItemsFieldMap("Category4", "Category", "sCategory4", new GetItemsHandler(GetCategoriesChain)),
						new CustomItemsFieldMap("Category5", "Category", "sCategory5", new GetItemsHandler(GetCategoriesChain)),
						new FieldMap(FieldPropSolution, "Resolution", "sSolutionType", "Resolution", new ValidationHandler(ValidateField)),
						new FieldMap(FieldPropAssignee, "Assignee", "sAssignee", new ValidationHandler(ValidateField)),
						new FieldMap(FieldNoteHoursWorked, "NumHoursWorked", "dHoursWorked", new ValidationHandler(ValidateHoursWorked)),
						new FieldMap(FieldNoteHidden, "NoteHidden", "bHiddenFlag"),
						new FieldMap(FieldNoteSuppress, "NoteSuppressed", "bNoNotify"),
						new FieldMap(FieldNoteSolution, "Resolution", "sSolutionDesc", new ValidationHandler(ValidateField)),
						new FieldMap(FieldNoteText, "Note", "sNote", new ValidationHandler(ValidateNote)),
						new FieldMap(FieldBillable, "Billable", "bBillable"),
						new FieldMap(FieldPropOwner, "Owner", "sOwner", new ValidationHandler(ValidateField)),
						new DateTimeFieldMap(FieldCreationDate, "CreationDtTm", "dtCreate"),
						new DateTimeFieldMap(FieldEditDate, "EditDtTm", "dtEdit"),
						new DateTimeFieldMap(FieldClosedDate, "ClosedDtTm", "dtClosed"),
						new DateTimeFieldMap(FieldEscalationDate, "current_esc_datetime", "dtEscalation"),
						new DateTimeFieldMap(FieldGoalDate, "DueDtTm", "dtDueDate"),
						new DateTimeFieldMap(FieldResolutionDate, "ResoutionDtTm", "dtResolution"),
						new FieldMap(FieldPromisedDate, "PromiseDtTm", "dtPromised", new ValidationHandler(ValidateField)),
						new CustomItemsFieldMap(FieldNoteTemplate, "NoteTemplate", "sNoteTemplate", new GetItemsHandler(GetNoteTemplates)),
						new FieldMap(FieldPolicy, "Policy", "sPolicy"),
						new FieldMap(FieldEditingTemplate, "EntryForm", "EditingTemplate"),
						new FieldMap(FieldWorkPerformed, "WorkPerformed", FieldWorkPerformed),
						new CustomItemsFieldMap(FieldPropResourceType, "ResourceType", "ResourceType", new GetItemsHandler(GetResourceTypes), new ValidationHandler(ValidateField)),
						new CustomItemsFieldMap(FieldPropActivityType, "ResourceType", "ActivityType", new GetItemsHandler(GetActivityTypes), new ValidationHandler(ValidateField)),
						new CustomItemsFieldMap(FieldPropWorkOrderActivity, "WorkOrderActivity", "WorkOrderLine", new GetItemsHandler(GetWorkOrderLines), new ValidationHandler(ValidateWorkOrderLine)),
						new FieldMap(FieldPropOverrideRate, "OverrideRate", "OverrideRate", new ValidationHandler(ValidateField)),
						new FieldMap(FieldPropUseOverrideRate, "OverrideRate", "UseOverrideRate"),
						new FieldMap(FieldPropShowOnInvoice, "WorkOrder", "ShowOnInvoice"),
            new FieldMap(FieldNoteTime, "NoteTime", "dtStart")
			});
		}

		#region Access Methods

		/// <summary>
		/// Certain resource types may not be visible to the user depending on the
		/// resources the users company owns.
		/// </summary>
		ResourceType[] ResourceTypes
		{
			get
			{
				// The flag is set before the host call, so an empty or null result is not asked
				// for again; the property then stays null for the life of this form.
				if (this.loadedResourceTypes == false)
				{
					this.loadedResourceTypes = true;
					ResourceType[] availableResources;
					// With no organization on the session the host is asked with an empty string,
					// not null.
					if (!string.IsNullOrEmpty(SessionData.sOrganizationID))
					{
						availableResources = this.host.GetResourceTypesForUser(SessionData.sOrganizationID);
					}
					else
					{
						availableResources = this.host.GetResourceTypesForUser(string.Empty);
					}

					// An empty array is never kept, so callers only need to test for null.
					if (availableResources != null && availableResources.Length > 0)
					{
						this.resourceTypes = availableResources;
					}
				}

				return this.resourceTypes;
			}
		}

		/// <summary>
		/// Gets the available activity types.
		/// </summary>
		ActivityType[] ActivityTypes
		{
			get
			{
				if (this.loadedActivityTypes == false)
				{
					// Loaded once per form, like the resource types; an empty result leaves the
					// property null.
					this.loadedActivityTypes = true;
					ActivityType[] at = host.GetActivityTypes();

					if (at != null && at.Length > 0)
					{
						this.activityTypes = at;
					}
				}

				return this.activityTypes;
			}
		}

		/// <summary>
		/// Work orders this user is allowed to get and who it is for.
		/// </summary>
		RefItem[] WorkOrders
		{
			get
			{
				LoadWorkOrders();
				return workOrderItems;
			}
		}

		/// <summary>
		/// Load a work order based on the organization.
		/// </summary>
		void LoadWorkOrders()
		{
			// Work orders depend on the organization but are only loaded once, so a later change
			// of organization does not reload them. Loading also sets IsCustomer on the session as
			// a side effect, so reading WorkOrders has to come before anything that reads
			// IsCustomer.
			if (this.loadedWorkOrders == false)
			{
				string org = SessionData.sOrganizationID;
				bool isCustomer; ;
				workOrderItems = host.GetWorkOrdersFromOrg(org, out isCustomer);
				SessionData.IsCustomer = isCustomer;

				// An empty list is turned into null so a pick list with no items behaves the same
				// as one with no source.
				if (workOrderItems != null && workOrderItems.Length == 0)
				{
					workOrderItems = null;
				}

				this.loadedWorkOrders = true;
			}
		}

		void AddRelatedIncident(DataObject data, RelatedIncident related)
		{
			DataRecord record = new DataRecord();
			record.AddField("id", related.id);
			record.AddField("related_incident_number", related.IncidentNumber);
			record.AddField("related_incident_summary", related.Summary);
			record.AddField("related_incident_status", related.Status);
			record.AddField("related_incident_desc", related.Description);
			data.DataRecord.Add(record);
		}

		void AddTask(DataObject data, TaskDetail task)
		{
			DataRecord record = new DataRecord();
			record.AddField("task_id", task.id);
			record.AddField("task_number", task.taskNumber);
			record.AddField("task_description", task.Description);
			record.AddField("task_est_hours", task.EstimatedHours);
			record.AddField("task_status", host.GetTaskStatusCodeRef(task.TaskStatus));
			record.AddField("task_percent_complete", task.PercentComplete);
			// Assignees from the task are joined with commas; the leading comma added on the first
			// pass is cut off by Substring(1). For example, "a" and "b" give ",a,b", which becomes
			// "a,b". With none on the task, the host supplies the list.
			if (task.Assignee != null && task.Assignee.Length > 0)
			{
				string strList = "";
				foreach (string str in task.Assignee)
				{
					strList = strList + "," + str;
				}
				record.AddField("task_assignee", strList.Substring(1));
			}
			else
			{
				record.AddField("task_assignee", host.GetTaskAssignees(task.id.ToString()));
			}
			data.DataRecord.Add(record);
		}
		#endregion

		private RefItem[] GetServiceDesks(DataBindingContext context)
		{
			return context.SessionData.ServiceDesks;
		}

		private RefItem[] GetCategoriesChain(DataBindingContext context)
		{
			return GetCategoriesChain();
		}

		/// <summary>
		/// The chained category levels always get no items from here.
		/// </summary>
		private RefItem[] GetCategoriesChain()
		{
			return null;
		}

		private RefItem[] GetCategories(DataBindingContext context)
		{
			return GetCategories(context.SessionData.ServiceDeskDefinition);
		}

		private RefItem[] GetCategories(ServiceDeskDefinition serviceDesk)
		{
			if (serviceDesk.Categories != null)
			{
				RefItem[] categories = new RefItem[serviceDesk.Categories.Length];
				int i = 0;
				foreach (CategoryItem category in serviceDesk.Categories)
				{
					// Category refs have their spaces removed and are lower-cased, so "Hardware
					// Fault" becomes "hardwarefault". Code that compares a stored category with
					// these refs must use the same form. Null categories give a null list.
					string @ref = category.Item.@ref.Replace(" ", null).ToLower();
					categories[i] = new RefItem
					{
						@ref = @ref,
						Value = category.Item.Value
					};
					i++;
				}

				return categories;
			}

			return null;
		}

		private RefItem[] GetWorkOrders(DataBindingContext context)
		{
			return WorkOrders;
		}

		/// <summary>
		/// Activity types work differently than resources. It is not editable yet,
		/// so we're loading all of the activity types and returning them.
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		private RefItem[] GetActivityTypes(DataBindingContext context)
		{
			RefItem[] items = null;

			if (ActivityTypes != null)
			{
				items = new RefItem[ActivityTypes.Length];
				for (int i = 0; i < ActivityTypes.Length; ++i)
				{
					RefItem item = new RefItem();
					item.@ref = ActivityTypes[i].ID.ToString();
					item.id = ActivityTypes[i].ID;
					item.Value = ActivityTypes[i].Name;
					items[i] = item;
				}
			}

			return items;
		}

		/// <summary>
		/// Return a list of available resource types for the current user.
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		private RefItem[] GetResourceTypes(DataBindingContext context)
		{
			RefItem[] items = null;

			if (ResourceTypes != null)
			{
				items = new RefItem[ResourceTypes.Length];
				for (int i = 0; i < ResourceTypes.Length; ++i)
				{
					RefItem item = new RefItem();
					item.@ref = ResourceTypes[i].ID.ToString();
					item.id = ResourceTypes[i].ID;
					item.Value = ResourceTypes[i].Name;
					items[i] = item;
				}
			}

			return items;
		}

		/// <summary>
		/// The work order lines need to be loaded and bound to the grid when a user selects a
		/// work order.
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		private RefItem[] GetWorkOrderLines(DataBindingContext context)
		{
			RefItem[] lines = null;
			
			// The work order is fetched again only when the selected number differs from the one
			// cached on the session, so picking the same order keeps its loaded lines. Clearing
			// the number clears the cached order, so no lines are returned.
			if (string.IsNullOrEmpty(context.SessionData.WorkOrderNumber) == false)
			{
				if (context.SessionData.WorkOrder == null
					|| context.SessionData.WorkOrder.Number != context.SessionData.WorkOrderNumber)
				{
					// Load the work order lines.
					context.SessionData.WorkOrder = context.Host.GetWorkOrder(context.SessionData.WorkOrderNumber);
				}
			}
			else
			{
				context.SessionData.WorkOrder = null;
			}

			// Check to see if a work order has been set. If it has, load the list of
			// available lines. If it hasn't been set, we have to continue to treat the
			// lines as empty.
			if (context.SessionData.WorkOrder != null)
			{
				// When a "detail" work order is selected, we have to override
				// the access rights.
				if (context.SessionData.WorkOrder.WorkOrderType == WorkOrderType.Detail)
				{
					AccessType right = context.AccessRights["BillRate"];
					if (right != AccessType.NoAccess)
					{
						context.AccessRights["BillRate"] = AccessType.ReadOnly;
					}

					right = context.AccessRights["ResourceType"];
					if (right != AccessType.NoAccess)
					{
						context.AccessRights["ResourceType"] = AccessType.ReadOnly;
					}

					// The override rate is denied for detail work orders.
					context.AccessRights["OverrideRate"] = AccessType.NoAccess;
				}

				// Load the selected work orders lines.
				WorkOrderActivity[] woLines = context.SessionData.WorkOrder.Lines;
				// A work order with no lines gives a null list, not an empty one.
				if (woLines != null)
				{
					lines = new RefItem[woLines.Length];
					for (int i = 0; i < woLines.Length; ++i)
					{
						RefItem line = new RefItem();
						line.id = woLines[i].ID;
						line.@ref = woLines[i].ID.ToString();
						line.Value = woLines[i].Summary;
						lines[i] = line;
					}
				}
			}

			return lines;
		}
	 
		private RefItem[] GetNoteTemplates(DataBindingContext bindingContext)
		{
			// Templates are handed out only on the first call; later calls return null. This keeps
			// a list that is already filled from being loaded again.
			if (this.returnedNoteTemplates == true)
			{
				return null;
			}

			this.returnedNoteTemplates = true;

			return bindingContext.SessionData.ServiceDeskDefinition.NoteTemplates;
		}

		/// <summary>
		/// Finds the id in the list of items.
		/// </summary>
		/// <param name="items">Items to check.</param>
		/// <param name="id">ID to look for.</param>
		/// <returns>Returns a ref if found.</returns>
		string GetDefaultValue(RefItem[] items, decimal id)
		{
			string value = null;
			if (items != null)
			{
				IEnumerator enumerator = items.GetEnumerator();

				while (value == null && enumerator.MoveNext())
				{
					RefItem item = (RefItem)enumerator.Current;
					if (item.id == id)
					{
						value = item.@ref;
					}
				}
			}
			return value;
		}

		/// <summary>
		/// Finds the ref value in the list of items.
		/// </summary>
		/// <param name="items">Items to check.</param>
		/// <param name="ref">Value to look for.</param>
		/// <returns>Returns a ref if found.</returns>
		string GetCodeRef(RefItem[] items, string @ref)
		{
			string value = null;
			if (items != null)
			{
				IEnumerator enumerator = items.GetEnumerator();

				while (value == null && enumerator.MoveNext())
				{
					RefItem item = (RefItem)enumerator.Current;
					if (item.@ref.Equals(@ref))
					{
						value = item.Value;
					}
				}
			}

			return value;
		}

		/// <summary>
		/// The user defined fields are set to editable if it should in the meta.
		/// However, we can't really determine which should and should not be marked editable
		/// until we have some data. This is called when we have request a list of custom fields
		/// from the host.
		/// </summary>
		private void SetAccessUserDefinedFields()
		{
			// Custom fields are named "cf" plus the field name on screen. Their stored values are
			// looked up by the lower-cased field name. A value that is not found stays null and is
			// still written to the data below.
			if (this.sessionData.ServiceDeskDefinition != null
				&& this.sessionData.ServiceDeskDefinition.CustomFields != null)
			{
				foreach (CustomFieldType customField in this.sessionData.ServiceDeskDefinition.CustomFields)
				{
					string fieldName = "cf" + customField.FieldName;
					ViewField field = (ViewField)this.FindControlByFieldName(fieldName);

					// Need to load the values for the fields.
					string value;
					this.sessionData.CustomFieldValues.TryGetValue(customField.FieldName.ToLower(), out value);

					if (field != null)
					{
						// A custom field on screen with no metadata is reported as an error. It is
						// not given access settings, but its value is still stored.
						Field meta = (Field)form.FindMetaField("unnamed", fieldName);
						if (meta == null)
						{
							this.AddValidationMessage(null, KS_MESSAGE_TYPES.ErrorMessageType, string.Format("The field name '{0}' is missing metadata", fieldName));
						}
						else
						{
							AccessType customRights = GetAccessRight(fieldName);
							// In view mode, any right other than deny becomes view, so nothing can
							// be edited or required.
							if (this.sessionData.EditMode == EditMode.View
								&& customRights != AccessType.NoAccess)
							{
								customRights = AccessType.ReadOnly;
							}

							if (customRights == AccessType.NoAccess)
							{
								// The visibility must also be set. We don't want the container or the field
								// to be visible if the meta doesn't say it is.
								meta.visible = false;
								meta.visibleSpecified = true;
								meta.hidden = true;
								meta.hiddenSpecified = true;
							}
							else if (customRights == AccessType.Required)
							{
								meta.required = true;
								meta.requiredSpecified = true;
								field.editable = true;
								field.editableSpecified = true;
							}
							else if (customRights == AccessType.ReadOnly || field is ViewLabelField)
							{
								// Read-only.
								field.editable = false;
								field.editableSpecified = true;

								ViewComboboxField comboboxMeta = field as ViewComboboxField;
								if (comboboxMeta != null)
								{
									field.disabled = true;
									field.disabledSpecified = true;
								}
							}
							else
							{
								meta.required = false;
								meta.requiredSpecified = true;
								field.editable = true;
								field.editableSpecified = true;
							}
						}

						// As a final bit of business, we need to set all the custom field
						// values in the root or it won't get saved to the data file.
						DataField dataField = form.RootDataObject.DataRecord[0].GetDataField(field.fieldName);
						if (dataField != null)
						{
							dataField.Value = value;
						}
					}
				}
			}
		}
		
		private bool HasEditableFields(DataBindingContext context, ViewComponentCollection components)
		{
			bool hasEditableFields = false;
			// The loop stops at the first editable field it finds. The for-loop step runs the
			// check, and the empty body is intended.
			for (IEnumerator enumerator = components.GetEnumerator();
				hasEditableFields == false
				&& enumerator.MoveNext();
				hasEditableFields = HasEditableFields(context, (ViewComponent)enumerator.Current))
			{
			}
			return hasEditableFields;
		}

		private bool HasEditableFields(DataBindingContext context, ViewComponent component)
		{
			bool hasEditableFields = false;
			ViewField field = component as ViewField;

			if (field != null && field.fieldName != null)
			{
				// The two fields that are never editable.
				if (field.fieldName.Equals(FieldIncidentNumber) == false
					&& field.fieldName.Equals(FieldServiceDesk) == false)
				{
					// If it is explicitly marked, use that one.
					AccessType right;
					// A field that sets its editable flag wins over the mapped access. A field not
					// in the map, such as a custom field, counts as editable.
					if (field.editableSpecified)
					{
						right = field.editable ? AccessType.Edit : AccessType.ReadOnly;
					}
					else
					{
						// Some fields are not in the map, like the user defined ones.
						FieldMap map;
						// Default.
						if (controls.TryGetValue(field.fieldName, out map) == false)
						{
							right = AccessType.Edit;
						}
						else
						{
							// Need to get the meta access right now.
							right = map.GetAccessRight(context);
						}
					}

					// return true if this is writeable.
					hasEditableFields = right == AccessType.Edit || right == AccessType.Required;
				}
			}
			else
			{
				// Recursive!
				ViewContainer viewContainer = component as ViewContainer;
				if (viewContainer != null)
				{
					hasEditableFields = HasEditableFields(context, viewContainer.Items);
				}
				else
				{
					// A division is checked column by column, stopping at the first column that
					// holds an editable field.
					ViewDivisionContainer divContainer = component as ViewDivisionContainer;
					if (divContainer != null)
					{
						IEnumerator enumerator = divContainer.Column.GetEnumerator();
						while (!hasEditableFields && enumerator.MoveNext())
						{
							ViewColumnContainer column = (ViewColumnContainer)enumerator.Current;
							
							hasEditableFields = HasEditableFields(context, column.Items);
						}
					}
				}
			}

			return hasEditableFields;
		}

		/// <summary>
		/// Validates the note that is typed in. It must be filled in when it is required.
		/// </summary>
		/// <param name="fieldItem"></param>
		/// <param name="context"></param>
		private void ValidateNote(FieldMap fieldItem, DataBindingContext context)
		{
			if (string.IsNullOrEmpty(context.SessionData.sNote))
			{
				// A blank note is only an error when the note's access is required.
				if (GetAccessRight("Note") == AccessType.Required)
				{
					this.AddValidationMessage(FieldNoteText, KS_MESSAGE_TYPES.ErrorMessageType, GetMessage("NoNote"));
				}
			}
		}

		private void ValidateMachineGroup(FieldMap fieldItem, DataBindingContext context)
		{
			// Nothing to check when the session or the service desk definition is missing.
			if (context.SessionData == null || context.SessionData.ServiceDeskDefinition == null)
			{
				return;
			}

			// Check for machine group. If it is optional, check to see if metadata marks
			// this as a required field.
			if (context.SessionData.ServiceDeskDefinition.RequireMachineInfo
				|| GetAccessRight("MachineID") == AccessType.Required)
			{
				if (string.IsNullOrEmpty(context.SessionData.sMachineGroupID))
				{
					this.AddValidationMessage(FieldSubmitterMachineGroup, KS_MESSAGE_TYPES.ErrorMessageType, GetMessage("NoMachineOrGroup"));
				}
			}
		}

		private void ValidateMachine(FieldMap fieldItem, DataBindingContext context)
		{
			// Nothing to check when the session or the service desk definition is missing.
			if (context.SessionData == null || context.SessionData.ServiceDeskDefinition == null)
			{
				return;
			}

			// The machine is checked only when the service desk requires machine info.
			if (context.SessionData.ServiceDeskDefinition.RequireMachineInfo)
			{
				if (string.IsNullOrEmpty(context.SessionData.sMachine))
				{
					this.AddValidationMessage(FieldSubmitterMachine, KS_MESSAGE_TYPES.ErrorMessageType, GetMessage("NoMachine"));
				}
			}
		}

		private void ValidateHoursWorked(FieldMap fieldItem, DataBindingContext context)
		{
			PrivateSessionData sessionData = context.SessionData;
			// When the clock auto-saves and a start time is set, the hours typed in are replaced
			// by the time since the start. For example, a start 90 minutes ago gives 1.5. This
			// runs before the checks below, so they test the worked-out value.
			if (sessionData.dtStart != DateTime.MinValue && sessionData.ServiceDeskDefinition.AutoSaveClock)
			{
				sessionData.dHoursWorked = (decimal)DateTime.Now.Subtract(sessionData.dtStart).TotalHours;
			}

			// The hours worked may be empty.
			if (sessionData.dHoursWorked.HasValue == false)
			{
				// If the hours are required, they must be filled in. Billable entries
				// with a note also need a time.
				if (this.GetAccessRight("NumHoursWorked") == AccessType.Required)
				{
					this.AddValidationMessage(FieldNoteHoursWorked, KS_MESSAGE_TYPES.ErrorMessageType, GetMessage("NoHoursWorked"));
				}
				else if (sessionData.bBillable
						&& string.IsNullOrEmpty(sessionData.sNote) == false)
				{
					this.AddValidationMessage(FieldNoteHoursWorked, KS_MESSAGE_TYPES.ErrorMessageType, GetMessage("BillingTimeRequired"));
				}
			}
			// Check for a positive value first.
			else if (sessionData.dHoursWorked.Value < 0)
			{
				this.AddValidationMessage(FieldNoteHoursWorked, KS_MESSAGE_TYPES.ErrorMessageType, GetMessage("BadHoursWorked"));
			}
			// Lastly, if the value is zero, we check for billable. Everything should be filled
			// in right before this.
			else if (sessionData.dHoursWorked.Value == new decimal(0) && sessionData.bBillable)
			{
				this.AddValidationMessage(FieldNoteHoursWorked, KS_MESSAGE_TYPES.ErrorMessageType, GetMessage("BillingTimeRequired"));
			}
		}

		private void ValidateOrg(FieldMap fieldItem, DataBindingContext context)
		{
			// The lookup prompt text counts as empty, so a prompt left in the box does not pass as
			// an organization name.
			if (fieldItem.GetAccessRight(context) == AccessType.Required
				&& (string.IsNullOrEmpty(context.SessionData.sOrganization)
				|| context.SessionData.sOrganization == fieldItem.GetLookupPrompt(context)))
			{
				this.AddValidationMessage(FieldContactOrganization, KS_MESSAGE_TYPES.ErrorMessageType, GetMessage("NoOrg"));
			}
		}

		/// <summary>
		/// Checks for a valid work order line for the selected work order.
		/// </summary>
		/// <param name="fieldItem"></param>
		/// <param name="context"></param>
		private void ValidateWorkOrderLine(FieldMap fieldItem, DataBindingContext context)
		{
			if (context.SessionData.WorkOrder != null)
			{
				// A line is required when there is no note and the entry is shown on the invoice.
				if (string.IsNullOrEmpty(context.SessionData.WorkOrderLine)
					|| context.SessionData.WorkOrderLine == Hermes.Util.XmlNullValue)
				{
					// This check returns early so that the same message is not added twice when
					// both rules fail.
					if (string.IsNullOrEmpty(context.SessionData.sNote)
						&& context.SessionData.ShowOnInvoice)
					{
						this.AddValidationMessage(FieldPropWorkOrderActivity, KS_MESSAGE_TYPES.ErrorMessageType,
							GetMessage("WorkOrderLineRequired"));

						// Don't process any more validation.
						return;
					}
				}

				if (string.IsNullOrEmpty(context.SessionData.WorkOrderLine)
					|| context.SessionData.WorkOrderLine == Hermes.Util.XmlNullValue)
				{
					// Any hours entered, even zero, need a work order line.
					if (context.SessionData.dHoursWorked.HasValue)
					{
						this.AddValidationMessage(FieldPropWorkOrderActivity, KS_MESSAGE_TYPES.ErrorMessageType,
							GetMessage("WorkOrderLineRequired"));
					}
				}
			}
		}

		private string NullableValue(string value)
		{
			// Empty or null strings are stored as the XML null marker, which the line checks above
			// also treat as empty.
			if (string.IsNullOrEmpty(value))
			{
				value = Hermes.Util.XmlNullValue;
			}

			return value;
		}
	}
}

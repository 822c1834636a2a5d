/*
 * Copies the values gathered in the session into an Incident object, including tasks and custom
 * fields, and checks the form's fields before saving. UpdateProperties and UpdateCustomFields fill
 * in the incident, CreateNote builds the work note, and ValidateField and ValidateWorkOrder queue
 * validation messages. GetServiceDeskDefinition loads a service desk's definition and its access
 * rights into sessionData, so it must run before any code that reads
 * sessionData.ServiceDeskDefinition. Most of the other members pass calls straight through to
 * host. Where a value is empty, many fields receive Util.XmlNullValue rather than an empty string.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Hermes;
using Pridavex.Application;
using Pridavex.ServiceDesk;
using Pridavex.AppFoundation;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using PridavexScriptEngine = Pridavex.ScriptEngine.ScriptEngine;
using ServiceDesk.Common;
using System.Data.SqlClient;

namespace Pridavex.ServiceDesk
{
    public abstract partial class IncidentEntryCore
    {
		/// <summary>
		/// Builds the incident from sessionData, one field group at a time. Most optional values
		/// fall back to Util.XmlNullValue, but a few fields are left untouched when their session
		/// value is empty: Category, Organization, WorkOrder, EditingTemplate and InventoryAssetID.
		/// </summary>
		protected void UpdateProperties(Incident incident)
		{
			Stopwatch	oClock = null;

			// A stopwatch is created only when debug logging is on for this partition. The null
			// check at the end then skips the timing log in every other case.
			if(Pridavex.AppFoundation.Common.SysLog.IsDebugEnabled(ServiceDeskLogs.ServiceDesk, host.PartitionID))
			{
				// Create a stopwatch and start it.
				oClock					= new Stopwatch();
				oClock.Start();
			}

            // When an existing incident is being edited, its id is carried over and marked as
            // specified. For a new incident, id and idSpecified stay unset.
            if (sessionData.CurrentIncident != null)
            {
                incident.id = sessionData.CurrentIncident.id;
                incident.idSpecified = true;
            }

            incident.ServiceDeskName = sessionData.sOrgServDeskDefn;
            incident.Summary = sessionData.sSummary;

            // An empty or null description is stored as the null marker, not as an empty string.
            if( string.IsNullOrEmpty( sessionData.sDescription ) )
            {
                // IF there's no description should store a null missing value
                incident.Description = Util.XmlNullValue;
            }
            else
            {
                incident.Description = sessionData.sDescription;
            }
            incident.Status = sessionData.sStatus;
            incident.Priority = sessionData.sPriority;
            incident.Resolution = sessionData.sSolutionType;
            incident.Severity = sessionData.sSeverity;

            incident.IncidentNumber = sessionData.sIncidentNo;

            // Category takes the deepest level that has a value, checking from level 5 down to
            // level 1. For example, if levels 1–3 are set and levels 4–5 are empty, sCategory3 is
            // used. If every level is empty, Category keeps whatever value it already had.
            if (!string.IsNullOrEmpty(sessionData.sCategory5))
            {
                incident.Category = sessionData.sCategory5;
            }
            else if (!string.IsNullOrEmpty(sessionData.sCategory4))
            {
                incident.Category = sessionData.sCategory4;
            }
            else if (!string.IsNullOrEmpty(sessionData.sCategory3))
            {
                incident.Category = sessionData.sCategory3;
            }
            else if (!string.IsNullOrEmpty(sessionData.sCategory2))
            {
                incident.Category = sessionData.sCategory2;
            }
            else if (!string.IsNullOrEmpty(sessionData.sCategory))
            {
                incident.Category = sessionData.sCategory;
            }

            incident.Stage = sessionData.sStage;
            //678 - Do not trim owner field, we need for validation CURRENT-USER
            incident.Owner = sessionData.sOwner; 

            // The note is trimmed when present. The next check then writes the null marker when
            // there is no note, so exactly one of the two branches sets ResolutionNote.
            if(!string.IsNullOrEmpty(sessionData.sSolutionDesc))
            {
                incident.ResolutionNote = sessionData.sSolutionDesc.Trim();
            }

            if (string.IsNullOrEmpty(sessionData.sSolutionDesc))
            {
                incident.ResolutionNote = Util.XmlNullValue;
            }

            // Saving always marks the incident as read.
            incident.IsUnread = false;
            incident.IsUnreadSpecified = true;

            // sAssignee carries a one-character type prefix. 'P' marks a pool and any other
            // character marks a user, and the prefix is removed in both cases. For example,
            // "PHelpdesk" gives a Pool named "Helpdesk". An empty value or the null marker gives
            // AssigneeType.None and leaves Assignee unset.
            if (!string.IsNullOrEmpty(sessionData.sAssignee) && !sessionData.sAssignee.Equals(Util.XmlNullValue))
            {
                if (sessionData.sAssignee[0] == 'P')
                {
                    incident.AssigneeType = AssigneeType.Pool;
                    incident.Assignee = sessionData.sAssignee.Substring(1);
                }
                else
                {
                    incident.AssigneeType = AssigneeType.User;
                    incident.Assignee = sessionData.sAssignee.Substring(1);
                }
            }
            else
            {
                incident.AssigneeType = AssigneeType.None;
            }
            incident.AssigneeTypeSpecified = true;

            // Enum.IsDefined with a string matches member names exactly, including case. Any other
            // text leaves SubmitterType unset and its Specified flag false.
            if (Enum.IsDefined(typeof(SubmitterType), sessionData.sSubmitterType))
            {
                incident.SubmitterType = (SubmitterType)Enum.Parse(typeof(SubmitterType), sessionData.sSubmitterType);
                incident.SubmitterTypeSpecified = true;
            }

            // With a selected contact, Organization comes from the contact's organization
            // reference. The staff value is the contact's reference unless the session staff text
            // differs from the contact's displayed name; in that case the typed text wins. For
            // example, if the contact shows "Sam" and sStaff is "Sam", the reference is used; if
            // sStaff is "Alex", "Alex" is stored.
            if (sessionData.SelectedContact != null)
            {
                incident.Organization = sessionData.SelectedContact.Organization.@ref;

                if (sessionData.SelectedContact.ContactName != null && sessionData.SelectedContact.ContactName.Value != null &&
                    !string.IsNullOrEmpty(sessionData.SelectedContact.ContactName.@ref) && !string.IsNullOrEmpty(sessionData.sStaff))
                {
                    incident.OrganizationStaff = sessionData.SelectedContact.ContactName.@ref;
                    if (!sessionData.SelectedContact.ContactName.Value.Equals(sessionData.sStaff))
                        incident.OrganizationStaff = sessionData.sStaff; 
                }
                else if (!string.IsNullOrEmpty(sessionData.sStaff))
                {
                    incident.OrganizationStaff = sessionData.sStaff;
                }
                else
                {
                    incident.OrganizationStaff = Util.XmlNullValue;
                }
            }
            else
            {
                // Without a selected contact, the organization ID is preferred over the
                // organization name. Staff is the typed text or the null marker.
                if (!string.IsNullOrEmpty(sessionData.sOrganizationID))
                {
                    incident.Organization = sessionData.sOrganizationID;
                }
                else if (!string.IsNullOrEmpty(sessionData.sOrganization))
                {
                    incident.Organization = sessionData.sOrganization;
                }

                if (!string.IsNullOrEmpty(sessionData.sStaff))
                {
                    incident.OrganizationStaff = sessionData.sStaff;
                }
                else
                {
                    incident.OrganizationStaff = Util.XmlNullValue;
                }
            }

            if (!string.IsNullOrEmpty(sessionData.sContactPhone))
            {
                incident.SubmitterPhone = sessionData.sContactPhone;
            }
            else
            {
                incident.SubmitterPhone = Util.XmlNullValue;
            }

            if (!string.IsNullOrEmpty(sessionData.WorkOrderNumber))
            {
                incident.WorkOrder = sessionData.WorkOrderNumber;
            }

            //318 -Promised Date & Time Validation
                    incident.PromisedDateSpecified  = true;
            // Both dates are always marked as specified, so whatever value the session holds is
            // sent, even an unset date.
            incident.PromisedDate           = sessionData.dtPromised ;

            //318 -Work Performed Date & Time Validation
            incident.WorkPerformedDateTimeSpecified = true;
            incident.WorkPerformedDateTime          = sessionData.dtWorkPerformed;

            //
            // from  Submitter
            //

            if (string.IsNullOrEmpty(sessionData.sSubmitterName))
            {
                incident.Submitter = Util.XmlNullValue;
            }
            else
            {
                incident.Submitter = sessionData.sSubmitterName;
            }

            if (string.IsNullOrEmpty(sessionData.sSubmitterEmailAddr))
            {
                incident.SubmitterEmail = Util.XmlNullValue;
            }
            else
            {
                incident.SubmitterEmail = sessionData.sSubmitterEmailAddr;
            }
            incident.MachineGroup = sessionData.sMachineGroupID;

            if (!string.IsNullOrEmpty(sessionData.sMachine))
            {
                incident.Machine = sessionData.sMachine;
            }
            else
            {
                incident.Machine = Util.XmlNullValue;
            }
 
            if (!string.IsNullOrEmpty(sessionData.EditingTemplate))
            {
                incident.EditingTemplate = sessionData.EditingTemplate;
            }

            // InventoryAssetID is nullable, so it is only sent when the session holds a value.
            if (sessionData.InventoryAssetID != null)
            {
                incident.InventoryAssetID = sessionData.InventoryAssetID.Value;
                incident.InventoryAssetIDSpecified = true;
            }

            #region Task Details
            // The task list is the incident's existing tasks followed by the session's tasks,
            // leaving out any session task whose TaskType is "Delete". The array is sized before
            // that filtering, so skipped tasks leave null slots at the end. For example, 2
            // existing tasks plus 3 session tasks, one of them "Delete", gives a length-5 array
            // whose last slot is null.
            TaskDetail[] tempTask = null;
            if (sessionData.CurrentIncident != null && sessionData.CurrentIncident.Task != null &&
                sessionData.CurrentIncident.Task.Length > 0)
            {
                tempTask = new TaskDetail[sessionData.CurrentIncident.Task.Length + (sessionData.Tasks != null ? sessionData.Tasks.Count : 0)];

                int count = 0;
                for (int cnt = 0; cnt < sessionData.CurrentIncident.Task.Length; cnt++)
                {
                    tempTask[count] = sessionData.CurrentIncident.Task[cnt];
                    count++;
                }
                for (int indx = 0; sessionData.Tasks != null && indx < sessionData.Tasks.Count; indx++)
                {
                    if (string.IsNullOrEmpty(sessionData.Tasks[indx].TaskType))
                    {
                        tempTask[count] = (TaskDetail)sessionData.Tasks[indx];
                        count++;
                    }
                    else
                    {
                        if (!sessionData.Tasks[indx].TaskType.Equals("Delete"))
                        {
                            tempTask[count] = (TaskDetail)sessionData.Tasks[indx];
                            count++;
                        }
                    }
                }
            }
            else
            {
                // With no existing tasks, only session tasks are used. If sessionData.Tasks is
                // also null, incident.Task is set to null.
                int count = 0;
                if (sessionData.Tasks != null)
                {
                    tempTask = new TaskDetail[sessionData.Tasks.Count];
                    for (int indx = 0; indx < sessionData.Tasks.Count; indx++)
                    {
                        if (string.IsNullOrEmpty(sessionData.Tasks[indx].TaskType))
                        {
                            tempTask[count] = (TaskDetail)sessionData.Tasks[indx];
                            count++;
                        }
                        else
                        {
                            if (!sessionData.Tasks[indx].TaskType.Equals("Delete"))
                            {
                                tempTask[count] = (TaskDetail)sessionData.Tasks[indx];
                                count++;
                            }
                        }
                    }
                }
            }
            incident.Task = tempTask;
            #endregion

			if(oClock != null)
			{
				CommonFunctions.LogDebug( ServiceDeskLogs.ServiceDesk, host.PartitionID,
					"IncidentEntryCore::UpdateProperties  '{0}'", oClock.Elapsed);
			}
		}

		/// <summary>
		/// Builds one CustomField per field in the service desk definition, in definition order.
		/// Nothing happens when the session holds no custom field values.
		/// </summary>
		protected void UpdateCustomFields(Incident incident)
		{
            // make sure all fields are filled for new incidents
            if (sessionData.CustomFieldValues != null)
            {
                string missingRequired = string.Empty;

                CustomField[] cfv = new CustomField[sessionData.ServiceDeskDefinition.CustomFields.Length];
                for (int i = 0; i < sessionData.ServiceDeskDefinition.CustomFields.Length; i++)
                {
                    CustomFieldType cf = sessionData.ServiceDeskDefinition.CustomFields[i];
                    CustomField newfield = new CustomField();
                    newfield.fieldName = cf.FieldName;

                    string cfValue;
                    // Session values are keyed by the lower-cased field name. A field the user
                    // never touched falls back to the definition's default value.
                    if (!sessionData.CustomFieldValues.TryGetValue( cf.FieldName.ToLower(), out cfValue ))
                    {
                        cfValue = cf.DefaultValue;
                    }

                    // A list field still holding "!NULL!" is checked against the field right named
                    // "cf" plus the field name. Required fields are collected for the error
                    // message; any other right turns the value into an empty string. A field with
                    // no matching right keeps "!NULL!".
                    if( cf.FieldFormat == FieldFormat.List && cfValue.Equals( "!NULL!" ) )
                    {
                        // Only the first access-rights entry of the definition is consulted. The
                        // session defaults are used when the definition has none.
                        AccessRights ar = sessionData.ServiceDeskDefinition.AccessRights != null ? sessionData.ServiceDeskDefinition.AccessRights[0] : sessionData.DefaultAccessRights;
                        foreach (FieldRight fr in ar.FieldRights)
                        {
                            if (fr.FieldName == "cf" + newfield.fieldName)
                            {
                                if (fr.AccessType == AccessType.Required)
                                {
                                    missingRequired = string.IsNullOrEmpty(missingRequired) ? newfield.fieldName : string.Format("{0}, {1}", missingRequired, newfield.fieldName);
                                    break;
                                }
                                else
                                {
                                    cfValue = "";
                                    break;
                                }
                            }
                        }
                    }

                    newfield.Value = cfValue;
                    cfv[i] = newfield;
                }
                // CustomFields is assigned before the exception is thrown, so the incident already
                // holds the built fields when validation fails. Two missing fields produce a
                // message such as "Region, Site must be selected."
                incident.CustomFields = cfv;
                if (!string.IsNullOrEmpty(missingRequired))
                {
                    throw new Exception(string.Format("{0} must be selected.", missingRequired));
                }
            }
		}

		protected Item[] GetServiceDesks( out string defaultServiceDesk, out ServiceDeskType serviceDeskType )
		{
			return host.GetServiceDesks( out defaultServiceDesk, out serviceDeskType );
		}

		/// <summary>
		/// Loads the named definition into sessionData, records the desk name and editing template,
		/// and builds the access rights. It then applies default values and returns the stored
		/// definition.
		/// </summary>
		public ServiceDeskDefinition GetServiceDeskDefinition( string serviceDeskName )
		{
			Stopwatch	oClock = null;

			if(Pridavex.AppFoundation.Common.SysLog.IsDebugEnabled(ServiceDeskLogs.ServiceDesk, host.PartitionID))
			{
				// Create a stopwatch and start it.
				oClock					= new Stopwatch();
				oClock.Start();
			}

            sessionData.ServiceDeskDefinition = host.GetServiceDeskDefinition( serviceDeskName );
            sessionData.sOrgServDeskDefn = serviceDeskName;
            sessionData.EditingTemplate = EditingTemplate;

            // Default access rights are fetched only when the definition carries none.
            // UpdateCustomFields and similar code fall back to these defaults.
            if (sessionData.ServiceDeskDefinition.AccessRights == null)
            {
                sessionData.DefaultAccessRights = host.GetDefaultAccessRights(serviceDeskName);
            }

            BuildAccessRights();
            // With the auto-save clock on, the start time is taken now; CreateNote later uses it
            // as the note's start. The NoteTime field is hidden, presumably because the time is
            // recorded automatically.
            if (sessionData.ServiceDeskDefinition.AutoSaveClock)
            {
                sessionData.dtStart = DateTime.Now;
                if (accessRights != null)
                {
                    accessRights["NoteTime"] = AccessType.Hidden;
                }
            }

			// Runs last, after the definition, editing template and access rights are in place.
			SetDefaultValues();

			if(oClock != null)
			{
				CommonFunctions.LogDebug( ServiceDeskLogs.ServiceDesk, host.PartitionID,
					"IncidentEntryCore::GetServiceDeskDefinition  '{0}'", oClock.Elapsed);
			}

			return sessionData.ServiceDeskDefinition;
		}

		protected AccessRights GetDefaultAccessRights()
		{
			return host.GetDefaultAccessRights( sessionData.ServiceDeskDefinition.Name );
		}

		protected string[] GetSelectedIncidents()
		{
			return host.GetSelectedIncidents();
		}

		protected Incident GetIncident( string incidentNumber, bool LoadServiceDeskDef )
		{
			return host.GetIncident	( incidentNumber, LoadServiceDeskDef );
		}

		protected void SetTicketStatus( string ticketNumber, TicketStatus ticketStatus )
		{
			host.SetTicketStatus( ticketNumber, ticketStatus );
		}

        protected string CurrentUserName
        {
            get
            {
                return host.CurrentUserName;
            }
        }

        protected string CurrentUserEmail
        {
            get
            {
                return host.CurrentUserEmail;
            }
        }

		protected SelectedMachine CurrentMachine
		{
			get
			{
				return host.CurrentMachine;
			}
		}

		protected string[] GetMarkedObjects(string fieldName)
		{
            return host.GetMarkedObjects(fieldName);
		}
		protected void SplitIncident( string incidentNumber, decimal noteID )
		{
			host.SplitIncident( incidentNumber, noteID );
		}

		protected object GetActionArgument( string name, Type type )
		{
			return host.GetActionArgument( name, type );
		}

		protected string GetMessage(string key)
		{
			return host.GetMessage(key);
		}

		/// <summary>
		/// The note is always created as a WorkOrderNote, so the work-order block below always
		/// runs.
		/// </summary>
		protected Note CreateNote()
		{
			Note note = new WorkOrderNote();
            DateTime dtStart = sessionData.dtStart;

            // A start time recorded by the auto-save clock is sent as specified. Otherwise the
            // start is the create time for a new incident (no incident number yet) or the current
            // time, and it is marked unspecified.
            if (dtStart != DateTime.MinValue)
            {
	            note.DateStarted = dtStart;
	            note.DateStartedSpecified = true;
            }
            else
            {
                note.DateStarted = (sessionData.dtCreate != DateTime.MinValue) && string.IsNullOrEmpty(SessionData.sIncidentNo) ? sessionData.dtCreate : DateTime.Now;
	            note.DateStartedSpecified = false;
            }

			// The timestamp always equals the start date chosen above.
			note.Timestamp = note.DateStarted;
			note.TimestampSpecified = true;

			note.HoursWorkedSpecified = sessionData.dHoursWorked.HasValue;
			if (note.HoursWorkedSpecified)
			{
				note.HoursWorked = sessionData.dHoursWorked.Value;
			}

			// An empty note is still created, but it is hidden and never notifies. A note with
			// text keeps the user's hidden and no-notify choices.
			if (string.IsNullOrEmpty(sessionData.sNote))
			{
				note.Hidden = true;
				note.SuppressNotify = true;
				note.SuppressNotifySpecified = true;
			}
			else
			{
                note.Text = sessionData.sNote;
				note.Hidden = sessionData.bHiddenFlag;
				if(sessionData.bNoNotify)
				{
					note.SuppressNotify = true;
					note.SuppressNotifySpecified = true;
				}
			}

			note.User = CurrentUserName;
			note.Billable = sessionData.bBillable;
			note.BillableSpecified = true;
			note.OverrideBillRateSpecified = sessionData.UseOverrideRate;
			if (sessionData.UseOverrideRate)
			{
				note.OverrideBillRate = sessionData.OverrideRate;
			}
			
			WorkOrderNote workOrderNote = note as WorkOrderNote;
			if (workOrderNote != null)
			{
			   Decimal woAct;
                // Each ID is marked as specified only when its session text parses as a decimal.
                // For example, "12" gives 12, while an empty string or letters leave the ID
                // unspecified.
                workOrderNote.WorkOrderActivityIDSpecified = Decimal.TryParse(sessionData.WorkOrderLine, out woAct);
                if (workOrderNote.WorkOrderActivityIDSpecified)
                {
                    workOrderNote.WorkOrderActivityID = woAct;
                }

                Decimal rtID;
                workOrderNote.ResourceTypeIDSpecified = Decimal.TryParse(sessionData.ResourceType, out rtID);
                if (workOrderNote.ResourceTypeIDSpecified)
			    {
                    workOrderNote.ResourceTypeID = rtID;
                }

                Decimal atID;
                workOrderNote.ActivityTypeIDSpecified = Decimal.TryParse(sessionData.ActivityType, out atID);
                if (workOrderNote.ActivityTypeIDSpecified)
                {
                    workOrderNote.ActivityTypeID = atID;
                }

                workOrderNote.IncludeOnInvoice = sessionData.ShowOnInvoice;
                workOrderNote.IncludeOnInvoiceSpecified = true;
            }
			return note;
		}

		/// <summary>
		/// Works like the list check in ValidateField, but reports a missing required work-order
		/// selection only when the note has text.
		/// </summary>
		protected void ValidateWorkOrder( FieldMap fieldItem, DataBindingContext context )
		{
			if( fieldItem.GetAccessRight( context ) == AccessType.Required )
			{
				Field field = FindMetaField( "unnamed", fieldItem.ControlFieldName );

				if( field is ConstrainedStringField )
				{
					string fieldListValue = fieldItem.GetIncidentField( context ) as string;
					if( Util.XmlNullValue.Equals( fieldListValue ) || string.IsNullOrEmpty( fieldListValue ) )
					{
						if(!string.IsNullOrEmpty(sessionData.sNote))
							AddValidationMessage( field.name, KS_MESSAGE_TYPES.Error, string.Format( GetMessage( "NoSelection" ), field.caption ) );
					}
				}
			}
		}

		/// <summary>
		/// Required dropdown or picklist fields fail when empty or set to the null marker, with the
		/// "NoSelection" message. Required text, number and date fields fail only when empty, with
		/// "NoField".
		/// </summary>
		protected void ValidateField( FieldMap fieldItem, DataBindingContext context )
		{
			if( fieldItem.GetAccessRight( context ) == AccessType.Required )
			{
				Field field = FindMetaField( "unnamed", fieldItem.ControlFieldName );

				if( field is ConstrainedStringField ) // dropdown & picklist
				{
					string fieldListValue = fieldItem.GetIncidentField( context ) as string;
					if( Util.XmlNullValue.Equals( fieldListValue ) || string.IsNullOrEmpty( fieldListValue ) )
					{
						AddValidationMessage( field.name, KS_MESSAGE_TYPES.Error, string.Format( GetMessage( "NoSelection" ), field.caption ) );
					}
				}
				else if( field is StringField || field is NumberField || field is DateTimeField )
				{
					string fieldValue = fieldItem.GetIncidentField( context ) as string;
					if( string.IsNullOrEmpty( fieldValue ) ) // text
					{
						AddValidationMessage( field.name, KS_MESSAGE_TYPES.Error, string.Format( GetMessage( "NoField" ), field.caption ) );
					}
				}
			}

            // The description length check runs whether or not the field is required, using the
            // per-partition limit. For example, with a limit of 4000, a 4001-character description
            // adds an error that quotes 4000.
            if (fieldItem.ControlFieldName == FieldDescription)
            {
                Field field = FindMetaField("unnamed", fieldItem.ControlFieldName);

                string fieldValue = fieldItem.GetIncidentField(context) as string;
                if (!string.IsNullOrEmpty(fieldValue))
                {
                    decimal maximumAllowedDescriptionLength = global::ServiceDesk.Common.DataAccess.Defaults.DefaultsDataProvider.GetDefaultRTEMaxLengthAllowed(host.PartitionID);
                    if (fieldValue.Length > maximumAllowedDescriptionLength)
                    {
                        AddValidationMessage(field.name, KS_MESSAGE_TYPES.Error, string.Format(GetMessage("DescriptionMaxLengthError"), maximumAllowedDescriptionLength.ToString()));
                    }
                }
            }
        }

        protected GlobalSettings GlobalSettings
        {
            get
            {
                return host.GlobalSettings;
            }
        }

		/// <summary>
		/// Removes a control from whichever kind of container holds it. A division only gives up
		/// column containers, and any other container type is left unchanged. A name that is not
		/// found does nothing.
		/// </summary>
		protected void RemoveControl( string controlName )
		{
			ViewContainerBase containingContainer;
			ViewComponent foundComponent = form.FindControl( controlName, out containingContainer );

			if( foundComponent != null )
			{
				if( containingContainer is ViewSectionContainer )
				{
					if( ( ( ViewSectionContainer )containingContainer ).Items.Contains( foundComponent ) )
						( ( ViewSectionContainer )containingContainer ).Items.Remove( foundComponent );
				}
				else if( containingContainer is ViewColumnContainer )
				{
					if( ( ( ViewColumnContainer )containingContainer ).Items.Contains( foundComponent ) )
						( ( ViewColumnContainer )containingContainer ).Items.Remove( foundComponent );
				}
				else if( containingContainer is ViewDivisionContainer )
				{
					if( foundComponent is ViewColumnContainer )
					{
						if( ( ( ViewDivisionContainer )containingContainer ).Column.Contains( ( ViewColumnContainer )foundComponent ) )
							( ( ViewDivisionContainer )containingContainer ).Column.Remove( ( ViewColumnContainer )foundComponent );
					}
				}
				else if( containingContainer is ViewCompositeField )
				{
					( ( ViewCompositeField )containingContainer ).Items.Remove( foundComponent );
				}
			}
		}

		void SetPrintTicketId(string incidentRef)
		{
			// Sets the print-ticket controller's argument to the incident reference. Controller
			// names are compared case-insensitively, and only the first match is changed.
			MetaObjectType metaInteraction = FindMetaObject("unnamed");
			if( metaInteraction != null && metaInteraction.Items1 != null )
			{
				foreach( Controller controller in metaInteraction.Items1 )
				{
					if(controller is InteractionController && controller.name.Equals( ActionPrintTicket, StringComparison.InvariantCultureIgnoreCase ) )
					{
						InteractionController iController = controller as InteractionController;
						iController.argument = incidentRef;
						break;
					}
				}
			}
		} 

		/// <summary>
		/// Clears the cached form so it is not reused.
		/// </summary>
		protected void NullForm()
		{
			form = null;
		}

        /// <summary>
        /// Returns null when no definition or access rights are loaded. Otherwise it reads the
        /// template from the first access-rights entry only.
        /// </summary>
        protected string RoleEditingTemplate
        {
            get
            {
                if (sessionData.ServiceDeskDefinition == null || sessionData.ServiceDeskDefinition.AccessRights == null)
                {
                    return null;
                }

                return sessionData.ServiceDeskDefinition.AccessRights[0].RoleEditingTemplate;
            }
        }
	}
}

/*
 * Prepares an incident entry form from the session's service desk data: it fills the machine and
 * agent status fields, rewrites status action URLs, builds and applies per-field access rights,
 * seeds default ticket values and builds the assignee and owner choice lists. The methods share
 * sessionData, form, host, the controls map, the accessRights dictionary and the saved
 * machineStatusClickConfig. Most helpers forward to form, so a form must be loaded before they are
 * used. GetAccessRight returns NoAccess for every field, and SetAccessRight does nothing, until
 * BuildAccessRights has found a source of rights.
 */
using Pridavex.AppFoundation.Common;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.Model.CoreModels.Messaging;
using Pridavex.Model.ServiceDesk;
using ServiceDesk.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace Pridavex.ServiceDesk
{
   public abstract partial class IncidentEntryCore
   {
      /// <summary>
      /// Chooses between a single machine and a group or no machine. With a real machine name, it
      /// restores the status hyperlink, writes the agent status and rewrites both status URLs.
      /// Otherwise it saves the hyperlink configuration and clears it. For example, sMachine
      /// "ABC(Group)" with group id "7" gives the formatted group message, sets isGroup and takes
      /// the disabling branch. An empty sMachine with no group id leaves fname empty, which also
      /// disables the link.
      /// </summary>
      private void UpdateMachineControl()
      {
         bool isGroup = false;
         string fname = sessionData.sMachine;

         // clean up for a group ticket
         if (string.IsNullOrEmpty(fname) || fname.EndsWith("(Group)"))
         {
            // Without a group id, fname is left as is, so a name ending in "(Group)" still takes
            // the enabled branch below.
            if (!string.IsNullOrEmpty(sessionData.sMachineGroupID))
            {
               fname = string.Format(GetMessage("MachineGroup"), sessionData.sMachineGroupID);
               isGroup = true;
            }
         }

         // set machine.Name for the Machine field
         Field machField = form.FindMetaField("unnamed", FieldSubmitterMachine) as Field;
         if (machField != null)
         {
            // The field gets the inventory asset name, not fname, so a group ticket still shows
            // whatever asset name the session holds.
            SetFieldValue(FieldSubmitterMachine, sessionData.InventoryAssetName);

            // Make machine required if needed
            if (sessionData.ServiceDeskDefinition.RequireMachineInfo)
            {
               // This only ever turns required on; a field that is already required is not reset
               // here when the definition stops requiring machine info.
               machField.required = true;
               machField.requiredSpecified = true;
            }
         }

         // update the Machine Status control ...
         StatusField statusField = form.FindMetaField("unnamed", "statAgent") as StatusField;
         if (!string.IsNullOrEmpty(fname) && !isGroup)
         {
            // enable the hyperlink & set the agent status field
            DataField fldAgentStatus = form.FindDataField("statAgent") as DataField;
            if (fldAgentStatus != null)
            {
               // Enable the hyperlink by restoring the configuration value
               if (statusField != null)
               {
                  // If the hyperlink isn't otherwise configured, set it to the default one
                  if (statusField.ClickConfiguration == null ||
                      statusField.ClickConfiguration.ControllerReference == null ||
                      statusField.ClickConfiguration.ControllerReference.Count == 0 ) 
                  {
                     // machineStatusClickConfig is only filled by the disabling branch below, so
                     // if that branch has never run, this assigns null and the link stays off.
                     statusField.ClickConfiguration = this.machineStatusClickConfig;
                  }
               }
               // set the agent status field value
               if (fldAgentStatus.FieldValue != null)
               {
                  // The old status is cleared so the value added next does not sit beside a stale
                  // one.
                  fldAgentStatus.FieldValue.Clear();
               }

               string badgeId = "";
               // The badge id comes back through the out parameter and decides below whether the
               // badge and agent id fields are filled.
               int iStatus = host.GetAgentStatus(sessionData.dMachineID, out badgeId);
               form.AddFieldValue(fldAgentStatus, iStatus.ToString());

               // Set the URL of the machine status action to include the agent guid
               UrlController urlController;
               urlController = (UrlController)form.FindActionByName("machineStatus");
               if (urlController != null)
               {
                  int itemIndex;
                  // Any existing query string is cut off before the new one is appended, so
                  // repeated calls do not pile up parameters. For example,
                  // "status.aspx?agentGuid=old" becomes "status.aspx" and then
                  // "status.aspx?agentGuid=<machine id>".
                  if ((itemIndex = urlController.pageName.IndexOf('?')) > -1)
                  {
                     urlController.pageName = urlController.pageName.Substring(0, itemIndex);
                  }
                  urlController.pageName += "?agentGuid=" + sessionData.dMachineID.ToString();
               }

               // Set the URL of the legacy machine status action to include the agent guid
               urlController = (UrlController)form.FindActionByName("legacyMachineStatus");
               if (urlController != null)
               {
                  int legacyIndex;
                  if ((legacyIndex = urlController.pageName.IndexOf('?')) > -1)
                  {
                     urlController.pageName = urlController.pageName.Substring(0, legacyIndex);
                  }
                  // The legacy action gets the same machine id, but under the parameter name
                  // acctGuid.
                  urlController.pageName += "?acctGuid=" + sessionData.dMachineID.ToString();
               }

               // update the badge control: id & active
               if (!string.IsNullOrEmpty(badgeId))
               {
                  // set the badge id
                  DataField fldBadge = form.FindDataField("_badgeId_") as DataField;
                  if (fldBadge != null)
                  {
                     form.AddFieldValue(fldBadge, badgeId);
                  }

                  DataField fldAgentId = form.FindDataField("agentGuid") as DataField;
                  if (fldAgentId != null)
                  {
                     form.AddFieldValue(fldAgentId, sessionData.dMachineID.ToString());
                  }
               }
            }
         }
         else
         {
            if (statusField != null)
            {
               // Backup the original hyperlink configuration
               if (this.machineStatusClickConfig == null)
               {
                  // The configuration is saved only the first time, so a second disabling call
                  // cannot overwrite the saved value with the null set just below.
                  this.machineStatusClickConfig = statusField.ClickConfiguration;
               }
               // Disable the hyperlink
               statusField.ClickConfiguration = null;
            }
         }
      }

      /// <summary>
      /// Removes the work order field, the show-on-invoice field and the work order detail control
      /// from the form.
      /// </summary>
      private void HideWorkOrders()
      {
         RemoveControl(FieldPropWorkOrder);
         RemoveControl(FieldPropShowOnInvoice);
         RemoveControl("WorkOrderDetail");
      }

      /// <summary>
      /// Returns true for null, empty or text made only of spaces, "&lt;br&gt;" and "&amp;nbsp;",
      /// matched without regard to case. The loop stops at the first other character. For example,
      /// "&amp;nbsp; &lt;BR&gt;" is blank, but "&lt;br/&gt;" is not, because "&lt;br/" does not
      /// match "&lt;br&gt;" and '&lt;' is not a space.
      /// </summary>
      private bool IsBlankRichText(string text)
      {
         bool isBlank = true;
         if (text != null)
         {
            for (int i = 0; i < text.Length && isBlank != false; ++i)
            {
               // The length is checked before Substring so a short tail cannot throw. Adding 3
               // here and 1 from the loop skips the whole 4-character tag; for "&nbsp;" it is 5
               // plus 1, giving 6.
               if ((i + 4 <= text.Length) && text.Substring(i, 4).Equals("<br>", StringComparison.InvariantCultureIgnoreCase))
               {
                  i += 3;
               }
               else if ((i + 6 <= text.Length) && text.Substring(i, 6).Equals("&nbsp;", StringComparison.InvariantCultureIgnoreCase))
               {
                  i += 5;
               }
               else if (text[i] == ' ')
               {
                  // skip spaces
               }
               else
               {
                  isBlank = false;
               }
            }
         }
         return isBlank;
      }

      /// <summary>
      /// Entries are keyed by control field name, so adding a second map for the same name replaces
      /// the first.
      /// </summary>
      protected void AddFieldMap(FieldMap item)
      {
         controls[item.ControlFieldName] = item;
      }

      /// <summary>
      /// Required and disabled are reset first so a previous call's state does not carry over; Edit
      /// access leaves only those resets. Required also makes the control editable. ReadOnly makes
      /// it non-editable and, for combo boxes, disabled as well. NoAccess hides the field but
      /// leaves editable untouched. Visibility is never set back to true, so a field hidden by an
      /// earlier call stays hidden.
      /// </summary>
      protected void SetAccess(ViewField control, Field field, AccessType access)
      {
         field.required = false;
         field.requiredSpecified = true;
         
         control.disabled = false;
         control.disabledSpecified = true;

         if (access == AccessType.Required)
         {
            field.required = true;

            control.editable = true;
            control.editableSpecified = true;
         }
         else if (access == AccessType.ReadOnly)
         {
            control.editable = false;
            control.editableSpecified = true;
            ViewComboboxField cb = control as ViewComboboxField;
            if (cb != null)
               control.disabled = true;
         }
         else if (access == AccessType.NoAccess)
         {
            field.visible = false;
            field.visibleSpecified = true;
         }
      }

      /// <summary>
      /// Builds an enabled action that needs no selection and accepts any number of selected
      /// values.
      /// </summary>
      protected InteractionController CreateAction(string name, string caption, string description, string image)
      {
         InteractionController result = new InteractionController();
         result.caption = caption;
         result.name = name;
         result.tooltip = description;
         result.image = image;
         result.enabled = true;
         result.minSelectionRequirement = ControllerMinSelectionRequirement.None;
         result.maxSelectionRequirement = ControllerMaxSelectionRequirement.UnlimitedValues;

         return result;
      }

      /// <summary>
      /// With no rights built, every field is NoAccess. Once rights exist, a field with no entry
      /// defaults to Edit, so only listed fields are restricted.
      /// </summary>
      protected AccessType GetAccessRight(string fieldName)
      {
         AccessType result;
         if (accessRights == null)
         {
            result = AccessType.NoAccess;
         }
         else
         {
            if (!accessRights.TryGetValue(fieldName, out result))
            {
               result = AccessType.Edit;
            }
         }
         return result;
      }

      protected string AttachmentDirectory
      {
         get
         {
            // Each read builds a new IncidentDirectory from the incident number, session,
            // partition and admin id, then returns its Url rather than a local path.
            IncidentDirectory incidentDir = new IncidentDirectory(SessionData.sIncidentNo, host.SessionID, host.PartitionID, host.AdminID.ToString());
            // Create the directory here
            DirectoryInfo dirInfo = incidentDir.Directory;
            return incidentDir.Url;
         }
      }

      protected ViewComponent FindControlByFieldName(string fieldName)
      {
         return form.FindControl(fieldName);
      }

      protected ViewComponent FindControlByFieldName(string fieldName, ViewComponent container)
      {
         return form.FindControlByFieldName(container, fieldName);
      }

      protected ViewComponent FindControlByFieldName(string fieldName, out ViewContainerBase parentContainer)
      {
         // Searches from the form's root control and passes back the container that holds the
         // match.
         return form.FindControlByFieldName(form.RootControl, fieldName, out parentContainer);
      }

      protected DataObject FindDataObject(string objectName)
      {
         return form.FindDataObject(objectName);
      }

      protected MetaObjectType CreateMetaObject(string objectName)
      {
         return form.CreateMetaObject(objectName);
      }

      protected MetaObjectType FindMetaObject(string objectName)
      {
         // Returns null when the component found is not a MetaObjectType, as well as when nothing
         // is found.
         return form.FindMetaComponent(objectName) as MetaObjectType;
      }

      protected Field FindMetaField(string objectName, string fieldName)
      {
         return form.FindMetaField(objectName, fieldName) as Field;
      }

      protected Field CreateStringField(MetaObjectType metaObject, string fieldName, string caption, int width)
      {
         return form.CreateStringField(metaObject, fieldName, caption, width);
      }

      protected DataField CreateFieldValue(DataRecord record, string fieldName, string value)
      {
         return form.CreateFieldValue(record, fieldName, value);
      }

      protected DataComponent FindDataField(string fieldName)
      {
         return form.FindDataField(fieldName);
      }

      protected DataComponent FindDataField(DataRecord record, string fieldName)
      {
         return form.FindDataField(record, fieldName);
      }

      protected void AddFieldValue(DataField field, string value)
      {
         form.AddFieldValue(field, value);
      }

      protected void AddFieldValidValue(DataField field, string text, string value)
      {
         form.AddFieldValidValue(field, text, value);
      }

      /// <summary>
      /// Replaces every existing value of the field with the single given value. It does nothing
      /// when no form is loaded or the field is not found.
      /// </summary>
      protected void SetFieldValue(string fieldName, string value)
      {
         if (form != null)
         {
            DataField df = form.FindDataField(fieldName) as DataField;
            if (df != null)
            {
               df.FieldValue.Clear();
               df.FieldValue.Add(new FieldValue { value = value });
            }
         }
      }

      /// <summary>
      /// Same replacement as above, but looks the field up within one record and does not check
      /// form for null.
      /// </summary>
      protected void SetFieldValue(DataRecord record, string fieldName, string value)
      {
         DataField df = form.FindDataField(record, fieldName) as DataField;
         if (df != null)
         {
            df.FieldValue.Clear();
            df.FieldValue.Add(new FieldValue { value = value });
         }
      }

      /// <summary>
      /// Sets hasValidationErrors first, so the flag is raised even if no field matches. With no
      /// form loaded, it loads the blank form when there is no definition, otherwise the editing
      /// template keyed by partition, service desk definition and EditingTemplate, so the message
      /// has a form to appear on. A null fieldName adds only the form-level message.
      /// </summary>
      protected void AddValidationMessage(string fieldName, KS_MESSAGE_TYPES _type, string _message)
      {
         hasValidationErrors = true;

         if (form == null)
         {
            if (SessionData.ServiceDeskDefinition == null)
            {
               form = host.LoadForm("BlankForm.xml");
            }
            else
            {
               form = host.LoadForm(string.Format(CommonStrings.EditingTemplates_Key, host.PartitionID, SessionData.sOrgServDeskDefn, EditingTemplate));
            }
            form.AddMessage(_type, _message);
         }
         else
         {
            form.AddMessage(_type, _message);
         }
         if (fieldName != null)
         {
            DataField dataField = FindDataField(fieldName) as DataField;
            if (dataField != null)
            {
               dataField.validationMessage = _message;
            }
         }
      }

      protected void SetNodeValue(string value, string xpath, XmlElement root)
      {
         // The match is cast to XmlElement, so the xpath must select an element; when nothing
         // matches, the value is dropped.
         XmlElement elem = (XmlElement)root.SelectSingleNode(xpath);
         if (elem != null)
         {
            elem.InnerText = value;
         }
      }

      /// <summary>
      /// Takes the first AccessRights entry of the definition, or the session's default rights when
      /// the definition has none. A leading "custom" is stripped from names, so "customRegion" is
      /// stored as "Region". When two entries map to the same name, the first one wins. HiddenNote
      /// and NumHoursWorked are then added if still missing. Returns false when neither source
      /// exists, and in that case leaves the existing accessRights dictionary as it was.
      /// </summary>
      protected bool BuildAccessRights()
      {
         Stopwatch timer = null;
         if (SysLog.IsDebugEnabled(ServiceDeskLogs.Incident, host.PartitionID))
         {
            timer = new System.Diagnostics.Stopwatch();
            timer.Start();
         }
         AccessRights accessRights;
         if (this.sessionData.ServiceDeskDefinition != null &&
             this.sessionData.ServiceDeskDefinition.AccessRights != null &&
             this.sessionData.ServiceDeskDefinition.AccessRights.Length > 0)
         {
            // Only index 0 is read; any further AccessRights entries in the definition are
            // ignored.
            accessRights = this.sessionData.ServiceDeskDefinition.AccessRights[0];
         }
         else
         {
            accessRights = this.sessionData.DefaultAccessRights;
         }
         if (accessRights != null)
         {
            this.accessRights = new Dictionary<string, AccessType>();
            foreach (FieldRight fieldRight in accessRights.FieldRights)
            {
               string fieldName = fieldRight.FieldName;
               if (fieldName.StartsWith("custom"))
               {
                  fieldName = fieldName.Substring("custom".Length);
               }
               if (!this.accessRights.ContainsKey(fieldName))
               {
                  this.accessRights.Add(fieldName, fieldRight.AccessType);
               }
            }

            // Handle the hidden note and time fields specially, because they
            // are not actually captured in FormFields.
            AccessType value;
            // A HiddenNote entry in the field rights takes precedence; otherwise change rights
            // beat view rights. For example, ChangeHiddenNotes false and ViewHiddenNotes true give
            // ReadOnly.
            if (!this.accessRights.TryGetValue("HiddenNote", out value))
            {
               if (accessRights.ChangeHiddenNotes)
               {
                  value = AccessType.Edit;
               }
               else if (accessRights.ViewHiddenNotes)
               {
                  value = AccessType.ReadOnly;
               }
               else
               {
                  value = AccessType.NoAccess;
               }
               this.accessRights.Add("HiddenNote", value);
            }
            if (!this.accessRights.TryGetValue("NumHoursWorked", out value))
            {
               // When the definition requires time, hours worked become Required; otherwise, or
               // with no definition, they are Edit.
               if (sessionData.ServiceDeskDefinition != null && sessionData.ServiceDeskDefinition.RequireTime)
               {
                  value = AccessType.Required;
               }
               else
               {
                  value = AccessType.Edit;
               }
               this.accessRights.Add("NumHoursWorked", value);
            }
         }
         if (timer != null)
         {
            timer.Stop();
            CommonFunctions.LogDebug(ServiceDeskLogs.Incident, host.PartitionID, "IncidentEntryCore::BuildAccessRights  '{0}'", new object[] { timer.Elapsed });
         }
         return accessRights != null;
      }

      /// <summary>
      /// Overwrites or adds the entry, but silently does nothing until BuildAccessRights has
      /// created the dictionary.
      /// </summary>
      protected void SetAccessRight(string fieldName, AccessType accessType)
      {
         if (accessRights != null)
         {
            accessRights[fieldName] = accessType;
         }
      }

      protected void SetDefaultValues()
      {
         // The definition is dereferenced right away, so this must only run once
         // sessionData.ServiceDeskDefinition is set.
         ServiceDeskDefinition serviceDeskDef = sessionData.ServiceDeskDefinition;

         sessionData.sStatus = GetDefaultValue(serviceDeskDef.Status, serviceDeskDef.DefaultStatus);
         // find the default stage
         sessionData.sStage = "";
         if (serviceDeskDef.Stages != null && serviceDeskDef.Stages != null)
         {
            // There is no break here, so with several Begin stages the last one wins; with none,
            // the stage stays empty.
            foreach (StageItem item in serviceDeskDef.Stages)
            {
               if (item.stageType == TransitionType.Begin)
               {
                  sessionData.sStage = item.Item.@ref;
               }
            }
         }

         sessionData.sSolutionType = GetDefaultValue(serviceDeskDef.Resolution, serviceDeskDef.DefaultResolution);
         sessionData.sSeverity = GetDefaultValue(serviceDeskDef.Severity, serviceDeskDef.DefaultSeverity);
         sessionData.sPriority = GetDefaultValue(serviceDeskDef.Priority, serviceDeskDef.DefaultPriority);

         sessionData.sCategory = string.Empty;
         if (serviceDeskDef.Categories != null)
         {
            foreach (CategoryItem item in serviceDeskDef.Categories)
            {
               // The first category whose id equals the default is used, and its ref is stored
               // lowercased.
               if (item.Item.id == serviceDeskDef.DefaultCategory)
               {
                  sessionData.sCategory = item.Item.@ref.ToLower();
                  break;
               }
            }
         }

         SubmitterInfo info = host.SubmitterInfo;
         // With no submitter name, only the type is set to "UNKNOWN"; the other submitter, owner
         // and contact fields keep their current values.
         if (info.SubmitterName == null)
         {
            sessionData.sSubmitterType = "UNKNOWN";
         }
         else
         {
            sessionData.sSubmitterType = info.SubmitterType;
            sessionData.sSubmitterName = info.SubmitterName;
            sessionData.sSubmitterEmailAddr = info.SubmitterEmail;

            // A participant who submits the ticket becomes its owner.
            if (info.SubmitterType == "PARTICIPANT")
            {
               sessionData.sOwner = info.SubmitterName;
            }

            sessionData.SelectedContact = info.Contact;
            if (info.Contact != null)
            {
               // Organization is read without a null check, so a contact is expected to carry an
               // organization.
               sessionData.sOrganization = info.Contact.Organization.Value;
               sessionData.sOrganizationID = info.Contact.Organization.@ref;
               if (info.Contact.ContactName != null)
                  sessionData.sStaff = info.Contact.ContactName.Value;

               sessionData.sContactPhone = info.Contact.PhoneNumber;
               sessionData.sContactEmail = info.Contact.EmailAddress;
            }
         }

         if (serviceDeskDef.CustomFields != null)
         {
            // A fresh dictionary is built on each call, so earlier custom values are dropped
            // rather than merged.
            sessionData.CustomFieldValues = new StringDictionary();

            for (int i = 0; i < serviceDeskDef.CustomFields.Length; i++)
            {
               // Names are lowercased, so the "customerregion" check below matches any casing of
               // the configured name.
               string fieldName = serviceDeskDef.CustomFields[i].FieldName.ToLower();
               string defaultValue = serviceDeskDef.CustomFields[i].DefaultValue;

               if (serviceDeskDef.CustomFields[i].FieldFormat == FieldFormat.Html)     // custom rich text
               {
                  // A rich text field with no default gets the "!NULL!" marker rather than an
                  // empty string.
                  if(string.IsNullOrEmpty(serviceDeskDef.CustomFields[i].DefaultValue))
                     defaultValue = "!NULL!";
               }

               // A contact's customer region overrides the configured default for that one field.
               if (fieldName.Equals("customerregion") && sessionData.SelectedContact != null && sessionData.SelectedContact.CustomerRegion != null)
                  defaultValue = sessionData.SelectedContact.CustomerRegion;

               sessionData.CustomFieldValues.Add(fieldName, defaultValue);
            }
         }
         else
         {
            // With no custom fields defined, the values are set to null rather than an empty
            // dictionary.
            sessionData.CustomFieldValues = null;
         }
      }

      /// <summary>
      /// Updates the lists of potential assignees and owners based on the
      /// ServiceDeskDefinition and current values of sAssignee and sOwner.
      /// </summary>
      protected void UpdateAssignees()
      {
         Stopwatch timer = null;
         // Timing runs only when debug logging is on for this partition; the log line reads the
         // elapsed time without stopping the timer.
         if (SysLog.IsDebugEnabled(ServiceDeskLogs.Incident, host.PartitionID))
         {
            timer = new System.Diagnostics.Stopwatch();
            timer.Start();
         }
         // maintain a list of assignees
         List<RefItem> assignees = new List<RefItem>();
         // we need a quick way to find out if an assignee has been added, as well as 
         // provide a cleaner way to create the ref attribute of each combo item
         Dictionary<string, bool> assigneeDictionary = new Dictionary<string, bool>();

         // maintian a list of owners while parsing the data
         List<RefItem> owners = new List<RefItem>();
         // again, quick way to check if an existing owner has been added, as well as 
         // a cleaner way to create the ref attribute of the combo item
         Dictionary<string, bool> ownerDictionary = new Dictionary<string, bool>();

         string assigneeName = string.Empty;

         // if the ticket came via email to unknown and the ticket has an assignee
         // it will have come through as user1234 or Dxxxxxx
         if (!string.IsNullOrEmpty(sessionData.sAssignee) && sessionData.sAssignee.StartsWith("D"))
         {
            // The name after the "D" is kept and the assignee is cleared. It is restored only when
            // a pool with that exact Value is found. For example, "DHelpdesk" gives "Helpdesk"; a
            // pool with Value "Helpdesk" and ref "12" then sets sAssignee to "P12". If no pool
            // matches, the assignee stays empty.
            assigneeName = sessionData.sAssignee.Substring(1);
            sessionData.sAssignee = string.Empty;
         }

         if (sessionData.ServiceDeskDefinition != null)
         {
            if (sessionData.ServiceDeskDefinition.Participants != null)
            {
               // iterate over participants, adding them to the list
               foreach (Participant item in sessionData.ServiceDeskDefinition.Participants)
               {
                  // only add the participant once.  As it is possible
                  // for a participant to be defined multiple times
                  // because they were member of a defined pool too.
                  if (!assigneeDictionary.ContainsKey(item.@ref))
                  {
                     RefItem assignee = new RefItem();
                     assignee.Value = item.Value;
                     // we want the references to differ b/t pool and users
                     if (item.isPool)
                     {
                        // The prefix lets one list hold both kinds: pools become "P"+ref and users
                        // "U"+ref. Deduplication uses the raw ref, so a user that shares a pool's
                        // ref is left out of the assignees.
                        assignee.@ref = "P" + item.@ref;
                        // Only pools are matched by name; a user whose name equals the stripped
                        // assignee is not selected.
                        if (assigneeName.Length > 0 && item.Value.Equals(assigneeName))
                        {
                           sessionData.sAssignee = assignee.@ref;
                           assigneeName = string.Empty;
                        }
                     }
                     else
                     {
                        assignee.@ref = "U" + item.@ref;
                     }
                     assignees.Add(assignee);
                     assigneeDictionary.Add(item.@ref, true);
                  }
                  // if we're a user & not already been added to 
                  // the owner collection, do so here
                  if (!ownerDictionary.ContainsKey(item.@ref)
                      && !item.isPool)
                  {
                     RefItem owner = new RefItem();
                     owner.Value = item.Value;
                     owner.@ref = item.@ref;
                     owners.Add(owner);
                     ownerDictionary.Add(item.@ref, true);
                  }
               }
            }

            // if we have an assginee set and it's not in the above, add it
            if (!string.IsNullOrEmpty(sessionData.sAssignee) && sessionData.sAssignee.StartsWith("U"))
            {
               // Removing the "U" gives the raw ref. If it is already among the listed users, it
               // is not added again. For example, "U42" is skipped when user ref "42" was listed.
               string curAssignee = sessionData.sAssignee.Substring(1);
               if (!ownerDictionary.ContainsKey(curAssignee))
               {
                  RefItem assignee = new RefItem();
                  assignee.Value = curAssignee;
                  assignee.@ref = "U" + curAssignee;
                  assignees.Add(assignee);
               }
            }

            // if we have an owner set and it's not in the above, add it
            if (!string.IsNullOrEmpty(sessionData.sOwner) && !ownerDictionary.ContainsKey(sessionData.sOwner))
            {
               RefItem owner = new RefItem();
               owner.Value = sessionData.sOwner;
               // to preserve older tickets where the owner 
               // was stored as value & not ref, the ref is the value
               owner.@ref = sessionData.sOwner;
               owners.Add(owner);
            }
         }

         // Both field maps are replaced on every call. With no definition, the lists are empty
         // apart from nothing, since the fallback entries are only added inside the definition
         // check.
         controls[FieldPropAssignee] = new CustomItemsFieldMap(FieldPropAssignee, "Assignee", "sAssignee", assignees.ToArray(), ValidateField);
         controls[FieldPropOwner] = new CustomItemsFieldMap(FieldPropOwner, "Owner", "sOwner", owners.ToArray(), ValidateField);
         if (timer != null)
         {
            CommonFunctions.LogDebug(ServiceDeskLogs.Incident, host.PartitionID, "IncidentEntryCore::UpdateAssignees  '{0}'", new object[] { timer.Elapsed });
         }
      }

   }
}

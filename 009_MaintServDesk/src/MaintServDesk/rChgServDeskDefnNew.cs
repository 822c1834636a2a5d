/*
 * Drives the form for editing an existing service desk definition, loaded from
 * rChgServDeskDefn.xml. ModifyControls shapes the form before display: it hides feature-gated
 * checkboxes and decides whether the default-desk flag is offered. ReadDataList supplies
 * drop-downs, most of which start with a "no default" entry. TranslateFieldValue maps the combined
 * auto-insert selector and several checkboxes onto the Y/N flags that are stored. Validate
 * collects every error instead of stopping at the first. SaveData writes an admin log entry before
 * the base save and an application log entry only after a successful one.
 */
namespace MaintServDesk {
	using System;
	using System.Data;
	using System.Security;

	using Pridavex.Application;
	using Pridavex.Model;
	using Pridavex.Model.Interaction;
	using Hermes;

    using ServiceDesk.Common;
    using Pridavex.ServiceDesk;
	
	public class rChgServDeskDefnNew : ServiceDeskDefnBase
	{
		#region Constructor
        public rChgServDeskDefnNew()
            : base("rChgServDeskDefn.xml")
		{
		}
		#endregion

        #region Protected Methods
        /// <summary>
        /// Handles the "ProcChanged" command, raised when the goal procedure changes. Other
        /// commands go to the base class.
        /// </summary>
        protected override bool OnActionCommand(string actionCommand)
        {
            bool retval = false;

            if (actionCommand.Equals("ProcChanged"))
            {
                object goalProc = GetValueFromUpdatedFieldCollection("goalProc");   

                Field goalTimeField = FindMetaField("goalTime");
                // goalTime becomes required only when a goal procedure is present and is not the
                // XML null marker. requiredSpecified must be set so that the required flag is
                // honoured.
                goalTimeField.required = (goalProc != null && !goalProc.Equals(Hermes.Util.XmlNullValue));
                goalTimeField.requiredSpecified = true;

                // Values are re-read after the metadata change so the form is rebuilt with the new
                // requirement.
                ReadDataValues();

                retval = true;
            }
            else
            {
                retval = base.OnActionCommand(actionCommand);
            }
            return retval;
        }

        /// <summary>
        /// Returns the option list for a field. Special-cased fields return early, and everything
        /// else falls back to the base definition-driven lookup.
        /// </summary>
        protected override Pridavex.Model.Interaction.LIST ReadDataList(
          string fieldName,
          string sDataSourceName,
          string nameColumn,
          string valueColumn,
          ref string currentValue)
        {

			if (fieldName.Equals("editing_template"))
			{
				string ortRef = GetValueFromOriginalFieldCollection("ref");
				// Templates are looked up by the ref as originally loaded, so they are found even
				// if the user is editing the ref in the same form.
				return ReadDataLists.ReadDataListEditingTemplates(this, ortRef);
			}

			if (fieldName.Equals("auto_insert_combobox"))
			{
				LIST list = new LIST();
				
				// One selector stands for the two stored flags auto_insert_note and
				// auto_insert_hidden_note. The values visible, hidden and neither are what
				// TranslateFieldValue later matches on.
				list.AddItem(GetMessage("LogChanges"), "visible");
				list.AddItem(GetMessage("LogChangesHidden"), "hidden");
				list.AddItem(GetMessage("DoNotLogChanges"), "neither");
				
				return list;
			}

            if (fieldName.Equals("sdProcedureTZName"))
            {
                // Time zone names come from the system's list, not from the definition data.
                return ServiceDesk.Common.TimeZoneTools.GetSystemTimeZoneList();
            }

            // Lists administrators from adminroleTypeMap for the current partition, ordered by
            // name, with the role type fixed in the query.
            if (fieldName.Equals("user"))
            {
                LIST list = new LIST();
                DataManager dataManager = new DataManager(hermes.HermesHeader.ConnString);
                dataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
                // The partition is passed as a decimal parameter, not concatenated into the SQL
                // text.
                DataSet dsAdmins = dataManager.ExecuteDataSet("SELECT adminName, adminID FROM adminroleTypeMap WHERE roleTypeFK=100 AND PartitionID=@PartitionID order by adminName", CommandType.Text);
                DataTable taAdmins = dsAdmins.Tables[0];
                foreach (DataRow row in taAdmins.Rows)
                {
                    // The name is used as both the display text and the stored value, so the
                    // selection is stored by name rather than by adminID.
                    list.AddItem(row["adminName"].ToString(), row["adminName"].ToString());
                }
                return list;
            }

            // This and the following lookups share one pattern: a localized "no default" entry
            // goes first with the fixed value, then the base list items are copied after it in
            // their original order.
            if (fieldName.Equals("status"))
            {
                Pridavex.Model.Interaction.LIST returnList = new Pridavex.Model.Interaction.LIST();
                returnList.AddItem(GetMessage("NoDefaultStatus"), "99999999999999999999999999");
                Pridavex.Model.Interaction.LIST list = base.ReadDataList(fieldName, sDataSourceName, nameColumn, valueColumn, ref currentValue);
                foreach (Pridavex.Model.Interaction.Item item in list)
                {
                    returnList.AddItem(item.Name, item.Value);
                }
                return returnList;
            }

            if (fieldName.Equals("priority"))
            {
                Pridavex.Model.Interaction.LIST returnList = new Pridavex.Model.Interaction.LIST();
                returnList.AddItem(GetMessage("NoDefaultPriority"), "99999999999999999999999999");
                Pridavex.Model.Interaction.LIST list = base.ReadDataList(fieldName, sDataSourceName, nameColumn, valueColumn, ref currentValue);
                foreach (Pridavex.Model.Interaction.Item item in list)
                {
                    returnList.AddItem(item.Name, item.Value);
                }
                return returnList;
            }

            if (fieldName.Equals("category"))
            {
                Pridavex.Model.Interaction.LIST returnList = new Pridavex.Model.Interaction.LIST();
                returnList.AddItem(GetMessage("NoDefaultCategory"), "99999999999999999999999999");
                Pridavex.Model.Interaction.LIST list = base.ReadDataList(fieldName, sDataSourceName, nameColumn, valueColumn, ref currentValue);
                foreach (Pridavex.Model.Interaction.Item item in list)
                {
                    returnList.AddItem(item.Name, item.Value);
                }
                return returnList;
            }

            if (fieldName.Equals("severity"))
            {
                Pridavex.Model.Interaction.LIST returnList = new Pridavex.Model.Interaction.LIST();
                returnList.AddItem(GetMessage("NoDefaultSeverity"), "99999999999999999999999999");
                Pridavex.Model.Interaction.LIST list = base.ReadDataList(fieldName, sDataSourceName, nameColumn, valueColumn, ref currentValue);
                foreach (Pridavex.Model.Interaction.Item item in list)
                {
                    returnList.AddItem(item.Name, item.Value);
                }
                return returnList;
            }

            if (fieldName.Equals("solution_type"))
            {
                Pridavex.Model.Interaction.LIST returnList = new Pridavex.Model.Interaction.LIST();
                returnList.AddItem(GetMessage("NoDefaultResolution"), "99999999999999999999999999");
                Pridavex.Model.Interaction.LIST list = base.ReadDataList(fieldName, sDataSourceName, nameColumn, valueColumn, ref currentValue);
                foreach (Pridavex.Model.Interaction.Item item in list)
                {
                    returnList.AddItem(item.Name, item.Value);
                }
                return returnList;
            }

            if (fieldName.Equals("policy"))
            {
                Pridavex.Model.Interaction.LIST returnList = new Pridavex.Model.Interaction.LIST();
                returnList.AddItem(GetMessage("NoDefaultPolicy"), "99999999999999999999999999");
                Pridavex.Model.Interaction.LIST list = base.ReadDataList(fieldName, sDataSourceName, nameColumn, valueColumn, ref currentValue);
                foreach (Pridavex.Model.Interaction.Item item in list)
                {
                    returnList.AddItem(item.Name, item.Value);
                }
                return returnList;
            }

            if (fieldName.Equals("email"))
            {
                Pridavex.Model.Interaction.LIST returnList = new Pridavex.Model.Interaction.LIST();
                returnList.AddItem(GetMessage("NoDefaultEmail"), "99999999999999999999999999");
                Pridavex.Model.Interaction.LIST list = base.ReadDataList(fieldName, sDataSourceName, nameColumn, valueColumn, ref currentValue);
                foreach (Pridavex.Model.Interaction.Item item in list)
                {
                    returnList.AddItem(item.Name, item.Value);
                }
                return returnList;
            }

            // The first entry here means no ticket-change procedure, not a default value.
            if (fieldName.Equals("notificationProc"))
            {
                Pridavex.Model.Interaction.LIST returnList = new Pridavex.Model.Interaction.LIST();
                returnList.AddItem(GetMessage("NoTicketChangeProc"), "99999999999999999999999999");
                Pridavex.Model.Interaction.LIST list = base.ReadDataList(fieldName, sDataSourceName, nameColumn, valueColumn, ref currentValue);
                foreach (Pridavex.Model.Interaction.Item item in list)
                {
                    returnList.AddItem(item.Name, item.Value);
                }
                return returnList;
            }

            // Choosing the first entry keeps the goal unset, and OnActionCommand/ProcChanged
            // recomputes whether goalTime is required for the new choice.
            if (fieldName.Equals("goalProc"))
            {
                Pridavex.Model.Interaction.LIST returnList = new Pridavex.Model.Interaction.LIST();
                returnList.AddItem(GetMessage("NoDefaultGoalProc"), "99999999999999999999999999");
                Pridavex.Model.Interaction.LIST list = base.ReadDataList(fieldName, sDataSourceName, nameColumn, valueColumn, ref currentValue);
                foreach (Pridavex.Model.Interaction.Item item in list)
                {
                    returnList.AddItem(item.Name, item.Value);
                }
                return returnList;
            }

            // Fields without special handling get the plain base list, with no extra first entry.
            return (base.ReadDataList(fieldName, sDataSourceName, nameColumn, valueColumn, ref currentValue));
        }

        /// <summary>
        /// Adjusts the loaded form before base processing: it removes controls for disabled
        /// features and sets the visibility of the default-desk flag.
        /// </summary>
        protected override void ModifyControls()
        {
            Pridavex.Model.Interaction.ViewContainerBase parent;

            // Feature flags are read per partition, so the same form can differ between
            // partitions.
            GlobalSettings settings = new GlobalSettings(this.ADODataManager, this.PartitionID);

            if (!settings.HasFeature(ServiceDeskFeature.ServiceBilling))
            {
                // The control is only removed when it is found and its parent is a section
                // container. Otherwise it is left in place.
                ViewComponent viewComponent = ((FormManager)this.Form).FindControlByFieldName(this.RootControl, "workOrdersFlag", out parent);
                if (null != viewComponent)
                {
                    Pridavex.Model.Interaction.ViewSectionContainer panel = parent as Pridavex.Model.Interaction.ViewSectionContainer;
                    if (null != panel)
                    {
                        panel.Items.Remove(viewComponent);
                    }
                }
            }

            if (!settings.HasFeature(ServiceDeskFeature.TaskManagement))
            {
                ViewComponent viewComponent = ((FormManager)this.Form).FindControlByFieldName(this.RootControl, "tasksFlag", out parent);
                if (null != viewComponent)
                {
                    Pridavex.Model.Interaction.ViewSectionContainer panel = parent as Pridavex.Model.Interaction.ViewSectionContainer;
                    if (null != panel)
                    {
                        panel.Items.Remove(viewComponent);
                    }
                }
            }

            DataRow table = base.GetDataRow(hermes, "OrgServDeskDefn", "kasadmin.vbo_OrgServDeskDefns_General",
                    "vbo_OrgServDeskDefns_General");

            string orgDefaultSD = table["org_serv_desk_default_servdesk"].ToString();

            // The default-desk flag is shown when this desk is already the default, or when
            // ReadDataListServDeskDefnDefaults returns an empty list. In all other cases it is
            // hidden.
            if (orgDefaultSD.Equals("Y"))
            {
                Field defaultSD = FindMetaField("default_servdesk_flag");
                defaultSD.visible = true;
            }
            else
            {
                LIST servDesks = new LIST();
                servDesks = ReadDataLists.ReadDataListServDeskDefnDefaults(hermes, hermes.HermesHeader.PartitionId);
                if (servDesks.Count.Equals(0))
                {
                    Field defaultSD = FindMetaField("default_servdesk_flag");
                    defaultSD.visible = true;
                }
                else
                {
                    Field defaultSD = FindMetaField("default_servdesk_flag");
                    defaultSD.visible = false;
                }
            }

            // The base class is called after the metadata changes so it sees the final visibility
            // settings.
            base.ModifyControls();
        }

        /// <summary>
        /// Computes the stored values for derived fields from other submitted fields, or from the
        /// stored row for the selector. Any field not handled here uses the base translation.
        /// </summary>
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            object returnValue = null;
            string changedValue = string.Empty;

            // Matching is done on the lower-cased name, so every case label must be written in
            // lower case.
            switch (fieldName.ToLower())
            {
                // Both auto-insert flags come from the one selector. For "visible",
                // auto_insert_note is Y and the hidden flag is N. For "neither", both are N.
                case "auto_insert_note":
                    changedValue = GetValueFromUpdatedFieldCollection("auto_insert_combobox");
                    returnValue = changedValue.Equals("visible") ? "Y" : "N";
                    break;

                case "auto_insert_hidden_note":
                    changedValue = GetValueFromUpdatedFieldCollection("auto_insert_combobox");
                    returnValue = changedValue.Equals("hidden") ? "Y" : "N";
                    break;

                // The selector is not itself stored. Its initial value is derived from the two
                // stored flags in the desk's row.
                case "auto_insert_combobox":
              
                    DataRow table = base.GetDataRow(hermes, "OrgServDeskDefn", "kasadmin.vbo_OrgServDeskDefns_General",
                      "vbo_OrgServDeskDefns_General");

                    string visibleFlag = table["org_serv_desk_auto_insert_note"].ToString();
                    string hiddenFlag = table["org_serv_desk_auto_hidden_note"].ToString();
                    
                    returnValue = "neither";
                    // If both stored flags are Y, "visible" wins, because it is checked first.
                    if (visibleFlag == "Y")
                        returnValue = "visible";
                    else if (hiddenFlag == "Y")
                        returnValue = "hidden";
                    
                    break;

                // Each *_save field mirrors its checkbox. Either "Y" or "True" from the control is
                // stored as "Y", and any other value, including empty, is stored as "N".
                case "require_time_save":
                    changedValue = GetValueFromUpdatedFieldCollection("require_time");
                    returnValue = (changedValue.Equals("Y") || changedValue.Equals("True")) ? "Y" : "N";
                    break;

                case "display_machine_info_save":
                    changedValue = GetValueFromUpdatedFieldCollection("display_machine_info");
                    returnValue = (changedValue.Equals("Y") || changedValue.Equals("True")) ? "Y" : "N";
                    break;

                case "require_machine_info_save":
                    changedValue = GetValueFromUpdatedFieldCollection("require_machine_info");
                    returnValue = (changedValue.Equals("Y") || changedValue.Equals("True")) ? "Y" : "N";
                    break;

                case "display_org_info_save":
                    changedValue = GetValueFromUpdatedFieldCollection("display_org_info");
                    returnValue = (changedValue.Equals("Y") || changedValue.Equals("True")) ? "Y" : "N";
                    break;

                case "require_org_info_save":
                    changedValue = GetValueFromUpdatedFieldCollection("require_org_info");
                    returnValue = (changedValue.Equals("Y") || changedValue.Equals("True")) ? "Y" : "N";
                    break;

                case "auto_start_clock_save":
                    changedValue = GetValueFromUpdatedFieldCollection("auto_start_clock");
                    returnValue = (changedValue.Equals("Y") || changedValue.Equals("True")) ? "Y" : "N";
                    break;

                case "auto_save_clock_save":
                    changedValue = GetValueFromUpdatedFieldCollection("auto_save_clock");
                    returnValue = (changedValue.Equals("Y") || changedValue.Equals("True")) ? "Y" : "N";
                    break;

                default:
                    returnValue = base.TranslateFieldValue(fieldName, fromControl, value);
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Saves the definition and returns the base status code, with 0 meaning success.
        /// </summary>
        protected override int SaveData()
        {
            // The original ref is used, so both log entries name the desk as it was before this
            // edit.
            string refValue = GetValueFromOriginalFieldCollection("ref");

            // The admin action is logged before the save runs, so it is recorded even if the save
            // then fails.
            LogAdminAction(GetMessage("ChangeServiceDesk", refValue));

            int returnStatus = base.SaveData();

            // The application log entry is written only when the base save returns 0.
            if (returnStatus == 0)
            {
                CommonFunctions.saveToAppLog(ServiceDesk.Common.enums.eAppLogEventId.ServDeskChangedLog, decimal.Parse(hermes.HermesHeader.PartitionId), hermes.HermesHeader.langId, hermes.HermesHeader.UserName, "Desk", refValue, ServiceDesk.Common.enums.LoggingActions.Change);				
            }
				
            return returnStatus;
        }

        /// <summary>
        /// Sets valid to false for each failing rule but keeps going, so all messages are
        /// collected, and base validation always runs.
        /// </summary>
        protected override bool Validate()
        {
            bool valid = true;
            string workOrdersSelected = GetValueFromUpdatedFieldCollection("workOrdersFlag");
            string tasksSelected = GetValueFromUpdatedFieldCollection("tasksFlag");

            // Work orders and tasks cannot both be enabled. This error is attached to the form as
            // a whole, not to a field.
            if (workOrdersSelected == "Y" && tasksSelected == "Y")
            {          
                AddValidationError(null, GetMessage("NoTasksAndSB"));
                valid = false;
            }

            DataRow table = base.GetDataRow(hermes, "OrgServDeskDefn", "kasadmin.vbo_OrgServDeskDefns_General",
                    "vbo_OrgServDeskDefns_General");
            string newPrefix = GetValueFromUpdatedFieldCollection("prefix");
            string oldPrefix = string.Empty;
            oldPrefix = table["org_serv_desk_prefix"].ToString();				
				
			//remove template from prefix
            int prefixEnd = oldPrefix.IndexOf('{');
            // Only the part before a '{' is compared: "HD{0000}" becomes "HD". A '{' at position 0
            // is not treated as a template, so the prefix stays whole.
            if (prefixEnd > 0)
                oldPrefix = oldPrefix.Substring(0, prefixEnd);
				
			// The new prefix is trimmed in the same way before it is compared.
			prefixEnd = newPrefix.IndexOf('{');
			if (prefixEnd > 0)
				newPrefix = newPrefix.Substring(0, prefixEnd);
				
			//check to see if the prefix wasn't changed at all;				
            if (!newPrefix.Equals(oldPrefix)) 
            {
                // Uniqueness is checked only when the trimmed prefix differs from the stored one.
                // That comparison is case-sensitive, so changing only the case still triggers the
                // check.
                LIST prefixList = new LIST();
                prefixList = ReadDataLists.ReadDataListServDeskDefnPrefix(hermes, hermes.HermesHeader.PartitionId);
                foreach (Pridavex.Model.Interaction.Item item in prefixList)
                {
                    string tempPrefix = item.Value;
                             
                    //remove template from prefix
                    prefixEnd = tempPrefix.IndexOf('{');
                    if (prefixEnd > 0)
                        tempPrefix = tempPrefix.Substring(0, prefixEnd);                   
                    
                    // Other desks' prefixes are trimmed the same way and compared
                    // case-insensitively. Each match adds an error on the prefix field.
                    if (tempPrefix.Equals(newPrefix, StringComparison.InvariantCultureIgnoreCase))
                    {
                        AddValidationError("prefix", GetMessage("uniquePrefix"));
                        valid = false;
                    }
                }
            }

            // Base errors are added to any already collected.
            if (!base.Validate())
            {
                valid = false;
            }

            // Returns true only if no local rule and no base rule failed.
            return valid;
        }

        #endregion
    }
}

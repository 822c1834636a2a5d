/*
 * Edits and deletes incident preferences for an admin group or a partner user. The shared base
 * builds the column selector from the sbo_SDIncidents_List view, maps fields between form and
 * record with defaults, validates numeric fields and applies the chosen action mode on save. Each
 * derived edit rule fills the shared context fields (ID, name, saved columns, action mode) in
 * GetDataRow, and the dialog, field mapping and save read them afterwards. The admin group rule
 * also stores assignee and category constraints, notifies the ServiceDesk component and forces an
 * Add when its reference is not stored yet. The delete rule finds a partner user's preferences
 * row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Xml;
using Hermes;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.Model.ViewDefinition;
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Data;
using Pridavex.AppFoundation.DocumentEngine;
using Pridavex.AppFoundation.Presentation;
using Pridavex.KID;
using Pridavex.Reporting.Common;
using Pridavex.ServiceDesk;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Preferences;

namespace MaintServDesk
{
    /// <summary>
    /// Base Class for Incident Preferences
    /// </summary>
    public class rChgIncidentPreferencesBase : IncidentPreferencesBase
    {
        public rChgIncidentPreferencesBase(string sRuleName) : base(sRuleName) { }
        /// <summary>
        /// Holds Add or Update as text. A derived GetDataRow chooses it from whether the loaded row
        /// has its owner key, and SaveData hands it to ActionOverride.
        /// </summary>
        protected string m_sActionMode = null;
        protected DataTable m_dtRolePreferences = null;
        /// <summary>
        /// Key and display name of the admin group or partner user being edited.
        /// TranslateFieldValue returns them directly for the ContextID and ContextName fields in
        /// either direction.
        /// </summary>
        protected string m_sContextID = null;
        protected string m_sContextName = null;
        /// <summary>
        /// Holds PREFIX_ADMINGROUP or PREFIX_PARTNERUSER, set by the derived constructor. It is
        /// combined with m_sContextName to form the PreferenceRef of a new record.
        /// </summary>
        protected string m_sRefPrefix = null;
        /// <summary>
        /// Comma-separated column names taken from the row's ColumnSelect value. When it is null or
        /// empty, the selector opens with no preselected columns.
        /// </summary>
        protected string m_sSelected = null;
        /// <summary>
        /// PreferenceRef of the loaded row. The admin group rule sets it. The partner user rule
        /// does not, so a partner user save builds the reference from the prefix and name.
        /// </summary>
        protected string m_sIncidentAdminRef = null;

        /// <summary>
        /// Creates a preference row, fills it and appends it to the table, so it is already in the
        /// table when returned. It gets a fresh ID, the current partition and header transaction
        /// IDs, status "1", flags "N" and empty colour, calculation, column and delay values. For a
        /// partner user the context ID is parsed as a decimal partnerUserFK; otherwise it is parsed
        /// as an Int32 adminGroupID, and either Parse throws on non-numeric text. PreferenceRef
        /// joins the matching prefix with the context name, and PreferenceType is set to Defaulted.
        /// </summary>
        public DataRow DefaultDataRow(DataTable dtPreferences, string sContextId, string sContextName, bool bIsPartnerUser)
        {
            DataRow dr = dtPreferences.NewRow();

            dr["ID"] = new PridavexID().dID;
            dr["PartitionId"] = this.PartitionID;
            dr["TranId"] = hermes.HermesHeader.TranID;
            dr["EffId"] = hermes.HermesHeader.EffectiveID;
            dr["Status"] = "1";
            dr["hasUserData"] = "N";
            dr["Color1"] = null;
            dr["Color2"] = null;
            dr["Color3"] = null;
            dr["incMethodFlag"] = "N";
            dr["incCalcMethod"] = null;
            dr["incCalcParam1"] = DBNull.Value;
            dr["incCalcParam2"] = DBNull.Value;
            dr["ColumnSelect"] = null;
            dr["emailSendDelay"] = DBNull.Value;
            if (bIsPartnerUser)
            {
                dr["partnerUserFK"] = decimal.Parse(sContextId);
                dr["PreferenceRef"] = ApplicationBase.CompoundRef(IncidentPreferencesBase.PREFIX_PARTNERUSER, sContextName);
            }
            else
            {
                dr["adminGroupID"] = Int32.Parse(sContextId);
                dr["PreferenceRef"] = ApplicationBase.CompoundRef(IncidentPreferencesBase.PREFIX_ADMINGROUP, sContextName);
            }

            dr["PreferenceType"] = "Defaulted";

            dtPreferences.Rows.Add(dr);

            return dr;
        }


        /// <summary>
        /// Handles Modify Dialog Rules
        /// </summary>
        protected override void ModifyControls()
        {
            SysLog.Assert(default(ServiceDeskLogs), null == m_sSelected, "Derived class must initialize m_sSelected");

            this.IncludeModel = true;

            Dictionary<string, string> columnDictionary = new Dictionary<string, string>();
            Dictionary<string, string> columnDictionary1 = new Dictionary<string, string>();

            FilterParameterHost hostParameters = new FilterParameterHost(this);

            // The incident list view, resolved for the current role, supplies the candidate
            // columns for the selector.
            ViewDocument viewdocument = ViewDocument.Create("sbo_SDIncidents_List", hostParameters, this.CurrentRoleName);

            foreach (Pridavex.Model.ViewDefinition.Field field in viewdocument.Fields)
            {

                // Colour, status and key fields are left out. Each remaining field is keyed by its
                // caption, or by its name when it has no caption, and goes to columnDictionary1 if
                // required or to columnDictionary otherwise. Dictionary.Add throws if two fields
                // in the same dictionary share that text.
                if (!(field is ColorField || field is Pridavex.Model.ViewDefinition.StatusField || field is Pridavex.Model.ViewDefinition.KeyField))
                {
                    string name = field.name;
                    string value = field.caption;
                    if (field.required == true)
                    {
                        columnDictionary1.Add(value == null ? name : value, value == null ? name : value);
                    }
                    else
                    {
                        columnDictionary.Add(value == null ? name : value, value == null ? name : value);
                    }
                }
            }



            ViewColumnSelectorField selector = (ViewColumnSelectorField)FindControlByName("column_selector_control");


            // availList receives the required columns. assignedList collects the saved selections
            // that still match an optional column.
            LIST availList = new LIST();
            LIST assignedList = new LIST();

            // Available list of the required columns in Incident Selection.
            foreach (KeyValuePair<string, string> kvp in columnDictionary1)
            {
                availList.AddItem(kvp.Key, kvp.Value);
            }


            // Marked List


            string[] marked_Field;

            // Saved entries that no longer match an optional column are dropped. For example, with
            // optional columns Priority and Status and a saved value "Priority,Owner", only
            // Priority is marked.
            if (!string.IsNullOrEmpty(m_sSelected))
            {
                marked_Field = m_sSelected.Split(',');

                foreach (string item in marked_Field)
                {

                    if (columnDictionary.ContainsValue(item))
                    {

                        assignedList.AddItem(item, item);

                    }

                }



            }



            // The offered choices are cleared and rebuilt on every call, and they come only from
            // the optional columns.
            MultiValueConstrainedStringField allowedListControl = (MultiValueConstrainedStringField)Form.FindMetaField("unnamed", "column_selector_control");
            if (allowedListControl != null)
            {
                // Clear out any field information we may already have in there
                allowedListControl.FieldValidValue.Clear();
                foreach (KeyValuePair<string, string> kvp in columnDictionary)
                {
                    FieldValidValue fieldValidValue = new FieldValidValue();
                    fieldValidValue.name = kvp.Key;
                    fieldValidValue.value = kvp.Value;
                    allowedListControl.FieldValidValue.Add(fieldValidValue);
                }
            }

            var firstRecord = RootDataObject.DataRecord[0];
            // The marked values replace whatever the data field held, so the control opens showing
            // the saved selection.
            DataField userMarkedColumnSelect = (DataField)Form.FindDataField("column_selector_control");
            if (userMarkedColumnSelect != null)
            {
                userMarkedColumnSelect.FieldValue.Clear();
                foreach (Item item in assignedList)
                {
                    FieldValue fieldValue = new FieldValue();
                    fieldValue.value = item.Value;
                    fieldValue.enabled = true;
                    userMarkedColumnSelect.FieldValue.Add(fieldValue);
                }
            }




        }
        /// <summary>
        /// Maps fields between the form and the record. ContextID and ContextName are answered from
        /// the values set in GetDataRow, whatever the direction. Coming from the control,
        /// PreferenceRef reuses the stored reference or, for a new record, builds one from the
        /// prefix and context name. The column selector is joined with commas and falls back to
        /// "ID,Summary" when nothing is chosen. Going to the control, missing values get defaults:
        /// DateLastModified for the date range, 1 and 3 for the tier fields, 5 for the email delay
        /// and white for date colour pickers.
        /// </summary>
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {

            if (fieldName.Equals("ContextID", StringComparison.InvariantCultureIgnoreCase))
                return m_sContextID;
            if (fieldName.Equals("ContextName", StringComparison.InvariantCultureIgnoreCase))
                return m_sContextName;


            if (fromControl)
            {
                if (fieldName.Equals("PreferenceRef", StringComparison.InvariantCultureIgnoreCase))
                {
                    // New record:  Treat like a complete tuple
                    if (String.IsNullOrEmpty(m_sIncidentAdminRef))
                        return ApplicationBase.CompoundRef(m_sRefPrefix, m_sContextName);
                    else
                        return m_sIncidentAdminRef;
                }
                else if (fieldName.Equals("date_range_combobox"))
                {
                    return GetValueFromUpdatedFieldCollection("date_range_combobox");
                }

                else if (fieldName.Equals("column_selector_control", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Get the values
                    string[] strValues = GetDataValues("column_selector_control");

                    if (strValues.Length > 0)
                    {
                        // For example, choosing Summary and Priority is saved as
                        // "Summary,Priority".
                        return string.Join(",", strValues);
                    }

                    else
                    {
                        return "ID,Summary";
                    }
                }

                else
                {
                    return base.TranslateFieldValue(fieldName, fromControl, value);
                }
            }
            else
            {
                if (fieldName.Equals("date_range_combobox", StringComparison.InvariantCultureIgnoreCase) && String.IsNullOrEmpty(value as string))
                    return "DateLastModified";
                else if (fieldName.Equals("tier1_date_string", StringComparison.InvariantCultureIgnoreCase) && value == null)
                    return 1;
                else if (fieldName.Equals("tier2_date_string", StringComparison.InvariantCultureIgnoreCase) && value == null)
                    return 3;
                else if (fieldName.Equals("EmailSendDelay", StringComparison.InvariantCultureIgnoreCase) && value == null)
                    return 5;
                else if (fieldName.StartsWith("date_color_picker_control_", StringComparison.InvariantCultureIgnoreCase) && value == null)
                    return "#FFFFFF";
                else
                    return base.TranslateFieldValue(fieldName, fromControl, value);
            }
        }
        /// <summary>
        /// Logs the change under the context name. It then sets ActionOverride from m_sActionMode
        /// before the base save, so the record is written as the Add or Update that GetDataRow
        /// chose.
        /// </summary>
        protected override int SaveData()
        {
            LogAdminAction(GetMessage("changeSaved", m_sContextName));
            ActionOverride = m_sActionMode;
            return base.SaveData();
        }

        /// <summary>
        /// Runs the base checks, then requires the email delay, refresh interval and both tier
        /// values to be zero or more when they are filled in; empty values pass. Each failing field
        /// gets its own error, so all of them are reported together, and "-1" fails while "0"
        /// passes. int.Parse throws on text that is not a whole number, such as "2.5", rather than
        /// adding an error.
        /// </summary>
        protected override bool Validate()
        {
            bool valid = base.Validate();

            string emailSendDelay = GetValueFromUpdatedFieldCollection("EmailSendDelay");
            if (!string.IsNullOrEmpty(emailSendDelay))
            {
                int delayVal = int.Parse(emailSendDelay);
                if (delayVal < 0)
                {
                    AddValidationError("EmailSendDelay", GetMessage("PositiveValueRequired"));
                    valid = false;
                }
            }

            string refreshInterval = GetValueFromUpdatedFieldCollection("refreshInterval");
            if (!string.IsNullOrEmpty(refreshInterval))
            {
                int refreshIntervalVal = int.Parse(refreshInterval);
                if (refreshIntervalVal < 0)
                {
                    AddValidationError("refreshInterval", GetMessage("PositiveValueRequired"));
                    valid = false;
                }
            }

            string tier2Date = GetValueFromUpdatedFieldCollection("tier2_date_string");
            if (!string.IsNullOrEmpty(tier2Date))
            {
                int tier2 = int.Parse(tier2Date);
                if (tier2 < 0)
                {
                    AddValidationError("tier2_date_string", GetMessage("PositiveValueRequired"));
                    valid = false;
                }
            }

            string tier1Date = GetValueFromUpdatedFieldCollection("tier1_date_string");
            if (!string.IsNullOrEmpty(tier1Date))
            {
                int tier1 = int.Parse(tier1Date);
                if (tier1 < 0)
                {
                    AddValidationError("tier1_date_string", GetMessage("PositiveValueRequired"));
                    valid = false;
                }
            }


            return valid;
        }
    }

    /// <summary>
    /// Edit rule for an admin group's incident preferences. It also keeps the group's assignee and
    /// category constraints through PreferencesDataProvider.
    /// </summary>
    public class rChgIncidentPreferenceAdminGroup : rChgIncidentPreferencesBase
    {
        /// <summary>
        /// Sets the reference prefix to AdminGroup, which new references are built from.
        /// </summary>
        public rChgIncidentPreferenceAdminGroup() : base("rChgIncidentPreferenceAdminGroup.xml") { m_sRefPrefix = rChgIncidentPreferencesBase.PREFIX_ADMINGROUP; }

        /// <summary>
        /// Both constraint checkboxes are read from PreferencesDataProvider for the current context
        /// ID. Each shows "1" when its flag is set and "0" otherwise. A context ID that is missing
        /// or not numeric leaves ContextID at 0 for the lookup.
        /// </summary>
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            if (fieldName == "constrainedStringAssignee")
            {
                decimal ContextID = 0;
                decimal.TryParse(m_sContextID, out ContextID);
                bool AssigneeIsConstrained = false;
                bool CategryIsConstrained = false;
                PreferencesDataProvider.GetColumnConstrainedStringField(ContextID, out AssigneeIsConstrained, out CategryIsConstrained);
                if (AssigneeIsConstrained == false)
                    return "0";
                else
                    return "1";
            }
            else if (fieldName == "constrainedStringCategory")
            {
                decimal ContextID = 0;
                decimal.TryParse(m_sContextID, out ContextID);
                bool AssigneeIsConstrained = false;
                bool CategryIsConstrained = false;
                PreferencesDataProvider.GetColumnConstrainedStringField(ContextID, out AssigneeIsConstrained, out CategryIsConstrained);
                if (CategryIsConstrained == false)
                    return "0";
                else
                    return "1";
            }
            else

                return base.TranslateFieldValue(fieldName, fromControl, value);
        }

        /// <summary>
        /// Saves the preference record first. Then, only for a positive numeric context ID, it
        /// writes the two checkboxes as one comma list: both checked gives "assignee,category",
        /// only category gives "category", and neither gives an empty string. After that it sends a
        /// one-way HandleContextScreens message whether or not the constraints were written, and
        /// returns the base save result.
        /// </summary>
        protected override int SaveData()
        {

            int i = base.SaveData();

            decimal ContextID = 0;
            decimal.TryParse(m_sContextID, out ContextID);

            if (ContextID > 0)
            {

                string _constrainedStringAssignee = GetValueFromUpdatedFieldCollection("constrainedStringAssignee");
                string _constrainedStringCategory = GetValueFromUpdatedFieldCollection("constrainedStringCategory");

                string _Combined_Constraints = "";

                if (_constrainedStringAssignee == "1")
                    _Combined_Constraints = "assignee";

                if (_constrainedStringCategory == "1")
                {
                    if (!string.IsNullOrEmpty(_Combined_Constraints))
                        _Combined_Constraints = _Combined_Constraints + ",category";
                    else
                        _Combined_Constraints = "category";
                }

                PreferencesDataProvider.UpdateColumnConstrainedField(ContextID, _Combined_Constraints);

            }


            // The message joins partition, -1 and context ID with pipes; partition 7 and context
            // "42" give "7|-1|42".
            string messageData = string.Format("{0}|{1}|{2}", PartitionID, -1, m_sContextID);
            SendMessageOneWay(messageData, "ServiceDesk", "ServiceDesk.Common", "HandleContextScreens");


            return i;

        }



        /// <summary>
        /// For the admin group general document, the first marked item in vbo_AdminGroups_List
        /// becomes the context name, and its preferences are loaded by that name. The first row's
        /// adminGroupId chooses Add when null and Update otherwise. Its ContextId, ColumnSelect and
        /// PreferenceRef fill the shared fields that the dialog and save read later. With no rows
        /// it chooses Add and returns null. Other documents go to the base lookup.
        /// </summary>
        public override DataRow GetDataRow(hermes myHermes, string sContextId, string sViewName, string sDocName)
        {
            DataRow dr;
            if (sDocName.Equals("vbo_AdminGroups_General", StringComparison.InvariantCultureIgnoreCase))
            {
                m_sContextName = GetMarkedItems("vbo_AdminGroups_List")[0];
                m_dtRolePreferences = GetIncidentPreferences(null, m_sContextName);

                if (m_dtRolePreferences.Rows.Count > 0)
                {
                    dr = m_dtRolePreferences.Rows[0];
                    if (dr.IsNull("adminGroupId"))
                        m_sActionMode = TransactionModel.Add.ToString();
                    else
                        m_sActionMode = TransactionModel.Update.ToString();
                    m_sContextID = dr["ContextId"].ToString();
                    // The as cast yields null for a DBNull column, so an unset column list means
                    // no preselected columns.
                    m_sSelected = dr["ColumnSelect"] as string;
                    m_sIncidentAdminRef = dr["PreferenceRef"].ToString();
                }
                else
                {
                    m_sActionMode = TransactionModel.Add.ToString();
                    return null;
                }
            }
            else
            {
                return base.GetDataRow(myHermes, sContextId, sViewName, sDocName);
            }
            return dr;
        }

        /// <summary>
        /// Forces the primary table action to Add when no incident admin record with this reference exists yet.
        /// </summary>
        protected override int ExecuteTransaction(XmlElement transactionElement)
        {
            // Set to 1 when any stored SDIncidentAdmin reference equals the current reference by
            // case-sensitive string equality.
            int count_result = 0;
            string _ref = m_sIncidentAdminRef;


            LIST all_IncidentAdmin = Hermes.ReadDataLists.ReadDataListRefID(hermes, hermes.HermesHeader.PartitionId, "kasadmin.SDIncidentAdmin");

            foreach (Item item in all_IncidentAdmin)
            {
                if (item.Name.Equals(_ref))
                    count_result = 1;
            }

            if (count_result == 0)
            {
                // Only the first child under each InputElements node is checked. When that child
                // is PrimaryTable, its first element's existing action attribute is rewritten to
                // Add; an element without the attribute is left as it is.
                foreach (XmlNode node in transactionElement)
                {
                    if (node.Name.Equals("InputElements"))
                    {
                        if (node.FirstChild.Name.Equals("PrimaryTable"))
                        {

                            XmlNode xmlNode = node.FirstChild;

                            XmlElement xmlElement = (XmlElement)xmlNode.FirstChild;
                            if (xmlElement.HasAttribute("action"))
                                xmlElement.SetAttribute("action", "Add");
                        }
                    }

                }
            }
            // The base transaction runs in both cases, whether or not the rewrite happened.
            return base.ExecuteTransaction(transactionElement);
        }
    }

    /// <summary>
    /// Edit rule for the signed-in partner user's own incident preferences.
    /// </summary>
    public class rChgIncidentPreferencePartnerUser : rChgIncidentPreferencesBase
    {
        /// <summary>
        /// Preferences table loaded in GetDataRow; its first row is the one edited.
        /// </summary>
        protected DataTable m_dtUserPreferences = null;

        public rChgIncidentPreferencePartnerUser() : base("rChgIncidentPreferencePartnerUser.xml") { m_sRefPrefix = rChgIncidentPreferencesBase.PREFIX_PARTNERUSER; }
        /// <summary>
        /// The context ID is taken from the header's partner user ID before the document check, so
        /// it is set for any document. For the partner users general document, the signed-in user
        /// name becomes the context name, and preferences are loaded by user ID and current role
        /// name. The first row's adminId chooses Add when null and Update otherwise, and its
        /// ColumnSelect becomes the saved selection.
        /// </summary>
        public override DataRow GetDataRow(hermes myHermes, string sContextId, string sViewName, string sDocName)
        {
            //This web screen enables the user to navigate to the Preferences screen from the menu, so there is no sContextId being made available
            //by the HTML5P dialog navigation.  If on the web screen, the current PartnerUserID must be retrieved via the hermes variable.
            m_sContextID = hermes.HermesHeader.PartnerUserId;
            DataRow dr;
            if (sDocName.Equals("vbo_PartnerUsers_General", StringComparison.InvariantCultureIgnoreCase))
            {
                m_sContextName = UserName;
                m_dtUserPreferences = GetIncidentPreferences(UserID, this.CurrentRoleName);
                dr = m_dtUserPreferences.Rows[0];

                if (dr.IsNull("adminId"))
                    m_sActionMode = TransactionModel.Add.ToString();
                else
                    m_sActionMode = TransactionModel.Update.ToString();
                m_sSelected = dr["ColumnSelect"] as string;
            }
            else
            {
                return base.GetDataRow(myHermes, sContextId, sViewName, sDocName);
            }
            return dr;
        }

        //The following code will force the web screen to reload after submitting the panle.  If this screen is launched from the apps it has no effect, the screen
        //will simply do the same thing it always did -- close.  
        public override Response GenerateCompleteResponse(Request _Request)
        {
            Response genCompleteResponse = base.GenerateCompleteResponse(_Request);
            genCompleteResponse.reloadCurrentScreen = true;
            // The Specified flag is set together with reloadCurrentScreen so the response carries
            // the value as present.
            genCompleteResponse.reloadCurrentScreenSpecified = true;
            return genCompleteResponse;
        }
    }

    /// <summary>
    /// Windowless rule that finds a partner user's preference row for deletion.
    /// </summary>
    public class rDelIncidentPreferencePartnerUser : WindowlessBase
    {
        public rDelIncidentPreferencePartnerUser() : base("rDelIncidentPreferencePartnerUser.xml") { }
        protected string m_sContextID = null;
        protected string m_sContextName = null;

        /// <summary>
        /// Builds the partner user preference reference from the User prefix and the first marked
        /// item in vbo_PartnerUsers_General.
        /// </summary>
        public string CreateRef()
        {
            return ApplicationBase.CompoundRef(IncidentPreferencesBase.PREFIX_PARTNERUSER, GetMarkedItems("vbo_PartnerUsers_General")[0]);
        }

        /// <summary>
        /// For the partner users general document, it stores the header's partner user ID and the
        /// first marked name. It then returns the first preference row loaded by user ID with no
        /// admin group, or null when none exists. decimal.Parse throws if the header ID is not
        /// numeric. Other documents use the base lookup.
        /// </summary>
        public override DataRow GetDataRow(hermes myHermes, string sContextId, string sViewName, string sDocName)
        {
            if (sDocName.Equals("vbo_PartnerUsers_General", StringComparison.InvariantCultureIgnoreCase))
            {
                m_sContextID = hermes.HermesHeader.PartnerUserId;
                m_sContextName = GetMarkedItems("vbo_PartnerUsers_General")[0];
                decimal dID = decimal.Parse(m_sContextID);

                DataTable dtUserPreferences = IncidentPreferences.GetIncidentPreferences(this, UserID, null);
                if (dtUserPreferences.Rows.Count > 0)
                {
                    return dtUserPreferences.Rows[0];
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return base.GetDataRow(myHermes, sContextId, sViewName, sDocName);
            }
        }
        //The following code will force the web screen to reload after submitting the panle.  If this screen is launched from the apps it has no effect, the screen
        //will simply do the same thing it always did -- close.  
        public override Response GenerateCompleteResponse(Request _Request)
        {
            Response genCompleteResponse = base.GenerateCompleteResponse(_Request);
            genCompleteResponse.reloadCurrentScreen = true;
            genCompleteResponse.reloadCurrentScreenSpecified = true;
            return genCompleteResponse;
        }
    }
}

/*
 * Drives the Change Admin Group form, which edits one admin group's field permissions on one
 * service desk. On non-navigate requests Initialize reads the marked group and desk, resolves the
 * group ID from the admin-group name list and the desk ID by name, and loads the permission items.
 * The list, translation, permission and template overrides all read those fields, so Initialize
 * has to run before any of them. FillTemplateDataTable turns each permission item into an insert
 * or update row. TranslateFieldValue fills form fields from the stored SDRolePermission row or
 * from posted values. GenerateCompleteResponse sends a one-way message carrying partition, desk
 * and group before the base builds the response.
 */
using System;
using Pridavex.Model.Interaction;
using Hermes;
using Pridavex.Model.ServiceDesk;
using Pridavex.Application;
using System.Data;

using ServiceDesk.Common.DataAccess;
using ServiceDesk.Common.DataAccess.Desks;

namespace MaintServDesk
{
    /// <summary>
    /// This performs all of the logic for the Change Admin Group form.
    /// </summary>
    public class rChangeAdminGroup : AdminGroupBase
    {
        /// <summary>
        /// Permission items for the marked group and desk. Initialize sets this only when a desk is
        /// marked; otherwise it stays null, and GetFieldPermissionList and FillTemplateDataTable
        /// both read it as it is.
        /// </summary>
        PermissionItem[] permissions;
        #region Data Members
        /// <summary>
        /// Store Service Desk Name
        /// </summary>
        private string sServDeskName;

        /// <summary>
        /// Store Admin Group Name
        /// </summary>
        private string sAdminGroupName;

        /// <summary>
        /// Store Admin Group ID
        /// </summary>
        private string sAdminGroupID;

        /// <summary>
        /// Store the desk ID.
        /// </summary>
        private decimal deskId;

        #endregion

        /// <summary>
        /// Default constructor.
        /// </summary>
        public rChangeAdminGroup()
            : base("rChangeAdminGroup.xml")
        {

        }

        /// <summary>
        /// Loads the form's state from the marked list items. It returns false only when the base
        /// initialization fails, and in that case none of the fields are set.
        /// </summary>
        public override bool Initialize()
        {
            bool result = false;
            // The base initialization must succeed first. The priming below is skipped on navigate
            // requests, so such a call leaves the fields untouched.
            if (base.Initialize())
            {
                //Prime the Form with initial Data
                if (InteractionDialogRequest.commandType != KS_REQUEST_ACTION_CMD_TYPES.KS_REQUEST_ACTION_CMD_NAVIGATE)
                {
                    // Only the first marked admin group is used. Index 0 is read without a length
                    // check, so at least one group must be marked.
                    string[] servDeskGroup = GetMarkedItems("vbo_AdminGroups_List");
                    sAdminGroupName = servDeskGroup[0];

                    // The group ID is found by matching the group name against this name/ID list.
                    // The first match wins, and with no match sAdminGroupID stays null.
                    LIST lst = ReadDataLists.ReadDataListAdminGroupNameID(hermes);

                    foreach (Item item in lst)
                    {
                        if (item.Name.Equals(sAdminGroupName))
                        {
                            sAdminGroupID = item.Value; break;
                        }
                    }

                    // The desk comes from a second marked-item list. If nothing is marked there,
                    // sServDeskName, deskId and permissions keep their defaults (null, 0, null).
                    string[] assocSListArray = GetMarkedItems("vbo_AdminGroups_AssocOrgServDeskDefns");

                    if (assocSListArray.Length > 0)
                    {
                        sServDeskName = assocSListArray[0];
                        // retrieve the desk id
                        deskId = DesksDataProvider.GetDeskIdByName(base.PartitionID, sServDeskName);

                        // Permissions are read by group name and desk name, not by the IDs
                        // resolved above.
                        permissions = ReadDataListViewPermissions(sAdminGroupName, sServDeskName);
                    }

                }

                // True here means only that the base initialization succeeded, whether or not any
                // desk was marked.
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Perform special processing for list fields.
        /// </summary>
        /// <param name="fieldName">The name of the field from the .XML body</param>
        /// <returns>
        /// The object to use for the field value.
        /// </returns>
        /// <remarks>
        /// Inheritors should override this method to perform more complex processing of field values.  
        /// If not all fields are handled in a derived class, the base class functionality 
        /// should be called for unhandled fields.
        /// </remarks>
        protected override LIST ReadDataList(string fieldName, string sDataSourceName, 
            string dataSourceNameColumn, string dataSourceValueColumn, ref string currentValue)
        {
            // The editing_template list is built here rather than by the base. A default entry
            // with the value "!NULL!" comes first, followed by the templates of the desk named in
            // Initialize.
            if (fieldName.Equals("editing_template"))
            {
                LIST list = new LIST();
                list.AddItem(GetMessage("DefaultEditingTemplate"), "!NULL!");
                LIST templates = ReadDataLists.ReadDataListEditingTemplates(this, sServDeskName);
                foreach (Item collItem in templates)
                {
                    list.AddItem(collItem.Name, collItem.Value);
                }
                return list;
            }
            // Every other list field is read by the base class.
            return base.ReadDataList(fieldName, sDataSourceName, dataSourceNameColumn, dataSourceValueColumn, ref currentValue);
        }

        /// <summary>
        /// Return the access code for the service desk clock
        /// </summary>
        protected override string GetServiceDeskClockAccessCode()
        {
            // Always "0", whatever group or desk is loaded.
            return "0";
        }

        /// <summary>
        /// use the list defined in derived class to retrieve the permission 
        /// fields flags
        /// </summary>
        protected override PermissionItem[] GetFieldPermissionList()
        {
            // Returns the array loaded in Initialize, or null when no desk was marked.
            return permissions;
        }

        /// <summary>
        /// Process the operations on a table (datatable overload).
        /// </summary>
        /// <param name="templateName">The table name.</param>
        /// <param name="action">The action to be performed for the row.</param>
        /// <returns>Datatable with the specified values.</returns>
        protected override DataTable FillTemplateDataTable(string templateName, TemplateAction action)
        {
            TemplateDataTable table = new TemplateDataTable(templateName);
            // Rows are filled by index, so this column order matters: 0 REF, 1 FieldType, 2
            // AccessType, 3 CodeRef, 4 FieldOrder, 5 CustomFieldRef, 6 CustomFieldID.
            table.Columns.Add("REF", typeof(string));
            table.Columns.Add("FieldType", typeof(int));
            table.Columns.Add("AccessType", typeof(string));
            table.Columns.Add("CodeRef", typeof(string));
            table.Columns.Add("FieldOrder", typeof(int));
            table.Columns.Add("CustomFieldRef", typeof(string));
            table.Columns.Add("CustomFieldID", typeof(decimal));
            // FieldOrder numbers the rows from 1 in the order of the permission items, so three
            // items get 1, 2 and 3.
            int cnt = 1;

            TemplateDataRow myRow;

            foreach (PermissionItem permItem in permissions)
            {
                myRow = table.NewTemplateDataRow();
                // An item without a stored Ref has no permission row yet and becomes an insert. An
                // item with a Ref becomes an update keyed by that Ref.
                if (permItem.Ref == null)
                {
                    //Insert
                    if (permItem.CustomFieldRef != null)
                    {
                        // For a custom field, the new REF's last part is "cf" plus the item name;
                        // a name "urgency" gives the group ID, the desk name and "cfurgency". The
                        // custom field's ref and ID go into columns 5 and 6.
                        myRow[0] = ApplicationBase.CompoundRef(sAdminGroupID, sServDeskName, "cf" + permItem.Name);
                        myRow[5] = permItem.CustomFieldRef;
                        myRow[6] = permItem.CustomFieldID;
                    }
                    else
                    {
                        // Standard fields use the plain item name, and columns 5 and 6 stay unset.
                        myRow[0] = ApplicationBase.CompoundRef(sAdminGroupID, sServDeskName, permItem.Name);
                    }
                    
                    myRow[3] = permItem.Name;
                    myRow.Action = TemplateAction.Insert;
                }
                else
                {
                    //Update
                    myRow[0] = permItem.Ref;
                    myRow[3] = permItem.Name;
                    myRow.Action = TemplateAction.Update;
                }

                myRow[1] = permItem.FieldType;

                // The access value is read from the form field named after the item, with a "cf"
                // prefix when FieldType is 4.
                if (permItem.FieldType == 4)
                {
                    myRow[2] = this.GetValueFromUpdatedFieldCollection("cf" + permItem.Name);
                }
                else
                {
                    myRow[2] = this.GetValueFromUpdatedFieldCollection(permItem.Name);
                }

                myRow[4] = cnt;

                table.Rows.Add(myRow);

                cnt++;
            }

            return table;
        }

        /// <summary>
        /// Generates the complete response.
        /// </summary>
        /// <param name="_Request">The request.</param>
        /// <returns>The response for a complete (non-partial) request.</returns>
        public override Response GenerateCompleteResponse(Request _Request)
        {
            string requestMarkedObjects = _Request.MarkedObjects;
            string responseMarkedObjects = this.InteractionDialogResponse.InteractiveInterface.MarkedObjects;

            // Copies the request's marked objects onto the response before the base builds it.
            this.InteractionDialogResponse.InteractiveInterface.MarkedObjects = _Request.MarkedObjects;

            //send one-way message to prime the context screen cache
            //Partition | Desk | adminGroup
            string asyncMessage = string.Format("{0}|{1}|{2}", PartitionID, deskId, sAdminGroupID);
            // The message has the form partition|desk|group, for example "1|42|7". deskId is 0
            // when no desk was marked, and the group part is empty when no group ID was found.
            base.SendMessageOneWay(asyncMessage, "ServiceDesk", "ServiceDesk.Common", "HandleContextScreens");

            return base.GenerateCompleteResponse(_Request);
        }

        /// <summary>
        /// Translate field values.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="value">The value.</param>
        /// <returns>The converted field value.</returns>
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            // Each branch assigns result, except the two editing-template branches, which return
            // XmlNullValue directly when no value exists.
            object result = null;

            if (fieldName == "admin_group_name")
            {
                // This value and the two below come straight from the fields set in Initialize.
                result = sAdminGroupName;
            }
            else if (fieldName == "serv_desk_ref")
            {
                result = sServDeskName;
            }
            else if (fieldName == "admin_group_id")
            {
                result = sAdminGroupID;
            }
            else if (fieldName == "permission_ref")
            {
                // Looks up the desk ID by desk name and partition, then reads the role-permission
                // ref for that group and desk. The parameters for both queries are added to the
                // shared ADODataManager.
                ADODataManager.AddParameter("@ServDesk", SqlDbType.NVarChar, ParameterDirection.Input, 100, sServDeskName);
                ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                string sServDeskID = ADODataManager.ExecuteScalar("SELECT id FROM kasadmin.orgServDeskDefn WHERE ref=@ServDesk AND PartitionID=@PartitionID", CommandType.Text).ToString();
                ADODataManager.AddParameter("@AdminGroupID", SqlDbType.Int, ParameterDirection.Input, 0, sAdminGroupID);
                ADODataManager.AddParameter("@OrgServDeskDefnFK", SqlDbType.Decimal, ParameterDirection.Input, 0, sServDeskID);
                ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                string sServDeskRef = (string)ADODataManager.ExecuteScalar("SELECT ref FROM kasadmin.SDRolePermission WHERE adminGroupId=@AdminGroupID AND orgServDeskDefnFK=@OrgServDeskDefnFK AND PartitionID=@PartitionID", CommandType.Text);

                result = sServDeskRef;
            }
            else if (fieldName.Equals("editing_template"))
            {
                // Clears earlier parameters before adding this query's own.
                ADODataManager.ClearParameterCache();
                ADODataManager.AddParameter("@ServDesk", SqlDbType.NVarChar, ParameterDirection.Input, 100, sServDeskName);
                ADODataManager.AddParameter("@AdminGroupID", SqlDbType.Int, ParameterDirection.Input, 0, sAdminGroupID);
                ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                // Joins to the desk table so the desk can be matched by name. A null or DBNull
                // result means no template is stored, and the field is sent as XmlNullValue.
                object editingTemplate = ADODataManager.ExecuteScalar("SELECT SDRolePermission.editingTemplate FROM kasadmin.SDRolePermission INNER JOIN kasadmin.orgServDeskDefn on SDRolePermission.orgServDeskDefnFK=orgServDeskDefn.id WHERE adminGroupId=@AdminGroupID AND orgServDeskDefn.ref=@ServDesk AND orgServDeskDefn.PartitionID=@PartitionID", CommandType.Text);
                if (editingTemplate != null && editingTemplate != DBNull.Value)
                {
                    result = editingTemplate.ToString();
                }
                else
                {
                    return Hermes.Util.XmlNullValue;
                }
            }
            else if (fieldName.Equals("editing_template_save"))
            {
                // Saves the value chosen in the editing_template field. Picking the default entry
                // yields the string "!NULL!", and an empty value becomes XmlNullValue.
                if (!string.IsNullOrEmpty(GetValueFromUpdatedFieldCollection("editing_template")))
                {
                    result = GetValueFromUpdatedFieldCollection("editing_template");
                }
                else
                {
                    return Hermes.Util.XmlNullValue;
                }
            }

            else if (fieldName.Equals("workOrdersFlag"))
            {
                // This flag and the three after it follow one pattern. When isStart is set, the
                // value is read from the stored role-permission row; otherwise it comes from the
                // posted field. A missing row or an empty posted value gives "N".
                if (isStart)
                {
                    ADODataManager.AddParameter("@ServDesk", SqlDbType.NVarChar, ParameterDirection.Input, 100, sServDeskName);
                    ADODataManager.AddParameter("@AdminGroupID", SqlDbType.Int, ParameterDirection.Input, 0, sAdminGroupID);
                    ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                    object workOrdersFlag =ADODataManager.ExecuteScalar("SELECT SDRolePermission.workOrdersFlag FROM kasadmin.SDRolePermission INNER JOIN kasadmin.orgServDeskDefn on SDRolePermission.orgServDeskDefnFK=orgServDeskDefn.id WHERE adminGroupId=@AdminGroupID AND orgServDeskDefn.ref=@ServDesk AND orgServDeskDefn.PartitionID=@PartitionID", CommandType.Text);
                    // Only a missing row (null) falls back to "N"; a DBNull column converts to an
                    // empty string.
                    if (workOrdersFlag != null)
                    {
                        result = workOrdersFlag.ToString();
                    }
                    else
                    {
                        result = "N";
                    }
                }
                else
                {
                    // On later passes the posted value is kept, so the user's edit is not
                    // overwritten by the stored flag.
                    result = GetValueFromUpdatedFieldCollection("workOrdersFlag");
                    if (string.IsNullOrEmpty(result.ToString()))
                    {
                        result = "N";
                    }
                }
            }
            else if (fieldName.Equals("sessionTimersFlag"))
            {
                if (isStart)
                {
                    ADODataManager.AddParameter("@ServDesk", SqlDbType.NVarChar, ParameterDirection.Input, 100, sServDeskName);
                    ADODataManager.AddParameter("@AdminGroupID", SqlDbType.Int, ParameterDirection.Input, 0, sAdminGroupID);
                    ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                    object sessionTimersFlag = ADODataManager.ExecuteScalar("SELECT SDRolePermission.sessionTimersFlag FROM kasadmin.SDRolePermission INNER JOIN kasadmin.orgServDeskDefn on SDRolePermission.orgServDeskDefnFK=orgServDeskDefn.id WHERE adminGroupId=@AdminGroupID AND orgServDeskDefn.ref=@ServDesk AND orgServDeskDefn.PartitionID=@PartitionID", CommandType.Text);
                    if (sessionTimersFlag != null)
                    {
                        result = sessionTimersFlag.ToString();
                    }
                    else
                    {
                        result = "N";
                    }
                }
                else
                {
                    result = GetValueFromUpdatedFieldCollection("sessionTimersFlag");
                    if (string.IsNullOrEmpty(result.ToString()))
                    {
                        result = "N";
                    }
                }
            }
            else if (fieldName.Equals("tasksFlag"))
            {
                if (isStart)
                {
                    ADODataManager.AddParameter("@ServDesk", SqlDbType.NVarChar, ParameterDirection.Input, 100, sServDeskName);
                    ADODataManager.AddParameter("@AdminGroupID", SqlDbType.Int, ParameterDirection.Input, 0, sAdminGroupID);
                    ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                    object tasksFlag = ADODataManager.ExecuteScalar("SELECT SDRolePermission.tasksFlag FROM kasadmin.SDRolePermission INNER JOIN kasadmin.orgServDeskDefn on SDRolePermission.orgServDeskDefnFK=orgServDeskDefn.id WHERE adminGroupId=@AdminGroupID AND orgServDeskDefn.ref=@ServDesk AND orgServDeskDefn.PartitionID=@PartitionID", CommandType.Text);
                    if (tasksFlag != null)
                    {
                        result = tasksFlag.ToString();
                    }
                    else
                    {
                        result = "N";
                    }
                }
                else
                {
                    result = GetValueFromUpdatedFieldCollection("tasksFlag");
                    if (string.IsNullOrEmpty(result.ToString()))
                    {
                        result = "N";
                    }
                }
            }
            else if (fieldName.Equals("noteDeleteFlag"))
            {
                if (isStart)
                {
                    ADODataManager.AddParameter("@ServDesk", SqlDbType.NVarChar, ParameterDirection.Input, 100, sServDeskName);
                    ADODataManager.AddParameter("@AdminGroupID", SqlDbType.Int, ParameterDirection.Input, 0, sAdminGroupID);
                    ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                    object noteDeleteFlag = ADODataManager.ExecuteScalar("SELECT SDRolePermission.noteDeleteFlag FROM kasadmin.SDRolePermission INNER JOIN kasadmin.orgServDeskDefn on SDRolePermission.orgServDeskDefnFK=orgServDeskDefn.id WHERE adminGroupId=@AdminGroupID AND orgServDeskDefn.ref=@ServDesk AND orgServDeskDefn.PartitionID=@PartitionID", CommandType.Text);
                    if (noteDeleteFlag != null)
                    {
                        result = noteDeleteFlag.ToString();
                    }
                    else
                    {
                        result = "N";
                    }
                }
                else
                {
                    result = GetValueFromUpdatedFieldCollection("noteDeleteFlag");
                    if (string.IsNullOrEmpty(result.ToString()))
                    {
                        result = "N";
                    }
                }
            }
            else
            {
                // Fields not named above fall back to the base translation.
                result = base.TranslateFieldValue(fieldName, fromControl, value);
            }

            return result;
        }
    }
}

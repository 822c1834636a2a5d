using System;
using System.Data;

using Pridavex.Application;
using Pridavex.Model.Interaction;

namespace MaintServDesk
{    
    /// <summary>
    /// Dialog that assigns the marked role to a service desk that does not have it yet. It builds
    /// per-field permissions for the chosen desk and announces the new pairing after saving.
    /// </summary>
    public class rAssignAdminGroup : AdminGroupBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public rAssignAdminGroup() : base("rAssignAdminGroup.xml")
        {  
        }

        /// <summary>
        /// Initializes the class instance with the information from an <see cref="InteractionDialogRequest"/> instance.
        /// </summary>
        /// <returns>
        /// <b>True</b> if this instance was successfully initialized with the values from the <paramref name="_InteractionRequest"/>, or <b>False</b> if not.
        /// </returns>
        public override bool Initialize()
        {
            if(!base.Initialize())
                return false;

            // Need to reset the admin group names to include the Service Desk
            // reference.
            if(base.InteractionDialogRequest.commandType!=KS_REQUEST_ACTION_CMD_TYPES.KS_RQC_GETDLG)
            {
                // The role permission list for this partition is loaded before the marked role row
                // is read.
                Hermes.ReadDataLists.ReadDataListRolePermissionServDesk(this.hermes, "kasadmin.SDRolePermission", base.PartitionID);

                DataRow rowRole = GetDataRow(hermes, "adminGroup", "kasadmin.vbo_AdminGroups_List", "vbo_AdminGroups_List");
                m_sAdminGroupName = ApplicationDataHelper.SafeParse(rowRole["adminGroupName"], string.Empty);
                // The role id defaults to 0 when the column is null or cannot be parsed.
                m_iAdminGroupID = ApplicationDataHelper.SafeParse(rowRole["adminGroupId"], 0);
            }

            return true;
        }

        /// <summary>
        /// Gets a list of field permissions that should be written to the database or returns a null value if there are no permissions.
        /// </summary>
        /// <returns>A <see cref="PermissionItem"/> array or a null reference (Nothing in Visual Basic) if there are no permissions.</returns>
        protected override PermissionItem[] GetFieldPermissionList()
        {
            return m_Permissions; 
        }

        /// <summary>
        /// Provides something meaningful for the back end to use when asking the ServDefn for the clock access code
        /// </summary>
        /// <returns>The is the ServDefn's ID as a string</returns>
        protected override string GetServiceDeskClockAccessCode()
        {
            // This re-reads the posted desk, so the code matches the current selection. An empty
            // selection parses to 0.
            m_dServiceDeskId = ApplicationDataHelper.SafeParse(GetValueFromUpdatedFieldCollection("serv_desk_ref"), (decimal)0);
            return GetServiceDeskClockAccessCodeFromServDesk(m_dServiceDeskId);
        }

        /// <summary>
        /// Read the datalist for "Choose a service desk"
        /// </summary>
        /// <returns>The datalist for "Choose a service desk"</returns>
        private LIST UnnassignedDesks()
        {
            m_listUnassignedDesks = new LIST();

            ADODataManager.ClearParameterCache();
            ADODataManager.AddParameter("@PartitionId", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
            ADODataManager.AddParameter("@AdminGroupId", SqlDbType.Int, ParameterDirection.Input, 13, m_iAdminGroupID);
            ADODataManager.AddParameter("@SessionId", SqlDbType.Decimal, ParameterDirection.Input, 26, SessionID);
            ADODataManager.AddParameter("@ScopeId", SqlDbType.Decimal, ParameterDirection.Input, 26, CurrentScopeID);

            // This lists desks that the session's scope can access and that the role does not have
            // yet, sorted by ref.
            DataTable dataTable = ADODataManager.ExecuteDataSet("SELECT PartitionId, REF, ID, org_serv_desk_desc FROM kasadmin.vbo_OrgServDeskDefns_List as PartitionDesks" +
                "\tWHERE PartitionId=@PartitionId AND dbo.fn_ScopeCanAccessSD(@SessionId, @ScopeId, REF, PartitionId)=1 AND ID NOT IN" +
                    "\t\t(SELECT ID FROM kasadmin.vbo_AdminGroups_AssocOrgServDeskDefns as AssignedDesks" +
                    "\t\tWHERE PartitionId=@PartitionId AND adminGroupID=@AdminGroupId)" +
                "ORDER BY REF ASC",
                CommandType.Text).Tables[0];

            if(dataTable.Rows.Count>0)
            {
                // The empty value prompt is added only when desks exist, so Count 0 still means
                // there is nothing to assign.
                m_listUnassignedDesks.AddItem(base.GetMessage("SelectServiceDesk"), "");

                foreach(DataRow deskRow in dataTable.Rows)
                {
                    string sStaffName = ApplicationDataHelper.SafeParse(deskRow["REF"], string.Empty);
                    decimal sStaffId = ApplicationDataHelper.SafeParse(deskRow["ID"], (decimal)0);

                    // The item value is the desk id as text. Its name is the ref that
                    // TranslateFieldValue maps back.
                    m_listUnassignedDesks.AddItem(sStaffName, sStaffId.ToString());
                }
            }
            return m_listUnassignedDesks;
        }

        /// <summary>
        /// Saves data using the FormDatManager instance.
        /// </summary>
        /// <returns>The RowsAffected, usually the one row representing this admin group.</returns>
        protected override int SaveData()
        {
            // The message is sent only after the base save returns. It is formatted as
            // partition|desk id|role id, for example "3|12|7".
            int Result = base.SaveData();

            // Add a message to indicate that new contexts must be handled
            string TextMessage = string.Format("{0}|{1}|{2}",
                this.PartitionID,
                m_dServiceDeskId,
                m_iAdminGroupID);

            base.SendMessageOneWay(TextMessage, "ServiceDesk", "ServiceDesk.Common", "HandleContextScreens");

            return Result;
        }

        protected override bool Validate()
        {
            String sSelectedServiceDeskId = this.GetValueFromUpdatedFieldCollection("serv_desk_ref");

            // An empty desk selection stops validation here with a single error on the field.
            if (string.IsNullOrEmpty(sSelectedServiceDeskId))
            {
                AddValidationError("serv_desk_ref", GetMessage("selectServDesk"));
                return false;
            }
            else
            {
                return base.Validate();
            }
        }

        /// <summary>
        /// Loads a list intended for a combo box or check list box.
        /// </summary>
        /// <param name="fieldName">The name of a field in a form that requires a data list.</param>
        /// <param name="sDataSourceName">The Datasource element in the DialogDefn.xml file. </param>
        /// <param name="dataSourceNameColumn">The column of data to use to as the display name of the items in the list.</param>
        /// <param name="dataSourceValueColumn">The column of data to use the value of the items in the list.</param>
        /// <param name="currentValue">How to set the selected item in a combo box or the checked items in a check list box.</param>
        /// <returns>An instance of LIST.</returns>
        protected override LIST ReadDataList(string fieldName, string sDataSourceName, string dataSourceNameColumn, string dataSourceValueColumn, ref string currentValue)
        {
            if(fieldName == "serv_desk_ref")
            {
                // Reading the desk list also rebuilds permissions for the currently posted desk.
                // That desk is 0 until one is chosen.
                m_dServiceDeskId = ApplicationDataHelper.SafeParse(GetValueFromUpdatedFieldCollection("serv_desk_ref"), (decimal)0);
                m_Permissions = CreatePermissions(this.m_dServiceDeskId, m_iAdminGroupID.ToString());

                return UnnassignedDesks();
            }
            else if(fieldName.Equals("editing_template"))
            {
                LIST roles = new LIST();
                roles.AddItem(base.GetMessage("DefaultEditingTemplate"), "");

                LIST templates = Hermes.ReadDataLists.ReadDataListEditingTemplates(this, this.m_dServiceDeskId);

                foreach(Item roleTemplate in templates)
                    roles.AddItem(roleTemplate.Name, roleTemplate.Value);

                return roles;
            }
            else
            {
                // Other fields get no list here, and the base reader is not called.
                return null;
            }
        }

        /// <summary>
        /// Controls the button after reading the fields from the database.
        /// </summary>
        /// <remarks>
        /// This method disables the Save action if there are no service desks without permission assigned or no service desk is selected.
        /// </remarks>
        protected override void ModifyControls()
        {
            base.ModifyControls();
            if(m_listUnassignedDesks==null||m_listUnassignedDesks.Count<1)
                base.AddMessage(KS_MESSAGE_TYPES.KS_M_MORE_INF, base.GetMessage("serviceDesks"));

            // Save is enabled only when desks are available and a desk was already chosen in the
            // original values.
            if (m_listUnassignedDesks == null || 
                m_listUnassignedDesks.Count < 1 || 
                string.IsNullOrEmpty(base.GetValueFromOriginalFieldCollection("serv_desk_ref")))
            {
                Controller control = ((FormManager)base.Form).FindActionByName("Save");
                control.enabled = false;
            }
        }

        /// <summary>
        /// Evaluates the action command string to determine what action needs to be take.
        /// </summary>
        /// <param name="actionCommand">The action command string.</param>
        /// <returns><b>True</b> when a more complete response needs to be sent, <b>False</b> when the response is complete.</returns>
        protected override bool OnActionCommand(String actionCommand)
        {
            // These two actions change which fields apply, so permissions are rebuilt for the
            // selected desk before the base handles the action.
            if(actionCommand.Equals("WorkOrderControl")||
               actionCommand.Equals("ResourceTypeControl"))
            {
                // Read all the data infos
                m_dServiceDeskId = ApplicationDataHelper.SafeParse(GetValueFromUpdatedFieldCollection("serv_desk_ref"), (decimal)0);
                m_Permissions = CreatePermissions(this.m_dServiceDeskId, m_iAdminGroupID.ToString());
            }

            return base.OnActionCommand(actionCommand);
        }

        /// <summary>
        /// Fills the DataTable with field permissions for a given service desk.
        /// </summary>
        /// <param name="templateName">The FDM template name, the name to mark the DataTable with.</param>
        /// <param name="action">The action of the template, either <see cref="TemplateAction.Create"/> or <see cref="TemplateAction.Update"/>.</param>
        /// <returns>A FDM  DataTable with field permissions for a given service desk.</returns>
        protected override DataTable FillTemplateDataTable(string templateName, TemplateAction action)
        {
            DataTable templateData = new DataTable(templateName);
            templateData.Columns.Add("REF", typeof(string));
            templateData.Columns.Add("FieldType", typeof(int));
            templateData.Columns.Add("AccessType", typeof(string));
            templateData.Columns.Add("CodeRef", typeof(string));
            templateData.Columns.Add("FieldOrder", typeof(int));
            templateData.Columns.Add("SDAddFieldFK", typeof(string));

            Int32 iOrder = 1;
            string sPermissionRef;

            // The loop assumes m_Permissions was set by ReadDataList or OnActionCommand. If it is
            // null, foreach throws.
            foreach(PermissionItem permission in m_Permissions)
            {
                if(permission.FieldType==4)
                {
                    // Custom field refs are always rebuilt from the role id, the posted desk id
                    // and "cf" + Name.
                    sPermissionRef = ApplicationBase.CompoundRef(m_iAdminGroupID.ToString(), GetValueFromUpdatedFieldCollection("serv_desk_ref"), "cf"+permission.Name);
                }
                else
                {
                    sPermissionRef = permission.Ref;
                }
                // Standard fields without a stored Ref get a new ref of role id, desk id and name.
                if(sPermissionRef==null)
                {
                    sPermissionRef = ApplicationBase.CompoundRef(m_iAdminGroupID.ToString(), GetValueFromUpdatedFieldCollection("serv_desk_ref"), permission.Name);
                }
                if(permission.FieldType==4)
                {
                    templateData.Rows.Add(new object[]{
                        sPermissionRef, permission.FieldType,
                        this.GetValueFromUpdatedFieldCollection("cf"+permission.Name), permission.Name, iOrder, permission.CustomFieldID});
                }
                else
                {
                    templateData.Rows.Add(new object[]{
                        sPermissionRef, permission.FieldType,
                        this.GetValueFromUpdatedFieldCollection(permission.Name), permission.Name, iOrder, String.Empty});
                }
                iOrder++;
            }

            return templateData;
        }

        /// <summary>
        /// Translates a value from the user interface field to the desired persisted value.
        /// </summary>
        /// <param name="fieldName">The field name that the value belongs to.</param>
        /// <param name="fromControl">True when translating values that come from the user interface.</param>
        /// <param name="value">A data type that contains a value from the user interface in it.</param>
        /// <returns>A data type that contains the value to use to persist.</returns>
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            object translated = null;
            if(fieldName=="admin_group_name")
            {
                translated = m_sAdminGroupName;
            }
            else if(fieldName=="admin_group_id")
            {
                translated = m_iAdminGroupID.ToString();
            }
            else if (fromControl && fieldName == "serv_desk_ref")
            {
                // The posted desk id is mapped back to the desk ref shown in the list. This relies
                // on m_listUnassignedDesks having been filled in this request, and it yields null
                // if there is no match.
                string selValue = this.GetValueFromUpdatedFieldCollection("serv_desk_ref");
                foreach(Item item in m_listUnassignedDesks)
                {
                    if(item.Value.Equals(selValue))
                    {
                        translated = item.Name;
                        break;
                    }
                }
            }
            else if(fieldName=="permission_ref")
            {
                string selValue = this.GetValueFromUpdatedFieldCollection("serv_desk_ref");
                foreach(Item item in m_listUnassignedDesks)
                {
                    if(item.Value.Equals(selValue))
                    {
                        // The permission ref is the role id joined with the desk ref, not the desk
                        // id.
                        translated = Pridavex.Application.ApplicationBase.CompoundRef(m_iAdminGroupID.ToString(), item.Name);
                        break;
                    }
                }
            }
            else
            {
                translated = base.TranslateFieldValue(fieldName, fromControl, value);
            }
            return translated;
        }

        /// <summary>
        /// List of the service desks not yet assigned to the admin group
        /// </summary>
        private LIST m_listUnassignedDesks;

        /// <summary>
        /// Member variable to hold a collection of assigned field permssions sent to FDM as Data DataTable
        /// </summary>
        private PermissionItem[] m_Permissions;

        /// <summary>
        /// Selected admin serv id
        /// </summary>
        private decimal m_dServiceDeskId;

        /// <summary>
        /// Selected admin group name
        /// </summary>
        private string m_sAdminGroupName;

        /// <summary>
        /// Selected admin group ID
        /// </summary>
        private int m_iAdminGroupID;
    }
}

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;

using Pridavex.Application;
using Pridavex.Model.Interaction;

namespace MaintServDesk
{  
    /// <summary>
    /// Dialog that adds a role to one service desk. It lists only the roles not yet on the desk and
    /// writes one permission row for each field that role may access on the desk.
    /// </summary>
    public class rAddAdminGroup : AdminGroupBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public rAddAdminGroup(): base("rAddAdminGroup.xml")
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
                // On any request other than the initial dialog fetch, the chosen role id is read
                // back from the submitted combo box value.
                m_sSelectedRoleId = base.GetValueFromUpdatedFieldCollection("admin_group_name");
                if(!string.IsNullOrEmpty(m_sSelectedRoleId))
                {
                    // Add SQL parameter
                    ADODataManager.ClearParameterCache();
                    ADODataManager.AddParameter("@AdminGroupID", SqlDbType.Int, ParameterDirection.Input, 26, m_sSelectedRoleId);

                    // Rows[0] assumes the id still exists. If the role was removed after the list
                    // was built, this throws rather than returning a default.
                    DataRow rowRole = ADODataManager.ExecuteDataSet("SELECT adminGroupName, adminGroupId, adminGroupType, internalCode FROM dbo.adminGroup WHERE adminGroupId=@AdminGroupID", CommandType.Text).Tables[0].Rows[0];
                    m_sAdminGroupNameAddAdminGroup = ApplicationDataHelper.SafeParse(rowRole["adminGroupName"], string.Empty);
                    m_iInternalCodeAddAdminGroup = ApplicationDataHelper.SafeParse(rowRole["internalCode"], 1);
                }
            }
            // The desk id and name are reloaded on each request, the initial fetch included,
            // because this dialog instance keeps no state between requests. They are also used
            // later to build refs and permissions.
            DataRow rowRef = this.GetDataRow(hermes, "OrgServDeskDefn", "kasadmin.vbo_OrgServDeskDefns_General", "vbo_OrgServDeskDefns_General");
            m_sServiceDeskId = (decimal)rowRef["ID"];
            m_sServiceDeskName = (string)rowRef["REF"];

            return true;
        }

        /// <summary>
        /// Controls the button after reading the fields from the database.
        /// </summary>
        /// <remarks>
        /// This method disables the Save action if there are no roles without permission assigned or no role is selected.
        /// </remarks>
        protected override void ModifyControls()
        {
            base.ModifyControls();

            // An empty list means every role in the partition is already on this desk, so the user
            // gets an informational message.
            if(m_listUnassignedRoles==null||m_listUnassignedRoles.Count<1)
                base.AddMessage(KS_MESSAGE_TYPES.KS_M_MORE_INF, base.GetMessage("adminGroups"));

            // Save stays disabled until both a role list exists and a role was already selected in
            // the original field values. A selection made in the current round trip does not count
            // yet.
            if(m_listUnassignedRoles==null||m_listUnassignedRoles.Count<1||string.IsNullOrEmpty(base.GetValueFromOriginalFieldCollection("admin_group_name")))
            {
                Controller control = ((FormManager)base.Form).FindActionByName("Save");
                control.enabled = false;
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
            if(fieldName=="admin_group_name")
            {
                // Permissions are rebuilt each time the role list is read, so a later save uses
                // the desk and role current at that point. The role id is empty on the first
                // display.
                m_Permissions = CreatePermissions(m_sServiceDeskId, m_sSelectedRoleId);
                return UnnassignedRoles();
            }
            else if(fieldName.Equals("editing_template"))
            {
                LIST roles = new LIST();
                // The empty value stands for the default editing template and is always the first
                // entry.
                roles.AddItem(base.GetMessage("DefaultEditingTemplate"), "");

                LIST templates = Hermes.ReadDataLists.ReadDataListEditingTemplates(this, m_sServiceDeskId);

                foreach(Item roleTemplate in templates)
                    roles.AddItem(roleTemplate.Name, roleTemplate.Value);

                return roles;
            }
            else
            {
                return base.ReadDataList(fieldName, sDataSourceName, dataSourceNameColumn, dataSourceValueColumn, ref currentValue);
            }
        }

        /// <summary>
        /// Gets a list of field permissions that should be written to the database or returns a null value if there are no permissions.
        /// </summary>
        /// <returns>A <see cref="PermissionItem"/> array or a null reference (Nothing in Visual Basic) if there are no permissions.</returns>
        protected override PermissionItem[] GetFieldPermissionList()
        {
            // Returns whatever the last role list load or template fill produced. This may be
            // null.
            return m_Permissions;
        }

        /// <summary>
        /// The clock access code comes from the desk chosen in Initialize.
        /// </summary>
        protected override string GetServiceDeskClockAccessCode()
        {
            return this.GetServiceDeskClockAccessCodeFromServDesk(m_sServiceDeskId);
        }

        /// <summary>
        /// Read the datalist for "Role to configure"
        /// </summary>
        /// <returns>The datalist for "Role to configure"</returns>
        private LIST UnnassignedRoles()
        {
            m_listUnassignedRoles = new LIST();

            // Add SQL parameter
            ADODataManager.ClearParameterCache();
            ADODataManager.AddParameter("@PartitionId", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
            ADODataManager.AddParameter("@ServDeskRef", SqlDbType.NVarChar, ParameterDirection.Input, 100, m_sServiceDeskName);

            // This lists partition roles that have no association with this desk. Sorting by
            // internalCode descending puts those ranks first, with names A to Z inside each rank.
            DataTable dataTable = ADODataManager.ExecuteDataSet("SELECT PartitionId, adminGroupName, adminGroupId, adminGroupType, internalCode FROM kasadmin.vbo_AdminGroups_List as PartitionRoles" +
                "\tWHERE PartitionId=@PartitionId AND adminGroupId NOT IN" +
                    "\t\t(SELECT adminGroupId FROM kasadmin.vbo_OrgServDeskDefns_AssocAdminGroups as AssignedRoles" +
                    "\t\tWHERE PartitionId=@PartitionId AND ServDeskDefnRef=@ServDeskRef)" +
                "ORDER BY internalCode DESC, adminGroupName ASC",
                CommandType.Text).Tables[0];

            // The "select a role" prompt is added only when at least one role is available. An
            // empty list therefore stays at Count 0, which ModifyControls checks.
            if(dataTable.Rows.Count>0)
            {
                m_listUnassignedRoles.AddItem(base.GetMessage("SelectRole"), "");

                foreach(DataRow roleRow in dataTable.Rows)
                {
                    string sStaffName = ApplicationDataHelper.SafeParse(roleRow["adminGroupName"], string.Empty);
                    // A null or unparsable id becomes 0, which then appears as the value "0" in
                    // the list.
                    int sStaffId = ApplicationDataHelper.SafeParse(roleRow["adminGroupId"], 0);

                    m_listUnassignedRoles.AddItem(sStaffName, sStaffId.ToString());
                }
            }
            return m_listUnassignedRoles;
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
            if(fieldName=="serv_desk_ref")
            {
                return m_sServiceDeskName;
            }
            else if(fieldName=="admin_group_id")
            {
                return this.GetValueFromUpdatedFieldCollection("admin_group_name");
            }
            else if(fieldName=="permission_ref")
            {
                // The permission ref joins the selected role id and the desk name, in that order.
                return Pridavex.Application.ApplicationBase.CompoundRef(this.GetValueFromUpdatedFieldCollection("admin_group_name"), m_sServiceDeskName);
            }
            else
            {
                return base.TranslateFieldValue(fieldName, fromControl, value);
            }
        }

        /// <summary>
        /// Fills the DataTable with field permissions for a given service desk.
        /// </summary>
        /// <param name="templateName">The FDM template name, the name to mark the DataTable with.</param>
        /// <param name="action">The action of the template, either <see cref="TemplateAction.Create"/> or <see cref="TemplateAction.Update"/>.</param>
        /// <returns>A FDM  DataTable with field permissions for a given service desk.</returns>
        protected override DataTable FillTemplateDataTable(string templateName, TemplateAction action)
        {
            // The fallback covers a save path where the role list was not read in this request.
            if(m_Permissions==null)
            {
                m_Permissions = CreatePermissions(m_sServiceDeskId, this.GetValueFromUpdatedFieldCollection("admin_group_name"));
            }

            DataTable templateData = new DataTable(templateName);
            templateData.Columns.Add("REF", typeof(string));
            templateData.Columns.Add("FieldType", typeof(int));
            templateData.Columns.Add("AccessType", typeof(string));
            templateData.Columns.Add("CodeRef", typeof(string));
            templateData.Columns.Add("FieldOrder", typeof(int));
            templateData.Columns.Add("SDAddFieldFK", typeof(string));

            Int32 iOrder = 1;

            // Get the new group name
            String newGroupName = this.GetValueFromUpdatedFieldCollection("admin_group_name");

            if(m_Permissions!=null)
            {
                foreach(PermissionItem permission in m_Permissions)
                {
                    // FieldType 4 rows are custom fields. Their ref, their posted value key and
                    // the SDAddFieldFK column all use the "cf" + Name form and the custom field
                    // id.
                    if(permission.FieldType==4)
                    {
                        // The desk name can be empty when this runs before Initialize has loaded
                        // it, so it is fetched from the desk row here.
                        if(string.IsNullOrEmpty(m_sServiceDeskName))
                        {
                            DataRow rowRef = this.GetDataRow(hermes, "OrgServDeskDefn", "kasadmin.vbo_OrgServDeskDefns_General", "vbo_OrgServDeskDefns_General");
                            m_sServiceDeskName = rowRef["REF"].ToString();
                        }
                        string permissionRef = Pridavex.Application.ApplicationBase.CompoundRef(newGroupName, m_sServiceDeskName, "cf" + permission.Name);
                        templateData.Rows.Add(new object[]
                        {
                            permissionRef,
                            permission.FieldType,
                            this.GetValueFromUpdatedFieldCollection("cf" + permission.Name),
                            permission.Name,
                            iOrder,
                            permission.CustomFieldID,
                        });
                    }
                    else
                    {
                        // For standard fields the ref is the role id followed directly by the
                        // permission's own Ref, with no separator added.
                        templateData.Rows.Add(new object[]
                        {
                            newGroupName + permission.Ref,
                            permission.FieldType,
                            this.GetValueFromUpdatedFieldCollection(permission.Name),
                            permission.Name,
                            iOrder,
                            String.Empty,
                        });
                    }
                    // FieldOrder starts at 1 and follows the order of the permission array.
                    iOrder++;
                }
            }

            return templateData;
        }

        protected override bool Validate()
        {
            String sSelectedRoleId = this.GetValueFromUpdatedFieldCollection("admin_group_name");

            // This check runs before base validation so that a missing role gives one targeted
            // error.
            if(string.IsNullOrEmpty(sSelectedRoleId))
            {
                AddValidationError("admin_group_name", GetMessage("selectAdminGroup"));
                return false;
            }
            return base.Validate();
        }

        /// <summary>
        /// List of the roles not yet assigned to the service desk
        /// </summary>
        private LIST m_listUnassignedRoles;

        /// <summary>
        /// Member variable to hold a collection of assigned field permssions sent to FDM as Data DataTable
        /// </summary>
        private AdminGroupBase.PermissionItem[] m_Permissions;

        /// <summary>
        /// Selected admin group id
        /// </summary>
        private string m_sSelectedRoleId;

        /// <summary>
        /// Selected serv desk id
        /// </summary>
        private decimal m_sServiceDeskId;

        /// <summary>
        /// Selected serv desk name
        /// </summary>
        private string m_sServiceDeskName;

    }
}

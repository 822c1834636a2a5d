using System;
using System.Data;

using Pridavex.Application;
using Pridavex.Model.Interaction;

using ServiceDesk.Common.DataAccess.Desks;

namespace MaintServDesk
{  
    /// <summary>
    /// Dialog that edits the per-field access rights of one role already assigned to a service
    /// desk.
    /// </summary>
    public class rChgAdminGroup : AdminGroupBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public rChgAdminGroup() : base("rChgAdminGroup.xml")
        {  
        }

        /// <summary>
        /// Loads a dialog defintion from a file into the nested Form property.
        /// </summary>
        /// <param name="dialogFileName">The FileName to load that contains an interaction request in XML format.</param>
        protected override void LoadDialogDefnFile(string dialogFileName)
        {
            base.LoadDialogDefnFile(dialogFileName);
        }

        /// <summary>
        /// Initializes the class instance with the information from an <see cref="InteractionDialogRequest"/> instance.
        /// </summary>
        /// <returns>
        /// <b>True</b> if this instance was successfully initialized with the values from the <paramref name="_InteractionRequest"/>, or <b>False</b> if not.
        /// </returns>
        public override bool Initialize()
        {
            bool bOk = base.Initialize();

            if(bOk)
            {
                // The first marked desk in the list is the one being edited. With nothing marked,
                // sMarked[0] throws.
                string[] sMarked = GetMarkedItems("vbo_OrgServDeskDefns_List");

                // Look up the corresponding service desk.
                this.serviceDeskName = sMarked[0];

                this.deskId = DesksDataProvider.GetDeskIdByName(PartitionID, serviceDeskName);

                // The role name comes from the marked desk and role association row.
                DataRow assocRow = GetDataRow(hermes, "SDFieldPermission", "kasadmin.vbo_OrgServDeskDefns_AssocAdminGroups", "vbo_OrgServDeskDefns_AssocAdminGroups");

                string sRoleName = assocRow["adminGroupName"].ToString();

                // These permissions are read for the existing role and desk pairing, so they can
                // carry existing refs.
                m_Permissions = ReadDataListViewPermissions(sRoleName, serviceDeskName);
            }
            return bOk;
        }

        /// <summary>
        /// Gets a list of field permissions that should be written to the database or returns a null value if there are no permissions.
        /// </summary>
        /// <returns>A <see cref="PermissionItem"/> array or a null reference (Nothing in Visual Basic) if there are no permissions.</returns>
        protected override PermissionItem[] GetFieldPermissionList()
        {
            // Permissions are re-read on every call, which replaces what Initialize loaded.
            DataRow assocRow = GetDataRow(hermes, "SDFieldPermission", "kasadmin.vbo_OrgServDeskDefns_AssocAdminGroups", "vbo_OrgServDeskDefns_AssocAdminGroups");

            string sRoleName = assocRow["adminGroupName"].ToString();
            m_Permissions = ReadDataListViewPermissions(sRoleName, serviceDeskName);
            return m_Permissions;
        }

        protected override string GetServiceDeskClockAccessCode()
        {
            // This dialog always sends "0" as the clock access code instead of looking it up per
            // desk.
            return "0";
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
        protected override LIST ReadDataList(string fieldName, String sDataSourceName, string dataSourceNameColumn, string dataSourceValueColumn, ref string currentValue)
        {
            if(fieldName.Equals("editing_template"))
            {
                LIST roles = new LIST();
                roles.AddItem(base.GetMessage("DefaultEditingTemplate"), "");

                // The templates are looked up by desk name, while the add and assign dialogs pass
                // a desk id.
                LIST templates = Hermes.ReadDataLists.ReadDataListEditingTemplates(this, this.serviceDeskName);

                foreach(Item roleTemplate in templates )
                    roles.AddItem(roleTemplate.Name, roleTemplate.Value);

                return roles;
            }
            else
            {
                return base.ReadDataList(fieldName, 
                                         sDataSourceName,
                                         dataSourceNameColumn,
                                         dataSourceValueColumn, 
                                         ref currentValue);
            }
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
            if(fieldName=="permission_ref")
            {
                // The permission ref is the first marked association item itself.
                string[] sMarked = GetMarkedItems("vbo_OrgServDeskDefns_AssocAdminGroups");
                return sMarked[0];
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
        /// <param name="action">The action of the template, either <see cref="Pridavex.Application.TemplateAction.Create"/> or <see cref="Pridavex.Application.TemplateAction.Update"/>.</param>
        /// <returns>A FDM  TemplateDataTable with field permissions for a given service desk or <b>null</b> if there are no permissions to assign.</returns>
        protected override DataTable FillTemplateDataTable(string templateName, TemplateAction action)
        {
            if(m_Permissions==null)
            {
                m_Permissions = GetFieldPermissionList();
            }

            TemplateDataTable templateData = new TemplateDataTable(templateName);
            templateData.Columns.Add("REF", typeof(string));
            templateData.Columns.Add("FieldType", typeof(int));
            templateData.Columns.Add("AccessType", typeof(string));
            templateData.Columns.Add("CodeRef", typeof(string));
            templateData.Columns.Add("FieldOrder", typeof(int));
            templateData.Columns.Add("CustomFieldRef", typeof(string));
            templateData.Columns.Add("CustomFieldID", typeof(decimal));

            Int32 iOrder = 1;

            if(m_Permissions!=null)
            {
                foreach(PermissionItem permission in m_Permissions)
                {
                    TemplateDataRow rowPermission = templateData.NewTemplateDataRow();
                    // A null Ref means no stored permission exists yet for this field. The row is
                    // created with a ref built from role, desk and name. Otherwise, the stored row
                    // is updated.
                    if(permission.Ref==null)
                    {
                        string[] sMarked = GetMarkedItems("vbo_OrgServDeskDefns_AssocAdminGroups");
                        string role = sMarked[0];
                        // This is a new row
                        if(permission.CustomFieldRef!=null)
                        {
                            // Custom fields use the "cf" prefix on the ref and also carry the
                            // custom field ref and id.
                            rowPermission["REF"] = ApplicationBase.CompoundRef(role, serviceDeskName, "cf"+permission.Name);
                            rowPermission["CustomFieldRef"] = permission.CustomFieldRef;
                            rowPermission["CustomFieldID"] = permission.CustomFieldID;
                        }
                        else
                        {
                            rowPermission["REF"] = ApplicationBase.CompoundRef(role, serviceDeskName, permission.Name);
                        }
                        rowPermission["CodeRef"] = permission.Name;
                        rowPermission.Action = TemplateAction.Create;
                    }
                    else
                    {
                        // We already know the REF of the permission
                        rowPermission["REF"] = permission.Ref;
                        rowPermission["CodeRef"] = permission.Name;
                        rowPermission.Action = TemplateAction.Update;
                    }

                    rowPermission["FieldType"] = permission.FieldType;
                    // The access value is read from the field named after the permission, with
                    // "cf" added for custom fields, type 4.
                    if(permission.FieldType==4)
                    {
                        rowPermission["AccessType"] = this.GetValueFromUpdatedFieldCollection("cf"+permission.Name);
                    }
                    else
                    {
                        rowPermission["AccessType"] = this.GetValueFromUpdatedFieldCollection(permission.Name);
                    }
                    rowPermission["FieldOrder"] = iOrder;

                    templateData.Rows.Add(rowPermission);
                    iOrder++;
                }

                return templateData;
            }
            else
            {
                // A null result means there are no permissions, rather than an empty table.
                return null;
            }
        }

        /// <summary>
        /// Applies a change to the form property before sending the complete response.
        /// </summary>
        /// <param name="_Request">The request instance that contains some marking.</param>
        /// <returns>An <see cref="Response"/> instance that is used to build a complete response where all the fields and messages are set in the Interactive Interface.</returns>
        public override Response GenerateCompleteResponse(Request _Request)
        {
            Item[] _assocDefOrdItem = this.InteractionDialogRequest.MarkedObjects;
            Item[] _assocOrdItem = this.InteractionDialogResponse.InteractiveInterface.MarkedObjects;

            // Copying the request's marking into the response keeps the edited row marked and
            // disabled across the whole round trip.
            this.InteractionDialogResponse.InteractiveInterface.MarkedObjects = _Request.MarkedObjects; //Have to set this so that the row is disabled all the way through. 

            return base.GenerateCompleteResponse(_Request);
        }

        /// <summary>
        /// Member variable to hold a collection of assigned field permssions sent to FDM as Data DataTable
        /// </summary>
        private PermissionItem[] m_Permissions;

        /// <summary>
        /// Selected service desk name
        /// </summary>
        private string serviceDeskName;
        /// <summary>
        /// Selected service desk id
        /// </summary>
        private decimal deskId;
    }
}

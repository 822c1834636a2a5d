/*
 * Fills the Remove Admin Group form's fields from the items marked in the admin-group lists.
 * serv_desk_ref is the first marked associated desk. permission_ref is found by resolving the
 * marked group's ID by name and the desk's ID by ref, then reading the role-permission ref that
 * links the two. Every other field goes to the base translation.
 */
using System;
using System.Data;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using Hermes;

namespace MaintServDesk
{
    /// <summary>
    /// This performs all of the logic for the Remove Admin Group New form.
    /// </summary>
    public class rRemoveAdminGroupNew : WindowlessBase
    {
        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public rRemoveAdminGroupNew()
            : base("rRemoveAdminGroup.xml")
        {
        }

        #endregion


        #region Methods

        /// <summary>
        /// Translate field values.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="value">The value.</param>
        /// <returns>The converted field value.</returns>
        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            if (fieldName.Equals("serv_desk_ref"))
            {
                string sServDeskName = string.Empty;
                // Only the first marked desk is used; an empty selection yields an empty name.
                string[] servDeskName = GetMarkedItems("vbo_AdminGroups_AssocOrgServDeskDefns");
                if (servDeskName.Length > 0)
                    sServDeskName = servDeskName[0];
                return sServDeskName;
            }
            else if (fieldName.Equals("permission_ref"))
            {
                string[] adminGroupName = GetMarkedItems("vbo_AdminGroups_List");
                string[] getServDeskName = GetMarkedItems("vbo_AdminGroups_AssocOrgServDeskDefns");
                // Without both a marked group and a marked desk there is nothing to look up, so an
                // empty string is returned before any query runs.
                if (adminGroupName.Length == 0 || getServDeskName.Length == 0)
                    return string.Empty;
                string myAdminGroupName = adminGroupName[0];
                ADODataManager.AddParameter("@AdminGroupName", SqlDbType.NVarChar, ParameterDirection.Input, 100, myAdminGroupName);
                ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                // Maps the group name to its ID within the partition. Parameters build up on the
                // shared ADODataManager across the three queries.
                string sAdminGroupID = ADODataManager.ExecuteScalar("SELECT adminGroupId FROM dbo.adminGroup WHERE adminGroupName=@AdminGroupName AND PartitionID=@PartitionID", CommandType.Text).ToString();

                string myServServiceDeskName = getServDeskName[0];
                ADODataManager.AddParameter("@ServDeskName", SqlDbType.NVarChar, ParameterDirection.Input, 100, myServServiceDeskName);
                ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                string sServDeskID = ADODataManager.ExecuteScalar("SELECT id FROM kasadmin.orgServDeskDefn WHERE ref=@ServDeskName AND PartitionID=@PartitionID", CommandType.Text).ToString();

                ADODataManager.AddParameter("@AdminGroupID", SqlDbType.Int, ParameterDirection.Input, 0, sAdminGroupID);
                ADODataManager.AddParameter("@OrgServDeskDefnFK", SqlDbType.Decimal, ParameterDirection.Input, 0, sServDeskID);
                // This lookup matches on the group and desk IDs only. With no matching row, the
                // cast yields null.
                string sServDeskRef = (string)ADODataManager.ExecuteScalar("SELECT ref FROM kasadmin.SDRolePermission WHERE adminGroupId=@AdminGroupID AND orgServDeskDefnFK=@OrgServDeskDefnFK", CommandType.Text);

                return sServDeskRef;
            }
            else
            {
                return base.TranslateFieldValue(fieldName, fromControl, value);
            }
        }
        #endregion
    }
}

/*
 * Lets the current partner user be associated with a service desk through a postback dialog. The
 * serv_desk_ref list offers only desks in the partition that this partner user has no
 * sdRolePermission row for yet and that the current scope can access. When the desk selection
 * posts back, the handler loads that desk's editing templates into a field. ReadDataList then
 * returns that field for editing_template, and before any such postback it returns null.
 */
using System;
using Pridavex.Application;
using Hermes;

namespace MaintServDesk
{
    public class rAddUserTemplate : PostbackApplicationBase
    {
        private Pridavex.Model.Interaction.LIST editingTemplates;

        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            if (fieldName == "partnerUserID")
            {
                // The partner user ID is taken from the Hermes header, not from posted form
                // values.
                return hermes.HermesHeader.PartnerUserId;
            }
            else if (fieldName == "row_ref")
            {
                return ApplicationBase.CompoundRef(UserName, GetValueFromUpdatedFieldCollection("serv_desk_ref"));
            }
            else
            {
                return base.TranslateFieldValue(fieldName, fromControl, value);
            }
        }

        protected override Pridavex.Model.Interaction.LIST ReadDataList(string fieldName, string sDataSourceName, string dataSourceNameColumn, string dataSourceValueColumn, ref string currentValue)
        {
            if (fieldName == "serv_desk_ref")
            {
                // Leaves out desks already linked to this partner user and keeps only those for
                // which fn_ScopeCanAccessSD returns 1, sorted by ref.
                const string strSQL = "SELECT REF FROM kasadmin.orgServDeskDefn WHERE PartitionId=@PartitionId AND ID NOT IN (SELECT orgServDeskDefnFK FROM kasadmin.sdRolePermission WHERE partnerUserFK=@partnerUserID) AND dbo.fn_ScopeCanAccessSD(@sessionID, @scopeID, ref, @partitionID)=1 ORDER BY REF";

                //Create the parameters
                ADODataManager.AddParameter("@ScopeID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, CurrentScopeID);
                ADODataManager.AddParameter("@SessionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, SessionID);
                ADODataManager.AddParameter("@partitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, base.PartitionID);
                ADODataManager.AddParameter("@partnerUSerID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, hermes.HermesHeader.PartnerUserId);

                Pridavex.Model.Interaction.LIST list = new Pridavex.Model.Interaction.LIST();
                using (System.Data.SqlClient.SqlDataReader dr = ADODataManager.ExecuteDataReader(strSQL, System.Data.CommandType.Text))
                {
                    while (dr.Read())
                    {
                        // Each desk ref serves as both the display text and the value.
                        list.AddItem(dr.GetString(0), dr.GetString(0));
                    }

                    dr.Close();
                }

                return list;
            }
            else if (fieldName == "editing_template")
            {
                return editingTemplates;
            }

            return base.ReadDataList(fieldName, sDataSourceName, dataSourceNameColumn, dataSourceValueColumn, ref currentValue);
        }

        [PostbackHandler("serv_desk_change")]
        private void OnServiceDeskChange(PostbackEventArgs e)
        {
            string orgServDeskDefnPrimKey = GetValueFromUpdatedFieldCollection("serv_desk_ref");
            // Kept until the next desk change and read back when the editing_template list is
            // built.
            editingTemplates = ReadDataLists.ReadDataListEditingTemplates(this, orgServDeskDefnPrimKey);
        }
    }
}

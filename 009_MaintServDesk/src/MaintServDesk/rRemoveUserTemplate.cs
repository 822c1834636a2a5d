/*
 * Deletes one sdRolePermission row as a windowless action, taking the ID from the marked object of
 * the partner user's associated service desk view, and returns 0.
 */
using System;
using Pridavex.Application;

namespace MaintServDesk
{
    public class rRemoveUserTemplate : WindowlessBase
    {
        protected override int SaveData()
        {
            Pridavex.Model.Interaction.MarkedObject mo = base.GetMarkedObject("vbo_PartnerUser_AssocOrgServDeskDefns");
            // Only the first marked ID is used.
            ADODataManager.AddParameter("@id", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, mo.ID[0]);
            ADODataManager.ExecuteNonQuery("DELETE FROM kasadmin.sdRolePermission WHERE ID=@id", System.Data.CommandType.Text);
            return 0;
        }
    }
}

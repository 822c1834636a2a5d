
/*
 * Renames a service desk in the dashboard admin settings. Every sdDashAdmin row with queryId -4
 * and ctlVal equal to the old name gets the new name. Only rows whose adminId belongs to a partner
 * user in the given partition are changed.
 */
namespace ServiceDesk.Common.DataAccess.OrgServDesk.Commands
{
    class UpdateSDDashAdmin : Pridavex.AppFoundation.Data.NonQueryCommand
    {
        protected override void Initialize() { }

        public UpdateSDDashAdmin(decimal partitionId, string oldSDName, string newSDName)
            : base()
        {
            // add parameters to the data command
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
            baseCommand.Parameters.AddWithValue("@oldSDName", oldSDName);
            baseCommand.Parameters.AddWithValue("@newSDName", newSDName);

            CommandType = System.Data.CommandType.Text;

            // sdDashAdmin has no partition filter of its own; the partition limit comes only
            // through the join to partneruser.
            BaseSqlStatement = @"UPDATE sdDashAdmin
                SET     ctlVal=@newSDName
                FROM kasadmin.sdDashAdmin sdDashAdmin
                JOIN dbo.partneruser pu on sdDashAdmin.adminId=pu.adminId and sdDashAdmin.queryId=-4 and pu.partitionId=@partitionId and sdDashAdmin.ctlVal=@oldSDName";

        
        }
    }
}

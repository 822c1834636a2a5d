/*
 * Runs the stored procedure kasadmin.sp_GetOrgStaffFromSubmitterEmail, passing the partition id,
 * the email address and the address type as named parameters. Because CommandType is
 * StoredProcedure, BaseSqlStatement is taken as the procedure name rather than as SQL text.
 */
using Pridavex.AppFoundation.Data;
using System.Data;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetOrgStaffBySubmitterEmail : SelectCommand
    {
        public GetOrgStaffBySubmitterEmail(decimal PartitionId, string email, string addrType)
        {
            CommandType = CommandType.StoredProcedure;

            baseCommand.Parameters.AddWithValue("@partitionId", PartitionId);
            baseCommand.Parameters.AddWithValue("@email", email);
            baseCommand.Parameters.AddWithValue("@addrType", addrType);

            BaseSqlStatement = "kasadmin.sp_GetOrgStaffFromSubmitterEmail";
        }
    }
}

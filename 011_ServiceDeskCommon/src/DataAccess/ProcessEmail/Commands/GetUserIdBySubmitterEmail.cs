/*
 * Maps a submitter email address to an admin: adminDefaults gives the admin's email, joined by
 * adminName to adminIdTab and by adminID to partnerUser, returning adminId, the partnerUser id and
 * adminName.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetUserIdBySubmitterEmail : SelectCommand
    {
        public GetUserIdBySubmitterEmail(string PartitionId, string emailAddr)
        {
            baseCommand.Parameters.AddWithValue("@PartitionID", PartitionId);
            baseCommand.Parameters.AddWithValue("@emailAddr", emailAddr);

            // The partition filter sits in the inner join condition, so an admin without a
            // partnerUser row in that partition yields no row.
            BaseSqlStatement = @"SELECT a.adminId, pu.id, a.adminName FROM adminIdTab a WITH(NOLOCK) 
                      INNER JOIN adminDefaults d WITH(NOLOCK) ON d.adminName=a.adminName 
                      INNER JOIN partnerUser pu WITH(NOLOCK) ON pu.adminID=a.adminID AND pu.partitionID=@PartitionID";
            BaseWhereSqlStatement = "d.adminEmail=@emailAddr";
        }
    }
}

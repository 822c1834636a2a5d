/*
 * Looks up the email definitions of a partition that match a submitter address and resolves the
 * accounts, organisations and staff they point at into display refs. Every related table is LEFT
 * JOINed, so a definition row is kept even when a referenced account or org location is missing;
 * the CASE columns then fall back to an empty string, while orgLocName and OrgStaffName come back
 * null.
 */
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetAutoAssignBySubmitterEmail : SelectCommand
    {
        public GetAutoAssignBySubmitterEmail(string PartitionId, string emailAddr)
        {
            baseCommand.Parameters.AddWithValue("@emailAddr", emailAddr);
            baseCommand.Parameters.AddWithValue("@PartitionId", PartitionId);

            // Each CASE returns the joined ref only when its key actually matched, so an unmatched
            // join yields '' rather than NULL; assignUser and assignUserName are the same
            // expression and so always hold the same value.
            BaseSqlStatement = @"SELECT SDEmailDef.id as emailDefID, 
                    case when submitterUserAccountIdFK=KAUser.id then KAUser.ref else '' END submitterUser, 
                    case when submitterUserAccountIdFK=AspNetUsers.AdminId then AspNetUsers.User_Name else '' END AdminUsername, 
                    case when submitterUserAccountIdFK=AspNetUsers.AdminId then AspNetUsers.Email else '' END AdminUserEmailAddress, 
                    case when OrgAdminUserFK=OrgAdmin.ID then OrgAdmin.REF ELSE '' END OrgAdminUser, 
                    case when receiverUserAccountIdFK=KAUser1.id then KAUser1.ref ELSE '' END receiveUser, 
                    case when autoAssignUserAccountIdFK=KAUser2.id then KAUser2.ref ELSE '' END assignUser, 
                    case when autoAssignUserAccountIdFK=KAUser2.id then KAUser2.ref ELSE '' END assignUserName, 
                    orgLoc1.ref as orgLocName, orgLoc2.ref as OrgStaffName
                    FROM kasadmin.sdEmailDef SDEmailDef  WITH(NOLOCK) 
                    LEFT JOIN kasadmin.aspnetusers AspNetUsers WITH(NOLOCK) ON SDEmailDef.submitterUserAccountIdFK=AspNetUsers.AdminID
                    LEFT JOIN kasadmin.users KAUser WITH(NOLOCK) ON AspNetUsers.AdminId=KAUser.ID AND SDEmailDef.partitionID=KAUser.partitionID
                    LEFT JOIN kasadmin.users KAUser1 WITH(NOLOCK) ON SDEmailDef.receiverUserAccountIdFK=KAUser1.ID  AND SDEmailDef.partitionID=KAUser1.partitionID
                    LEFT JOIN kasadmin.users KAUser2 WITH(NOLOCK) ON SDEmailDef.autoAssignUserAccountIdFK=KAUser2.ID  AND SDEmailDef.partitionID=KAUser2.partitionID
                    LEFT JOIN kasadmin.OrgUsers OrgAdmin WITH(NOLOCK) ON SDEmailDef.OrgAdminUserFK=OrgAdmin.ID
                    LEFT JOIN kasadmin.orgLoc orgLoc1 WITH(NOLOCK) ON SDEmailDef.autoAssignOrgFK=orgLoc1.ID AND SDEmailDef.partitionID=orgLoc1.partitionid
                    LEFT JOIN kasadmin.orgLoc orgLoc2 WITH(NOLOCK) ON SDEmailDef.autoAssignOrgStaffFK=orgLoc2.ID AND SDEmailDef.partitionID=orgLoc2.partitionid";

                   
            // The address may match either the submitter's ASP.NET account email or the Email1
            // column, both by plain equality, so case sensitivity follows the database collation;
            // the partition arrives as a string.
            BaseWhereSqlStatement = @"(AspNetUsers.Email=@emailAddr OR Email1=@emailAddr) AND SDEmailDef.partitionID=@PartitionId";
        }
    }
}

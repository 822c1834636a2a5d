/*
 * Looks up the email definition of a partition whose submitter account email or Email1 equals an
 * address, returning its id, org admin key and a REF value under four aliases.
 */
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetUserIdBySubmitterEmail : SelectCommand
    {
        public GetUserIdBySubmitterEmail(string PartitionId, string emailAddr)
        {

            baseCommand.Parameters.AddWithValue("@emailAddr", emailAddr);
            baseCommand.Parameters.AddWithValue("@PartitionId", PartitionId);

            // The first JOIN is a cross join; the later ON and WHERE text narrow the rows.
            BaseSqlStatement = @"SELECT id, OrgAdminUserFK, REF as receiveUser, ref assignUser, ref receiveUserName, ref assignUserName 
                 FROM kasadmin.sdEmailDef SDEmailDef  WITH(NOLOCK) CROSS JOIN kasadmin.aspnetusers AspNetUsers  WITH(NOLOCK) 
                 JOIN kasadmin.users KAUser WITH(NOLOCK) ON AspNetUsers.AdminId=KAUser.ID  AND SDEmailDef.partitionID=KAUser.partitionID";
            
            // A row passes when the joined user is the definition's receiver or auto-assign
            // account, or when OrgAdminUserFK is set; the address test passes through either the
            // submitter's account email or Email1.
            BaseWhereSqlStatement = @"((KAUser.id=submitterUserAccountIdFK and AspNetUsers.Email=@emailAddr)  OR Email1=@emailAddr) 
                                        AND SDEmailDef.partitionID=@PartitionId   AND ((KAUser.id=receiverUserAccountIdFK AND KAUser.id=autoAssignUserAccountIdFK) 
                                        OR (KAUser.id=receiverUserAccountIdFK ) OR (KAUser.id=autoAssignUserAccountIdFK) or  OrgAdminUserFK is not null)";

            // The receiver and auto-assign joins are appended to the statement text after the
            // filter was assigned; the filter is held in BaseWhereSqlStatement, apart from this
            // text.
            BaseSqlStatement += @" LEFT JOIN kasadmin.users KAUser1 WITH(NOLOCK) ON SDEmailDef.receiverUserAccountIdFK=KAUser1.ID  
                                    AND SDEmailDef.partitionID=KAUser1.partitionID  LEFT JOIN kasadmin.users KAUser2 WITH(NOLOCK) 
                                        ON SDEmailDef.autoAssignUserAccountIdFK=KAUser2.ID  AND SDEmailDef.partitionID=KAUser2.partitionID";

        }
    }
}

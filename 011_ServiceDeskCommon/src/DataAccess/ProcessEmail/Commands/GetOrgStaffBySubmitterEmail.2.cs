/*
 * Finds staff entries of a partition whose vCard address of the given type equals an email, paired
 * with the ids of org locations sharing the root of the staff entry's parent.
 */
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetOrgStaffBySubmitterEmail : SelectCommand
    {
        public GetOrgStaffBySubmitterEmail(decimal PartitionId, string email, string addrType)
        {
            
            baseCommand.Parameters.AddWithValue("@email", email);
            baseCommand.Parameters.AddWithValue("@PartitionId", PartitionId);

            baseCommand.Parameters.AddWithValue("@addrType", addrType);

            // DISTINCT collapses duplicate pairs, for example when one staff entry has two vCard
            // rows with the same address and type.
            BaseSqlStatement = @"SELECT DISTINCT staff.ID, org.ID as orgID 
              FROM core.orgVcards ovcard with(nolock)   
              JOIN core.orgLoc staff  with(nolock)   
              ON ovcard.orgLocFK=staff.id  AND ovcard.partitionID=staff.partitionId  
              JOIN core.orgLoc org  with(nolock)   
              ON core.fn_Root_OrgLoc(staff.parentFK)=core.fn_Root_OrgLoc(org.id)   
              AND staff.partitionID = org.partitionId";

            BaseWhereSqlStatement = @"staff.partitionID=@PartitionId and  staff.TYPE='L'  and calAddrURI=@email ";
            BaseWhereSqlStatement += @" AND ovcard.calAddrType=@addrType";
        }
    }
}

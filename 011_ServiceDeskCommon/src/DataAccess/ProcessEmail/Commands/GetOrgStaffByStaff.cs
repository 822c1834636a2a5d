/*
 * Finds the REF of staff records by full name within a partition, and can also require the staff
 * to belong to a given org.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetOrgStaffByStaff : SelectCommand
    {
        public GetOrgStaffByStaff(decimal PartitionId, string org, string staff, bool useOrgRootForStaff = false)
        {
            baseCommand.Parameters.AddWithValue("@PartitionID", PartitionId);
            baseCommand.Parameters.AddWithValue("@org", org);
            baseCommand.Parameters.AddWithValue("@staff", staff);

            // When useOrgRootForStaff is true, the org argument is bound but not used, so a name
            // matches under any org.
            if (useOrgRootForStaff)
            {
                BaseSqlStatement = "SELECT REF FROM kasadmin.OrgStaff WITH (NOLOCK)";
                BaseWhereSqlStatement = "StaffFullName=@staff AND PartitionID=@PartitionID";
            }
            else
            {
                // Otherwise the staff must belong to the org whose REF equals org.
                BaseSqlStatement = "SELECT OrgStaff.REF FROM kasadmin.OrgStaff WITH (NOLOCK) INNER JOIN kasadmin.Org WITH(NOLOCK) ON OrgStaff.OrgFK=Org.ID";
                BaseWhereSqlStatement = "OrgStaff.StaffFullName=@staff AND Org.REF=@org AND PartitionID=@PartitionID";
            }
        }
    }
}

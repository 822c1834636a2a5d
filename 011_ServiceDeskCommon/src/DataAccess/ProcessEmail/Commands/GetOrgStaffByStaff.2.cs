/*
 * Resolves a staff entry by its ref and its organisation's ref, returning the staff id, both refs
 * and the KA column as admin. The boolean chooses between matching staff through the partition's
 * root organisation and matching staff whose direct parent is the organisation.
 */
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetOrgStaffByStaff : SelectCommand
    {
        public GetOrgStaffByStaff(decimal PartitionId, string org, string staff, bool useRootOrganization)
        {
            baseCommand.Parameters.AddWithValue("@PartitionId", PartitionId);
            baseCommand.Parameters.AddWithValue("@org", org);
            baseCommand.Parameters.AddWithValue("@staff", staff);

            if (useRootOrganization)
            {
                // Root mode requires the org to be the partition's registered root in
                // JALDETRORootOrganization, with orgLocTypeFK 6, and the staff entry's parent to
                // share that root, so staff under any location below the root qualify.
                BaseSqlStatement = "select olStaff.ID ID, olStaff.ref staff, olOrg.ref org, olStaff.KA admin from core.orgLoc olStaff with(nolock)";
                BaseSqlStatement += "\r\n INNER JOIN JALDETRO.JALDETRORootOrganization sdRO with (nolock)";
                BaseSqlStatement += "\r\n ON core.fn_Root_OrgLoc(olStaff.id) = sdRO.OrgLocFK and sdRO.partitionID = @PartitionId";
                BaseSqlStatement += "\r\n INNER JOIN core.orgLoc olOrg with (nolock)";
                BaseSqlStatement += "\r\n ON olOrg.ref = @org and sdRO.OrgLocFK = olOrg.ID and olOrg.TYPE='O' and olOrg.orgLocTypeFK = 6 and olOrg.partitionID = @PartitionId";

                BaseWhereSqlStatement = @"olStaff.ref=@staff and olStaff.TYPE='L' and olstaff.partitionid = @PartitionId and core.fn_Root_OrgLoc(olStaff.ParentFK) = core.fn_Root_OrgLoc(olOrg.ID)";

            }
            else
            {
                // Here the org match already sits in the statement's own WHERE clause, which is
                // why the staff filter below begins with AND.
                BaseSqlStatement = @"SELECT staff.ID ID, staff.ref staff, org.ref org, staff.KA admin
                    FROM core.orgLoc staff with(nolock)
                    join core.orgLoc org  with(nolock)
                 ON staff.parentFK=org.id
                  and staff.partitionID = org.partitionId
                  WHERE staff.TYPE='L' AND org.TYPE='O' and org.ref=@org";
                BaseWhereSqlStatement = @"  AND staff.ref=@staff";
            }

        }
    }
}

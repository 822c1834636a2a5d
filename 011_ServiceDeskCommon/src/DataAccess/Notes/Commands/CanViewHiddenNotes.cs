
/*
 * Counts the grounds a role has for seeing hidden notes on one ticket, which is looked up by id or
 * by ref. One branch counts roleTypeList rows for the role in the partition with roleTypeFK 100.
 * The other counts HiddenNote field permissions with accessType other than 2 on the ticket's
 * service desk definition for that role. The single column ct sums the two branches, so a value
 * above zero means at least one branch matched.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Notes.Commands
{
    public class CanViewHiddenNotes : SelectCommand
    {
        public CanViewHiddenNotes(decimal ticketID, decimal roleID, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@ticketID", ticketID);
            baseCommand.Parameters.AddWithValue("@roleID", roleID);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            // UNION drops duplicate rows, so two equal counts enter the sum only once: counts of 1
            // and 1 give ct 1, as do 1 and 0. ct therefore separates zero from nonzero but is not
            // a true total.
            BaseSqlStatement = @"select SUM(v.ct) ct from 
                                (
                                    SELECT count(1) ct FROM roleTypeList WHERE adminGroupID=@roleID AND partitionID=@PartitionID AND roleTypeFK=100
                                union
                                    select count(1) ct
                                    from kasadmin.SDIncident i 
                                    INNER JOIN kasadmin.SDRolePermission rp ON i.orgServDeskDefnFK=rp.orgServDeskDefnFK 
                                    INNER JOIN kasadmin.SDFieldPermission fp ON fp.sdRolePermissionFK=rp.id 
                                    WHERE i.id=@ticketID AND fp.accessType!=2 AND codeRef='HiddenNote' AND rp.adminGroupId=@roleID
                                ) v";
        }

        public CanViewHiddenNotes(string ticketRef, decimal roleID, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@ticketRef", ticketRef);
            baseCommand.Parameters.AddWithValue("@roleID", roleID);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            BaseSqlStatement = @"select SUM(v.ct) ct from 
                                (
                                    SELECT count(1) ct FROM roleTypeList WHERE adminGroupID=@roleID AND partitionID=@PartitionID AND roleTypeFK=100
                                union
                                    select count(1) ct
                                    from kasadmin.SDIncident i 
                                    INNER JOIN kasadmin.SDRolePermission rp ON i.orgServDeskDefnFK=rp.orgServDeskDefnFK 
                                    INNER JOIN kasadmin.SDFieldPermission fp ON fp.sdRolePermissionFK=rp.id 
                                    WHERE i.ref=@ticketRef AND fp.accessType!=2 AND codeRef='HiddenNote' AND rp.adminGroupId=@roleID
                                ) v";
        }
    }
}

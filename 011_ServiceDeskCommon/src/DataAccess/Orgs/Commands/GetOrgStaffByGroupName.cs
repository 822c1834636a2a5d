using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Orgs.Commands
{
    /// <summary>
    /// Gets the end users in the group with name groupName given by the one who submitted the note, but not seated on the ticket.
    /// </summary>
    public class GetOrgStaffByGroupName : SelectCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetOrgStaffByGroupName"/> class.
        /// </summary>
        /// <param name="groupName">Name of the group of end users.</param>
        /// <param name="partitionID">The partition ID.</param>
        public GetOrgStaffByGroupName(string groupName, decimal partitionID)
        {
            // Starts from machGroup, so orgs with no machine group of that name return nothing.
            baseCommand.Parameters.AddWithValue("@groupName", groupName);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            // LEFT JOINs keep an org with no primary contact, phone or e-mail; those columns come
            // back null.
            BaseSqlStatement = @"select o.id, o.ref, o.orgName, o.primaryStaffFK, os.staffFullName, ea1.eaddressNo as PhoneNumber, ea2.eaddressNo as EmailAddress
                                 from machGroup mg
                                JOIN kasadmin.org o on mg.orgFK = o.id
                                LEFT JOIN kasadmin.orgStaff os on o.primaryStaffFK = os.id
                                LEFT JOIN kasadmin.eAddress ea1 ON os.primaryPhoneFK = ea1.ID
                                LEFT JOIN kasadmin.eAddress ea2 ON os.primaryEmailFK = ea2.ID";

            // Only mg is partition-filtered, and callers read just the first row as a DataRecord.
            BaseWhereSqlStatement = "mg.groupName = @groupName and mg.partitionId = @partitionID";
        }
    }
}

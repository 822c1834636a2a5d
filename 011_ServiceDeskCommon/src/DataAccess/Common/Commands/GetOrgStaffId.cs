/*
 * Finds the orgStaff id for a partner user in a partition, considering only staff whose
 * viewAllTicketsFlag is "N".
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{
    public class GetOrgStaffId : NonQueryCommand
    {
        public GetOrgStaffId(decimal partnerUserId, decimal partitionId)
        {
            baseCommand.Parameters.AddWithValue("@PartitionId", partitionId);  
            baseCommand.Parameters.AddWithValue("@PartnerUserId", partnerUserId);
        }

        protected override void Initialize()
        {
            // Starting the variable at 0 means a failed match returns 0 rather than NULL, so
            // callers get a number either way.
            BaseSqlStatement = @"DECLARE @orgStaffId NUMERIC(26,0)
                    SET @orgStaffId = 0
                    SELECT @orgStaffId = orgStaff.ID 
                    FROM kasadmin.orgStaff WITH (NOLOCK)
                    WHERE partitionID=@PartitionID AND partnerUserFK=@PartnerUserId AND viewAllTicketsFlag='N'

                    SELECT @orgStaffId";

            base.Initialize();
        }
    }
}

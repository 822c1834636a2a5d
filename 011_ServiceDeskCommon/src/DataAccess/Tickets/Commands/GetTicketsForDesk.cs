using System;
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.DataAccess.Tickets.Commands
{
    /// <summary>
    /// One page of a desk's tickets that match the search text; the searching form of
    /// GetTicketsForDeskNoSearch, for callers that already know whether the user is a desk admin
    /// and which org staff member the list is limited to.
    /// </summary>
    public class GetTicketsForDesk : PagedSelectCommand
    {
        public GetTicketsForDesk(DataRequest request, string deskRef, decimal partitionID, decimal adminID, decimal scopeID, decimal sessionID, string searchText, int isSDAdmin, string partnerUser, decimal sbOrgID, string machineFilter, decimal orgStaff)
            : base(request)
        {
            baseCommand.Parameters.AddWithValue("@ServiceDeskName", deskRef);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@adminID", adminID);
            baseCommand.Parameters.AddWithValue("@scopeID", scopeID);
            baseCommand.Parameters.AddWithValue("@sessionID", sessionID);
            baseCommand.Parameters.AddWithValue("@SearchText", searchText ?? string.Empty);
            baseCommand.Parameters.AddWithValue("@IsSDAdmin", isSDAdmin);
            baseCommand.Parameters.AddWithValue("@PartnerUser", partnerUser);
            // No org and no org staff member are passed as NULL: no limit.
            if (sbOrgID <= 0)
            {
                baseCommand.Parameters.AddWithValue("@sbOrgID", DBNull.Value);
            }
            else
            {
                baseCommand.Parameters.AddWithValue("@sbOrgID", sbOrgID);
            }

            if (orgStaff <= 0)
            {
                baseCommand.Parameters.AddWithValue("@OrgStaff", DBNull.Value);
            }
            else
            {
                baseCommand.Parameters.AddWithValue("@OrgStaff", orgStaff);
            }

            if (String.IsNullOrEmpty(machineFilter))
                baseCommand.Parameters.AddWithValue("@machineFilter", DBNull.Value);
            else
                baseCommand.Parameters.AddWithValue("@machineFilter", machineFilter);

            BaseSqlStatement = @"select * from [JALDETRO].[fn_GetTicketGrid] (@AdminId, @ScopeId, @PartitionId, @SessionId, 
                                    @MachineFilter, @SearchText, @IsSDAdmin, @PartnerUser, @sbOrgID, @ServiceDeskName, @OrgStaff)";
        }
    }
}

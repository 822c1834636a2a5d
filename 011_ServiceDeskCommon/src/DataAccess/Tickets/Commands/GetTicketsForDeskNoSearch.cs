/*
 * Pages over the rows of the table-valued function JALDETRO.fn_GetTicketGridNoSearch for one desk.
 * It passes the admin, session, scope, role, partner-user and filter values as parameters, and the
 * DataRequest goes to the PagedSelectCommand base.
 */
using System;
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.DataAccess.Tickets.Commands
{
    public class GetTicketsForDeskNoSearch : PagedSelectCommand
	{
        public GetTicketsForDeskNoSearch(DataRequest request, string deskRef, decimal partitionID, decimal adminID, decimal scopeID, decimal sessionID, string scopeName, int roleID, string partnerUser, decimal sbOrgID, string machineFilter)
			: base(request)
		{
			baseCommand.Parameters.AddWithValue("@ServiceDeskName", deskRef);
			baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
			baseCommand.Parameters.AddWithValue("@adminID", adminID);
			baseCommand.Parameters.AddWithValue("@scopeID", scopeID);
            baseCommand.Parameters.AddWithValue("@sessionID", sessionID);
            baseCommand.Parameters.AddWithValue("@PartnerUser", partnerUser);
            baseCommand.Parameters.AddWithValue("@scopeName", scopeName);
            baseCommand.Parameters.AddWithValue("@roleID", roleID);
            // An sbOrgID of zero or less is sent as SQL NULL, so 0 and -1 both mean no value. Any
            // positive id is passed unchanged.
            if (sbOrgID <= 0)
            {
                baseCommand.Parameters.AddWithValue("@sbOrgID", DBNull.Value);
            }
            else
            {
                baseCommand.Parameters.AddWithValue("@sbOrgID", sbOrgID);
            }

            // A null or empty machineFilter is also sent as NULL. A whitespace-only string is not
            // empty and is passed through.
            if (String.IsNullOrEmpty(machineFilter))
                baseCommand.Parameters.AddWithValue("@machineFilter", DBNull.Value);
            else 
                baseCommand.Parameters.AddWithValue("@machineFilter", machineFilter);

            BaseSqlStatement = @"select * from [JALDETRO].[fn_GetTicketGridNoSearch] (@AdminId, @ScopeId, @PartitionId, @SessionId, 
                                    @MachineFilter, @ScopeName, @RoleId, @PartnerUser, @sbOrgID, @ServiceDeskName)";
		}
	}
}

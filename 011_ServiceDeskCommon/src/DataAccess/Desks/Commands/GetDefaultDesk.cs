/*
 * Selects the partition's desk flagged org_serv_desk_default = 'Y' from the desk list view,
 * ordered by ref.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Desks.Commands
{
    public class GetDefaultDesk : SelectCommand
    {
        /// <summary>
        /// Also requires template type 1 or 2 and a result of 1 from fn_ScopeCanAccessSD, so a
        /// default desk outside the caller's scope yields no row.
        /// </summary>
        public GetDefaultDesk(decimal partitionID, decimal sessionID, decimal scopeId)
        {
            this.baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            this.baseCommand.Parameters.AddWithValue("@SessionId", sessionID);
            this.baseCommand.Parameters.AddWithValue("@scopeId", scopeId);
            this.BaseSqlStatement = @"select d.* FROM kasadmin.vbo_OrgServDeskDefns_List d";
            this.BaseWhereSqlStatement = @"(templateType=1 OR templateType=2) AND PartitionId=@PartitionId AND
                                    dbo.fn_ScopeCanAccessSD(@SessionId, @scopeId, d.REF, @PartitionId)=1 AND 
                                    org_serv_desk_default = 'Y'";
            this.DefaultOrderBySqlStatement = "ref";
        }

        //Code added for partner button bar calls Regression 12/26/13
        public GetDefaultDesk(decimal partitionID)
        {
            // Needs no session or scope: only the partition and the default flag filter, and any
            // template type qualifies.
            this.baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            this.BaseSqlStatement = @"select * FROM kasadmin.vbo_OrgServDeskDefns_List";
            this.BaseWhereSqlStatement = @"PartitionId=@PartitionId AND org_serv_desk_default = 'Y'";
            this.DefaultOrderBySqlStatement = "ref";
        }
    }
}

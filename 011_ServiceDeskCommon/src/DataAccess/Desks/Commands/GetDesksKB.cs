/*
 * Lists desks with template type 3 in a partition that the session's scope may access, where
 * access means fn_ScopeCanAccessSD returns 1. Rows are ordered by ref. One constructor returns
 * every such desk. The other can instead return the default desks, or a single desk when none is
 * marked default.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Desks.Commands
{
    public class GetDesksKB : SelectCommand
    {
        /// <summary>
        /// Returns all matching desks and names REF as both the display column and the value
        /// column.
        /// </summary>
        public GetDesksKB(decimal partitionID, decimal sessionID, decimal scopeId)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@SessionId", sessionID);
            baseCommand.Parameters.AddWithValue("@scopeId", scopeId);

            BaseSqlStatement = "select d.* FROM kasadmin.vbo_OrgServDeskDefns_List d";
            BaseWhereSqlStatement = @"templateType=3 AND PartitionId=@PartitionId AND
                                    dbo.fn_ScopeCanAccessSD(@SessionId, @scopeId, d.REF, @PartitionId)=1";
            DefaultOrderBySqlStatement = "ref";
            DisplayColumnName = "REF";
            ValueColumnName = "REF";
        }

        /// <summary>
        /// With defaultOrTop1 false, this returns the same rows as the other constructor, but it
        /// sets no display or value column.
        /// </summary>
        public GetDesksKB(decimal partitionID, decimal sessionID, decimal scopeId, bool defaultOrTop1)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@SessionId", sessionID);
            baseCommand.Parameters.AddWithValue("@scopeId", scopeId);
            if (defaultOrTop1)
            {
                // When a desk with template type 3 that the scope may access is flagged as default
                // in the partition, the default desks are returned; otherwise only the first
                // matching row. The appended where clause reaches only the last SELECT, so the
                // count and the first SELECT carry it themselves.
                BaseSqlStatement = @"if (select count(1) FROM kasadmin.vbo_OrgServDeskDefns_List d where org_serv_desk_default = 'Y' and templateType = 3 AND PartitionId=@PartitionId AND
                                    dbo.fn_ScopeCanAccessSD(@SessionId, @scopeId, d.REF, @PartitionId)=1) > 0
	                                    select d.* FROM kasadmin.vbo_OrgServDeskDefns_List d where org_serv_desk_default = 'Y' and templateType=3 AND PartitionId=@PartitionId AND
                                    dbo.fn_ScopeCanAccessSD(@SessionId, @scopeId, d.REF, @PartitionId)=1
                                    else
	                                    select TOP 1 d.* FROM kasadmin.vbo_OrgServDeskDefns_List d";
            }
            else
            {
                // The plain select depends on the where clause set below for its template,
                // partition and access filtering.
                BaseSqlStatement = "select d.* FROM kasadmin.vbo_OrgServDeskDefns_List d";
            }
            
            // This clause also filters the TOP 1 branch, so the single row returned is always a
            // desk of this partition that the scope can access.
            BaseWhereSqlStatement = @"templateType=3 AND PartitionId=@PartitionId AND
                                    dbo.fn_ScopeCanAccessSD(@SessionId, @scopeId, d.REF, @PartitionId)=1";
            DefaultOrderBySqlStatement = "ref";
        }

    }
}

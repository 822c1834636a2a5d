using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.CustomFields.Commands
{
    /// <summary>
    /// Serializes Custom Fields from the JALDETRO.CustomFields value set to a DataRecord
    /// </summary>
    public class GetDistinctCustomFields : SelectCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetDistinctCustomFields" /> class.
        /// </summary>
        /// <param name="partitionID">The partition ID.</param>
        /// <param name="sessionID">The session ID.</param>
        /// <param name="scopeID">The scope ID.</param>
        public GetDistinctCustomFields(decimal partitionID, decimal sessionID, decimal scopeID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@sessionID", sessionID);
            baseCommand.Parameters.AddWithValue("@scopeID", scopeID);
            // Field names are joined to their desk so access can be checked per desk. DISTINCT
            // collapses a name used on several desks into one row.
            this.BaseSqlStatement = @"select distinct fieldnameref from JALDETRO.CustomFields c
                                join kasadmin.orgServDeskDefn o on c.deskID = o.id";
            // A field is kept only when dbo.fn_ScopeCanAccessSD returns 1 for the desk's ref under
            // this session and scope.
            this.BaseWhereSqlStatement = @"c.partitionID = @partitionID AND 
                dbo.fn_ScopeCanAccessSD(@sessionID, @scopeID, o.ref, @partitionID)=1";
            DefaultOrderBySqlStatement = "fieldnameref";
        }
    }
}

using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Pool.Commands
{
    /// <summary>
    /// Class determines get Pool values - Name of all poolref associated with Service Desks user has access to based on partition scope
    /// </summary>
    public class GetPools : SelectCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetPools"/> class.
        /// </summary>
        /// <param name="partitionID">The partition ID.</param>
        /// <param name="sessionID">The session ID.</param>
        /// <param name="scopeID">The scope ID.</param>
        public GetPools(decimal partitionID, decimal sessionID, decimal scopeID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@sessionID", sessionID);
            baseCommand.Parameters.AddWithValue("@scopeID", scopeID);

            // distinct stops a pool ref being repeated when several desks share it.
            BaseSqlStatement = @"select distinct p.poolref
                                FROM kasadmin.SDPool p
                                join kasadmin.orgServDeskDefn o on p.orgServDeskDefnFK = o.id";


            // The scope check runs per desk row through fn_ScopeCanAccessSD, and a pool is shown
            // only when it returns 1.
            BaseWhereSqlStatement = @"p.partitionID = @partitionID AND 
                dbo.fn_ScopeCanAccessSD(@sessionID, @scopeID, o.ref, @partitionID)=1";



            DefaultOrderBySqlStatement = "p.poolref";
        }
    }
}

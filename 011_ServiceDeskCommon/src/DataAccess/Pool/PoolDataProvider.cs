using Pridavex.AppFoundation.Data;
using ServiceDesk.Common.DataAccess.Pool.Commands;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.DataAccess.Pool
{
    /// <summary>
    /// Provides different data queries to SDPool table.
    /// </summary>
    public class PoolDataProvider
    {
        /// <summary>
        /// retrieves the pools of the service desks the scope can access
        /// </summary>
        /// <param name="partitionID">The partition ID.</param>
        /// <param name="sessionID">The session ID.</param>
        /// <param name="scopeID">The scope ID.</param>
        /// <returns></returns>
        public static DataObject GetPools(decimal partitionID, decimal sessionID, decimal scopeID)
        {
            // The result set is named "Pools" and sorted by poolref.
            return DataHelper.ExecuteDataObject(new GetPools(partitionID, sessionID, scopeID), "Pools", CommonStrings.ApplicationName);
        }
    }
}

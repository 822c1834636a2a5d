using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{
    /// <summary>
    /// Get-only query. Selects UseSSRS2k8rpts from InfoCenterConfig for a given partitionID.
    /// </summary>
    public class GetSQLReportVersion : SelectCommand
    {
        /// <summary>
        /// Returns the UseSSRS2k8rpts setting of the partition.
        /// </summary>
        public GetSQLReportVersion(decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            BaseSqlStatement = "SELECT UseSSRS2k8rpts FROM dbo.InfoCenterConfig WHERE partitionid = @partitionID";
        }
    }
}

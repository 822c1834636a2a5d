/*
 * Returns a partition's system preference by id as a single prefValue column, calling the scalar
 * function in the ksubscribers database through its three-part name.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{
    public class GetSystemPreferenceValue : SelectCommand
    {
        public GetSystemPreferenceValue(decimal partitionID, int preferenceID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@preferenceID", preferenceID);
            BaseSqlStatement = "SELECT [ksubscribers].[dbo].[fn_GetSystemPreferenceValueById] (@partitionID,@preferenceID) as prefValue";
        }
    }
}

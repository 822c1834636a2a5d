/*
 * Reads every defaults row of one partition. WITH(NOLOCK) reads without taking shared locks, so
 * rows another transaction has not yet committed can appear.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Defaults.Commands
{
    public class GetAllDefaults : SelectCommand
    {
        public GetAllDefaults(decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            BaseSqlStatement = "select * from JALDETRO.defaults WITH(NOLOCK)";
            BaseWhereSqlStatement = "partitionID = @partitionID";
        }                      
    }
}

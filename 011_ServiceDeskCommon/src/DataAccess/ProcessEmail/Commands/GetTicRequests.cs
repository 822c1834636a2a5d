/*
 * Runs the stored procedure kasadmin.spGetTicRequests for one partition and passes MaxTicRequests
 * along. Setting CommandType to StoredProcedure makes BaseSqlStatement the procedure name.
 */
using Pridavex.AppFoundation.Data;
using System.Data;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetTicRequests : SelectCommand
    {
        public GetTicRequests(decimal PartitionId, int MaxTicRequests)
        {
            baseCommand.Parameters.AddWithValue("@PartitionID", PartitionId);
            baseCommand.Parameters.AddWithValue("@MaxTicRequests", MaxTicRequests);

            BaseSqlStatement = "kasadmin.spGetTicRequests";
            CommandType = CommandType.StoredProcedure;
        }
    }
}


/*
 * Runs the stored procedure jaldetro.spGetQueuedTicketRequests for one partition, passing the
 * maximum number of requests to return.
 */
namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetQueuedTicketRequests : Pridavex.AppFoundation.Data.SelectCommand
    {
        public GetQueuedTicketRequests(decimal PartitionId, int MaxTicRequests)
            : base()
        {
             // add parameters to the data command
            baseCommand.Parameters.AddWithValue("@PartitionID", PartitionId);
            baseCommand.Parameters.AddWithValue("@MaxTicRequests", MaxTicRequests);

            // the stored procedure to run
            BaseSqlStatement = "jaldetro.spGetQueuedTicketRequests";

            // With StoredProcedure set, BaseSqlStatement is taken as the procedure name and the
            // two parameters are bound by name.
            CommandType = System.Data.CommandType.StoredProcedure;
        }
    }
}

/*
 * Records one run of a scheduled item as a new history row, binding each SQL placeholder to a
 * field of the ScheduledItemHistory passed to the constructor.
 */
using Pridavex.AppFoundation.Data;
using System.Data;
using ServiceDesk.Common.Models;

namespace ServiceDesk.Common.DataAccess.Scheduler.Commands
{
    public class AddScheduledItemHistory : NonQueryCommand
    {
        protected override void Initialize()
        {
            CommandType = CommandType.Text;

            // The column list and the VALUES list pair up by position, so both must keep the same
            // order, and each placeholder name must match a parameter added in the constructor.
            BaseSqlStatement = @"INSERT INTO JALDETRO.ScheduledItemHistory 
                                      (id, partitionId, ScheduledItemId, StartDate, EndDate, Message, DiagnosticInfo, StatusId) 
                                      VALUES
                                      (@ID, @PartitionId, @ScheduledItemId, @StartDate, @EndDate, @Message, @DiagnosticInfo, @StatusId)";
        }

        public AddScheduledItemHistory(ScheduledItemHistory schedItemHistory)
        {
            // AddWithValue infers each parameter's database type from the .NET type of the model
            // value.
            baseCommand.Parameters.AddWithValue("@ID", schedItemHistory.Id);
            baseCommand.Parameters.AddWithValue("@PartitionId", schedItemHistory.PartitionId);
            baseCommand.Parameters.AddWithValue("@ScheduledItemId", schedItemHistory.ScheduledItemId);
            baseCommand.Parameters.AddWithValue("@StartDate", schedItemHistory.StartDate);
            baseCommand.Parameters.AddWithValue("@EndDate", schedItemHistory.EndDate);
            baseCommand.Parameters.AddWithValue("@Message", schedItemHistory.Message);
            baseCommand.Parameters.AddWithValue("@DiagnosticInfo", schedItemHistory.DiagnosticInfo);
            // The Status enum is cast to its integer, so StatusId stores the number rather than
            // the name.
            baseCommand.Parameters.AddWithValue("@StatusId", (int)schedItemHistory.Status);
        }
    }
}

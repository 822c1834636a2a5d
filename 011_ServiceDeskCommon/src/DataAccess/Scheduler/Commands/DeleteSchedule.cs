/*
 * Deletes one scheduled item and its history rows in a single text batch, keyed by the id passed
 * to the constructor.
 */
using System.Data;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Scheduler.Commands
{
    public class DeleteSchedule : NonQueryCommand
    {
        protected override void Initialize()
        {
            CommandType = CommandType.Text;
            // Both statements read the same @ID value, so one bound parameter removes the item row
            // and every history row that refers to it.
            BaseSqlStatement = @"DELETE FROM JALDETRO.ScheduledItem WHERE id=@ID
                                  DELETE FROM JALDETRO.ScheduledItemHistory WHERE ScheduledItemId=@ID";
        }

        public DeleteSchedule(decimal scheduleItemId)
        {
            baseCommand.Parameters.AddWithValue("@ID", scheduleItemId);
        }
    }
}

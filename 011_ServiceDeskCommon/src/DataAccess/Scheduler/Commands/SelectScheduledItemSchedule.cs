/*
 * Query command that selects every column of the calendar schedule rows whose relatedObjectFK
 * equals one scheduled item id, bound as a decimal parameter given to the constructor.
 */
using System.Data;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Scheduler.Commands {
    public class SelectScheduledItemSchedule : SelectCommand {
        protected override void Initialize() {
            this.CommandType = CommandType.Text;
            this.BaseSqlStatement =
                "SELECT * FROM dbo.orgCalendarSchedule WHERE relatedObjectFK = @ScheduledItemId";
        }
        #region constructors

        public SelectScheduledItemSchedule (decimal scheduledItemId) {
            this.ScheduledItemId = scheduledItemId;
        }
        #endregion

        #region Parameters
        public decimal ScheduledItemId {
            // Returns the bound value, or 0 when the parameter has not been added yet.
            get {
                if (baseCommand.Parameters.Contains("@ScheduledItemId"))
                    return (decimal) baseCommand.Parameters["@ScheduledItemId"].Value;
                return 0;
            }
            // Updates an existing parameter in place or adds a decimal of size 26, so setting the
            // id again never adds a second @ScheduledItemId.
            set {
                if (baseCommand.Parameters.Contains("@ScheduledItemId"))
                    baseCommand.Parameters["@ScheduledItemId"].Value = value;
                else
                    baseCommand.Parameters.Add("@ScheduledItemId", SqlDbType.Decimal, 26).Value = value;
            }
        }
        #endregion
    }
}

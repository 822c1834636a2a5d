/*
 * Maps a scheduled item id to the id of the org calendar schedule whose RelatedObjectFK points at
 * it, returning a single value. When no schedule is linked, the value is -1.
 */
using System;
using System.Data;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Scheduler.Commands
{
    public class GetOrgCalSchedIdFromOurSchedId : NonQueryCommand
    {
        protected override void Initialize()
        {
            CommandType = CommandType.Text;
            // ISNULL turns the NULL of an empty subquery into -1, so callers get that value
            // instead of NULL; if two schedule rows share the same RelatedObjectFK, SQL Server
            // raises an error because the scalar subquery returns more than one row.
            BaseSqlStatement = @"SELECT ISNULL((SELECT id FROM orgCalendarSchedule WHERE RelatedObjectFK = @ScheduledItemId), -1)";
        }

        public GetOrgCalSchedIdFromOurSchedId(decimal scheduledItemId)
        {
            ScheduledItemId = scheduledItemId;
        }

        public decimal ScheduledItemId
        {
            get
            {
                // The getter gives 0 only before the parameter is added; the constructor adds it
                // on creation.
                if (baseCommand.Parameters.Contains("@ScheduledItemId"))
                {
                    return (decimal)baseCommand.Parameters["@ScheduledItemId"].Value;
                }
                return new Decimal(0);
            }
            set
            {
                if (baseCommand.Parameters.Contains("@ScheduledItemId"))
                {
                    baseCommand.Parameters["@ScheduledItemId"].Value = value;
                }
                else
                {
                    baseCommand.Parameters.Add("@ScheduledItemId", SqlDbType.Decimal, 26).Value = value;
                }
            }
        }
    }
}

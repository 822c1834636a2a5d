/*
 * Selects the earliest ScheduledDate among the event instances of one org calendar schedule, plus
 * 1, as NextRun. The schedule id is bound once through the constructor.
 */
using System;
using System.Data;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Scheduler.Commands
{
    public class GetNextNextRunForScheduledItem : NonQueryCommand
    {
        protected override void Initialize()
        {
            CommandType = CommandType.Text;
            // MIN over no matching rows is NULL, and NULL plus 1 stays NULL, so a schedule with no
            // event instances gives a NULL NextRun.
            BaseSqlStatement = @"SELECT MIN(ei.ScheduledDate)+1 AS NextRun 
                                      FROM hermes.eventinstance ei";


            // Only instances of the schedule bound in @OrgCalendarScheduleId are counted toward
            // the minimum.
            BaseWhereSqlStatement = @"ei.orgCalendarScheduleId = @OrgCalendarScheduleId";
        }

        public GetNextNextRunForScheduledItem(decimal orgCalendarScheduleId)
        {
            OrgCalendarScheduleId = orgCalendarScheduleId;
        }

        public decimal OrgCalendarScheduleId
        {
            get
            {
                // Returns 0 until the parameter exists; the constructor always sets it, so a
                // constructed command reads back its id.
                if (baseCommand.Parameters.Contains("@OrgCalendarScheduleId"))
                {
                    return (decimal)baseCommand.Parameters["@OrgCalendarScheduleId"].Value;
                }
                return new Decimal(0);
            }
            set
            {
                if (baseCommand.Parameters.Contains("@OrgCalendarScheduleId"))
                {
                    baseCommand.Parameters["@OrgCalendarScheduleId"].Value = value;
                }
                else
                {
                    baseCommand.Parameters.Add("@OrgCalendarScheduleId", SqlDbType.Decimal, 26).Value = value;
                }
            }
        }
    }
}

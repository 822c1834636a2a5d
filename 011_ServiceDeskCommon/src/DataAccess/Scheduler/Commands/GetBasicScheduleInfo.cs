/*
 * Reads one org calendar schedule by id, joined with its generated schedule text and with the
 * scheduled item it points to through relatedObjectFK. The constructor stores the three ids as SQL
 * parameters through the properties below. The same @OrgCalendarScheduleId value feeds both the
 * text function and the where filter, so the function and the outer query always look at the same
 * schedule.
 */
using System;
using System.Data;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Scheduler.Commands
{
    public class GetBasicScheduleInfo : SelectCommand
    {
        protected override void Initialize()
        {
            CommandType = CommandType.Text;
            // NextRun is the earliest pending event instance date and LastRan the latest
            // completion date in the history table; when no rows match the schedule, MIN or MAX
            // gives NULL for that column.
            BaseSqlStatement = @"SELECT ocs.id as orgSchedId, recurrenceType, txt.Recurrence, txt.Frequency, txt.[Range],
                                        (SELECT MIN(ei.ScheduledDate) FROM hermes.eventinstance ei WHERE ei.orgCalendarScheduleId = ocs.id) AS NextRun,
                                        (SELECT MAX(eih.CompletedDate) FROM hermes.EventInstanceHistory eih WHERE eih.orgCalendarScheduleId = ocs.id) AS LastRan,
                                        si.id, si.Name
                                         --Last Run from our own table?, like Reporting. When we Process, we will populate, rather than try to merge from Hermes.EventInstanceHistory
                                      FROM OrgCalendarSchedule ocs 
                                      LEFT JOIN dbo.fn_orgCalendarSchedule_GetScheduleText(@PartitionId, @AdminId, @OrgCalendarScheduleId) txt ON txt.id = ocs.id
                                      LEFT JOIN JALDETRO.ScheduledItem si ON si.id = ocs.relatedObjectFK";

            BaseWhereSqlStatement = @"ocs.id = @OrgCalendarScheduleId";
        }

        public GetBasicScheduleInfo(decimal orgCalendarScheduleId, decimal partitionId, int adminId)
        {
            OrgCalendarScheduleId = orgCalendarScheduleId;
            PartitionId = partitionId;
            AdminId = adminId;
        }

        public decimal OrgCalendarScheduleId
        {
            get
            {
                // The getter reads back the bound value, or returns 0 when the parameter has not
                // been added yet.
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
                    // The first set adds the parameter with an explicit decimal type and size 26;
                    // later sets only replace its value, so the parameter is never added twice.
                    baseCommand.Parameters.Add("@OrgCalendarScheduleId", SqlDbType.Decimal, 26).Value = value;
                }
            }
        }

        public decimal PartitionId
        {
            get
            {
                if (baseCommand.Parameters.Contains("@PartitionId"))
                {
                    return (decimal)baseCommand.Parameters["@PartitionId"].Value;
                }
                return new Decimal(0);
            }
            set
            {
                if (baseCommand.Parameters.Contains("@PartitionId"))
                {
                    baseCommand.Parameters["@PartitionId"].Value = value;
                }
                else
                {
                    baseCommand.Parameters.Add("@PartitionId", SqlDbType.Decimal, 26).Value = value;
                }
            }
        }

        /// <summary>
        /// AdminId is bound as an int rather than a decimal, so the getter casts the stored value
        /// back to int.
        /// </summary>
        public int AdminId
        {
            get
            {
                if (baseCommand.Parameters.Contains("@AdminId"))
                {
                    return (int)baseCommand.Parameters["@AdminId"].Value;
                }
                return 0;
            }
            set
            {
                if (baseCommand.Parameters.Contains("@AdminId"))
                {
                    baseCommand.Parameters["@AdminId"].Value = value;
                }
                else
                {
                    // Same add-once, then overwrite pattern as the decimal properties, but with no
                    // size since the type is int.
                    baseCommand.Parameters.Add("@AdminId", SqlDbType.Int).Value = value;
                }
            }
        }

    }
}

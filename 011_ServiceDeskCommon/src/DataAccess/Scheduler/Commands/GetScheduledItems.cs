/*
 * Lists the scheduled items of one partition with their stored schedule text, range, last and next
 * run times and last status. It also gives the id of the linked org calendar schedule, if one
 * exists.
 */
using System;
using System.Data;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Scheduler.Commands
{
    public class GetScheduledItems : SelectCommand
    {
        protected override void Initialize()
        {
            CommandType = CommandType.Text;
            // The left join keeps items with no linked schedule, with orgSchedId NULL; an item
            // linked by two schedule rows appears once for each of them.
            BaseSqlStatement =
                @"SELECT si.id, si.partitionId, si.Name, si.ItemTypeId, si.scheduleText, si.Range, si.LastRanDateTime as LastRan, 
                                             si.LastRanStatusId, si.NextRunDateTime as NextRun, ocs.id as orgSchedId
                                             FROM JALDETRO.ScheduledItem si
                                             LEFT JOIN OrgCalendarSchedule ocs ON ocs.relatedObjectFK = si.id";
         
            // Only items whose partitionId equals the bound @PartitionId are returned.
            BaseWhereSqlStatement = "si.partitionId=@PartitionId";
        }

        public GetScheduledItems(decimal partitionId)
        {
            PartitionId = partitionId;
        }

        public decimal PartitionId
        {
            get
            {
                // The getter returns 0 before the parameter is added; the constructor adds it, so
                // a constructed command reports its partition.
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
                    // The parameter is added once as a decimal of size 26; any later set only
                    // changes its value.
                    baseCommand.Parameters.Add("@PartitionId", SqlDbType.Decimal, 26).Value = value;
                }
            }
        }
    }
}

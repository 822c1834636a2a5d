/*
 * Holds one scheduled job's identity, schedule text, range and run times, either blank or loaded
 * from a DataRecord.
 */
using System;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.Models
{
    public class ScheduledItem
    {
        /// <summary>
        /// Strings start empty rather than null; numbers stay 0, dates stay DateTime.MinValue, and
        /// Schedule stays null.
        /// </summary>
        public ScheduledItem()
        {
            this.Name = string.Empty;
            this.ScheduleText = string.Empty;
            this.Range = string.Empty;
            this.Schedule = null;
        }

        /// <summary>
        /// Fills every property except AdminId and Schedule, which keep 0 and null; missing date
        /// columns give DateTime.MinValue.
        /// </summary>
        public ScheduledItem(DataRecord dr)
        {

            this.Id = dr.FindValue<decimal>("id", 0);
            this.PartitionId = dr.FindValue<decimal>("partitionId", 0);
            this.ItemTypeId = dr.FindValue<int>("ItemTypeId", 0);
            this.Name = dr.FindValue<string>("Name", string.Empty);
            this.ScheduleText = dr.FindValue<string>("ScheduleText", string.Empty);
            this.Range = dr.FindValue<string>("Range", string.Empty);
            this.LastRan = dr.FindValue<DateTime>("LastRan", DateTime.MinValue);
            this.LastRanStatusId = dr.FindValue<int>("LastRanStatusId", 0);
            this.NextRun = dr.FindValue<DateTime>("NextRun", DateTime.MinValue);
            // OrgCalScheduleId comes from the column "orgSchedId", not from a column of the same
            // name.
            this.OrgCalScheduleId = dr.FindValue<decimal>("orgSchedId", 0);

        }

        public decimal Id { get; set; }
        public decimal PartitionId { get; set; }
        public int AdminId { get; set; }
        public int ItemTypeId { get; set; }
        public string Name { get; set; }
        public string ScheduleText { get; set; }
        public string Range { get; set; }
        public DateTime LastRan { get; set; }
        public int LastRanStatusId { get; set; }
        public DateTime NextRun { get; set; }
        public decimal OrgCalScheduleId { get; set; }
        public DataObject Schedule { get; set; }
    }
}

/*
 * Holds one run record of a scheduled item: start and end times, message, diagnostic text and
 * status. It is either blank with empty strings or loaded from a DataRecord.
 */
using System;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.enums;

namespace ServiceDesk.Common.Models
{
    public class ScheduledItemHistory
    {
        public ScheduledItemHistory()
        {
            this.Message = string.Empty;
            this.DiagnosticInfo = string.Empty;
        }

        public ScheduledItemHistory(DataRecord dr)
        {

            this.Id = dr.FindValue<decimal>("id", 0);
            this.PartitionId = dr.FindValue<decimal>("PartitionId", 0);
            this.ScheduledItemId = dr.FindValue<decimal>("ScheduledItemId", 0);
            // Missing dates fall back to DateTime.MinValue.
            this.StartDate = dr.FindValue<DateTime>("StartDate", DateTime.MinValue);
            this.EndDate = dr.FindValue<DateTime>("EndDate", DateTime.MinValue);
            this.Message = dr.FindValue<string>("Message",string.Empty);
            this.DiagnosticInfo = dr.FindValue<string>("DiagnosticInfo", string.Empty);
            // The integer StatusId is cast straight to eScheduleStatus. A missing column gives 0,
            // and a number with no named member still casts without error.
            this.Status = (eScheduleStatus)dr.FindValue<int>("StatusId",0);

        }

        public decimal Id { get; set; }
        public decimal PartitionId{ get; set; }
        public decimal ScheduledItemId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Message { get; set; }
        public string DiagnosticInfo { get; set; }
        public eScheduleStatus Status { get; set; }
     
    }
}

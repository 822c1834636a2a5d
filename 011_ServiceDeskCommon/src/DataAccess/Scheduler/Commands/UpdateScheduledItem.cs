using System;
using System.Data;
using ServiceDesk.Common.Models;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Scheduler.Commands {
    /// <summary>
    /// Writes one scheduled item's schedule text, range and last and next run state back to
    /// JALDETRO.ScheduledItem, matched on its id.
    /// </summary>
    public class UpdateScheduledItem : NonQueryCommand {
        protected override void Initialize() {
            this.CommandType = CommandType.Text;
            this.BaseSqlStatement = @"UPDATE JALDETRO.ScheduledItem 
                                      SET ScheduleText=@ScheduleText, Range=@Range, LastRanDateTime=@LastRanDateTime, LastRanStatusId=@LastRanStatusId, NextRunDateTime=@NextRunDateTime";
            this.BaseWhereSqlStatement = "id=@ScheduledItemId";
        }

        #region constructors

        /// <summary>
        /// All parameters are bound here from the item. DateTime.MinValue in LastRan or NextRun
        /// means there was no run, and it is stored as NULL rather than as a date.
        /// </summary>
        public UpdateScheduledItem (ScheduledItem schedItem) {
            baseCommand.Parameters.AddWithValue("@ScheduledItemId", schedItem.Id);
            baseCommand.Parameters.AddWithValue("@ScheduleText", schedItem.ScheduleText);
            baseCommand.Parameters.AddWithValue("@Range", schedItem.Range);

            // if record has no last run...
            if (schedItem.LastRan != DateTime.MinValue) baseCommand.Parameters.AddWithValue("@LastRanDateTime", schedItem.LastRan);
            else baseCommand.Parameters.AddWithValue("@LastRanDateTime", DBNull.Value);

            baseCommand.Parameters.AddWithValue("@LastRanStatusId", schedItem.LastRanStatusId);

            // if record has no next run...
            if (schedItem.NextRun != DateTime.MinValue) baseCommand.Parameters.AddWithValue("@NextRunDateTime", schedItem.NextRun);
            else baseCommand.Parameters.AddWithValue("@NextRunDateTime", DBNull.Value);
        }
        #endregion


    }
}

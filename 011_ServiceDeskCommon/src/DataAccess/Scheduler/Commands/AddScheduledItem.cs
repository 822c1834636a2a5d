/*
 * Inserts one ScheduledItem as a row of JALDETRO.ScheduledItem. The SQL text is set in the
 * Initialize override while the constructor binds the nine named parameters it references, so a
 * placeholder renamed in one place must be renamed in the other.
 */
using System;

using System.Data;

using Pridavex.AppFoundation.Data;

using ServiceDesk.Common.Models;

namespace ServiceDesk.Common.DataAccess.Scheduler.Commands
{
    public class AddScheduledItem : NonQueryCommand
    {
        protected override void Initialize()
        {
            CommandType = CommandType.Text;
            BaseSqlStatement = @"INSERT INTO JALDETRO.ScheduledItem 
                                      (id, partitionId, ItemTypeId, ScheduleText, Range, LastRanDateTime, LastRanStatusId, NextRunDateTime, Name) 
                                      VALUES
                                      (@ID, @PartitionId, @ItemTypeId, @ScheduleText, @Range, @LastRanDateTime, @LastRanStatusId, @NextRunDateTime, @Name)";
        }

        /// <summary>
        /// The row id comes from the item; the insert does not generate one.
        /// </summary>
        public AddScheduledItem(ScheduledItem schedItem)
        {
            baseCommand.Parameters.AddWithValue("@ID", schedItem.Id);
            baseCommand.Parameters.AddWithValue("@PartitionId", schedItem.PartitionId);
            baseCommand.Parameters.AddWithValue("@ItemTypeId", schedItem.ItemTypeId);
            baseCommand.Parameters.AddWithValue("@ScheduleText", schedItem.ScheduleText);
            baseCommand.Parameters.AddWithValue("@Range", schedItem.Range);
            // LastRan equal to DateTime.MinValue, the default of a DateTime, is written as
            // database null instead of as that date.
            if (schedItem.LastRan != DateTime.MinValue)
            {
                baseCommand.Parameters.AddWithValue("@LastRanDateTime", schedItem.LastRan);
            }
            else
            {
                baseCommand.Parameters.AddWithValue("@LastRanDateTime", DBNull.Value);
            }
            baseCommand.Parameters.AddWithValue("@LastRanStatusId", schedItem.LastRanStatusId);
            // NextRun follows the same rule, so a MinValue next run is stored as null.
            if (schedItem.NextRun != DateTime.MinValue)
            {
                baseCommand.Parameters.AddWithValue("@NextRunDateTime", schedItem.NextRun);
            }
            else
            {
                baseCommand.Parameters.AddWithValue("@NextRunDateTime", DBNull.Value);
            }
            baseCommand.Parameters.AddWithValue("@Name", schedItem.Name);
        }
    }
}

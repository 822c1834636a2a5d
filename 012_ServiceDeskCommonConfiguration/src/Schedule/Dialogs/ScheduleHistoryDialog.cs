/*
 * Shows the run history of one schedule. Dialog_Start loads the schedule for the current
 * partition, copies the first record's fields into the root data record, and stores that
 * schedule's id as a marked object. The "ScheduleHistoryItems" data request handler later reads
 * that id back to fetch the history rows, so it depends on Dialog_Start having stored it.
 */
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;
using Pridavex.Model.Interaction;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Scheduler.Commands;
using ServiceDesk.Common.Models;
using System;

namespace ServiceDesk.CommonConfiguration.Schedule.Dialogs
{
    public class ScheduleHistoryDialog : DialogPage
    {
        protected override void XmlFile_Loading()
        {
           base.DialogFileName = "ServiceDesk\\CommonConfiguration\\Schedule\\Dialogs\\XML\\ScheduleHistoryDialogScreen.xml";
        }

        protected override void Dialog_Start()
        {
            base.Dialog_Start();

            try
            {
                // Only the first returned record is used. A null or empty result adds a system
                // error instead, and no marked object is stored.
                DataObject scheduleInfo = ScheduleProvider.GetScheduleInfo(this.PartitionId);

                if (scheduleInfo != null && scheduleInfo.DataRecord.Count > 0)
                {
                    ScheduledItem scheduledItem = new ScheduledItem(scheduleInfo.DataRecord[0]);

                    this.RootDataRecord.Add("id", scheduledItem.Id);
                    this.RootDataRecord.Add("Name", scheduledItem.Name);
                    this.RootDataRecord.Add("Recurrence", scheduledItem.ScheduleText);
                    this.RootDataRecord.Add("Range", scheduledItem.Range);
                    this.RootDataRecord.Add("NextRun", scheduledItem.NextRun);

                    // Stores the id as a one-item selection under "ScheduleHistory", which is the
                    // handle LoadScheduleHistoryItems reads on later data requests.
                    this.MarkedObjects.Add("ScheduleHistory", new StringCollection() { scheduledItem.Id.ToString() }, KS_SELECTION_MODES.SELECT);
                }
                else
                {
                    this.AddSystemError("Failed to retrieve scheduled item.", this.GetType().Name);
                }
            }
            catch (Exception ex)
            {
                this.AddSystemError("There was an error getting the history data.", ex);
            }
        }

        [DataRequestHandler("ScheduleHistoryItems")]
        private DataObject LoadScheduleHistoryItems(DataRequest value)
        {
            // Reads back the id that Dialog_Start stored under "ScheduleHistory".
            decimal id = CommonFunctions.GetIdFromMarkedObject(this.MarkedObjects.Find("ScheduleHistory"));

            DataObject rtn = ScheduleProvider.GetScheduleHistoryItems(value, id);

            return rtn;
        }
    }
}

/*
 * Builds the single record behind the "ActivateServiceDesk" load request. The record holds the
 * partition's service-desk active flag and five note colours. Each colour is read from the
 * partition's global values, with a fixed fallback used when no value is stored. For partition 1
 * only, the scheduler data is nested into the same record.
 */
namespace ServiceDesk.CommonConfiguration.GlobalSettings.ContextScreens {
    using Pridavex.AppFoundation.Common;
    using Pridavex.AppFoundation.Presentation;
    using Pridavex.Model.Interaction;
    using ServiceDesk.Common.DataAccess.Globals;
    using ServiceDesk.Common.DataAccess.Scheduler.Commands;

    /// <summary> Global Settings Context Screen</summary>
    public class GlobalSettingsContextScreen : ContextPage {

        /// <summary>Activate Service Desk record</summary>
        /// <param name="request">The request</param>
        /// <returns>DataObject</returns>
        [DataRequestHandler("ActivateServiceDesk", DataRequestType.LoadRecord)]
        private DataObject ActivateServiceDeskDataHandler(DataRequest request) {
            DataObject dataObject = new DataObject() { name = "ActivateServiceDesk" };
            DataRecord record = new DataRecord();
            // The key is the constant 1 because this object only ever carries this one record.
            record.Add("keyField", (object)1);
            record.Add("activateServiceDesk", (object)GlobalsDataProvider.GetServiceDeskActive(this.Partition));
            record.Add("system_note_color", (object)GlobalsDataProvider.SelectGlobalValue(this.Partition, "ColorSystem", "#FFCC00"));
            record.Add("private_note_color", (object)GlobalsDataProvider.SelectGlobalValue(this.Partition, "ColorPrivate", "#FFCC00"));
            record.Add("task_note_color", (object)GlobalsDataProvider.SelectGlobalValue(this.Partition, "ColorTask", "#66CCFF"));
            record.Add("hidden_task_note_color", (object)GlobalsDataProvider.SelectGlobalValue(this.Partition, "ColorHiddenTask", "#66CCFF"));
            record.Add("normal_note_color", (object)GlobalsDataProvider.SelectGlobalValue(this.Partition, "ColorNormal", "#FFFFFF"));
            // Other partitions get the record without any schedule data.
            if (this.PartitionId == 1)
                record.Add(this.ScheduleDataHandler());
            dataObject.DataRecord.Add(record);
            return dataObject;
        }

        /// <summary>Schedule</summary>
        /// <returns>DataObject</returns>
        private DataObject ScheduleDataHandler() {
            DataObject scheduleInfo = ScheduleProvider.GetScheduleInfo(this.PartitionId);
            // The provider's object is renamed before it is nested, so the record carries it under
            // this name.
            scheduleInfo.name = "vbo_Scheduler";
            return scheduleInfo;
        }
    }
}

// 012 common configuration through "Host interact": the global settings screen, holidays (list, add, edit,
// delete through HolidaysManager), my preferences, and the scheduler (next run, history).
using System;
using System.IO;
using System.Linq;
using Pridavex.Model.Interaction;
using Xunit;

namespace ServiceDesk.Tests
{
    /// <summary>
    /// Exercises the common configuration screens through Screens.Interact, each call carrying a
    /// controller, a command or data request and a partition id, and checks both the response and
    /// the database rows behind it. Most tests use a new partition. The scheduler tests use
    /// partition 1, whose scheduled item comes from installing its licence in
    /// PartitionOneScheduledItem. The holiday and preference tests run a dialog through its whole
    /// cycle: open it, read the mode it reports, then send that mode back as an interactive object
    /// beside the saved record. The next-run test puts the archiver's pending run back when it
    /// ends.
    /// </summary>
    public class CommonConfigurationScreenTests
    {
        /// <summary>
        /// Name of the interactive object that carries the holiday dialog's mode, "Add" or "Edit".
        /// </summary>
        private const string HolidayMode = "ServiceDesk.CommonConfiguration.Holidays.Dialogs.AddEditHoliday_Mode";
        /// <summary>
        /// Name of the interactive object that carries the preferences dialog's mode.
        /// </summary>
        private const string PreferencesMode = "ServiceDesk.CommonConfiguration.UserPreferences.Dialogs.UserPreferencesDialogScreen_Mode";

        /// <summary>Installs the licence of partition 1 as "Host send" does: its archiver schedule is the scheduler record.</summary>
        private static decimal PartitionOneScheduledItem()
        {
            // Host.Program.Send writes to the console. Its output goes to a throwaway writer, and
            // the original writer is restored in finally even if the assertion fails.
            TextWriter stdout = Console.Out;
            Console.SetOut(new StringWriter());
            try
            {
                // An exit code of 0 means the licence install succeeded.
                Assert.Equal(0, Host.Program.Send("ServiceDesk", "ServiceDesk.Common.Licensing", "InstallLicense", "1"));
            }
            finally
            {
                Console.SetOut(stdout);
            }
            // The query expects partition 1 to hold exactly one scheduled item after the install.
            return Db.Scalar<decimal>("SELECT id FROM JALDETRO.ScheduledItem WHERE partitionId = 1");
        }

        [Fact]
        public void GlobalSettingsShowActivationNoteColoursAndForPartitionOneTheScheduler()
        {
            decimal pid = Screens.NewPartition();
            // Only the task note colour is stored for the new partition, so the other two colours
            // come back as the screen's defaults, #FFCC00 and #FFFFFF.
            Db.Exec("INSERT INTO kasadmin.sdGlobals (id, partitionId, paramName, paramValue) VALUES (@id, @p, 'ColorTask', '#123456')", "@id", Db.NewId(), "@p", pid);
            string request = Screens.Request("controller=\"GlobalSettingsContextScreen\" dataRequestType=\"LoadRecord\"", "<DataRequest objectName=\"ActivateServiceDesk\" />");

            // A new partition has not activated the service desk, so it shows flag "N" and gets no
            // child data objects.
            DataRecord other = Screens.Interact(request, "PartitionId", pid).Data("ActivateServiceDesk").DataRecord.Single();

            Assert.Equal("N", other.FindValue<string>("activateServiceDesk"));
            Assert.Equal("#123456", other.FindValue<string>("task_note_color"));
            Assert.Equal("#FFCC00", other.FindValue<string>("system_note_color"));
            Assert.Equal("#FFFFFF", other.FindValue<string>("normal_note_color"));
            Assert.Empty(other.DataObjects);

            decimal itemId = PartitionOneScheduledItem();
            DataRecord first = Screens.Interact(request, "PartitionId", 1).Data("ActivateServiceDesk").DataRecord.Single();

            // The expected flag is read from partition 1's own application row and falls back to
            // "N" when the value is null. This way the assertion holds whether or not partition 1
            // was activated.
            Assert.Equal(Db.Scalar<string>("SELECT activatedFlag FROM dbo.partnerApp WHERE id = 18 AND partitionId = 1") ?? "N", first.FindValue<string>("activateServiceDesk"));
            // Partition 1 gets exactly one child object, the scheduler, whose record is the item
            // the licence install made.
            DataObject scheduler = Assert.Single(first.DataObjects);
            Assert.Equal("vbo_Scheduler", scheduler.name);
            Assert.Equal(itemId, scheduler.DataRecord.Single().FindValue<decimal>("id"));
            Assert.Equal("Daily Archiver", scheduler.DataRecord.Single().FindValue<string>("Name"));
        }

        [Fact]
        public void HolidaysAreAddedListedEditedAndDeleted()
        {
            decimal pid = Screens.NewPartition();

            // Add: the dialog opens in add mode from its controller, and the save adds the holiday.
            InteractionResponse opened = Screens.Interact(Screens.Request("controller=\"AddEditHoliday\" commandType=\"KS_CMD_INIT_SCREEN\" activeController=\"addkholidays\""), "PartitionId", pid);
            Assert.Equal("Add", opened.InteractiveObjects.Single(o => o.name == HolidayMode).Text);
            // The save carries the mode "Add" together with the record. The date is sent as
            // yyyy-MM-dd text.
            Screens.Interact(Screens.Request("controller=\"AddEditHoliday\" commandType=\"KS_CMD_INVOKE_ACTION\" eventName=\"Save\"",
                Screens.Interactive(HolidayMode, "Add") + Screens.Record("description", "Midsummer", "holidayDate", "2027-06-24")), "PartitionId", pid);

            // List.
            DataObject list = Screens.Interact(Screens.Request("controller=\"HolidaysContextScreen\" dataRequestType=\"LoadGrid\"", "<DataRequest objectName=\"holidays\" />"),
                "PartitionId", pid).Data("holidays");
            // Single also checks that the new partition holds exactly one holiday after the add.
            DataRecord row = list.DataRecord.Single();
            Assert.Equal("Midsummer", row.FindValue<string>("rowDesc"));
            Assert.Equal(new DateTime(2027, 6, 24), row.FindValue<DateTime>("holidayDate"));
            string holidayRef = row.FindValue<string>("ref");
            // The ref joins the holiday's year and description, so 2027 and Midsummer give
            // 2027Midsummer. Edit and delete both find the row by this ref.
            Assert.Equal("2027Midsummer", holidayRef);

            // Edit: opened on the marked row, the description is shown locked; the save changes the date only.
            InteractionResponse edit = Screens.Interact(Screens.Request("controller=\"AddEditHoliday\" commandType=\"KS_CMD_INIT_SCREEN\" activeController=\"chgkholidays\"",
                Screens.Marked("holidays", holidayRef)), "PartitionId", pid);
            Assert.Equal("Edit", edit.InteractiveObjects.Single(o => o.name == HolidayMode).Text);
            Assert.Equal("Midsummer", edit.RootDataObject.DataRecord[0].FindValue<string>("description"));
            Assert.Equal(holidayRef, edit.RootDataObject.DataRecord[0].FindValue<string>("chosenRef"));
            // The locked description keeps the ref, which is built from it, unchanged across the
            // edit.
            Assert.False(edit.Controls.Find<ViewStringField>("description").editable);
            Screens.Interact(Screens.Request("controller=\"AddEditHoliday\" commandType=\"KS_CMD_INVOKE_ACTION\" eventName=\"Save\"",
                Screens.Interactive(HolidayMode, "Edit") + Screens.Record("chosenRef", holidayRef, "description", "Midsummer", "holidayDate", "2027-06-25")), "PartitionId", pid);
            // chosenRef names the row to change. The stored date moves from 24 to 25 June while
            // the ref stays 2027Midsummer.
            Assert.Equal(new DateTime(2027, 6, 25), Db.Scalar<DateTime>("SELECT holidayDate FROM dbo.Holiday WHERE ref = @r AND partitionId = @p", "@r", holidayRef, "@p", pid));

            // Delete, from the windowless controller on the marked row.
            InteractionResponse deleted = Screens.Interact(Screens.Request("controller=\"DeleteHoliday\" commandType=\"KS_CMD_INIT_SCREEN\" eventName=\"DelKHolidays\"",
                Screens.Marked("holidays", holidayRef)), "PartitionId", pid);
            // The delete controller has no window, so its init command does the delete itself,
            // answers success and ends the dialog.
            Assert.Equal(KS_RESPONSE_CODES.KS_CODE_SUCCESS, deleted.Response.code);
            Assert.True(deleted.Response.endDialog);
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM dbo.Holiday WHERE partitionId = @p", "@p", pid));
        }

        [Fact]
        public void MyPreferencesAreAddedThenUpdated()
        {
            decimal pid = Screens.NewPartition();
            string open = Screens.Request("controller=\"UserPreferencesDialogScreen\" commandType=\"KS_CMD_INIT_SCREEN\"");

            InteractionResponse first = Screens.Interact(open, "PartitionId", pid);
            // A partition with no stored preferences shows the Inherited values and opens the
            // dialog in Add mode.
            Assert.Equal("Inherited", first.RootDataObject.DataRecord[0].FindValue<string>("PreferenceType"));
            string mode = first.InteractiveObjects.Single(o => o.name == PreferencesMode).Text;
            Assert.Equal("Add", mode);

            InteractionResponse saved = Screens.Interact(Screens.Request("controller=\"UserPreferencesDialogScreen\" commandType=\"KS_CMD_INVOKE_ACTION\" eventName=\"Save\"",
                Screens.Interactive(PreferencesMode, mode) + Screens.Record("refreshInterval", "5", "EmailSendDelay", "3", "date_color_picker_control_one", "#00FF00")), "PartitionId", pid);
            // A preferences save answers COMPLETED and ends the dialog, unlike the scheduler save,
            // which answers SET_CONFIGURATION_DIALOG_MODIFIED.
            Assert.Equal(KS_RESPONSE_CODES.COMPLETED, saved.Response.code);
            Assert.True(saved.Response.endDialog);

            InteractionResponse second = Screens.Interact(open, "PartitionId", pid);
            DataRecord shown = second.RootDataObject.DataRecord[0];
            // After the first save, the partition has its own row, shown as User with the saved
            // values, and the dialog now opens in Edit mode.
            Assert.Equal("User", shown.FindValue<string>("PreferenceType"));
            Assert.Equal(5, shown.FindValue<int>("refreshInterval"));
            Assert.Equal("#00FF00", shown.FindValue<string>("date_color_picker_control_one"));
            mode = second.InteractiveObjects.Single(o => o.name == PreferencesMode).Text;
            Assert.Equal("Edit", mode);

            Screens.Interact(Screens.Request("controller=\"UserPreferencesDialogScreen\" commandType=\"KS_CMD_INVOKE_ACTION\" eventName=\"Save\"",
                Screens.Interactive(PreferencesMode, mode) + Screens.Record("refreshInterval", "15")), "PartitionId", pid);
            // Still a single row, so the Edit save updated the row the Add save made rather than
            // inserting a second one.
            Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncidentAdmin WHERE partitionId = @p", "@p", pid));
            Assert.Equal(15, Db.Scalar<int>("SELECT refreshInterval FROM kasadmin.SDIncidentAdmin WHERE partitionId = @p", "@p", pid));
            // The row's ref joins "User" and the user name "admin" with "||".
            Assert.Equal("User||admin", Db.Scalar<string>("SELECT ref FROM kasadmin.SDIncidentAdmin WHERE partitionId = @p", "@p", pid));
        }

        /// <summary>
        /// Cuts a time down to the minute, dropping seconds and fractions. For example, 14:37:52.3
        /// becomes 14:37:00, so the value sent with whole seconds compares equal after it is
        /// stored.
        /// </summary>
        private static DateTime Minute(DateTime time) { return time.Date.AddHours(time.Hour).AddMinutes(time.Minute); }

        /// <summary>
        /// Saves the schedule dialog for partition 1, with the next run sent as local time in
        /// yyyy-MM-ddTHH:mm:ss form. The next-run test also uses it in its finally block to restore
        /// the earlier time.
        /// </summary>
        private static InteractionResponse SaveNextRun(DateTime nextRun)
        {
            return Screens.Interact(Screens.Request("controller=\"ScheduleDialogScreen\" commandType=\"SAVE\" eventName=\"Save\"",
                Screens.Record("NextRunTime", nextRun.ToString("yyyy-MM-ddTHH:mm:ss"))), "PartitionId", 1);
        }

        [Fact]
        public void SchedulerNextRunIsSavedToTheItemAndItsEvent()
        {
            decimal itemId = PartitionOneScheduledItem();
            InteractionResponse opened = Screens.Interact(Screens.Request("controller=\"ScheduleDialogScreen\" commandType=\"KS_CMD_INIT_SCREEN\""), "PartitionId", 1);
            DataRecord shown = opened.RootDataObject.DataRecord[0];
            Assert.Equal(itemId, shown.FindValue<decimal>("id"));
            Assert.Equal("Choose time to run scheduler:", shown.FindValue<string>("NextRunText"));
            // The item's next run: the earliest event instance with status 0 on the calendar
            // schedule related to the item.
            const string pendingRun = "SELECT MIN(ei.scheduledDate) FROM hermes.EventInstance ei JOIN dbo.orgCalendarSchedule ocs ON ocs.id = ei.orgCalendarScheduleId " +
                                      "WHERE ocs.relatedObjectFK = @id AND ei.statusId = 0";
            // The current pending run is kept so the finally block can put it back.
            DateTime before = Db.Scalar<DateTime>(pendingRun, "@id", itemId);
            // A future time three days and an hour ahead, cut to the minute.
            DateTime chosen = Minute(DateTime.Now.AddDays(3).AddHours(1));
            try
            {
                InteractionResponse saved = SaveNextRun(chosen);

                // A single save moves the time in four places: the item's NextRunDateTime, its
                // pending event, the calendar schedule's start and the item's ScheduleText, which
                // reads "Daily at HH:mm".
                Assert.Equal(KS_RESPONSE_CODES.SET_CONFIGURATION_DIALOG_MODIFIED, saved.Response.code);
                Assert.Equal(chosen, Db.Scalar<DateTime>("SELECT NextRunDateTime FROM JALDETRO.ScheduledItem WHERE id = @id", "@id", itemId));
                Assert.Equal(chosen, Db.Scalar<DateTime>(pendingRun, "@id", itemId));
                Assert.Equal(chosen, Db.Scalar<DateTime>("SELECT startTimeFrom FROM dbo.orgCalendarSchedule WHERE relatedObjectFK = @id", "@id", itemId));
                Assert.Equal(string.Format("Daily at {0:HH:mm}", chosen), Db.Scalar<string>("SELECT ScheduleText FROM JALDETRO.ScheduledItem WHERE id = @id", "@id", itemId));
            }
            finally
            {
                // The archiver's pending run goes back to when it was, for the other tests' event runs.
                SaveNextRun(before);
            }
        }

        [Fact]
        public void SchedulerHistoryListsTheRunsOfTheItem()
        {
            decimal itemId = PartitionOneScheduledItem();
            // A unique message lets Contains pick out this run among any others in the history.
            string message = "History run " + Db.NewId();
            Db.Exec("INSERT INTO JALDETRO.ScheduledItemHistory (id, partitionId, ScheduledItemId, StartDate, EndDate, Message, StatusId) " +
                    "VALUES (@id, 1, @item, GETDATE(), GETDATE(), @message, 3)", "@id", Db.NewId(), "@item", itemId, "@message", message);

            InteractionResponse response = Screens.Interact(Screens.Request("controller=\"ScheduleHistoryDialog\" commandType=\"KS_CMD_INIT_SCREEN\"",
                "<DataRequest objectName=\"ScheduleHistoryItems\" />"), "PartitionId", 1);

            Assert.Equal(itemId, response.RootDataObject.DataRecord[0].FindValue<decimal>("id"));
            Assert.Equal("Daily Archiver", response.RootDataObject.DataRecord[0].FindValue<string>("Name"));
            // The response marks the scheduled item's id as the single ScheduleHistory selection.
            Assert.Equal(itemId.ToString(), response.MarkedObjects.Find("ScheduleHistory").ID.Single());
            // Contains is used instead of a count, because partition 1's history may already hold
            // runs from other tests.
            Assert.Contains(response.Data("ScheduleHistoryItems").DataRecord, r => r.FindValue<string>("Message") == message && r.FindValue<int>("StatusId") == 3);
        }
    }
}

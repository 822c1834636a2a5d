// Licence install/activate/deactivate/uninstall (ServiceDesk.Common.Licensing) and the daily schedule
// they set up (DailySchedule, reached through the archiver event by "Host events").
using System;
using Xunit;

namespace ServiceDesk.Tests
{
    /// <summary>
    /// Every test here works on partition 1's one archiver item and its event, so what one test
    /// leaves behind is what the next one sees. That includes a due event instance or an existing
    /// schedule. The assembly turns off parallel test runs, which keeps these shared rows from
    /// being changed by two tests at once.
    /// </summary>
    public class ScheduleJobTests
    {
        /// <summary>
        /// The endpoint class that takes the licence jobs. Each test passes the job name, and the
        /// partition id as text, to Jobs.Send.
        /// </summary>
        private const string Licensing = "ServiceDesk.Common.Licensing";
        /// <summary>
        /// The exact eventEndpoint the archiver's event must carry. The install test also counts
        /// events by it, to show that a second install adds none.
        /// </summary>
        private const string DailyEndpoint = "ServiceDesk.ServiceDesk.Common.DailySchedule";

        /// <summary>The archiver's scheduled item of partition 1 (the scheduler screen may have rescheduled it since).</summary>
        private static decimal ArchiverItemId()
        {
            // Db.Scalar maps a missing row to default(T), so this gives 0, not an error, when
            // partition 1 has no item of that name.
            return Db.Scalar<decimal>("SELECT id FROM JALDETRO.ScheduledItem WHERE partitionId = 1 AND Name = 'Daily Archiver'");
        }

        /// <summary>The event of the archiver's calendar schedule.</summary>
        private static int ArchiverEventId()
        {
            // MIN picks one event when the item's calendar schedule has several. With none, MIN
            // yields NULL, which Db.Scalar turns into 0; the install test's eventId > 0 check
            // catches that case.
            return Db.Scalar<int>("SELECT MIN(e.EventID) FROM hermes.Event e JOIN dbo.orgCalendarSchedule ocs ON ocs.id = e.orgCalendarScheduleId " +
                                  "WHERE ocs.relatedObjectFK = @item", "@item", ArchiverItemId());
        }

        /// <summary>
        /// Asserts a zero return code, so a failed install stops the calling test at once instead
        /// of showing up later as missing rows.
        /// </summary>
        private static void InstallPartitionOne()
        {
            string output;
            Assert.Equal(0, Jobs.Send(Licensing, "InstallLicense", "1", out output));
        }

        [Fact]
        public void InstallForPartitionOneAddsTheArchiverScheduleAndTheRteDefault()
        {
            // Done before the try, so the finally only runs events once the install has succeeded.
            InstallPartitionOne();
            try
            {
                int eventId = ArchiverEventId();
                Assert.True(eventId > 0);
                Assert.Equal(DailyEndpoint, Db.Scalar<string>("SELECT eventEndpoint FROM hermes.Event WHERE EventID = @id", "@id", eventId));
                // The event's data column holds the archiver item's id, which is how the event is
                // tied to that item. The due-event test later finds that item's history and status
                // updated after the event runs.
                Assert.Equal(ArchiverItemId(), Db.Scalar<decimal>("SELECT data FROM hermes.Event WHERE EventID = @id", "@id", eventId));
                Assert.Equal(22, Db.Scalar<int>("SELECT eventIntervalTypeId FROM hermes.Event WHERE EventID = @id", "@id", eventId));
                Assert.Equal(new DateTime(2199, 12, 31), Db.Scalar<DateTime>("SELECT expirationDate FROM hermes.Event WHERE EventID = @id", "@id", eventId));
                // The same defaults row is also checked for a fresh partition in the next test, so
                // install writes it whatever the partition.
                Assert.Equal("1000000", Db.Scalar<string>("SELECT value FROM JALDETRO.defaults WHERE partitionId = 1 AND relatedObjectId = 12"));

                // A second install adds no second schedule or event.
                int events = Db.Scalar<int>("SELECT COUNT(*) FROM hermes.Event WHERE eventEndpoint = @e", "@e", DailyEndpoint);
                // Both counts are taken after the first install and compared after the second. The
                // event count covers every event on the daily endpoint, not only partition 1's.
                int items = Db.Scalar<int>("SELECT COUNT(*) FROM JALDETRO.ScheduledItem WHERE partitionId = 1");
                InstallPartitionOne();
                Assert.Equal(items, Db.Scalar<int>("SELECT COUNT(*) FROM JALDETRO.ScheduledItem WHERE partitionId = 1"));
                Assert.Equal(events, Db.Scalar<int>("SELECT COUNT(*) FROM hermes.Event WHERE eventEndpoint = @e", "@e", DailyEndpoint));
            }
            finally
            {
                // The archiver's run is due (at once after a fresh install): run it here, as the
                // platform would, so that no due event is left for another test's events run.
                Jobs.Events();
            }
        }

        [Fact]
        public void InstallForAnotherPartitionSendsCreateDeskEndpointAndAddsTheRteDefault()
        {
            // A fresh partition starts with no desks, defaults or items, so the exact counts 1, 1
            // and 0 below hold no matter what earlier tests did.
            decimal pid = Jobs.NewPartition();

            string output;
            int rc = Jobs.Send(Licensing, "InstallLicense", pid.ToString(), out output);

            Assert.Equal(0, rc);
            // 009's CreateDeskEndpoint creates the partition's basic desk from its seed file.
            Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.orgServDeskDefn WHERE partitionId = @p AND ref = 'Customer_SD_Basic'", "@p", pid));
            Assert.Equal("1000000", Db.Scalar<string>("SELECT value FROM JALDETRO.defaults WHERE partitionId = @p AND relatedObjectId = 12", "@p", pid));
            // Only partition 1 gets the archiver's scheduled item. Here the partition receives the
            // desk and the default but no schedule.
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM JALDETRO.ScheduledItem WHERE partitionId = @p", "@p", pid));
        }

        [Fact]
        public void ActivateDeactivateAndUninstallTakeThePartitionAndChangeNothing()
        {
            decimal pid = Jobs.NewPartition();
            foreach (string job in new[] { "ActivateLicense", "DeactivateLicense", "UninstallLicense" })
            {
                string output;
                Assert.Equal(0, Jobs.Send(Licensing, job, pid.ToString(), out output));
                // Each of the three jobs returns 0 for a real partition id and 1 for text that is
                // not one. Both cases are checked per job, in the order activate, deactivate,
                // uninstall.
                Assert.Equal(1, Jobs.Send(Licensing, job, "not a partition", out output));
            }
            // Unlike install, none of these jobs writes a defaults row for the partition.
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM JALDETRO.defaults WHERE partitionId = @p", "@p", pid));
        }

        [Fact]
        public void DueArchiverEventRunsTheDailyScheduleForEachDesk()
        {
            InstallPartitionOne();
            int eventId = ArchiverEventId();
            decimal itemId = ArchiverItemId();
            decimal pid = Jobs.NewPartition();
            // The numbers given to AddDesk and AddTicket are chosen so that the ticket made with
            // 40 is archived and the one made with 10 is not, as the asserts below expect.
            decimal desk = Jobs.AddDesk(pid, "Daily" + pid, 30);
            decimal old = Jobs.AddTicket(pid, desk, 40), recent = Jobs.AddTicket(pid, desk, 10);
            // Set one second back so that a history row started in the same second as this line
            // still passes StartDate >= @start.
            DateTime start = DateTime.Now.AddSeconds(-1);
            // The day's run is due (it may have run already today in this test run).
            Db.Exec("UPDATE hermes.EventInstance SET scheduledDate = DATEADD(minute, -1, GETDATE()) WHERE EventID = @id AND statusId = 0", "@id", eventId);

            // Events runs every due event and returns its output. The check looks for "Event <id>
            // " with a trailing space, so id 12 would not match a line for event 123.
            string output = Jobs.Events();

            Assert.Contains("Event " + eventId + " ", output);
            Assert.Equal("Y", Db.Scalar<string>("SELECT sdArchieveFlag FROM kasadmin.SDIncident WHERE id = @id", "@id", old));
            Assert.Equal("N", Db.Scalar<string>("SELECT sdArchieveFlag FROM kasadmin.SDIncident WHERE id = @id", "@id", recent));
            Assert.Equal("Completed Successfully", Db.Scalar<string>(
                "SELECT TOP 1 Message FROM JALDETRO.ScheduledItemHistory WHERE ScheduledItemId = @id AND StartDate >= @start ORDER BY StartDate DESC",
                "@id", itemId, "@start", start));
            Assert.Equal(3, Db.Scalar<int>("SELECT LastRanStatusId FROM JALDETRO.ScheduledItem WHERE id = @id", "@id", itemId));
            // After the run, the pending instance (statusId 0) is due again only in the future, so
            // the next events run of another test does not run the archiver again.
            Assert.True(Db.Scalar<DateTime>("SELECT scheduledDate FROM hermes.EventInstance WHERE EventID = @id AND statusId = 0", "@id", eventId) > DateTime.Now);
        }
    }
}

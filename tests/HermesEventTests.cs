// Hermes messages and events: the host's "send" and "events" verbs (Host.Program.Send, Host.Program.Events)
// reaching 011's background tasks, and the helpers the job tests share.
using System;
using System.IO;
using System.Linq;
using Hermes;
using Xunit;

namespace ServiceDesk.Tests
{
    /// <summary>Starts jobs as the host does, and puts the rows they work on in place.</summary>
    public static class Jobs
    {
        /// <summary>A fresh partition, so that a job sees only the test's own rows.</summary>
        public static decimal NewPartition() { return 1000 + Db.NewId() % 1000000000; }

        /// <summary>Sends data to (ServiceDesk, plugin, class) as "Host send" does; returns the exit code and what it printed.</summary>
        public static int Send(string plugin, string className, string data, out string output)
        {
            // Both streams go into one writer, so the output holds error lines and normal lines in
            // the order they were written.
            TextWriter stdout = Console.Out, stderr = Console.Error;
            var captured = new StringWriter();
            Console.SetOut(captured);
            Console.SetError(captured);
            try
            {
                return Host.Program.Send("ServiceDesk", plugin, className, data);
            }
            finally
            {
                // The console is restored in finally, so an exception from the host does not leave
                // later tests writing into this writer. The output is read after that, once the
                // host has finished writing.
                Console.SetOut(stdout);
                Console.SetError(stderr);
                output = captured.ToString();
            }
        }

        /// <summary>Sends to ServiceDesk.Common and expects the host's exit code 0.</summary>
        public static void Send(string className, string data)
        {
            string output;
            int rc = Send("ServiceDesk.Common", className, data, out output);
            // On a nonzero exit, the assert message carries the class name and everything the host
            // printed, so a failing job shows its own error.
            Assert.True(rc == 0, className + ": " + output);
        }

        /// <summary>Runs the due events as "Host events" does; returns what it printed.</summary>
        public static string Events()
        {
            // This is the same capture as Send. If the host throws, nothing is returned: the
            // exception passes through after the console is restored.
            TextWriter stdout = Console.Out, stderr = Console.Error;
            var captured = new StringWriter();
            Console.SetOut(captured);
            Console.SetError(captured);
            try
            {
                Host.Program.Events();
            }
            finally
            {
                Console.SetOut(stdout);
                Console.SetError(stderr);
            }
            return captured.ToString();
        }

        /// <summary>
        /// Adds a desk row in the partition with template type 1 and the given autoArchiveTime,
        /// which is 90 unless passed. It returns the new id so that tickets and custom fields can
        /// point at the desk.
        /// </summary>
        public static decimal AddDesk(decimal partitionId, string deskRef, int autoArchiveTime = 90)
        {
            decimal id = Db.NewId();
            Db.Exec("INSERT INTO kasadmin.orgServDeskDefn (id, ref, partitionId, templateType, autoArchiveTime) VALUES (@id, @ref, @p, 1, @days)",
                "@id", id, "@ref", deskRef, "@p", partitionId, "@days", autoArchiveTime);
            return id;
        }

        /// <summary>A ticket of the desk, closed that many days ago (open when closedDaysAgo is null).</summary>
        public static decimal AddTicket(decimal partitionId, decimal deskId, int? closedDaysAgo, decimal? categoryId = null)
        {
            decimal id = Db.NewId();
            // An open ticket is stored with flag 'N' and a closedDateTime of now, since
            // closedDaysAgo falls back to 0. A closed one gets 'Y' and a date that many days back,
            // so 30 gives now minus 30 days. Every ticket starts with archive flag 'N' and takes
            // "T" plus its id as ref.
            Db.Exec("INSERT INTO kasadmin.SDIncident (id, ref, partitionId, orgServDeskDefnFK, incidentClosedFlag, closedDateTime, sdArchieveFlag, sdCategoryFK, creationDateTime) " +
                    "VALUES (@id, @ref, @p, @desk, @closed, DATEADD(day, -@days, GETDATE()), 'N', @cat, GETDATE())",
                "@id", id, "@ref", "T" + id, "@p", partitionId, "@desk", deskId, "@closed", closedDaysAgo.HasValue ? "Y" : "N",
                "@days", closedDaysAgo ?? 0, "@cat", (object)categoryId);
            return id;
        }

        public static decimal AddCustomField(decimal partitionId, decimal deskId, string deskRef, string name, string format, int order)
        {
            decimal id = Db.NewId();
            // The ref joins the desk ref and the field name with "||", so desk "Ds42" and field
            // "Site" give "Ds42||Site". Caption and fieldNameRef both take the name; cfvRef is not
            // set here.
            Db.Exec("INSERT INTO JALDETRO.CustomFields (id, ref, partitionId, caption, fieldNameRef, fieldFormat, fieldOrder, deskID) " +
                    "VALUES (@id, @ref, @p, @name, @name, @format, @order, @desk)",
                "@id", id, "@ref", deskRef + "||" + name, "@p", partitionId, "@name", name, "@format", format, "@order", order, "@desk", deskId);
            return id;
        }

        /// <summary>Adds an event through hermes.AddUpdateEvent; returns its id.</summary>
        public static int AddEvent(string endpoint, string data, int intervalType, int increment, DateTime effective, DateTime? expiration)
        {
            // The procedure is called with EventID 0 and partition 1. The id is then read back as
            // the largest EventID with the same endpoint and data, so two events with equal
            // endpoint and data yield the newer one.
            return Db.Scalar<int>(
                "EXEC hermes.AddUpdateEvent @EventID = 0, @EventDesc = 'test event', @EventEndpoint = @endpoint, @Data = @data, " +
                "@EventIntervalTypeId = @type, @EffectiveDate = @effective, @ExpirationDate = @expiration, @IntervalIncrement = @increment, " +
                "@Active = 1, @UpdatedBy = 'test', @PartitionId = 1; " +
                "SELECT MAX(EventID) FROM hermes.Event WHERE eventEndpoint = @endpoint AND data = @data",
                "@endpoint", endpoint, "@data", data, "@type", intervalType, "@effective", effective, "@expiration", (object)expiration, "@increment", increment);
        }

        /// <summary>Overrides a platform setting (as its environment variable) until disposed.</summary>
        public static IDisposable Setting(string key, string value) { return new SettingOverride(key, value); }

        /// <summary>
        /// Remembers the variable's value from before the override and puts it back on Dispose. A
        /// variable that was not set comes back unset, because setting null removes it.
        /// </summary>
        private sealed class SettingOverride : IDisposable
        {
            private readonly string key, previous;

            public SettingOverride(string key, string value)
            {
                this.key = key;
                // Read before the change, so nested overrides of one key unwind correctly when
                // disposed in reverse order.
                previous = Environment.GetEnvironmentVariable(key);
                Environment.SetEnvironmentVariable(key, value);
            }

            public void Dispose() { Environment.SetEnvironmentVariable(key, previous); }
        }

        /// <summary>Removes an event and its pending runs, so that no other test's events run picks it up.</summary>
        public static void DropEvent(int eventId)
        {
            // Pending instances are deleted before the event they belong to, in one batch that
            // shares the one parameter.
            Db.Exec("DELETE FROM hermes.EventInstance WHERE EventID = @id; DELETE FROM hermes.Event WHERE EventID = @id", "@id", eventId);
        }
    }

    /// <summary>
    /// Runs the tests with the platform's XML folder (setting PathXML) on a copy of the repo's Xml/ in a
    /// temporary folder, so that the files jobs write or move stay out of the repo.
    /// </summary>
    public sealed class TempXmlRoot : IDisposable
    {
        private readonly string previous;

        public TempXmlRoot()
        {
            // Read before PathXML is changed below, so it still points at the repo's folder.
            string source = Util.GetPathXML();
            // The Form subfolder serves as the sign that the source is the repo's Xml folder.
            // Without it, the assert stops the test before anything is copied.
            Assert.True(Directory.Exists(Path.Combine(source, "Form")), "the repo's Xml folder (run the tests from the repo root): " + source);
            // A new Guid in "N" format (32 hex digits, no dashes) gives each root its own name, so
            // tests running at the same time do not share files.
            Root = Path.Combine(Path.GetTempPath(), "sdxml-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // The relative path comes from cutting off the source prefix and the leading
                // separator, so source/Form/a.xml is copied to Root/Form/a.xml.
                string target = Path.Combine(Root, file.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            previous = Environment.GetEnvironmentVariable("PathXML");
            // Set only after the copy is complete, so jobs started in the test see the full copy.
            Environment.SetEnvironmentVariable("PathXML", Root);
        }

        public string Root { get; private set; }

        /// <summary>
        /// Backslashes become the platform's separator, so tests can write paths like
        /// Form\ServiceDesk\... on any system.
        /// </summary>
        public string PathOf(string relative) { return Path.Combine(Root, relative.Replace('\\', Path.DirectorySeparatorChar)); }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PathXML", previous);
            // An IOException, such as one from a file still held open, leaves the folder behind
            // instead of failing the test's cleanup.
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

    public class HermesEventTests
    {
        /// <summary>
        /// The tests below use this as the event endpoint, with "partition|desk" as the event data.
        /// </summary>
        private const string DataSetEndpoint = "ServiceDesk.ServiceDesk.Common.HandleTicketDataSetDefinition";

        /// <summary>
        /// Each test uses a fresh partition, so this count covers only that test's own runs.
        /// </summary>
        private static int DataSets(decimal partitionId)
        {
            return Db.Scalar<int>("SELECT COUNT(*) FROM reportCenter.DataSet WHERE partitionId = @p", "@p", partitionId);
        }

        [Fact]
        public void SendToAMissingClassReportsItAsAnError()
        {
            string output;
            // The class does not exist in the plug-in. The host is expected to exit with 1 and
            // name the full target.
            int rc = Jobs.Send("ServiceDesk.Common", "NoSuchTask", "1", out output);

            Assert.Equal(1, rc);
            Assert.Contains("No message target ServiceDesk/ServiceDesk.Common/NoSuchTask", output);
        }

        [Fact]
        public void DueOneOffEventRunsOnceAndGoesToTheHistory()
        {
            decimal pid = Jobs.NewPartition();
            decimal desk = Jobs.AddDesk(pid, "Ev" + pid);
            // Interval type 28 with increment 0, effective one minute ago and expiring in ten
            // minutes, so the event is due on the first events run.
            int eventId = Jobs.AddEvent(DataSetEndpoint, pid + "|" + desk, 28, 0, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(10));
            // The event is dropped in finally even when an assert fails, so an events run in
            // another test cannot pick it up.
            try
            {
                string output = Jobs.Events();

                Assert.Contains("Event " + eventId + " ", output);
                Assert.True(DataSets(pid) == 1, output);
                // The single history row is expected to hold statusId 2, and the pending instance
                // is expected to be gone.
                Assert.Equal(2, Db.Scalar<int>("SELECT statusId FROM hermes.EventInstanceHistory WHERE EventID = @id", "@id", eventId));
                Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM hermes.EventInstance WHERE EventID = @id", "@id", eventId));

                // A second run must not run the event again: the history still holds exactly one
                // row.
                Jobs.Events();
                Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM hermes.EventInstanceHistory WHERE EventID = @id", "@id", eventId));
            }
            finally { Jobs.DropEvent(eventId); }
        }

        [Fact]
        public void EventNotYetDueWaits()
        {
            decimal pid = Jobs.NewPartition();
            decimal desk = Jobs.AddDesk(pid, "Ev" + pid);
            int eventId = Jobs.AddEvent(DataSetEndpoint, pid + "|" + desk, 28, 0, DateTime.Now.AddDays(1), DateTime.Now.AddDays(2));
            try
            {
                Jobs.Events();

                Assert.Equal(0, DataSets(pid));
                // Effective tomorrow, so exactly one pending instance with statusId 0 stays, and
                // no history row is written.
                Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM hermes.EventInstance WHERE EventID = @id AND statusId = 0", "@id", eventId));
                Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM hermes.EventInstanceHistory WHERE EventID = @id", "@id", eventId));
            }
            finally { Jobs.DropEvent(eventId); }
        }

        [Fact]
        public void ExpiredEventIsDroppedUnrun()
        {
            decimal pid = Jobs.NewPartition();
            decimal desk = Jobs.AddDesk(pid, "Ev" + pid);
            // Its window ran from two hours ago to one hour ago, so it is past its expiration when
            // the run sees it.
            int eventId = Jobs.AddEvent(DataSetEndpoint, pid + "|" + desk, 28, 0, DateTime.Now.AddHours(-2), DateTime.Now.AddHours(-1));
            try
            {
                string output = Jobs.Events();

                Assert.Contains("expired", output);
                Assert.Equal(0, DataSets(pid));
                Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM hermes.EventInstance WHERE EventID = @id", "@id", eventId));
                // The history row of the event dropped unrun is expected to carry statusId 4.
                Assert.Equal(4, Db.Scalar<int>("SELECT statusId FROM hermes.EventInstanceHistory WHERE EventID = @id", "@id", eventId));
            }
            finally { Jobs.DropEvent(eventId); }
        }

        [Fact]
        public void DailyEventMovesItsNextRunOnADay()
        {
            decimal pid = Jobs.NewPartition();
            decimal desk = Jobs.AddDesk(pid, "Ev" + pid);
            // Effective 30 minutes before today's midnight, for example yesterday at 23:30. With
            // interval type 22 and increment 1, the next run is expected a day later, today at
            // 23:30.
            DateTime effective = DateTime.Today.AddMinutes(-30);
            int eventId = Jobs.AddEvent(DataSetEndpoint, pid + "|" + desk, 22, 1, effective, null);
            try
            {
                Jobs.Events();

                Assert.Equal(1, DataSets(pid));
                DateTime next = Db.Scalar<DateTime>("SELECT scheduledDate FROM hermes.EventInstance WHERE EventID = @id AND statusId = 0", "@id", eventId);
                Assert.Equal(effective.AddDays(1), next);
            }
            finally { Jobs.DropEvent(eventId); }
        }

        [Fact]
        public void EveryNMinutesEventMovesItsNextRunOnPastNow()
        {
            decimal pid = Jobs.NewPartition();
            decimal desk = Jobs.AddDesk(pid, "Ev" + pid);
            DateTime effective = DateTime.Now.AddMinutes(-12);
            // The time is cut to whole seconds, so the equality below with the stored
            // scheduledDate does not hinge on fractions of a second.
            effective = effective.AddTicks(-(effective.Ticks % TimeSpan.TicksPerSecond));
            int eventId = Jobs.AddEvent(DataSetEndpoint, pid + "|" + desk, 20, 5, effective, DateTime.Now.AddDays(1));
            try
            {
                Jobs.Events();

                Assert.Equal(1, DataSets(pid));
                DateTime next = Db.Scalar<DateTime>("SELECT scheduledDate FROM hermes.EventInstance WHERE EventID = @id AND statusId = 0", "@id", eventId);
                // Stepping five minutes from effective: +5 is 7 minutes ago and +10 is 2 minutes
                // ago, both past. +15 is 3 minutes ahead, the first time after now, so it is
                // expected as the next run.
                Assert.Equal(effective.AddMinutes(15), next);
            }
            finally { Jobs.DropEvent(eventId); }
        }
    }
}

// 009's view screens through "Host send" (the view request to the screen's GetView, the data requests to the
// GetData it names): the desk import screen listing a desk export file by type, the export screen's desks with
// their statuses nested, and the email status screen of a partition with a reader (its settings, the reader
// nested, the log section collapsed outside partition 1, today's reader log); the desk screen (rGetServDeskView) at the
// partition's desk limit.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Hermes;
using Pridavex.Model.Interaction;
using Xunit;

namespace ServiceDesk.Tests
{
    public class MaintenanceViewScreenTests
    {
        internal static readonly XNamespace Ns = InteractionNamespace.Uri;

        /// <summary>
        /// Sets PartitionId for one Jobs.Send and restores it in finally. A nonzero return fails
        /// the test with the output as its message.
        /// </summary>
        private static string Send(string plugin, string className, string request, decimal pid)
        {
            string saved = PlatformSettings.Get("PartitionId", null), output;
            PlatformSettings.Set("PartitionId", pid.ToString());
            try { Assert.True(Jobs.Send(plugin, className, request, out output) == 0, output); }
            finally { PlatformSettings.Set("PartitionId", saved); }
            // Keeps only the text from the first < to the last >, dropping anything printed around
            // the XML. For example, ok<DataObject/>done gives <DataObject/>. Output with no <
            // throws.
            return output.Substring(output.IndexOf('<'), output.LastIndexOf('>') - output.IndexOf('<') + 1);
        }

        private static DataObject Data(string plugin, string className, string view, decimal pid)
        {
            // Asks for the first page of up to 20 rows of the view and reads the reply as one
            // DataObject.
            using (var reader = new StringReader(Send(plugin, className, "<DataRequest viewName=\"" + view + "\" pageNumber=\"1\" maxRows=\"20\" />", pid)))
                return (DataObject)new XmlSerializer(typeof(DataObject)).Deserialize(reader);
        }

        internal static XElement View(string plugin, string className, string view, decimal pid)
        {
            // The view request carries the namespace and the data request does not. The reply is
            // parsed as XML rather than deserialized.
            return XElement.Parse(Send(plugin, className, "<ViewRequest xmlns=\"" + Ns + "\" viewName=\"" + view + "\" />", pid));
        }

        [Fact]
        public void TheImportScreenListsADeskExportAndTheExportScreenTheDesksWithTheirStatuses()
        {
            // The random name keeps the desk and its export file apart from other runs.
            string name = "Xi" + Db.NewId() % 100000000;
            DeskJobTests.CreateDesk(name, DeskJobTests.Definition(name, name));
            string folder = Path.Combine(Util.GetPathVSARoot(), "XML", "Export", "ServiceDesks");
            Directory.CreateDirectory(folder);
            // The definition is written to the export folder so that the import screen lists it by
            // file name.
            File.WriteAllText(Path.Combine(folder, name + ".xml"), DeskJobTests.Definition(name, name));

            // All three calls run in partition 1, where the desk was created.
            XElement import = View("Pridavex.ServiceDesk", "ImportView", "Import", 1);
            DataObject files = Data("Pridavex.ServiceDesk", "ImportData", "Import", 1);
            DataObject export = Data("Pridavex.ServiceDesk", "ExportData", "Export", 1);

            Assert.Equal("ImportData", (string)import.Attribute("className"));
            // The import screen shows three grids, in this order.
            Assert.Equal(new[] { "ServiceDesks", "Procedures", "Tickets" }, import.Descendants(Ns + "Grid").Select(g => (string)g.Attribute("name")));
            Assert.Contains(files.DataRecord[0].DataObjects.Single(o => o.name == "ServiceDesks").DataRecord, r => r["FileName"] == name);
            // The export returns one record: the desk with the lowest ref in partition 1. Its
            // status count must match the view's.
            Assert.Equal(Db.Scalar<string>("SELECT MIN(REF) FROM kasadmin.vbo_OrgServDeskDefns_List WHERE PartitionID = 1"), export.DataRecord.Single()["REF"]);
            Assert.Equal(Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.vbo_OrgServDeskDefns_StdStatus WHERE PartitionID = 1"),
                export.DataRecord[0].Find<DataObject>("vbo_OrgServDeskDefns_StdStatus").totalRecords);
        }

        [Fact]
        public void TheEmailStatusScreenShowsThePartitionsReaderAndTodaysLog()
        {
            decimal pid = Screens.NewPartition();
            string address = "s" + pid + "@desk.local";
            // The reader is created, polled and given a poll interval of 9 through the dialogs, so
            // the status screen has values to show.
            Screens.Interact(Screens.Request("controller=\"rAddEmailDefnNew\" commandType=\"SAVE\" eventName=\"Save\"", Screens.Record("email_address", address,
                "host_name", "127.0.0.1", "host_type", "POP3", "host_port", "1", "login_id", address, "password", "secret", "use_ssl", "N")), "PartitionId", pid);
            Screens.Interact(Screens.Request("controller=\"rPollEmailNow\" commandType=\"EXECUTE\" eventName=\"pollNow\""), "PartitionId", pid);
            Screens.Interact(Screens.Request("controller=\"rChgEmailSettings\" commandType=\"SAVE\" eventName=\"Save\"", Screens.Record("REF", "Std", "pollInterval", "9")), "PartitionId", pid);
            // The log row carries the address, so the log view's single row can be told apart from
            // other partitions' rows.
            Db.Exec("INSERT INTO logging.SysLog (logName, partition, level, source, message) VALUES ('ServiceDeskLogs.EmailParser', @p, 'Info', 'ProcessEmail', @text)", "@p", pid, "@text", "Read " + address);

            XElement screen = View("MaintServDesk", "GetEmailView", "vbo_SDMailStatus_General", pid);
            DataObject status = Data("MaintServDesk", "GetEmailData", "vbo_SDMailStatus_General", pid);
            DataObject log = Data("MaintServDesk", "GetEmailData", "vbo_SDMailLog_List", pid);

            Assert.Equal("GetEmailData", (string)screen.Attribute("className"));
            // The partition is a new one, not partition 1, so the log section comes back
            // collapsed.
            Assert.Equal("true", (string)screen.Descendants(Ns + "SectionContainer").Single(s => (string)s.Attribute("name") == "logSection").Attribute("collapsed"));
            Assert.Equal(9, status.DataRecord[0].GetIntField("pollInterval"));
            Assert.Equal(address, status.DataRecord[0].Find<DataObject>("vbo_SDMailConfigure_List").DataRecord.Single()["ref"]);
            Assert.Equal("Read " + address, log.DataRecord.Single()["message"]);
        }

        [Fact]
        public void TheDeskScreenTurnsTheAddButtonOffOnceThePartitionHasAsManyDesksAsItMay()
        {
            decimal pid = Screens.NewPartition();
            // Reads the enabled attribute of the add-desk controller on the desk list view of the
            // given partition.
            Func<decimal, string> add = p => (string)View("Pridavex.Application.ServiceDesk", "rGetServDeskView", "vbo_OrgServDeskDefns_List", p)
                .Descendants(Ns + "InteractionController").Single(c => (string)c.Attribute("name") == "rAddServDeskDefn").Attribute("enabled");
            // The partition gets exactly one desk.
            Db.Exec("INSERT INTO kasadmin.orgServDeskDefn (id, ref, partitionId, templateType) VALUES (@id, 'One', @p, 1)", "@id", Db.NewId(), "@p", pid);
            // This row is present only for the two views below and is deleted in finally.
            Db.Exec("INSERT INTO dbo.tempData (tempName, tempValue) VALUES ('zzvals29', '1')");
            try
            {
                Assert.Equal("false", add(pid));
                // A second new partition, with no desks, still gets the add button enabled.
                Assert.Equal("true", add(Screens.NewPartition()));
            }
            finally { Db.Exec("DELETE FROM dbo.tempData WHERE tempName = 'zzvals29'"); }
        }
    }
}

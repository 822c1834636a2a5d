// The upgrade sequence (HotfixEndpoint, pid) and the ticket data set registration it queues per desk
// (HandleTicketDataSetDefinition, "pid|desk").
using System;
using System.IO;
using System.Linq;
using Pridavex.Model.Interaction;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Defaults;
using ServiceDesk.Common.DataAccess.ReportCenter;
using ServiceDesk.Common.enums;
using Xunit;

namespace ServiceDesk.Tests
{
    public class HotfixJobTests
    {
        [Fact]
        public void TicketDataSetDefinitionRegistersTheDesksTicketColumnsAndCustomFields()
        {
            decimal pid = Jobs.NewPartition();
            string deskRef = "Ds" + pid;
            decimal desk = Jobs.AddDesk(pid, deskRef);
            decimal site = Jobs.AddCustomField(pid, desk, deskRef, "Site", "String", 1);
            decimal notes = Jobs.AddCustomField(pid, desk, deskRef, "Notes", "RichText", 2);
            // Unstored is given no cfvRef below, unlike Site and Notes, and the asserts expect it
            // to be left out of the data set.
            Jobs.AddCustomField(pid, desk, deskRef, "Unstored", "String", 3);
            // Site gets the value column String4 and Notes gets Blob2. The asserts expect them as
            // columns of CustomFieldsValues and CustomFieldsValuesBlob respectively.
            Db.Exec("UPDATE JALDETRO.CustomFields SET cfvRef = 'String4' WHERE id = @id", "@id", site);
            Db.Exec("UPDATE JALDETRO.CustomFields SET cfvRef = 'Blob2' WHERE id = @id", "@id", notes);
            // DataSetFilePath is a format string. The desk ref fills its placeholder and gives the
            // path the data set is looked up by.
            string filePath = string.Format(HandleTicketDataSetDefinition.DataSetFilePath, deskRef);

            Jobs.Send("HandleTicketDataSetDefinition", pid + "|" + desk);

            // Record 0 carries the data set's name, and the column records are searched by Caption
            // and FullyQualifiedName.
            DataRecord[] columns = ReportCenterDataProvider.GetDataSetInfo(pid, filePath).DataRecord.ToArray();
            Assert.Equal("Service Desk Tickets - " + deskRef, columns[0].FindValue<string>("name"));
            Assert.Contains(columns, c => c.FindValue<string>("Caption") == "Ticket" && c.FindValue<string>("FullyQualifiedName") == "kasadmin.SDIncident.ref");
            Assert.Contains(columns, c => c.FindValue<string>("Caption") == "Site" && c.FindValue<string>("FullyQualifiedName") == "JALDETRO.CustomFieldsValues.String4");
            Assert.Contains(columns, c => c.FindValue<string>("Caption") == "Notes" && c.FindValue<string>("FullyQualifiedName") == "JALDETRO.CustomFieldsValuesBlob.Blob2");
            Assert.DoesNotContain(columns, c => c.FindValue<string>("Caption") == "Unstored");

            // Registered again after a field is deleted: one data set, without that column.
            Db.Exec("DELETE FROM JALDETRO.CustomFields WHERE id = @id", "@id", site);
            Jobs.Send("HandleTicketDataSetDefinition", pid + "|" + desk);

            columns = ReportCenterDataProvider.GetDataSetInfo(pid, filePath).DataRecord.ToArray();
            // The counts are equal only when no column is captioned Site.
            Assert.Equal(columns.Length, columns.Count(c => c.FindValue<string>("Caption") != "Site"));
            Assert.Contains(columns, c => c.FindValue<string>("Caption") == "Notes");
            // There is still one data set in the partition, so registering again replaces the
            // earlier one instead of adding a second.
            Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM reportCenter.DataSet WHERE partitionId = @p", "@p", pid));
        }

        [Fact]
        public void HotfixEndpointRunsTheUpgradeSequence()
        {
            // A unique work folder under temp holds the Kserver and managed-files folders that the
            // settings below point at. It is deleted in finally.
            string work = Path.Combine(Path.GetTempPath(), "sdhotfix-" + Guid.NewGuid().ToString("N"));
            string kserver = Path.Combine(work, "Kserver"), managed = Path.Combine(work, "ManagedFiles");
            Directory.CreateDirectory(kserver);
            // The EmailParser session folder and ignoreSubject.txt exist beforehand, so the
            // asserts can see the upgrade remove them.
            Directory.CreateDirectory(Path.Combine(managed, "Session", "EmailParser"));
            File.WriteAllText(Path.Combine(kserver, "ignoreSubject.txt"), "Out of office");
            // This is the highest EventID before the run; ISNULL gives 0 on an empty table. Every
            // event above it, including those the upgrade queues, is dropped in finally.
            int lastEvent = Db.Scalar<int>("SELECT ISNULL(MAX(EventID), 0) FROM hermes.Event");
            try
            {
                // The using blocks are disposed in reverse order before finally runs, so the two
                // settings and PathXML are back to their earlier values by then.
                using (var xml = new TempXmlRoot())
                using (Jobs.Setting("PathKserver", kserver))
                using (Jobs.Setting("PathWebManagedFiles", managed))
                {
                    decimal pid = Jobs.NewPartition();
                    string deskRef = "Fix" + pid;
                    decimal desk = Jobs.AddDesk(pid, deskRef);
                    Jobs.AddCustomField(pid, desk, deskRef, "Site", "String", 1);
                    Jobs.AddCustomField(pid, desk, deskRef, "Urgent", "Boolean", 2);
                    // The role id is kept below 1000000000 so that it fits in an int. The context
                    // screen file name checked below includes it.
                    int role = (int)(Db.NewId() % 1000000000);
                    Db.Exec("INSERT INTO dbo.adminGroup (adminGroupId, adminGroupName, adminGroupType, internalCode, partitionId) VALUES (@id, @name, 2, 0, @p)",
                        "@id", role, "@name", "Role" + pid, "@p", pid);
                    decimal ticket = Jobs.AddTicket(pid, desk, null);
                    // The ticket's custom field XML holds Site=Berlin and no Urgent value. The
                    // asserts expect Berlin in String1 and Bool1 set to 0.
                    Db.Exec("UPDATE kasadmin.SDIncident SET customFields = @xml WHERE id = @id", "@id", ticket, "@xml",
                        "<CustomFields xmlns=\"http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd\"><Field fieldName=\"Site\">Berlin</Field></CustomFields>");

                    // The data is the bare partition id, with no desk part.
                    Jobs.Send("HotfixEndpoint", pid.ToString());

                    // The data set registration of each desk is queued as an event.
                    Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM hermes.Event WHERE EventID > @last AND eventEndpoint = @e AND data = @d",
                        "@last", lastEvent, "@e", "ServiceDesk.ServiceDesk.Common.HandleTicketDataSetDefinition", "@d", pid + "|" + desk));
                    // ignoreSubject.txt went into every partition's filter, then away.
                    Assert.Equal("Out of office", Db.Scalar<string>("SELECT value FROM JALDETRO.IgnoreSubject WHERE partitionId = @p", "@p", pid));
                    Assert.False(File.Exists(Path.Combine(kserver, "ignoreSubject.txt")));
                    Assert.False(Directory.Exists(Path.Combine(managed, "Session", "EmailParser")));
                    // Templates and context screens of every desk, custom field migration.
                    Assert.Contains("cfSite", File.ReadAllText(xml.PathOf(@"Form\ServiceDesk\EditingTemplates\" + pid + @"\" + deskRef + @"\Default Ticket Entry.xml")));
                    Assert.True(File.Exists(xml.PathOf(@"Form\ServiceDesk\Operations\Tickets\ContextScreens\xml\" + pid + @"\ContextScreen_" + deskRef + "_" + role + ".xml")));
                    Assert.Equal("Berlin", Db.Scalar<string>("SELECT String1 FROM JALDETRO.CustomFieldsValues WHERE entityId = @id", "@id", ticket));
                    // Boolean custom fields without a value are set to false.
                    Assert.Equal(0, Db.Scalar<int>("SELECT Bool1 FROM JALDETRO.CustomFieldsValues WHERE entityId = @id", "@id", ticket));
                    // After the upgrade, the partition's EditingTemplateMigration default is
                    // expected to read "0".
                    Assert.Equal("0", DefaultsDataProvider.GetDefault(pid, defaults.EditingTemplateMigration).FindValue<string>("value"));
                }
            }
            finally
            {
                // The range covers lastEvent+1 up to the current maximum, so 40 and then 43 gives
                // 41, 42 and 43. Math.Max keeps the count at 0 when the maximum has fallen below
                // lastEvent, since Range throws on a negative count. An id with no row deletes
                // nothing.
                foreach (int eventId in Enumerable.Range(lastEvent + 1, Math.Max(0, Db.Scalar<int>("SELECT ISNULL(MAX(EventID), 0) FROM hermes.Event") - lastEvent)))
                    Jobs.DropEvent(eventId);
                Directory.Delete(work, true);
            }
        }

        [Fact]
        public void HotfixEndpointKeepsTheValueRowsOfTwoDesksForOneEntity()
        {
            int lastEvent = Db.Scalar<int>("SELECT ISNULL(MAX(EventID), 0) FROM hermes.Event");
            try
            {
                using (new TempXmlRoot())
                {
                    decimal pid = Jobs.NewPartition(), entity = Db.NewId();
                    // Each value table gets two rows for one entity under two different desk ids.
                    foreach (string table in new[] { "JALDETRO.CustomFieldsValues", "JALDETRO.CustomFieldsValuesBlob" })
                        Db.Exec("INSERT INTO " + table + " (id, partitionId, deskId, entityId) VALUES (@a, @p, @d1, @e), (@b, @p, @d2, @e)",
                            "@a", Db.NewId(), "@b", Db.NewId(), "@p", pid, "@d1", Db.NewId(), "@d2", Db.NewId(), "@e", entity);

                    Jobs.Send("HotfixEndpoint", pid.ToString());

                    // Both rows of each table are expected to survive, so the upgrade does not
                    // fold them into one row per entity.
                    Assert.Equal(2, Db.Scalar<int>("SELECT COUNT(*) FROM JALDETRO.CustomFieldsValues WHERE entityId = @e", "@e", entity));
                    Assert.Equal(2, Db.Scalar<int>("SELECT COUNT(*) FROM JALDETRO.CustomFieldsValuesBlob WHERE entityId = @e", "@e", entity));
                }
            }
            finally
            {
                // Same event cleanup as above, with no work folder to delete.
                foreach (int eventId in Enumerable.Range(lastEvent + 1, Math.Max(0, Db.Scalar<int>("SELECT ISNULL(MAX(EventID), 0) FROM hermes.Event") - lastEvent)))
                    Jobs.DropEvent(eventId);
            }
        }
    }
}

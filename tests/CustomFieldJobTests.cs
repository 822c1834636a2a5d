// Custom field storage (HandleCustomFields, "pid|desk") and the migration of tickets' custom field XML
// into value rows (HandleTicketCustomFieldMigration, pid or "All").
using System.IO;
using Xunit;

namespace ServiceDesk.Tests
{
    /// <summary>
    /// Runs the custom field jobs with Jobs.Send on new partitions inside a TempXmlRoot scope. The
    /// first test checks the slot names, field order and SQL field list the job writes, the storage
    /// columns it ensures, and the templates it rebuilds. The second checks the value rows the
    /// migration writes for each ticket from its custom field XML. Column reads any column of a
    /// field row as text, so slot names and order numbers compare the same way.
    /// </summary>
    public class CustomFieldJobTests
    {
        private static string Column(decimal fieldId, string column)
        {
            // The CONVERT to nvarchar(50) makes numeric columns such as fieldOrder come back as
            // strings like "1".
            return Db.Scalar<string>("SELECT CONVERT(nvarchar(50), " + column + ") FROM JALDETRO.CustomFields WHERE id = @id", "@id", fieldId);
        }

        [Fact]
        public void HandleCustomFieldsAssignsSlotsAndOrderAddsColumnsAndRebuildsTheTemplates()
        {
            using (var xml = new TempXmlRoot())
            {
                decimal pid = Jobs.NewPartition();
                string deskRef = "Cf" + pid;
                decimal desk = Jobs.AddDesk(pid, deskRef);
                // The last argument is each field's starting position (2, 4, 9, 12). The job
                // renumbers fieldOrder to 1 through 4, keeping that order.
                decimal cost = Jobs.AddCustomField(pid, desk, deskRef, "Cost", "Amt", 2);
                decimal site = Jobs.AddCustomField(pid, desk, deskRef, "Site", "String", 4);
                decimal notes = Jobs.AddCustomField(pid, desk, deskRef, "Notes", "MultiLineString", 9);
                // A field that already holds string slot 37: the columns up to String37 are needed.
                decimal legacy = Jobs.AddCustomField(pid, desk, deskRef, "Legacy", "String", 12);
                Db.Exec("UPDATE JALDETRO.CustomFields SET cfvStringPos = 37, cfvRef = 'String37' WHERE id = @id", "@id", legacy);

                Jobs.Send("HandleCustomFields", pid + "|" + desk);

                // Each storage type counts its own slots: Amt takes Numeric1, String takes String1
                // while the legacy field keeps String37, and MultiLineString goes to Blob1.
                Assert.Equal("Numeric1", Column(cost, "cfvRef"));
                Assert.Equal("String1", Column(site, "cfvRef"));
                Assert.Equal("Blob1", Column(notes, "cfvRef"));
                Assert.Equal(new[] { "1", "2", "3", "4" }, new[] { Column(cost, "fieldOrder"), Column(site, "fieldOrder"), Column(notes, "fieldOrder"), Column(legacy, "fieldOrder") });
                // The desk's field list aliases each storage column by its field's name, in field
                // order. Blob columns are read through the cfvb alias and the rest through cfv.
                Assert.Equal("cfv.[Numeric1] as 'Cost', cfv.[String1] as 'Site', cfvb.[Blob1] as 'Notes', cfv.[String37] as 'Legacy'",
                    Db.Scalar<string>("SELECT customFieldList FROM kasadmin.orgServDeskDefn WHERE id = @id", "@id", desk));
                // The storage columns exist (a missing column fails the statement).
                Db.Scalar<int>("SELECT COUNT(String37) + COUNT(String2) + COUNT(Numeric1) FROM JALDETRO.CustomFieldsValues");
                // Blob columns live in a separate value table from the string and numeric ones.
                Db.Scalar<int>("SELECT COUNT(Blob1) FROM JALDETRO.CustomFieldsValuesBlob");
                // HandleTemplateFiles followed for the desk.
                string template = File.ReadAllText(xml.PathOf(@"Form\ServiceDesk\EditingTemplates\" + pid + @"\" + deskRef + @"\Default Ticket Entry.xml"));
                // Field controls in the rebuilt template carry a "cf" prefix before the field
                // name.
                Assert.Contains("cfCost", template);
                Assert.Contains("cfNotes", template);
            }
        }

        [Fact]
        public void TicketCustomFieldMigrationMovesTheTicketsCustomFieldXmlIntoValueRows()
        {
            using (new TempXmlRoot())
            {
                decimal pid = Jobs.NewPartition();
                string deskRef = "Mig" + pid;
                decimal desk = Jobs.AddDesk(pid, deskRef);
                // The fields get positions 1 to 3, so after the job Cost holds Numeric1, Site
                // String1 and Notes Blob1.
                Jobs.AddCustomField(pid, desk, deskRef, "Cost", "Amt", 1);
                Jobs.AddCustomField(pid, desk, deskRef, "Site", "String", 2);
                Jobs.AddCustomField(pid, desk, deskRef, "Notes", "RichText", 3);
                // A ticket whose XML does not read (no namespace) is skipped; the ones after it are still migrated.
                decimal unread = Jobs.AddTicket(pid, desk, null), ticket = Jobs.AddTicket(pid, desk, null), bare = Jobs.AddTicket(pid, desk, null);
                Db.Exec("UPDATE kasadmin.SDIncident SET customFields = @xml WHERE id = @id", "@id", unread, "@xml",
                    "<CustomFields><Field fieldName=\"Site\">Paris</Field></CustomFields>");
                // This ticket's XML uses the definition namespace, holds a 250-character Site
                // value, and has a field named Unknown that matches no definition.
                Db.Exec("UPDATE kasadmin.SDIncident SET customFields = @xml WHERE id = @id", "@id", ticket, "@xml",
                    "<CustomFields xmlns=\"http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd\">" +
                    "<Field fieldName=\"Cost\">12.5</Field><Field fieldName=\"Site\">" + new string('x', 250) + "</Field>" +
                    "<Field fieldName=\"Notes\">long text</Field><Field fieldName=\"Unknown\">dropped</Field></CustomFields>");

                Jobs.Send("HandleTicketCustomFieldMigration", pid.ToString());

                // HandleCustomFields ran first and gave the fields their columns.
                Assert.Equal(12.5m, Db.Scalar<decimal>("SELECT Numeric1 FROM JALDETRO.CustomFieldsValues WHERE entityId = @id", "@id", ticket));
                // The 250-character Site value is stored cut down to 200 characters.
                Assert.Equal(200, Db.Scalar<string>("SELECT String1 FROM JALDETRO.CustomFieldsValues WHERE entityId = @id", "@id", ticket).Length);
                Assert.Equal("long text", Db.Scalar<string>("SELECT Blob1 FROM JALDETRO.CustomFieldsValuesBlob WHERE entityId = @id", "@id", ticket));
                // Each value row also records the desk the ticket belongs to.
                Assert.Equal(desk, Db.Scalar<decimal>("SELECT deskId FROM JALDETRO.CustomFieldsValues WHERE entityId = @id", "@id", ticket));
                // The ticket with no custom field XML gets no value row.
                Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM JALDETRO.CustomFieldsValues WHERE entityId = @id", "@id", bare));
            }
        }
    }
}

// The Import Center jobs of 002, run as the host's import and export verbs run them (the plug-in found by its
// attribute, its form, validation, processing; the exporter's grid and export file): desk definitions, message
// templates and tickets; then the rules they rest on (the prefix clash on import, the exporter's column search).
using System;
using System.IO;
using System.Linq;
using Hermes;
using Pridavex.ServiceDesk;
using Xunit;

namespace ServiceDesk.Tests
{
    public class ImportCenterJobTests
    {
        /// <summary>
        /// Stem "Ic" and id 123456789012 give 123456789012 % 100000000 = 56789012, so the name is
        /// "Ic56789012".
        /// </summary>
        private static string NewName(string stem) { return stem + Db.NewId() % 100000000; }

        private static int Run(Func<int> verb, out string output)
        {
            TextWriter stdout = Console.Out, stderr = Console.Error;
            var captured = new StringWriter();
            Console.SetOut(captured);
            Console.SetError(captured);
            // Output is assigned in finally after the console is restored, so it also holds what
            // was printed before a nonzero exit.
            try { return verb(); }
            finally { Console.SetOut(stdout); Console.SetError(stderr); output = captured.ToString(); }
        }

        /// <summary>Writes the file and imports it with the importer; returns the host's exit code and output.</summary>
        private static int Import(string importer, string fileName, string content, out string output, params string[] entries)
        {
            // The file goes into the temp folder under the given name, because the validation
            // message quotes that name.
            string file = Path.Combine(Path.GetTempPath(), fileName);
            File.WriteAllText(file, content);
            // Entries pass through as given; "txtSDPrefix=N123", for example, sets a form field
            // before processing.
            return Run(() => Host.Program.Import(importer, file, entries), out output);
        }

        private static string Export(string exporter, params string[] args)
        {
            string output;
            // A nonzero exit fails the test, with the host's output as the message.
            Assert.True(Run(() => Host.Program.Export(exporter, args), out output) == 0, output);
            return output;
        }

        private static string ExportFile(string output)
        {
            // The output must hold exactly one line starting with "Export file: ", or Single
            // throws. Trim drops a trailing carriage return and spaces before the path is read.
            return File.ReadAllText(output.Split('\n').Single(l => l.StartsWith("Export file: ")).Substring("Export file: ".Length).Trim());
        }

        private static void Activate()
        {
            string output;
            // InstallLicense runs before ActivateLicense, each sent with data "1" and each
            // required to exit with 0.
            foreach (string step in new[] { "InstallLicense", "ActivateLicense" })
                Assert.True(Jobs.Send("ServiceDesk.Common.Licensing", step, "1", out output) == 0, output);
        }

        private static string DeskExport(string name, string prefix)
        {
            // Wraps a bare definition in the ServiceDeskExport root. The test further down shows a
            // bare definition without this root being refused.
            return "<ServiceDeskExport xmlns=\"http://www.pridavex.com/vsa/2009/04/ServiceDesk/Export\">" + DeskJobTests.Definition(name, prefix) + "</ServiceDeskExport>";
        }

        private static string Prefix(string desk)
        {
            // Reads the prefix of the desk in partition 1. The tests expect null when no desk with
            // that ref was made there.
            return Db.Scalar<string>("SELECT sdPrefix FROM kasadmin.orgServDeskDefn WHERE ref = @r AND partitionId = 1", "@r", desk);
        }

        [Fact]
        public void ADeskDefinitionImportsWithTheTypedPrefix()
        {
            Activate();
            string name = NewName("Ic"), prefix = NewName("N");
            string output;
            // The file carries the name as its prefix, while the form entry types a different one.
            // The stored prefix is expected to be the typed one.
            Assert.True(Import("SDDefinitionsImporter", name + ".xml", DeskExport(name, name), out output, "txtSDPrefix=" + prefix) == 0, output);
            Assert.Contains("Form: ServiceDeskName = " + name, output);
            Assert.Equal(prefix, Prefix(name));
        }

        [Fact]
        public void ADeskDefinitionExportsWithItsProcedures()
        {
            string name = NewName("Ix");
            DeskJobTests.CreateDesk(name, "<ServiceDeskExport xmlns=\"http://www.pridavex.com/vsa/2009/04/ServiceDesk/Export\"><ScriptExport xmlns=\"http://www.pridavex.com/vsa/2008/12/Scripting\">" +
                "<Folder name=\"" + name + "\"><Procedure name=\"" + name + " New\"><Block><Statement name=\"AddNote\"><Parameter name=\"NoteText\" value=\"Seen\" /></Statement></Block>" +
                "</Procedure></Folder></ScriptExport>" + DeskJobTests.Definition(name, name) + "</ServiceDeskExport>");
            // Searching by the name lists exactly this desk in the grid.
            Assert.Contains("1 items", Export("SDDefinitionsExporter", "search:ID=" + name));
            // chkExportProcedures=Y makes the export include the desk's procedures, which the
            // asserts below check.
            string file = ExportFile(Export("SDDefinitionsExporter", "chkExportProcedures=Y", name));
            Assert.Contains("<Name>" + name + "</Name>", file);
            Assert.Contains("<Procedure name=\"" + name + " New\">", file);
            Assert.Contains("<Parameter name=\"NoteText\" value=\"Seen\" />", file);
        }

        [Fact]
        public void AFileOfAnotherKindIsRefusedByValidationWithItsMessage()
        {
            string name = NewName("Iw"), output;
            // A definition without its export root counts as a file of another kind: the exit code
            // is 1, the message is printed, and no desk is created.
            Assert.Equal(1, Import("SDDefinitionsImporter", name + ".xml", DeskJobTests.Definition(name, name), out output));
            Assert.Contains("Error: The file " + name + ".xml is not a service desk definition export.", output);
            Assert.Null(Prefix(name));
        }

        [Fact]
        public void APrefixThatAnotherDeskHasInAnyCaseIsRefusedOnImport()
        {
            string taken = NewName("Ip"), name = NewName("Iq"), output;
            DeskJobTests.CreateDesk(taken, DeskJobTests.Definition(taken, taken));
            // The taken desk's prefix in lower case is still refused, so the check ignores case.
            Assert.Equal(1, Import("SDDefinitionsImporter", name + ".xml", DeskExport(name, name), out output, "txtSDPrefix=" + Prefix(taken).ToLowerInvariant()));
            Assert.Contains("Error: The prefix is used by another service desk.", output);
            Assert.Null(Prefix(name));
        }

        [Fact]
        public void MessageTemplatesImportFromTheirFile()
        {
            Activate();
            string text = NewName("Mi"), html = NewName("Mj"), output;
            // One template has a plain Body and one has an HtmlBody. Both are expected in sdBody,
            // the HTML one as its inner markup.
            string templates = "<SDMessageTemplates xmlns=\"http://www.pridavex.com/vsa/2007/12/SDMessageTemplate.xsd\">" +
                "<MessageTemplate><ID>" + text + "</ID><Subject>In</Subject><Body>Your ticket is in.</Body></MessageTemplate>" +
                "<MessageTemplate><ID>" + html + "</ID><Subject>Done</Subject><HtmlBody><p>It is <b>done</b>.</p></HtmlBody></MessageTemplate></SDMessageTemplates>";
            Assert.True(Import("SDMsgTemplateImporter", text + ".xml", templates, out output) == 0, output);
            Assert.Equal("Your ticket is in.", Db.Scalar<string>("SELECT sdBody FROM kasadmin.SDTemplate WHERE ref = @r", "@r", text));
            Assert.Equal("<p>It is <b>done</b>.</p>", Db.Scalar<string>("SELECT sdBody FROM kasadmin.SDTemplate WHERE ref = @r", "@r", html));
        }

        [Fact]
        public void MessageTemplatesExportFromTheSearchedGrid()
        {
            string stem = NewName("Me");
            string templates = "<SDMessageTemplates xmlns=\"http://www.pridavex.com/vsa/2007/12/SDMessageTemplate.xsd\">" +
                "<MessageTemplate><ID>" + stem + "a</ID><Subject>A</Subject><Body>First body</Body></MessageTemplate>" +
                "<MessageTemplate><ID>" + stem + "b</ID><Subject>B</Subject><Body>Second body</Body></MessageTemplate></SDMessageTemplates>";
            // The templates are created directly rather than through the import verb, and the call
            // is expected to return an empty collection.
            Assert.Empty(new rMessageTemplateImportExport(new CallerHost()).CreateMessageTemplates(false, System.Xml.XmlReader.Create(new StringReader(templates))));
            // Both templates share the stem, so searching by it lists two items.
            Assert.Contains("2 items", Export("SDMsgTemplateExporter", "search:ID=" + stem));
            string output = Export("SDMsgTemplateExporter", stem + "a", stem + "b");
            Assert.Contains("First body", ExportFile(output));
            Assert.Contains("Second body", ExportFile(output));
        }

        private static string TicketFile(string desk, params string[] summaries)
        {
            // Each incident's number is the desk name plus its 1-based position, so desk "It5"
            // with two summaries gives It51 and It52.
            return "<TicketExport xmlns=\"http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd\">" + DeskJobTests.Definition(desk, desk) +
                string.Concat(summaries.Select((s, i) => "<Incident><IncidentNumber>" + desk + (i + 1) + "</IncidentNumber><ServiceDeskName>" + desk +
                                                            "</ServiceDeskName><Summary>" + s + "</Summary><Status>Open</Status></Incident>")) + "</TicketExport>";
        }

        [Fact]
        public void TicketsImportWithTheirDesk()
        {
            Activate();
            string desk = NewName("It"), output;
            Assert.True(Import("SDIncidentImporter", desk + ".xml", TicketFile(desk, "Laptop broken", "No VPN"), out output) == 0, output);
            // The second summary is looked up by ticket ref desk+"2", joined through the desk's
            // ref.
            Assert.Equal("No VPN", Db.Scalar<string>("SELECT i.sdSummary FROM kasadmin.SDIncident i JOIN kasadmin.orgServDeskDefn d ON d.id = i.orgServDeskDefnFK WHERE d.ref = @d AND i.ref = @n",
                "@d", desk, "@n", desk + "2"));
        }

        [Fact]
        public void ADesksOpenTicketsShowByPageAndSearchAndExport()
        {
            string desk = NewName("Ie");
            TicketJobTests.Desk(desk);
            string first = TicketJobTests.Create(desk, "Printer jams"), second = TicketJobTests.Create(desk, "Mail down"), third = TicketJobTests.Create(desk, "Mail slow");

            // With two rows a page, the three tickets split into a first page with the first two
            // and a second page with only the third.
            string page = Export("SDIncidentExporter", "serviceDesk=" + desk, "rows:2", "page:2");
            // The header lists each page's first row number with its ticket: row 1 is the first
            // ticket and row 3 is the third.
            Assert.Contains("3 items, 2 a page; the pages start at 1 (" + first + "), 3 (" + third + ")", page);
            Assert.Contains(third + "\t" + third + "\tMail slow", page);
            Assert.DoesNotContain(first + "\t", page);
            // The search "mail" matches both "Mail down" and "Mail slow", so the match ignores
            // case.
            string found = Export("SDIncidentExporter", "serviceDesk=" + desk, "search:SDSummary=mail");
            Assert.Contains("2 items", found);
            Assert.DoesNotContain("Printer jams", found);

            // Only the two tickets named are exported, so the third stays out of the file.
            string file = ExportFile(Export("SDIncidentExporter", "serviceDesk=" + desk, first, second));
            Assert.Contains("<Summary>Printer jams</Summary>", file);
            Assert.Contains("<Summary>Mail down</Summary>", file);
            Assert.DoesNotContain("Mail slow", file);
        }

        [Fact]
        public void TheTicketGridSearchesItsCreationDate()
        {
            string desk = NewName("Id");
            TicketJobTests.Desk(desk);
            TicketJobTests.Create(desk, "Screen flickers");
            // The ticket was created today, so it falls after yesterday but not after tomorrow:
            // first 1 item, then 0.
            Assert.Contains("1 items", Export("SDIncidentExporter", "serviceDesk=" + desk, "search:CreationDateTime>" + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd")));
            Assert.Contains("0 items", Export("SDIncidentExporter", "serviceDesk=" + desk, "search:CreationDateTime>" + DateTime.Today.AddDays(1).ToString("yyyy-MM-dd")));
        }
    }
}

// The desk jobs of the service API (007) through the desk transactions and contexts (005), reached as the
// platform reaches them: desk creation from a definition and from an export, the definition, the desk list,
// policies and message templates (as the Import Center and desk export call them), ticket export and import,
// and the desk maintenance transactions through 005's context plug-in; then the rules they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Hermes;
using Pridavex.Model.ServiceDesk;
using Pridavex.ServiceDesk;
using Xunit;

namespace ServiceDesk.Tests
{
    /// <summary>The platform's side of a plug-in that another one calls (as the Import Center hands one in).</summary>
    public class CallerHost : TransactionPluginBase { }

    /// <summary>
    /// Each test works on one shared database through Db and names everything it creates with
    /// NewName, so runs and tests do not meet on the same refs; ticket creation and API calls come
    /// from TicketJobTests.
    /// </summary>
    public class DeskJobTests
    {
        /// <summary>
        /// The namespace for desk definitions, definition requests and desk list requests; exports,
        /// policies and message templates each carry their own namespace, written out where they
        /// are built.
        /// </summary>
        private const string Ns = "http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd";

        /// <summary>A desk definition: statuses Open and Closed, categories Hardware (with Printer) and Software, stages New (Begin) to Done (End), custom fields Urgent and Seats (a number) and the role "Help Desk".</summary>
        internal static string Definition(string name, string prefix, string extra = "", string stageNew = "")
        {
            // The id attributes are local to the document: DefaultStatus 1, DefaultStage 11 and
            // DefaultCategory 33 point at Open, New and Software by them. Every ref starts with
            // the desk name and "||", so two desks never share a status, stage or category ref.
            // The extra text goes straight after DefaultCategory (the export test passes a
            // DefaultPolicy there), and stageNew goes inside the New stage before its NextStage
            // (the export test passes an Initialization there).
            return "<ServiceDeskDefinition xmlns=\"" + Ns + "\"><Name>" + name + "</Name><Description>Test desk</Description><SDPrefix>" + prefix + "</SDPrefix>" +
                   "<ServiceDeskType>Incident</ServiceDeskType><DefaultStatus>1</DefaultStatus><DefaultStage>11</DefaultStage><DefaultCategory>33</DefaultCategory>" + extra +
                   "<Status><Item ref=\"" + name + "||Open\" id=\"1\">Open</Item><Item ref=\"" + name + "||Closed\" id=\"2\">Closed</Item></Status>" +
                   "<Categories><Category><Item ref=\"" + name + "||Hardware\" id=\"31\">Hardware</Item><SubCategory ref=\"" + name + "||Hardware||Printer\" id=\"32\">Printer</SubCategory></Category>" +
                   "<Category><Item ref=\"" + name + "||Software\" id=\"33\">Software</Item></Category></Categories>" +
                   "<Stages><Stage stageType=\"Begin\"><Item ref=\"" + name + "||New\" id=\"11\">New</Item>" + stageNew + "<NextStage ref=\"" + name + "||Done\">Done</NextStage></Stage>" +
                   "<Stage stageType=\"End\"><Item ref=\"" + name + "||Done\" id=\"12\">Done</Item></Stage></Stages>" +
                   "<CustomFields><Field><Caption>Urgent</Caption><FieldName>Urgent</FieldName><FieldFormat>Boolean</FieldFormat></Field>" +
                   "<Field><Caption>Seats</Caption><FieldName>Seats</FieldName><FieldFormat>Number</FieldFormat></Field></CustomFields>" +
                   "<AccessRights><RoleName>Help Desk</RoleName><ViewHiddenNotes>true</ViewHiddenNotes><FieldRights><Field FieldName=\"customUrgent\" AccessType=\"Read\" /></FieldRights></AccessRights>" +
                   "</ServiceDeskDefinition>";
        }

        /// <summary>
        /// The modulo keeps at most eight digits of the id: stem "Cd" and id 1234567890123 give
        /// "Cd67890123". The duplicate test parses everything after a two-letter stem as an int,
        /// which eight digits fit.
        /// </summary>
        private static string NewName(string stem) { return stem + Db.NewId() % 100000000; }

        /// <summary>Activates the module (its own path) and creates the desk through the service API; returns its id.</summary>
        internal static decimal CreateDesk(string name, string xml)
        {
            TicketJobTests.Desk("Act" + Db.NewId() % 100000000);
            TicketJobTests.Api("rCreateServiceDesk", xml);
            // The id is read back from the table by the desk's ref, not taken from the API's
            // answer.
            return DeskId(name);
        }

        private static decimal DeskId(string name)
        {
            // Only partition 1 is looked at; the template test puts a row in partition 2 to show
            // that partition is not the one read.
            return Db.Scalar<decimal>("SELECT id FROM kasadmin.orgServDeskDefn WHERE ref = @ref AND partitionId = 1", "@ref", name);
        }

        /// <summary>
        /// Callers pass the clause from FROM on; the args alternate parameter name and value, as
        /// Db.Scalar takes them.
        /// </summary>
        private static int Count(string sql, params object[] args) { return Db.Scalar<int>("SELECT COUNT(*) " + sql, args); }

        /// <summary>Runs a transaction through 005's context plug-in, as desk maintenance sends it.</summary>
        private static void Transaction(string xml)
        {
            string output;
            // Both console streams are redirected into one writer, so a failing return code
            // reports everything the host printed as the assertion message.
            TextWriter stdout = Console.Out, stderr = Console.Error;
            var captured = new StringWriter();
            Console.SetOut(captured);
            Console.SetError(captured);
            int rc;
            try { rc = Host.Program.Send("BackendTransaction", "Pridavex.Context.SDMaintMisc", "TransactionPlugin", xml); }
            finally { Console.SetOut(stdout); Console.SetError(stderr); output = captured.ToString(); }
            // A return code of 0 is success; any other code fails with the captured output.
            Assert.True(rc == 0, output);
        }

        [Fact]
        public void ADeskFromADefinitionGetsItsListsSequenceFoldersScopeGraphFieldStorageAndContextScreens()
        {
            string name = NewName("Cd");
            decimal desk = CreateDesk(name, Definition(name, name));

            // The desk gets a sequence of its own, so its name must not be empty.
            Assert.False(string.IsNullOrEmpty(Db.Scalar<string>("SELECT sequenceName FROM kasadmin.orgServDeskDefn WHERE id = @d", "@d", desk)));
            // The desk's default status is stored as the database id of the row for "name||Open",
            // not as the local id 1 from the definition.
            Assert.Equal(Db.Scalar<decimal>("SELECT id FROM kasadmin.SDStatus WHERE ref = @r", "@r", name + "||Open"), Db.Scalar<decimal>("SELECT sdStatusFK FROM kasadmin.orgServDeskDefn WHERE id = @d", "@d", desk));
            // A sub-category lives in SDCategory too, with sdCategoryFK pointing at its parent:
            // Printer's row points at Hardware's.
            Assert.Equal(Db.Scalar<decimal>("SELECT id FROM kasadmin.SDCategory WHERE ref = @r", "@r", name + "||Hardware"),
                         Db.Scalar<decimal>("SELECT sdCategoryFK FROM kasadmin.SDCategory WHERE ref = @r", "@r", name + "||Hardware||Printer"));
            // The single NextStage of New becomes exactly one transition row from New to Done,
            // found by joining both ends to their stage refs.
            Assert.Equal(1, Count("FROM kasadmin.SDStageTran t JOIN kasadmin.SDStage f ON f.id = t.fromStageFK JOIN kasadmin.SDStage o ON o.id = t.toStageFK WHERE f.ref = @f AND o.ref = @o",
                "@f", name + "||New", "@o", name + "||Done"));
            // Only the two stages of the definition are stored for the desk.
            Assert.Equal(2, Count("FROM kasadmin.SDStage WHERE orgServDeskDefnFK = @d", "@d", desk));
            // Four folder nodes carry the desk's name, one in each tree presentation from 12
            // through 15.
            Assert.Equal(4, Count("FROM dbo.treePresNode WHERE ref = @r AND partitionId = 1 AND treePresFK BETWEEN 12 AND 15", "@r", name));
            Assert.Equal(1, Count("FROM dbo.adminScopeAddons WHERE name = @r", "@r", name));
            // Custom fields take storage slots by format: Boolean Urgent takes Bool1 and Number
            // Seats takes Int1. Joining MIN and MAX checks both slots in one query, since "Bool1"
            // sorts before "Int1".
            Assert.Equal("Bool1 Int1", Db.Scalar<string>("SELECT MIN(cfvRef) + ' ' + MAX(cfvRef) FROM JALDETRO.CustomFields WHERE deskID = @d", "@d", desk));
            // The Read access the definition gives Help Desk on customUrgent is stored as
            // accessType 1, under the ref role||desk||field.
            Assert.Equal(1, Db.Scalar<int>("SELECT accessType FROM kasadmin.SDFieldPermission WHERE ref = @r", "@r", "Help Desk||" + name + "||Urgent"));
            Assert.True(File.Exists(Path.Combine(Util.GetPathWebManagedFiles(), name + "Stages.gif")));
            // The context screen files are looked for in the folder named 1 under the tickets'
            // context screens, by the pattern ContextScreen_name_*.xml.
            Assert.True(Directory.GetFiles(Path.Combine(Util.GetPathXML(), "Form", "ServiceDesk", "Operations", "Tickets", "ContextScreens", "xml", "1"), "ContextScreen_" + name + "_*.xml").Length > 0);
        }

        [Fact]
        public void ADeskExportBringsItsProcedureAndPolicyAndTheDesksFirstStageRunsTheProcedure()
        {
            string name = NewName("Ex");
            // The export wraps three parts: a script folder holding the procedure "name New",
            // which adds a note; a policy; and a definition whose DefaultPolicy names that policy
            // and whose New stage runs that procedure as its Initialization.
            string export = "<ServiceDeskExport xmlns=\"http://www.pridavex.com/vsa/2009/04/ServiceDesk/Export\">" +
                "<ScriptExport xmlns=\"http://www.pridavex.com/vsa/2008/12/Scripting\"><Folder name=\"" + name + "\"><Procedure name=\"" + name + " New\"><Block>" +
                "<Statement name=\"AddNote\"><Parameter name=\"NoteText\" value=\"Seen: [$Summary$]\" /></Statement></Block></Procedure></Folder></ScriptExport>" +
                "<ServiceDeskPolicyExport xmlns=\"http://www.pridavex.com/vsa/2007/12/ServiceDeskPolicy.xsd\"><ServiceDeskPolicies><ServiceDeskPolicy><Name>" + name + " Policy</Name>" +
                "<Description>Standard</Description></ServiceDeskPolicy></ServiceDeskPolicies></ServiceDeskPolicyExport>" +
                Definition(name, name, "<DefaultPolicy>" + name + " Policy</DefaultPolicy>", "<Initialization>" + name + " New</Initialization>") + "</ServiceDeskExport>";
            decimal desk = CreateDesk(name, export);

            // The default policy is resolved by the policy's name to its id in partition 1.
            Assert.Equal(Db.Scalar<decimal>("SELECT id FROM kasadmin.SDPolicy WHERE ref = @r AND partitionId = 1", "@r", name + " Policy"),
                         Db.Scalar<decimal>("SELECT defaultPolicyRuleFK FROM kasadmin.orgServDeskDefn WHERE id = @d", "@d", desk));
            string number = TicketJobTests.Create(name, "Door stuck");
            // The note text "Seen: [$Summary$]" is filled with the ticket's summary, so a ticket
            // with summary "Door stuck" gets the note "Seen: Door stuck" when it enters the New
            // stage, and exactly one such note is expected.
            Assert.Equal(1, Count("FROM kasadmin.SDIncidentActivity a JOIN kasadmin.SDIncident i ON i.id = a.sdIncidentFK WHERE i.ref = @n AND a.sdNote = 'Seen: Door stuck'", "@n", number));
        }

        [Fact]
        public void ADeskWhoseNameExistsIsRefusedWithItsMessageAndAPrefixInUseIsMadeUnique()
        {
            string name = NewName("Du");
            // The prefix "Q" plus the name differs from the name, so the second half of the test
            // can reuse the prefix under a new desk name.
            decimal desk = CreateDesk(name, Definition(name, "Q" + name));

            // The plug-in is built and run directly with a caller host instead of through the API,
            // so its Warnings and messages can be read afterwards.
            var again = new rCreateServiceDesk(new CallerHost());
            var document = new XmlDocument();
            document.LoadXml(Definition(name, "Q" + name));
            again.LoadXML(document.DocumentElement);
            again.Process();
            // The duplicate is refused with the plug-in's own ServiceDeskExists message among the
            // warnings, and the count shows no second row was added.
            Assert.Contains(again.GetMessage("ServiceDeskExists"), again.Warnings);
            Assert.Equal(1, Count("FROM kasadmin.orgServDeskDefn WHERE ref = @r", "@r", name));

            var other = new rCreateServiceDesk(new CallerHost());
            document.LoadXml(Definition(name + "b", "Q" + name));
            other.LoadXML(document.DocumentElement);
            // Loading alone, without Process, already gives the new desk a free prefix by raising
            // the number at the prefix's end by one. For example, name "Du12345" makes the prefix
            // "QDu12345" taken, and the new desk gets "QDu12346".
            Assert.Equal("QDu" + (int.Parse(name.Substring(2)) + 1), other.Prefix);
        }

        [Fact]
        public void TheDefinitionIsReadByNameAndByIdAndExportsAsATemplate()
        {
            string name = NewName("Gd");
            decimal desk = CreateDesk(name, Definition(name, name));
            // A sub-category of the two-level layout comes under its category.
            Db.Exec("INSERT INTO kasadmin.SDSubCategory (id, ref, partitionId, codeRef, orgServDeskDefnFK, sdCategoryFK) SELECT @id, @ref, 1, 'Editor', @d, id FROM kasadmin.SDCategory WHERE ref = @cat",
                "@id", Db.NewId(), "@ref", name + "||Software||Editor", "@d", desk, "@cat", name + "||Software");

            string byName = TicketJobTests.Api("rGetServiceDeskDefinition", "<ServiceDeskDefinitionRequest xmlns=\"" + Ns + "\"><ServiceDeskName>" + name + "</ServiceDeskName></ServiceDeskDefinitionRequest>");
            string byId = TicketJobTests.Api("rGetServiceDeskDefinition", "<ServiceDeskDefinitionRequest xmlns=\"" + Ns + "\"><ServiceDeskID>" + desk + "</ServiceDeskID></ServiceDeskDefinitionRequest>");
            // Asking by ServiceDeskName and by ServiceDeskID must give the same content, so both
            // answers are checked the same way.
            foreach (string answer in new[] { byName, byId })
            {
                Assert.Contains("<Name>" + name + "</Name>", answer);
                Assert.Contains("ref=\"" + name + "||Hardware||Printer\"", answer);
                Assert.Contains("<SubCategory ref=\"" + name + "||Software||Editor\"", answer);
            }

            // With true, the desk's name is replaced by the placeholder [$ID$] in the name and in
            // every ref, so "name||Open" comes out as "[$ID$]||Open".
            ServiceDeskDefinition template = new rGetServiceDeskDefinition(new CallerHost()).ExportServiceDeskDefinition(name, true);
            Assert.Equal("[$ID$]", template.Name);
            Assert.Contains(template.Status, s => s.@ref == "[$ID$]||Open");
        }

        [Fact]
        public void TheDeskListHoldsTheDesksTheScopeReaches()
        {
            string scope = NewName("Sc"), seen = NewName("Ls"), unseen = NewName("Lu");
            decimal scopeId = Db.NewId();
            // A scope row of its own is inserted directly, so the list can be checked against a
            // scope that reaches only the desk created under it.
            Db.Exec("INSERT INTO dbo.adminScope (id, ref, partitionId, internalCode) VALUES (@id, @ref, 1, 0)", "@id", scopeId, "@ref", scope);
            // This desk is created before the settings change, so it does not belong to the new
            // scope.
            CreateDesk(unseen, Definition(unseen, unseen));
            // The current scope settings are saved first, so the finally can put them back for the
            // tests that follow even when an assertion fails.
            string masterId = PlatformSettings.Get("ScopeId"), master = PlatformSettings.Get("ScopeName");
            PlatformSettings.Set("ScopeId", scopeId.ToString());
            PlatformSettings.Set("ScopeName", scope);
            try
            {
                // The desk is created while the settings point at the new scope, which is what
                // makes the scope reach it.
                TicketJobTests.Api("rCreateServiceDesk", Definition(seen, seen));
                string list = TicketJobTests.Api("rGetServiceDesks", "<ServiceDesksRequest xmlns=\"" + Ns + "\" />");
                Assert.Contains("ref=\"" + seen + "\"", list);
                Assert.DoesNotContain("ref=\"" + unseen + "\"", list);
            }
            finally
            {
                PlatformSettings.Set("ScopeId", masterId);
                PlatformSettings.Set("ScopeName", master);
            }
            // After the settings are restored, the list shows the desk created before the change
            // again.
            Assert.Contains("ref=\"" + unseen + "\"", TicketJobTests.Api("rGetServiceDesks", "<ServiceDesksRequest xmlns=\"" + Ns + "\" />"));
        }

        private static SDPolicyExport PolicyExport(string name, string description, string variable)
        {
            // One variable with default value "Main" and one policy linked to it with value
            // "North". The link's key is policy||variable, and the description varies between
            // calls so the overwrite test can tell which import was kept.
            return new SDPolicyExport
            {
                SDVariables = new[] { new SDVariable { Ref = variable, Description = "Building", Set = "Rooms", Value = "Main" } },
                ServiceDeskPolicies = new[] { new ServiceDeskPolicy { Name = name, Description = description, ContactByEmail = true,
                    SDVariables = new[] { new VariableAssoc { key = name + "||" + variable, code = variable, Value = "North" } } } },
            };
        }

        [Fact]
        public void PoliciesImportWithTheirVariablesExportOneOrAllAndAnImportWithoutOverwriteKeepsTheOldOne()
        {
            string first = NewName("Pa"), second = NewName("Pb"), variable = NewName("V");
            var plugin = new rPolicyImportExport(new CallerHost());
            // An empty result means the policy was imported without any message.
            Assert.Empty(plugin.CreatePolicies(false, PolicyExport(first, "Old", variable)));
            // The second policy reuses the same variable, so the variable already exists when it
            // is imported.
            Assert.Empty(plugin.CreatePolicies(false, PolicyExport(second, "Other", variable)));
            // The view returns the value from the policy's link, "North", not the variable's
            // default.
            Assert.Equal("North", Db.Scalar<string>("SELECT pValue FROM kasadmin.vbo_SDPolicies_Vars WHERE pol_ref = @r", "@r", first));

            // Without overwrite, a policy that already exists is kept with its description "Old",
            // and no message comes back for it.
            Assert.Empty(plugin.CreatePolicies(false, PolicyExport(first, "New", variable)));
            Assert.Equal("Old", Db.Scalar<string>("SELECT rowDesc FROM kasadmin.SDPolicy WHERE ref = @r", "@r", first));
            Assert.Empty(plugin.CreatePolicies(true, PolicyExport(first, "New", variable)));
            Assert.Equal("New", Db.Scalar<string>("SELECT rowDesc FROM kasadmin.SDPolicy WHERE ref = @r", "@r", first));

            // Exporting one policy also brings the variables it uses, along with its own link
            // values.
            SDPolicyExport one = plugin.GetAllPolicies(new[] { first }, true);
            Assert.Equal(first, one.ServiceDeskPolicies[0].Name);
            Assert.Equal(variable, one.SDVariables[0].Ref);
            Assert.Equal("North", one.ServiceDeskPolicies[0].SDVariables[0].Value);
            var all = new StringWriter();
            // The using disposes the writer, which flushes it before the StringWriter is read;
            // reading the writer inside the block could miss buffered output.
            using (XmlWriter writer = XmlWriter.Create(all))
                plugin.ExportPolicy(new[] { first, second }, false, null, writer);
            Assert.Contains("<Name>" + second + "</Name>", all.ToString());
        }

        [Fact]
        public void MessageTemplatesImportAsTextAndHtmlAndExport()
        {
            string text = NewName("Mt"), html = NewName("Mh");
            // The second template's body is given as HTML child elements rather than text, so
            // import must keep the markup.
            string templates = "<SDMessageTemplates xmlns=\"http://www.pridavex.com/vsa/2007/12/SDMessageTemplate.xsd\">" +
                "<MessageTemplate><ID>" + text + "</ID><Subject>Ticket [$IncidentNumber$]</Subject><Body>Your ticket is in.</Body></MessageTemplate>" +
                "<MessageTemplate><ID>" + html + "</ID><Subject>Done</Subject><HtmlBody><p>Your ticket is <b>done</b>.</p></HtmlBody></MessageTemplate></SDMessageTemplates>";
            var plugin = new rMessageTemplateImportExport(new CallerHost());
            Assert.Empty(plugin.CreateMessageTemplates(false, XmlReader.Create(new StringReader(templates))));
            Assert.Equal("Your ticket is in.", Db.Scalar<string>("SELECT sdBody FROM kasadmin.SDTemplate WHERE ref = @r", "@r", text));
            // The HTML body is stored as its inner markup, without the HtmlBody element around it.
            Assert.Equal("<p>Your ticket is <b>done</b>.</p>", Db.Scalar<string>("SELECT sdBody FROM kasadmin.SDTemplate WHERE ref = @r", "@r", html));
            // Importing the same templates again without overwrite answers per template id; the
            // text template's entry is the plug-in's ExistIgnored message.
            Assert.Equal(plugin.GetMessage("ExistIgnored"), plugin.CreateMessageTemplates(false, XmlReader.Create(new StringReader(templates)))[text]);

            var export = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(export))
                Assert.Empty(plugin.ExportMessageTemplate(new[] { text, html }, false, null, writer));
            // The export must hold both the text body and the stored HTML markup.
            Assert.Contains("Your ticket is in.", export.ToString());
            Assert.Contains("done</b>", export.ToString());
        }

        [Fact]
        public void AMessageTemplateExportsThePartitionsOwnTemplateOfThatName()
        {
            string name = NewName("Mp");
            // The template of partition 2 is inserted first, so an export that took the first row
            // found by name would pick the wrong body.
            Db.Exec("INSERT INTO kasadmin.SDTemplate (id, ref, partitionId, sdBody) VALUES (@id, @r, 2, 'Not ours')", "@id", Db.NewId(), "@r", name);
            Db.Exec("INSERT INTO kasadmin.SDTemplate (id, ref, partitionId, sdBody) VALUES (@id, @r, 1, 'Ours')", "@id", Db.NewId(), "@r", name);
            var export = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(export))
                Assert.Empty(new rMessageTemplateImportExport(new CallerHost()).ExportMessageTemplate(new[] { name }, false, null, writer));
            Assert.Contains("<Body>Ours</Body>", export.ToString());
        }

        [Fact]
        public void TicketsExportToTheFileWithAnInboxMessageAndImportMakesTheDeskTheTicketsAndTheirLinks()
        {
            string name = NewName("Te"), target = NewName("Ti");
            CreateDesk(name, Definition(name, name));
            string first = TicketJobTests.Create(name, "Mail down"), second = TicketJobTests.Create(name, "No mail on phones");
            string third = TicketJobTests.Create(name, "Mail queue full"), fourth = TicketJobTests.Create(name, "Phones offline");
            // The file is written in the web managed files folder under the desk's name.
            string file = Path.Combine(Util.GetPathWebManagedFiles(), name + ".xml");
            // The same job exports or imports according to the request: an ExportDetail listing
            // TicketIDs writes those tickets to the file.
            TicketJobTests.Api("rImportIncidents", "<ExportDetail xmlns=\"http://www.pridavex.com/vsa/2009/04/ServiceDesk/Export\"><FileName>" + file + "</FileName>" +
                "<TicketID>" + first + "</TicketID><TicketID>" + second + "</TicketID><TicketID>" + third + "</TicketID><TicketID>" + fourth + "</TicketID></ExportDetail>");
            Assert.Contains("<Summary>No mail on phones</Summary>", File.ReadAllText(file));
            // The newest "Ticket export done" inbox message is read, and it must name the file.
            Assert.Contains(file, Db.Scalar<string>("SELECT body FROM dbo.inboxMessage WHERE subject = 'Ticket export done' ORDER BY createdDate DESC"));

            // The same tickets, renamed into a desk of another name that does not exist yet: the first names the third, the second
            // the fourth, and the third the fourth.
            Func<string, string, string> related = (summary, other) => "<Summary>" + summary + "</Summary><RelatedIncidents><Incident><IncidentNumber>" + other.Replace(name, target) + "</IncidentNumber></Incident></RelatedIncidents>";
            // The desk's name is replaced everywhere first, so the desk, its refs and the ticket
            // numbers all carry the target name; only then are the related incidents added after
            // each summary.
            string moved = File.ReadAllText(file).Replace(name, target).Replace("<Summary>Mail down</Summary>", related("Mail down", third))
                .Replace("<Summary>No mail on phones</Summary>", related("No mail on phones", fourth)).Replace("<Summary>Mail queue full</Summary>", related("Mail queue full", fourth));
            File.WriteAllText(file, moved);
            // The target desk does not exist yet, so the import must create it from the definition
            // in the file before the tickets go in.
            TicketJobTests.Api("rImportIncidents", "<ImportDetail xmlns=\"http://www.pridavex.com/vsa/2009/04/ServiceDesk/Export\"><FileName>" + file + "</FileName><Overwrite>false</Overwrite></ImportDetail>");
            decimal desk = DeskId(target);
            Assert.Equal(4, Count("FROM kasadmin.SDIncident WHERE orgServDeskDefnFK = @d", "@d", desk));
            // Each link is counted with both refs allowed on either side, so it is found whichever
            // ticket the import stores as the first end.
            foreach (string[] pair in new[] { new[] { first, third }, new[] { second, fourth }, new[] { third, fourth } })
                Assert.Equal(1, Count("FROM kasadmin.SDIncidentAssoc a JOIN kasadmin.SDIncident i ON i.id = a.sdIncident1FK JOIN kasadmin.SDIncident j ON j.id = a.sdIncident2FK WHERE i.ref IN (@a, @b) AND j.ref IN (@a, @b)",
                    "@a", pair[0].Replace(name, target), "@b", pair[1].Replace(name, target)));

            // A file without a desk definition fails the import, which is not reported done.
            File.WriteAllText(file, "<TicketExport><Incident /></TicketExport>");
            // The number of "Ticket import done" messages is taken before the failing import, so
            // the check below can show that no new one was added.
            int done = Count("FROM dbo.inboxMessage WHERE subject = 'Ticket import done'");
            string output;
            // This overload returns the job's exit code and its output; a file holding no desk
            // definition must give a code other than 0.
            Assert.NotEqual(0, TicketJobTests.Api("rImportIncidents", "<ImportDetail xmlns=\"http://www.pridavex.com/vsa/2009/04/ServiceDesk/Export\"><FileName>" + file + "</FileName><Overwrite>false</Overwrite></ImportDetail>", out output));
            Assert.Equal(done, Count("FROM dbo.inboxMessage WHERE subject = 'Ticket import done'"));
        }

        [Fact]
        public void DeskMaintenanceChangesTheDeskAndAddsACustomFieldThatItsContextFills()
        {
            string name = NewName("Dm");
            decimal desk = CreateDesk(name, Definition(name, name));
            Transaction("<Transaction context=\"Pridavex.Context.SDMaintMisc.cxOrgServDeskDefns\" engine=\"Pridavex.Context.SDMaintMisc.txChgServDeskDefns\">" +
                        "<Change name=\"OrgServDeskDefn\"><inCol name=\"ref\" value=\"" + name + "\" /><inCol name=\"rowDesc\" value=\"Second line\" /><inCol name=\"requireTimeFlag\" value=\"true\" /></Change></Transaction>");
            Assert.Equal("Second line", Db.Scalar<string>("SELECT rowDesc FROM kasadmin.orgServDeskDefn WHERE id = @d", "@d", desk));
            Assert.Equal("Y", Db.Scalar<string>("SELECT requireTimeFlag FROM kasadmin.orgServDeskDefn WHERE id = @d", "@d", desk));

            Transaction("<Transaction context=\"Pridavex.Context.SDMaintMisc.cxSDAddFields\" engine=\"Pridavex.Context.SDMaintMisc.txAddAdditionalFields\">" +
                        "<Add name=\"CustomFields\"><inCol name=\"ref\" value=\"" + name + "||Cost\" /><inCol name=\"fieldNameRef\" value=\"Cost\" /><inCol name=\"deskID\" value=\"" + name + "\" /></Add></Transaction>");
            // The field is added without any format and is stored with the format "Amt".
            Assert.Equal("Amt", Db.Scalar<string>("SELECT fieldFormat FROM JALDETRO.CustomFields WHERE deskID = @d AND fieldNameRef = 'Cost'", "@d", desk));
            // The context reads through KContextUtility's data manager, so one is set before the
            // context is built and filled.
            Pridavex.Context.KContextUtility.DataManager = new DataManager();
            var context = new Pridavex.Context.SDMaintMisc.cxSDAddFields(0, 1, 0);
            context.ContextFill();
            // The filled context lists the desk's custom fields with their format in
            // SDFieldFormat, and the new field must be there as "Amt".
            Assert.Contains(context.ContextContents.CustomFields.Select("deskID = " + desk), r => (string)r["SDFieldFormat"] == "Amt");
        }

        [Fact]
        public void ADeletedCategoryLeavesTheDeskAndItsTicketsWithoutIt()
        {
            string name = NewName("Dc");
            decimal desk = CreateDesk(name, Definition(name, name));
            // One ticket is put in the category that is deleted below, and the other in a category
            // that stays.
            string number = TicketJobTests.Create(name, "Editor crashes", "<Category>Software</Category>");
            string other = TicketJobTests.Create(name, "Printer jams", "<Category>Hardware</Category>");
            // The transaction names the desk by a Change row and deletes one of its categories by
            // ref in the same transaction.
            Transaction("<Transaction context=\"Pridavex.Context.SDMaintMisc.cxOrgServDeskDefns\" engine=\"Pridavex.Context.SDMaintMisc.txChgServDeskCategories\">" +
                        "<Change name=\"OrgServDeskDefn\"><inCol name=\"ref\" value=\"" + name + "\" /></Change>" +
                        "<Delete name=\"SDCategory\"><inCol name=\"ref\" value=\"" + name + "||Software\" /></Delete></Transaction>");
            Assert.Equal(0, Count("FROM kasadmin.SDCategory WHERE ref = @r", "@r", name + "||Software"));
            // The definition made Software the default category (DefaultCategory 33), so deleting
            // Software sets the desk's sdCategoryFK to 0.
            Assert.Equal(0m, Db.Scalar<decimal>("SELECT sdCategoryFK FROM kasadmin.orgServDeskDefn WHERE id = @d", "@d", desk));
            Assert.Equal(0m, Db.Scalar<decimal>("SELECT sdCategoryFK FROM kasadmin.SDIncident WHERE ref = @n", "@n", number));
            // Only tickets in the deleted category lose it; the Hardware ticket keeps its
            // category.
            Assert.NotEqual(0m, Db.Scalar<decimal>("SELECT sdCategoryFK FROM kasadmin.SDIncident WHERE ref = @n", "@n", other));
        }
    }
}

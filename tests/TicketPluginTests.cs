// The ticket actions of 009 on the application plug-in bases, through "Host interact": a screen's windowless
// controller chaining to the 009 plug-in, the ticket dialogs (copy, reopen, migrate, print, task note
// from the task and from the ticket - a billable note without hours and one without its time refused -, related
// item, secured data, also through OrgSecureData), the ticket grid through the view engine and ViewHost, a ticket's
// notes through IncidentNoteHost and an organization's machines through GetMachineListASP; then the rules:
// archive's synchronous branch under four tickets, an action with no ticket marked, a merge
// leaving the ticket of the same number in another partition alone. Desks and tickets of
// partition 1 (TicketJobTests.Desk / Create).
using System;
using System.IO;
using System.Linq;
using Pridavex.Model.Interaction;
using Xunit;

namespace ServiceDesk.Tests
{
    public class TicketPluginTests
    {
        /// <summary>
        /// Builds the MarkedObject XML of a list with one ID element per id; with no ids the
        /// element is empty. Ids are put in as they are, without XML escaping.
        /// </summary>
        private static string Marked(string list, params string[] ids)
        {
            return "<MarkedObject objectName=\"" + list + "\" selectionMode=\"selected\">" + string.Concat(ids.Select(id => "<ID>" + id + "</ID>")) + "</MarkedObject>";
        }

        /// <summary>
        /// The attribute text for Screens.Request. The eventName attribute is added only when an
        /// event is given. Values are not escaped, so they must hold no quotes.
        /// </summary>
        private static string Plugin(string controller, string command, string list, string inner, string eventName = null)
        {
            return Screens.Request("controller=\"" + controller + "\" commandType=\"" + command + "\" activeObjectName=\"" + list + "\"" +
                                   (eventName == null ? "" : " eventName=\"" + eventName + "\""), inner);
        }

        /// <summary>
        /// A SAVE with event "Save": the marked rows, then one record built from the name, value
        /// pairs given.
        /// </summary>
        private static string Save(string controller, string list, string marked, params string[] fields)
        {
            return Plugin(controller, "SAVE", list, marked + Screens.Record(fields), "Save");
        }

        /// <summary>
        /// The column name is pasted into the SQL, so only the fixed column names of these tests go
        /// here. The lookup is limited to partition 1. If no row is found, default(T) comes back.
        /// </summary>
        private static T Ticket<T>(string number, string column)
        {
            return Db.Scalar<T>("SELECT " + column + " FROM kasadmin.SDIncident WHERE ref = @ref AND partitionId = 1", "@ref", number);
        }

        /// <summary>
        /// The text is a LIKE pattern. The texts passed here hold no % or _, so they count exact
        /// matches.
        /// </summary>
        private static int Notes(string number, string text)
        {
            return Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncidentActivity a JOIN kasadmin.SDIncident i ON i.id = a.sdIncidentFK WHERE i.ref = @ref AND a.sdNote LIKE @text",
                "@ref", number, "@text", text);
        }

        /// <summary>
        /// Returns the code of the status the ticket points to through sdStatusFK. Unlike Ticket,
        /// it has no partition filter.
        /// </summary>
        private static string Status(string number)
        {
            return Db.Scalar<string>("SELECT s.codeRef FROM kasadmin.SDIncident i JOIN kasadmin.SDStatus s ON s.id = i.sdStatusFK WHERE i.ref = @ref", "@ref", number);
        }

        /// <summary>
        /// The name is the prefix plus at most eight digits of a fresh id. The new desk's id comes
        /// back through id.
        /// </summary>
        private static string NewDesk(string prefix, out decimal id)
        {
            string name = prefix + Db.NewId() % 100000000;
            id = TicketJobTests.Desk(name);
            return name;
        }

        [Fact]
        public void TheScreensLinkAndGroupUpdateRunTheChained009PlugInsOnThreeTickets()
        {
            decimal desk;
            string name = NewDesk("Pl", out desk);
            string[] tickets = { TicketJobTests.Create(name, "One"), TicketJobTests.Create(name, "Two"), TicketJobTests.Create(name, "Three") };
            // The same marked ticket list goes to the link dialog, the group update dialog and the
            // multi-edit save.
            string marked = Marked("sbo_SDIncidents_List", tickets);

            InteractionResponse link = Screens.Interact(Screens.Request("controller=\"LinkDialogScreen\" commandType=\"EXECUTE\" eventName=\"link_incidents\"", marked));
            InteractionResponse opened = Screens.Interact(Screens.Request("controller=\"GroupUpdateDialogScreen\" commandType=\"EXECUTE\" eventName=\"group_update\"", marked));
            // Status values take the form desk name, then "||", then the status code, as in the
            // desk's statuses.
            Screens.Interact(Save("rIncidentMultiEdit", "sbo_SDIncidents_List", marked, "status", name + "||Waiting", "txtNote", "Parts ordered", "chkNoteHidden", "N"));

            Assert.True(link.Chained.followed && link.Chained.InteractionResponse.Response.code == KS_RESPONSE_CODES.OK);
            // Three tickets A, B, C: the links A-B, B-C and A-C.
            Assert.Equal(3, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncidentAssoc WHERE sdIncident1FK IN (SELECT id FROM kasadmin.SDIncident WHERE orgServDeskDefnFK = @desk)", "@desk", desk));
            // The group update dialog chains to the multi-edit plug-in, so its data object is
            // named after it.
            Assert.Equal("rIncidentMultiEdit", opened.Chained.InteractionResponse.RootDataObject.name);
            foreach (string number in tickets)
            {
                Assert.Equal("Waiting", Status(number));
                Assert.Equal(1, Notes(number, "Parts ordered"));
            }
        }

        [Fact]
        public void ATicketCopiedToAnotherDeskClosesTheOriginalWhichReopens()
        {
            decimal desk, target;
            string name = NewDesk("Cp", out desk), other = NewDesk("Ct", out target);
            string original = TicketJobTests.Create(name, "Printer jams");
            string marked = Marked("sbo_SDIncidents_List", original);

            // Closing and archiving the original, with a link to the copy, is what the asserts
            // after the save check.
            Screens.Interact(Save("rIncidentCopy", "sbo_SDIncidents_List", marked, "summary", "Printer jams", "target_service_desk", target.ToString(),
                "target_status", other + "||Open", "note_handling", "2", "ticket_action_radio", "close_archive", "link_ticket_checkbox", "Y"));
            // The target desk is new, so the copy is its only ticket.
            string copy = Db.Scalar<string>("SELECT ref FROM kasadmin.SDIncident WHERE orgServDeskDefnFK = @desk", "@desk", target);
            Assert.Equal("Y", Ticket<string>(original, "incidentClosedFlag"));
            Assert.Equal("Y", Ticket<string>(original, "sdArchieveFlag"));
            // Reopen works on the same marked original after it was closed and archived.
            Screens.Interact(Save("rIncidentReOpen", "sbo_SDIncidents_List", marked));

            Assert.Equal("Printer jams", Ticket<string>(copy, "sdSummary"));
            // The link option leaves exactly one association row that names the copy.
            Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncidentAssoc WHERE sdIncident1FK = @a OR sdIncident2FK = @a", "@a", Ticket<decimal>(copy, "id")));
            Assert.Equal("N", Ticket<string>(original, "incidentClosedFlag"));
        }

        [Fact]
        public void UndoReopensTheTicketTheMergeClosedInTheDesksDefaultsAndLeavesAnUnmergedClosedTicket()
        {
            decimal desk;
            string name = NewDesk("Un", out desk);
            string kept = TicketJobTests.Create(name, "Printer jams"), other = TicketJobTests.Create(name, "Printer stuck"), closed = TicketJobTests.Create(name, "Old");
            // The desk's defaults become status Waiting and stage New. The asserts expect the
            // ticket that undo reopens to get these rather than its own earlier values.
            Db.Exec("UPDATE kasadmin.orgServDeskDefn SET sdStatusFK = (SELECT id FROM kasadmin.SDStatus WHERE ref = @s), sdStageFK = (SELECT id FROM kasadmin.SDStage WHERE ref = @g) WHERE id = @d",
                "@s", name + "||Waiting", "@g", name + "||New", "@d", desk);
            // This ticket is closed directly in the database, not by the merge. Undo is expected
            // to leave it closed even though it is marked.
            Db.Exec("UPDATE kasadmin.SDIncident SET incidentClosedFlag = 'Y' WHERE ref = @ref", "@ref", closed);
            // kept is chosen as the surviving ticket, so other is the one the merge closes.
            Screens.Interact(Save("rIncidentMerge", "sbo_SDIncidents_List", Marked("sbo_SDIncidents_List", kept, other), "ref_combobox", kept, "notes_check", "N", "hidden_check", "N"));
            Assert.Equal("Y", Ticket<string>(other, "incidentClosedFlag"));

            Screens.Interact(Save("rIncidentUndo", "sbo_SDIncidents_List", Marked("sbo_SDIncidents_List", kept, other, closed)));

            Assert.Equal("N", Ticket<string>(other, "incidentClosedFlag"));
            Assert.Equal(new[] { "Waiting", "New" }, new[] { Status(other), Db.Scalar<string>("SELECT g.codeRef FROM kasadmin.SDIncident i JOIN kasadmin.SDStage g ON g.id = i.sdStageFK WHERE i.ref = @ref", "@ref", other) });
            // After undo, the merged column of both tickets is back to 0.
            Assert.Equal(new[] { 0, 0 }, new[] { Ticket<int>(kept, "merged"), Ticket<int>(other, "merged") });
            Assert.Equal("Open", Status(kept));
            Assert.Equal("Y", Ticket<string>(closed, "incidentClosedFlag"));
        }

        [Fact]
        public void AMergeFlagsNoTicketOfTheSameNumberInAnotherPartition()
        {
            decimal desk;
            string name = NewDesk("Mg", out desk);
            string kept = TicketJobTests.Create(name, "Printer jams"), other = TicketJobTests.Create(name, "Printer stuck");
            decimal pid = Jobs.NewPartition();
            // A ticket with the same number as other, in a new partition and a desk of the same
            // name. The merge must flag only the partition 1 ticket.
            decimal elsewhere = DataLayerTests.AddTicket(pid, DataLayerTests.AddDesk(pid, name), other, "Printer stuck");

            Screens.Interact(Save("rIncidentMerge", "sbo_SDIncidents_List", Marked("sbo_SDIncidents_List", kept, other), "ref_combobox", kept, "notes_check", "N", "hidden_check", "N"));

            Assert.Equal(1, Ticket<int>(other, "merged"));
            Assert.Equal(0, Db.Scalar<int>("SELECT merged FROM kasadmin.SDIncident WHERE id = @id", "@id", elsewhere));
        }

        [Fact]
        public void LegacyTicketsAreMigratedToADeskOnce()
        {
            decimal desk;
            string name = NewDesk("Mi", out desk);
            // The remainder is below one billion, so it fits in an int.
            int legacy = (int)(Db.NewId() % 1000000000);
            Db.Exec("INSERT INTO dbo.ticSummary (id, partitionId, summary, submitterName, assignee, status, createdDate) VALUES (@id, 1, 'Old VPN ticket', 'dan', 'eve', 'Open', '2019-03-01')", "@id", legacy);
            Db.Exec("INSERT INTO dbo.ticNotes (id, ticketId, note, author, noteDate) VALUES (@id, @t, 'Asked for the log', 'eve', '2019-03-02')", "@id", legacy, "@t", legacy);
            // The same request is sent twice. The second is expected to fail with an error and add
            // no second mapping row.
            string save = Save("rMigrateTickets", "vbo_ticsummary_List", Marked("vbo_ticsummary_List", legacy.ToString()), "serv_desk_radio", "existing", "servdesk_combobox", desk.ToString());

            Screens.Interact(save);
            InteractionResponse again = Screens.Interact(save);

            // SDMigratedTickets maps the legacy id, stored as text, to the number of the ticket
            // made from it.
            string number = Db.Scalar<string>("SELECT incidentRef FROM kasadmin.SDMigratedTickets WHERE ticketId = @t AND partitionId = 1", "@t", legacy.ToString());
            Assert.Equal(desk, Ticket<decimal>(number, "orgServDeskDefnFK"));
            Assert.Equal("Old VPN ticket", Ticket<string>(number, "sdSummary"));
            // The migrated note text is prefixed with its author and a colon.
            Assert.Equal(1, Notes(number, "eve: Asked for the log"));
            Assert.Equal(1, Notes(number, "Migrated from ticket " + legacy + " (assignee eve, status Open)."));
            Assert.Equal(KS_RESPONSE_CODES.ERROR, again.Response.code);
            Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDMigratedTickets WHERE ticketId = @t", "@t", legacy.ToString()));
        }

        [Fact]
        public void PrintForwardsTheTicketsReportRequestToCreateDocument()
        {
            decimal desk;
            string number = TicketJobTests.Create(NewDesk("Pr", out desk), "Print me");

            // EXECUTE with the PrintTicket event carries the print options as a record next to the
            // marked ticket.
            InteractionResponse printed = Screens.Interact(Plugin("rPrintSDTicket", "EXECUTE", "sbo_SDIncidents_List", Marked("sbo_SDIncidents_List", number) +
                Screens.Record("incidentRef", number, "PrintOrientation", "Landscape", "OutputFormat", "PDF", "PrintNotes", "true"), "PrintTicket"));

            Assert.Equal("CreateDocument", printed.Chained.className);
            // The chained response's message is read as a file path. The file holds the report
            // request, which names the landscape report and the ticket's id.
            string request = File.ReadAllText(printed.Chained.InteractionResponse.Response.message);
            Assert.Contains("IncidentDetail_Landscape.rdl", request);
            Assert.Contains("<Parameter name=\"IncidentID\">" + Ticket<decimal>(number, "id") + "</Parameter>", request);
        }

        [Fact]
        public void ATaskNoteIsAddedToTheTasksTicketAndSetsTheTasksProgress()
        {
            decimal desk;
            string number = TicketJobTests.Create(NewDesk("Tn", out desk), "With a task");
            decimal started = Db.NewId(), done = Db.NewId(), task = Db.NewId();
            // Two statuses of the desk for tasks. The task starts at Started and 10 percent, and
            // its number is the ticket number plus "-1".
            Db.Exec("INSERT INTO kasadmin.sdTaskStatus (id, ref, partitionId, codeRef, orgServDeskDefnFK) VALUES (@a, 'Started', 1, 'Started', @d), (@b, 'Done', 1, 'Done', @d)", "@a", started, "@b", done, "@d", desk);
            Db.Exec("INSERT INTO kasadmin.sdTaskDetail (id, ref, partitionId, sdIncidentFK, taskSequence, summary, orgServDeskDefnFK, sdTaskStatusFK, percentComplete) " +
                    "VALUES (@id, @ref, 1, @t, 1, 'Replace the tray', @d, @s, 10)", "@id", task, "@ref", number + "-1", "@t", Ticket<decimal>(number, "id"), "@d", desk, "@s", started);

            // A full task note. The asserts check that it is tied to the task (sdTaskDetailFK) and
            // moves the task to Done and 100 percent.
            Screens.Interact(Save("rAddTaskNote", "vbo_SDTasks_List", Marked("vbo_SDTasks_List", task.ToString()), "cboTaskNo", number + "-1", "cboStatus", done.ToString(),
                "percentComplete", "100", "dtStarted", "2026-01-05T09:00:00", "actHours", "1.5", "txtNote", "Tray replaced", "chkNoteHidden", "N", "chkNoteSuppressed", "N", "chkBillable", "N"));

            // Billable with 0 hours, so it is refused with one validation error.
            InteractionResponse noHours = Screens.Interact(Save("rAddTaskNote", "vbo_SDTasks_List", Marked("vbo_SDTasks_List", task.ToString()), "cboTaskNo", number + "-1",
                "cboStatus", done.ToString(), "dtStarted", "2026-01-05T10:00:00", "actHours", "0", "txtNote", "Billed", "chkBillable", "Y"));
            // From the ticket's context screen, with the note time left empty, so it is refused
            // with one validation error.
            InteractionResponse noTime = Screens.Interact(Save("rAddTaskNoteContextScreen", "sbo_SDIncidents_List", Marked("sbo_SDIncidents_List", number), "cboTaskNo", task.ToString(),
                "cboStatus", done.ToString(), "dtStarted", "", "actHours", "1", "txtNote", "Undated"));

            Assert.Equal(task, Db.Scalar<decimal>("SELECT a.sdTaskDetailFK FROM kasadmin.SDIncidentActivity a JOIN kasadmin.SDIncident i ON i.id = a.sdIncidentFK WHERE i.ref = @ref AND a.sdNote = 'Tray replaced'", "@ref", number));
            Assert.Equal("A billable note needs the hours worked.", Assert.Single(noHours.ValidationErrors).message);
            Assert.Equal("Enter the time of the note.", Assert.Single(noTime.ValidationErrors).message);
            // Neither refused note was stored.
            Assert.Equal(0, Notes(number, "Billed") + Notes(number, "Undated"));
            Assert.Equal(done, Db.Scalar<decimal>("SELECT sdTaskStatusFK FROM kasadmin.sdTaskDetail WHERE id = @id", "@id", task));
            Assert.Equal(100, Db.Scalar<int>("SELECT percentComplete FROM kasadmin.sdTaskDetail WHERE id = @id", "@id", task));
        }

        [Fact]
        public void ARelatedItemIsDeletedAndSecuredDataIsKeptEncryptedAndReadBack()
        {
            decimal desk;
            string name = NewDesk("Sd", out desk);
            string a = TicketJobTests.Create(name, "One"), b = TicketJobTests.Create(name, "Two");
            // The organization id is kept below a million.
            decimal link = Db.NewId(), org = Db.NewId() % 1000000;
            Db.Exec("INSERT INTO kasadmin.SDIncidentAssoc (id, ref, partitionId, sdIncident1FK, sdIncident2FK) VALUES (@id, 'link', 1, @a, @b)", "@id", link, "@a", Ticket<decimal>(a, "id"), "@b", Ticket<decimal>(b, "id"));
            Db.Exec("INSERT INTO kasadmin.org (id, ref, partitionId, orgName) VALUES (@id, @ref, 1, 'Acme')", "@id", org, "@ref", "acme" + org);

            // Deletes the association row by its own id, marked in the related items grid.
            Screens.Interact(Screens.Request("controller=\"DeleteRelatedItemFromTicket\" commandType=\"UNKNOWN\" eventName=\"DeleteRelatedItemKB\"", Marked("FieldRelatedIncidentGrid", link.ToString())));
            // Saves the credentials for the organization marked as ORG plus its id. The stored
            // column must then differ from the plain text, and the dialog and the view must read
            // back the plain text.
            Screens.Interact(Screens.Request("controller=\"ViewEditSecuredData\" commandType=\"SAVE\" eventName=\"Save\"", Marked("OrganizationsList", "ORG" + org) + Screens.Record("SecData", "admin / s3cret", "OrgID", org.ToString())));
            InteractionResponse read = Screens.Interact(Screens.Request("controller=\"ViewEditSecuredData\" commandType=\"KS_CMD_INIT_SCREEN\"", Marked("OrganizationsList", "ORG" + org)));

            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncidentAssoc WHERE id = @id", "@id", link));
            string stored = Db.Scalar<string>("SELECT orgCred FROM kasadmin.org WHERE id = @id", "@id", org);
            Assert.False(string.IsNullOrEmpty(stored) || stored.Contains("s3cret"));
            Assert.Equal("admin / s3cret", read.RootDataObject.DataRecord[0].FindValue<string>("SecData"));
            Assert.Equal("admin / s3cret", Screens.Interact(View("OrgSecuredData", "ref", "acme" + org)).Data("OrgSecuredData").DataRecord.Single().FindValue<string>("orgCred"));
        }

        /// <summary>A view screen's first page of a view of the view engine, filtered on a field, the rows marked given.</summary>
        private static string View(string view, string field, string value, string marked = "")
        {
            // objectName and viewName are both the view's name. The marked rows go inside the
            // request, followed by one EqualTo filter on the field; the value is not escaped.
            return Screens.Request("controller=\"ViewScreen\" commandType=\"KS_CMD_INIT_SCREEN\"", "<DataRequest objectName=\"" + view + "\" viewName=\"" + view + "\">" + marked +
                "<FilterSpecification fieldName=\"" + field + "\" comparison=\"EqualTo\"><Value>" + value + "</Value></FilterSpecification></DataRequest>");
        }

        [Fact]
        public void ATicketsNotesThroughIncidentNoteHostHaveRelativeLinksAndTheHiddenOneOnlyForARoleThatMaySeeIt()
        {
            decimal desk;
            // The first note holds an escaped absolute link. The notes come back with the host
            // removed, leaving a path from the site root.
            string number = TicketJobTests.Create(NewDesk("Nt", out desk), "Notes", "<Notes><Note><Text>See &lt;a href=\"http://desk.local/downloader.ashx?id=7\"&gt;log&lt;/a&gt;</Text></Note>" +
                "<Note><Text>Internal only</Text><Hidden>true</Hidden></Note></Notes>");
            string request = View("IncidentNotes", "IncidentRef", number, Marked("sbo_SDIncidents_List", number));
            // The role number falls between 900000 and 989999, a range these tests use only for
            // this role.
            int role = 900000 + (int)(Db.NewId() % 90000);

            // Read before the role has its roleTypeList row, so the hidden note is left out. The
            // same request after the insert returns it; that order is what the test checks.
            DataObject notes = Screens.Interact(request, "RoleId", role).Data("IncidentNotes");
            Db.Exec("INSERT INTO dbo.roleTypeList (id, adminGroupID, partitionID, roleTypeFK) VALUES (@id, @role, 1, 100)", "@id", Db.NewId(), "@role", role);

            Assert.Contains(notes.DataRecord, r => r.FindValue<string>("sdNote") == "See <a href=\"/downloader.ashx?id=7\">log</a>");
            Assert.DoesNotContain(notes.DataRecord, r => r.FindValue<string>("sdNote") == "Internal only");
            Assert.Contains(Screens.Interact(request, "RoleId", role).Data("IncidentNotes").DataRecord, r => r.FindValue<string>("sdNote") == "Internal only");
        }

        [Fact]
        public void AnOrganizationsMachinesThroughGetMachineListAspTheSessionNamingTheOrganization()
        {
            decimal org = Db.NewId(), group = Db.NewId();
            string name = "Org" + org % 100000000;
            Db.Exec("INSERT INTO kasadmin.org (id, ref, partitionId, orgName) VALUES (@id, @ref, 1, @ref)", "@id", org, "@ref", name);
            Db.Exec("INSERT INTO dbo.machGroup (machGroupGuid, groupName, orgFK, partitionId) VALUES (@id, 'root', @org, 1)", "@id", group, "@org", org);
            Db.Exec("INSERT INTO dbo.machNameTab (agentGuid, machName, machGroupGuid, partitionId) VALUES (@id, 'pc1', @group, 1)", "@id", Db.NewId(), "@group", group);

            // The PrivateSession value carries the organization's name between fixed markers. Only
            // that organization's one machine is expected back.
            DataObject machines = Screens.Interact(Screens.Request("controller=\"ViewScreen\" commandType=\"KS_CMD_INIT_SCREEN\"", "<DataRequest objectName=\"OrgMachines\" viewName=\"OrgMachines\" />"),
                "PrivateSession", "$$SDB" + name + "$$SDE").Data("OrgMachines");

            Assert.Equal(new[] { "pc1 root " + name }, machines.DataRecord.Select(r => r.FindValue<string>("machName") + " " + r.FindValue<string>("groupName") + " " + r.FindValue<string>("orgName")));
        }

        [Fact]
        public void TheTicketGridThroughViewHostListsTheDesksTicketsAndADeskOutOfScopeGivesNoServDesksInScope()
        {
            decimal desk;
            string name = NewDesk("Vw", out desk);
            // The Location custom field comes back in the grid as the column cfLocation.
            TicketJobTests.Create(name, "One", "<CustomFields><Field fieldName=\"Location\">Floor 2</Field></CustomFields>");
            TicketJobTests.Create(name, "Two");
            string grid = Screens.Request("controller=\"ViewScreen\" commandType=\"KS_CMD_INIT_SCREEN\"",
                "<DataRequest objectName=\"sbo_SDIncidents_List\" viewName=\"sbo_SDIncidents_List\" maxRows=\"10\" pageNumber=\"1\">" +
                "<FilterSpecification fieldName=\"ServiceDeskName\" comparison=\"EqualTo\"><Value>" + name + "</Value></FilterSpecification></DataRequest>");

            DataObject tickets = Screens.Interact(grid).Data("sbo_SDIncidents_List");
            // Sending the same grid request with a scope set is expected to return no rows. The
            // desk filter's value is replaced by the message.
            InteractionResponse outOfScope = Screens.Interact(grid, "ScopeId", 7, "ScopeName", "Techs");

            Assert.Equal(2, tickets.totalRecords);
            Assert.Contains(tickets.DataRecord, r => r.FindValue<string>("cfLocation") == "Floor 2");
            Assert.Equal(0, outOfScope.Data("sbo_SDIncidents_List").totalRecords);
            Assert.Equal("No service desk is in your scope.", outOfScope.MetaObjects.SelectMany(m => m.FilterSpecification)
                .Single(f => f.fieldName == "ServiceDeskName").Value.Single());
        }

        [Fact]
        public void ArchiveWaitsForItsTransactionUnderFourTicketsAndSendsItOneWayFromFour()
        {
            decimal desk;
            string name = NewDesk("Ar", out desk);
            string[] tickets = Enumerable.Range(1, 7).Select(i => TicketJobTests.Create(name, "Ticket " + i)).ToArray();
            // Captures what the archive writes to standard error at Debug level. Console.SetError
            // is restored in finally, so a throwing call does not leave stderr redirected for
            // later tests.
            Func<string[], string> archive = numbers =>
            {
                TextWriter stderr = Console.Error;
                var log = new StringWriter();
                Console.SetError(log);
                try
                {
                    Screens.Interact(Plugin("rIncidentArchive", "KS_CMD_INIT_SCREEN", "sbo_SDIncidents_List", Marked("sbo_SDIncidents_List", numbers)), "LogLevel", "Debug");
                }
                finally
                {
                    Console.SetError(stderr);
                }
                return log.ToString();
            };

            // Runs in order: three tickets first, then the other four. Only the second run is
            // expected to log the one-way write, and all seven end up archived.
            string three = archive(tickets.Take(3).ToArray()), four = archive(tickets.Skip(3).ToArray());

            Assert.DoesNotContain("one-way BackendTransaction/Common/Write", three);
            Assert.Contains("one-way BackendTransaction/Common/Write", four);
            Assert.All(tickets, number => Assert.Equal("Y", Ticket<string>(number, "sdArchieveFlag")));
        }

        [Fact]
        public void AnActionWithNoTicketMarkedAnswersWithItsMessage()
        {
            // Each pair is a plug-in and the message it answers when no ticket is marked.
            foreach (string[] action in new[]
            {
                new[] { "rIncidentArchive", "Mark the tickets to archive or unarchive." },
                new[] { "rIncidentMultiLink", "Mark the tickets to link." },
                new[] { "rIncidentMerge", "Mark the tickets to merge." },
                new[] { "rIncidentMultiEdit", "Mark the tickets to update." },
                new[] { "rIncidentCopy", "Mark the ticket to copy or move." },
                new[] { "rIncidentReOpen", "Mark the closed ticket to reopen." },
                new[] { "rUnlockTicket", "Mark the tickets to unlock." },
                new[] { "rMigrateTickets", "Mark the tickets to migrate." },
            })
            {
                // Sent with an empty marked list on the ticket list, so each action must refuse
                // with ERROR and its own message.
                InteractionResponse answer = Screens.Interact(Plugin(action[0], "KS_CMD_INIT_SCREEN", "sbo_SDIncidents_List", ""));

                Assert.Equal(KS_RESPONSE_CODES.ERROR, answer.Response.code);
                Assert.Equal(action[1], answer.Response.message);
            }
        }
    }
}

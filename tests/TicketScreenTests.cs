// The ticket screens of 003 through "Host interact": the tickets, knowledge base, search-all and archived
// screens (opening, grid, detail, notes, drop-downs, export) and the windowless controllers acting on marked
// tickets, down to the database; tickets are put in with SQL.
using System;
using System.IO;
using System.Linq;
using Pridavex.Model.Interaction;
using Xunit;

namespace ServiceDesk.Tests
{
    public class TicketScreenTests
    {
        /// <summary>
        /// Each constant is appended to a request's attribute text to point a controller at its
        /// context screen file; the tickets-screen requests pass none, so Grid's screen parameter
        /// defaults to empty.
        /// </summary>
        private const string KbScreen = "xmlFile=\"Form\\ServiceDesk\\Operations\\KnowledgeBase\\ContextScreens\\xml\\KBContextScreen.xml\"";
        private const string SearchScreen = "xmlFile=\"Form\\ServiceDesk\\Operations\\SearchAll\\ContextScreens\\xml\\SearchAllContextScreen.xml\"";
        private const string ArchivedScreen = "xmlFile=\"Form\\ServiceDesk\\Operations\\ArchivedTickets\\ContextScreens\\xml\\ArchivedTicketsContextScreen.xml\"";

        /// <summary>
        /// A cache of settings per partition id, shared by every test in the class. As creates one
        /// role per partition and then hands back the same array. Test code that rebuilds a file
        /// name from As(pid)[3] therefore gets the role the screen itself was opened with.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<decimal, object[]> signedIn = new System.Collections.Generic.Dictionary<decimal, object[]>();

        /// <summary>The signed-in user's settings in the partition: the partition and a role of its own (a screen's context
        /// screen file is built per role of the partition).</summary>
        private static object[] As(decimal pid)
        {
            object[] settings;
            // On the first call for a partition, a role row is inserted into that partition. Later
            // calls skip the insert and reuse the cached settings.
            if (!signedIn.TryGetValue(pid, out settings))
            {
                // The new id is reduced modulo 1,000,000,000 so it fits an int role id. For
                // example, an id of 12345678901 gives 345678901.
                int role = (int)(Db.NewId() % 1000000000);
                Db.Exec("INSERT INTO dbo.adminGroup (adminGroupId, adminGroupName, adminGroupType, internalCode, partitionId) VALUES (@id, 'Tech', 2, 0, @p)", "@id", role, "@p", pid);
                // The settings form a flat name/value array: [0] "PartitionId", [1] pid, [2]
                // "RoleId", [3] role. This is why tests read the role as As(pid)[3].
                signedIn[pid] = settings = new object[] { "PartitionId", pid, "RoleId", role };
            }
            return settings;
        }

        /// <summary>
        /// Inserts a service desk in the partition and returns its id, which Ticket uses as the
        /// desk foreign key. templateType defaults to 1; the knowledge base tests pass 3 for their
        /// desks.
        /// </summary>
        private static decimal Desk(decimal pid, string deskRef, int templateType = 1)
        {
            decimal id = Db.NewId();
            Db.Exec("INSERT INTO kasadmin.orgServDeskDefn (id, ref, partitionId, templateType) VALUES (@id, @ref, @p, @t)",
                "@id", id, "@ref", deskRef, "@p", pid, "@t", templateType);
            return id;
        }

        /// <summary>
        /// Inserts a ticket on the given desk and returns its id. The archived and closed flags are
        /// stored as "Y" or "N" text, which the archive tests read back. Every ticket gets
        /// submitter 'ann' and the current database time. desc defaults to null, and only the
        /// remove-HTML test fills it.
        /// </summary>
        private static decimal Ticket(decimal pid, decimal desk, string incidentRef, string summary, bool archived = false, bool closed = false, string desc = null)
        {
            decimal id = Db.NewId();
            Db.Exec("INSERT INTO kasadmin.SDIncident (id, ref, partitionId, orgServDeskDefnFK, sdSummary, sdDesc, sdArchieveFlag, incidentClosedFlag, submitterName, creationDateTime) " +
                    "VALUES (@id, @ref, @p, @desk, @summary, @desc, @arch, @closed, 'ann', GETDATE())",
                "@id", id, "@ref", incidentRef, "@p", pid, "@desk", desk, "@summary", summary, "@desc", desc,
                "@arch", archived ? "Y" : "N", "@closed", closed ? "Y" : "N");
            return id;
        }

        /// <summary>
        /// Inserts a note row linked to the ticket through sdIncidentFK and returns the note id.
        /// The delete-note test uses that id as the marked Notes ID.
        /// </summary>
        private static decimal Note(decimal pid, decimal ticket, string text)
        {
            decimal id = Db.NewId();
            Db.Exec("INSERT INTO kasadmin.SDIncidentActivity (id, partitionId, sdIncidentFK, sdNote) VALUES (@id, @p, @t, @n)", "@id", id, "@p", pid, "@t", ticket, "@n", text);
            return id;
        }

        /// <summary>
        /// Builds the opening request for the tickets screen. view becomes filterName, with "0" as
        /// the default; AViewChosenOnOpeningNarrowsTheTicketsGrid passes a saved view's id instead.
        /// </summary>
        private static string OpenTickets(string view = "0")
        {
            return Screens.Request("controller=\"TicketsContextScreen\" commandType=\"KS_CMD_INIT_SCREEN\"", "<ViewRequest filterName=\"" + view + "\" />");
        }

        /// <summary>
        /// Builds a grid data request for any controller. search, page and rows go into
        /// searchElement, pageNumber and maxRows as plain text. Every request asks for the
        /// incidentref and sdsummary columns.
        /// </summary>
        private static string Grid(string controller, string type, string objectName, string search, int page, int rows, string screen = "")
        {
            return Screens.Request("controller=\"" + controller + "\" dataRequestType=\"" + type + "\" " + screen,
                "<DataRequest objectName=\"" + objectName + "\" pageNumber=\"" + page + "\" maxRows=\"" + rows + "\" searchElement=\"" + search + "\">" +
                "<Columns><Column columnName=\"incidentref\" /><Column columnName=\"sdsummary\" /></Columns></DataRequest>");
        }

        /// <summary>
        /// Returns the IncidentRef of each record in the order the response gives them. Tests sort
        /// the result when they do not assert an order.
        /// </summary>
        private static string[] Refs(DataObject data)
        {
            return data.DataRecord.Select(r => r.FindValue<string>("IncidentRef")).ToArray();
        }

        [Fact]
        public void TicketsScreenOpensOnTheDeskAndBuildsItsContextScreen()
        {
            // The temporary XML root lives only inside this using block. The context screen file
            // must be checked before the root is disposed.
            using (var xml = new TempXmlRoot())
            {
                decimal pid = Screens.NewPartition();
                Desk(pid, "Ops" + pid);

                // Opening the screen for a partition that has exactly one desk. The assertions
                // below show that desk being chosen as the grid filter.
                InteractionResponse opened = Screens.Interact(OpenTickets(), As(pid));

                MetaObjectType list = opened.MetaObjects.Single(m => m.name == "sbo_SDIncidents_List");
                Assert.Equal("Ops" + pid, list.FilterSpecification.Single(f => f.fieldName == "ServiceDeskName").Value.Single());
                // The expected path is made from the partition id, the desk ref and the role. For
                // example, partition 42 with role 7 gives ...\xml\42\ContextScreen_Ops42_7.xml.
                Assert.True(File.Exists(xml.PathOf(@"Form\ServiceDesk\Operations\Tickets\ContextScreens\xml\" + pid + @"\ContextScreen_Ops" + pid + "_" + As(pid)[3] + ".xml")));
                // Contains is used rather than Equal because lastValues holds more than the desk
                // name. The next test finds the search text stored in the same value.
                Assert.Contains("Ops" + pid, Db.Scalar<string>("SELECT lastValues FROM JALDETRO.FilterValues WHERE partitionId = @p AND pageTypeId = 1", "@p", pid));
            }
        }

        [Fact]
        public void TicketsGridPagesTheChosenDesksTicketsMatchingTheSearch()
        {
            decimal pid = Screens.NewPartition();
            decimal desk = Desk(pid, "Ops" + pid), other = Desk(pid, "Other" + pid);
            Ticket(pid, desk, "A1-" + pid, "Printer jams");
            Ticket(pid, desk, "A2-" + pid, "Scanner jams");
            Ticket(pid, desk, "A3-" + pid, "Mail down");
            Ticket(pid, other, "B1-" + pid, "Paper jams");
            // The screen is opened before the grid is asked for data; the grid then works on the
            // Ops desk chosen at opening.
            Screens.Interact(OpenTickets(), As(pid));

            // Tracing the search: "%jams%" matches A1 and A2 on Ops. B1 also contains "jams" but
            // sits on the other desk, and A3 does not match. That gives 2 records in total, and
            // page 2 at 1 row per page holds exactly one of them, an A ref.
            DataObject page = Screens.Interact(Grid("TicketsContextScreen", "Data", "sbo_SDIncidents_List", "%jams%", 2, 1), As(pid)).Data("sbo_SDIncidents_List");

            Assert.Equal(2, page.totalRecords);
            Assert.StartsWith("A", Assert.Single(Refs(page)));
            // The search pattern is saved in the same lastValues row as the desk.
            Assert.Contains(">%jams%</Search>", Db.Scalar<string>("SELECT lastValues FROM JALDETRO.FilterValues WHERE partitionId = @p AND pageTypeId = 1", "@p", pid));
        }

        [Fact]
        public void AViewChosenOnOpeningNarrowsTheTicketsGrid()
        {
            decimal pid = Screens.NewPartition();
            decimal desk = Desk(pid, "Ops" + pid);
            Ticket(pid, desk, "A1-" + pid, "one");
            // A1 becomes the only ticket submitted by 'bob'. The view's submitterName filter
            // should therefore keep A1 and drop A2, which keeps 'ann'.
            Db.Exec("UPDATE kasadmin.SDIncident SET submitterName = 'bob' WHERE ref = @ref", "@ref", "A1-" + pid);
            Ticket(pid, desk, "A2-" + pid, "two");
            decimal context = Db.NewId(), view = Db.NewId();
            // A saved view is a contextFilterInstance row named 'Bob'. It hangs off a context row
            // whose ref is the grid's object name. Its filterValues XML uses the Screens.Ns
            // namespace and combines the desk filter with the submitter filter.
            Db.Exec("INSERT INTO dbo.context (id, ref, partitionId) VALUES (@id, 'sbo_SDIncidents_List', @p)", "@id", context, "@p", pid);
            Db.Exec("INSERT INTO dbo.contextFilterInstance (id, ref, partitionId, adminId, contextFK, filterValues) VALUES (@id, 'Bob', @p, 1, @c, @f)",
                "@id", view, "@p", pid, "@c", context, "@f", "<Fields xmlns=\"" + Screens.Ns + "\"><Field name=\"ServiceDeskName\" choice=\"EqualTo\" filterable=\"true\"><Value>Ops" + pid +
                "</Value></Field><Field name=\"submitterName\" choice=\"EqualTo\" filterable=\"disabled\"><Value>bob</Value></Field></Fields>");

            // The view's id is passed as filterName, so the screen opens with this view selected.
            InteractionResponse opened = Screens.Interact(OpenTickets(view.ToString()), As(pid));
            DataObject grid = Screens.Interact(Grid("TicketsContextScreen", "Data", "sbo_SDIncidents_List", "", 1, 10), As(pid)).Data("sbo_SDIncidents_List");

            MetaObjectType list = opened.MetaObjects.Single(m => m.name == "sbo_SDIncidents_List");
            Assert.Equal(view.ToString(), list.currentFilterSelection);
            Assert.Contains(list.FilterView, v => v.name == "Bob" && v.value == view.ToString());
            // The grid request sends no search, so the view's filters alone narrow the result to
            // A1.
            Assert.Equal(new[] { "A1-" + pid }, Refs(grid));
        }

        [Fact]
        public void TheMarkedTicketsDetailAndNotesAreShown()
        {
            decimal pid = Screens.NewPartition();
            decimal desk = Desk(pid, "Ops" + pid);
            decimal ticket = Ticket(pid, desk, "A1-" + pid, "Printer jams");
            Note(pid, ticket, "Called the user");
            // One marked-object fragment picks the ticket in the grid. It is reused for both the
            // detail request and the notes request.
            string marked = Screens.Marked("sbo_SDIncidents_List", "A1-" + pid);

            // A Detail request returns the ticket in a data object named "Ticket". The Data
            // request that follows reads the "Notes" object for the same marked ticket.
            DataObject detail = Screens.Interact(Screens.Request("controller=\"TicketsContextScreen\" dataRequestType=\"Detail\"",
                "<DataRequest objectName=\"sbo_SDIncidents_List\">" + marked + "</DataRequest>"), As(pid)).Data("Ticket");
            DataObject notes = Screens.Interact(Screens.Request("controller=\"TicketsContextScreen\" dataRequestType=\"Data\"",
                "<DataRequest objectName=\"Notes\" pageNumber=\"1\" maxRows=\"10\">" + marked + "</DataRequest>"), As(pid)).Data("Notes");

            Assert.Equal("Printer jams", detail.DataRecord.Single().FindValue<string>("sdSummary"));
            Assert.Equal("Called the user", notes.DataRecord.Single().FindValue<string>("sdNote"));
        }

        [Fact]
        public void DropDownsListTheChosenDesksValuesAndTheGridExportsAsCsv()
        {
            decimal pid = Screens.NewPartition();
            decimal desk = Desk(pid, "Ops" + pid), other = Desk(pid, "Other" + pid);
            // Two statuses are inserted, one for each desk. Only "Open" belongs to the desk chosen
            // on opening, so "Parked" must not appear in the drop-down.
            Db.Exec("INSERT INTO kasadmin.SDStatus (id, ref, codeRef, partitionId, orgServDeskDefnFK) VALUES (@a, 'x', 'Open', @p, @d), (@b, 'y', 'Parked', @p, @o)",
                "@a", Db.NewId(), "@b", Db.NewId(), "@p", pid, "@d", desk, "@o", other);
            // The comma in the summary checks that the CSV export quotes the field.
            Ticket(pid, desk, "A1-" + pid, "Printer, jams");
            Screens.Interact(OpenTickets(), As(pid));
            // A new document id names the folder the export file is written into.
            Guid document = Guid.NewGuid();

            InteractionResponse statuses = Screens.Interact(Screens.Request("controller=\"TicketsContextScreen\"",
                "<ConstrainedStringDataRequest objectName=\"sbo_SDIncidents_List\" fieldName=\"status\" eventType=\"GetFvv\" />"), As(pid));
            // The export asks for three columns. The expected CSV below contains only IncidentRef
            // and sdsummary.
            Screens.Interact(Screens.Request("controller=\"TicketsContextScreen\"",
                "<DataExportRequest objectName=\"sbo_SDIncidents_List\" documentId=\"" + document + "\"><Columns><Column columnName=\"IncidentRef\" />" +
                "<Column columnName=\"sdsummary\" /><Column columnName=\"integrationType\" /></Columns></DataExportRequest>"), As(pid));

            // The status drop-down starts with a "-- No Status --" entry, followed by the chosen
            // desk's statuses.
            Assert.Equal(new[] { "-- No Status --", "Open" }, statuses.FieldValidValues.Select(v => v.name).ToArray());
            string csv = File.ReadAllText(Path.Combine(Hermes.Util.GetPathWebManagedFiles(), "StoredDocuments", pid.ToString(), document.ToString(), "Export Tickets.csv")).Trim('\uFEFF');
            // Line breaks are normalised to \r\n before comparing. The comma-bearing summary must
            // come out quoted, as "Printer, jams".
            Assert.Equal("IncidentRef,sdsummary\r\nA1-" + pid + ",\"Printer, jams\"\r\n", csv.Replace(Environment.NewLine, "\r\n"));
        }

        [Fact]
        public void KnowledgeBaseScreenKeepsItsSavedDeskAndListsOnlyItsArticles()
        {
            decimal pid = Screens.NewPartition();
            decimal first = Desk(pid, "Kb1-" + pid, 3), second = Desk(pid, "Kb2-" + pid, 3), tickets = Desk(pid, "Ops" + pid);
            Ticket(pid, first, "K1-" + pid, "Reset a password");
            Ticket(pid, second, "K2-" + pid, "Map a printer");
            Ticket(pid, tickets, "T1-" + pid, "Printer jams");
            // A list value whose ref has the form "<desk>||size||Large" supplies the value Large
            // for the size field of the Kb2 desk.
            Db.Exec("INSERT INTO JALDETRO.CustomFieldListValues (id, ref, partitionId, listValue, fieldOrder, customFieldID) VALUES (@id, @ref, @p, 'Large', 1, 0)",
                "@id", Db.NewId(), "@ref", "Kb2-" + pid + "||size||Large", "@p", pid);
            // Opening with an explicit servicedeskname filter saves Kb2. The reopening below sends
            // an empty ViewRequest and must get Kb2 back.
            Screens.Interact(Screens.Request("controller=\"KBContextScreen\" commandType=\"KS_CMD_INIT_SCREEN\" " + KbScreen,
                "<ViewRequest><FilterSpecification fieldName=\"servicedeskname\"><Value>Kb2-" + pid + "</Value></FilterSpecification></ViewRequest>"), As(pid));

            InteractionResponse reopened = Screens.Interact(Screens.Request("controller=\"KBContextScreen\" commandType=\"KS_CMD_INIT_SCREEN\" " + KbScreen, "<ViewRequest />"), As(pid));
            // "%printer%" is searched over three articles. T1's summary also mentions a printer,
            // but it sits on the tickets desk, and K1 sits on Kb1. That leaves K2 as the one
            // expected article.
            DataObject articles = Screens.Interact(Grid("KBContextScreen", "GridData", "KnowledgeBase_List", "%printer%", 1, 10, KbScreen), As(pid)).Data("KnowledgeBase_List");
            InteractionResponse sizes = Screens.Interact(Screens.Request("controller=\"KBContextScreen\" " + KbScreen,
                "<ConstrainedStringDataRequest objectName=\"KnowledgeBase_List\" fieldName=\"size\" />"), As(pid));

            Assert.Equal("Kb2-" + pid, reopened.MetaObjects.Single(m => m.name == "KnowledgeBase_List").FilterSpecification.Single(f => f.fieldName == "ServiceDeskName").Value.Single());
            Assert.Equal(new[] { "K2-" + pid }, Refs(articles));
            // Single shows that the size drop-down lists just the one value defined for Kb2.
            Assert.Equal("Large", sizes.FieldValidValues.Single().value);
        }

        [Fact]
        public void KnowledgeBaseScreenWithNoSavedDeskOpensOnThePartitionsDefaultKnowledgeBaseDesk()
        {
            decimal pid = Screens.NewPartition();
            Desk(pid, "Kb1-" + pid, 3);
            decimal chosen = Desk(pid, "Kb2-" + pid, 3);
            // The second knowledge base desk is flagged as the partition's default. With nothing
            // saved, the screen opens on that desk rather than on Kb1.
            Db.Exec("UPDATE kasadmin.orgServDeskDefn SET defaultServDeskDefnFlag = 'Y' WHERE id = @id", "@id", chosen);

            InteractionResponse opened = Screens.Interact(Screens.Request("controller=\"KBContextScreen\" commandType=\"KS_CMD_INIT_SCREEN\" " + KbScreen, "<ViewRequest />"), As(pid));

            Assert.Equal("Kb2-" + pid, opened.MetaObjects.Single(m => m.name == "KnowledgeBase_List").FilterSpecification.Single(f => f.fieldName == "ServiceDeskName").Value.Single());
        }

        [Fact]
        public void SearchAllListsTheTicketsOfEveryDeskArchivedOnesIncluded()
        {
            decimal pid = Screens.NewPartition();
            decimal desk = Desk(pid, "Ops" + pid), other = Desk(pid, "Other" + pid);
            Ticket(pid, desk, "A1-" + pid, "one");
            // B1 is archived, closed and on a different desk. The search-all grid must still
            // return it alongside A1.
            Ticket(pid, other, "B1-" + pid, "two", archived: true, closed: true);
            Screens.Interact(Screens.Request("controller=\"SearchAllContextScreen\" commandType=\"KS_CMD_INIT_SCREEN\" " + SearchScreen, "<ViewRequest />"), As(pid));

            // The search-all grid is read with dataRequestType "Update", using the search-all
            // context screen file.
            DataObject found = Screens.Interact(Grid("SearchAllContextScreen", "Update", "SearchIncidents", "", 1, 10, SearchScreen), As(pid)).Data("SearchIncidents");

            Assert.Equal(new[] { "A1-" + pid, "B1-" + pid }, Refs(found).OrderBy(r => r).ToArray());
        }

        [Fact]
        public void ArchivedScreenListsTheArchivedTicketsAndUnarchivesTheMarkedOne()
        {
            decimal pid = Screens.NewPartition();
            decimal desk = Desk(pid, "Ops" + pid);
            Ticket(pid, desk, "A1-" + pid, "open");
            decimal archived = Ticket(pid, desk, "A2-" + pid, "archived", archived: true, closed: true);

            // The archived grid is read before anything is unarchived. Only A2, the archived
            // ticket, is expected in it.
            DataObject grid = Screens.Interact(Screens.Request("controller=\"ArchivedTicketsContextScreen\" dataRequestType=\"Data\" " + ArchivedScreen,
                "<DataRequest objectName=\"vbo_SDIncidents_ListArch\" pageNumber=\"1\" maxRows=\"10\" />"), As(pid)).Data("vbo_SDIncidents_ListArch");
            // The unarchive event is sent with an empty body, so no ticket is marked. The flag is
            // checked right after to show A2 is left archived.
            Screens.Interact(Screens.Request("controller=\"UnarchiveDialogScreen\" eventName=\"unarchive\"", ""), As(pid));
            Assert.Equal("Y", Db.Scalar<string>("SELECT sdArchieveFlag FROM kasadmin.SDIncident WHERE id = @id", "@id", archived));
            // The same event with A2 marked clears its archive flag to "N".
            Screens.Interact(Screens.Request("controller=\"UnarchiveDialogScreen\" eventName=\"unarchive\"", Screens.Marked("vbo_SDIncidents_ListArch", "A2-" + pid)), As(pid));

            Assert.Equal(new[] { "A2-" + pid }, Refs(grid));
            Assert.Equal("N", Db.Scalar<string>("SELECT sdArchieveFlag FROM kasadmin.SDIncident WHERE id = @id", "@id", archived));
        }

        [Fact]
        public void ActionsOnMarkedTicketsHandThemOnToTheNamed009PlugIn()
        {
            decimal pid = Screens.NewPartition();
            decimal desk = Desk(pid, "Ops" + pid);
            Ticket(pid, desk, "A1-" + pid, "one");
            Ticket(pid, desk, "A2-" + pid, "two");
            Ticket(pid, desk, "A3-" + pid, "not marked");
            Screens.Interact(OpenTickets(), As(pid));
            // Two of the three tickets are marked, by ref, with selectionMode "selected". A3 stays
            // unmarked and must not appear in any handed-on list.
            string marked = "<MarkedObject objectName=\"sbo_SDIncidents_List\" selectionMode=\"selected\"><ID>A1-" + pid + "</ID><ID>A2-" + pid + "</ID></MarkedObject>";

            InteractionResponse groupUpdate = null;
            // Each row holds a controller, command type, event name, the interactive object
            // expected to carry the marked tickets, and the class expected to be chained to next.
            foreach (string[] action in new[]
            {
                new[] { "LinkDialogScreen", "EXECUTE", "link_incidents", "chosenFromLink", "rIncidentMultiLink" },
                new[] { "MergeDialogScreen", "EXECUTE", "merge_incidents", "chosenFromMerge", "rIncidentMerge" },
                new[] { "StopNotificationDialogScreen", "EXECUTE", "stop_notification", "chosenFromStop", "rIncidentStopNotification" },
                new[] { "UndoDialogScreen", "EXECUTE", "undo", "chosenFromUndo", "rIncidentUndo" },
                new[] { "UnlockDialogScreen", "EXECUTE", "unlock", "chosenFromUnlock", "rUnlockTicket" },
                new[] { "DeleteDialogScreen", "EXECUTE", "delete", "chosenFromDelete", "rIncidentDelx" },
                new[] { "EditViewDialogScreen", "EXECUTE", "Edit", "chosenFromContextScreen", "rIncidentEdit" },
                new[] { "EditViewDialogScreen", "EXECUTE", "View", "chosenFromContextScreen", "rIncidentView" },
                new[] { "GroupUpdateDialogScreen", "EXECUTE", "group_update", "chosenFromGroupUpdate", "rIncidentMultiEdit" },
                // Last: the chained archive runs and the tickets leave the list.
                new[] { "ArchiveDialogScreen", "INSERT", "archive", "chosenFromArchive", "rIncidentArchive" },
            })
            {
                InteractionResponse response = Screens.Interact(Screens.Request(
                    "controller=\"" + action[0] + "\" commandType=\"" + action[1] + "\" eventName=\"" + action[2] + "\"", marked), As(pid));

                // The response exposes the marked tickets under the action's own object name.
                DataObject chosen = response.InteractiveObjects.FindValue<DataObject>(action[3]);
                // The event name is the assertion message, so a failure names the action that
                // broke.
                Assert.True(chosen != null, action[2]);
                Assert.Equal(new[] { "A1-" + pid, "A2-" + pid }, Refs(chosen).OrderBy(r => r).ToArray());
                // Every action chains to application and assembly MaintServDesk; only the class
                // name differs, as listed in the row.
                Assert.Equal(new[] { "MaintServDesk", "MaintServDesk", action[4] }, new[] { response.Chained.application, response.Chained.assembly, response.Chained.className });
                // The group update response is kept for the list dialog check after the loop.
                if (action[4] == "rIncidentMultiEdit")
                    groupUpdate = response;
            }

            // The tickets a group update changes are listed from what the controller handed on.
            string handedOn = new System.Xml.Linq.XElement(System.Xml.Linq.XName.Get("InteractiveObject", Screens.Ns), new System.Xml.Linq.XAttribute("name", "chosenFromGroupUpdate"),
                System.Xml.Linq.XElement.Parse(groupUpdate.InteractiveObjects.Single(o => o.name == "chosenFromGroupUpdate").Element.OuterXml)).ToString();
            // The handed-on text wraps the chosenFromGroupUpdate content in an InteractiveObject
            // element of the Screens.Ns namespace that carries the same name. That wrapped element
            // is the body of the list dialog's opening request.
            InteractionResponse list = Screens.Interact(Screens.Request("controller=\"ListOfTicketsBeingUpdatedDialogScreen\" commandType=\"KS_CMD_INIT_SCREEN\"", handedOn), As(pid));
            // The list dialog's grid counts the same two marked tickets.
            Assert.Equal(2, list.RootDataObject.DataRecord[0].DataObjects.Single(d => d.name == "ticketsBeingUpdatedGrid").totalRecords);
        }

        [Fact]
        public void MergingTicketsOfTwoDesksFromSearchIsRefused()
        {
            decimal pid = Screens.NewPartition();
            Ticket(pid, Desk(pid, "Ops" + pid), "A1-" + pid, "one");
            Ticket(pid, Desk(pid, "Other" + pid), "B1-" + pid, "two");

            // The two marked tickets come from the search-all grid, named by activeObjectName, and
            // sit on different desks.
            InteractionResponse refused = Screens.Interact(Screens.Request(
                "controller=\"MergeDialogScreen\" commandType=\"EXECUTE\" eventName=\"merge_incidents\" activeObjectName=\"SearchIncidents\"",
                "<MarkedObject objectName=\"SearchIncidents\" selectionMode=\"selected\"><ID>A1-" + pid + "</ID><ID>B1-" + pid + "</ID></MarkedObject>"), As(pid));

            // The refusal comes back as an ERROR code with a message, and nothing is chained on.
            Assert.Equal(KS_RESPONSE_CODES.ERROR, refused.Response.code);
            Assert.Equal("All selected Incidents must be part of the same Service Desk", refused.Response.message);
            Assert.Null(refused.Chained);
        }

        [Fact]
        public void RemoveHtmlCleansTheMarkedTicketAndItsNotes()
        {
            decimal pid = Screens.NewPartition();
            // The ticket's description holds HTML tags, and its note below holds HTML as well.
            decimal ticket = Ticket(pid, Desk(pid, "Ops" + pid), "A1-" + pid, "html", desc: "<p>Paper <b>stuck</b></p>");
            decimal note = Note(pid, ticket, "<i>Called</i> the user");

            // The event is sent with only the ticket marked, yet the assertions below expect both
            // its description and its note to be cleaned.
            Screens.Interact(Screens.Request("controller=\"RemoveHtmlDialogScreen\" commandType=\"EXECUTE\" eventName=\"removehtml\"",
                Screens.Marked("sbo_SDIncidents_List", "A1-" + pid)), As(pid));

            // The description is only checked to have lost "<b>". The note must match its plain
            // text exactly.
            Assert.DoesNotContain("<b>", Db.Scalar<string>("SELECT sdDesc FROM kasadmin.SDIncident WHERE id = @id", "@id", ticket));
            Assert.Equal("Called the user", Db.Scalar<string>("SELECT sdNote FROM kasadmin.SDIncidentActivity WHERE id = @id", "@id", note));
        }

        [Fact]
        public void ANoteIsDeletedFromAnOpenTicketButNotFromAClosedOne()
        {
            decimal pid = Screens.NewPartition();
            decimal desk = Desk(pid, "Ops" + pid);
            decimal open = Note(pid, Ticket(pid, desk, "A1-" + pid, "open"), "remove me");
            decimal closed = Note(pid, Ticket(pid, desk, "A2-" + pid, "closed", closed: true), "keep me");
            // Builds a delete request that marks the ticket in the tickets grid and the note, by
            // its id as text, in Notes.
            Func<string, decimal, string> deleteNote = (ticketRef, note) => Screens.Request("controller=\"DeleteNoteDialogScreen\" commandType=\"EXECUTE\" eventName=\"delete_note\"",
                Screens.Marked("sbo_SDIncidents_List", ticketRef) + Screens.Marked("Notes", note.ToString()));

            // The note on the open ticket is deleted; the response is not checked, only the
            // database.
            Screens.Interact(deleteNote("A1-" + pid, open), As(pid));
            // The closed ticket's note delete is refused. The response message states the reason,
            // and the note row remains.
            InteractionResponse refused = Screens.Interact(deleteNote("A2-" + pid, closed), As(pid));

            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncidentActivity WHERE id = @id", "@id", open));
            Assert.Equal("Unable to delete selected note. You cannot edit a closed ticket.", refused.Response.message);
            Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncidentActivity WHERE id = @id", "@id", closed));
        }
    }
}

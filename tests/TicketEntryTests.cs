// 009's ticket entry form through "Host interact", as the web UI reaches it: a new ticket, editing a ticket
// with its lock, splitting, viewing and locating one, the lookups, the filters and category selection,
// the ticket export and import; then the rules the form rests on: a missing summary, a
// mandatory custom field, the lock another admin holds, a status and stage change moving the ticket to the desk's end
// stage. Desks of partition 1 (TicketJobTests.Desk) with their editing templates (HandleTemplateFiles); each test in its
// own session, the filters as an admin of their own (a user's filter of the ticket list is his).
using System;
using System.Linq;
using Pridavex.Model.Interaction;
using Xunit;

namespace ServiceDesk.Tests
{
    public class TicketEntryTests
    {
        /// <summary>
        /// A per-instance session id, at most nine digits, sent as AppSessionId with every Form
        /// call. xUnit builds a new class instance for each test, so each test's form state stays
        /// in its own session.
        /// </summary>
        private readonly string session = (Db.NewId() % 1000000000).ToString();

        /// <summary>
        /// Creates a desk in partition 1 named "En" plus up to eight digits of a fresh id, so names
        /// don't collide between tests. It then runs HandleTemplateFiles with "1|&lt;desk id&gt;"
        /// (partition and desk) so the desk's editing templates exist before any form opens on it.
        /// </summary>
        private static string Desk(out decimal id)
        {
            string name = "En" + Db.NewId() % 100000000;
            id = TicketJobTests.Desk(name);
            Jobs.Send("HandleTemplateFiles", "1|" + id);
            return name;
        }

        /// <summary>
        /// Builds one form request against the ticket list object and sends it in this test's
        /// session. eventName is written as an attribute only when non-null, so
        /// Form("rIncidentNew", "EditIntro", null, "") carries no eventName. The extra settings are
        /// name/value pairs appended after the AppSessionId pair, for example "AdminId", 77.
        /// </summary>
        private InteractionResponse Form(string controller, string command, string eventName, string inner, params object[] settings)
        {
            return Screens.Interact(Screens.Request("controller=\"" + controller + "\" commandType=\"" + command + "\" argument=\"1\" activeObjectName=\"sbo_SDIncidents_List\"" +
                (eventName == null ? "" : " eventName=\"" + eventName + "\""), inner), new object[] { "AppSessionId", session }.Concat(settings).ToArray());
        }

        /// <summary>The new ticket form opened on the desk (chosen in its desk list).</summary>
        private InteractionResponse OpenNew(string desk)
        {
            // EditIntro must come first: it opens the new ticket form in the session, and the
            // following cboServiceDesk change then switches that same form to the given desk.
            Form("rIncidentNew", "EditIntro", null, "");
            return Form("rIncidentNew", "Normal", "cboServiceDesk", Screens.Record("cboServiceDesk", desk));
        }

        /// <summary>
        /// Selects exactly one ticket of the list by its number, the way an edit, view or export
        /// command expects its target.
        /// </summary>
        private static string Marked(string number)
        {
            return "<MarkedObject objectName=\"sbo_SDIncidents_List\" selectionMode=\"selected\"><ID>" + number + "</ID></MarkedObject>";
        }

        /// <summary>
        /// Reads a field of the response's first data record and gives null when the form has no
        /// such field, so a missing field fails the caller's assertion rather than throwing here.
        /// </summary>
        private static string Value(InteractionResponse response, string field)
        {
            DataField data = response.RootDataObject.DataRecord[0].Find(field);
            return data == null ? null : data.Value;
        }

        /// <summary>
        /// Reads one column of the partition-1 ticket with the given number. The column name is
        /// concatenated into the SQL, so callers pass only fixed column names.
        /// </summary>
        private static T Ticket<T>(string number, string column)
        {
            return Db.Scalar<T>("SELECT " + column + " FROM kasadmin.SDIncident WHERE ref = @ref AND partitionId = 1", "@ref", number);
        }

        /// <summary>The category Hardware (ref desk||id) of the desk and its sub-category (ref desk||&lt;first letter&gt;id); Hardware's id.</summary>
        private static decimal Hardware(string name, decimal desk, string sub)
        {
            // The root category row has no parent and ref "<desk name>||<id>". The sub-category
            // row points at it through sdCategoryFK.
            decimal hardware = Db.NewId();
            Db.Exec("INSERT INTO kasadmin.SDCategory (id, ref, partitionId, codeRef, orgServDeskDefnFK, sdCategoryFK) VALUES (@id, @ref, 1, 'Hardware', @desk, NULL)", "@id", hardware, "@ref", name + "||" + hardware, "@desk", desk);
            // The sub-category's ref takes the sub name's first letter before the root's id: for
            // sub "Screens" and hardware id 42 it is "<desk name>||S42". Callers rebuild that
            // suffix to name the sub-category.
            Db.Exec("INSERT INTO kasadmin.SDCategory (id, ref, partitionId, codeRef, orgServDeskDefnFK, sdCategoryFK) VALUES (@id, @ref, 1, @sub, @desk, @parent)",
                "@id", Db.NewId(), "@ref", name + "||" + sub[0] + hardware, "@sub", sub, "@desk", desk, "@parent", hardware);
            return hardware;
        }

        private static string Code(string table, string fk, string number)
        {
            // Follows the ticket's foreign key into the given lookup table and returns its
            // codeRef. There is no partition filter, so this relies on ticket numbers being unique
            // across partitions within one test.
            return Db.Scalar<string>("SELECT s.codeRef FROM kasadmin.SDIncident i JOIN kasadmin." + table + " s ON s.id = i." + fk + " WHERE i.ref = @ref", "@ref", number);
        }

        [Fact]
        public void ANewTicketIsSavedWithItsNumberAndAMissingSummaryIsRefused()
        {
            decimal desk;
            Desk(out desk);
            string name = Desk(out desk);
            // the form opens on the desk last chosen on the tickets screen, not on the partition's first
            Screens.Interact(Screens.Request("controller=\"TicketsContextScreen\" commandType=\"KS_CMD_INIT_SCREEN\"",
                "<ViewRequest><FilterSpecification fieldName=\"ServiceDeskName\"><Value>" + name + "</Value></FilterSpecification></ViewRequest>"), "AdminId", 77);
            // The new form opened as admin 77 must offer the Waiting status of the desk chosen on
            // the tickets screen just above. Status values take the form "<desk name>||<code>".
            InteractionResponse form = Form("rIncidentNew", "EditIntro", null, "", "AdminId", 77);
            Assert.Contains(form.MetaObjects.SelectMany(m => m.Items).OfType<ConstrainedStringField>().Single(f => f.name == "cboStatus").FieldValidValue, v => v.value == name + "||Waiting");

            // A save with an empty summary must come back with the summary's validation message
            // and must add no ticket row to the desk.
            InteractionResponse refused = Form("rIncidentNew", "Normal", "SaveAndClose", Screens.Record("txtSummary", "", "cboStatus", name + "||Waiting"));
            Assert.Equal("Enter a summary.", refused.RootDataObject.DataRecord[0].Find("txtSummary").validationMessage);
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncident WHERE orgServDeskDefnFK = @d", "@d", desk));

            // Assignee "Uadmin" is expected to resolve to partner user 1. The note is stored as an
            // activity and cfLocation is stored in the desk's custom field column.
            Form("rIncidentNew", "Normal", "SaveAndClose", Screens.Record("txtSummary", "Printer jams", "cboStatus", name + "||Waiting", "cboAssignee", "Uadmin",
                "cfLocation", "Floor 2", "txtNote", "Called back"));
            // With the refused save stored nothing, this single ticket is the only one on the
            // desk, so a scalar read of its number is unambiguous.
            string number = Db.Scalar<string>("SELECT ref FROM kasadmin.SDIncident WHERE orgServDeskDefnFK = @d", "@d", desk);
            decimal id = Ticket<decimal>(number, "id");
            // Ticket numbers are the desk name, a dash and a suffix.
            Assert.StartsWith(name + "-", number);
            Assert.Equal("Printer jams", Ticket<string>(number, "sdSummary"));
            Assert.Equal("Waiting", Code("SDStatus", "sdStatusFK", number));
            Assert.Equal(1m, Ticket<decimal>(number, "assigneePartnerUserFK"));
            Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncidentActivity WHERE sdIncidentFK = @id AND sdNote = 'Called back'", "@id", id));
            // Each desk's custom field maps to a column of the values table, named by cfvRef. That
            // column name is bracketed into the next query.
            string slot = Db.Scalar<string>("SELECT cfvRef FROM JALDETRO.CustomFields WHERE deskID = @d", "@d", desk);
            Assert.Equal("Floor 2", Db.Scalar<string>("SELECT [" + slot + "] FROM JALDETRO.CustomFieldsValues WHERE entityId = @id", "@id", id));
        }

        [Fact]
        public void AnEditedTicketIsLockedWhileOpenAndUnlockedOnCloseIsViewedSplitAndLocatedByNumber()
        {
            decimal desk;
            string name = Desk(out desk);
            // on the sub-category Hardware > Screens, which the form's category levels keep
            decimal hardware = Hardware(name, desk, "Screens");
            // The Category text "S" plus the hardware id matches the part after "||" of the
            // Screens sub-category's ref, so the ticket starts on Hardware > Screens.
            string number = TicketJobTests.Create(name, "Screen flickers", "<Category>S" + hardware + "</Category>");

            // Opening a ticket in the edit form locks it for the session's user, partner user 1,
            // until the form is saved and closed.
            InteractionResponse opened = Form("rIncidentEdit", "EditIntro", null, Marked(number));
            Assert.Equal("Screen flickers", Value(opened, "txtSummary"));
            Assert.Equal(1m, Ticket<decimal>(number, "lockPartnerUserFK"));
            // The category is not posted in this save. Its code is still Screens afterwards, which
            // shows the form kept both category levels. SaveAndClose must also clear the lock.
            Form("rIncidentEdit", "Normal", "SaveAndClose", Marked(number) + Screens.Record("cboStatus", name + "||Waiting", "txtNote", "Waiting for parts"));
            Assert.Equal("Waiting", Code("SDStatus", "sdStatusFK", number));
            Assert.Equal("Screens", Code("SDCategory", "sdCategoryFK", number));
            Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncidentActivity a JOIN kasadmin.SDIncident i ON i.id = a.sdIncidentFK WHERE i.ref = @ref AND a.sdNote = 'Waiting for parts'", "@ref", number));
            Assert.True(Db.Scalar<object>("SELECT lockPartnerUserFK FROM kasadmin.SDIncident WHERE ref = @ref", "@ref", number) == null);

            // The view form must not lock the ticket (checked below) and must show the summary
            // disabled or read-only. A status value "<desk>||Waiting" split on '|' ends in
            // "Waiting".
            InteractionResponse viewed = Form("rIncidentView", "EditIntro", null, Marked(number));
            Assert.Equal("Waiting", Value(viewed, "cboStatus").Split('|').Last());
            Assert.All(viewed.Controls.OfType<ViewContainerBase>().SelectMany(c => c.Items).OfType<ViewContainerBase>().SelectMany(s => s.Items).OfType<ViewField>()
                .Where(f => f.fieldName == "txtSummary"), f => Assert.True(f.disabled || !f.editable));
            Assert.True(Db.Scalar<object>("SELECT lockPartnerUserFK FROM kasadmin.SDIncident WHERE ref = @ref", "@ref", number) == null);

            // The edit form lists the ticket's notes; the split picks the listed one.
            DataObject notes = Form("rIncidentEdit", "EditIntro", null, Marked(number)).RootDataObject.DataRecord[0].DataObjects.Single(d => d.name == "noteGrid");
            decimal note = decimal.Parse(notes.DataRecord.Single(r => r.GetStringField("note") == "Waiting for parts").GetStringField("id"));
            // Splitting with the note marked moves that note to a new ticket: its ticket number
            // changes and the desk then holds two tickets.
            Form("rIncidentEdit", "Normal", "split", Marked(number) + "<MarkedObject objectName=\"noteGrid\" selectionMode=\"selected\"><ID>" + note + "</ID></MarkedObject>");
            Assert.NotEqual(number, Db.Scalar<string>("SELECT i.ref FROM kasadmin.SDIncidentActivity a JOIN kasadmin.SDIncident i ON i.id = a.sdIncidentFK WHERE a.id = @note", "@note", note));
            Assert.Equal(2, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncident WHERE orgServDeskDefnFK = @d", "@d", desk));

            // Locating runs in three steps in the same session. It opens the form, posts the
            // number on txtIncidentNo, then OpenIncident with an empty body, so the number must be
            // kept in the session between calls.
            Form("rIncidentLocate", "EditIntro", null, "");
            Form("rIncidentLocate", "Normal", "txtIncidentNo", Screens.Record("txtIncidentNo", number));
            InteractionResponse located = Form("rIncidentLocate", "Normal", "OpenIncident", "");
            Assert.Equal(number, Value(located, "txtIncidentNo"));
            Assert.Equal("Screen flickers", Value(located, "txtSummary"));
        }
        [Fact]
        public void TheEditFormDropsADeletedPendingNoteSavesAnEditedAndToggledNoteAndTakesATaskFromItsDialog()
        {
            decimal desk;
            string name = Desk(out desk);
            string number = TicketJobTests.Create(name, "Keyboard dead", "<Notes><Note><Text>Tried another port</Text><Hidden>false</Hidden></Note></Notes>");
            // Opening the edit form loads the ticket's saved notes into noteGrid. The id of "Tried
            // another port" is the activity id checked after the save.
            DataObject notes = Form("rIncidentEdit", "EditIntro", null, Marked(number)).RootDataObject.DataRecord[0].DataObjects.Single(d => d.name == "noteGrid");
            string note = notes.DataRecord.Single(r => r.GetStringField("note") == "Tried another port").GetStringField("id");

            // AddNote only adds a pending row to the grid; nothing reaches the activity table
            // before SaveAndClose.
            Form("rIncidentEdit", "Normal", "AddNote", Marked(number) + Screens.Record("txtNote", "Wrong ticket"));
            // The pending note is marked with id "0". Deleting it must leave no "Wrong ticket"
            // activity after the save.
            Form("rIncidentEdit", "Normal", "deleteNote", Marked(number) + Screens.Marked("noteGrid", "0"));
            // The toggle posts the grid row with edited text, so one save must store both the new
            // text and the hidden flag, giving "Tried every port|Y".
            Form("rIncidentEdit", "Normal", "toggleHidden", Marked(number) + Screens.Marked("noteGrid", note) +
                "<RootDataRecord><DataObject name=\"noteGrid\"><DataRecord><Field name=\"id\"><Value>" + note + "</Value></Field><Field name=\"note\"><Value>Tried every port</Value></Field></DataRecord></DataObject></RootDataRecord>");
            // The task dialog's result comes back through OnComplete with the AddTask action.
            // Before the save the task is only held in the session's plugin state, which the next
            // line checks.
            Form("rIncidentEdit", "OnComplete", null, Marked(number) + Screens.Interactive("InteractiveInterfaceCompletedAction", "AddTask") +
                "<InteractiveObject name=\"Task\"><TaskDetail xmlns=\"\"><Summary xmlns=\"http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd\">Replace keyboard</Summary></TaskDetail></InteractiveObject>");
            Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM dbo.pluginState WHERE sessionId = @s AND stateXml LIKE '%Replace keyboard%'", "@s", session));
            Form("rIncidentEdit", "Normal", "SaveAndClose", Marked(number));

            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncidentActivity a JOIN kasadmin.SDIncident i ON i.id = a.sdIncidentFK WHERE i.ref = @ref AND a.sdNote = 'Wrong ticket'", "@ref", number));
            Assert.Equal("Tried every port|Y", Db.Scalar<string>("SELECT sdNote + '|' + hiddenFlag FROM kasadmin.SDIncidentActivity WHERE id = @id", "@id", decimal.Parse(note)));
        }

        [Fact]
        public void TheLookupsFindATicketAndAContactByName()
        {
            decimal desk;
            string name = Desk(out desk);
            string number = TicketJobTests.Create(name, "Mouse broken", "<Description>The left button sticks.</Description>");
            decimal org = Db.NewId(), staff = Db.NewId();
            Db.Exec("INSERT INTO kasadmin.org (id, ref, partitionId, orgName) VALUES (@id, @ref, 1, 'Lookup Org')", "@id", org, "@ref", "lk" + org);
            Db.Exec("INSERT INTO kasadmin.organization (id, ref, partitionId, orgFK) VALUES (@id, @ref, 1, @org)", "@id", Db.NewId(), "@ref", "lk" + org, "@org", org);
            Db.Exec("INSERT INTO kasadmin.orgStaff (id, ref, partitionId, orgFK, staffFullName) VALUES (@id, @ref, 1, @org, 'Jane Lookup')", "@id", staff, "@ref", "lk.jane" + staff, "@org", org);
            string found = "<MarkedObject objectName=\"FindIncidents\" selectionMode=\"selected\"><ID>" + number + "</ID></MarkedObject>";

            // The lookup controllers are called without session settings. The ticket lookup's View
            // shows the description, and its Save returns the chosen number as SelectedItem.
            InteractionResponse viewed = Screens.Interact(Screens.Request("controller=\"rLookupIncident\" commandType=\"EXECUTE\" eventName=\"ViewIncident\"", found));
            InteractionResponse chosen = Screens.Interact(Screens.Request("controller=\"rLookupIncident\" commandType=\"SAVE\" eventName=\"Save\"", found));
            // Opening the contact lookup with a name filter stores that filter for admin 1 on the
            // ContactList context, as the later adminFilterInstance check shows.
            Screens.Interact(Screens.Request("controller=\"rLookupContact\" commandType=\"KS_CMD_INIT_SCREEN\"",
                "<InteractiveObject name=\"LookupFilter\"><LookupFilter xmlns=\"\"><ContactName>Jane</ContactName></LookupFilter></InteractiveObject>"));
            // Contacts in the list are marked by "OS" followed by the staff id.
            InteractionResponse contact = Screens.Interact(Screens.Request("controller=\"rLookupContact\" commandType=\"SAVE\" eventName=\"Save\"",
                "<MarkedObject objectName=\"ContactList\" selectionMode=\"selected\"><ID>OS" + staff + "</ID></MarkedObject>"));

            Assert.Equal("The left button sticks.", viewed.RootDataObject.DataRecord[0].GetStringField("desc"));
            Assert.Equal(number, chosen.InteractiveObjects.FindValue<string>("SelectedItem"));
            Assert.Contains("<Value>Jane</Value>", Db.Scalar<string>("SELECT afi.filterValues FROM dbo.adminFilterInstance afi JOIN dbo.context c ON c.id = afi.contextFK WHERE c.ref = 'ContactList' AND afi.adminId = 1"));
            Assert.Contains("Jane Lookup", contact.InteractiveObjects.Single(o => o.name == "SelectedContact").Element.OuterXml);
        }
        [Fact]
        public void TheFilterBarAndDialogNarrowTheTicketListAndTheCategorySelectionGivesAPath()
        {
            decimal desk;
            string name = Desk(out desk);
            TicketJobTests.Create(name, "Printer jams");
            TicketJobTests.Create(name, "Mouse broken");
            decimal hardware = Hardware(name, desk, "Printers");
            // A first page of at most 10 ticket list rows, limited to this desk, so its total only
            // counts the two tickets created above.
            string grid = Screens.Request("controller=\"ViewScreen\" commandType=\"KS_CMD_INIT_SCREEN\"", "<DataRequest objectName=\"sbo_SDIncidents_List\" viewName=\"sbo_SDIncidents_List\" maxRows=\"10\" pageNumber=\"1\">" +
                "<FilterSpecification fieldName=\"ServiceDeskName\" comparison=\"EqualTo\"><Value>" + name + "</Value></FilterSpecification></DataRequest>");

            // The filter bar is saved for admin 77. Only "Printer jams" matches "jams", so the
            // list total is expected to be 1.
            Screens.Interact(Screens.Request("controller=\"IncidentFilterBar\" commandType=\"EXECUTE\" eventName=\"Filter\"", Screens.Record("Summary", "jams")), "AdminId", 77);
            int barred = Screens.Interact(grid, "AdminId", 77).Data("sbo_SDIncidents_List").totalRecords;
            // The dialog's save replaces the bar's filter with an empty summary and status
            // Waiting. The test expects none of the new tickets to match, giving 0.
            Screens.Interact(Screens.Request("controller=\"IncidentFilterDialog\" commandType=\"SAVE\" eventName=\"Save\"", Screens.Record("Summary", "", "Status", "Waiting")), "AdminId", 77);
            int dialogued = Screens.Interact(grid, "AdminId", 77).Data("sbo_SDIncidents_List").totalRecords;
            // Clears admin 77's filter so it does not narrow later list requests made as that
            // admin.
            Screens.Interact(Screens.Request("controller=\"IncidentFilterBar\" commandType=\"EXECUTE\" eventName=\"Clear\""), "AdminId", 77);
            // The default categories come from the desk named in the PrivateSession setting
            // "||SD=<desk>", so only this desk's root Hardware is listed.
            DataObject roots = Screens.Interact(Screens.Request("controller=\"SelectionDialog\" dataRequestType=\"OnDefaultValue\"", "<DataRequest objectName=\"cboCategory\" />"),
                "PrivateSession", "||SD=" + name).Data("GetCategory1");
            // Expanding the item "<desk>||<hardware id>" lists that category's children, here
            // Printers.
            DataObject subs = Screens.Interact(Screens.Request("controller=\"SelectionDialog\" dataRequestType=\"OnItemExpanding\"",
                "<DataRequest objectName=\"Category2\"><MarkedObject objectName=\"Category2\" selectionMode=\"selected\"><ID>" + name + "||" + hardware + "</ID></MarkedObject></DataRequest>")).Data("GetCategory2");

            Assert.Equal(1, barred);
            Assert.Equal(0, dialogued);
            Assert.Equal(new[] { "Hardware" }, roots.DataRecord.Select(r => r.GetStringField("codeRef")).ToArray());
            Assert.Equal(new[] { "Printers" }, subs.DataRecord.Select(r => r.GetStringField("codeRef")).ToArray());
        }
        [Fact]
        public void ATicketAnotherAdminIsEditingOpensReadOnlyAndKeepsHisLock()
        {
            decimal desk;
            string name = Desk(out desk);
            string number = TicketJobTests.Create(name, "Keyboard missing keys");
            // Another admin id of at least 100, kept out of the ids 1, 77, 78 and 79 that these
            // tests use. It serves as both the adminId and the partnerUser id.
            int other = (int)(Db.NewId() % 1000000) + 100;
            Db.Exec("INSERT INTO dbo.adminIdTab (adminId, adminName, partitionId) VALUES (@admin, @ref, 1)", "@admin", other, "@ref", "tech" + other);
            Db.Exec("INSERT INTO dbo.partnerUser (id, ref, partitionId, adminId) VALUES (@admin, @ref, 1, @admin)", "@admin", other, "@ref", "tech" + other);
            // The session's own user opens the edit form first and takes the lock as partner user
            // 1.
            Form("rIncidentEdit", "EditIntro", null, Marked(number));

            // The second admin opens the same ticket. The form must tell him it is being edited,
            // and the lock must stay with partner user 1.
            InteractionResponse theirs = Form("rIncidentEdit", "EditIntro", null, Marked(number), "AdminId", other, "UserName", "tech" + other, "PartnerUserId", other);

            Assert.Equal(1m, Ticket<decimal>(number, "lockPartnerUserFK"));
            Assert.Contains(theirs.RootDataObject.DataObjectMessages, m => m.text.Contains("being edited"));
        }

        [Fact]
        public void AStatusAndStageChangedInTheFormMoveTheTicketToTheDesksEndStage()
        {
            decimal desk;
            string name = Desk(out desk);
            string number = TicketJobTests.Create(name, "Monitor dead");
            Form("rIncidentEdit", "EditIntro", null, Marked(number));

            // Both the status and the stage are posted as "<desk>||Closed" in one save.
            Form("rIncidentEdit", "Normal", "SaveAndClose", Marked(number) + Screens.Record("cboStatus", name + "||Closed", "cboStage", name + "||Closed", "txtNote", "Replaced"));

            Assert.Equal("Closed", Code("SDStatus", "sdStatusFK", number));
            Assert.Equal("Closed", Code("SDStage", "sdStageFK", number));
        }
        [Fact]
        public void ThreeTicketsExportToAFileAndImportIntoAnotherPartitionsDesk()
        {
            decimal desk;
            string name = Desk(out desk);
            // Network > WiFi > Guest and Office > Guest through 009's category dialog; the ticket One on the first Guest, with its
            // Location, Two on the second
            string marked = Screens.Marked("vbo_OrgServDeskDefns_List", name);
            DeskMaintenanceTests.Dialog("rAddCategoryNew", "KS_CMD_INIT_SCREEN", "", marked, 1);
            // Each add_subcat event posts the levels chosen so far plus the prompted new name.
            // Save then commits the full path, here Network > WiFi > Guest.
            DeskMaintenanceTests.Dialog("rAddCategoryNew", "CMD_DIALOG_EVENT", "add_subcat_lvl1", marked + Screens.Record("name", "Network") + DeskMaintenanceTests.Prompt("WiFi"), 1);
            DeskMaintenanceTests.Dialog("rAddCategoryNew", "CMD_DIALOG_EVENT", "add_subcat_lvl2", marked + Screens.Record("name", "Network", "sub_category_lvl1", "WiFi") + DeskMaintenanceTests.Prompt("Guest"), 1);
            DeskMaintenanceTests.Dialog("rAddCategoryNew", "CMD_DIALOG_EVENT", "Save", marked + Screens.Record("name", "Network", "sub_category_lvl1", "WiFi", "sub_category_lvl2", "Guest"), 1);
            DeskMaintenanceTests.Dialog("rAddCategoryNew", "KS_CMD_INIT_SCREEN", "", marked, 1);
            DeskMaintenanceTests.Dialog("rAddCategoryNew", "CMD_DIALOG_EVENT", "add_subcat_lvl1", marked + Screens.Record("name", "Office") + DeskMaintenanceTests.Prompt("Guest"), 1);
            DeskMaintenanceTests.Dialog("rAddCategoryNew", "CMD_DIALOG_EVENT", "Save", marked + Screens.Record("name", "Office", "sub_category_lvl1", "Guest"), 1);
            // Tells the two Guest categories apart by their parent's code, WiFi or Office.
            const string guest = "SELECT c.ref FROM kasadmin.SDCategory c JOIN kasadmin.SDCategory p ON p.id = c.sdCategoryFK WHERE c.orgServDeskDefnFK = @desk AND c.codeRef = 'Guest' AND p.codeRef = @parent";
            // Three's contact Jane: the other partition has an organization of the same name with a Jane of its own
            decimal other = Screens.NewPartition();
            // Creates the same organization ref "<desk name>Org" and a Jane with the same email in
            // a given partition. It returns her staff ref, which differs between partitions
            // because it carries the new staff id.
            Func<decimal, string> jane = pid =>
            {
                decimal org = Db.NewId(), staff = Db.NewId(), email = Db.NewId();
                Db.Exec("INSERT INTO kasadmin.organization (id, ref, partitionId, orgFK) VALUES (@id, @ref, @p, @org)", "@id", Db.NewId(), "@ref", name + "Org", "@p", pid, "@org", org);
                Db.Exec("INSERT INTO kasadmin.eAddress (id, partitionId, eaddressNo, eaddressType, orgStaffFK) VALUES (@id, @p, 'jane@example.com', 'emailAddr', @staff)", "@id", email, "@p", pid, "@staff", staff);
                Db.Exec("INSERT INTO kasadmin.orgStaff (id, ref, partitionId, orgFK, staffFullName, primaryEmailFK) VALUES (@id, @ref, @p, @org, 'Jane Import', @email)",
                    "@id", staff, "@ref", "jane" + staff, "@p", pid, "@org", org, "@email", email);
                return "jane" + staff;
            };
            string janeHere = jane(1), janeThere = jane(other);
            string[] tickets = { TicketJobTests.Create(name, "One", "<Category>" + Db.Scalar<string>(guest, "@desk", desk, "@parent", "WiFi") + "</Category><CustomFields><Field fieldName=\"Location\">Floor 2</Field></CustomFields>"),
                TicketJobTests.Create(name, "Two", "<Category>" + Db.Scalar<string>(guest, "@desk", desk, "@parent", "Office") + "</Category>"),
                TicketJobTests.Create(name, "Three", "<Organization>" + name + "Org</Organization><OrganizationStaff>" + janeHere + "</OrganizationStaff>") };
            string output;
            // The target partition gets an installed and activated license, an SDPolicy row and a
            // procedure node with its body; the import is run only after these rows are in place.
            foreach (string step in new[] { "InstallLicense", "ActivateLicense" })
                Jobs.Send("ServiceDesk.Common.Licensing", step, other.ToString(), out output);
            Db.Exec("INSERT INTO kasadmin.SDPolicy (id, ref, partitionId, SDHoursFK) VALUES (@id, @ref, @p, 0)", "@id", Db.NewId(), "@ref", name + " Hours", "@p", other);
            decimal procedure = Db.NewId();
            Db.Exec("INSERT INTO dbo.treePresNode (id, ref, partitionId) VALUES (@id, @ref, @p)", "@id", procedure, "@ref", name + " New", "@p", other);
            Db.Exec("INSERT INTO kasadmin.KProc (id, ref, partitionId, procBody) VALUES (@id, @ref, @p, '<Block />')", "@id", procedure, "@ref", name + " New", "@p", other);
            // The filter bar for admin 78 narrows the list to this desk before export, under the
            // same admin.
            Screens.Interact(Screens.Request("controller=\"IncidentFilterBar\" commandType=\"EXECUTE\" eventName=\"Filter\"", Screens.Record("ServiceDeskName", name)), "AdminId", 78);

            InteractionResponse exported = Screens.Interact(Screens.Request("controller=\"rExportTickets\" commandType=\"KS_CMD_INIT_SCREEN\"",
                "<MarkedObject objectName=\"sbo_SDIncidents_List\" selectionMode=\"selected\">" + string.Concat(tickets.Select(t => "<ID>" + t + "</ID>")) + "</MarkedObject>"), "AdminId", 78);
            // The export response only names a download path. The file itself is found under the
            // managed files' admin folder by its file name.
            string file = System.IO.Path.Combine(Hermes.Util.GetPathWebManagedFiles(), "admin", System.IO.Path.GetFileName(exported.Response.downloadFilePath));
            string saved = Hermes.PlatformSettings.Get("PartitionId", "1");
            // The import runs with the platform's partition setting switched to the target
            // partition. The finally block restores the saved value even if the import throws, so
            // later tests keep working in partition 1.
            Hermes.PlatformSettings.Set("PartitionId", other.ToString());
            try
            {
                TicketJobTests.Api("rImportIncidents", "<ImportDetail xmlns=\"http://www.pridavex.com/vsa/2009/04/ServiceDesk/Export\"><FileName>" + file + "</FileName><Overwrite>false</Overwrite></ImportDetail>");
            }
            finally
            {
                Hermes.PlatformSettings.Set("PartitionId", saved);
            }

            // All three tickets must arrive in the target partition.
            Assert.Equal(3, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncident WHERE partitionId = @p", "@p", other));
            // Keeps each summary that occurs exactly once on a desk with the same name there.
            // Equality with the full list means each ticket arrived once on that desk.
            Assert.Equal(new[] { "One", "Three", "Two" }, new[] { "One", "Three", "Two" }.Where(summary => Db.Scalar<int>(
                "SELECT COUNT(*) FROM kasadmin.SDIncident i JOIN kasadmin.orgServDeskDefn d ON d.id = i.orgServDeskDefnFK WHERE i.partitionId = @p AND d.ref = @desk AND i.sdSummary = @s",
                "@p", other, "@desk", name, "@s", summary) == 1).ToArray());
            // Shared FROM and JOIN text that limits tickets to the desk whose ref is @desk.
            const string one = "FROM kasadmin.SDIncident i JOIN kasadmin.orgServDeskDefn d ON d.id = i.orgServDeskDefnFK AND d.ref = @desk ";
            // Both category paths must be rebuilt in the target partition, each ending in a
            // distinct Guest.
            Assert.Equal(new[] { "Network > WiFi > Guest (Guest)", "Office > Guest (Guest)" }, new[] { "One", "Two" }.Select(summary => Db.Scalar<string>("SELECT c.categoryPath + ' (' + c.codeRef + ')' " + one +
                "JOIN kasadmin.vSDCategoryTree c ON c.id = i.sdCategoryFK WHERE i.partitionId = @p AND i.sdSummary = @s", "@p", other, "@desk", name, "@s", summary)).ToArray());
            // The target desk's custom field column is looked up there again and not reused from
            // partition 1.
            string slot = Db.Scalar<string>("SELECT f.cfvRef FROM JALDETRO.CustomFields f JOIN kasadmin.orgServDeskDefn d ON d.id = f.deskID AND d.ref = @desk WHERE f.partitionId = @p", "@p", other, "@desk", name);
            Assert.Equal("Floor 2", Db.Scalar<string>("SELECT v.[" + slot + "] " + one + "JOIN JALDETRO.CustomFieldsValues v ON v.entityId = i.id WHERE i.partitionId = @p AND i.sdSummary = 'One'", "@p", other, "@desk", name));
            // Jane is found again among the staff of the partition the ticket is imported into
            Assert.Equal(janeThere, Db.Scalar<string>("SELECT s.ref " + one + "JOIN kasadmin.orgStaff s ON s.id = i.orgStaffFK WHERE i.partitionId = @p AND i.sdSummary = 'Three'", "@p", other, "@desk", name));
        }
        [Fact]
        public void ARolesFieldRightsHideOneFieldAndLockAnotherOnTheForm()
        {
            decimal desk;
            // The new form opens on the list's first desk, so the rights are set on that desk and
            // not on the one just made. Its template files are handled for the same reason.
            Desk(out desk);
            // the form opens on the first desk of the partition's list
            desk = Db.Scalar<decimal>("SELECT TOP 1 id FROM kasadmin.vbo_OrgServDeskDefns_List WHERE templateType = 1 AND PartitionId = 1");
            Jobs.Send("HandleTemplateFiles", "1|" + desk);
            // A group id of at least 1000, used as the role's adminGroupId and passed to the form
            // as RoleId.
            int group = (int)(Db.NewId() % 1000000) + 1000;
            decimal role = Db.NewId();
            Db.Exec("INSERT INTO dbo.adminGroup (adminGroupId, adminGroupName, partitionId) VALUES (@g, @name, 1)", "@g", group, "@name", "Tech" + group);
            Db.Exec("INSERT INTO kasadmin.SDRolePermission (id, ref, partitionId, adminGroupId, orgServDeskDefnFK) VALUES (@id, @ref, 1, @g, @desk)", "@id", role, "@ref", "Tech" + group, "@g", group, "@desk", desk);
            // Field rights of type 2: Priority with access 2 and Status with access 1. The
            // assertions expect the first hidden and the second shown but read-only.
            foreach (object[] right in new[] { new object[] { "Priority", 2 }, new object[] { "Status", 1 } })
                Db.Exec("INSERT INTO kasadmin.SDFieldPermission (id, ref, partitionId, fieldType, accessType, codeRef, sdRolePermissionFK) VALUES (@id, @ref, 1, 2, @access, @field, @role)",
                    "@id", Db.NewId(), "@ref", "Tech" + group + "||" + right[0], "@access", right[1], "@field", right[0], "@role", role);

            InteractionResponse form = Form("rIncidentNew", "EditIntro", null, "", "RoleId", group, "RoleName", "Tech" + group);

            Assert.True(form.MetaObjects.SelectMany(m => m.Items).Single(f => f.name == "cboPriority").hidden);
            ViewField[] fields = form.Controls.OfType<ViewContainerBase>().SelectMany(c => c.Items).OfType<ViewContainerBase>().SelectMany(c => c.Items).OfType<ViewField>().ToArray();
            // Assignee has no right row and stays editable, so only the listed fields are
            // affected.
            Assert.False(fields.Single(f => f.fieldName == "cboStatus").editable);
            Assert.True(fields.Single(f => f.fieldName == "cboAssignee").editable);
            Assert.False(form.MetaObjects.SelectMany(m => m.Items).Single(f => f.name == "cboStatus").hidden);
        }
        [Fact]
        public void ATicketExportFileImportedFromTheImportDialogReplacesTheTicketOfItsNumber()
        {
            decimal desk;
            string name = Desk(out desk);
            // Hardware > Cables through 014's category dialog; the ticket on Cables
            const string category = "SELECT ref FROM kasadmin.SDCategory WHERE orgServDeskDefnFK = @desk AND codeRef = @name";
            // The category tree events create Hardware, then Cables under Hardware's ref, on the
            // desk given by name and id.
            Screens.Interact(DeskConfigurationDialogTests.TreeEvent("add_subcat_lvl0", "KS_ACMD_EventBack", "Hardware", "deskName", name, "deskID", desk.ToString()));
            Screens.Interact(DeskConfigurationDialogTests.TreeEvent("add_subcat_lvl1", "KS_ACMD_EventBack", "Cables", "deskName", name, "deskID", desk.ToString(),
                "sub_category_lvl0", Db.Scalar<string>(category, "@desk", desk, "@name", "Hardware")));
            string number = TicketJobTests.Create(name, "Cable cut", "<Category>" + Db.Scalar<string>(category, "@desk", desk, "@name", "Cables") + "</Category>");
            // Admin 79's filter bar narrows the list to this desk before the single ticket is
            // exported.
            Screens.Interact(Screens.Request("controller=\"IncidentFilterBar\" commandType=\"EXECUTE\" eventName=\"Filter\"", Screens.Record("ServiceDeskName", name)), "AdminId", 79);
            string file = System.IO.Path.GetFileName(Screens.Interact(Screens.Request("controller=\"rExportTickets\" commandType=\"KS_CMD_INIT_SCREEN\"", Marked(number)), "AdminId", 79).Response.downloadFilePath);
            // Changing the summary after export lets the import with overwrite be seen restoring
            // "Cable cut".
            Db.Exec("UPDATE kasadmin.SDIncident SET sdSummary = 'Changed' WHERE ref = @ref", "@ref", number);
            // The upload's location is posted both as a plain field and as an uploader data
            // object, placed inside the root record just before its closing tag.
            string posted = Screens.Record("uploaderLocation", file, "chkOverwrite", "True").Replace("</RootDataRecord>",
                "<DataObject name=\"uploader\"><DataRecord><Field name=\"uploaderLocation\"><Value>" + file + "</Value></Field></DataRecord></DataObject></RootDataRecord>");

            // The dialog opens with ManagedFiles/admin as its upload path, where the export wrote
            // the file. CheckFile reads the file's desk name, and Save imports it.
            InteractionResponse opened = Screens.Interact(Screens.Request("controller=\"rImportTickets\" commandType=\"KS_CMD_INIT_SCREEN\""));
            InteractionResponse checkedFile = Screens.Interact(Screens.Request("controller=\"rImportTickets\" commandType=\"EXECUTE\" eventName=\"CheckFile\"", posted));
            Screens.Interact(Screens.Request("controller=\"rImportTickets\" commandType=\"SAVE\" eventName=\"Save\"", posted));

            Assert.Contains("uploadPath=\"ManagedFiles/admin\"", opened.ToXml());
            Assert.Equal(name, checkedFile.RootDataObject.DataRecord[0].GetStringField("txtServDesk"));
            Assert.Equal("Cable cut", Ticket<string>(number, "sdSummary"));
            // The overwritten ticket keeps its category path Hardware > Cables.
            Assert.Equal("Hardware > Cables", Db.Scalar<string>("SELECT c.categoryPath FROM kasadmin.SDIncident i JOIN kasadmin.vSDCategoryTree c ON c.id = i.sdCategoryFK " +
                "WHERE i.ref = @ref AND i.partitionId = 1", "@ref", number));
        }
        [Fact]
        public void AMandatoryCustomFieldOfTheRoleIsRequiredAndEditableOnTheForm()
        {
            decimal desk;
            string name = Desk(out desk);
            decimal role = Db.NewId();
            // A role on adminGroupId 2 for this desk. Location gets field type 3 and Description
            // type 2, both with access 4.
            Db.Exec("INSERT INTO kasadmin.SDRolePermission (id, ref, partitionId, adminGroupId, orgServDeskDefnFK) VALUES (@id, @ref, 1, 2, @desk)", "@id", role, "@ref", name + "||Master", "@desk", desk);
            foreach (string field in new[] { "Location", "Description" })
                Db.Exec("INSERT INTO kasadmin.SDFieldPermission (id, ref, partitionId, fieldType, accessType, codeRef, sdRolePermissionFK) VALUES (@id, @ref, 1, @type, 4, @field, @role)",
                    "@id", Db.NewId(), "@ref", name + "||Master||" + field, "@type", field == "Location" ? 3 : 2, "@field", field, "@role", role);

            // OpenNew is used because the new form must be switched to this desk for its role
            // rights to apply.
            InteractionResponse form = OpenNew(name);

            // The test expects Location to be required and still editable, and a field without a
            // right row, such as txtSubmitterName, to stay optional.
            Assert.True(form.MetaObjects.SelectMany(m => m.Items).Single(f => f.name == "cfLocation").required);
            Assert.True(form.Controls.OfType<ViewContainerBase>().SelectMany(c => c.Items).OfType<ViewContainerBase>().SelectMany(c => c.Items).OfType<ViewField>()
                .Single(f => f.fieldName == "cfLocation").editable);
            Assert.False(form.MetaObjects.SelectMany(m => m.Items).Single(f => f.name == "txtSubmitterName").required);
            // A save with an empty Description must be refused with that field's validation
            // message.
            InteractionResponse refused = Form("rIncidentNew", "Normal", "SaveAndClose", Screens.Record("txtSummary", "Printer jams", "cboStatus", name + "||Waiting", "txtDescription", ""));
            Assert.Equal("Enter a value for Description.", refused.RootDataObject.DataRecord[0].Find("txtDescription").validationMessage);
        }
    }
}

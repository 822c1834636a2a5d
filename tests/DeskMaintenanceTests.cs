// Desk maintenance of 009 through "Host interact", with the database checked: a desk added from a template (with a
// category and its sub-category, then deleted), changed, renamed and deleted, a category added with a sub-category through its
// dialog and changed, a desk's statuses, a stage with
// its transitions, a pool of two users and a role's access to desks, from both sides, its dialog showing the field rights. Then the rules: the status Closed, the Begin stage and the last End stage are not
// deleted, a duplicate name is refused (a status, a desk's new name, a category's name without its blanks), an empty name answers with its message.
using System.Linq;
using Pridavex.Model.Interaction;
using Xunit;

namespace ServiceDesk.Tests
{
    /// <summary>
    /// Each test makes a partition of its own, and most SQL checks filter on that partition id, so
    /// rows from other tests are not counted.
    /// </summary>
    public class DeskMaintenanceTests
    {
        /// <summary>A desk Support of a fresh partition with the statuses Open and Closed; returns the partition.</summary>
        private static decimal Desk(out decimal desk)
        {
            // This partition holds the desk and both statuses, and each test that calls this
            // helper passes the returned id as the request's PartitionId.
            decimal pid = Screens.NewPartition();
            // The desk's id is handed back through the out parameter, so callers can check rows by
            // orgServDeskDefnFK as well as by partition.
            desk = DataLayerTests.AddDesk(pid, "Support");
            // A status ref is the desk ref, two bars, then the code, e.g. "Support||Open"; the
            // tests later mark and query statuses by exactly this form.
            foreach (string status in new[] { "Open", "Closed" })
                Db.Exec("INSERT INTO kasadmin.SDStatus (id, ref, partitionId, codeRef, orgServDeskDefnFK) VALUES (@id, @ref, @p, @code, @desk)",
                    "@id", Db.NewId(), "@ref", "Support||" + status, "@p", pid, "@code", status, "@desk", desk);
            // The partition id is the return value and the desk id is the out value, so the call
            // reads as `decimal pid = Desk(out desk)`.
            return pid;
        }

        /// <summary>A save of the plug-in on the marked rows, its record the fields given.</summary>
        private static string Save(string controller, string marked, params string[] fields)
        {
            // The marked rows come before the record in the request body. Adds with nothing
            // selected pass "", as the template add does.
            return Screens.Request("controller=\"" + controller + "\" commandType=\"SAVE\" eventName=\"Save\"", marked + Screens.Record(fields));
        }

        private static string Status(decimal pid, string statusRef, string column)
        {
            // The column name is spliced into the SQL text, so it must be a real SDStatus column.
            // The row is found by partition and ref. After a delete, the tests expect null here.
            return Db.Scalar<string>("SELECT " + column + " FROM kasadmin.SDStatus WHERE partitionId = @p AND ref = @ref", "@p", pid, "@ref", statusRef);
        }

        private static string DeskColumn(decimal desk, string column)
        {
            // Reads one column of the desk row by its id alone, so it still finds the desk after a
            // rename changes its ref.
            return Db.Scalar<string>("SELECT " + column + " FROM kasadmin.orgServDeskDefn WHERE id = @id", "@id", desk);
        }

        /// <summary>
        /// The desk is added from the "Basic Desk.xml" template with ref Network and prefix NW. The
        /// checks then show that the template brought a Hardware category with a Printer
        /// sub-category.
        /// </summary>
        [Fact]
        public void ADeskIsAddedFromATemplateAndItsCategoryDeleted()
        {
            decimal pid = Screens.NewPartition();
            // The marked part is empty because nothing is selected for an add. The policy and
            // email values are passed exactly as they stand.
            Screens.Interact(Save("rAddServDeskDefnNew", "", "template_radio", "select", "template", "Basic Desk.xml", "ref", "Network", "prefix", "NW",
                "policy", "99999999999999999999999999", "email", "99999999999999999999999999"), "PartitionId", pid);
            Assert.Equal("NW", Db.Scalar<string>("SELECT sdPrefix FROM kasadmin.orgServDeskDefn WHERE partitionId = @p AND ref = 'Network'", "@p", pid));
            // The sub-category row, ref 'Network||Hardware||Printer', is joined to its parent
            // through sdCategoryFK, and the parent's codeRef must be Hardware.
            Assert.Equal("Hardware", Db.Scalar<string>("SELECT c.codeRef FROM kasadmin.SDCategory s JOIN kasadmin.SDCategory c ON c.id = s.sdCategoryFK " +
                "WHERE s.partitionId = @p AND s.ref = 'Network||Hardware||Printer'", "@p", pid));

            // Only the parent Hardware is marked for deletion.
            Screens.Interact(Save("rDelCategoryNew", Screens.Marked("vbo_OrgServDeskDefns_StdCategory", "Network||Hardware")), "PartitionId", pid);
            // The count covers the whole partition, so it shows that deleting Hardware also
            // removed its sub-category Printer.
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDCategory WHERE partitionId = @p", "@p", pid));
        }

        /// <summary>A request of the category dialog open in the test's session (its partition's id): a command, the controller pressed.</summary>
        internal static InteractionResponse Dialog(string controller, string command, string pressed, string inner, decimal pid)
        {
            // Every step runs under the same AppSessionId, the partition id. The tests open the
            // dialog with KS_CMD_INIT_SCREEN before sending its CMD_DIALOG_EVENT steps.
            return Screens.Interact(Screens.Request("controller=\"" + controller + "\" commandType=\"" + command + "\" eventName=\"" + pressed + "\"", inner),
                "PartitionId", pid, "AppSessionId", pid);
        }

        internal static string Prompt(string input)
        {
            // The typed answer goes into the input attribute unescaped, e.g. Prompt("Printer")
            // supplies the sub-category name for the add_subcat_lvl1 event.
            return "<PreController><Item xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:type=\"PreControllerPrompt\" input=\"" + input + "\" /></PreController>";
        }

        /// <summary>The dialog adding a category to a new partition's desk Catalogue, opened, its category Hardware given the sub-category Printer; returns the marked desk.</summary>
        private static string OpenCategoryDialogWithPrinter(decimal pid)
        {
            // The desk Catalogue is added to the partition the caller created. The returned marked
            // desk is reused in every later dialog step.
            DataLayerTests.AddDesk(pid, "Catalogue");
            string desk = Screens.Marked("vbo_OrgServDeskDefns_List", "Catalogue");
            // Opening the dialog comes first, and the add event below runs in the same session.
            Dialog("rAddCategoryNew", "KS_CMD_INIT_SCREEN", "", desk, pid);
            // The record names the category Hardware, and the prompt gives Printer as its
            // first-level sub-category.
            Dialog("rAddCategoryNew", "CMD_DIALOG_EVENT", "add_subcat_lvl1", desk + Screens.Record("name", "Hardware") + Prompt("Printer"), pid);
            return desk;
        }

        [Fact]
        public void ACategoryIsAddedWithASubCategoryAndChangedThroughItsDialog()
        {
            decimal pid = Screens.NewPartition();
            string desk = OpenCategoryDialogWithPrinter(pid);
            // Save carries both the category name and the chosen sub-category.
            Dialog("rAddCategoryNew", "CMD_DIALOG_EVENT", "Save", desk + Screens.Record("name", "Hardware", "sub_category_lvl1", "Printer"), pid);
            // The query joins the parent c to its child s and prints "parent/child". The parent is
            // found by its ref 'Catalogue||Hardware'.
            const string tree = "SELECT c.codeRef + '/' + s.codeRef FROM kasadmin.SDCategory c JOIN kasadmin.SDCategory s ON s.sdCategoryFK = c.id " +
                "WHERE c.partitionId = @p AND c.ref = 'Catalogue||Hardware'";
            Assert.Equal("Hardware/Printer", Db.Scalar<string>(tree, "@p", pid));

            // The category row is marked after the desk, so the change dialog has both selections.
            string category = desk + Screens.Marked("vbo_OrgServDeskDefns_StdCategory", "Catalogue||Hardware");
            Dialog("rChgCategoryNew", "KS_CMD_INIT_SCREEN", "", category, pid);
            // chg_subcat_lvl1 renames the selected sub-category, Printer, to the prompted Scanner.
            Dialog("rChgCategoryNew", "CMD_DIALOG_EVENT", "chg_subcat_lvl1", category + Screens.Record("name", "Hardware", "sub_category_lvl1", "Printer") + Prompt("Scanner"), pid);
            // Save also renames the category itself to Devices.
            Dialog("rChgCategoryNew", "CMD_DIALOG_EVENT", "Save", category + Screens.Record("name", "Devices", "sub_category_lvl1", "Scanner"), pid);
            // The same query still finds the parent by ref 'Catalogue||Hardware' yet returns
            // Devices/Scanner. A rename therefore changes codeRef and keeps the ref.
            Assert.Equal("Devices/Scanner", Db.Scalar<string>(tree, "@p", pid));
        }

        [Fact]
        public void RenamingASubCategoryWithSubCategoriesKeepsTheRowOfTheLevelBelowThem()
        {
            decimal pid = Screens.NewPartition();
            string desk = OpenCategoryDialogWithPrinter(pid);
            // Laser is added under Printer at the second level.
            Dialog("rAddCategoryNew", "CMD_DIALOG_EVENT", "add_subcat_lvl2", desk + Screens.Record("name", "Hardware", "sub_category_lvl1", "Printer") + Prompt("Laser"), pid);
            // With Laser selected, a second lvl2 sub-category, Inkjet, is added, so Printer has
            // two children before the rename.
            Dialog("rAddCategoryNew", "CMD_DIALOG_EVENT", "add_subcat_lvl2", desk + Screens.Record("name", "Hardware", "sub_category_lvl1", "Printer", "sub_category_lvl2", "Laser") + Prompt("Inkjet"), pid);

            // Printer is renamed to Printers by the prompt while Laser is still selected.
            InteractionResponse renamed = Dialog("rAddCategoryNew", "CMD_DIALOG_EVENT", "chg_subcat_lvl1",
                desk + Screens.Record("name", "Hardware", "sub_category_lvl1", "Printer", "sub_category_lvl2", "Laser") + Prompt("Printers"), pid);

            // Printers has two sub-categories, so no blank row is opened at its level and the tree keeps its depth.
            Assert.Contains("name=\"subcat_division3hidden\"", renamed.ToXml());
        }

        [Fact]
        public void ACategoryOfATakenNameIsNotAdded()
        {
            decimal pid = Screens.NewPartition();
            decimal desk = DataLayerTests.AddDesk(pid, "Taken");
            // The existing category is inserted directly with codeRef Software and ref
            // 'Taken||Software'.
            Db.Exec("INSERT INTO kasadmin.SDCategory (id, ref, partitionId, codeRef, orgServDeskDefnFK) VALUES (@id, 'Taken||Software', @p, 'Software', @desk)",
                "@id", Db.NewId(), "@p", pid, "@desk", desk);
            string marked = Screens.Marked("vbo_OrgServDeskDefns_List", "Taken");
            Dialog("rAddCategoryNew", "KS_CMD_INIT_SCREEN", "", marked, pid);
            // "Soft ware" differs from Software only by a blank, and it is refused as the same
            // name.
            InteractionResponse response = Dialog("rAddCategoryNew", "CMD_DIALOG_EVENT", "Save", marked + Screens.Record("name", "Soft ware"), pid);
            Assert.Equal("The service desk has a category of that name already.", Assert.Single(response.ValidationErrors).message);
            // The count stays at one, so the refused save wrote no row.
            Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDCategory WHERE partitionId = @p", "@p", pid));
        }

        [Fact]
        public void ADeskIsChangedRenamedAndDeleted()
        {
            decimal desk;
            decimal pid = Desk(out desk);
            // auto_insert_combobox "hidden" is the value that sets the two note flags checked
            // below.
            Screens.Interact(Save("rChgServDeskDefnNew", Screens.Marked("vbo_OrgServDeskDefns_General", "Support"),
                "description", "First line", "prefix", "SP", "auto_insert_combobox", "hidden"), "PartitionId", pid);
            // The four columns are joined with bars to check them in one assertion. "hidden"
            // leaves autoInsertNoteFlag at N and sets autoHiddenNoteFlag to Y.
            Assert.Equal("First line|SP|N|Y", DeskColumn(desk, "rowDesc") + "|" + DeskColumn(desk, "sdPrefix") + "|" + DeskColumn(desk, "autoInsertNoteFlag") + "|" + DeskColumn(desk, "autoHiddenNoteFlag"));

            // The rename is marked on the list row by the old name, Support. The desk row is then
            // read by id to see the new ref.
            Screens.Interact(Save("rRenameServDeskDefn", Screens.Marked("vbo_OrgServDeskDefns_List", "Support"), "ref", "Helpdesk"), "PartitionId", pid);
            Assert.Equal("Helpdesk", DeskColumn(desk, "ref"));

            // A Begin stage is added so that the delete also has a stage row to clear, besides the
            // two statuses.
            Stage(pid, desk, "New", "Begin");
            // The desk is now marked by its new name, Helpdesk.
            Screens.Interact(Save("rDelServDeskDefnNew", Screens.Marked("vbo_OrgServDeskDefns_List", "Helpdesk")), "PartitionId", pid);
            // With the desk row gone, reading its ref is expected to give null.
            Assert.Null(DeskColumn(desk, "ref"));
            // The two subqueries are added together, so the sum is zero only if both the statuses
            // and the stages of the desk were removed.
            Assert.Equal(0, Db.Scalar<int>("SELECT (SELECT COUNT(*) FROM kasadmin.SDStatus WHERE orgServDeskDefnFK = @d) + (SELECT COUNT(*) FROM kasadmin.SDStage WHERE orgServDeskDefnFK = @d)", "@d", desk));

            // A change marked on the deleted desk (a list not refreshed) fails rather than being reported done.
            int exitCode;
            // The out overload is used here, where an error response is expected. "7101||Helpdesk"
            // marks a role row on a desk that no longer exists.
            InteractionResponse stale = Screens.Interact(Save("rDelAdminGroupNew", Screens.Marked("vbo_OrgServDeskDefns_List", "Helpdesk") +
                Screens.Marked("vbo_OrgServDeskDefns_AssocAdminGroups", "7101||Helpdesk")), out exitCode, "PartitionId", pid);
            Assert.Equal(KS_RESPONSE_CODES.ERROR, stale.Response.responseCode);
        }

        [Fact]
        public void ADeskIsNotRenamedAsAnother()
        {
            decimal desk;
            decimal pid = Desk(out desk);
            DataLayerTests.AddDesk(pid, "Field");
            // The rename targets Field, a desk already in the same partition.
            InteractionResponse response = Screens.Interact(Save("rRenameServDeskDefn", Screens.Marked("vbo_OrgServDeskDefns_List", "Support"), "ref", "Field"), "PartitionId", pid);
            Assert.Equal("A service desk of that name exists already.", Assert.Single(response.ValidationErrors).message);
            // The refused rename leaves the desk's ref as Support.
            Assert.Equal("Support", DeskColumn(desk, "ref"));
        }

        [Fact]
        public void AStatusIsAddedChangedAndDeleted()
        {
            decimal desk;
            decimal pid = Desk(out desk);
            string deskMarked = Screens.Marked("vbo_OrgServDeskDefns_General", "Support");
            // Adding a status is checked to answer OK before its row is read.
            Assert.Equal(KS_RESPONSE_CODES.OK, Screens.Interact(Save("rAddStatusNew", deskMarked, "name", "Pending", "description", "Waiting for the customer"), "PartitionId", pid).Response.responseCode);
            Assert.Equal("Pending", Status(pid, "Support||Pending", "codeRef"));
            // The new status belongs to the marked desk through orgServDeskDefnFK.
            Assert.Equal(desk, Db.Scalar<decimal>("SELECT orgServDeskDefnFK FROM kasadmin.SDStatus WHERE partitionId = @p AND ref = 'Support||Pending'", "@p", pid));

            string statusMarked = deskMarked + Screens.Marked("vbo_OrgServDeskDefns_StdStatus", "Support||Pending");
            // Only the name is sent in the change.
            Screens.Interact(Save("rChgStatusNew", statusMarked, "name", "Waiting"), "PartitionId", pid);
            // The ref keeps the old name, Support||Pending, while codeRef becomes Waiting. The row
            // is therefore still found by its first ref.
            Assert.Equal("Waiting", Status(pid, "Support||Pending", "codeRef"));
            // The description was not in the change record, and it is kept.
            Assert.Equal("Waiting for the customer", Status(pid, "Support||Pending", "rowDesc"));

            // The delete marks only the status row, without the desk.
            Screens.Interact(Save("rDelStatusNew", Screens.Marked("vbo_OrgServDeskDefns_StdStatus", "Support||Pending")), "PartitionId", pid);
            Assert.Null(Status(pid, "Support||Pending", "ref"));
        }

        [Fact]
        public void DeletingClosedIsRefused()
        {
            decimal desk;
            decimal pid = Desk(out desk);
            int exitCode;
            // The out overload is used because the call is expected to fail.
            InteractionResponse response = Screens.Interact(Save("rDelStatusNew", Screens.Marked("vbo_OrgServDeskDefns_StdStatus", "Support||Closed")), out exitCode, "PartitionId", pid);
            Assert.Equal(KS_RESPONSE_CODES.ERROR, response.Response.responseCode);
            Assert.Equal("The status Closed cannot be deleted.", response.Response.message);
            // The refused delete leaves the Closed row in place.
            Assert.Equal("Closed", Status(pid, "Support||Closed", "codeRef"));
        }

        [Fact]
        public void ADuplicateOrEmptyNameIsRefused()
        {
            decimal desk;
            decimal pid = Desk(out desk);
            string deskMarked = Screens.Marked("vbo_OrgServDeskDefns_General", "Support");
            // Open already exists through the Desk helper.
            InteractionResponse duplicate = Screens.Interact(Save("rAddStatusNew", deskMarked, "name", "Open"), "PartitionId", pid);
            Assert.Equal("The service desk has a status of that name already.", Assert.Single(duplicate.ValidationErrors).message);
            // An empty name gets the required-field message, not the duplicate one.
            InteractionResponse empty = Screens.Interact(Save("rAddStatusNew", deskMarked, "name", ""), "PartitionId", pid);
            Assert.Equal("Status is required.", Assert.Single(empty.ValidationErrors).message);
            // Two rows, Open and Closed, remain, so neither refused add wrote a row.
            Assert.Equal(2, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDStatus WHERE partitionId = @p", "@p", pid));
            // The code of a status is its name without blanks, so "On Hold" has the code of "OnHold".
            Screens.Interact(Save("rAddStatusNew", deskMarked, "name", "OnHold"), "PartitionId", pid);
            // Comes after OnHold was added, so the two names differ only by the blank.
            InteractionResponse blanks = Screens.Interact(Save("rAddStatusNew", deskMarked, "name", "On Hold"), "PartitionId", pid);
            Assert.Equal("The service desk has a status of that name already.", Assert.Single(blanks.ValidationErrors).message);
        }

        /// <summary>
        /// The ref is always "Support||" + name whatever desk is passed, so this helper suits only
        /// the desk Support. kind goes into stageTranType, e.g. Begin, Middle or End.
        /// </summary>
        private static void Stage(decimal pid, decimal desk, string name, string kind)
        {
            Db.Exec("INSERT INTO kasadmin.SDStage (id, ref, partitionId, codeRef, orgServDeskDefnFK, stageTranType) VALUES (@id, @ref, @p, @code, @desk, @kind)",
                "@id", Db.NewId(), "@ref", "Support||" + name, "@p", pid, "@code", name, "@desk", desk, "@kind", kind);
        }

        /// <summary>Whether the stage Working moves on to exactly the stages given (the transitions' refs: Working-stage).</summary>
        private static void MovesOnTo(decimal pid, params string[] stages)
        {
            // First, the number of transitions leaving Working must equal the number of stages
            // given. With the per-stage checks below, the set must match exactly: nothing extra
            // and nothing missing.
            Assert.Equal(stages.Length, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDStageTran t JOIN kasadmin.SDStage f ON f.id = t.fromStageFK " +
                "WHERE t.partitionId = @p AND f.ref = 'Support||Working'", "@p", pid));
            // Each transition is looked up by its ref, e.g. "Support||Working-Done", and must
            // point to the stage "Support||Done".
            foreach (string stage in stages)
                Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDStageTran t JOIN kasadmin.SDStage o ON o.id = t.toStageFK " +
                    "WHERE t.partitionId = @p AND t.ref = @ref AND o.ref = @to", "@p", pid, "@ref", "Support||Working-" + stage, "@to", "Support||" + stage));
        }

        [Fact]
        public void AStageIsAddedWithATransitionAndChanged()
        {
            decimal desk;
            decimal pid = Desk(out desk);
            // The Begin and End stages are inserted directly, so Working can be added between
            // them.
            Stage(pid, desk, "New", "Begin");
            Stage(pid, desk, "Done", "End");
            string deskMarked = Screens.Marked("vbo_OrgServDeskDefns_General", "Support");
            // The stages field lists the targets of the new stage's transitions, here only Done.
            Screens.Interact(Save("rAddStageNew", deskMarked, "name", "Working", "stage_type", "Middle", "stages", "Support||Done"), "PartitionId", pid);
            Assert.Equal("Middle", Db.Scalar<string>("SELECT stageTranType FROM kasadmin.SDStage WHERE partitionId = @p AND ref = 'Support||Working'", "@p", pid));
            MovesOnTo(pid, "Done");

            string stageMarked = deskMarked + Screens.Marked("vbo_OrgServDeskDefns_StdStage", "Support||Working");
            // The record is written out in full because the stages field carries two Value
            // elements, Done and New.
            string change = Screens.Request("controller=\"rChgStageNew\" commandType=\"SAVE\" eventName=\"Save\"", stageMarked +
                "<RootDataRecord><Field name=\"name\"><Value>Working</Value></Field><Field name=\"desc\"><Value>Hands back</Value></Field>" +
                "<Field name=\"stages\"><Value>Support||Done</Value><Value>Support||New</Value></Field></RootDataRecord>");
            Screens.Interact(change, "PartitionId", pid);
            // The description sent as desc is stored as rowDesc.
            Assert.Equal("Hands back", Db.Scalar<string>("SELECT rowDesc FROM kasadmin.SDStage WHERE partitionId = @p AND ref = 'Support||Working'", "@p", pid));
            // After the change, Working moves on to both Done and New, so the saved list replaced
            // the single Done transition.
            MovesOnTo(pid, "Done", "New");

            // Deleting the stage must also remove its transitions; the partition had no others.
            Screens.Interact(Save("rDelStageNew", stageMarked), "PartitionId", pid);
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDStageTran WHERE partitionId = @p", "@p", pid));
        }

        [Fact]
        public void TheBeginStageAndTheLastEndStageAreNotDeleted()
        {
            decimal desk;
            decimal pid = Desk(out desk);
            Stage(pid, desk, "New", "Begin");
            Stage(pid, desk, "Done", "End");
            int exitCode;
            // The two attempts run in order, New and then Done. Each is expected to be refused.
            foreach (string stage in new[] { "New", "Done" })
            {
                InteractionResponse response = Screens.Interact(Save("rDelStageNew", Screens.Marked("vbo_OrgServDeskDefns_StdStage", "Support||" + stage)), out exitCode, "PartitionId", pid);
                // New is a Begin stage and Done is the only End stage, so each gets its own
                // message.
                Assert.Equal(stage == "New" ? "Cannot Delete Begin Stage" : "Cannot Delete the Only End Stage", response.Response.message);
            }
            // Both stages are still present after the two refused deletes.
            Assert.Equal(2, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDStage WHERE partitionId = @p", "@p", pid));
        }

        [Fact]
        public void APoolIsAddedWithTwoUsers()
        {
            decimal desk;
            decimal pid = Desk(out desk);
            // Two users are inserted directly, and the pool dialog picks them by ref.
            foreach (string user in new[] { "ann", "bob" })
                Db.Exec("INSERT INTO dbo.partnerUser (id, ref, partitionId, adminId) VALUES (@id, @ref, @p, 1)", "@id", Db.NewId(), "@ref", user, "@p", pid);
            // The record is written by hand because column_selector_control carries two values,
            // ann and bob.
            string save = Screens.Request("controller=\"rAddSDPool\" commandType=\"SAVE\" eventName=\"Save\"", Screens.Marked("vbo_OrgServDeskDefns_General", "Support") +
                "<RootDataRecord><Field name=\"ref\"><Value>Field</Value></Field><Field name=\"column_selector_control\"><Value>ann</Value><Value>bob</Value></Field></RootDataRecord>");
            Screens.Interact(save, "PartitionId", pid);
            // The pool's ref is the desk ref, two bars and the pool name (Support||Field), and
            // poolRef holds the name alone.
            Assert.Equal(desk, Db.Scalar<decimal>("SELECT orgServDeskDefnFK FROM kasadmin.SDPool WHERE partitionId = @p AND ref = 'Support||Field' AND poolRef = 'Field'", "@p", pid));
            // Both users are linked through SDPoolUser to that pool.
            Assert.Equal(2, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDPoolUser u JOIN kasadmin.SDPool p ON p.id = u.sdPoolFK JOIN dbo.partnerUser m ON m.id = u.partnerUserFK " +
                "WHERE p.partitionId = @p AND p.ref = 'Support||Field' AND m.ref IN ('ann', 'bob')", "@p", pid));

            // Only the pool is marked for deletion.
            Screens.Interact(Save("rDelSDPool", Screens.Marked("vbo_OrgServDeskDefns_AssocPools", "Support||Field")), "PartitionId", pid);
            // No SDPoolUser rows remain for the partition's users, so deleting the pool also
            // removed its members.
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDPoolUser u JOIN dbo.partnerUser m ON m.id = u.partnerUserFK WHERE m.partitionId = @p", "@p", pid));
        }

        private static string Access(decimal pid, string permission, string column)
        {
            // CONVERT reads accessType as text, so the tests compare it with strings such as "3".
            // The column name is spliced into the SQL text.
            return Db.Scalar<string>("SELECT CONVERT(nvarchar(10), " + column + ") FROM kasadmin.SDFieldPermission WHERE partitionId = @p AND ref = @ref", "@p", pid, "@ref", permission);
        }

        [Fact]
        public void ARoleIsGivenAccessAndChangedFromTheDeskAndTheRole()
        {
            decimal desk;
            decimal pid = Desk(out desk);
            DataLayerTests.AddDesk(pid, "Field");
            // The Field desk's id is read back because the role-side assign names a desk by its
            // id, not its ref.
            decimal field = Db.Scalar<decimal>("SELECT id FROM kasadmin.orgServDeskDefn WHERE partitionId = @p AND ref = 'Field'", "@p", pid);
            // The remainder keeps the role id below 1000000000, which fits the int range. For
            // example, 12345678901 gives 345678901.
            int role = (int)(Db.NewId() % 1000000000);
            Db.Exec("INSERT INTO dbo.adminGroup (adminGroupId, adminGroupName, partitionId) VALUES (@id, 'Technician', @p)", "@id", role, "@p", pid);
            string r = role.ToString();

            // The role is chosen by its id as text, and Summary access 3 is given on the desk
            // side.
            Screens.Interact(Save("rAddAdminGroup", Screens.Marked("vbo_OrgServDeskDefns_General", "Support"), "admin_group_name", r, "Summary", "3"), "PartitionId", pid);
            Assert.Equal(desk, Db.Scalar<decimal>("SELECT orgServDeskDefnFK FROM kasadmin.SDRolePermission WHERE partitionId = @p AND ref = @ref AND adminGroupId = @g", "@p", pid, "@ref", r + "||Support", "@g", role));
            // On the desk side the field permission's ref has the role id twice, e.g. role 42
            // gives "4242||Support||Summary".
            Assert.Equal("3", Access(pid, r + r + "||Support||Summary", "accessType"));
            // Opened again on Support, the dialog offers the roles not yet on the desk only.
            Db.Exec("INSERT INTO dbo.adminGroup (adminGroupId, adminGroupName, partitionId) VALUES (@id, 'Auditor', @p)", "@id", role + 1, "@p", pid);
            string reopened = Screens.Interact(Screens.Request("controller=\"rAddAdminGroup\" commandType=\"KS_CMD_INIT_SCREEN\"",
                Screens.Marked("vbo_OrgServDeskDefns_General", "Support")), "PartitionId", pid).ToXml();
            Assert.Contains("Auditor", reopened);
            Assert.DoesNotContain("Technician", reopened);
            // The change is made from the desk side by marking the desk and then its role row,
            // r||Support.
            Screens.Interact(Save("rChgAdminGroup", Screens.Marked("vbo_OrgServDeskDefns_List", "Support") + Screens.Marked("vbo_OrgServDeskDefns_AssocAdminGroups", r + "||Support"),
                "Summary", "1"), "PartitionId", pid);
            // The Summary access moves from 3 to 1 in the same permission row.
            Assert.Equal("1", Access(pid, r + r + "||Support||Summary", "accessType"));

            // serv_desk_ref takes the Field desk's id as text.
            Screens.Interact(Save("rAssignAdminGroup", Screens.Marked("vbo_AdminGroups_List", "Technician"), "serv_desk_ref", field.ToString(), "Summary", "3"), "PartitionId", pid);
            // On the role side the role permission's ref is r||Field.
            Assert.Equal(field, Db.Scalar<decimal>("SELECT orgServDeskDefnFK FROM kasadmin.SDRolePermission WHERE partitionId = @p AND ref = @ref", "@p", pid, "@ref", r + "||Field"));
            Screens.Interact(Save("rChangeAdminGroup", Screens.Marked("vbo_AdminGroups_List", "Technician") + Screens.Marked("vbo_AdminGroups_AssocOrgServDeskDefns", "Field"),
                "noteDeleteFlag", "Y", "Summary", "2"), "PartitionId", pid);
            Assert.Equal("Y", Db.Scalar<string>("SELECT noteDeleteFlag FROM kasadmin.SDRolePermission WHERE partitionId = @p AND ref = @ref", "@p", pid, "@ref", r + "||Field"));
            // Here the field permission's ref has the role id once, "r||Field||Summary", unlike
            // the doubled form from the desk side.
            Assert.Equal("2", Access(pid, r + "||Field||Summary", "accessType"));

            // The desk-side removal of Support comes first, then the role-side removal of Field.
            Screens.Interact(Save("rDelAdminGroupNew", Screens.Marked("vbo_OrgServDeskDefns_List", "Support") + Screens.Marked("vbo_OrgServDeskDefns_AssocAdminGroups", r + "||Support")), "PartitionId", pid);
            Screens.Interact(Save("rRemoveAdminGroupNew", Screens.Marked("vbo_AdminGroups_List", "Technician") + Screens.Marked("vbo_AdminGroups_AssocOrgServDeskDefns", "Field")), "PartitionId", pid);
            // Both tables together must be empty for the partition, so each removal took the field
            // permissions with the role permission.
            Assert.Equal(0, Db.Scalar<int>("SELECT (SELECT COUNT(*) FROM kasadmin.SDRolePermission WHERE partitionId = @p) + (SELECT COUNT(*) FROM kasadmin.SDFieldPermission WHERE partitionId = @p)", "@p", pid));
        }

        [Fact]
        public void TheRoleAccessDialogOpensWithTheFieldRights()
        {
            decimal desk;
            decimal pid = Desk(out desk);
            int role = (int)(Db.NewId() % 1000000000);
            Db.Exec("INSERT INTO dbo.adminGroup (adminGroupId, adminGroupName, partitionId) VALUES (@id, 'Technician', @p)", "@id", role, "@p", pid);
            Screens.Interact(Save("rAddAdminGroup", Screens.Marked("vbo_OrgServDeskDefns_General", "Support"), "admin_group_name", role.ToString(), "Summary", "3"), "PartitionId", pid);

            // The change dialog is opened on the role row that the add created.
            InteractionResponse form = Screens.Interact(Screens.Request("controller=\"rChgAdminGroup\" commandType=\"KS_CMD_INIT_SCREEN\"",
                Screens.Marked("vbo_OrgServDeskDefns_List", "Support") + Screens.Marked("vbo_OrgServDeskDefns_AssocAdminGroups", role + "||Support")), "PartitionId", pid);
            // A single container holds the section sectControls, and its combobox fields are the
            // field rights.
            ViewSectionContainer section = form.Controls.OfType<ViewContainerBase>().Single().Find<ViewSectionContainer>("sectControls");
            Assert.Contains("Summary", section.Items.OfType<ViewComboboxField>().Select(f => f.fieldName));
            // The first data record shows the Summary access given at the add, 3.
            Assert.Equal("3", form.RootDataObject.DataRecord[0]["Summary"]);
        }
    }
}

// 009's note (response), message and user template dialogs through "Host interact": a note template
// added, changed, renamed and deleted, a message template added and changed, a user's editing template of a desk
// added and removed, a role's incident preferences added, changed and shown; then the rule: a second note template of the
// same name is refused.
using System.Linq;
using Pridavex.Model.Interaction;
using Xunit;

namespace ServiceDesk.Tests
{
    public class TemplateDialogTests
    {
        /// <summary>
        /// Sends one request with eventName Save. The marked objects come first, then a record
        /// built from the fields given as alternating names and values. No partition or user
        /// context is passed.
        /// </summary>
        private static InteractionResponse Run(string controller, string command, string marked, params string[] fields)
        {
            return Screens.Interact(Screens.Request("controller=\"" + controller + "\" commandType=\"" + command + "\" eventName=\"Save\"",
                marked + Screens.Record(fields)));
        }

        /// <summary>
        /// Counts note templates with this ref in partition 1. The dialogs in these tests get no
        /// PartitionId, and the checks look for their rows in partition 1.
        /// </summary>
        private static int Templates(string name)
        {
            return Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDResponseTemplate WHERE ref = @ref AND partitionId = 1", "@ref", name);
        }

        [Fact]
        public void ANoteTemplateIsAddedChangedRenamedAndDeleted()
        {
            // The name is "Nt" plus the new id's last eight digits; for example, id 1234567890123
            // gives "Nt67890123". The renamed name appends " restart".
            string name = "Nt" + Db.NewId() % 100000000, renamed = name + " restart";
            Run("rAddResponseTemplate", "SAVE", "", "ref", name, "subject", "Reset", "body", "Switch it off and on.");
            // The change dialog finds the template through the list entry marked by its name.
            Run("rChgResponseTemplate", "SAVE", Screens.Marked("vbo_SDResponseTemplates_List", name), "ref", name, "subject", "Reset it", "body", "Hold the button.");
            string changed = Db.Scalar<string>("SELECT subject + '|' + body FROM kasadmin.SDResponseTemplate WHERE ref = @ref", "@ref", name);
            decimal id = Db.Scalar<decimal>("SELECT id FROM kasadmin.SDResponseTemplate WHERE ref = @ref", "@ref", name);
            // The rename dialog is marked by the template's id instead, and sends the id along
            // with the new ref.
            Run("rRenameResponseTemplate", "SAVE", Screens.Marked("vbo_SDResponseTemplates_List", id.ToString()), "id", id.ToString(), "ref", renamed);
            // The count is taken before the delete so the rename can be checked on its own. After
            // the delete, neither the old name nor the new one may remain.
            int afterRename = Templates(renamed);
            // Deleting runs with EXECUTE rather than SAVE.
            Run("rDelResponseTemplate", "EXECUTE", Screens.Marked("vbo_SDResponseTemplates_List", renamed), "ref", renamed);

            Assert.Equal("Reset it|Hold the button.", changed);
            Assert.Equal(1, afterRename);
            Assert.Equal(0, Templates(name) + Templates(renamed));
        }

        [Fact]
        public void AUserGetsAnEditingTemplateOfADeskAndLosesIt()
        {
            string name = "Ut" + Db.NewId() % 100000000;
            // The desk's definition uses the name for both of its arguments. The user id is a
            // fresh number passed only as context.
            decimal desk = DeskJobTests.CreateDesk(name, DeskJobTests.Definition(name, name)), user = Db.NewId();
            Screens.Interact(Screens.Request("controller=\"rAddUserTemplate\" commandType=\"SAVE\" eventName=\"Save\"",
                Screens.Record("serv_desk_ref", name, "editing_template", "Default Ticket Entry.xml")), "PartnerUserId", user, "UserName", name);
            // The saved permission row's ref is the desk ref, "||", then the user name; for
            // example, "Ut5" for both gives "Ut5||Ut5".
            decimal row = Db.Scalar<decimal>("SELECT id FROM kasadmin.SDRolePermission WHERE ref = @ref AND partnerUserFK = @user AND orgServDeskDefnFK = @desk AND editingTemplate = 'Default Ticket Entry.xml'",
                "@ref", name + "||" + name, "@user", user, "@desk", desk);
            // The remove request carries no command type or event; it only marks the permission
            // row by its id.
            Screens.Interact(Screens.Request("controller=\"rRemoveUserTemplate\"", Screens.Marked("vbo_PartnerUser_AssocOrgServDeskDefns", row.ToString())));

            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDRolePermission WHERE id = @id", "@id", row));
        }

        [Fact]
        public void ARolesIncidentPreferencesAreAddedThenChanged()
        {
            string role = "Pr" + Db.NewId() % 100000000;
            // The role is created in partition 1 with type 0 and an id below 1,000,000,000.
            Db.Exec("INSERT INTO dbo.adminGroup (adminGroupId, adminGroupName, adminGroupType, internalCode, partitionId) VALUES (@id, @name, 0, 0, 1)", "@id", Db.NewId() % 1000000000, "@name", role);
            string marked = Screens.Marked("vbo_AdminGroups_List", role) + Screens.Marked("vbo_AdminGroups_General", role);
            // The first save picks two columns, a refresh of 20, assignee 1 and category 0.
            Run("rChgIncidentPreferenceAdminGroup", "SAVE", marked, "column_selector_control", "Summary,Status", "refreshInterval", "20", "constrainedStringAssignee", "1", "constrainedStringCategory", "0");
            // The second save leaves out the constrained-field settings. The later query expects
            // "assignee" to survive from the first save, while the columns and interval change.
            Run("rChgIncidentPreferenceAdminGroup", "SAVE", marked, "column_selector_control", "Summary", "refreshInterval", "30");
            InteractionResponse opened = Screens.Interact(Screens.Request("controller=\"rChgIncidentPreferenceAdminGroup\" commandType=\"KS_CMD_INIT_SCREEN\"", marked));

            // The preference row's ref is "AdminGroup||" followed by the role name.
            Assert.Equal("Summary 30 assignee", Db.Scalar<string>("SELECT a.columnSelect + ' ' + CONVERT(varchar, a.refreshInterval) + ' ' + a.columnConstrainedStringField FROM kasadmin.SDIncidentAdmin a JOIN dbo.adminGroup g ON g.adminGroupId = a.adminGroupId WHERE a.ref = @ref AND g.adminGroupName = @name",
                "@ref", "AdminGroup||" + role, "@name", role));
            // Reopening shows the saved column and interval. Status is still offered as an option
            // even though it is no longer selected.
            Assert.Equal("Summary 30", opened.RootDataObject.DataRecord[0]["column_selector_control"] + " " + opened.RootDataObject.DataRecord[0]["refreshInterval"]);
            Assert.Contains("Status", opened.MetaObjects.Single().Find<ConstrainedStringField>("column_selector_control").FieldValidValue.Select(v => v.value));
            // A role's first preferences take the screen's defaults: ages counted from the last change.
            Assert.Equal("DateLastModified", Db.Scalar<string>("SELECT incCalcMethod FROM kasadmin.SDIncidentAdmin WHERE ref = @ref", "@ref", "AdminGroup||" + role));
        }

        [Fact]
        public void AMessageTemplateIsAddedAndChanged()
        {
            // The mode object chooses between adding and editing. The marked list is sent in
            // selected mode with no item in it.
            string name = "Mt" + Db.NewId() % 100000000, dialog = "controller=\"AddEditMessageTemplate\" commandType=\"CMD_DIALOG_EVENT\" eventName=\"Save\"";
            string marked = "<MarkedObject objectName=\"MessageTemplates\" selectionMode=\"selected\" />";
            Screens.Interact(Screens.Request(dialog, marked + Screens.Interactive("MaintServDesk.AddEditMessageTemplate_Mode", "Add") +
                Screens.Record("ref", name, "desc", "Received", "subject", "We have it", "to_string", "a@desk.local", "from_string", "help@desk.local", "body", "Thanks")));
            // Opening the template through the list returns its id in the record, and the edit
            // below needs that id.
            InteractionResponse opened = Screens.Interact(Screens.Request("controller=\"AddEditMessageTemplate\" commandType=\"KS_CMD_INIT_SCREEN\" activeController=\"rchgtemplatenew\"",
                Screens.Marked("MessageTemplates", name)));
            string id = opened.RootDataObject.DataRecord[0]["id"];
            // The edit sends the same ref as ref and originalref, so only the subject and body
            // change.
            Screens.Interact(Screens.Request(dialog, Screens.Marked("MessageTemplates", name) + Screens.Interactive("MaintServDesk.AddEditMessageTemplate_Mode", "Edit") +
                Screens.Record("id", id, "ref", name, "originalref", name, "desc", "Received", "subject", "Got it", "to_string", "a@desk.local", "from_string", "help@desk.local", "body", "Soon")));

            Assert.Equal("Got it|Soon", Db.Scalar<string>("SELECT sdSubj + '|' + sdBody FROM kasadmin.SDTemplate WHERE ref = @ref AND partitionId = 1", "@ref", name));
        }

        [Fact]
        public void AMessageTemplateIsAddedWithNoTemplateMarked()
        {
            string name = "Mn" + Db.NewId() % 100000000;
            // No marked object is sent at all. The add still closes the dialog.
            InteractionResponse added = Screens.Interact(Screens.Request("controller=\"AddEditMessageTemplate\" commandType=\"CMD_DIALOG_EVENT\" eventName=\"Save\"",
                Screens.Interactive("MaintServDesk.AddEditMessageTemplate_Mode", "Add") + Screens.Record("ref", name, "desc", "Received", "subject", "We have it",
                "to_string", "a@desk.local", "from_string", "help@desk.local", "body", "Thanks")));

            Assert.Equal(KS_RESPONSE_CODES.CLOSE_DIALOG, added.Response.code);
        }

        [Fact]
        public void ASecondNoteTemplateOfTheSameNameIsRefused()
        {
            string name = "Nd" + Db.NewId() % 100000000;
            Run("rAddResponseTemplate", "SAVE", "", "ref", name, "subject", "First", "body", "One");
            // The second add uses the same ref with different text. It is refused on the ref field
            // and only the first row remains.
            InteractionResponse refused = Run("rAddResponseTemplate", "SAVE", "", "ref", name, "subject", "Second", "body", "Two");

            Assert.Equal(KS_RESPONSE_CODES.KS_CODE_DIALOG_VALIDATION_ERROR, refused.Response.code);
            Assert.Contains(refused.ValidationErrors, e => e.fieldName == "ref" && e.message == "A note template of that name exists already.");
            Assert.Equal(1, Templates(name));
        }
    }
}

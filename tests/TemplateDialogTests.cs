// 009's note (response) template dialogs through "Host interact" (issue 13 job 6): a template added, changed,
// renamed and deleted; then the rule: a second template of the same name is refused.
using Pridavex.Model.Interaction;
using Xunit;

namespace ServiceDesk.Tests
{
    public class TemplateDialogTests
    {
        private static InteractionResponse Run(string controller, string command, string marked, params string[] fields)
        {
            return Screens.Interact(Screens.Request("controller=\"" + controller + "\" commandType=\"" + command + "\" eventName=\"Save\"",
                marked + Screens.Record(fields)));
        }

        private static int Templates(string name)
        {
            return Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDResponseTemplate WHERE ref = @ref AND partitionId = 1", "@ref", name);
        }

        [Fact]
        public void ANoteTemplateIsAddedChangedRenamedAndDeleted()
        {
            string name = "Nt" + Db.NewId() % 100000000, renamed = name + " restart";
            Run("rAddResponseTemplate", "SAVE", "", "ref", name, "subject", "Reset", "body", "Switch it off and on.");
            Run("rChgResponseTemplate", "SAVE", Screens.Marked("vbo_SDResponseTemplates_List", name), "ref", name, "subject", "Reset it", "body", "Hold the button.");
            string changed = Db.Scalar<string>("SELECT subject + '|' + body FROM kasadmin.SDResponseTemplate WHERE ref = @ref", "@ref", name);
            decimal id = Db.Scalar<decimal>("SELECT id FROM kasadmin.SDResponseTemplate WHERE ref = @ref", "@ref", name);
            Run("rRenameResponseTemplate", "SAVE", Screens.Marked("vbo_SDResponseTemplates_List", id.ToString()), "id", id.ToString(), "ref", renamed);
            int afterRename = Templates(renamed);
            Run("rDelResponseTemplate", "EXECUTE", Screens.Marked("vbo_SDResponseTemplates_List", renamed), "ref", renamed);

            Assert.Equal("Reset it|Hold the button.", changed);
            Assert.Equal(1, afterRename);
            Assert.Equal(0, Templates(name) + Templates(renamed));
        }

        [Fact]
        public void ASecondNoteTemplateOfTheSameNameIsRefused()
        {
            string name = "Nd" + Db.NewId() % 100000000;
            Run("rAddResponseTemplate", "SAVE", "", "ref", name, "subject", "First", "body", "One");
            InteractionResponse refused = Run("rAddResponseTemplate", "SAVE", "", "ref", name, "subject", "Second", "body", "Two");

            Assert.Equal(KS_RESPONSE_CODES.KS_CODE_DIALOG_VALIDATION_ERROR, refused.Response.code);
            Assert.Contains(refused.ValidationErrors, e => e.fieldName == "ref" && e.message == "A note template of that name exists already.");
            Assert.Equal(1, Templates(name));
        }
    }
}

// 009's email reader dialogs through "Host interact", in a partition of their own:
// a reader added, polled, its settings changed, the reader event enabled and disabled, the log shown); then the
// rule: an add dialog given an empty required field answers with its validation message.
using System.Linq;
using Pridavex.Model.Interaction;
using Xunit;

namespace ServiceDesk.Tests
{
    public class EmailReaderDialogTests
    {
        /// <summary>
        /// Endpoint of the recurring reader event; ReaderEvents counts rows of this endpoint.
        /// </summary>
        private const string ReaderEvent = "ServiceDeskProcessEmail.ServiceDesk.ProcessEmail.ProcessEmail";

        /// <summary>
        /// fields are name/value pairs for Screens.Record. With none, the data part is an empty
        /// string, as the execute commands use. Every call carries the partition id.
        /// </summary>
        private static InteractionResponse Run(decimal pid, string controller, string command, string eventName, params string[] fields)
        {
            return Screens.Interact(Screens.Request("controller=\"" + controller + "\" commandType=\"" + command + "\" eventName=\"" + eventName + "\"",
                fields.Length == 0 ? "" : Screens.Record(fields)), "PartitionId", pid);
        }

        /// <summary>
        /// Counts by interval as well, so only an event with the poll interval set through
        /// rChgEmailSettings is counted.
        /// </summary>
        private static int ReaderEvents(int interval)
        {
            return Db.Scalar<int>("SELECT COUNT(*) FROM hermes.Event WHERE eventEndpoint = @endpoint AND intervalIncrement = @interval", "@endpoint", ReaderEvent, "@interval", interval);
        }

        [Fact]
        public void AnEmailReaderIsAddedPolledSetEnabledDisabledAndItsLogShown()
        {
            // A partition of its own, so the counts and lookups by partitionId see only this
            // test's rows.
            decimal pid = Screens.NewPartition();
            string address = "r" + pid + "@desk.local";

            // The host and port are placeholders; no mail is read, and the steps after this need
            // only the saved reader row.
            Run(pid, "rAddEmailDefnNew", "SAVE", "Save", "email_address", address, "host_name", "127.0.0.1", "host_type", "POP3", "host_port", "1",
                "login_id", address, "password", "secret", "use_ssl", "N");
            Run(pid, "rPollEmailNow", "EXECUTE", "pollNow");
            Run(pid, "rChgEmailSettings", "SAVE", "Save", "REF", "Std", "pollInterval", "7", "ignoreSubject", "auto reply");
            Run(pid, "rEnableEmail", "EXECUTE", "rEnableEmail");
            int enabled = ReaderEvents(7);
            Run(pid, "rDisableEmail", "EXECUTE", "rDisableEmail");
            // A known log row is added so the log dialog has a line to return.
            Db.Exec("INSERT INTO logging.SysLog (logName, partition, level, source, message) VALUES ('Monitoring', @p, 'Info', 'ProcessEmail', @text)", "@p", pid, "@text", "Read " + address);
            InteractionResponse log = Run(pid, "rShowEmailLog", "EXECUTE", "Show");

            // The stored password carries a "CoveredPwd::" prefix and is masked with the address.
            // The assert strips the prefix and unmasks it to get back the password given at save.
            string password = Db.Scalar<string>("SELECT hostLoginPassword FROM kasadmin.SDEmailConfigure WHERE partitionId = @p AND ref = @ref", "@p", pid, "@ref", address);
            Assert.Equal("secret", Hermes.shared.MaskData.HashAndUnmaskDataString1(password.Substring("CoveredPwd::".Length), address));
            Assert.Equal(7, Db.Scalar<int>("SELECT pollInterval FROM kasadmin.SDEmailStatus WHERE partitionId = @p AND ref = 'Std'", "@p", pid));
            Assert.Equal("auto reply", Db.Scalar<string>("SELECT value FROM JALDETRO.IgnoreSubject WHERE partitionId = @p", "@p", pid));
            Assert.Equal(1, enabled);
            Assert.Equal(0, ReaderEvents(7));
            Assert.Contains(log.RootDataObject.DataRecord[0].DataObjects.Single(o => o.name == "logContent").DataRecord, r => r["text"] == "Read " + address);
        }

        [Fact]
        public void AnAddDialogWithAnEmptyRequiredFieldAnswersWithItsValidationMessage()
        {
            decimal pid = Screens.NewPartition();
            // host_name and password are left out; the assert checks the host_name message.
            InteractionResponse refused = Run(pid, "rAddEmailDefnNew", "SAVE", "Save", "email_address", "x@desk.local", "host_type", "POP3", "host_port", "1", "login_id", "x");

            Assert.Equal(KS_RESPONSE_CODES.KS_CODE_DIALOG_VALIDATION_ERROR, refused.Response.code);
            Assert.Contains(refused.ValidationErrors, e => e.fieldName == "host_name" && e.message == "Host name is required.");
            // Validation failed, so no reader row was saved in the partition.
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDEmailConfigure WHERE partitionId = @p", "@p", pid));
        }
    }
}

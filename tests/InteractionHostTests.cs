// The interaction framework stand-in through "Host interact": a request file in, the page created by its
// class name, its hooks and the matching handler run, the response XML out. Here the branches: a handler
// that is not there, a record that fails its dialog definition, a duplicate the page refuses itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Hermes;
using Pridavex.Model.Interaction;
using Xunit;

namespace ServiceDesk.Tests
{
    /// <summary>Runs interaction requests as "Host interact REQUEST-FILE" does.</summary>
    public static class Screens
    {
        /// <summary>
        /// The XML namespace that Request puts on the root element of every request it builds.
        /// </summary>
        public const string Ns = "http://www.pridavex.com/vsa/2008/09/PresentationServices";

        /// <summary>A fresh partition, so that a screen sees only the test's own rows.</summary>
        public static decimal NewPartition() { return 1000 + Db.NewId() % 1000000000; }

        /// <summary>An InteractionRequest file's text: the attributes given and the inner XML.</summary>
        public static string Request(string attributes, string inner = "")
        {
            // The attributes are pasted in exactly as given, so callers must pass them already
            // quoted and escaped. Only the namespace is added here: Request("controller=\"X\"")
            // gives an InteractionRequest element with the namespace and controller="X", and
            // nothing inside.
            return "<InteractionRequest xmlns=\"" + Ns + "\" " + attributes + ">" + inner + "</InteractionRequest>";
        }

        /// <summary>A RootDataRecord with the fields given as name, value pairs.</summary>
        public static string Record(params string[] fields)
        {
            var text = new System.Text.StringBuilder("<RootDataRecord>");
            // Fields come in name, value pairs, so i steps by two and an odd count makes fields[i
            // + 1] throw IndexOutOfRangeException. Only the value is escaped, so names must
            // already be valid in an attribute: ("description", "A&B") gives a Field named
            // description whose Value is A&amp;B.
            for (int i = 0; i < fields.Length; i += 2)
                text.AppendFormat("<Field name=\"{0}\"><Value>{1}</Value></Field>", fields[i], System.Security.SecurityElement.Escape(fields[i + 1]));
            return text.Append("</RootDataRecord>").ToString();
        }

        public static string Marked(string objectName, string id)
        {
            // Builds one row of the named object, marked in selected mode. The id is escaped and
            // the object name is not.
            return "<MarkedObject objectName=\"" + objectName + "\" selectionMode=\"selected\"><ID>" + System.Security.SecurityElement.Escape(id) + "</ID></MarkedObject>";
        }

        public static string Interactive(string name, string value)
        {
            // The value becomes element text and is escaped; the name goes into the attribute as
            // given.
            return "<InteractiveObject name=\"" + name + "\">" + System.Security.SecurityElement.Escape(value) + "</InteractiveObject>";
        }

        /// <summary>
        /// Writes the request to a file and runs "Host interact FILE" under the signed-in user of the settings,
        /// with the settings given as key, value pairs for this run (PartitionId, AppSessionId, ...); returns
        /// the response read back from what the host printed, and its exit code.
        /// </summary>
        public static InteractionResponse Interact(string request, out int exitCode, params object[] settings)
        {
            // A fresh id in the name gives each call its own request file in the temp directory.
            string file = Path.Combine(Path.GetTempPath(), "interaction-" + Db.NewId() + ".xml");
            File.WriteAllText(file, request);
            // Each key's earlier value, as Get returns it, is kept here so that the finally block
            // can put it back.
            var saved = new Dictionary<string, string>();
            for (int i = 0; i < settings.Length; i += 2)
            {
                string key = (string)settings[i];
                saved[key] = PlatformSettings.Get(key, null);
                // Values are written with the invariant culture, so a decimal partition id is
                // written without grouping and without a local decimal separator.
                PlatformSettings.Set(key, Convert.ToString(settings[i + 1], System.Globalization.CultureInfo.InvariantCulture));
            }
            // The host prints its response XML to standard output, so the console is redirected
            // into a string for the length of the call.
            TextWriter stdout = Console.Out;
            var captured = new StringWriter();
            Console.SetOut(captured);
            try
            {
                // The host runs in this process through its Main, with the arguments a command
                // line would pass. Its return value is the exit code the callers check.
                exitCode = Host.Program.Main(new[] { "interact", file });
            }
            finally
            {
                // This runs in finally, so a throwing Main still leaves the console, the settings
                // and the temp directory as they were.
                Console.SetOut(stdout);
                foreach (KeyValuePair<string, string> setting in saved)
                    PlatformSettings.Set(setting.Key, setting.Value);
                File.Delete(file);
            }
            // Parsed only after the console is restored, from everything printed during the run.
            return InteractionResponse.Read(captured.ToString());
        }

        /// <summary>Runs the request and expects no system error.</summary>
        public static InteractionResponse Interact(string request, params object[] settings)
        {
            int exitCode;
            InteractionResponse response = Interact(request, out exitCode, settings);
            // A nonzero exit or any system error fails the test. The failure message joins each
            // error's text and location with semicolons.
            Assert.True(exitCode == 0 && response.SystemErrors.Count == 0,
                string.Join("; ", response.SystemErrors.Select(e => e.message + " at " + e.location)));
            return response;
        }

        public static DataObject Data(this InteractionResponse response, string name)
        {
            // FirstOrDefault lets a missing object fail with the assertion's message rather than
            // an exception. If the name occurs twice, the first match is used.
            DataObject data = response.DataObjects.FirstOrDefault(d => d.name == name);
            Assert.True(data != null, "no data object " + name);
            return data;
        }
    }

    public class InteractionHostTests
    {
        /// <summary>
        /// Name of the interactive object that carries the holiday dialog's mode; SaveHoliday sends
        /// it with the value Add.
        /// </summary>
        private const string HolidayMode = "ServiceDesk.CommonConfiguration.Holidays.Dialogs.AddEditHoliday_Mode";

        private static string SaveHoliday(string description, string date)
        {
            // A Save action on the holiday dialog that sends the Add mode and a record of the two
            // fields the page checks.
            return Screens.Request("controller=\"AddEditHoliday\" commandType=\"KS_CMD_INVOKE_ACTION\" eventName=\"Save\" activeController=\"addkholidays\"",
                Screens.Interactive(HolidayMode, "Add") + Screens.Record("description", description, "holidayDate", date));
        }

        private static int Holidays(decimal pid)
        {
            // Every test makes a new partition, so this count covers only that test's own saves.
            return Db.Scalar<int>("SELECT COUNT(*) FROM dbo.Holiday WHERE partitionId = @p", "@p", pid);
        }

        [Fact]
        public void AnEventWithNoHandlerIsASystemErrorAndNothingRuns()
        {
            decimal pid = Screens.NewPartition();
            int exitCode;
            // Publish has no handler on this page. The request is otherwise a valid save, so an
            // empty table shows that nothing ran.
            InteractionResponse response = Screens.Interact(Screens.Request(
                "controller=\"AddEditHoliday\" commandType=\"KS_CMD_INVOKE_ACTION\" eventName=\"Publish\"",
                Screens.Record("description", "Harvest", "holidayDate", "2027-09-20")), out exitCode, "PartitionId", pid);

            // The out overload is used because the checking overload would fail on the exit code
            // this test expects.
            Assert.Equal(1, exitCode);
            Assert.Contains(response.SystemErrors, e => e.message == "No handler for event Publish (KS_CMD_INVOKE_ACTION) on AddEditHoliday.");
            Assert.Equal(KS_RESPONSE_CODES.ERROR, response.Response.code);
            Assert.Equal(0, Holidays(pid));
        }

        [Fact]
        public void ADataRequestWithNoHandlerAndAnUnknownControllerAreSystemErrors()
        {
            int exitCode;
            // The screen exists but has no Detail handler for this object. This is a different
            // message from the event case above.
            InteractionResponse noData = Screens.Interact(Screens.Request("controller=\"HolidaysContextScreen\" dataRequestType=\"Detail\"",
                "<DataRequest objectName=\"holidays\" />"), out exitCode);
            Assert.Equal(1, exitCode);
            Assert.Contains(noData.SystemErrors, e => e.message == "No data handler for holidays (Detail) on HolidaysContextScreen.");

            // No commandType or event is needed: the lookup fails on the class name before any
            // handler is chosen.
            InteractionResponse noPage = Screens.Interact(Screens.Request("controller=\"NoSuchScreen\""), out exitCode);
            Assert.Equal(1, exitCode);
            Assert.Contains(noPage.SystemErrors, e => e.message == "No screen, dialog or controller NoSuchScreen in the build.");
        }

        [Fact]
        public void AnEmptyHolidayIsRefusedWithTheRequiredFieldsMessage()
        {
            decimal pid = Screens.NewPartition();

            // A description of spaces counts as empty, and both missing fields are reported in one
            // response.
            InteractionResponse response = Screens.Interact(SaveHoliday("  ", ""), "PartitionId", pid);

            Assert.Equal(KS_RESPONSE_CODES.KS_CODE_DIALOG_VALIDATION_ERROR, response.Response.code);
            // endDialog false keeps the dialog open so the user can correct the fields.
            Assert.False(response.Response.endDialog);
            Assert.Contains(response.ValidationErrors, e => e.fieldName == "description" && e.message == "Holiday is required.");
            Assert.Contains(response.ValidationErrors, e => e.fieldName == "holidayDate" && e.message == "Date is required.");
            Assert.Equal(0, Holidays(pid));
        }

        [Fact]
        public void ATooLongNameIsAValidationErrorInTheResponse()
        {
            decimal pid = Screens.NewPartition();

            // 81 characters is one past the limit of 80 in the message. The date is valid, so
            // exactly one error comes back.
            InteractionResponse response = Screens.Interact(SaveHoliday(new string('x', 81), "2027-12-25"), "PartitionId", pid);

            Assert.Equal(KS_RESPONSE_CODES.KS_CODE_DIALOG_VALIDATION_ERROR, response.Response.code);
            ValidationError error = Assert.Single(response.ValidationErrors);
            Assert.Equal("description", error.fieldName);
            Assert.Equal("Holiday is longer than 80 characters.", error.message);
            Assert.Equal(0, Holidays(pid));
        }

        [Fact]
        public void ADuplicateHolidayIsRefusedWithItsMessage()
        {
            decimal pid = Screens.NewPartition();
            // The first save goes through the checking overload, so it must end without a system
            // error.
            Screens.Interact(SaveHoliday("Founders Day", "2027-06-01"), "PartitionId", pid);

            // The trailing space still counts as the same name, so the page refuses the second
            // save as a duplicate.
            InteractionResponse again = Screens.Interact(SaveHoliday("Founders Day ", "2027-06-01"), "PartitionId", pid);

            Assert.Equal(KS_RESPONSE_CODES.KS_CODE_DIALOG_VALIDATION_ERROR, again.Response.code);
            // The refusal is not a field error: it arrives as a single message on the root data
            // object.
            Assert.Empty(again.ValidationErrors);
            DataObjectMessage message = Assert.Single(again.RootDataObject.DataObjectMessages);
            Assert.Equal(KS_MESSAGE_TYPES.ERROR, message.type);
            Assert.Equal("You cannot edit or add a holiday with the same name and date as an existing holiday.", message.text);
            // Only the first holiday is stored.
            Assert.Equal(1, Holidays(pid));
        }

        private static InteractionResponse Chain(string target)
        {
            // The target goes in activeObjectName as three slash-separated parts, and row R-7 is
            // marked on the object rows, which Open reads.
            return Screens.Interact(Screens.Request("controller=\"ChainingTestController\" commandType=\"EXECUTE\" eventName=\"open\" activeObjectName=\"" + target + "\"",
                Screens.Marked("rows", "R-7")));
        }

        [Fact]
        public void AChainedResponseIsFollowedToAPageInTheBuildAndNamedOtherwise()
        {
            ChainedResponse followed = Chain("ServiceDesk/ServiceDesk.Tests.ChainedPages/ChainedTestDialog").Chained;
            Assert.True(followed.followed);
            Assert.Equal("ChainedTestDialog", followed.className);
            // R-7 travels from the marked row, through the controller's interactive object chosen,
            // to the dialog's shown field.
            Assert.Equal("R-7", followed.InteractionResponse.RootDataObject.DataRecord[0].FindValue<string>("shown"));

            // A class outside the build is not followed: a reason is given and there is no inner
            // response.
            ChainedResponse missing = Chain("MaintServDesk/MaintServDesk/rNotInTheBuild").Chained;
            Assert.False(missing.followed);
            Assert.Equal("not in the build", missing.reason);
            Assert.Null(missing.InteractionResponse);
        }
    }
}

namespace ServiceDesk.Tests.ChainedPages
{
    using Pridavex.AppFoundation.Presentation;

    /// <summary>A windowless controller of the tests that hands the marked row on to the dialog the request names.</summary>
    public class ChainingTestController : WindowlessControllerDialog
    {
        /// <summary>
        /// Binds Open to requests whose eventName is open and whose commandType is EXECUTE.
        /// </summary>
        [InteractionControllerHandler("open", KS_REQUEST_ACTION_CMD_TYPES.EXECUTE)]
        private void Open()
        {
            // The first marked id of rows is passed on under the name chosen, which
            // ChainedTestDialog reads.
            InteractiveObjects.Add("chosen", MarkedObjects.Find("rows").ID[0]);
            // Exactly three parts are used.
            // ServiceDesk/ServiceDesk.Tests.ChainedPages/ChainedTestDialog gives ServiceDesk,
            // ServiceDesk.Tests.ChainedPages and ChainedTestDialog, and fewer parts throw.
            string[] target = InteractionRequest.activeObjectName.Split('/');
            // The test sees the third part come back as the chained response's className.
            SetInteractionResponseAsChained(target[0], target[1], target[2]);
        }
    }

    /// <summary>The dialog of the tests the controller above hands on to: it shows what it was handed.</summary>
    public class ChainedTestDialog : DialogPage
    {
        protected override void Dialog_Start()
        {
            // Copies what the controller handed on into the root record, where the test reads it
            // back as shown.
            RootDataRecord.Add("shown", InteractiveObjects.FindValue<string>("chosen"));
        }
    }
}

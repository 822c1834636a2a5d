// The ticket jobs of the service API (007) through the ticket transactions (004), sent as the platform
// sends them ("ServiceDeskApi", "Pridavex.ServiceDesk.Core", class, request XML): create, change, get and
// delete a ticket, and the rules they rest on (ticket numbers, policy, due date in coverage, closing).
using System;
using System.Collections.Generic;
using System.IO;
using Hermes;
using Xunit;

namespace ServiceDesk.Tests
{
    /// <summary>A time-tracking endpoint for the tests: keeps the time events routed to it.</summary>
    public class TimeTrackingRecorder : TransactionGenericBase
    {
        /// <summary>
        /// Static so the test can read what the endpoint got without ever holding the endpoint
        /// instance; the list is shared by every instance, so the delete test clears it before use.
        /// </summary>
        public static readonly List<string> Received = new List<string>();

        /// <summary>
        /// Records the request data of each time event routed here and returns true without
        /// inspecting it.
        /// </summary>
        public override bool Process()
        {
            // Kept verbatim, so the test can search the raw text for the reversed duration.
            Received.Add(MTTransaction.Request.Data);
            return true;
        }
    }

    public class TicketJobTests
    {
        /// <summary>
        /// Every request built in these tests puts this namespace on its root element; the delete
        /// command is the one request sent without it.
        /// </summary>
        private const string Ns = "http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd";

        /// <summary>Sends the request to the service API class; returns the exit code and what the host printed.</summary>
        internal static int Api(string className, string xml, out string output)
        {
            // Both writers are saved before redirecting, so the finally block can put them back
            // even when Send throws.
            TextWriter stdout = Console.Out, stderr = Console.Error;
            var captured = new StringWriter();
            Console.SetOut(captured);
            // Standard output and standard error go to one buffer, so replies and error messages
            // come back as a single string that tests search with Contains.
            Console.SetError(captured);
            try
            {
                // The exit code is returned unchanged; the tests treat 0 as success and expect 1
                // for a refused request.
                return Host.Program.Send("ServiceDeskApi", "Pridavex.ServiceDesk.Core", className, xml);
            }
            finally
            {
                // The console is restored before the buffer is read, so output written by later
                // code goes to the real streams again.
                Console.SetOut(stdout);
                Console.SetError(stderr);
                output = captured.ToString();
            }
        }

        /// <summary>
        /// Asserts an exit code of 0 and puts the class name and everything the host printed in the
        /// failure message, then returns the reply text for the caller to parse.
        /// </summary>
        internal static string Api(string className, string xml)
        {
            string output;
            Assert.True(Api(className, xml, out output) == 0, className + ": " + output);
            return output;
        }

        /// <summary>
        /// A desk of partition 1 (after the module's activation): statuses Open, Waiting, Closed; stages New (Begin, whose
        /// entry procedure notes the summary) and Closed (End); custom field Location; a default policy covering Monday
        /// to Friday 08:00-17:00 and a ticket goal of 4 hours. Returns the desk's id.
        /// </summary>
        internal static decimal Desk(string name)
        {
            string output;
            // Licensing for partition 1 is installed and then activated before any desk rows are
            // written; a nonzero exit code from either step fails the test with that step's
            // output.
            foreach (string step in new[] { "InstallLicense", "ActivateLicense" })
                Assert.True(Jobs.Send("ServiceDesk.Common.Licensing", step, "1", out output) == 0, output);
            // All four ids are reserved first because the desk row points at the policy before the
            // policy row exists, and the policy row points at the hours before their detail row
            // exists.
            decimal desk = Db.NewId(), policy = Db.NewId(), hours = Db.NewId(), proc = Db.NewId();
            // The sequence is named after the desk and the prefix is the name plus "-", which
            // yields ticket numbers such as "Cr42-000001"; goalTime 4 with unit 2 is the four-hour
            // ticket goal given in the summary.
            Db.Exec("INSERT INTO kasadmin.orgServDeskDefn (id, ref, partitionId, sequenceName, sdPrefix, defaultPolicyRuleFK, templateType, autoInsertNoteFlag, autoHiddenNoteFlag, goalTime, goalTimeUnit) " +
                    "VALUES (@id, @ref, 1, @ref, @prefix, @policy, 1, 'Y', 'N', 4, 2)", "@id", desk, "@ref", name, "@prefix", name + "-", "@policy", policy);
            // Each status ref is the desk name, "||" and the code; requests name a status by that
            // code in their Status element.
            foreach (string status in new[] { "Open", "Waiting", "Closed" })
                Db.Exec("INSERT INTO kasadmin.SDStatus (id, ref, partitionId, codeRef, orgServDeskDefnFK) VALUES (@id, @ref, 1, @code, @desk)",
                    "@id", Db.NewId(), "@ref", name + "||" + status, "@code", status, "@desk", desk);
            // The entry procedure's ref is the desk name plus " New", and
            // TicketProcedureTests.EntryProcedure finds it by that ref to swap its body;
            // [$Summary$] is filled from the ticket, so summary "Printer jams" gives the note
            // "Received: Printer jams".
            Db.Exec("INSERT INTO kasadmin.KProc (id, ref, partitionId, procBody) VALUES (@id, @ref, 1, @body)", "@id", proc, "@ref", name + " New",
                "@body", "<Block><Statement name=\"AddNote\"><Parameter name=\"NoteText\" value=\"Received: [$Summary$]\" /></Statement></Block>");
            // New is the Begin stage and runs the procedure above; the Closed stage below is the
            // End stage and gets no procedure here, though some tests set one later.
            Db.Exec("INSERT INTO kasadmin.SDStage (id, ref, partitionId, codeRef, orgServDeskDefnFK, stageTranType, stageKProcFK) VALUES (@id, @ref, 1, 'New', @desk, 'Begin', @proc)",
                "@id", Db.NewId(), "@ref", name + "||New", "@desk", desk, "@proc", proc);
            Db.Exec("INSERT INTO kasadmin.SDStage (id, ref, partitionId, codeRef, orgServDeskDefnFK, stageTranType) VALUES (@id, @ref, 1, 'Closed', @desk, 'End')",
                "@id", Db.NewId(), "@ref", name + "||Closed", "@desk", desk);
            Jobs.AddCustomField(1, desk, name, "Location", "String", 1);
            // The policy row reuses the id already stored as the desk's defaultPolicyRuleFK, so it
            // becomes the desk's default policy.
            Db.Exec("INSERT INTO kasadmin.SDPolicy (id, ref, partitionId, SDHoursFK, orgServDeskDefnFK) VALUES (@id, @ref, 1, @hours, @desk)",
                "@id", policy, "@ref", name + " Hours", "@hours", hours, "@desk", desk);
            // The hours are seconds from midnight: 28800 is 8 × 3600 (08:00) and 61200 is 17 ×
            // 3600 (17:00); days covered '1' is the Monday to Friday coverage in the summary.
            Db.Exec("INSERT INTO kasadmin.SDHoursDtl (id, ref, partitionId, SDHoursFK, SDDaysCovered, SDBegHour, SDEndHour) VALUES (@id, 'Weekdays', 1, @hours, '1', 28800, 61200)",
                "@id", Db.NewId(), "@hours", hours);
            // Runs after the custom field is added, with partition and desk id joined by "|"; its
            // exit code is not checked. The create test later finds the field's value column in
            // JALDETRO.CustomFields by this desk id.
            Jobs.Send("HandleCustomFields", "1|" + desk);
            // Returns the numeric id; requests name the desk by its name string instead.
            return desk;
        }

        internal static string Create(string desk, string summary, string extra = "")
        {
            // A null summary leaves out the Summary element entirely, and the status is always
            // Open; extra is raw XML placed after Status, so callers must pass it already escaped.
            string output = Api("rCreateIncident",
                "<Incident xmlns=\"" + Ns + "\"><ServiceDeskName>" + desk + "</ServiceDeskName>" + (summary == null ? "" : "<Summary>" + summary + "</Summary>") +
                "<Status>Open</Status>" + extra + "</Incident>");
            // Takes the text between the first IncidentNumber tags of the reply. For example,
            // "<IncidentNumber>Cr42-000001</IncidentNumber>" gives "Cr42-000001"; if neither tag
            // is present, the computed length is negative and Substring throws, which fails the
            // test.
            int start = output.IndexOf("<IncidentNumber>", StringComparison.Ordinal) + "<IncidentNumber>".Length;
            return output.Substring(start, output.IndexOf("</IncidentNumber>", StringComparison.Ordinal) - start);
        }

        private static T Ticket<T>(string number, string column)
        {
            // The column name is pasted into the SQL, so callers pass only literal column names;
            // the ticket number is the bound parameter.
            return Db.Scalar<T>("SELECT " + column + " FROM kasadmin.SDIncident WHERE ref = @ref AND partitionId = 1", "@ref", number);
        }

        [Fact]
        public void CreateTicketNumbersItAndWritesPolicyDueDateStageNotesCustomFieldAndAttachment()
        {
            // Keeping the last eight digits of a new id gives this test a desk of its own, so its
            // numbering starts at 000001 and its rows can be told apart from other tests' rows.
            string name = "Cr" + Db.NewId() % 100000000;
            decimal desk = Desk(name);
            string number = Create(name, "Printer jams",
                "<CustomFields><Field fieldName=\"Location\">Floor 2</Field></CustomFields>" +
                "<Notes><Note><Text>Called back</Text><Hidden>false</Hidden><HoursWorked>0.5</HoursWorked></Note></Notes>" +
                "<Attachments><Attachment><Name>jam.log</Name><FileName>jam.log</FileName><Content>amFtCg==</Content></Attachment></Attachments>");

            // The first ticket on a new desk: the name, the "-" prefix, then the sequence value
            // padded to six digits.
            Assert.Equal(name + "-000001", number);
            decimal id = Ticket<decimal>(number, "id");
            // The request names no organization, so the ticket takes the desk's default policy.
            Assert.Equal(Db.Scalar<decimal>("SELECT defaultPolicyRuleFK FROM kasadmin.orgServDeskDefn WHERE id = @d", "@d", desk), Ticket<decimal>(number, "policyRuleFK"));
            // The join needs both sdStageFK and currentStageFK to point at the New stage, so one
            // query checks both columns.
            Assert.Equal("New", Db.Scalar<string>("SELECT s.codeRef FROM kasadmin.SDIncident i JOIN kasadmin.SDStage s ON s.id = i.sdStageFK AND s.id = i.currentStageFK WHERE i.id = @id", "@id", id));
            Assert.Equal("Open", Db.Scalar<string>("SELECT s.codeRef FROM kasadmin.SDIncident i JOIN kasadmin.SDStatus s ON s.id = i.sdStatusFK WHERE i.id = @id", "@id", id));
            // With a four-hour goal, the due date must come after the creation time.
            Assert.True(Ticket<DateTime>(number, "expectedDueDate") > Ticket<DateTime>(number, "creationDateTime"));
            Assert.Equal(0.5m, Db.Scalar<decimal>("SELECT h.sdHoursWorked FROM kasadmin.SDIncidentActivityHours h JOIN kasadmin.SDIncidentActivity a ON a.id = h.sdIncidentActivityFK WHERE a.sdIncidentFK = @id AND a.sdNote = 'Called back'", "@id", id));
            // Exactly one note from the New stage's entry procedure, with the summary filled in.
            Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncidentActivity WHERE sdIncidentFK = @id AND sdNote = 'Received: Printer jams'", "@id", id));
            // Creation also writes exactly one change note whose text starts with "Ticket
            // changed:".
            Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncidentActivity WHERE sdIncidentFK = @id AND sdNote LIKE 'Ticket changed:%'", "@id", id));
            // The desk's custom field maps to a named value column; that name is then used as a
            // bracketed column in CustomFieldsValues.
            string slot = Db.Scalar<string>("SELECT cfvRef FROM JALDETRO.CustomFields WHERE deskID = @d", "@d", desk);
            Assert.Equal("Floor 2", Db.Scalar<string>("SELECT [" + slot + "] FROM JALDETRO.CustomFieldsValues WHERE entityId = @id", "@id", id));
            // Only checks that the stored file name contains "jam", not that it equals the name
            // sent.
            Assert.Contains("jam", Db.Scalar<string>("SELECT fileName FROM kasadmin.SDIncidentActivityAttach WHERE sdIncidentFK = @id", "@id", id));
            // User 1 is the id the change test expects for "admin"; the new ticket is marked read
            // for that user.
            Assert.Equal("Y", Db.Scalar<string>("SELECT readFlag FROM kasadmin.SDIncidentRead WHERE sdIncidentFK = @id AND partnerUserFK = 1", "@id", id));
        }

        [Fact]
        public void TicketNumbersFollowTheDesksSequenceAndAMissingSummaryIsRefused()
        {
            string name = "Sq" + Db.NewId() % 100000000;
            Desk(name);
            // Two creates in a row take consecutive sequence values: 000001, then 000002.
            Assert.Equal(name + "-000001", Create(name, "First"));
            Assert.Equal(name + "-000002", Create(name, "Second"));

            string output;
            // This request has no Summary and no Status; it is refused with exit code 1, and the
            // output names the missing field.
            Assert.Equal(1, Api("rCreateIncident", "<Incident xmlns=\"" + Ns + "\"><ServiceDeskName>" + name + "</ServiceDeskName></Incident>", out output));
            Assert.Contains("Summary", output);
            // The count stays at 2, so the refused request wrote no ticket row for this desk.
            Assert.Equal(2, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncident i JOIN kasadmin.orgServDeskDefn d ON d.id = i.orgServDeskDefnFK WHERE d.ref = @ref", "@ref", name));
        }

        [Fact]
        public void ThePolicyOfTheTicketsOrganizationBeatsTheDesksAndTheDueDateFallsInItsHours()
        {
            string name = "Po" + Db.NewId() % 100000000;
            decimal desk = Desk(name);
            // org is the kasadmin.org row and organization is the row pointing to it through
            // orgFK; the policy association refers to the organization id.
            decimal org = Db.NewId(), organization = Db.NewId(), policy = Db.NewId(), hours = Db.NewId();
            Db.Exec("INSERT INTO kasadmin.org (id, ref, partitionId, orgName) VALUES (@id, @ref, 1, @ref)", "@id", org, "@ref", name + "Org");
            Db.Exec("INSERT INTO kasadmin.organization (id, ref, partitionId, orgFK) VALUES (@id, @ref, 1, @org)", "@id", organization, "@ref", name + "Org", "@org", org);
            Db.Exec("INSERT INTO kasadmin.SDPolicy (id, ref, partitionId, SDHoursFK, orgServDeskDefnFK) VALUES (@id, @ref, 1, @hours, @desk)", "@id", policy, "@ref", name + " Gold", "@hours", hours, "@desk", desk);
            // 36000 and 39600 are 10 × 3600 and 11 × 3600, a one-hour window from 10:00 to 11:00;
            // the test's comment and assertions treat days covered '2' as weekends.
            Db.Exec("INSERT INTO kasadmin.SDHoursDtl (id, ref, partitionId, SDHoursFK, SDDaysCovered, SDBegHour, SDEndHour) VALUES (@id, 'Gold', 1, @hours, '2', 36000, 39600)", "@id", Db.NewId(), "@hours", hours);
            // Binds the Gold policy to this organization on this desk; tickets without the
            // organization keep the desk default.
            Db.Exec("INSERT INTO kasadmin.SDPolicyAssoc (id, ref, partitionId, orgServDeskDefnFK, sdPolicyFK, organizationFK) VALUES (@id, @ref, 1, @desk, @policy, @org)",
                "@id", Db.NewId(), "@ref", name + " Gold", "@desk", desk, "@policy", policy, "@org", organization);

            // Only the gold ticket names the organization, by its ref (the desk name plus "Org").
            string plain = Create(name, "No organization"), gold = Create(name, "Gold customer", "<Organization>" + name + "Org</Organization>");

            Assert.Equal(policy, Ticket<decimal>(gold, "policyRuleFK"));
            // The plain ticket falls back to the desk's default policy, not the Gold one.
            Assert.NotEqual(policy, Ticket<decimal>(plain, "policyRuleFK"));
            // The desk's 4 hours in Monday to Friday 08:00-17:00; the gold policy covers weekends 10:00-11:00 only.
            DateTime weekday = Ticket<DateTime>(plain, "expectedDueDate"), weekend = Ticket<DateTime>(gold, "expectedDueDate");
            // InRange is inclusive, so a due date at exactly 08:00 or 17:00 still passes.
            Assert.InRange(weekday.TimeOfDay, TimeSpan.FromHours(8), TimeSpan.FromHours(17));
            Assert.NotEqual(DayOfWeek.Saturday, weekday.DayOfWeek);
            Assert.NotEqual(DayOfWeek.Sunday, weekday.DayOfWeek);
            // The failure message shows the due date in round-trip format, to show which day it
            // fell on.
            Assert.True(weekend.DayOfWeek == DayOfWeek.Saturday || weekend.DayOfWeek == DayOfWeek.Sunday, weekend.ToString("o"));
            Assert.InRange(weekend.TimeOfDay, TimeSpan.FromHours(10), TimeSpan.FromHours(11));
        }

        [Fact]
        public void AMachineGroupGivenByGuidMustBelongToTheTicketsOrganizationAndAContactToItsPartition()
        {
            string name = "Mg" + Db.NewId() % 100000000;
            Desk(name);
            // No kasadmin.org row is written for org here; the value only links the organization
            // row and the own machine group through orgFK.
            decimal org = Db.NewId(), own = Db.NewId(), foreign = Db.NewId();
            Db.Exec("INSERT INTO kasadmin.organization (id, ref, partitionId, orgFK) VALUES (@id, @ref, 1, @org)", "@id", Db.NewId(), "@ref", name + "Org", "@org", org);
            // The foreign group gets a fresh, unrelated orgFK, so it belongs to no organization
            // the ticket can name.
            Db.Exec("INSERT INTO dbo.machGroup (machGroupGuid, groupName, orgFK, partitionId) VALUES (@own, @ownName, @org, 1), (@foreign, @foreignName, @other, 1)",
                "@own", own, "@ownName", name + "desks", "@org", org, "@foreign", foreign, "@foreignName", name + "lab", "@other", Db.NewId());
            // {0} takes the group guid; the MachineGroup name is always the own group's name, so
            // the two requests differ only in the guid.
            string request = "<Incident xmlns=\"" + Ns + "\"><ServiceDeskName>" + name + "</ServiceDeskName><Summary>Group</Summary><Status>Open</Status>" +
                             "<Organization>" + name + "Org</Organization><MachineGroup>" + name + "desks</MachineGroup><MachineGroupGuid>{0}</MachineGroupGuid></Incident>";
            string output;

            Assert.Equal(0, Api("rCreateIncident", string.Format(request, own), out output));
            // The foreign group's guid makes the create fail, whatever the group name says.
            Assert.NotEqual(0, Api("rCreateIncident", string.Format(request, foreign), out output));
            Assert.Contains("The machine does not belong to the organization.", output);

            // A contact given without an organization is one of the partition's own staff, and gives the ticket his organization.
            decimal ours = Db.NewId(), theirs = Db.NewId();
            // ours is staff of org in partition 1; theirs sits in a new partition with no
            // organization.
            Db.Exec("INSERT INTO kasadmin.orgStaff (id, ref, partitionId, orgFK) VALUES (@ours, @oursRef, 1, @org), (@theirs, @theirsRef, @p, NULL)",
                "@ours", ours, "@oursRef", "c" + ours, "@org", org, "@theirs", theirs, "@theirsRef", "c" + theirs, "@p", Jobs.NewPartition());
            // No Organization element here, so the ticket's organization must come from the
            // contact, which is named as "c" plus its id.
            request = "<Incident xmlns=\"" + Ns + "\"><ServiceDeskName>" + name + "</ServiceDeskName><Summary>Contact</Summary><Status>Open</Status><OrganizationStaff>c{0}</OrganizationStaff></Incident>";
            Assert.Equal(0, Api("rCreateIncident", string.Format(request, ours), out output));
            // The ticket's organizationFK leads to the organization whose orgFK matches the
            // contact's org, ref name + "Org".
            Assert.Equal(name + "Org", Db.Scalar<string>("SELECT o.ref FROM kasadmin.SDIncident i JOIN kasadmin.organization o ON o.id = i.organizationFK WHERE i.orgStaffFK = @ours", "@ours", ours));
            // A contact from another partition is refused with the contact message.
            Assert.NotEqual(0, Api("rCreateIncident", string.Format(request, theirs), out output));
            Assert.Contains("The contact is not valid for the organization.", output);
        }

        [Fact]
        public void ChangeTicketSetsStatusAssigneeAndNoteAndAClosedTicketIsRefused()
        {
            string name = "Ch" + Db.NewId() % 100000000;
            Desk(name);
            // Created with a Location value, so a later change that carries no custom fields can
            // be checked against it.
            string number = Create(name, "Screen flickers", "<CustomFields><Field fieldName=\"Location\">Floor 2</Field></CustomFields>");
            // {0} is the status and {1} the note text; every change assigns the ticket to the user
            // "admin".
            string change = "<Incident xmlns=\"" + Ns + "\"><ServiceDeskName>" + name + "</ServiceDeskName><IncidentNumber>" + number + "</IncidentNumber>" +
                            "<Summary>Screen flickers</Summary><Status>{0}</Status><AssigneeType>User</AssigneeType><Assignee>admin</Assignee>" +
                            "<Notes><Note><Text>{1}</Text></Note></Notes></Incident>";

            // The two-argument Api asserts exit code 0.
            Api("rUpdateIncident", string.Format(change, "Waiting", "Cable ordered"));

            decimal id = Ticket<decimal>(number, "id");
            Assert.Equal("Waiting", Db.Scalar<string>("SELECT s.codeRef FROM kasadmin.SDIncident i JOIN kasadmin.SDStatus s ON s.id = i.sdStatusFK WHERE i.id = @id", "@id", id));
            // The user "admin" is stored as partner user 1.
            Assert.Equal(1m, Ticket<decimal>(number, "assigneePartnerUserFK"));
            Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncidentActivity WHERE sdIncidentFK = @id AND sdNote = 'Cable ordered'", "@id", id));
            // The ticket's sdIncidentActivityFK points at the activity for this change, whose note
            // records the move from 'Open' to 'Waiting'.
            Assert.Contains("'Open' to 'Waiting'", Db.Scalar<string>("SELECT sdNote FROM kasadmin.SDIncidentActivity WHERE id = @a", "@a", Ticket<decimal>(number, "sdIncidentActivityFK")));
            // Waiting is not a closing status, so the ticket stays open.
            Assert.Equal("N", Ticket<string>(number, "incidentClosedFlag"));
            // The change carried no custom fields: the ticket keeps its own.
            Assert.Contains("Floor 2", Ticket<string>(number, "customFields"));

            // A closing status closes the ticket; then the ticket can no longer be changed.
            Api("rUpdateIncident", string.Format(change, "Closed", "Replaced the cable"));
            // Setting the status Closed sets the closed flag.
            Assert.Equal("Y", Ticket<string>(number, "incidentClosedFlag"));
            // A closing time is written; the default DateTime would mean the column was never set.
            Assert.NotEqual(default(DateTime), Ticket<DateTime>(number, "closedDateTime"));
            string output;
            // Changing a closed ticket returns exit code 1, and nothing from that request is
            // applied.
            Assert.Equal(1, Api("rUpdateIncident", string.Format(change, "Open", "Again"), out output));
            Assert.Contains("closed ticket", output);
            // The refused change's note was not written.
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncidentActivity WHERE sdIncidentFK = @id AND sdNote = 'Again'", "@id", id));
        }

        [Fact]
        public void MovingATicketToTheEndStageClosesIt()
        {
            string name = "St" + Db.NewId() % 100000000;
            Desk(name);
            string number = Create(name, "Done soon");
            // This change names only a stage, not a status.
            Api("rUpdateIncident", "<Incident xmlns=\"" + Ns + "\"><ServiceDeskName>" + name + "</ServiceDeskName><IncidentNumber>" + number +
                                   "</IncidentNumber><Summary>Done soon</Summary><Stage>Closed</Stage></Incident>");

            // Entering the End stage closes the ticket even though its status was never changed.
            Assert.Equal("Y", Ticket<string>(number, "incidentClosedFlag"));
            // Both stage columns move to the new stage together.
            Assert.Equal(Ticket<decimal>(number, "sdStageFK"), Ticket<decimal>(number, "currentStageFK"));
            // previousStageFK keeps the stage the ticket left, New.
            Assert.Equal("New", Db.Scalar<string>("SELECT s.codeRef FROM kasadmin.SDIncident i JOIN kasadmin.SDStage s ON s.id = i.previousStageFK WHERE i.ref = @ref", "@ref", number));
        }

        [Fact]
        public void GetTicketByNumberAndByIdWithItsNotesAndTheDeskDefinition()
        {
            string name = "Ge" + Db.NewId() % 100000000;
            Desk(name);
            string number = Create(name, "Mouse broken", "<Notes><Note><Text>Sent a new one</Text></Note></Notes>");
            decimal id = Ticket<decimal>(number, "id");

            // A lookup by number with IncludeDefinition true also returns the desk definition
            // element.
            string byNumber = Api("rGetIncident", "<IncidentRequest xmlns=\"" + Ns + "\"><IncidentNumber>" + number + "</IncidentNumber><IncludeDefinition>true</IncludeDefinition></IncidentRequest>");
            Assert.Contains("<Summary>Mouse broken</Summary>", byNumber);
            Assert.Contains("<Status>Open</Status>", byNumber);
            Assert.Contains("<Text>Sent a new one</Text>", byNumber);
            Assert.Contains("<ServiceDeskDefinition id=", byNumber);

            // A lookup by the numeric id gives the same ticket; with IncludeDefinition false the
            // definition element is left out.
            string byId = Api("rGetIncident", "<IncidentRequest xmlns=\"" + Ns + "\"><IncidentId>" + id + "</IncidentId><IncludeDefinition>false</IncludeDefinition></IncidentRequest>");
            Assert.Contains("<IncidentNumber>" + number + "</IncidentNumber>", byId);
            Assert.DoesNotContain("<ServiceDeskDefinition", byId);
        }

        [Fact]
        public void GetTicketWithAttachmentsKeepsTheTextBeforeALinkItCannotFetchAndAMissingTicketGivesNone()
        {
            string name = "Ga" + Db.NewId() % 100000000;
            Desk(name);
            // The description holds escaped markup with two links: a relative page and a mail
            // link.
            string number = Create(name, "Read this", "<Description>See &lt;a href=\"help.htm\"&gt;help&lt;/a&gt; or &lt;a href=\"mailto:help@desk.local\"&gt;mail&lt;/a&gt;.</Description>");
            string request = "<IncidentRequest xmlns=\"" + Ns + "\"><IncidentNumber>{0}</IncidentNumber><IncludeAttachments>true</IncludeAttachments></IncidentRequest>";

            // The reply keeps the description text up to and including the first link's text,
            // still escaped.
            Assert.Contains("See &lt;a href=\"help.htm\"&gt;help", Api("rGetIncident", string.Format(request, number)));
            // An unknown number still exits with 0, since the two-argument Api asserts that, but
            // the reply carries no ticket fields.
            Assert.DoesNotContain("<Summary>", Api("rGetIncident", string.Format(request, name + "-999")));
        }

        [Fact]
        public void DeleteTicketAfterReversingItsTimeEntriesAndThenItsFolder()
        {
            string name = "De" + Db.NewId() % 100000000;
            Desk(name);
            // One billable note of 1.5 hours, whose reversal is checked below, and one attachment,
            // which gives the ticket a file folder.
            string number = Create(name, "Old ticket", "<Notes><Note><Text>Worked on it</Text><Billable>true</Billable><HoursWorked>1.5</HoursWorked></Note></Notes>" +
                                                       "<Attachments><Attachment><Name>a.txt</Name><FileName>a.txt</FileName><Content>YQo=</Content></Attachment></Attachments>");
            // Routes ServiceDeskTime events of category kTimeTracking from the time-entry deletion
            // endpoint to TimeTrackingRecorder; the row is written before the call so the event
            // reaches the recorder.
            Db.Exec("INSERT INTO hermes.routing (id, sourceEndpoint, targetEndpoint, eventCategory, eventType) VALUES (@id, 'ServiceDeskApi.Pridavex.ServiceDesk.Core.DeleteTimeTrackingEntries', " +
                    "'Tests.ServiceDesk.Tests.TimeTrackingRecorder', 'kTimeTracking', 'ServiceDeskTime')", "@id", Db.NewId());
            // One command, listing ticket numbers, serves both the time-entry reversal and the
            // folder removal.
            string command = "<IncidentDeleteCmnd><Incidents><string>" + number + "</string></Incidents><sessionId>0</sessionId><userId>admin</userId><partitionId>1</partitionId></IncidentDeleteCmnd>";
            TimeTrackingRecorder.Received.Clear();

            decimal id = Ticket<decimal>(number, "id");
            // A self-link (both sides are the same ticket), so the final count can show the
            // ticket's links were removed.
            Db.Exec("INSERT INTO kasadmin.SDIncidentAssoc (id, ref, partitionId, sdIncident1FK, sdIncident2FK) VALUES (@id, 'link', 1, @a, @a)", "@id", Db.NewId(), "@a", id);

            // Time entries are reversed first, while the ticket and its notes still exist; then
            // the ticket is deleted; then its folder is removed.
            Api("DeleteTimeTrackingEntries", command);
            Api("rDeleteIncident", "<Incident xmlns=\"" + Ns + "\"><ServiceDeskName>" + name + "</ServiceDeskName><IncidentNumber>" + number + "</IncidentNumber><Summary>Old ticket</Summary></Incident>");
            // The path is the managed files root, VSATicketFiles, the desk prefix, then the number
            // split into three-digit parts: 000001 gives "000" and "001".
            string folder = Path.Combine(Util.GetPathWebManagedFiles(), "VSATicketFiles", name + "-", "000", "001");
            // The folder still exists after the ticket is deleted; only the folder job removes it.
            Assert.True(Directory.Exists(folder), folder);
            Api("HandleIncidentDeleteFolder", command);

            // Exactly one time event reached the recorder.
            Assert.Single(TimeTrackingRecorder.Received);
            // The 1.5 hours worked become 1.5 × 60 = 90 minutes, sent negative as a reversal.
            Assert.Contains("<durationInMinutes>-90", TimeTrackingRecorder.Received[0]);
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncident WHERE ref = @ref", "@ref", number));
            // Deleting the ticket writes one admin log entry naming its number.
            Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM dbo.adminLog WHERE description = @d", "@d", "Deleted ticket " + number));
            // One query adds up the ticket's activities, read flags and links; the total must be
            // 0.
            Assert.Equal(0, Db.Scalar<int>("SELECT (SELECT COUNT(*) FROM kasadmin.SDIncidentActivity WHERE sdIncidentFK = @id) + (SELECT COUNT(*) FROM kasadmin.SDIncidentRead WHERE sdIncidentFK = @id) + " +
                "(SELECT COUNT(*) FROM kasadmin.SDIncidentAssoc WHERE sdIncident1FK = @id)", "@id", id));
            Assert.False(Directory.Exists(folder));
        }
    }
}

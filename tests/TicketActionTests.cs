// The ticket actions beyond create, change, get and delete: split, set status (the lock rule), close an
// email ticket (007 through 004), time entries (the listener, the resend dialog and RecreateTimeEntries), the
// delayed rules, and 004's transactions on the templates the ticket screens fill (mark read/unread, stop
// notifications, change several, merge, delete).
using System;
using System.Data;
using System.Threading;
using Hermes;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using Xunit;

namespace ServiceDesk.Tests
{
    /// <summary>A screen's side of a transaction: the rows of the template's table and the fields of its data.</summary>
    public class ScreenTransaction : GenericPluginBase
    {
        /// <summary>
        /// The rows handed back for every template fill. One instance serves one table, so each
        /// transaction in the tests builds a new ScreenTransaction.
        /// </summary>
        private readonly DataTable rows;

        public ScreenTransaction(DataTable rows) { this.rows = rows; }

        /// <summary>
        /// Ignores the data instance, the template name and the action; whatever template is filled
        /// gets these same rows.
        /// </summary>
        public override DataTable FillTemplateDataTable(object dataInstance, string templateName, TemplateAction action) { return rows; }

        public override object GetFieldValue(object data, string fieldName)
        {
            var fields = data as System.Collections.Generic.IDictionary<string, object>;
            object value;
            // Dictionary data answers from its keys, and a missing key gives null rather than
            // falling through to the base class. Any other data object goes to GenericPluginBase.
            // The merge test passes the dialog's fields this way.
            return fields != null ? (fields.TryGetValue(fieldName, out value) ? value : null) : base.GetFieldValue(data, fieldName);
        }

        /// <summary>
        /// Columns added by name only are string columns, and each row array must follow the column
        /// order. For example, Table(mark, {first, "Y"}) gives IncidentNumber = first and
        /// MarkUnread = "Y".
        /// </summary>
        public static DataTable Table(string[] columns, params object[][] rows)
        {
            var table = new DataTable("Tickets");
            foreach (string column in columns)
                table.Columns.Add(column);
            foreach (object[] row in rows)
                table.Rows.Add(row);
            return table;
        }
    }

    public class TicketActionTests
    {
        /// <summary>
        /// Namespace of the service desk requests built here. rCloseTicket uses a different
        /// internal namespace, written out in place.
        /// </summary>
        private const string Ns = "http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd";

        private static T Ticket<T>(string number, string column)
        {
            // The column name is pasted into the SQL while the ticket number is a parameter, so
            // callers pass literal column names only. Only partition 1 is read, so the partition 2
            // copy made in the time test never answers here.
            return Db.Scalar<T>("SELECT " + column + " FROM kasadmin.SDIncident WHERE ref = @ref AND partitionId = 1", "@ref", number);
        }

        private static int Notes(string number, string text)
        {
            // text is a LIKE pattern. Callers wrap it in % to find it inside a longer note;
            // without % the whole note must match, as with "Received: Two printers jam".
            return Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncidentActivity a JOIN kasadmin.SDIncident i ON i.id = a.sdIncidentFK WHERE i.ref = @ref AND a.sdNote LIKE @text",
                "@ref", number, "@text", text);
        }

        private static string Status(string number, string status)
        {
            // The number and status are concatenated into the XML as given, without escaping.
            return "<SetTicketStatusRequest xmlns=\"" + Ns + "\"><IncidentNumber>" + number + "</IncidentNumber><TicketStatus>" + status + "</TicketStatus></SetTicketStatusRequest>";
        }

        /// <summary>Sends the request to the service API under another admin's header; returns the error, null when none.</summary>
        private static string ApiAs(int adminId, string userName, string className, string xml)
        {
            // Starts from the configured header and changes only the admin id and user name, so
            // every other header value stays as in the settings.
            hermesHeader header = hermesHeader.FromSettings();
            header.AdminID = adminId;
            header.UserName = userName;
            hermes reply = MessageBus.Send(MessageBus.Create(header, xml, "ServiceDeskApi", "Pridavex.ServiceDesk.Core", className));
            errors errors = reply.MTTransaction.Response.errors;
            // Only the system error's message counts. A reply with no errors element, or with
            // errors but no SysError, gives null, which the lock test treats as success.
            return errors == null || errors.SysError == null ? null : errors.SysError.Message;
        }

        [Fact]
        public void SplitMovesTheNoteAndTheLaterOnesToANewTicketAndUnlocksTheSource()
        {
            // The modulo keeps the desk name to the prefix plus at most eight digits. The
            // two-letter prefix differs per test, so desks of different tests don't share names.
            string name = "Sp" + Db.NewId() % 100000000;
            TicketJobTests.Desk(name);
            string number = TicketJobTests.Create(name, "Two printers jam");
            // Waits over a second before the second note is added, so its time differs from the
            // received note's. Splitting at the second note then leaves the first one on the
            // source, as checked at the end.
            Thread.Sleep(1100);
            TicketJobTests.Api("rUpdateIncident", "<Incident xmlns=\"" + Ns + "\"><ServiceDeskName>" + name + "</ServiceDeskName><IncidentNumber>" + number +
                                                  "</IncidentNumber><Summary>Two printers jam</Summary><Notes><Note><Text>The second printer is on floor 3</Text></Note></Notes></Incident>");
            decimal note = Db.Scalar<decimal>("SELECT id FROM kasadmin.SDIncidentActivity WHERE sdNote = 'The second printer is on floor 3' AND sdIncidentFK = @id", "@id", Ticket<decimal>(number, "id"));
            TicketJobTests.Api("rSetTicketStatus", Status(number, "Open"));
            // Opening under the default header locks the ticket to partner user 1. The split must
            // clear this lock, which the last assert checks.
            Assert.Equal(1m, Ticket<decimal>(number, "lockPartnerUserFK"));

            TicketJobTests.Api("rSplitIncident", "<SplitIncidentRequest xmlns=\"" + Ns + "\"><IncidentNumber>" + number + "</IncidentNumber><NoteID>" + note + "</NoteID></SplitIncidentRequest>");

            // The created ticket took the desk's first number, so the split ticket gets the next
            // one, -000002.
            string split = name + "-000002";
            Assert.Equal("Two printers jam", Ticket<string>(split, "sdSummary"));
            // The note row itself moved: its ticket is now the split one, not the source.
            Assert.Equal(split, Db.Scalar<string>("SELECT i.ref FROM kasadmin.SDIncidentActivity a JOIN kasadmin.SDIncident i ON i.id = a.sdIncidentFK WHERE a.id = @a", "@a", note));
            Assert.Equal(1, Notes(split, "%Split from ticket " + number + "%"));
            Assert.Equal(1, Notes(number, "%Split into ticket " + split + "%"));
            Assert.Equal(1, Notes(number, "Received: Two printers jam"));
            // A lock value of 0 means no user holds the ticket after the split.
            Assert.Equal(0m, Ticket<decimal>(number, "lockPartnerUserFK"));
        }

        [Fact]
        public void OpeningATicketLocksItAndAnotherAdminIsRefusedUntilItIsUnlocked()
        {
            string name = "Lk" + Db.NewId() % 100000000;
            TicketJobTests.Desk(name);
            string number = TicketJobTests.Create(name, "Locked ticket");
            // Gives an admin id from 100000 to 199999. For example, a NewId ending in 12345 gives
            // 112345.
            int other = (int)(100000 + Db.NewId() % 100000);
            decimal otherUser = Db.NewId();
            // The other admin needs a partnerUser row in partition 1. That row's id is what the
            // lock records once that admin opens the ticket.
            Db.Exec("INSERT INTO dbo.partnerUser (id, ref, partitionId, adminId) VALUES (@id, @ref, 1, @admin)", "@id", otherUser, "@ref", "tech" + other, "@admin", other);

            TicketJobTests.Api("rSetTicketStatus", Status(number, "Open"));
            // The ticket is already locked by partner user 1, so the same Open request from the
            // other admin comes back with an error message.
            string refused = ApiAs(other, "tech" + other, "rSetTicketStatus", Status(number, "Open"));

            Assert.Contains("is being edited by admin since", refused);
            Assert.Equal(1m, Ticket<decimal>(number, "lockPartnerUserFK"));
            // Sent by the lock holder, "Unlock" frees the ticket, so the other admin's next Open
            // succeeds and takes the lock.
            TicketJobTests.Api("rSetTicketStatus", Status(number, "Unlock"));
            Assert.Null(ApiAs(other, "tech" + other, "rSetTicketStatus", Status(number, "Open")));
            Assert.Equal(otherUser, Ticket<decimal>(number, "lockPartnerUserFK"));
        }

        [Fact]
        public void AnEmailTicketIsClosedWithItsNoteFromItsTicketRequest()
        {
            string name = "Cl" + Db.NewId() % 100000000;
            TicketJobTests.Desk(name);
            string number = TicketJobTests.Create(name, "Mailed in");
            decimal request = Db.NewId();
            // rCloseTicket is addressed by a ticket request id, not by the ticket number. This row
            // links that request id to the ticket; the 18010 is stored as given.
            Db.Exec("INSERT INTO dbo.ticRequestTicket (id, ticRequestFK, ticId, partitionId, funcListId) VALUES (@id, @request, @ref, 1, 18010)", "@id", Db.NewId(), "@request", request, "@ref", number);

            TicketJobTests.Api("rCloseTicket", "<CloseTicketRequest xmlns=\"http://www.pridavex.com/vsa/2009/05/ServiceDesk/Internal\"><TicketRequestID>" + request +
                                               "</TicketRequestID><CloseNote>Solved by mail</CloseNote><AdminID>1</AdminID></CloseTicketRequest>");

            Assert.Equal("Y", Ticket<string>(number, "incidentClosedFlag"));
            Assert.Equal(1, Notes(number, "Solved by mail"));
        }

        [Fact]
        public void TheTimeListenerAddsAnHoursNoteAndTheResendDialogResendsItsTimeEntry()
        {
            string name = "Tm" + Db.NewId() % 100000000;
            TicketJobTests.Desk(name);
            string number = TicketJobTests.Create(name, "Timed work");
            decimal id = Ticket<decimal>(number, "id");
            // The listener is fed 45 minutes, which is stored as hours: 45 / 60 = 0.75.
            TicketJobTests.Api("TimeEventListener", "<TimeEvent><source>UI</source><startDate>" + DateTime.Now.ToString("s") + "</startDate><durationInMinutes>45</durationInMinutes>" +
                                                    "<Note>Replaced the tray</Note><billable>true</billable><incidentId>" + id + "</incidentId></TimeEvent>");
            Assert.Equal(0.75m, Db.Scalar<decimal>("SELECT h.sdHoursWorked FROM kasadmin.SDIncidentActivityHours h JOIN kasadmin.SDIncidentActivity a ON a.id = h.sdIncidentActivityFK " +
                                                   "WHERE a.sdIncidentFK = @id AND a.sdNote = 'Replaced the tray'", "@id", id));

            // Routes the time events sent from the RecreateTimeEntries endpoint to the recorder,
            // so the test can read the messages it receives.
            Db.Exec("INSERT INTO hermes.routing (id, sourceEndpoint, targetEndpoint, eventCategory, eventType) VALUES (@id, 'MaintServDesk.Pridavex.ServiceDesk.Core.RecreateTimeEntries', " +
                    "'Tests.ServiceDesk.Tests.TimeTrackingRecorder', 'kTimeTracking', 'ServiceDeskTime')", "@id", Db.NewId());
            // Cleared before each send, so only this send's messages are checked.
            TimeTrackingRecorder.Received.Clear();
            // Runs the resend dialog as its screen would, with a since-date of yesterday, so the
            // entry made just above is inside the range.
            InteractionResponse response = Pridavex.AppFoundation.Presentation.InteractionHost.Run(InteractionRequest.Read(Screens.Request(
                "controller=\"ResendTimeEntriesDialogScreen\" commandType=\"KS_ACMD_START\" eventName=\"ResendTimeEntriesController\"",
                Screens.Record("DateTimeSinceWhenField", DateTime.Now.Date.AddDays(-1).ToString("yyyy-MM-dd")))));

            Assert.Empty(response.SystemErrors);
            Assert.Contains(TimeTrackingRecorder.Received, e => e.Contains("<incidentId>" + id + "</incidentId>") && e.Contains("<durationInMinutes>45"));

            // By the ticket's number: a ticket of that number in another partition is not resent with it.
            decimal other = Db.NewId(), note = Db.NewId();
            // Copies the ticket into partition 2 with the same number and desk, then gives the
            // copy a note and one hour of work. This way a resend by ticket number has a second
            // candidate to wrongly include.
            Db.Exec("INSERT INTO kasadmin.SDIncident (id, ref, partitionId, orgServDeskDefnFK) SELECT @other, ref, 2, orgServDeskDefnFK FROM kasadmin.SDIncident WHERE id = @id", "@other", other, "@id", id);
            Db.Exec("INSERT INTO kasadmin.SDIncidentActivity (id, partitionId, sdIncidentFK, sdNote, billable, incidentEditDateTime) VALUES (@note, 2, @other, 'Other partition', 'Y', GETDATE())", "@note", note, "@other", other);
            Db.Exec("INSERT INTO kasadmin.SDIncidentActivityHours (id, partitionId, sdIncidentActivityFK, sdHoursWorked) VALUES (@id, 2, @note, 1)", "@id", Db.NewId(), "@note", note);
            TimeTrackingRecorder.Received.Clear();
            // Selects tickets by number through the "IncidentRef:" argument.
            Host.Program.Send("MaintServDesk", "Pridavex.ServiceDesk.Core", "RecreateTimeEntries", "IncidentRef:" + number);
            Assert.Contains(TimeTrackingRecorder.Received, e => e.Contains("<incidentId>" + id + "</incidentId>"));
            Assert.DoesNotContain(TimeTrackingRecorder.Received, e => e.Contains("<incidentId>" + other + "</incidentId>"));
        }

        [Fact]
        public void ATicketAProcedureCreatesIsCompletedByTheDelayedRules()
        {
            string name = "Dl" + Db.NewId() % 100000000;
            TicketJobTests.Desk(name);
            // Replaces the desk's "New" procedure. A ticket whose summary does not begin with
            // "Follow-up" creates a follow-up ticket. The follow-up's own summary does begin with
            // it, so it creates no further ticket; the MAX(ref) check at the end confirms this.
            Db.Exec("UPDATE kasadmin.KProc SET procBody = @body WHERE ref = @ref", "@ref", name + " New", "@body",
                "<Block><If><Condition name=\"TestIncidentProperty\"><Parameter name=\"PropertyName\" value=\"Summary\" /><Parameter name=\"Condition\" value=\"BeginsWith\" />" +
                "<Parameter name=\"Value\" value=\"Follow-up\" /></Condition><Else><Statement name=\"CreateTicket\"><Parameter name=\"ServiceDeskName\" value=\"" + name + "\" />" +
                "<Parameter name=\"Summary\" value=\"Follow-up: [$Summary$]\" /></Statement></Else></If></Block>");

            TicketJobTests.Create(name, "Install the printer");
            string followUp = name + "-000002";
            Assert.Equal("Follow-up: Install the printer", Ticket<string>(followUp, "sdSummary"));
            // Right after the procedure creates it, the follow-up has no stage (0). The rules that
            // give it a stage run only in the events run below.
            Assert.Equal(0m, Ticket<decimal>(followUp, "currentStageFK"));

            // After this run the follow-up has the New stage, a policy and a due date in the
            // future.
            Jobs.Events();

            Assert.Equal("New", Db.Scalar<string>("SELECT s.codeRef FROM kasadmin.SDIncident i JOIN kasadmin.SDStage s ON s.id = i.currentStageFK WHERE i.ref = @ref", "@ref", followUp));
            Assert.NotEqual(0m, Ticket<decimal>(followUp, "policyRuleFK"));
            Assert.True(Ticket<DateTime>(followUp, "expectedDueDate") > DateTime.Now);
            // MAX works on the text refs because the numbers are zero-padded to the same width.
            // "-000002" sorts above "-000001", and a third ticket would show as "-000003".
            Assert.Equal(name + "-000002", Db.Scalar<string>("SELECT MAX(ref) FROM kasadmin.SDIncident WHERE ref LIKE @p", "@p", name + "-%"));
        }

        [Fact]
        public void TheScreensMarkReadAndUnreadStopNotificationsAndChangeSeveralTicketsThroughTheirTemplates()
        {
            string name = "Sc" + Db.NewId() % 100000000;
            TicketJobTests.Desk(name);
            string first = TicketJobTests.Create(name, "First"), second = TicketJobTests.Create(name, "Second");
            // A queued email, sendStatus 0, tagged with the first ticket's number. The
            // stop-notification transaction later sets it to 2.
            Db.Exec("INSERT INTO dbo.Email (id, partitionId, uniqueTag, sendStatus, created, toAddress, subject, body) VALUES (@id, 1, @tag, 0, GETDATE(), 'a@example.com', 's', 'b')",
                "@id", Db.NewId(), "@tag", first);
            // Reads partner user 1's read flag for a ticket number.
            Func<string, string> readFlag = number => Db.Scalar<string>("SELECT r.readFlag FROM kasadmin.SDIncidentRead r JOIN kasadmin.SDIncident i ON i.id = r.sdIncidentFK " +
                                                                        "WHERE i.ref = @ref AND r.partnerUserFK = 1", "@ref", number);
            string[] mark = { "IncidentNumber", "MarkUnread" };

            // MarkUnread "Y" on both rows sets each read flag to "N". The next transaction sends
            // "N" for the first ticket only, which sets its flag back to "Y".
            new ScreenTransaction(ScreenTransaction.Table(mark, new object[] { first, "Y" }, new object[] { second, "Y" })).CreateTransaction(@"ServiceDesk\tMrkIncident.xml");
            Assert.Equal("N", readFlag(first));
            Assert.Equal("N", readFlag(second));
            new ScreenTransaction(ScreenTransaction.Table(mark, new object[] { first, "N" })).CreateTransaction(@"ServiceDesk\tMrkIncident.xml");
            Assert.Equal("Y", readFlag(first));

            new ScreenTransaction(ScreenTransaction.Table(new[] { "IncidentNumber", "StopNotification" }, new object[] { first, "Y" })).CreateTransaction(@"ServiceDesk\tStopNotify.xml");
            Assert.Equal(2, Db.Scalar<int>("SELECT sendStatus FROM dbo.Email WHERE uniqueTag = @tag", "@tag", first));
            Assert.Equal(1, Notes(first, "Pending notifications of this ticket were cancelled."));

            // IncidentStatus is written as "<desk>||<status code>". Each ticket moves from Open to
            // Waiting and gets both the given note and a note naming the status change.
            new ScreenTransaction(ScreenTransaction.Table(new[] { "IncidentNumber", "IncidentStatus", "NoteText", "NoteUser" },
                new object[] { first, name + "||Waiting", "Waiting for parts", "admin" }, new object[] { second, name + "||Waiting", "Waiting for parts", "admin" }))
                .CreateTransaction(@"ServiceDesk\tChgMultiIncident.xml");
            foreach (string number in new[] { first, second })
            {
                Assert.Equal("Waiting", Db.Scalar<string>("SELECT s.codeRef FROM kasadmin.SDIncident i JOIN kasadmin.SDStatus s ON s.id = i.sdStatusFK WHERE i.ref = @ref", "@ref", number));
                Assert.Equal(1, Notes(number, "Waiting for parts"));
                Assert.Equal(1, Notes(number, "%'Open' to 'Waiting'%"));
            }
        }

        [Fact]
        public void TheMergeDialogsTransactionClosesTheOtherTicketAndTheListDeletesTickets()
        {
            string name = "Mg" + Db.NewId() % 100000000;
            TicketJobTests.Desk(name);
            string chosen = TicketJobTests.Create(name, "Printer jams"), other = TicketJobTests.Create(name, "Printer jams again");
            var notes = new DataTable("Notes");
            notes.Columns.Add("Text");
            // Hidden is a bool column; Text is a string column.
            notes.Columns.Add("Hidden", typeof(bool));
            notes.Rows.Add("From ticket " + other + ": it jams again", false);
            // The dialog's fields, read back through the dictionary branch of GetFieldValue. The
            // closed ticket's status and stage use the same "<desk>||<code>" form as the
            // change-several test.
            var fields = new System.Collections.Generic.Dictionary<string, object>
            {
                { "ref_combobox", chosen }, { "summary_combobox", "Printer jams" }, { "closed_incident_ref", other },
                { "closed_incident_status", name + "||Closed" }, { "closed_incident_stage", name + "||Closed" }, { "closed_date_time", DateTime.Now },
            };

            // The fields dictionary is passed as the transaction's data, while the notes table
            // answers the template's fill.
            new ScreenTransaction(notes).CreateTransaction(@"ServiceDesk\tMergeIncident.xml", fields);

            Assert.Equal(1, Notes(chosen, "From ticket " + other + ": it jams again"));
            // The chosen ticket stays open and receives the note. The other ticket is closed at
            // the Closed stage.
            Assert.Equal("N", Ticket<string>(chosen, "incidentClosedFlag"));
            Assert.Equal("Y", Ticket<string>(other, "incidentClosedFlag"));
            Assert.Equal("Closed", Db.Scalar<string>("SELECT s.codeRef FROM kasadmin.SDIncident i JOIN kasadmin.SDStage s ON s.id = i.sdStageFK WHERE i.ref = @ref", "@ref", other));

            // One row per ticket deletes both tickets. The log entry is checked only for the
            // second ticket.
            new ScreenTransaction(ScreenTransaction.Table(new[] { "IncidentNumber" }, new object[] { chosen }, new object[] { other })).CreateTransaction(@"ServiceDesk\tDelIncident.xml");
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncident WHERE ref IN (@a, @b)", "@a", chosen, "@b", other));
            Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM dbo.adminLog WHERE description = @d", "@d", "Deleted ticket " + other));
        }
    }
}

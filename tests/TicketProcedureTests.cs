// Procedures on a ticket (004 through the platform's procedure runner): a stage entry procedure in the
// database with notes, a property assigned, a property and a custom field tested (the If and the Else branch)
// a message to a pool and an email; the scheduled escalation and goal procedures run from the Hermes events once
// due; a step refused with its message; a note for the related tickets; and a procedure saved through the
// procedure editor (015) run on a ticket.
using System;
using Hermes;
using Newtonsoft.Json;
using Pridavex.Model.Interaction;
using ServiceDesk.Procedures.Model;
using Xunit;

namespace ServiceDesk.Tests
{
    public class TicketProcedureTests
    {
        /// <summary>
        /// Same request namespace as in TicketJobTests.
        /// </summary>
        private const string Ns = "http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd";

        private static T Ticket<T>(string number, string column)
        {
            return Db.Scalar<T>("SELECT " + column + " FROM kasadmin.SDIncident WHERE ref = @ref AND partitionId = 1", "@ref", number);
        }

        /// <summary>
        /// Counts notes on the ticket with exactly this text and hidden flag; the default "N"
        /// counts visible notes only, so a hidden note is found only when "Y" is passed.
        /// </summary>
        private static int Notes(string number, string text, string hidden = "N")
        {
            return Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncidentActivity a JOIN kasadmin.SDIncident i ON i.id = a.sdIncidentFK " +
                                  "WHERE i.ref = @ref AND a.sdNote = @text AND a.hiddenFlag = @hidden", "@ref", number, "@text", text, "@hidden", hidden);
        }

        /// <summary>
        /// Parameters come as name, value pairs: Step("AddNote", "NoteText", "Escalated") gives one
        /// AddNote statement with one NoteText parameter. An odd count makes parameters[i + 1]
        /// throw; values are not escaped.
        /// </summary>
        private static string Step(string name, params string[] parameters)
        {
            var text = new System.Text.StringBuilder("<Statement name=\"" + name + "\">");
            for (int i = 0; i < parameters.Length; i += 2)
                text.AppendFormat("<Parameter name=\"{0}\" value=\"{1}\" />", parameters[i], parameters[i + 1]);
            return text.Append("</Statement>").ToString();
        }

        /// <summary>
        /// Builds an If with one condition of three parameters (property, operator, value); the
        /// Else element is always written, and is empty when otherwise is omitted.
        /// </summary>
        private static string If(string condition, string property, string op, string value, string then, string otherwise = "")
        {
            return "<If><Condition name=\"" + condition + "\"><Parameter name=\"PropertyName\" value=\"" + property + "\" /><Parameter name=\"Condition\" value=\"" + op +
                   "\" /><Parameter name=\"Value\" value=\"" + value + "\" /></Condition><Then>" + then + "</Then><Else>" + otherwise + "</Else></If>";
        }

        /// <summary>
        /// Stores the body wrapped in a Block in partition 1 and returns the id, for use as a
        /// stage, escalation or goal procedure.
        /// </summary>
        private static decimal Procedure(string name, string body)
        {
            decimal id = Db.NewId();
            Db.Exec("INSERT INTO kasadmin.KProc (id, ref, partitionId, procBody) VALUES (@id, @ref, 1, @body)", "@id", id, "@ref", name, "@body", "<Block>" + body + "</Block>");
            return id;
        }

        /// <summary>
        /// Replaces the body of the "&lt;desk&gt; New" procedure written by TicketJobTests.Desk,
        /// matched by ref alone; it must run after Desk and before the tickets are created, since
        /// the body runs when a ticket enters New.
        /// </summary>
        private static void EntryProcedure(string desk, string body)
        {
            Db.Exec("UPDATE kasadmin.KProc SET procBody = @body WHERE ref = @ref", "@ref", desk + " New", "@body", "<Block>" + body + "</Block>");
        }

        [Fact]
        public void TheStageEntryProcedureTakesTheBranchItsConditionsGiveAndTheScheduledProceduresRunOnceDue()
        {
            string name = "Pr" + Db.NewId() % 100000000;
            decimal desk = TicketJobTests.Desk(name);
            // Low and High priorities, which the procedure sets by code.
            foreach (string priority in new[] { "Low", "High" })
                Db.Exec("INSERT INTO kasadmin.SDPriority (id, ref, partitionId, codeRef, orgServDeskDefnFK) VALUES (@id, @ref, 1, @code, @desk)",
                    "@id", Db.NewId(), "@ref", name + "||" + priority, "@code", priority, "@desk", desk);
            // The Helpdesk pool's only member is user 1, so the pool message goes to admin.
            decimal pool = Db.NewId();
            Db.Exec("INSERT INTO kasadmin.SDPool (id, ref, partitionId, poolRef, orgServDeskDefnFK) VALUES (@id, @ref, 1, 'Helpdesk', @desk)", "@id", pool, "@ref", name + "||Helpdesk", "@desk", desk);
            Db.Exec("INSERT INTO kasadmin.SDPoolUser (id, partitionId, sdPoolFK, partnerUserFK) VALUES (@id, 1, @pool, 1)", "@id", Db.NewId(), "@pool", pool);
            // The order matters: the first If sets priority High when Location contains "Floor"
            // and otherwise adds a hidden note; the second If reads that priority to decide on the
            // pool message and the email.
            EntryProcedure(name, Step("AddNote", "NoteText", "Received: [$Summary$]") +
                If("TestCustomField", "Location", "Contains", "Floor", Step("AssignIncidentProperty", "PropertyName", "Priority", "Value", "High"),
                   Step("AddNote", "NoteText", "No location given", "Hidden", "Y")) +
                If("TestIncidentProperty", "Priority", "Equal", "High", Step("SendMessageToPool", "Pool", "Helpdesk", "Subject", "High priority: [$TicketId$]", "Message", "[$Summary$]") +
                   Step("SendEmail", "To", "printers@example.com", "From", "helpdesk@example.com", "Subject", "[$TicketId$] received", "Body", "On it")));
            decimal escalation = Procedure(name + " Escalation", Step("AddNote", "NoteText", "Escalated"));
            decimal stageGoal = Procedure(name + " Stage Goal", Step("AddNote", "NoteText", "Stage goal missed"));
            decimal ticketGoal = Procedure(name + " Ticket Goal", Step("AddNote", "NoteText", "Overdue"));
            // Attaches the escalation and stage-goal procedures to the New stage, so both are
            // scheduled when a ticket enters it.
            Db.Exec("UPDATE kasadmin.SDStage SET escKProcFK = @e, escTime = 30, escTimeUnit = 1, goalKProcFK = @g, goalTime = 2, goalTimeUnit = 2 WHERE ref = @ref",
                "@e", escalation, "@g", stageGoal, "@ref", name + "||New");
            // The desk-wide ticket goal procedure, run when the ticket goal is missed.
            Db.Exec("UPDATE kasadmin.orgServDeskDefn SET defaultGoalKprocFK = @t WHERE id = @desk", "@t", ticketGoal, "@desk", desk);

            // "Floor 3" contains "Floor", so this ticket takes the Then branch and becomes High
            // priority.
            string floor = TicketJobTests.Create(name, "Printer jams", "<CustomFields><Field fieldName=\"Location\">Floor 3</Field></CustomFields>");
            // No custom fields, so the Location test fails and the Else branch runs.
            string nowhere = TicketJobTests.Create(name, "Mouse broken");

            Assert.Equal(1, Notes(floor, "Received: Printer jams"));
            Assert.Equal("High", Db.Scalar<string>("SELECT p.codeRef FROM kasadmin.SDIncident i JOIN kasadmin.SDPriority p ON p.id = i.sdPriorityFK WHERE i.ref = @ref", "@ref", floor));
            Assert.Equal("Printer jams", Db.Scalar<string>("SELECT messageBody FROM dbo.mailMessage WHERE toName = 'admin' AND subject = @s", "@s", "High priority: " + floor));
            // The email is queued with the ticket number as its tag and send status 0.
            Assert.Equal(floor + " received", Db.Scalar<string>("SELECT subject FROM dbo.Email WHERE uniqueTag = @tag AND toAddress = 'printers@example.com' AND sendStatus = 0", "@tag", floor));
            Assert.Equal(0, Notes(floor, "No location given", "Y"));
            Assert.Equal(1, Notes(nowhere, "No location given", "Y"));
            // The else branch set no priority, so the column stays 0.
            Assert.Equal(0m, Ticket<decimal>(nowhere, "sdPriorityFK"));
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM dbo.mailMessage WHERE subject = @s", "@s", "High priority: " + nowhere));

            // Pending instances (statusId 0) of the floor ticket's three events are moved one
            // minute into the past, so Jobs.Events runs them now; each event description is its
            // kind, ":" and the ticket id.
            Db.Exec("UPDATE hermes.EventInstance SET scheduledDate = DATEADD(minute, -1, GETDATE()) WHERE statusId = 0 AND EventID IN " +
                    "(SELECT EventID FROM hermes.Event WHERE eventDesc IN (@e, @s, @t))", "@e", "Escalation:" + Ticket<decimal>(floor, "id"),
                    "@s", "StageGoalMissed:" + Ticket<decimal>(floor, "id"), "@t", "TicketGoalMissed:" + Ticket<decimal>(floor, "id"));
            Jobs.Events();

            foreach (string note in new[] { "Escalated", "Stage goal missed", "Overdue" })
                Assert.Equal(1, Notes(floor, note));
            // One escalation run raises the escalation level to 1, and the missed goal sets
            // goalExceedFlag.
            Assert.Equal(1, Ticket<int>(floor, "escLevel"));
            Assert.Equal("Y", Ticket<string>(floor, "goalExceedFlag"));
            // The other ticket's events were not made due, so its escalation did not run.
            Assert.Equal(0, Notes(nowhere, "Escalated"));
        }

        [Fact]
        public void AProcedureReadsAMissingContactsPhoneAnUnsetDeskTimeZoneAndARetiredCustomFieldAndMarksTheTicketRead()
        {
            string name = "Rf" + Db.NewId() % 100000000;
            decimal desk = TicketJobTests.Desk(name);
            // Clears the desk's procedure time zone name, which the SDTimeZoneOffset placeholder
            // below reads.
            Db.Exec("UPDATE kasadmin.orgServDeskDefn SET sdProcedureTZName = NULL WHERE id = @desk", "@desk", desk);
            EntryProcedure(name, Step("AddNote", "NoteText", "Phone [$StaffPhoneNumber$] zone [$SDTimeZoneOffset$]") + Step("AssignIncidentProperty", "PropertyName", "ReadFlag", "Value", "true"));

            // The ticket has no contact, so there is no staff phone to fill in.
            string number = TicketJobTests.Create(name, "No contact");

            // Two spaces after "Phone" mean an empty phone; "_%" needs at least one character
            // after "zone ", so the offset is not empty.
            Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncidentActivity a JOIN kasadmin.SDIncident i ON i.id = a.sdIncidentFK WHERE i.ref = @ref AND a.sdNote LIKE 'Phone  zone _%'", "@ref", number));
            // Setting ReadFlag to true leaves markUnreadFLAG at "N".
            Assert.Equal("N", Ticket<string>(number, "markUnreadFLAG"));

            // The Closed stage's procedure reads a custom field of a ticket whose stored fields hold one the desk no longer has.
            Db.Exec("UPDATE kasadmin.SDStage SET stageKProcFK = @proc WHERE ref = @ref", "@ref", name + "||Closed",
                "@proc", Procedure(name + " Closed", If("TestCustomField", "Location", "Contains", "Floor", Step("AddNote", "NoteText", "On a floor"), Step("AddNote", "NoteText", "No floor"))));
            // The stored fields now hold only one named "retired", which the desk does not define.
            Db.Exec("UPDATE kasadmin.SDIncident SET customFields = '<CustomFields xmlns=\"" + Ns + "\"><Field fieldName=\"retired\">x</Field></CustomFields>' WHERE ref = @ref", "@ref", number);
            // Moving the ticket to Closed runs the new procedure on those stored fields.
            TicketJobTests.Api("rUpdateIncident", "<Incident xmlns=\"" + Ns + "\"><ServiceDeskName>" + name + "</ServiceDeskName><IncidentNumber>" + number + "</IncidentNumber>" +
                "<Summary>No contact</Summary><Stage>Closed</Stage></Incident>");
            // Location is absent, so the Contains test is false and the Else note is written.
            Assert.Equal(1, Notes(number, "No floor"));
        }

        [Fact]
        public void TheHoursWorkedCompareAsANumberAndANewTicketsSummaryCountsAsChanged()
        {
            string name = "Hw" + Db.NewId() % 100000000;
            TicketJobTests.Desk(name);
            // Compared as numbers, 10 > 9 holds; compared as text, "10" would sort before "9".
            // ValueChanged takes an empty value.
            EntryProcedure(name, If("TestIncidentProperty", "TotalHoursWorked", "GreaterThan", "9", Step("AddNote", "NoteText", "Long job")) +
                If("TestIncidentProperty", "Summary", "ValueChanged", "", Step("AddNote", "NoteText", "Summary given")));

            // One note of 10 hours gives a total of 10.
            string number = TicketJobTests.Create(name, "Server rebuilt", "<Notes><Note><Text>Rebuilt</Text><Hidden>false</Hidden><HoursWorked>10</HoursWorked></Note></Notes>");

            Assert.Equal(1, Notes(number, "Long job"));
            // On a new ticket, the given summary counts as a changed value.
            Assert.Equal(1, Notes(number, "Summary given"));
        }

        [Fact]
        public void AStepNamingAnInvalidPropertyIsRefusedWithItsMessageAndTheProcedureStops()
        {
            string name = "Ip" + Db.NewId() % 100000000;
            TicketJobTests.Desk(name);
            // The first step names a property that does not exist; the second may run only if the
            // first succeeds.
            EntryProcedure(name, Step("GetAgentInfo", "PropertyName", "NoSuchColumn", "VariableName", "machine") + Step("AddNote", "NoteText", "After the machine"));

            string output;
            // The exit code is not checked, only the printed message.
            TicketJobTests.Api("rCreateIncident", "<Incident xmlns=\"" + Ns + "\"><ServiceDeskName>" + name + "</ServiceDeskName><Summary>No machine</Summary></Incident>", out output);

            Assert.Contains("'NoSuchColumn' is not a valid property.", output);
            // This is the desk's first ticket, so its number is the desk name plus "-000001"; the
            // failed step stopped the procedure before the note.
            Assert.Equal(0, Notes(name + "-000001", "After the machine"));
            // The ticket row is still written with its summary.
            Assert.Equal("No machine", Ticket<string>(name + "-000001", "sdSummary"));
        }

        [Fact]
        public void ANoteForTheRelatedTicketsLandsOnEachOfThem()
        {
            string name = "Rn" + Db.NewId() % 100000000;
            decimal desk = TicketJobTests.Desk(name);
            string first = TicketJobTests.Create(name, "Printer jams"), second = TicketJobTests.Create(name, "Printer jams too");
            // A link from the first ticket to the second.
            Db.Exec("INSERT INTO kasadmin.SDIncidentAssoc (id, ref, partitionId, sdIncident1FK, sdIncident2FK) VALUES (@id, @ref, 1, @a, @b)",
                "@id", Db.NewId(), "@ref", first + "||" + second, "@a", Ticket<decimal>(first, "id"), "@b", Ticket<decimal>(second, "id"));
            // [$TicketId$] is the number of the ticket the procedure runs on, here the first one.
            decimal proc = Procedure(name + " Related", Step("AddNoteToRelatedTickets", "NoteText", "Related to [$TicketId$]: tray ordered"));
            // A Middle stage named Working that runs the procedure on entry.
            Db.Exec("INSERT INTO kasadmin.SDStage (id, ref, partitionId, codeRef, orgServDeskDefnFK, stageTranType, stageKProcFK) VALUES (@id, @ref, 1, 'Working', @desk, 'Middle', @proc)",
                "@id", Db.NewId(), "@ref", name + "||Working", "@desk", desk, "@proc", proc);

            TicketJobTests.Api("rUpdateIncident", "<Incident xmlns=\"" + Ns + "\"><ServiceDeskName>" + name + "</ServiceDeskName><IncidentNumber>" + first +
                                                  "</IncidentNumber><Summary>Printer jams</Summary><Stage>Working</Stage></Incident>");

            // The note lands on the linked ticket, naming the first ticket.
            Assert.Equal(1, Notes(second, "Related to " + first + ": tray ordered"));
            // The ticket that ran the procedure does not get the note itself.
            Assert.Equal(0, Notes(first, "Related to " + first + ": tray ordered"));
        }

        [Fact]
        public void AProcedureSavedInTheEditorRunsAsAStageProcedureOnATicket()
        {
            string name = "Ed" + Db.NewId() % 100000000;
            decimal desk = TicketJobTests.Desk(name);
            // Depth 1 nests the statement under the If at depth 0, so the note is written only
            // when the summary does not contain "test"; the Id is empty and the saved id comes
            // back in the response.
            var procedure = new Procedure
            {
                Id = "", Name = name + " Working", Description = "Notes the start of work", ParentFolderId = "14", Type = ProcedureType.StageEntryExit,
                Lines = new[]
                {
                    new ProcedureLine { Type = ProcedureLineType.If, Depth = 0, RefId = "C1", Operator = "DoesNotContain", ComparisonValue = "test",
                                        ParameterValues = new[] { new ParameterValue { Name = "PropertyName", Value = "Summary" } } },
                    new ProcedureLine { Type = ProcedureLineType.Statement, Depth = 1, RefId = "A1", ParameterValues = new[]
                    {
                        new ParameterValue { Name = "NoteTemplate", Value = "" }, new ParameterValue { Name = "NoteText", Value = "Work started on [$TicketId$]" },
                        new ParameterValue { Name = "Hidden", Value = "true" }, new ParameterValue { Name = "CONTINUEONFAIL", Value = "false" },
                    } },
                },
            };
            // The save request is sent as JSON through the message bus, and the reply's response
            // data is read back as a SaveProcedureResponse.
            hermes reply = MessageBus.Send(MessageBus.Create(hermesHeader.FromSettings(), JsonConvert.SerializeObject(new SaveProcedureRequest { WebWindowId = "1001", ProcedureToSave = procedure }),
                "MaintServDesk", "ServiceDesk.Procedures.ManageProcedures", "SaveProcedureEndpoint"));
            var saved = JsonConvert.DeserializeObject<SaveProcedureResponse>(reply.MTTransaction.Response.Data);
            // On failure, the response's error string becomes the assertion message.
            Assert.True(saved.Success, saved.ErrorString);
            // The returned id is parsed as the stored procedure id and used as the Working stage's
            // entry procedure.
            Db.Exec("INSERT INTO kasadmin.SDStage (id, ref, partitionId, codeRef, orgServDeskDefnFK, stageTranType, stageKProcFK) VALUES (@id, @ref, 1, 'Working', @desk, 'Middle', @proc)",
                "@id", Db.NewId(), "@ref", name + "||Working", "@desk", desk, "@proc", decimal.Parse(saved.Id));

            string number = TicketJobTests.Create(name, "Screen flickers");
            TicketJobTests.Api("rUpdateIncident", "<Incident xmlns=\"" + Ns + "\"><ServiceDeskName>" + name + "</ServiceDeskName><IncidentNumber>" + number +
                                                  "</IncidentNumber><Summary>Screen flickers</Summary><Stage>Working</Stage></Incident>");

            // "Screen flickers" does not contain "test", so the note is written, hidden as the
            // Hidden parameter asks.
            Assert.Equal(1, Notes(number, "Work started on " + number, "Y"));
        }
    }
}

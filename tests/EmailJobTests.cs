// The email-to-ticket jobs (017) as the platform starts them: the recurring ProcessEmail event an enabled reader
// has (through HandleProcessEmailAndAlarms to HandleEmlReader, on the mail server replacement), the ticket
// request readers, the file clean-up, and the email procedure steps on a receipt; then the rules they rest on.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace ServiceDesk.Tests
{
    /// <summary>The mail server replacement (stubs/MailServer) as a process, on the ports of POP3_PORT and IMAP_PORT.</summary>
    public sealed class MailServerFixture : IDisposable
    {
        /// <summary>
        /// Handle of the started mail server; Dispose stops it.
        /// </summary>
        private readonly Process process;

        public MailServerFixture()
        {
            // POP3_PORT and IMAP_PORT override the ports; when either is unset, the default after
            // ?? is used.
            Pop3Port = int.Parse(Environment.GetEnvironmentVariable("POP3_PORT") ?? "11110");
            ImapPort = int.Parse(Environment.GetEnvironmentVariable("IMAP_PORT") ?? "11143");
            // A new folder under the temp path for each fixture, made unique by Db.NewId, so
            // mailboxes start empty.
            Root = Path.Combine(Path.GetTempPath(), "mail-" + Db.NewId());
            // Walks up from the test output folder until it finds a folder holding run.sh, and
            // treats that folder as the repository root.
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(repo, "run.sh")))
                repo = Path.GetDirectoryName(repo.TrimEnd(Path.DirectorySeparatorChar));
            // The paths are quoted so a temp path with spaces stays one argument; root and ports
            // are passed as the server's options.
            var start = new ProcessStartInfo("dotnet", string.Format("\"{0}\" --root \"{1}\" --pop3 {2} --imap {3}",
                Path.Combine(repo, "stubs/MailServer/bin/Release/net10.0/MailServer.dll"), Root, Pop3Port, ImapPort))
            { UseShellExecute = false, RedirectStandardOutput = true };
            // Output is redirected so the first line the server prints can be read here.
            process = Process.Start(start);
            // ReadLine blocks until the server prints a line. It returns null if the server exits
            // first, which fails the assert and with it every test of the class.
            string line = process.StandardOutput.ReadLine();
            Assert.True(line != null && line.StartsWith("listening on"), "mail server: " + line);
        }

        public int Pop3Port { get; private set; }
        public int ImapPort { get; private set; }
        public string Root { get; private set; }

        /// <summary>Puts a message in the user's mailbox (a file of the user's folder).</summary>
        public void Deliver(string user, string name, string eml)
        {
            Directory.CreateDirectory(Path.Combine(Root, user));
            // Line endings become CRLF in two steps so existing CRLF pairs are not doubled:
            // "a\r\nb\nc" becomes "a\nb\nc", then "a\r\nb\r\nc".
            File.WriteAllText(Path.Combine(Root, user, name), eml.Replace("\r\n", "\n").Replace("\n", "\r\n"));
        }

        public void Dispose()
        {
            // Kill only a running process, but wait in either case, so the server has exited
            // before the fixture is gone.
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
        }
    }

    /// <summary>
    /// xUnit builds one MailServerFixture for all tests of this class. Each test therefore makes
    /// its own desk and login, and so its own mailbox folder.
    /// </summary>
    public class EmailJobTests : IClassFixture<MailServerFixture>
    {
        private readonly MailServerFixture mail;

        public EmailJobTests(MailServerFixture mail)
        {
            this.mail = mail;
        }

        /// <summary>
        /// Headers are joined with "\n"; Deliver and the Incoming test turn these into CRLF.
        /// extraHeaders goes in before MIME-Version, so each extra header must end with "\n". The
        /// Message-ID is put inside angle brackets, which is the form that later SDReceipt lookups
        /// use.
        /// </summary>
        internal static string Eml(string from, string to, string subject, string body, string messageId, string extraHeaders = "")
        {
            return "From: " + from + "\nTo: " + to + "\nSubject: " + subject + "\nMessage-ID: <" + messageId + ">\nDate: " +
                DateTime.Now.ToString("R") + "\n" + extraHeaders + "MIME-Version: 1.0\nContent-Type: text/plain; charset=utf-8\n\n" + body + "\n";
        }

        /// <summary>An email reader of partition 1 on the desk, reading the login's mailbox over POP3 or IMAP; returns its id.</summary>
        internal decimal Reader(string desk, string login, bool imap, decimal? mapProc = null, decimal? dupProc = null)
        {
            decimal id = Db.NewId();
            // Makes the given desk the only default desk of partition 1: its flag becomes 'Y' and
            // every other desk's flag 'N'.
            Db.Exec("UPDATE kasadmin.orgServDeskDefn SET defaultServDeskDefnFlag = CASE WHEN ref = @desk THEN 'Y' ELSE 'N' END WHERE partitionId = 1", "@desk", desk);
            // Email address, login, ref and reply address all take the login, and the host is the
            // local fixture. The port follows imap. A null map or dup procedure is cast to object
            // so the column is set to NULL. The default desk is found by ref, so that desk must
            // already exist.
            Db.Exec("INSERT INTO kasadmin.SDEmailConfigure (id, ref, partitionId, emailAddress, hostName, hostType, hostPort, hostLoginName, hostLoginPassword, " +
                    "useSSLFlag, hostReply, parseHtmlFlag, kProcReceiptMapFK, kProcReceiptDupFK, defaultServiceDeskFK, disableReaderFlag) " +
                    "VALUES (@id, @login, 1, @login, '127.0.0.1', @type, @port, @login, 'secret', 'N', @login, 'N', @map, @dup, " +
                    "(SELECT id FROM kasadmin.orgServDeskDefn WHERE ref = @desk AND partitionId = 1), 'N')",
                "@id", id, "@login", login, "@type", imap ? "IMAP" : "POP3", "@port", imap ? mail.ImapPort : mail.Pop3Port,
                "@map", (object)mapProc, "@dup", (object)dupProc, "@desk", desk);
            return id;
        }

        /// <summary>
        /// Runs one job class of the ProcessEmail assembly with Debug logging. A non-zero result
        /// fails the test and shows the job's output, and the output is returned for use in later
        /// assert messages.
        /// </summary>
        internal static string Send(string className, string data)
        {
            string output;
            // Setting is disposed when the using ends, so the Debug log level covers only this one
            // job run.
            using (Jobs.Setting("LogLevel", "Debug"))
                Assert.True(Jobs.Send("ServiceDesk.ProcessEmail", className, data, out output) == 0, className + ": " + output);
            return output;
        }

        private static int Tickets(string desk)
        {
            // Tickets are counted through their desk's ref, so each test counts only its own desk.
            return Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncident i JOIN kasadmin.orgServDeskDefn d ON d.id = i.orgServDeskDefnFK WHERE d.ref = @desk", "@desk", desk);
        }

        private static string Number(string desk, string summary)
        {
            return Db.Scalar<string>("SELECT i.ref FROM kasadmin.SDIncident i JOIN kasadmin.orgServDeskDefn d ON d.id = i.orgServDeskDefnFK WHERE d.ref = @desk AND i.sdSummary = @s",
                "@desk", desk, "@s", summary);
        }

        private static bool HasNote(string number, string text)
        {
            // The text sits between % signs as a LIKE pattern, so a _ in it matches any one
            // character.
            return Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncidentActivity a JOIN kasadmin.SDIncident i ON i.id = a.sdIncidentFK WHERE i.ref = @ref AND a.sdNote LIKE @text",
                "@ref", number, "@text", "%" + text + "%") > 0;
        }

        private static string MailLog(string name)
        {
            // Mail log files of the service desk, named after the message; the Incoming subfolder
            // is also under this path.
            return Path.Combine(Hermes.Util.GetPathVSARoot(), "Logs", "ServiceDesk", "MailLog", name);
        }

        /// <summary>A new desk of partition 1, made the default one, and its reader over POP3 or IMAP; returns the reader's login.</summary>
        private string DeskAndReader(out string desk, bool imap = false, decimal? mapProc = null)
        {
            // Desk name is "Em" plus the last eight digits of a new id; for example, id
            // 1234567890123 gives "Em67890123".
            desk = "Em" + Db.NewId() % 100000000;
            // The desk is created before Reader runs, because Reader's subquery looks the desk up
            // by ref.
            TicketJobTests.Desk(desk);
            // The login is the lower-case desk name plus a domain. It is also the user folder that
            // Deliver writes into.
            string login = desk.ToLower() + "@desk.local";
            Reader(desk, login, imap, mapProc);
            return login;
        }

        [Fact]
        public void ProcessEmailEventTurnsMailOfAPop3ReaderIntoTickets()
        {
            string desk, login = DeskAndReader(out desk);
            mail.Deliver(login, "1.eml", Eml("Ann Lee <ann@example.com>", login, "Printer jams", "The printer on floor 2 jams.", desk + ".1@example.com"));
            mail.Deliver(login, "2.eml", "From: Bob Day <bob@example.com>\nTo: " + login + "\nSubject: No network\nMessage-ID: <" + desk + ".2@example.com>\n" +
                "MIME-Version: 1.0\nContent-Type: multipart/mixed; boundary=\"b1\"\n\n--b1\nContent-Type: text/plain\n\nCable unplugged?\n" +
                "--b1\nContent-Type: text/plain; name=\"ipconfig.txt\"\nContent-Disposition: attachment; filename=\"ipconfig.txt\"\n\nIPv4 none\n--b1--\n");

            // The event starts a minute in the past, so it is due when Jobs.Events runs just
            // after. It is dropped right away so it cannot fire during later tests.
            int ev = Jobs.AddEvent("ServiceDeskProcessEmail.ServiceDesk.ProcessEmail.ProcessEmail", "1", 20, 2, DateTime.Now.AddMinutes(-1), null);
            string output;
            using (Jobs.Setting("LogLevel", "Debug")) output = Jobs.Events();
            Jobs.DropEvent(ev);

            // Assert.True with the job output as its message, so a failure shows the log of the
            // run.
            Assert.True(2 == Tickets(desk), output);
            string first = Number(desk, "Printer jams"), second = Number(desk, "No network");
            Assert.Equal("ann@example.com", Db.Scalar<string>("SELECT submitterEmailAddr FROM kasadmin.SDIncident WHERE ref = @ref", "@ref", first));
            Assert.Equal("Ann Lee", Db.Scalar<string>("SELECT submitterName FROM kasadmin.SDIncident WHERE ref = @ref", "@ref", first));
            Assert.True(HasNote(first, "The printer on floor 2 jams."), output);
            // The note names the stored attachment, whose file name carries a prefix before
            // "_ipconfig.txt".
            Assert.True(HasNote(second, "_ipconfig.txt"), output);
            // The attachment is stored under a folder whose name starts with the desk name and
            // "-", and there must be exactly one copy of it.
            Assert.Single(Directory.GetFiles(Path.Combine(Hermes.Util.GetPathWebManagedFiles(), "VSATicketFiles", desk + "-"), "*_ipconfig.txt", SearchOption.AllDirectories));
            // The receipt row is keyed by the bracketed Message-ID and records the number of the
            // ticket that the message created.
            Assert.Equal(first, Db.Scalar<string>("SELECT sdIncidentRef FROM kasadmin.SDReceipt WHERE ref = @m", "@m", "<" + desk + ".1@example.com>"));
            // Messages are removed from the server mailbox once read, so the user folder is empty.
            Assert.Empty(Directory.GetFiles(Path.Combine(mail.Root, login)));
            // A copy of each message is kept in the mail log, named after its Message-ID without
            // the brackets plus ".eml".
            Assert.True(File.Exists(MailLog(desk + ".1@example.com.eml")));
        }

        [Fact]
        public void ImapReaderReadsItsMailbox()
        {
            string desk, login = DeskAndReader(out desk, true);
            // DeskAndReader returns only the login, so the reader id is looked up by login.
            decimal reader = Db.Scalar<decimal>("SELECT id FROM kasadmin.SDEmailConfigure WHERE hostLoginName = @l", "@l", login);
            mail.Deliver(login, "1.eml", Eml("Ann Lee <ann@example.com>", login, "Screen flickers", "Since Monday.", desk + ".1@example.com"));

            // HandleEmlReader with one reader id reads that mailbox straight away, without the
            // event or the ten-minute rule.
            string output = Send("HandleEmlReader", reader.ToString());

            Assert.True(HasNote(Number(desk, "Screen flickers"), "Since Monday."), output);
            Assert.Empty(Directory.GetFiles(Path.Combine(mail.Root, login)));
        }

        [Fact]
        public void MailWhoseBodyEndsInAnEqualsSignAfterATildeBecomesATicket()
        {
            string desk, login = DeskAndReader(out desk);
            decimal reader = Db.Scalar<decimal>("SELECT id FROM kasadmin.SDEmailConfigure WHERE hostLoginName = @l", "@l", login);
            // The body holds a "~" and ends in "=", and must still produce a ticket.
            mail.Deliver(login, "1.eml", Eml("Ann Lee <ann@example.com>", login, "Backup size", "Size ~ 2 GB, limit =", desk + ".1@example.com"));

            string output = Send("HandleEmlReader", reader.ToString());

            Assert.True(Number(desk, "Backup size") != null, output);
        }

        [Fact]
        public void IncomingFolderMailBecomesATicketOfTheAddressedReader()
        {
            string desk, login = DeskAndReader(out desk);
            // Incoming is created in case it does not yet exist; files dropped in it are read by
            // HandleEmlReader when it is given -1.
            Directory.CreateDirectory(MailLog("Incoming"));
            string file = Path.Combine(MailLog("Incoming"), desk + ".eml");
            // The To address is the reader's login, which picks the reader and so its desk for
            // this file.
            File.WriteAllText(file, Eml("Ann Lee <ann@example.com>", login, "Desk phone dead", "No dial tone.", desk + ".in@example.com").Replace("\n", "\r\n"));

            string output = Send("HandleEmlReader", "-1");

            Assert.True(HasNote(Number(desk, "Desk phone dead"), "No dial tone."), output);
            // The file is removed from Incoming once it has become a ticket.
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void ReplyCarryingTheTicketNumberInItsSubjectAddsANote()
        {
            string desk, login = DeskAndReader(out desk);
            decimal reader = Db.Scalar<decimal>("SELECT id FROM kasadmin.SDEmailConfigure WHERE hostLoginName = @l", "@l", login);
            mail.Deliver(login, "1.eml", Eml("Ann Lee <ann@example.com>", login, "Printer jams", "Floor 2.", desk + ".1@example.com"));
            // The first message makes the ticket, and its number is read back to build the reply
            // subject.
            Send("HandleEmlReader", reader.ToString());
            string number = Number(desk, "Printer jams");

            mail.Deliver(login, "2.eml", Eml("Ann Lee <ann@example.com>", login, "Re: Printer jams ~ticid='" + number + "'", "It works again.", desk + ".2@example.com"));
            string output = Send("HandleEmlReader", reader.ToString());

            Assert.Equal(1, Tickets(desk));
            Assert.True(HasNote(number, "It works again."), output);

            // A reply above the quoted desk mail keeps its own text.
            Db.Exec("UPDATE kasadmin.orgServDeskDefn SET emailDisplayName = 'Help Desk' WHERE ref = @desk", "@desk", desk);
            // Text quoted below the "Help Desk wrote:" line follows the new text. The note must
            // still keep the reply's own line above it.
            mail.Deliver(login, "3.eml", Eml("Ann Lee <ann@example.com>", login, "Re: Printer jams ~ticid='" + number + "'", "Jams again.\n> Help Desk wrote:\n> Floor 2.", desk + ".3@example.com"));
            output = Send("HandleEmlReader", reader.ToString());
            Assert.True(HasNote(number, "Jams again."), output);
        }

        [Fact]
        public void DuplicateMessageIdMailLoopAndIgnoredSubjectMakeNoTicket()
        {
            string desk, login = DeskAndReader(out desk);
            decimal reader = Db.Scalar<decimal>("SELECT id FROM kasadmin.SDEmailConfigure WHERE hostLoginName = @l", "@l", login);
            mail.Deliver(login, "1.eml", Eml("Ann Lee <ann@example.com>", login, "Printer jams", "Floor 2.", desk + ".1@example.com"));
            Send("HandleEmlReader", reader.ToString());
            // Clears earlier rows, then stores two rules as one value. Per the asserts, "out of
            // office" matches inside a subject regardless of case, as in "Out of Office: Ann",
            // while "|ping|" matches only a whole subject: "PING" is ignored but "ping me" is not.
            Db.Exec("DELETE FROM JALDETRO.IgnoreSubject WHERE partitionId = 1; INSERT INTO JALDETRO.IgnoreSubject (id, partitionId, value) VALUES (@id, 1, @v)",
                "@id", Db.NewId(), "@v", "out of office\n|ping|");

            // Reuses the first message's Message-ID, so it counts as a duplicate.
            mail.Deliver(login, "2.eml", Eml("Ann Lee <ann@example.com>", login, "Printer jams again", "Same id.", desk + ".1@example.com"));
            // The sender is the reader's own address, which counts as a mail loop.
            mail.Deliver(login, "3.eml", Eml("Desk <" + login + ">", login, "Loop", "From the reader itself.", desk + ".3@example.com"));
            mail.Deliver(login, "4.eml", Eml("Ann Lee <ann@example.com>", login, "Out of Office: Ann", "Back Monday.", desk + ".4@example.com"));
            mail.Deliver(login, "5.eml", Eml("Ann Lee <ann@example.com>", login, "PING", "Exact match.", desk + ".5@example.com"));
            mail.Deliver(login, "6.eml", Eml("Ann Lee <ann@example.com>", login, "ping me", "Not an exact match.", desk + ".6@example.com"));
            // Of messages 2 to 6, only "ping me" becomes a ticket; with the first ticket that
            // makes two.
            string output = Send("HandleEmlReader", reader.ToString());
            // The rule row is removed so it does not filter mail in later tests on partition 1.
            Db.Exec("DELETE FROM JALDETRO.IgnoreSubject WHERE partitionId = 1");

            Assert.True(2 == Tickets(desk), output);
            Assert.NotNull(Number(desk, "ping me"));
            // The loop mail is kept in the mail log with an ".ERROR" suffix added to its name.
            Assert.True(File.Exists(MailLog(desk + ".3@example.com.eml.ERROR")));
        }

        [Fact]
        public void ReadersArePolledAtMostEveryTenMinutes()
        {
            string desk, login = DeskAndReader(out desk);
            string recent = desk.ToLower() + "2@desk.local";
            decimal reader = Db.Scalar<decimal>("SELECT id FROM kasadmin.SDEmailConfigure WHERE hostLoginName = @l", "@l", login);
            // A second reader on the same desk with its own mailbox; Reader sets the same desk as
            // default again.
            decimal recentReader = Reader(desk, recent, false);
            // currentStatus is set 11 minutes back for this reader and 9 minutes back for the
            // other. Only the first has passed the ten-minute limit, so only its mail is read.
            Db.Exec("UPDATE kasadmin.SDEmailConfigure SET currentStatus = DATEADD(minute, -11, GETDATE()) WHERE id = @id", "@id", reader);
            Db.Exec("UPDATE kasadmin.SDEmailConfigure SET currentStatus = DATEADD(minute, -9, GETDATE()) WHERE id = @id", "@id", recentReader);
            mail.Deliver(login, "1.eml", Eml("Ann Lee <ann@example.com>", login, "Due reader", "Read.", desk + ".1@example.com"));
            mail.Deliver(recent, "1.eml", Eml("Ann Lee <ann@example.com>", recent, "Recent reader", "Not yet.", desk + ".2@example.com"));

            // Runs the dispatcher directly with "1", the same argument the event gets in the first
            // test.
            string output = Send("HandleProcessEmailAndAlarms", "1");

            Assert.True(Number(desk, "Due reader") != null, output);
            Assert.Null(Number(desk, "Recent reader"));
            // The recent reader's message is still in its mailbox, so that reader was not polled
            // at all.
            Assert.Single(Directory.GetFiles(Path.Combine(mail.Root, recent)));
        }

        [Fact]
        public void FileCleanupDeletesMailFilesAndReceiptsOlderThanThirtyDays()
        {
            // Sets the private static nextPurge of the cleanup class to DateTime.MinValue, so a
            // value left by an earlier run in this process cannot keep the purge from running now.
            typeof(ServiceDesk.ProcessEmail.HandleProcessEmailAndAlarms).Assembly.GetType("ServiceDesk.ProcessEmail.HandleFileCleanup")
                .GetField("nextPurge", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, DateTime.MinValue);
            // The tag keeps this run's files and receipts apart from any others.
            string tag = "Cl" + Db.NewId();
            Directory.CreateDirectory(MailLog("Incoming"));
            string old = MailLog(tag + "-old.eml"), recent = MailLog(tag + "-new.eml"), incoming = Path.Combine(MailLog("Incoming"), tag + "-old.eml");
            foreach (string file in new[] { old, recent, incoming })
                File.WriteAllText(file, "x");
            // Creation and write times are both set 31 days back, so the file is old by either
            // time.
            foreach (string file in new[] { old, incoming })
            {
                File.SetCreationTime(file, DateTime.Now.AddDays(-31));
                File.SetLastWriteTime(file, DateTime.Now.AddDays(-31));
            }
            // Two receipts, 31 and 29 days old, on either side of the thirty-day limit.
            foreach (int days in new[] { 31, 29 })
                Db.Exec("INSERT INTO kasadmin.SDReceipt (id, ref, partitionId, sdTimeStamp) VALUES (@id, @ref, 1, DATEADD(day, -@days, GETDATE()))",
                    "@id", Db.NewId(), "@ref", tag + days, "@days", days);

            Send("HandleFileCleanup", "");

            Assert.False(File.Exists(old));
            Assert.True(File.Exists(recent));
            // An old file in Incoming is kept; only files directly in the mail log are purged.
            Assert.True(File.Exists(incoming));
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDReceipt WHERE ref = @ref", "@ref", tag + 31));
            Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDReceipt WHERE ref = @ref", "@ref", tag + 29));
            // The cleanup leaves this file, so the test removes it from the shared Incoming
            // folder.
            File.Delete(incoming);
        }

        /// <summary>The desk of partition 1 that ticket requests go to (the alarm desk of kasadmin.SDEmailStatus).</summary>
        private static void AlarmDesk(string desk)
        {
            // Replaces partition 1's status row: the poll interval is 2, and ticket requests go to
            // the given desk.
            Db.Exec("DELETE FROM kasadmin.SDEmailStatus WHERE partitionId = 1; " +
                    "INSERT INTO kasadmin.SDEmailStatus (id, ref, partitionId, pollInterval, ticRequestServiceDeskFK) " +
                    "VALUES (@id, 'Std', 1, 2, (SELECT id FROM kasadmin.orgServDeskDefn WHERE ref = @desk AND partitionId = 1))", "@id", Db.NewId(), "@desk", desk);
        }

        [Fact]
        public void TicketRequestsBecomeLinkedTicketsAndAutoCloseClosesThem()
        {
            string desk = "Tr" + Db.NewId() % 100000000;
            TicketJobTests.Desk(desk);
            AlarmDesk(desk);
            decimal request = Db.NewId();
            Db.Exec("INSERT INTO dbo.ticRequest (id, partitionId, subj, body, submitterEmailAddr, submitterName, assocMachineID, sourceType) " +
                    "VALUES (@id, 1, @subj, 'Disk C: is 95% full', 'agent@example.com', 'Monitor', '', 'Alarm')", "@id", request, "@subj", desk + " disk space");

            // The reader turns the request row into a ticket on the alarm desk, using its subject
            // as the summary.
            string output = Send("HandleTicRequestReader", "");
            string number = Number(desk, desk + " disk space");

            Assert.True(number != null, output);
            // The link is kept both ways: a ticRequestTicket row and sdIncidentRef on the request
            // itself.
            Assert.Equal(number, Db.Scalar<string>("SELECT ticId FROM dbo.ticRequestTicket WHERE ticRequestFK = @id", "@id", request));
            Assert.Equal(number, Db.Scalar<string>("SELECT sdIncidentRef FROM dbo.ticRequest WHERE id = @id", "@id", request));

            // A second close of the closed ticket leaves it untouched.
            foreach (string note in new[] { "Alarm cleared", "Cleared again" })
            {
                Db.Exec("INSERT INTO dbo.ticRequestAutoClose (id, partitionId, ticRequestFK, adminId, closeNote) VALUES (@id, 1, @request, 1, @note)",
                    "@id", Db.NewId(), "@request", request, "@note", note);
                output = Send("HandleTicRequestReader", "");
            }

            Assert.True(Db.Scalar<string>("SELECT s.codeRef FROM kasadmin.SDIncident i JOIN kasadmin.SDStatus s ON s.id = i.sdStatusFK WHERE i.ref = @ref", "@ref", number) == "Closed", output);
            Assert.True(HasNote(number, "Alarm cleared"));
            Assert.False(HasNote(number, "Cleared again"), output);
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM dbo.ticRequestAutoClose WHERE ticRequestFK = @id", "@id", request));
        }

        [Fact]
        public void QueuedTicketRequestBecomesATicketAndRecordsItsNumber()
        {
            string desk = "Qr" + Db.NewId() % 100000000;
            TicketJobTests.Desk(desk);
            decimal request = Db.NewId();
            Db.Exec("INSERT INTO JALDETRO.QueuedTicketRequest (id, partitionId, serviceDeskName, subj, submitterEmailAddr, submitterName, xmlCommand) " +
                    "VALUES (@id, 1, @desk, 'Queued', 'ann@example.com', 'Ann Lee', @xml)", "@id", request, "@desk", desk,
                "@xml", "<Incident xmlns=\"http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd\"><ServiceDeskName>" + desk +
                        "</ServiceDeskName><Summary>Queued printer ticket</Summary><Submitter>Ann Lee</Submitter><Status>Open</Status></Incident>");
            // The partition's ticket request map procedure runs on it.
            AlarmDesk(desk);
            Db.Exec("UPDATE kasadmin.SDEmailStatus SET ticRequestMapProcFK = @map WHERE partitionId = 1", "@map", Procedure(desk + " map", Step("Statement", "AddNote", "NoteText", "Mapped queued")));

            string output = Send("HandleQueuedTicketRequestReader", "");
            Db.Exec("UPDATE kasadmin.SDEmailStatus SET ticRequestMapProcFK = NULL WHERE partitionId = 1");
            string number = Number(desk, "Queued printer ticket");

            Assert.True(number != null, output);
            // The queued row records the number of the ticket made from its xmlCommand.
            Assert.Equal(number, Db.Scalar<string>("SELECT sdIncidentRef FROM JALDETRO.QueuedTicketRequest WHERE id = @id", "@id", request));
            Assert.True(HasNote(number, "Mapped queued"), output);
        }

        /// <summary>
        /// Namespace of the procedure XML; Procedure puts it on the Block element.
        /// </summary>
        private const string Scripting = "http://www.pridavex.com/vsa/2008/12/Scripting";

        /// <summary>
        /// Stores the steps as a procedure body inside a Block in the Scripting namespace, and
        /// returns the id used as a procedure key.
        /// </summary>
        private static decimal Procedure(string name, string steps)
        {
            decimal id = Db.NewId();
            Db.Exec("INSERT INTO kasadmin.KProc (id, ref, partitionId, procBody) VALUES (@id, @ref, 1, @body)",
                "@id", id, "@ref", name, "@body", "<Block xmlns=\"" + Scripting + "\">" + steps + "</Block>");
            return id;
        }

        /// <summary>
        /// The parameters are name/value pairs, so their count must be even; an odd count reads
        /// past the end. For example, Step("Statement", "AddNote", "NoteText", "x") gives
        /// &lt;Statement name="AddNote"&gt;&lt;Parameter name="NoteText"
        /// value="x"/&gt;&lt;/Statement&gt;.
        /// </summary>
        private static string Step(string element, string name, params string[] parameters)
        {
            var text = new System.Text.StringBuilder("<" + element + " name=\"" + name + "\">");
            for (int i = 0; i < parameters.Length; i += 2)
                text.Append("<Parameter name=\"" + parameters[i] + "\" value=\"" + parameters[i + 1] + "\"/>");
            return text.Append("</" + element + ">").ToString();
        }

        [Fact]
        public void EmailProcedureStepsMapTheReceiptCancelADuplicateReopenAndQueueAReply()
        {
            string desk = "Pr" + Db.NewId() % 100000000;
            TicketJobTests.Desk(desk);
            string login = desk.ToLower() + "@desk.local";
            // The map procedure: a closed ticket whose status test on the email holds is reopened;
            // a subject containing "urgent" sets the status to Waiting; the custom property
            // Location becomes "Floor 3"; a note and a reply use the [$...$] placeholders.
            decimal map = Procedure(desk + " map",
                "<If>" + Step("Condition", "IsTicketClosed") + "<Then><If>" + Step("Condition", "TestIncidentPropertyInEmail", "PropertyName", "Status", "Condition", "EndsWith", "Value", "Closed") +
                "<Then>" + Step("Statement", "ReopenTicket") + "</Then></If></Then></If>" +
                "<If>" + Step("Condition", "TestIncidentProperty", "PropertyName", "Subject", "Condition", "Contains", "Value", "urgent") +
                "<Then>" + Step("Statement", "AssignIncidentProperty", "PropertyName", "Status", "Value", "Waiting") + "</Then></If>" +
                Step("Statement", "AssignCustomProperty", "PropertyName", "Location", "Value", "Floor 3") +
                Step("Statement", "AddNote", "NoteText", "Mapped from [$SubmitterEmail$]") +
                Step("Statement", "SendEmail", "To", "[$SubmitterEmail$]", "Subject", "Received: [$Subject$]", "Body", "We are on it."));
            // The duplicate procedure cancels creation when a mail with the same subject came
            // within one hour. The second sender's "Printer urgent" therefore makes no second
            // ticket.
            decimal dup = Procedure(desk + " dup",
                "<If>" + Step("Condition", "IsDuplicate", "MatchSubject", "true", "TimeUnits", "1", "TimeInterval", "Hours") +
                "<Then>" + Step("Statement", "CancelTicketCreation") + "</Then></If>");
            decimal reader = Reader(desk, login, false, map, dup);
            Db.Exec("DELETE FROM kasadmin.SDIncidentAdmin WHERE partitionId = 1 AND adminGroupId = 2; " +
                    "INSERT INTO kasadmin.SDIncidentAdmin (id, partitionId, adminGroupId, emailSendDelay) VALUES (@id, 1, 2, 15)", "@id", Db.NewId());
            mail.Deliver(login, "1.eml", Eml("Ann Lee <ann@example.com>", login, "Printer urgent", "Floor 3.", desk + ".1@example.com"));
            mail.Deliver(login, "2.eml", Eml("Bob Day <bob@example.com>", login, "Printer urgent", "Me too.", desk + ".2@example.com"));

            string output = Send("HandleEmlReader", reader.ToString());

            Assert.True(1 == Tickets(desk), output);
            string number = Number(desk, "Printer urgent");
            Assert.Equal("Waiting", Db.Scalar<string>("SELECT s.codeRef FROM kasadmin.SDIncident i JOIN kasadmin.SDStatus s ON s.id = i.sdStatusFK WHERE i.ref = @ref", "@ref", number));
            Assert.True(HasNote(number, "Mapped from ann@example.com"), output);
            // The column that holds the desk's custom field is found first, then used as a
            // bracketed column name in the next query.
            string slot = Db.Scalar<string>("SELECT f.cfvRef FROM JALDETRO.CustomFields f JOIN kasadmin.orgServDeskDefn d ON d.id = f.deskID WHERE d.ref = @desk", "@desk", desk);
            Assert.Equal("Floor 3", Db.Scalar<string>("SELECT v.[" + slot + "] FROM JALDETRO.CustomFieldsValues v JOIN kasadmin.SDIncident i ON i.id = v.entityId WHERE i.ref = @ref", "@ref", number));
            DateTime sendAt = Db.Scalar<DateTime>("SELECT created FROM dbo.Email WHERE toAddress = 'ann@example.com' AND subject = 'Received: Printer urgent'");
            Assert.InRange(sendAt, DateTime.Now.AddMinutes(14), DateTime.Now.AddMinutes(16));

            // Closes the ticket directly in the table, using the status whose ref is the desk
            // name, "||" and "Closed".
            Db.Exec("UPDATE kasadmin.SDIncident SET incidentClosedFlag = 'Y', closedDateTime = GETDATE(), sdStatusFK = (SELECT id FROM kasadmin.SDStatus WHERE ref = @status) WHERE ref = @ref",
                "@status", desk + "||Closed", "@ref", number);
            // This time the ticket number follows ~ticid= without quotes.
            mail.Deliver(login, "3.eml", Eml("Ann Lee <ann@example.com>", login, "Re: ~ticid=" + number, "It jams again.", desk + ".3@example.com"));
            output = Send("HandleEmlReader", reader.ToString());

            Assert.True(Db.Scalar<string>("SELECT incidentClosedFlag FROM kasadmin.SDIncident WHERE ref = @ref", "@ref", number) == "N", output);
            Assert.Null(Db.Scalar<object>("SELECT closedDateTime FROM kasadmin.SDIncident WHERE ref = @ref", "@ref", number));
            Assert.True(HasNote(number, "It jams again."), output);
            // The map procedure also ran on the reply: exactly one queued email with a "Received:
            // Re:" subject is linked to the ticket, through its id as text in messageId.
            Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDEmailIncident e JOIN kasadmin.SDIncident i ON i.id = e.incidentIdFK " +
                "JOIN dbo.Email m ON CAST(m.id AS nvarchar(40)) = e.messageId WHERE i.ref = @ref AND m.subject LIKE 'Received: Re:%'", "@ref", number));
        }
    }
}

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
        private readonly Process process;

        public MailServerFixture()
        {
            Pop3Port = int.Parse(Environment.GetEnvironmentVariable("POP3_PORT") ?? "11110");
            ImapPort = int.Parse(Environment.GetEnvironmentVariable("IMAP_PORT") ?? "11143");
            Root = Path.Combine(Path.GetTempPath(), "mail-" + Db.NewId());
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(repo, "run.sh")))
                repo = Path.GetDirectoryName(repo.TrimEnd(Path.DirectorySeparatorChar));
            var start = new ProcessStartInfo("dotnet", string.Format("\"{0}\" --root \"{1}\" --pop3 {2} --imap {3}",
                Path.Combine(repo, "stubs/MailServer/bin/Release/net10.0/MailServer.dll"), Root, Pop3Port, ImapPort))
            { UseShellExecute = false, RedirectStandardOutput = true };
            process = Process.Start(start);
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
            File.WriteAllText(Path.Combine(Root, user, name), eml.Replace("\r\n", "\n").Replace("\n", "\r\n"));
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
        }
    }

    public class EmailJobTests : IClassFixture<MailServerFixture>
    {
        private readonly MailServerFixture mail;

        public EmailJobTests(MailServerFixture mail)
        {
            this.mail = mail;
        }

        internal static string Eml(string from, string to, string subject, string body, string messageId, string extraHeaders = "")
        {
            return "From: " + from + "\nTo: " + to + "\nSubject: " + subject + "\nMessage-ID: <" + messageId + ">\nDate: " +
                DateTime.Now.ToString("R") + "\n" + extraHeaders + "MIME-Version: 1.0\nContent-Type: text/plain; charset=utf-8\n\n" + body + "\n";
        }

        /// <summary>An email reader of partition 1 on the desk, reading the login's mailbox over POP3 or IMAP; returns its id.</summary>
        internal decimal Reader(string desk, string login, bool imap, decimal? mapProc = null, decimal? dupProc = null)
        {
            decimal id = Db.NewId();
            Db.Exec("UPDATE kasadmin.orgServDeskDefn SET defaultServDeskDefnFlag = 'Y' WHERE ref = @desk AND partitionId = 1", "@desk", desk);
            Db.Exec("INSERT INTO kasadmin.SDEmailConfigure (id, ref, partitionId, emailAddress, hostName, hostType, hostPort, hostLoginName, hostLoginPassword, " +
                    "useSSLFlag, hostReply, parseHtmlFlag, kProcReceiptMapFK, kProcReceiptDupFK, defaultServiceDeskFK, disableReaderFlag) " +
                    "VALUES (@id, @login, 1, @login, '127.0.0.1', @type, @port, @login, 'secret', 'N', @login, 'N', @map, @dup, " +
                    "(SELECT id FROM kasadmin.orgServDeskDefn WHERE ref = @desk AND partitionId = 1), 'N')",
                "@id", id, "@login", login, "@type", imap ? "IMAP" : "POP3", "@port", imap ? mail.ImapPort : mail.Pop3Port,
                "@map", (object)mapProc, "@dup", (object)dupProc, "@desk", desk);
            return id;
        }

        [Fact]
        public void ProcessEmailEventTurnsMailOfAPop3ReaderIntoTickets()
        {
            string desk = "Em" + Db.NewId() % 100000000;
            TicketJobTests.Desk(desk);
            string login = desk.ToLower() + "@desk.local";
            Reader(desk, login, false);
            mail.Deliver(login, "1.eml", Eml("Ann Lee <ann@example.com>", login, "Printer jams", "The printer on floor 2 jams.", desk + ".1@example.com"));
            mail.Deliver(login, "2.eml", Eml("Bob Day <bob@example.com>", login, "No network", "Cable unplugged?", desk + ".2@example.com"));

            int ev = Jobs.AddEvent("ServiceDeskProcessEmail.ServiceDesk.ProcessEmail.ProcessEmail", "1", 20, 2, DateTime.Now.AddMinutes(-1), null);
            string output;
            using (Jobs.Setting("LogLevel", "Debug")) output = Jobs.Events();
            Jobs.DropEvent(ev);

            Assert.True(2 == Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncident i JOIN kasadmin.orgServDeskDefn d ON d.id = i.orgServDeskDefnFK WHERE d.ref = @desk", "@desk", desk), output);
            Assert.Equal("ann@example.com", Db.Scalar<string>("SELECT submitterEmailAddr FROM kasadmin.SDIncident WHERE sdSummary = 'Printer jams' AND ref LIKE @p", "@p", desk + "%"));
            Assert.Empty(Directory.GetFiles(Path.Combine(mail.Root, login)));
        }
    }
}

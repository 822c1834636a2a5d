// The ticket page (008) as ASP.NET runs it: the web root's pages and controls served by the xsp4 stand-in
// (stubs/WebServer) from a copy of web/, for a session row the test inserts. Save works on a ticket made through the
// ticket API (007), which the page loads (rGetIncident); the other tests put the ticket the page works on in the
// ASP.NET session as the page keeps it, by a page of the test's own (Seed.aspx) that takes the ticket's XML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Pridavex.Model.ServiceDesk;
using Xunit;

namespace ServiceDesk.Tests
{
    /// <summary>
    /// Class fixture of TicketPageTests: xUnit builds one instance for all the class's tests, so
    /// every test shares the same running server and the same copied web root, and Dispose runs
    /// once after the last of them.
    /// </summary>
    public sealed class TicketSite : IDisposable
    {
        /// <summary>
        /// Page written into the copied root only. It reads the request body as the XML of an
        /// Incident, deserializes it and stores it in the caller's session under "TicketState",
        /// with WorkingNotes a new list holding the incident's own Note objects. An incident
        /// without notes makes the List constructor throw.
        /// </summary>
        private const string SeedPage = @"<%@ Page Language=""C#"" %>
<script runat=""server"">
    protected void Page_Load(object sender, EventArgs e)
    {
        string xml = new System.IO.StreamReader(Request.InputStream).ReadToEnd();
        var incident = (Pridavex.Model.ServiceDesk.Incident)Hermes.Util.DeSerializeObject(xml, typeof(Pridavex.Model.ServiceDesk.Incident));
        Session[""TicketState""] = new Pridavex.ServiceDesk.Web.TicketState { CurrentIncident = incident, WorkingNotes = new System.Collections.Generic.List<Pridavex.Model.ServiceDesk.Note>(incident.Notes) };
    }
</script>";

        private readonly WebServer.Server server;
        private readonly string root;
        public readonly string Url;

        public TicketSite()
        {
            // The tests must run from a directory somewhere below the one holding web/web.config.
            // Each pass strips one directory level until that file is found.
            string web = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(web, "web", "web.config")))
                web = Path.GetDirectoryName(web.TrimEnd(Path.DirectorySeparatorChar));
            // The copy's folder name carries a fresh platform id, so a copy left by another run is
            // never reused or overwritten.
            root = Path.Combine(Path.GetTempPath(), "sdweb" + Db.NewId());
            Copy(Path.Combine(web, "web"), root);
            File.WriteAllText(Path.Combine(root, "Seed.aspx"), SeedPage);
            // Binding to port 0 lets the operating system pick a free loopback port. The listener
            // is stopped at once so the web server can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The web root's application domain reads the tests' platform settings, as the server's own do (PLATFORM_SETTINGS).
            Environment.SetEnvironmentVariable("PLATFORM_SETTINGS", Hermes.PlatformSettings.SettingsFile);
            // Started only after the environment variable is set, so the web root's application
            // domain sees PLATFORM_SETTINGS when it starts.
            server = WebServer.Server.Start(root, "127.0.0.1", port);
            Url = "http://127.0.0.1:" + port + "/";
        }

        /// <summary>
        /// Recursive copy of files and then subfolders. The target tree is new, so File.Copy never
        /// meets an existing file.
        /// </summary>
        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from))
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        /// <summary>
        /// The server is stopped before its root is deleted, because it serves files from that
        /// folder.
        /// </summary>
        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(root, true);
        }
    }

    /// <summary>One browser: its own cookies, so its own ASP.NET session.</summary>
    public class Browser
    {
        /// <summary>
        /// Kept for the Browser's whole life, so the ASP.NET session cookie set by one request goes
        /// with every later Send and PostBack.
        /// </summary>
        private readonly CookieContainer cookies = new CookieContainer();
        /// <summary>
        /// Status code of the last response only; each Send overwrites it.
        /// </summary>
        public int Status;

        /// <summary>
        /// With no body the request is a GET. With a body it is a POST of the UTF-8 bytes with the
        /// content type given.
        /// </summary>
        public string Send(string url, string contentType = null, string body = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.CookieContainer = cookies;
            // Five minutes, in milliseconds.
            request.Timeout = 300000;
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = contentType;
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                using (Stream stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
            }
            HttpWebResponse response;
            // Error statuses such as 403 come back as a WebException that carries the response.
            // That response is read like any other, so Status and the body are still set. Failures
            // with no response, such as a timeout, still throw.
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                Status = (int)response.StatusCode;
                return reader.ReadToEnd();
            }
        }

        /// <summary>Posts the page's form back with the fields given, as a browser submits it.</summary>
        public string PostBack(string url, string page, params string[] fields)
        {
            var form = new List<string>();
            // The view state and event validation are read from the page the browser last got;
            // ASP.NET checks the postback against them. If the page has no such field, the regex
            // group is empty and the field is sent with an empty value.
            foreach (string hidden in new[] { "__VIEWSTATE", "__EVENTVALIDATION" })
                form.Add(hidden + "=" + WebUtility.UrlEncode(Regex.Match(page, "id=\"" + hidden + "\" value=\"([^\"]*)\"").Groups[1].Value));
            // The fields come in name, value pairs. An odd count makes fields[i + 1] go past the
            // end and throw.
            for (int i = 0; i < fields.Length; i += 2)
                form.Add(WebUtility.UrlEncode(fields[i]) + "=" + WebUtility.UrlEncode(fields[i + 1]));
            return Send(url, "application/x-www-form-urlencoded", string.Join("&", form));
        }
    }

    public class TicketPageTests : IClassFixture<TicketSite>
    {
        private readonly TicketSite site;

        public TicketPageTests(TicketSite site) { this.site = site; }

        /// <summary>
        /// With idSpecified set, XmlSerializer writes the id. The page then names the notes after
        /// it: ids 1, 2 and 3 give note1, note2 and note3, as the tests expect.
        /// </summary>
        private static Note NewNote(decimal id, string text, bool hidden)
        {
            return new Note { id = id, idSpecified = true, Text = text, Hidden = hidden, User = "tech" };
        }

        /// <summary>A browser signed in to a new partition's session, working on a ticket with three notes (the second hidden).</summary>
        private string OpenTicket(Browser browser, bool viewHiddenNotes = false, CustomFieldType[] customFields = null)
        {
            // Every call makes a new partition and a session in it, so tests do not see each
            // other's tickets. The session id also forms the ticket number; for example, session
            // 5001 gives STD-5001.
            decimal session = Sessions.Add(Jobs.NewPartition(), 2);
            var incident = new Incident
            {
                ServiceDeskName = "Standard", IncidentNumber = "STD-" + session, Summary = "Printer down",
                Notes = new[] { NewNote(1, "Paper <b>jam</b>", false), NewNote(2, "Secret note", true), NewNote(3, "Third note", false) },
                ServiceDeskDefinition = new ServiceDeskDefinition
                {
                    AccessRights = new[] { new AccessRights { ViewHiddenNotes = viewHiddenNotes } },
                    CustomFields = customFields,
                },
            };
            // Seed.aspx is called with the same Browser that opens the page. Its session cookie
            // ties the seeded ticket state to the page requests that follow; another Browser would
            // not see it.
            browser.Send(site.Url + "Seed.aspx", "text/xml", Hermes.Util.SerializeObject(incident));
            return site.Url + "vsaPres/sd/forms/ShowTicket.aspx?SessionID=" + session + "&IncidentNumber=" + incident.IncidentNumber;
        }

        [Fact]
        public void TheNotesGridHidesShowsAndDeletesNotesInTheTicketStateAndLoadNotesListsThem()
        {
            var browser = new Browser();
            string url = OpenTicket(browser);
            string page = browser.Send(url);
            // The hidden note2 is not listed for this user, as LoadNotes leaves it out.
            Assert.Equal(2, Regex.Matches(page, "note=\"note\\d\"").Count);
            Assert.DoesNotContain("Secret note", page);

            // The commands ride on the query string of the same page URL. They change only the
            // ticket state kept in the session.
            browser.Send(url + "&Command=HideOrShowNote&Value=note1");
            browser.Send(url + "&Command=DeleteNote&Value=note3");
            string notes = browser.Send(url + "&Command=LoadNotes");

            // note1 is shown as hidden (pending), note3 is gone, and the hidden note2 is not shown to this user.
            Assert.Matches("id=\"note1\".*CHECKED", notes);
            Assert.Contains("Paper <b>jam</b>", notes);
            Assert.DoesNotContain("note3", notes);
            Assert.DoesNotContain("Secret note", notes);
            // LoadNotes answers with the notes markup alone, not a whole page.
            Assert.DoesNotContain("<html", notes);
            // The ticket state is kept for the next request: the grid shows the same pending changes.
            page = browser.Send(url);
            Assert.Matches("note=\"note1\" bgcolor=\"#FFCC00\"", page);
            Assert.DoesNotContain("Third note", page);
            // Showing note1 again undoes the pending change.
            browser.Send(url + "&Command=HideOrShowNote&Value=note1");
            Assert.DoesNotContain("CHECKED", browser.Send(url + "&Command=LoadNotes"));
        }

        [Fact]
        public void TheCustomFieldsShowAnInputForEachCustomFieldOfTheDesk()
        {
            var browser = new Browser();
            string url = OpenTicket(browser, customFields: new[]
            {
                new CustomFieldType { Caption = "Site", FieldFormat = FieldFormat.List, Values = new[] { new RefItem { @ref = "A", Value = "Site A" }, new RefItem { @ref = "B", Value = "Site B" } } },
                new CustomFieldType { Caption = "Urgent", FieldFormat = FieldFormat.Boolean },
                new CustomFieldType { Caption = "Room", FieldFormat = FieldFormat.NVarChar },
            });

            string page = browser.Send(url);

            // Singleline lets .*? run across line breaks. The lazy match stops at the first
            // </table> after the custom fields table opens.
            string table = Regex.Match(page, "<table id=\"customFields_tblControls\".*?</table>", RegexOptions.Singleline).Value;
            Assert.Matches("Site:</td><td><select[^>]*>\\s*<option value=\"A\">Site A</option>\\s*<option value=\"B\">Site B</option>", table);
            Assert.Matches("Urgent:</td><td><input [^>]*type=\"checkbox\"", table);
            Assert.Matches("Room:</td><td><input [^>]*type=\"text\"", table);
            // Two fields a row.
            Assert.Equal(2, Regex.Matches(table, "<tr>").Count);
        }

        [Fact]
        public void TheDatePickerPostsTheDateBackAndTheTicketStateKeepsIt()
        {
            var browser = new Browser();
            string url = OpenTicket(browser);
            string page = browser.Send(url);

            // Names with $ are the posted names of the date, time and hidden-time controls inside
            // the promisedDate control. btnApply is sent as the clicked button.
            page = browser.PostBack(url, page, "promisedDate$DateTextBox", "12/24/2026", "promisedDate$TimeDropDownList", "10:30:00 am",
                "promisedDate$hiddenTime", "10:30:00 am", "btnApply", "Apply");
            Assert.Equal(200, browser.Status);
            Assert.Contains("value=\"12/24/2026\" name=\"promisedDate$DateTextBox\"", page);

            // A new request of the page shows the kept date; a date the mask rejects is not kept.
            page = browser.Send(url);
            Assert.Contains("value=\"12/24/2026\" name=\"promisedDate$DateTextBox\"", page);
            Assert.Contains("<option selected=\"selected\" value=\"10:30:00 am\">", page);
            // The day is given in the month's place, so the mask rejects it: the validator's red
            // asterisk shows, and the next GET still shows the date kept before.
            page = browser.PostBack(url, page, "promisedDate$DateTextBox", "31/12/2026", "promisedDate$hiddenTime", "10:30:00 am", "btnApply", "Apply");
            Assert.Contains("id=\"promisedDate_DateValidator\" style=\"color:Red;\">*</span>", page);
            Assert.Contains("value=\"12/24/2026\"", browser.Send(url));
        }

        [Fact]
        public void SaveSendsTheKeptChangesOfATicketMadeThroughTheApi()
        {
            // The remainder keeps at most eight digits of the fresh id, so each run gets its own
            // desk name.
            string desk = "Tp" + Db.NewId() % 100000000;
            TicketJobTests.Desk(desk);
            string number = TicketJobTests.Create(desk, "Toner low", "<Notes><Note><Text>Ordered toner</Text></Note><Note><Text>Wrong model</Text></Note></Notes>");
            // Finds a note's activity id by the ticket number and the exact note text. If there is
            // no row, Db.Scalar gives 0.
            Func<string, decimal> note = text => Db.Scalar<decimal>("SELECT a.id FROM kasadmin.SDIncidentActivity a JOIN kasadmin.SDIncident i ON i.id = a.sdIncidentFK WHERE i.ref = @n AND a.sdNote = @t", "@n", number, "@t", text);
            decimal ordered = note("Ordered toner"), wrong = note("Wrong model");
            var browser = new Browser();
            // Partition 1 is where TicketJobTests makes its desks and tickets. This page loads the
            // ticket itself, with no seeding.
            string url = site.Url + "vsaPres/sd/forms/ShowTicket.aspx?SessionID=" + Sessions.Add(1, 2) + "&IncidentNumber=" + number;

            // This page is fetched before the commands, and its view state is what the save posts
            // back. The commands change only the session's ticket state.
            string page = browser.Send(url);
            browser.Send(url + "&Command=HideOrShowNote&Value=note" + ordered);
            browser.Send(url + "&Command=DeleteNote&Value=note" + wrong);
            // btnSave, unlike btnApply, writes the kept changes (hidden note, deleted note,
            // promised date) to the database, as the asserts that follow check.
            browser.PostBack(url, page, "promisedDate$DateTextBox", "12/24/2026", "promisedDate$TimeDropDownList", "10:30:00 am", "promisedDate$hiddenTime", "10:30:00 am", "btnSave", "Save");

            Assert.Equal("Y", Db.Scalar<string>("SELECT hiddenFlag FROM kasadmin.SDIncidentActivity WHERE id = @id", "@id", ordered));
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncidentActivity WHERE id = @id", "@id", wrong));
            Assert.Equal("Open", Db.Scalar<string>("SELECT s.codeRef FROM kasadmin.SDIncident i JOIN kasadmin.SDStatus s ON s.id = i.sdStatusFK WHERE i.ref = @n", "@n", number));
            Assert.Equal(new DateTime(2026, 12, 24, 10, 30, 0), Db.Scalar<DateTime>("SELECT promiseDateTime FROM kasadmin.SDIncident WHERE ref = @n", "@n", number));
            // Loaded anew, a note's time is written as the session's header formats it (PluginProxy).
            DateTime created = Db.Scalar<DateTime>("SELECT creationDateTime FROM kasadmin.SDIncidentActivity WHERE id = @id", "@id", ordered);
            // The time is shown in the invariant format used here; for example, 14:05 appears as
            // 02:05 PM after the date.
            Assert.Contains(created.ToString("MM/dd/yyyy hh:mm tt", System.Globalization.CultureInfo.InvariantCulture), browser.Send(url));
        }

        [Fact]
        public void TheGridPagesThroughTheTicketsAndItsLastPageKeepsNoNext()
        {
            decimal pid = Jobs.NewPartition();
            decimal desk = Jobs.AddDesk(pid, "Grid" + pid);
            // Twelve tickets on a page of ten give one full page and a second page of two.
            for (int i = 0; i < 12; i++)
                Jobs.AddTicket(pid, desk, null);
            var browser = new Browser();
            string url = site.Url + "vsaPres/sd/forms/Tickets.aspx?SessionID=" + Sessions.Add(pid, 2);
            // Finds the full posted name of the image button whose name ends with the given text,
            // and posts its .x and .y click coordinates. Those are the fields a browser sends for
            // an image input.
            Func<string, string, string> click = (page, name) =>
            {
                string button = Regex.Match(page, "name=\"([^\"]*" + name + ")\"").Groups[1].Value;
                return browser.PostBack(url, page, button + ".x", "1", button + ".y", "1");
            };

            string first = browser.Send(url);
            string last = click(first, "btnPagerNext");

            Assert.Contains("Viewing: 1-10 of 12", first);
            // Each ticket number links as T followed by digits, so this counts the rows of the
            // page.
            Assert.Equal(10, Regex.Matches(first, ">T\\d+</a>").Count);
            Assert.Contains("Viewing: 11-12 of 12", last);
            Assert.Equal(2, Regex.Matches(last, ">T\\d+</a>").Count);
            // The last page's next does nothing: it stays there, and previous goes back one page.
            string after = click(last, "btnPagerNext");
            Assert.Contains("Viewing: 11-12 of 12", after);
            Assert.Contains("Viewing: 1-10 of 12", click(after, "btnPagerPrev"));
        }

        [Fact]
        public void ARequestWithoutASignedInSessionIsRefused()
        {
            var browser = new Browser();

            // No session row has this id, so the request is answered 403 without the notes table.
            string answer = browser.Send(site.Url + "vsaPres/sd/forms/ShowTicket.aspx?SessionID=999999999999&IncidentNumber=STD-1&Command=LoadNotes");

            Assert.Equal(403, browser.Status);
            Assert.DoesNotContain("<table", answer);
        }
    }
}

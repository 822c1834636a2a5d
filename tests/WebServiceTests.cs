// The web service (019): its [WebMethod]s called on the class as the ASMX handler calls them, for a session
// row (dbo.appSession) the test inserts; the ticket methods go over the bus to the ticket API (007).
using System;
using System.Linq;
using Pridavex.Model.ServiceDesk;
using Pridavex.ServiceDesk.WebService;
using Xunit;

namespace ServiceDesk.Tests
{
    public static class Sessions
    {
        /// <summary>A signed-in session of the partition's admin 1 under the scope (and role 2).</summary>
        public static decimal Add(decimal partitionId, decimal scopeId)
        {
            // Reducing the new id modulo one billion keeps every session id this helper makes
            // below 1000000000; for example 12345678901234 becomes 678901234, so the id
            // 999999999999 used in the refusal test can never match one of these rows.
            decimal id = Db.NewId() % 1000000000;
            // The row is written straight into dbo.appSession with admin 1 and group 2 fixed, so a
            // test gets a signed-in session without going through sign-in; only the partition and
            // the scope vary with the caller.
            Db.Exec("INSERT INTO dbo.appSession (appSessionId, adminId, partitionId, adminScopeFK, adminGroupID) VALUES (@id, 1, @p, @scope, 2)",
                "@id", id, "@p", partitionId, "@scope", scopeId);
            return id;
        }

        /// <summary>
        /// Adds a named scope to a partition, stored with the name as its ref and internalCode 0,
        /// so a test can later look the scope up by name.
        /// </summary>
        public static decimal AddScope(decimal partitionId, string name)
        {
            // Unlike the session id, this id is used as returned and not reduced.
            decimal id = Db.NewId();
            Db.Exec("INSERT INTO dbo.adminScope (id, ref, partitionId, internalCode) VALUES (@id, @ref, @p, 0)", "@id", id, "@ref", name, "@p", partitionId);
            return id;
        }
    }

    /// <summary>
    /// Each test builds its own desks, sessions or partitions with unique names, so tests do not
    /// depend on what other tests left in the database.
    /// </summary>
    public class WebServiceTests
    {
        [Fact]
        public void GetServiceDesksListsTheDesksOfTheSessionsScopeAndAddServDeskToScopeAddsOne()
        {
            // A fresh partition means GetServiceDesks can only list the two desks added here.
            decimal pid = Jobs.NewPartition();
            // Suffixing the partition id makes the desk names unique across runs.
            decimal deskA = Jobs.AddDesk(pid, "WsA" + pid), deskB = Jobs.AddDesk(pid, "WsB" + pid);
            // Only deskB is flagged as default, which the IsDefault assertion below expects as
            // false then true.
            Db.Exec("UPDATE kasadmin.orgServDeskDefn SET defaultServDeskDefnFlag = 'Y' WHERE id = @id", "@id", deskB);
            Sessions.AddScope(pid, "Techs" + pid);
            // The master session uses scope 2, while the techs session uses the new scope, whose
            // id is read back from dbo.adminScope by its ref.
            decimal master = Sessions.Add(pid, 2), techs = Sessions.Add(pid, Db.Scalar<decimal>("SELECT id FROM dbo.adminScope WHERE ref = @r", "@r", "Techs" + pid));
            // The ASMX handler makes a new instance of the class for every call.

            GetServiceDesksResponse all = new vsaServiceDeskWS().GetServiceDesks(new GetServiceDesksRequest { SessionID = master });
            Assert.Null(all.ErrorMessage);
            // The desks are expected in the order they were added.
            Assert.Equal(new[] { deskA, deskB }, all.ServiceDesks.Select(d => d.ServiceDeskID));
            Assert.Equal(new[] { false, true }, all.ServiceDesks.Select(d => d.IsDefault));
            // The new scope has no desks yet, so its session gets an empty list rather than an
            // error.
            Assert.Empty(new vsaServiceDeskWS().GetServiceDesks(new GetServiceDesksRequest { SessionID = techs }).ServiceDesks);

            // The desk and the scope are named, not given by id, and the call is made with the
            // master session.
            AddServDeskToScopeResponse added = new vsaServiceDeskWS().AddServDeskToScope(new AddServDeskToScopeRequest { SessionID = master, servDeskName = "WsB" + pid, scopeName = "Techs" + pid });

            Assert.Null(added.ErrorMessage);
            // After the add, the techs session sees exactly the one desk put into its scope.
            Assert.Equal(new[] { "WsB" + pid }, new vsaServiceDeskWS().GetServiceDesks(new GetServiceDesksRequest { SessionID = techs }).ServiceDesks.Select(d => d.ServiceDeskName));
            // An unknown scope is the procedure's error, returned on the response.
            Assert.Contains("Nobody", new vsaServiceDeskWS().AddServDeskToScope(new AddServDeskToScopeRequest { SessionID = master, servDeskName = "WsB" + pid, scopeName = "Nobody" }).ErrorMessage);
        }

        [Fact]
        public void QueueAddIncidentQueuesTheRequestAndLocateQueuedAddIncidentGivesTheTicketNumberOnceTheQueuedReaderRan()
        {
            // Taking the id modulo 100000000 keeps the desk name to "Wq" plus at most eight
            // digits.
            string desk = "Wq" + Db.NewId() % 100000000;
            TicketJobTests.Desk(desk);
            // This session belongs to partition 1 with scope 2, and the queued row is later read
            // with partitionId 1.
            decimal session = Sessions.Add(1, 2);
            var ws = new vsaServiceDeskWS();
            // The summary carries a script tag so the test can check how it is stored in the queue
            // and on the ticket.
            var incident = new Incident { ServiceDeskName = desk, Summary = "Printer <script>x</script> down", Submitter = "Ann", SubmitterEmail = "ann@example.com", Status = "Open" };

            QueueAddIncidentResponse queued = ws.QueueAddIncident(new AddIncidentRequest { SessionID = session, AddSDIncident = incident });
            // No desk named "Nowhere" exists, yet the request is still queued and gets a
            // transaction id.
            QueueAddIncidentResponse noDesk = ws.QueueAddIncident(new AddIncidentRequest { SessionID = session, AddSDIncident = new Incident { ServiceDeskName = "Nowhere", Summary = "Lost" } });

            Assert.Null(queued.ErrorMessage);
            decimal id = queued.TransactionID;
            // The subj column keeps the summary exactly as it was sent.
            Assert.Equal("Printer <script>x</script> down", Db.Scalar<string>("SELECT subj FROM JALDETRO.QueuedTicketRequest WHERE id = @id AND partitionId = 1", "@id", id));
            // In the queued command the script tags have been replaced by p tags and the text is
            // escaped as XML.
            Assert.Contains("&lt;p&gt;x&lt;/p&gt;", Db.Scalar<string>("SELECT xmlCommand FROM JALDETRO.QueuedTicketRequest WHERE id = @id", "@id", id));
            var locate = new LocateQueuedAddIncidentRequest { SessionID = session, TransactionID = id };
            // Until the reader has run, locating the transaction reports it as waiting through
            // ErrorMessage, and no ticket number is given.
            Assert.Equal("TransactionID '" + id + "' has been queued, waiting on completion", ws.LocateQueuedAddIncident(locate).ErrorMessage);

            // The queued request reader job is run through the mail job helper with an empty
            // second argument, which processes the queue.
            EmailJobTests.Send("HandleQueuedTicketRequestReader", "");

            string number = ws.LocateQueuedAddIncident(locate).IncidentNumber;
            // The first ticket on a new desk gets the number desk name plus "-000001".
            Assert.Equal(desk + "-000001", number);
            // The stored ticket summary has p tags where the script tags were.
            Assert.Equal("Printer <p>x</p> down", Db.Scalar<string>("SELECT sdSummary FROM kasadmin.SDIncident WHERE ref = @ref", "@ref", number));
            // The request for a desk that does not exist failed: it waits for another try, with the error.
            LocateQueuedAddIncidentResponse failed = ws.LocateQueuedAddIncident(new LocateQueuedAddIncidentRequest { SessionID = session, TransactionID = noDesk.TransactionID });
            Assert.Equal("TransactionID '" + noDesk.TransactionID + "' has been queued, waiting on completion", failed.ErrorMessage);
            // The failed request reports the same waiting message as a pending one and is told
            // apart by its non-empty ErrorLocation.
            Assert.False(string.IsNullOrEmpty(failed.ErrorLocation));
            // Another partition's session does not see it.
            decimal other = Sessions.Add(Jobs.NewPartition(), 2);
            // A session in a new partition finds no incident number for a transaction queued in
            // partition 1.
            Assert.Null(ws.LocateQueuedAddIncident(new LocateQueuedAddIncidentRequest { SessionID = other, TransactionID = id }).IncidentNumber);
        }

        /// <summary>
        /// One desk in partition 1 is driven through add, update, get, desk definition, both list
        /// calls and paging, all with the same service instance.
        /// </summary>
        [Fact]
        public void TicketsAreAddedUpdatedReadAndListedThroughTheTicketApi()
        {
            string name = "Wt" + Db.NewId() % 100000000;
            TicketJobTests.Desk(name);
            decimal session = Sessions.Add(1, 2);
            var ws = new vsaServiceDeskWS();

            AddIncidentResponse added = ws.AddIncident(new AddIncidentRequest { SessionID = session, AddSDIncident = new Incident { ServiceDeskName = name, Summary = "Mail down", Status = "Open" } });
            Assert.Null(added.ErrorMessage);
            string number = added.AddSDIncidentResponse.IncidentNumber;
            Assert.Equal(name + "-000001", number);

            // The update changes the status to Waiting and adds a hidden note, and both are
            // checked by the GetIncident call below.
            UpdateIncidentResponse updated = ws.UpdateIncident(new UpdateIncidentRequest { SessionID = session, UpdateSDIncident = new Incident
            {
                ServiceDeskName = name, IncidentNumber = number, Summary = "Mail down", Status = "Waiting",
                Notes = new[] { new Note { Text = "Relay rebooted", Hidden = true } },
            } });
            Assert.Null(updated.ErrorMessage);

            // Each optional flag is set together with its Specified companion, so the request asks
            // for both notes and the desk definition.
            GetIncidentResponse got = ws.GetIncident(new GetIncidentReq { SessionID = session, IncidentRequest = new GetIncidentRequest { IncidentNumber = number, IncludeNotes = true, IncludeNotesSpecified = true, IncludeDefinition = true, IncludeDefinitionSpecified = true } });
            Assert.Null(got.ErrorMessage);
            Assert.Equal("Waiting", got.IncidentResponse.Status);
            Assert.Contains(got.IncidentResponse.Notes, n => n.Text == "Relay rebooted" && n.Hidden);

            GetServiceDeskResponse desk = ws.GetServiceDesk(new GetServiceDeskRequest { SessionID = session, ServiceDeskDefinitionRequest = new ServiceDeskDefinitionRequest { ServiceDeskName = name } });
            Assert.Null(desk.ErrorMessage);
            Assert.Equal(name, desk.ServiceDeskDefinitionResponse.Name);

            GetIncidentListResponse list = ws.GetIncidentList(new GetIncidentListRequest { SessionID = session, IncidentListRequest = new IncidentListFilter { ServiceDeskName = name } });
            Assert.Null(list.ErrorMessage);
            Assert.Equal(new[] { "Mail down" }, list.IncidentList.Incident.Select(i => i.Summary));
            // GetIncidentList2 filters by named fields, here the ServiceDeskName field matched
            // against one value.
            GetIncidentList2Response list2 = ws.GetIncidentList2(new GetIncidentList2Request { SessionID = session, IncidentListRequest = new IncidentListFilter2 { Field = new[] { new IncidentListFilterField { fieldName = "ServiceDeskName", Value = new[] { name } } } } });
            Assert.Null(list2.ErrorMessage);
            Assert.Equal(new[] { number }, list2.IncidentList.Incident.Select(i => i.IncidentNumber));

            string second = ws.AddIncident(new AddIncidentRequest { SessionID = session, AddSDIncident = new Incident { ServiceDeskName = name, Summary = "Fax down" } }).AddSDIncidentResponse.IncidentNumber;
            // With the first ticket, the desk now holds three tickets, numbered in the order they
            // were added.
            string third = ws.AddIncident(new AddIncidentRequest { SessionID = session, AddSDIncident = new Incident { ServiceDeskName = name, Summary = "Fan loud" } }).AddSDIncidentResponse.IncidentNumber;
            // With IncidentCount 2 the first page holds the first two tickets.
            var page = ws.GetIncidentList(new GetIncidentListRequest { SessionID = session, IncidentListRequest = new IncidentListFilter { ServiceDeskName = name, IncidentCount = 2, IncidentCountSpecified = true } }).IncidentList;
            Assert.Equal(new[] { number, second }, page.Incident.Select(i => i.IncidentNumber));
            // The page names the third ticket as the next starting point and reports a total of 3;
            // both are joined into one string so that a single assertion checks them.
            Assert.Equal(third + "|3", page.nextStartingIncident + "|" + page.totalIncidents);
            // Starting at the third ticket with the same count returns only that ticket.
            var next = ws.GetIncidentList(new GetIncidentListRequest { SessionID = session, IncidentListRequest = new IncidentListFilter { ServiceDeskName = name, IncidentCount = 2, IncidentCountSpecified = true, StartingIncident = third } }).IncidentList;
            Assert.Equal(new[] { third }, next.Incident.Select(i => i.IncidentNumber));
        }

        [Fact]
        public void GetIncidentLeavesOutHiddenNotesWhereTheDesksAccessRightsDenyThem()
        {
            string name = "Wh" + Db.NewId() % 100000000;
            // The desk definition is changed so that ViewHiddenNotes is false, which should keep
            // hidden notes from some readers.
            DeskJobTests.CreateDesk(name, DeskJobTests.Definition(name, "W" + Db.NewId() % 100000).Replace("<ViewHiddenNotes>true", "<ViewHiddenNotes>false"));
            decimal admin = Sessions.Add(1, 2), helpDesk = Db.NewId() % 1000000000;
            // The help desk session takes its group id from the group named 'Help Desk' in
            // partition 1; if no such group exists, no row is inserted.
            Db.Exec("INSERT INTO dbo.appSession (appSessionId, adminId, partitionId, adminScopeFK, adminGroupID) SELECT @id, 1, 1, 2, adminGroupId FROM dbo.adminGroup WHERE adminGroupName = 'Help Desk' AND partitionId = 1", "@id", helpDesk);
            // One note is visible and one is hidden, so the reads below can be compared.
            var incident = new Incident { ServiceDeskName = name, Summary = "Disk full", Notes = new[] { new Note { Text = "Seen", Hidden = false }, new Note { Text = "Admin password reset", Hidden = true } } };
            string number = new vsaServiceDeskWS().AddIncident(new AddIncidentRequest { SessionID = admin, AddSDIncident = incident }).AddSDIncidentResponse.IncidentNumber;
            var get = new GetIncidentRequest { IncidentNumber = number, IncludeDefinition = true, IncludeDefinitionSpecified = true };

            // The same request is read under the help desk session and under the admin session.
            Incident asHelpDesk = new vsaServiceDeskWS().GetIncident(new GetIncidentReq { SessionID = helpDesk, IncidentRequest = get }).IncidentResponse;
            Incident asAdmin = new vsaServiceDeskWS().GetIncident(new GetIncidentReq { SessionID = admin, IncidentRequest = get }).IncidentResponse;

            Assert.Contains(asHelpDesk.Notes, n => n.Text == "Seen");
            Assert.DoesNotContain(asHelpDesk.Notes, n => n.Hidden);
            // The admin session, group 2, still gets the hidden note.
            Assert.Contains(asAdmin.Notes, n => n.Text == "Admin password reset" && n.Hidden);
        }

        [Fact]
        public void PrimitiveGetServiceDesksTakesAndReturnsTheXmlContract()
        {
            decimal pid = Jobs.NewPartition();
            Jobs.AddDesk(pid, "Prim" + pid);
            decimal session = Sessions.Add(pid, 2);

            // The primitive method takes the request as an XML string wrapped in a req element,
            // with the method element in the vsaServiceDeskWS namespace.
            string text = new vsaServiceDeskWS().PrimitiveGetServiceDesks(
                "<req><GetServiceDesks xmlns=\"vsaServiceDeskWS\"><SessionID>" + session + "</SessionID></GetServiceDesks></req>");

            // The reply is an XML string, which is turned back into the typed response to check
            // it.
            var res = (GetServiceDesksResponse)Hermes.Util.DeSerializeObject(text, typeof(GetServiceDesksResponse));
            // The fresh partition has exactly one desk, so Single holds.
            Assert.Equal("Prim" + pid, res.ServiceDesks.Single().ServiceDeskName);
        }

        [Fact]
        public void ThePrimitiveTicketMethodsTakeAndReturnTheXmlContracts()
        {
            string name = "Wp" + Db.NewId() % 100000000;
            TicketJobTests.Desk(name);
            decimal session = Sessions.Add(1, 2);
            // The builder wraps a method body in the request envelope and binds the sd prefix to
            // the desk definition namespace, which the incident fields use.
            Func<string, string, string> req = (method, body) => "<req><" + method + " xmlns=\"vsaServiceDeskWS\" xmlns:sd=\"http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd\"><SessionID>" +
                                                                 session + "</SessionID>" + body + "</" + method + "></req>";
            var ws = new vsaServiceDeskWS();

            var added = (AddIncidentResponse)Hermes.Util.DeSerializeObject(ws.PrimitiveAddIncident(req("AddIncident",
                "<AddSDIncident><sd:ServiceDeskName>" + name + "</sd:ServiceDeskName><sd:Summary>Fan loud</sd:Summary><sd:Status>Open</sd:Status></AddSDIncident>")), typeof(AddIncidentResponse));
            string number = added.AddSDIncidentResponse.IncidentNumber;
            // The update's reply is not read; the Waiting status is checked through the primitive
            // get instead.
            ws.PrimitiveUpdateIncident(req("UpdateIncident", "<UpdateSDIncident><sd:ServiceDeskName>" + name + "</sd:ServiceDeskName><sd:IncidentNumber>" + number +
                                                              "</sd:IncidentNumber><sd:Summary>Fan loud</sd:Summary><sd:Status>Waiting</sd:Status></UpdateSDIncident>"));
            // Neither notes nor the definition are asked for, so the reply is checked only for its
            // status.
            string got = ws.PrimitiveGetIncident(req("GetIncident", "<IncidentRequest><sd:IncidentNumber>" + number + "</sd:IncidentNumber></IncidentRequest>"));
            string list = ws.PrimitiveGetIncidentList(req("GetIncidentList", "<IncidentListRequest><sd:ServiceDeskName>" + name + "</sd:ServiceDeskName></IncidentListRequest>"));
            string desk = ws.PrimitiveGetServiceDesk(req("GetServiceDesk", "<ServiceDeskDefinitionRequest><sd:ServiceDeskName>" + name + "</sd:ServiceDeskName></ServiceDeskDefinitionRequest>"));

            Assert.Equal(name + "-000001", number);
            Assert.Equal("Waiting", ((GetIncidentResponse)Hermes.Util.DeSerializeObject(got, typeof(GetIncidentResponse))).IncidentResponse.Status);
            Assert.Equal(number, ((GetIncidentListResponse)Hermes.Util.DeSerializeObject(list, typeof(GetIncidentListResponse))).IncidentList.Incident.Single().IncidentNumber);
            Assert.Equal(name, ((GetServiceDeskResponse)Hermes.Util.DeSerializeObject(desk, typeof(GetServiceDeskResponse))).ServiceDeskDefinitionResponse.Name);
        }

        [Fact]
        public void ARequestWithoutASignedInSessionIsRefused()
        {
            decimal pid = Jobs.NewPartition();
            Jobs.AddDesk(pid, "Refused" + pid);
            var ws = new vsaServiceDeskWS();

            // This session id is above the range Sessions.Add produces, so it matches none of the
            // sessions the tests insert.
            GetServiceDesksResponse res = ws.GetServiceDesks(new GetServiceDesksRequest { SessionID = 999999999999m });
            QueueAddIncidentResponse queued = ws.QueueAddIncident(new AddIncidentRequest { SessionID = 999999999999m, AddSDIncident = new Incident { ServiceDeskName = "Refused" + pid } });
            AddIncidentResponse added = ws.AddIncident(new AddIncidentRequest { SessionID = 999999999999m, AddSDIncident = new Incident { ServiceDeskName = "Refused" + pid, Summary = "No" } });

            Assert.Contains("not signed in", res.ErrorMessage);
            // A refused call returns no desk list at all, not an empty one.
            Assert.Null(res.ServiceDesks);
            Assert.Contains("not signed in", queued.ErrorMessage);
            // The refused queue call writes no row for the desk.
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM JALDETRO.QueuedTicketRequest WHERE serviceDeskName = @d", "@d", "Refused" + pid));
            Assert.Contains("not signed in", added.ErrorMessage);
            // The refused add creates no ticket in the new partition.
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncident WHERE partitionId = @p", "@p", pid));
        }
    }
}

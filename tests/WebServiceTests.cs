// The web service (019): its [WebMethod]s called on the class as the ASMX handler calls them, for a session
// row (dbo.appSession) the test inserts; the jobs that go over the bus to the ticket API (007) are not here.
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
            decimal id = Db.NewId() % 1000000000;
            Db.Exec("INSERT INTO dbo.appSession (appSessionId, adminId, partitionId, adminScopeFK, adminGroupID) VALUES (@id, 1, @p, @scope, 2)",
                "@id", id, "@p", partitionId, "@scope", scopeId);
            return id;
        }

        public static decimal AddScope(decimal partitionId, string name)
        {
            decimal id = Db.NewId();
            Db.Exec("INSERT INTO dbo.adminScope (id, ref, partitionId, internalCode) VALUES (@id, @ref, @p, 0)", "@id", id, "@ref", name, "@p", partitionId);
            return id;
        }
    }

    public class WebServiceTests
    {
        [Fact]
        public void GetServiceDesksListsTheDesksOfTheSessionsScopeAndAddServDeskToScopeAddsOne()
        {
            decimal pid = Jobs.NewPartition();
            decimal deskA = Jobs.AddDesk(pid, "WsA" + pid), deskB = Jobs.AddDesk(pid, "WsB" + pid);
            Db.Exec("UPDATE kasadmin.orgServDeskDefn SET defaultServDeskDefnFlag = 'Y' WHERE id = @id", "@id", deskB);
            Sessions.AddScope(pid, "Techs" + pid);
            decimal master = Sessions.Add(pid, 2), techs = Sessions.Add(pid, Db.Scalar<decimal>("SELECT id FROM dbo.adminScope WHERE ref = @r", "@r", "Techs" + pid));
            // The ASMX handler makes a new instance of the class for every call.

            GetServiceDesksResponse all = new vsaServiceDeskWS().GetServiceDesks(new GetServiceDesksRequest { SessionID = master });
            Assert.Null(all.ErrorMessage);
            Assert.Equal(new[] { deskA, deskB }, all.ServiceDesks.Select(d => d.ServiceDeskID));
            Assert.Equal(new[] { false, true }, all.ServiceDesks.Select(d => d.IsDefault));
            Assert.Empty(new vsaServiceDeskWS().GetServiceDesks(new GetServiceDesksRequest { SessionID = techs }).ServiceDesks);

            AddServDeskToScopeResponse added = new vsaServiceDeskWS().AddServDeskToScope(new AddServDeskToScopeRequest { SessionID = master, servDeskName = "WsB" + pid, scopeName = "Techs" + pid });

            Assert.Null(added.ErrorMessage);
            Assert.Equal(new[] { "WsB" + pid }, new vsaServiceDeskWS().GetServiceDesks(new GetServiceDesksRequest { SessionID = techs }).ServiceDesks.Select(d => d.ServiceDeskName));
            // An unknown scope is the procedure's error, returned on the response.
            Assert.Contains("Nobody", new vsaServiceDeskWS().AddServDeskToScope(new AddServDeskToScopeRequest { SessionID = master, servDeskName = "WsB" + pid, scopeName = "Nobody" }).ErrorMessage);
        }

        [Fact]
        public void QueueAddIncidentQueuesTheRequestAndLocateQueuedAddIncidentGivesItsState()
        {
            decimal pid = Jobs.NewPartition();
            decimal session = Sessions.Add(pid, 2);
            var ws = new vsaServiceDeskWS();
            var incident = new Incident { ServiceDeskName = "Queue" + pid, Summary = "Printer <script>x</script> down", Submitter = "Ann", SubmitterEmail = "ann@example.com" };

            QueueAddIncidentResponse queued = ws.QueueAddIncident(new AddIncidentRequest { SessionID = session, AddSDIncident = incident });

            Assert.Null(queued.ErrorMessage);
            decimal id = queued.TransactionID;
            Assert.Equal("Printer <script>x</script> down", Db.Scalar<string>("SELECT subj FROM JALDETRO.QueuedTicketRequest WHERE id = @id AND partitionId = @p", "@id", id, "@p", pid));
            string xml = Db.Scalar<string>("SELECT xmlCommand FROM JALDETRO.QueuedTicketRequest WHERE id = @id", "@id", id);
            Assert.Contains("&lt;p&gt;x&lt;/p&gt;", xml);
            Assert.Equal("Queue" + pid, ((Incident)Hermes.Util.DeSerializeObject(xml, typeof(Incident))).ServiceDeskName);

            var locate = new LocateQueuedAddIncidentRequest { SessionID = session, TransactionID = id };
            Assert.Equal("TransactionID '" + id + "' has been queued, waiting on completion", ws.LocateQueuedAddIncident(locate).ErrorMessage);
            Db.Exec("UPDATE JALDETRO.QueuedTicketRequest SET sdIncidentFK = -100, errorMsg = 'no desk' WHERE id = @id", "@id", id);
            Assert.Equal("no desk", ws.LocateQueuedAddIncident(locate).ErrorLocation);
            // The queued reader (017) made the ticket.
            Db.Exec("UPDATE JALDETRO.QueuedTicketRequest SET sdIncidentFK = 42, sdIncidentRef = 'Q42' WHERE id = @id", "@id", id);
            Assert.Equal("Q42", ws.LocateQueuedAddIncident(locate).IncidentNumber);
            // Another partition's session does not see it.
            decimal other = Sessions.Add(Jobs.NewPartition(), 2);
            Assert.Null(ws.LocateQueuedAddIncident(new LocateQueuedAddIncidentRequest { SessionID = other, TransactionID = id }).IncidentNumber);
        }

        [Fact]
        public void PrimitiveGetServiceDesksTakesAndReturnsTheXmlContract()
        {
            decimal pid = Jobs.NewPartition();
            Jobs.AddDesk(pid, "Prim" + pid);
            decimal session = Sessions.Add(pid, 2);

            string text = new vsaServiceDeskWS().PrimitiveGetServiceDesks(
                "<req><GetServiceDesks xmlns=\"vsaServiceDeskWS\"><SessionID>" + session + "</SessionID></GetServiceDesks></req>");

            var res = (GetServiceDesksResponse)Hermes.Util.DeSerializeObject(text, typeof(GetServiceDesksResponse));
            Assert.Equal("Prim" + pid, res.ServiceDesks.Single().ServiceDeskName);
        }

        [Fact]
        public void ARequestWithoutASignedInSessionIsRefused()
        {
            decimal pid = Jobs.NewPartition();
            Jobs.AddDesk(pid, "Refused" + pid);
            var ws = new vsaServiceDeskWS();

            GetServiceDesksResponse res = ws.GetServiceDesks(new GetServiceDesksRequest { SessionID = 999999999999m });
            QueueAddIncidentResponse queued = ws.QueueAddIncident(new AddIncidentRequest { SessionID = 999999999999m, AddSDIncident = new Incident { ServiceDeskName = "Refused" + pid } });

            Assert.Contains("not signed in", res.ErrorMessage);
            Assert.Null(res.ServiceDesks);
            Assert.Contains("not signed in", queued.ErrorMessage);
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM JALDETRO.QueuedTicketRequest WHERE serviceDeskName = @d", "@d", "Refused" + pid));
        }
    }
}

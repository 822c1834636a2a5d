// Desk maintenance of 009 through "Host interact", with the database checked: a desk's statuses (job 2). Then the
// rules: the status Closed is not deleted, a duplicate name is refused, an empty name answers with its message.
using System.Linq;
using Pridavex.Model.Interaction;
using Xunit;

namespace ServiceDesk.Tests
{
    public class DeskMaintenanceTests
    {
        /// <summary>A desk Support of a fresh partition with the statuses Open and Closed; returns the partition.</summary>
        private static decimal Desk(out decimal desk)
        {
            decimal pid = Screens.NewPartition();
            desk = DataLayerTests.AddDesk(pid, "Support");
            foreach (string status in new[] { "Open", "Closed" })
                Db.Exec("INSERT INTO kasadmin.SDStatus (id, ref, partitionId, codeRef, orgServDeskDefnFK) VALUES (@id, @ref, @p, @code, @desk)",
                    "@id", Db.NewId(), "@ref", "Support||" + status, "@p", pid, "@code", status, "@desk", desk);
            return pid;
        }

        /// <summary>A save of the plug-in on the marked rows, its record the fields given.</summary>
        private static string Save(string controller, string marked, params string[] fields)
        {
            return Screens.Request("controller=\"" + controller + "\" commandType=\"SAVE\" eventName=\"Save\"", marked + Screens.Record(fields));
        }

        private static string Status(decimal pid, string statusRef, string column)
        {
            return Db.Scalar<string>("SELECT " + column + " FROM kasadmin.SDStatus WHERE partitionId = @p AND ref = @ref", "@p", pid, "@ref", statusRef);
        }

        [Fact]
        public void AStatusIsAddedChangedAndDeleted()
        {
            decimal desk;
            decimal pid = Desk(out desk);
            string deskMarked = Screens.Marked("vbo_OrgServDeskDefns_General", "Support");
            Assert.Equal(KS_RESPONSE_CODES.OK, Screens.Interact(Save("rAddStatusNew", deskMarked, "name", "Pending", "description", "Waiting for the customer"), "PartitionId", pid).Response.responseCode);
            Assert.Equal("Pending", Status(pid, "Support||Pending", "codeRef"));
            Assert.Equal(desk, Db.Scalar<decimal>("SELECT orgServDeskDefnFK FROM kasadmin.SDStatus WHERE partitionId = @p AND ref = 'Support||Pending'", "@p", pid));

            string statusMarked = deskMarked + Screens.Marked("vbo_OrgServDeskDefns_StdStatus", "Support||Pending");
            Screens.Interact(Save("rChgStatusNew", statusMarked, "name", "Waiting"), "PartitionId", pid);
            Assert.Equal("Waiting", Status(pid, "Support||Pending", "codeRef"));
            Assert.Equal("Waiting for the customer", Status(pid, "Support||Pending", "rowDesc"));

            Screens.Interact(Save("rDelStatusNew", Screens.Marked("vbo_OrgServDeskDefns_StdStatus", "Support||Pending")), "PartitionId", pid);
            Assert.Null(Status(pid, "Support||Pending", "ref"));
        }

        [Fact]
        public void DeletingClosedIsRefused()
        {
            decimal desk;
            decimal pid = Desk(out desk);
            int exitCode;
            InteractionResponse response = Screens.Interact(Save("rDelStatusNew", Screens.Marked("vbo_OrgServDeskDefns_StdStatus", "Support||Closed")), out exitCode, "PartitionId", pid);
            Assert.Equal(KS_RESPONSE_CODES.ERROR, response.Response.responseCode);
            Assert.Equal("The status Closed cannot be deleted.", response.Response.message);
            Assert.Equal("Closed", Status(pid, "Support||Closed", "codeRef"));
        }

        [Fact]
        public void ADuplicateOrEmptyNameIsRefused()
        {
            decimal desk;
            decimal pid = Desk(out desk);
            string deskMarked = Screens.Marked("vbo_OrgServDeskDefns_General", "Support");
            InteractionResponse duplicate = Screens.Interact(Save("rAddStatusNew", deskMarked, "name", "Open"), "PartitionId", pid);
            Assert.Equal("The service desk has a status of that name already.", Assert.Single(duplicate.ValidationErrors).message);
            InteractionResponse empty = Screens.Interact(Save("rAddStatusNew", deskMarked, "name", ""), "PartitionId", pid);
            Assert.Equal("Status is required.", Assert.Single(empty.ValidationErrors).message);
            Assert.Equal(2, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDStatus WHERE partitionId = @p", "@p", pid));
        }
    }
}

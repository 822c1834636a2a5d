// Category recompute (HandleCategory): "CategoryEdited::<ref>" under the header's partition, and the
// one-time per-partition run ("pid|...") that rewrites procedure category values to full paths.
using ServiceDesk.Common.DataAccess.Categories;
using ServiceDesk.Common.DataAccess.Defaults;
using ServiceDesk.Common.enums;
using Xunit;

namespace ServiceDesk.Tests
{
    /// <summary>
    /// Each test takes a new partition id from Jobs.NewPartition and builds its desk ref from that
    /// id, so the refs and rows it checks are its own, then sends one HandleCategory message
    /// through Jobs.Send and reads the result back with Db.
    /// </summary>
    public class CategoryJobTests
    {
        /// <summary>
        /// XML namespace put on the Procedure element of every procedure body built below.
        /// </summary>
        private const string Scripting = "http://www.pridavex.com/vsa/2008/12/Scripting";

        /// <summary>
        /// Adds a category under a desk and returns its new id. The stored ref is deskRef + "||" +
        /// path, and the parent ref is built the same way, or left empty for a top-level category.
        /// </summary>
        private static decimal AddCategory(decimal pid, decimal desk, string deskRef, string path, string parentPath)
        {
            decimal id = Db.NewId();
            // The code is the text after the last '|': "Hardware||Printer" gives "Printer", and
            // "Hardware", with no pipe, gives index -1 + 1 = 0, so the whole path.
            string code = path.Substring(path.LastIndexOf('|') + 1);
            CategoriesDataProvider.AddCategory(id, deskRef + "||" + path, pid, 0, 0, code, code, desk, parentPath == null ? "" : deskRef + "||" + parentPath);
            return id;
        }

        /// <summary>
        /// Reads the full category text cached on a ticket row.
        /// </summary>
        private static string FullText(decimal ticketId)
        {
            return Db.Scalar<string>("SELECT categoryFullText FROM kasadmin.SDIncident WHERE id = @id", "@id", ticketId);
        }

        [Fact]
        public void CategoryEditedRecomputesTheFullTextOfTheTicketsUnderTheCategory()
        {
            decimal pid = Jobs.NewPartition();
            string deskRef = "Cat" + pid;
            decimal desk = Jobs.AddDesk(pid, deskRef);
            AddCategory(pid, desk, deskRef, "Hardware", null);
            // "Printer" lies under "Hardware", so its ticket is under the edited category, while
            // "Software" is a separate top-level category.
            decimal printer = AddCategory(pid, desk, deskRef, "Hardware||Printer", "Hardware");
            decimal software = AddCategory(pid, desk, deskRef, "Software", null);
            decimal underHardware = Jobs.AddTicket(pid, desk, null, printer), elsewhere = Jobs.AddTicket(pid, desk, null, software);
            // Every ticket of the partition is made stale first, so the asserts can tell which
            // tickets the job rewrote.
            Db.Exec("UPDATE kasadmin.SDIncident SET categoryFullText = 'stale' WHERE partitionId = @p", "@p", pid);

            // The job reads the partition from the PartitionId setting, which holds only inside
            // this using. The message names the edited category by its full ref.
            using (Jobs.Setting("PartitionId", pid.ToString()))
                Jobs.Send("HandleCategory", "CategoryEdited::" + deskRef + "||Hardware");

            // The recomputed text must equal what the SQL path function gives for the printer
            // category, and the ticket under "Software" must still read "stale".
            Assert.Equal(Db.Scalar<string>("SELECT JALDETRO.fn_GetCategoryPath_Root(@c, @p)", "@c", printer, "@p", pid), FullText(underHardware));
            Assert.Contains("Printer", FullText(underHardware));
            Assert.Equal("stale", FullText(elsewhere));
        }

        [Fact]
        public void PartitionRunRewritesProcedureCategoryValuesToFullPathsOnce()
        {
            decimal pid = Jobs.NewPartition();
            string deskRef = "Proc" + pid;
            decimal desk = Jobs.AddDesk(pid, deskRef);
            AddCategory(pid, desk, deskRef, "Hardware", null);
            AddCategory(pid, desk, deskRef, "Hardware||Printer", "Hardware");
            // The category is set to the bare code "Printer", which the run is expected to turn
            // into the path "Hardware|Printer".
            string body = "<Procedure xmlns=\"" + Scripting + "\"><Statement name=\"AssignTicketProperty\">" +
                          "<Parameter name=\"PropertyName\" value=\"Category\" /><Parameter name=\"Value\" value=\"Printer\" /></Statement></Procedure>";
            // A procedure whose category parameter has no Value beside it is skipped; the others are still rewritten.
            ProcedureJobTests.AddProcedure(pid, "<Procedure xmlns=\"" + Scripting + "\"><Statement name=\"AssignTicketProperty\">" +
                                                "<Parameter name=\"PropertyName\" value=\"Category\" /></Statement></Procedure>");
            decimal procId = ProcedureJobTests.AddProcedure(pid, body);
            // Only the procedure pass: the full-text pass of this partition is done.
            DefaultsDataProvider.AddEditDefault(pid, "0", defaults.ReprocessCategoryFullText, "test");

            // The partition run is the partition id followed by '|'. The default set to "0" just
            // above leaves only the procedure pass to run.
            Jobs.Send("HandleCategory", pid + "|");

            string rewritten = Db.Scalar<string>("SELECT procBody FROM kasadmin.KProc WHERE id = @id", "@id", procId);
            Assert.Contains("value=\"Hardware|Printer\"", rewritten);
            // The run records HandleProcCategoryReplacement as "0", and the second send below
            // relies on that.
            Assert.Equal("0", DefaultsDataProvider.GetDefault(pid, defaults.HandleProcCategoryReplacement).FindValue<string>("value"));

            // Once done, the partition's run leaves procedures alone.
            Db.Exec("UPDATE kasadmin.KProc SET procBody = @body WHERE id = @id", "@body", body, "@id", procId);
            // The body has been put back to its unrewritten form, so an unchanged body shows that
            // the run skipped the procedure pass.
            Jobs.Send("HandleCategory", pid + "|");
            Assert.Equal(body, Db.Scalar<string>("SELECT procBody FROM kasadmin.KProc WHERE id = @id", "@id", procId));
        }
    }
}

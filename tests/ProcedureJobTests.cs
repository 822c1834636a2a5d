// Procedure conversion (HandleProcedureConversion, pid) and the upgrade job that starts it for every
// partition still to be converted (HandleProcedures, sent for partition 1).
using ServiceDesk.Common.DataAccess.Defaults;
using ServiceDesk.Common.enums;
using Xunit;

namespace ServiceDesk.Tests
{
    public class ProcedureJobTests
    {
        /// <summary>
        /// A procedure body in the flowchart form: one AddNote step carrying one string parameter,
        /// Note. The conversion test expects it to come back as a Block with Statement elements and
        /// no FLOWCHART_ element left in it.
        /// </summary>
        private const string Flowchart =
            "<Procedure xmlns=\"http://www.pridavex.com/vsa/2008/09/PresentationServices\"><FLOWCHART_PROCEDURE_NODES_>" +
            "<FLOWCHART_PROCEDURE_NODE><FLOWCHART_STEP_ name=\"AddNote\"><FLOWCHART_PARAMETERS_><FLOWCHART_PARAMETER_>" +
            "<FLOWCHART_STRING_PARAMETER_ name=\"Note\" value=\"hello\" /></FLOWCHART_PARAMETER_></FLOWCHART_PARAMETERS_>" +
            "</FLOWCHART_STEP_></FLOWCHART_PROCEDURE_NODE></FLOWCHART_PROCEDURE_NODES_></Procedure>";

        /// <summary>
        /// Inserts a procedure row and a tree node for it in the given partition, both on tree 10
        /// and sharing the ref "Proc" plus the new id. For example, id 500 gives ref "Proc500" and
        /// path "Procs|Proc500". Returns the procedure id that Body reads back.
        /// </summary>
        internal static decimal AddProcedure(decimal pid, string body)
        {
            decimal procId = Db.NewId();
            Db.Exec("INSERT INTO kasadmin.KProc (id, ref, partitionId, treePresFK, procBody) VALUES (@id, @ref, @p, 10, @body)",
                "@id", procId, "@ref", "Proc" + procId, "@p", pid, "@body", body);
            Db.Exec("INSERT INTO dbo.treePresNode (id, ref, partitionId, treePresFK, treeNodeObjectFK, treeFullPath) VALUES (@id, @ref, @p, 10, @proc, @path)",
                "@id", Db.NewId(), "@ref", "Proc" + procId, "@p", pid, "@proc", procId, "@path", "Procs|Proc" + procId);
            return procId;
        }

        private static string Body(decimal procId)
        {
            return Db.Scalar<string>("SELECT procBody FROM kasadmin.KProc WHERE id = @id", "@id", procId);
        }

        /// <summary>
        /// Reads the partition's HandleProcedureUpdates default and returns its value, or null when
        /// the partition has no such default. Both tests expect "0" once a partition has been
        /// converted.
        /// </summary>
        private static string UpdatesFlag(decimal pid)
        {
            var flag = DefaultsDataProvider.GetDefault(pid, defaults.HandleProcedureUpdates);
            return flag == null ? null : flag.FindValue<string>("value");
        }

        [Fact]
        public void ProcedureConversionTurnsFlowchartProceduresIntoBlocks()
        {
            decimal pid = Jobs.NewPartition();
            decimal flowchart = AddProcedure(pid, Flowchart);
            const string block = "<Block xmlns=\"http://www.pridavex.com/vsa/2008/12/Scripting\"><Statement name=\"AddNote\" /></Block>";
            decimal already = AddProcedure(pid, block);

            // The job takes the partition id as text. The procedure that is already a Block must
            // come out exactly as it went in.
            Jobs.Send("HandleProcedureConversion", pid.ToString());

            string converted = Body(flowchart);
            Assert.Contains("<Block", converted);
            Assert.Contains("Statement", converted);
            Assert.DoesNotContain("FLOWCHART_", converted);
            Assert.Equal(block, Body(already));
            Assert.Equal("0", UpdatesFlag(pid));
        }

        [Fact]
        public void HandleProceduresConvertsThePartitionsNotYetDoneAndOnlyForPartitionOne()
        {
            // Both partitions get a desk and a flowchart procedure. The done partition is then
            // given the "0" flag up front, so the job has to skip it even though its procedure is
            // still a flowchart.
            decimal todo = Jobs.NewPartition(), done = Jobs.NewPartition();
            Jobs.AddDesk(todo, "Todo" + todo);
            Jobs.AddDesk(done, "Done" + done);
            decimal todoProc = AddProcedure(todo, Flowchart), doneProc = AddProcedure(done, Flowchart);
            DefaultsDataProvider.AddEditDefault(done, "0", defaults.HandleProcedureUpdates, "test");

            Jobs.Send("HandleProcedures", todo.ToString());
            Assert.Equal(Flowchart, Body(todoProc));

            // Sent for partition 1, the job converts the partition without a flag and sets that
            // partition's flag to "0". The flagged partition stays untouched.
            Jobs.Send("HandleProcedures", "1");
            Assert.Contains("<Block", Body(todoProc));
            Assert.Equal("0", UpdatesFlag(todo));
            Assert.Equal(Flowchart, Body(doneProc));
        }
    }
}

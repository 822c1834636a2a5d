// A desk exported (the Import Center's desk exporter, through 009's rExportServDesk) and its file imported into
// another partition with 009's import dialog (rImportServDesk) through "Host interact"; then the rule: a file whose
// root is not in the export's namespace is refused. The other pair: a desk exported with rExportServiceDesk (its
// transaction written to the install root's XML/Export/ServiceDesks) and run by rImportServiceDesk in another partition.
using System;
using System.IO;
using System.Linq;
using Pridavex.Model.Interaction;
using Xunit;

namespace ServiceDesk.Tests
{
    /// <summary>
    /// Covers both desk export and import paths end to end, using desks made with DeskJobTests'
    /// helpers. A desk is exported either by Host.Program.Export, whose console output names the
    /// file, or by the export dialog, then imported into a new partition. Success is judged by the
    /// response code and by the desk rows in the target partition. Uploaded places a file where the
    /// import dialog's upload field looks, and Import saves that dialog with it.
    /// </summary>
    public class DeskImportTests
    {
        /// <summary>
        /// Writes the text to ManagedFiles/ImportedDesks under the web root and returns only the
        /// file name, which is what the dialog's uploaderLocation field receives.
        /// </summary>
        private static string Uploaded(string name, string text)
        {
            string folder = Path.Combine(Hermes.Util.GetPathWebRoot() + "ManagedFiles", "ImportedDesks");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, name + ".xml"), text);
            return name + ".xml";
        }

        /// <summary>
        /// Saves the import dialog for the given partition with an empty desk prefix and passes the
        /// host's exit code out to the caller.
        /// </summary>
        private static InteractionResponse Import(string file, decimal pid, out int exitCode)
        {
            return Screens.Interact(Screens.Request("controller=\"rImportServDesk\" commandType=\"SAVE\" eventName=\"Save\"",
                Screens.Record("uploaderLocation", file, "txtSDPrefix", "")), out exitCode, "PartitionId", pid);
        }

        [Fact]
        public void AnExportedDeskIsImportedIntoAnotherPartition()
        {
            // The modulo keeps the name short, at most eight digits after the two-letter prefix.
            string name = "Xp" + Db.NewId() % 100000000, output;
            DeskJobTests.CreateDesk(name, DeskJobTests.Definition(name, name));
            var captured = new StringWriter();
            TextWriter stdout = Console.Out;
            Console.SetOut(captured);
            // Console output is captured so the export file's path can be read from it, and the
            // console is restored in finally even if the export fails.
            try { Assert.Equal(0, Host.Program.Export("SDDefinitionsExporter", new[] { name })); }
            finally { Console.SetOut(stdout); output = captured.ToString(); }
            // The path is whatever follows the one line starting with "Export file: ". Single
            // fails if that line is missing or appears twice.
            string exported = output.Split('\n').Single(l => l.StartsWith("Export file: ")).Substring("Export file: ".Length).Trim();
            decimal pid = Screens.NewPartition();

            int exitCode;
            // The exported XML is copied into the upload folder and imported into the new
            // partition.
            InteractionResponse imported = Import(Uploaded(name, File.ReadAllText(exported)), pid, out exitCode);

            Assert.Equal(KS_RESPONSE_CODES.OK, imported.Response.code);
            Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.orgServDeskDefn WHERE partitionId = @p AND ref = @ref", "@p", pid, "@ref", name));
        }

        [Fact]
        public void ADeskExportedByItsTransactionIsImportedIntoAnotherPartition()
        {
            string name = "Xt" + Db.NewId() % 100000000;
            DeskJobTests.CreateDesk(name, DeskJobTests.Definition(name, name));
            // The export dialog runs without a PartitionId and picks the desk by marking its name
            // in the desk list. txtFileName sets the export's name.
            InteractionResponse exported = Screens.Interact(Screens.Request("controller=\"rExportServiceDesk\" commandType=\"SAVE\" eventName=\"Save\"",
                Screens.Marked("vbo_OrgServDeskDefns_List", name) + Screens.Record("txtFileName", name, "chkExportTemplate", "N")));
            decimal pid = Screens.NewPartition();

            // The import dialog picks the exported desk by marking its name in the ServiceDesks
            // list.
            InteractionResponse imported = Screens.Interact(Screens.Request("controller=\"rImportServiceDesk\" commandType=\"SAVE\" eventName=\"Save\"",
                Screens.Marked("ServiceDesks", name)), "PartitionId", pid);

            Assert.Equal(KS_RESPONSE_CODES.OK, exported.Response.code);
            Assert.Equal(KS_RESPONSE_CODES.OK, imported.Response.code);
            // The imported desk's status is also created in the target partition, with a ref that
            // joins the desk name and "Open".
            Assert.Equal(name + "||Open", Db.Scalar<string>("SELECT s.ref FROM kasadmin.orgServDeskDefn d JOIN kasadmin.SDStatus s ON s.id = d.sdStatusFK " +
                "WHERE d.partitionId = @p AND d.ref = @ref AND s.partitionId = @p", "@p", pid, "@ref", name));
        }

        [Fact]
        public void AFileOutsideTheExportNamespaceIsRefused()
        {
            string name = "Xn" + Db.NewId() % 100000000;
            decimal pid = Screens.NewPartition();
            int exitCode;
            // The root element has the expected name, so the refusal rests on its namespace alone.
            InteractionResponse refused = Import(Uploaded(name, "<ServiceDeskExport xmlns=\"http://www.vendor.example/vsa/2009/04/ServiceDesk/Export\" />"), pid, out exitCode);

            // Refusal answers with a validation error and a message on the root data object, and
            // writes no desk into the partition.
            Assert.Equal(KS_RESPONSE_CODES.KS_CODE_DIALOG_VALIDATION_ERROR, refused.Response.code);
            Assert.Contains("The file is not a service desk export.", refused.RootDataObject.DataObjectMessages.Select(m => m.text));
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.orgServDeskDefn WHERE partitionId = @p", "@p", pid));
        }
    }
}

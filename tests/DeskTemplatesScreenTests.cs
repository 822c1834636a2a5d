// 018 desk templates setup screen through "Host interact": each package's button follows IsTemplateCreated.
using System.Linq;
using Pridavex.Model.Interaction;
using Xunit;

namespace ServiceDesk.Tests
{
    public class DeskTemplatesScreenTests
    {
        /// <summary>
        /// Screen definition sent as the xmlFile attribute of the init request, so the setup screen
        /// is built from this layout.
        /// </summary>
        private const string Screen = "Form\\ServiceDesk\\Templates\\DeskTemplates\\ContextScreens\\xml\\ShowSetupContextScreen.xml";

        [Fact]
        public void ButtonsOfCreatedPackagesAreDisabled()
        {
            // A fresh partition means the only template rows the screen sees are the two inserted
            // below.
            decimal pid = Screens.NewPartition();
            // Both rows have templateType 1. The second has no templateName, yet the test still
            // expects its package flag to be 'Y', so the ref alone marks a package as created.
            Db.Exec("INSERT INTO kasadmin.orgServDeskDefn (id, ref, partitionId, templateType, templateName) VALUES (@id, 'Incidents', @p, 1, 'ITIL Incident')", "@id", Db.NewId(), "@p", pid);
            Db.Exec("INSERT INTO kasadmin.orgServDeskDefn (id, ref, partitionId, templateType) VALUES (@id, 'Customer_SD_Basic', @p, 1)", "@id", Db.NewId(), "@p", pid);

            // The partition id goes in as the PartitionId value, so the screen reads the template
            // rows of that partition.
            InteractionResponse response = Screens.Interact(Screens.Request(
                "controller=\"ShowSetupContextScreen\" commandType=\"KS_CMD_INIT_SCREEN\" dataRequestType=\"LoadData\" xmlFile=\"" + Screen + "\"",
                "<DataRequest objectName=\"ServDeskSetup\" />"), "PartitionId", pid);

            MetaObjectType setup = response.MetaObjects.Single(m => m.name == "ServDeskSetup");
            // Assert.Equal on arrays checks order, so the enabled buttons must come back in
            // exactly this order.
            Assert.Equal(new[] { "btnCreateCSAuto", "btnCreateProblem", "btnCreateChangeRequest", "btnCreateKB" },
                setup.Items1.Where(c => c.enabled).Select(c => c.name).ToArray());
            Assert.Equal(new[] { "btnCreateCSBasic", "btnCreateTicketing" }, setup.Items1.Where(c => !c.enabled).Select(c => c.name).ToArray());
            // The screen's data holds a single record of Y/N flags, one per package.
            DataRecord flags = response.Data("ServDeskSetup").DataRecord.Single();
            Assert.Equal("Y", flags.FindValue<string>("statIncident"));
            Assert.Equal("Y", flags.FindValue<string>("statCustomerServiceBasic"));
            Assert.Equal("N", flags.FindValue<string>("statProblem"));
        }
    }
}

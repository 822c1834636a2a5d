// The module setup of 009 (Setup.cs) through "Host interact", in a partition of its own: the demo desk with its
// tickets, a seed desk and an ITIL desk from the setup screen's buttons (the setup screen then shows it made; the
// add-desk dialog takes its template too), then the activation dialog. The licence install's CreateDeskEndpoint is
// in ScheduleJobTests.
using System.Linq;
using Pridavex.Model.Interaction;
using Xunit;

namespace ServiceDesk.Tests
{
    public class ModuleSetupTests
    {
        private static string Plugin(string controller, string command, string attributes = "", string inner = "")
        {
            return Screens.Request("controller=\"" + controller + "\" commandType=\"" + command + "\" " + attributes, inner);
        }

        private static int Tickets(decimal pid, string desk)
        {
            return Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncident i JOIN kasadmin.orgServDeskDefn d ON d.id = i.orgServDeskDefnFK WHERE d.ref = @ref AND d.partitionId = @p",
                "@ref", desk, "@p", pid);
        }

        [Fact]
        public void TheSetupButtonsCreateTheDemoSeedAndItilDesksAndTheActivationSavesTheNoteColours()
        {
            decimal pid = Screens.NewPartition();

            Screens.Interact(Plugin("CreateDemoDesk", "EXECUTE"), "PartitionId", pid);
            Screens.Interact(Plugin("CreateSeedDesk", "EXECUTE", "argument=\"Service Desk Customer_SD_Basic\""), "PartitionId", pid);
            InteractionResponse itil = Screens.Interact(Plugin("CreateITILDesk", "EXECUTE", "argument=\"ITIL_Incident,Incidents\""), "PartitionId", pid);
            Screens.Interact(Plugin("ActivateServiceDesk", "SAVE", "eventName=\"Save\"", Screens.Record("activateServDesk", "Y", "private_color_picker", "#FFFF99",
                "system_color_picker", "#CCCCCC", "task_color_picker", "#99CCFF", "hidden_task_color_picker", "#FFCC99", "normal_color_picker", "#FFFFFF")), "PartitionId", pid);

            Assert.Equal(2, Tickets(pid, "Demo"));
            Assert.Equal(3, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.orgServDeskDefn WHERE partitionId = @p AND ref IN ('Demo', 'Customer_SD_Basic', 'Incidents')", "@p", pid));
            Assert.Equal("IT", Db.Scalar<string>("SELECT sdPrefix FROM kasadmin.orgServDeskDefn WHERE partitionId = @p AND ref = 'Incidents'", "@p", pid));
            Assert.True(itil.Response.reloadCurrentScreen);
            // The setup screen shows the ITIL desk made; adding a desk takes the same template.
            Assert.Equal("false", (string)MaintenanceViewScreenTests.View("Pridavex.Application.ServiceDesk", "ShowSetupScreen", "ServDeskSetup", pid)
                .Descendants(MaintenanceViewScreenTests.Ns + "InteractionController").Single(c => (string)c.Attribute("name") == "btnCreateTicketing").Attribute("enabled"));
            Screens.Interact(Plugin("rAddServDeskDefnNew", "SAVE", "eventName=\"Save\"", Screens.Record("template_radio", "select", "template", "ITIL_Incident.xml", "ref", "Incidents2", "prefix", "IN",
                "policy", "99999999999999999999999999", "email", "99999999999999999999999999")), "PartitionId", pid);
            Assert.Equal(2, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.orgServDeskDefn WHERE partitionId = @p AND templateName = 'ITIL Incident'", "@p", pid));
            Assert.Equal("#FFCC99", Db.Scalar<string>("SELECT paramValue FROM kasadmin.sdGlobals WHERE partitionId = @p AND paramName = 'ColorHiddenTask'", "@p", pid));
            // The activation is the licence's own: with no licence installed there is no row to switch on.
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM dbo.partnerApp WHERE partitionId = @p", "@p", pid));
        }
    }
}

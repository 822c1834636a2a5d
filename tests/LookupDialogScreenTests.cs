// 011 lookup dialogs through "Host interact": incident, asset and organization lookups, and the mode of
// AddEditDialog (the base the add/edit dialogs share).
using System.Linq;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using Xunit;

namespace ServiceDesk.Tests
{
    public class LookupDialogScreenTests
    {
        private static decimal AddOrg(decimal pid, string orgRef, string name, string city)
        {
            decimal id = Db.NewId();
            Db.Exec("INSERT INTO kasadmin.org (id, ref, partitionId, orgName, city, streetLine) VALUES (@id, @ref, @p, @name, @city, '1 Main St')",
                "@id", id, "@ref", orgRef, "@p", pid, "@name", name, "@city", city);
            return id;
        }

        [Fact]
        public void IncidentLookupFindsTheTicketsShowsOneAndReturnsTheChosenRef()
        {
            decimal pid = Screens.NewPartition();
            decimal desk = DataLayerTests.AddDesk(pid, "Lookup" + pid);
            // Only the first ticket gets a description and an activity note; ViewIncident is
            // expected to show both.
            decimal ticket = DataLayerTests.AddTicket(pid, desk, "LK1-" + pid, "printer jammed");
            DataLayerTests.AddTicket(pid, desk, "LK2-" + pid, "mail down");
            Db.Exec("UPDATE kasadmin.SDIncident SET sdDesc = 'The printer on floor 2 jams.' WHERE id = @id", "@id", ticket);
            Db.Exec("INSERT INTO kasadmin.SDIncidentActivity (id, partitionId, sdIncidentFK, sdNote, incidentEditDateTime) VALUES (@id, @p, @t, 'Cleared the tray.', GETDATE())",
                "@id", Db.NewId(), "@p", pid, "@t", ticket);

            // The first page of up to 20 rows, sorted by IncidentRef ascending and limited to two
            // columns.
            InteractionResponse opened = Screens.Interact(Screens.Request("controller=\"IncidentLookup\" commandType=\"KS_CMD_INIT_SCREEN\" dataRequestType=\"GetData\"",
                "<DataRequest objectName=\"FindIncidents\" pageNumber=\"1\" maxRows=\"20\"><SortSpecification sortField=\"IncidentRef\" sortOrder=\"ASC\" />" +
                "<Columns><Column columnName=\"incidentref\" /><Column columnName=\"sdsummary\" /></Columns></DataRequest>"), "PartitionId", pid);
            DataObject found = opened.Data("FindIncidents");
            // The ascending sort on ref puts LK1 before LK2.
            Assert.Equal(new[] { "LK1-" + pid, "LK2-" + pid }, found.DataRecord.Select(r => r.FindValue<string>("IncidentRef")).ToArray());
            // The summary passed to AddTicket comes back as sdsummary.
            Assert.Equal("printer jammed", found.DataRecord[0].FindValue<string>("sdsummary"));

            decimal otherDesk = DataLayerTests.AddDesk(pid, "Other" + pid);
            // Open on two desks and Closed on one. Appending the desk id to each status ref keeps
            // the refs distinct.
            foreach (var code in new[] { new { desk, codeRef = "Open" }, new { desk = otherDesk, codeRef = "Open" }, new { desk, codeRef = "Closed" } })
                Db.Exec("INSERT INTO kasadmin.SDStatus (id, ref, partitionId, codeRef, orgServDeskDefnFK) VALUES (@id, @ref, @p, @code, @desk)",
                    "@id", Db.NewId(), "@ref", code.codeRef + code.desk, "@p", pid, "@code", code.codeRef, "@desk", code.desk);
            InteractionResponse status = Screens.Interact(Screens.Request("controller=\"IncidentLookup\"",
                "<ConstrainedStringDataRequest objectName=\"FindIncidents\" fieldName=\"status\" eventType=\"GetFilterValidValues\" />"), "PartitionId", pid);
            // Each code is listed once even though Open exists on two desks. The entry -- No
            // Status -- comes first, then Closed, then Open.
            Assert.Equal(new[] { "-- No Status --", "Closed", "Open" }, status.FieldValidValues.Select(v => v.name).ToArray());

            // The incident is marked by its ref, not by its numeric id.
            InteractionResponse viewed = Screens.Interact(Screens.Request("controller=\"IncidentLookup\" commandType=\"KS_CMD_INVOKE_ACTION\" eventName=\"ViewIncident\"",
                Screens.Marked("FindIncidents", "LK1-" + pid)), "PartitionId", pid);
            Assert.Equal(KS_RESPONSE_CODES.displaymessage, viewed.Response.code);
            Assert.Equal("The printer on floor 2 jams.", viewed.RootDataObject.DataRecord[0].FindValue<string>("desc"));
            Assert.Equal("Cleared the tray.", viewed.RootDataObject.DataRecord[0].FindValue<string>("txtNotes"));

            // Save returns the marked ref as SelectedItem and closes the dialog.
            InteractionResponse chosen = Screens.Interact(Screens.Request("controller=\"IncidentLookup\" commandType=\"KS_CMD_INVOKE_ACTION\" eventName=\"Save\"",
                Screens.Marked("FindIncidents", "LK1-" + pid)), "PartitionId", pid);
            Assert.Equal(KS_RESPONSE_CODES.selected, chosen.Response.code);
            Assert.True(chosen.Response.endDialog);
            Assert.Equal("LK1-" + pid, chosen.InteractiveObjects.Single(o => o.name == "SelectedItem").Text);
        }

        [Fact]
        public void AssetLookupListsTheChosenOrgsAssetsAndReturnsTheOneMarked()
        {
            decimal pid = Screens.NewPartition();
            // The modulo keeps the session id within int range. The appSession row ties the
            // session to the new partition and is passed as the AppSessionId setting.
            int session = (int)(Db.NewId() % 1000000000);
            Db.Exec("INSERT INTO dbo.appSession (appSessionId, adminId, partitionId, adminScopeFK) VALUES (@s, 1, @p, 2)", "@s", session, "@p", pid);
            // Each org gets one asset, so the grid must show only the chosen org's asset.
            decimal acme = AddOrg(pid, "acme" + pid, "Acme", "Springfield"), beta = AddOrg(pid, "beta" + pid, "Beta", "Shelbyville");
            decimal laptop = Db.NewId();
            Db.Exec("INSERT INTO Inventory.asset (id, partitionId, assetTypeFK, displayName, orgFK) VALUES (@id, @p, 1, 'Laptop 7', @org)", "@id", laptop, "@p", pid, "@org", acme);
            Db.Exec("INSERT INTO Inventory.asset (id, partitionId, assetTypeFK, displayName, orgFK) VALUES (@id, @p, 1, 'Printer 2', @org)", "@id", Db.NewId(), "@p", pid, "@org", beta);

            // The org is chosen by its ref through the chosenOrg interactive object.
            InteractionResponse opened = Screens.Interact(Screens.Request("controller=\"AssetLookup\" commandType=\"KS_CMD_INIT_SCREEN\" dataRequestType=\"GetData\"",
                Screens.Interactive("chosenOrg", "acme" + pid) + "<DataRequest objectName=\"AssetsGrid\" pageNumber=\"1\" maxRows=\"20\" />"),
                "PartitionId", pid, "AppSessionId", session);

            Assert.Equal(new[] { "Laptop 7" }, opened.Data("AssetsGrid").DataRecord.Select(r => r.FindValue<string>("displayName")).ToArray());
            // The chosen org comes back to the client as a marked object.
            Assert.Equal("acme" + pid, opened.MarkedObjects.Find("chosenOrg").ID.Single());
            ViewSectionContainer section = opened.Controls.Find<ViewSectionContainer>("overrideSection");
            Assert.True(section.collapsed);
            Assert.False(section.border);

            // Here the asset is marked by its numeric id in text form.
            InteractionResponse chosen = Screens.Interact(Screens.Request("controller=\"AssetLookup\" commandType=\"KS_CMD_INVOKE_ACTION\" eventName=\"Save\"",
                Screens.Marked("AssetsGrid", laptop.ToString())), "PartitionId", pid, "AppSessionId", session);
            Assert.Equal(KS_RESPONSE_CODES.selected, chosen.Response.code);
            Assert.Equal(laptop.ToString(), chosen.InteractiveObjects.Single(o => o.name == "chosenAsset").Text);
            Assert.Equal("true", chosen.InteractiveObjects.Single(o => o.name == "overrideCurrentPrimaryContact").Text);
        }

        [Fact]
        public void OrgLookupFiltersByNameAndReturnsTheChosenContact()
        {
            decimal pid = Screens.NewPartition();
            decimal acme = AddOrg(pid, "acme" + pid, "Acme Ltd", "Springfield");
            AddOrg(pid, "beta" + pid, "Beta Inc", "Shelbyville");

            // Searching by organization with a filter that only the Acme Ltd name matches.
            InteractionResponse opened = Screens.Interact(Screens.Request("controller=\"OrgLookup\" commandType=\"KS_CMD_INIT_SCREEN\" dataRequestType=\"GetData\"",
                Screens.Interactive("LookupByOrg", "true") + Screens.Interactive("LookupOrgFilter", "Acm") + "<DataRequest objectName=\"OrgGrid\" pageNumber=\"1\" maxRows=\"20\" />"),
                "PartitionId", pid);
            // Single asserts that exactly one org row came back.
            DataRecord row = opened.Data("OrgGrid").DataRecord.Single();
            Assert.Equal("Acme Ltd", row.FindValue<string>("ORGNAME"));

            // With nothing marked, Save shows a message instead of returning a selection.
            InteractionResponse none = Screens.Interact(Screens.Request("controller=\"OrgLookup\" commandType=\"KS_CMD_INVOKE_ACTION\" eventName=\"Save\""), "PartitionId", pid);
            Assert.Equal(KS_RESPONSE_CODES.displaymessage, none.Response.code);
            Assert.Equal("You must select an organization from the list below or choose Cancel.", none.Response.message);

            // The row is marked by the keyField value the grid returned, not by the org id
            // directly.
            InteractionResponse chosen = Screens.Interact(Screens.Request("controller=\"OrgLookup\" commandType=\"KS_CMD_INVOKE_ACTION\" eventName=\"Save\"",
                Screens.Marked("OrgGrid", row.FindValue<string>("keyField"))), "PartitionId", pid);
            Assert.True(chosen.Response.endDialog);
            SelectedContact contact;
            // TryGet must read a SelectedContact from the interactive object for the assertion to
            // pass.
            Assert.True(chosen.InteractiveObjects.Single(o => o.name == "SelectedContact").TryGet(out contact));
            Assert.Equal("Acme Ltd", contact.Organization.Value);
            Assert.Equal("acme" + pid, contact.Organization.@ref);
            Assert.Equal("Springfield", contact.OrgAddress.City);
            // Address is a list holding the single street line AddOrg wrote.
            Assert.Equal(new[] { "1 Main St" }, contact.OrgAddress.Address);
        }

        [Fact]
        public void AddEditDialogModeFollowsTheOpeningController()
        {
            // The same mode name that HolidayMode holds in InteractionHostTests.
            const string mode = "ServiceDesk.CommonConfiguration.Holidays.Dialogs.AddEditHoliday_Mode";
            decimal pid = Screens.NewPartition();

            // The two requests differ only in activeController, so that alone decides the mode.
            InteractionResponse add = Screens.Interact(Screens.Request("controller=\"AddEditHoliday\" commandType=\"KS_CMD_INIT_SCREEN\" activeController=\"AddKHolidays\""), "PartitionId", pid);
            InteractionResponse edit = Screens.Interact(Screens.Request("controller=\"AddEditHoliday\" commandType=\"KS_CMD_INIT_SCREEN\" activeController=\"chgkholidays\""), "PartitionId", pid);

            Assert.Equal("Add", add.InteractiveObjects.Single(o => o.name == mode).Text);
            Assert.Equal("Edit", edit.InteractiveObjects.Single(o => o.name == mode).Text);
        }
    }
}

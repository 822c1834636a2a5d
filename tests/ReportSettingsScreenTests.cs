// 001 report settings dialogs through "Host interact": the standard, custom and ticket detail reports, service
// goals, hours worked, service times and volumes; the six ticket field limit and a missing required parameter.
using System.Linq;
using Pridavex.Model.Interaction;
using Xunit;

namespace ServiceDesk.Tests
{
    public class ReportSettingsScreenTests
    {
        /// <summary>A partition with a desk (its status, priority, category and pool named after the word) that a new scope sees.</summary>
        private static decimal AddDeskInScope(decimal pid, decimal scope, string word, string defaultFlag = "N")
        {
            // The desk ref is the word plus the partition id; for example, "Hardware" in partition
            // 42 gives "Hardware42". The custom report's desk list shows these refs.
            decimal desk = DataLayerTests.AddDesk(pid, word + pid);
            // Setting the flag to "Y" makes this the desk that the custom report preselects when
            // it opens. The default "N" leaves the desk unselected.
            Db.Exec("UPDATE kasadmin.orgServDeskDefn SET defaultServDeskDefnFlag = @flag WHERE id = @id", "@flag", defaultFlag, "@id", desk);
            // Each code is the table name without its first two letters, then the word. For
            // example, "SDStatus" and "Hardware" give "Status Hardware", which is the text the
            // filter lists show.
            foreach (string table in new[] { "SDStatus", "SDPriority", "SDCategory" })
                Db.Exec("INSERT INTO kasadmin." + table + " (id, ref, partitionId, codeRef, orgServDeskDefnFK) VALUES (@id, @ref, @p, @code, @desk)",
                    "@id", Db.NewId(), "@ref", table + word + pid, "@p", pid, "@code", table.Substring(2) + " " + word, "@desk", desk);
            // The pool is named after the word plus "Team". The assignee filter lists it as
            // "HardwareTeam (Pool)".
            Db.Exec("INSERT INTO kasadmin.SDPool (id, ref, partitionId, poolRef, orgServDeskDefnFK) VALUES (@id, @ref, @p, @pool, @desk)",
                "@id", Db.NewId(), "@ref", "pool" + word + pid, "@p", pid, "@pool", word + "Team", "@desk", desk);
            // An addon named like the desk is mapped to the scope. The tests rely on this mapping
            // to make the desk visible in that scope; a desk added without it, like "Unseen",
            // stays out of every list.
            decimal addon = Db.NewId();
            Db.Exec("INSERT INTO dbo.adminScopeAddons (id, name, partitionId) VALUES (@id, @name, @p)", "@id", addon, "@name", word + pid, "@p", pid);
            Db.Exec("INSERT INTO dbo.scopeToAdminScopeAddonMap (id, adminScopeFK, adminScopeAddonFK) VALUES (@id, @scope, @addon)",
                "@id", Db.NewId(), "@scope", scope, "@addon", addon);
            return desk;
        }

        /// <summary>
        /// Creates an admin scope in the partition with ref "Reports" and internal code 0. Tests
        /// pass its id to Interact as ScopeId.
        /// </summary>
        private static decimal NewScope(decimal pid)
        {
            decimal scope = Db.NewId();
            Db.Exec("INSERT INTO dbo.adminScope (id, ref, partitionId, internalCode) VALUES (@id, 'Reports', @p, 0)", "@id", scope, "@p", pid);
            return scope;
        }

        /// <summary>
        /// Takes the one meta object named EditReportDetail and returns the names of the field's
        /// valid values, in order. Single throws if that meta object is missing or appears twice.
        /// </summary>
        private static string[] Names(InteractionResponse response, string field)
        {
            return response.MetaObjects.Single(m => m.name == "EditReportDetail").Find<ConstrainedStringField>(field).FieldValidValue.Select(v => v.name).ToArray();
        }

        /// <summary>
        /// Builds a multi-valued field for a raw record. For example, Values("TicketFields", "Ref",
        /// "Summary") gives &lt;Field
        /// name="TicketFields"&gt;&lt;Value&gt;Ref&lt;/Value&gt;&lt;Value&gt;Summary&lt;/Value&gt;&lt;/Field&gt;.
        /// </summary>
        private static string Values(string field, params string[] values)
        {
            return "<Field name=\"" + field + "\">" + string.Concat(values.Select(v => "<Value>" + v + "</Value>")) + "</Field>";
        }

        /// <summary>
        /// Looks a field up by name in the first record of the response's root data object.
        /// </summary>
        private static DataField Field(InteractionResponse response, string name)
        {
            return response.RootDataObject.DataRecord[0].Find(name);
        }

        [Fact]
        public void StandardReportOpensWithTheFourFilterListsOfTheScopesDesksAndLocksTheDatesOfARelativeRange()
        {
            decimal pid = Screens.NewPartition(), scope = NewScope(pid);
            AddDeskInScope(pid, scope, "Hardware");
            // This desk is not mapped to the scope, so none of its codes or its pool may appear in
            // the filters.
            DataLayerTests.AddDesk(pid, "Unseen" + pid);

            // The standard report is the AddEditIncident controller. Opening it fills every filter
            // from the scope's desks only and gives the start date a value.
            InteractionResponse opened = Screens.Interact(Screens.Request("controller=\"AddEditIncident\" commandType=\"KS_CMD_INIT_SCREEN\""),
                "PartitionId", pid, "ScopeId", scope);

            Assert.Equal(new[] { "HardwareTeam (Pool)" }, Names(opened, "AssigneeFilter"));
            Assert.Equal(new[] { "Status Hardware" }, Names(opened, "StatusFilter"));
            Assert.Equal(new[] { "Priority Hardware" }, Names(opened, "PriorityFilter"));
            Assert.Equal(new[] { "Category Hardware" }, Names(opened, "CategoryFilter"));
            Assert.NotNull(Field(opened, "StartDateTime").Value);
            Assert.Equal("Parameters", opened.Controls.Find<ViewTabstripContainer>("EditReportTabstrip").activeTab);

            // Picking a relative range such as the last 7 days locks the start date, while
            // NumberOfDays stays editable.
            InteractionResponse relative = Screens.Interact(Screens.Request("controller=\"AddEditIncident\" commandType=\"VALUE_CHANGED\" eventName=\"TimeRangeTypeChanged\"",
                Screens.Record("TimeRangeType", "LastNDays", "NumberOfDays", "7")), "PartitionId", pid, "ScopeId", scope);
            Assert.False(relative.Controls.Find<ViewStringField>("StartDateTime").editable);
            Assert.True(relative.Controls.Find<ViewStringField>("NumberOfDays").editable);
        }

        [Fact]
        public void CustomReportListsTheDesksFiltersByTheChosenDeskSavesSixFieldsAndReopensOnThem()
        {
            decimal pid = Screens.NewPartition(), scope = NewScope(pid);
            // Hardware carries the default flag, so the custom report opens on it and shows
            // Hardware's statuses.
            decimal hardware = AddDeskInScope(pid, scope, "Hardware", "Y");
            decimal software = AddDeskInScope(pid, scope, "Software");
            decimal field = Db.NewId();
            // The custom field belongs to the Software desk only. The test expects its caption to
            // appear last among the ticket fields once Software is chosen.
            Db.Exec("INSERT INTO JALDETRO.CustomFields (id, ref, partitionId, caption, fieldOrder, deskID) VALUES (@id, 'cf', @p, 'Licence key', 1, @desk)",
                "@id", field, "@p", pid, "@desk", software);

            InteractionResponse opened = Screens.Interact(Screens.Request("controller=\"AddEditIncidentCustom\" commandType=\"KS_CMD_INIT_SCREEN\""),
                "PartitionId", pid, "ScopeId", scope);
            // The names are sorted here because the order of the desk list is not part of what is
            // checked.
            Assert.Equal(new[] { "Hardware" + pid, "Software" + pid }, Names(opened, "ServiceDeskFilter").OrderBy(n => n).ToArray());
            Assert.Equal(hardware.ToString(), Field(opened, "ServiceDeskFilter").Value);
            Assert.Equal(new[] { "Status Hardware" }, Names(opened, "StatusFilter"));

            // Changing the desk reloads the status, assignee and ticket field lists for Software.
            // CategoryFilter is sent empty.
            InteractionResponse changed = Screens.Interact(Screens.Request("controller=\"AddEditIncidentCustom\" commandType=\"VALUE_CHANGED\" eventName=\"ServiceDeskChanged\"",
                Screens.Record("ServiceDeskFilter", software.ToString(), "CategoryFilter", "")), "PartitionId", pid, "ScopeId", scope);
            Assert.Equal(new[] { "Status Software" }, Names(changed, "StatusFilter"));
            Assert.Equal(new[] { "SoftwareTeam (Pool)" }, Names(changed, "AssigneeFilter"));
            Assert.Equal("Licence key", Names(changed, "TicketFields").Last());

            // Six ticket fields is the largest number allowed; the sixth is the custom field,
            // given by its id.
            string record = "<RootDataRecord>" + Values("ServiceDeskFilter", software.ToString()) + Values("StartDateTime", "2026-01-01") + Values("EndDateTime", "2026-01-31") +
                Values("StatusFilter", "Status Software") + Values("TicketFields", "Ref", "Summary", "Status", "Priority", "Category", field.ToString()) + "</RootDataRecord>";
            InteractionResponse saved = Screens.Interact(Screens.Request("controller=\"AddEditIncidentCustom\" commandType=\"SAVE\" eventName=\"Save\"", record),
                "PartitionId", pid, "ScopeId", scope);
            Assert.Equal(KS_RESPONSE_CODES.OK, saved.Response.code);
            // The save returns the new instance's id as the ReportInstanceId object. Each chosen
            // ticket field is stored as its own TicketFields parameter row, so six fields give six
            // rows.
            string id = saved.InteractiveObjects.Single(o => o.name == "ReportInstanceId").Text;
            Assert.Equal(6, Db.Scalar<int>("SELECT COUNT(*) FROM dbo.reportInstanceParameter WHERE reportInstanceFK = @id AND name = 'TicketFields'", "@id", decimal.Parse(id)));

            // Opening again with ReportInstanceId restores the chosen desk, that desk's status
            // list and all six fields.
            InteractionResponse edit = Screens.Interact(Screens.Request("controller=\"AddEditIncidentCustom\" commandType=\"KS_CMD_INIT_SCREEN\"",
                Screens.Interactive("ReportInstanceId", id)), "PartitionId", pid, "ScopeId", scope);
            Assert.Equal(software.ToString(), Field(edit, "ServiceDeskFilter").Value);
            Assert.Equal(new[] { "Status Software" }, Names(edit, "StatusFilter"));
            Assert.Equal(6, Field(edit, "TicketFields").FieldValue.Count);
        }

        [Fact]
        public void ASeventhTicketFieldIsRefusedWithTheDialogsMessageAndNothingIsSaved()
        {
            decimal pid = Screens.NewPartition();
            // Seven ticket fields, one more than the limit. No scope is passed, because the check
            // fails before anything depends on one.
            string record = "<RootDataRecord>" + Values("ServiceDeskFilter", "1") + Values("StartDateTime", "2026-01-01") + Values("EndDateTime", "2026-01-31") +
                Values("TicketFields", "Ref", "Summary", "Status", "Priority", "Category", "Assignee", "CreationDateTime") + "</RootDataRecord>";

            InteractionResponse refused = Screens.Interact(Screens.Request("controller=\"AddEditIncidentCustom\" commandType=\"SAVE\" eventName=\"Save\"", record),
                "PartitionId", pid);

            // The refusal is a dialog validation error with its message on the TicketFields field.
            // No instance id is returned and no report instance row exists in the partition.
            Assert.Equal(KS_RESPONSE_CODES.KS_CODE_DIALOG_VALIDATION_ERROR, refused.Response.code);
            Assert.Equal("Custom Ticket Reports must not contain more than six ticket fields.", Field(refused, "TicketFields").validationMessage);
            Assert.DoesNotContain(refused.InteractiveObjects, o => o.name == "ReportInstanceId");
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM dbo.reportInstance WHERE partitionId = @p", "@p", pid));
        }

        [Fact]
        public void TicketDetailReportFindsTheTicketChosenInTheIncidentLookup()
        {
            decimal pid = Screens.NewPartition();
            decimal desk = DataLayerTests.AddDesk(pid, "Detail" + pid);
            DataLayerTests.AddTicket(pid, desk, "DT1-" + pid, "screen flickers");

            // REQUEST_START with the partial text "DT" opens the lookup and echoes the text back
            // as IncidentId.
            InteractionResponse start = Screens.Interact(Screens.Request("controller=\"AddEditIncidentDetail\" commandType=\"REQUEST_START\" eventName=\"FindIncident\"",
                Screens.Record("IncidentId", "DT")), "PartitionId", pid);
            Assert.Equal("DT", start.InteractiveObjects.Single(o => o.name == "IncidentId").Text);

            // Saving the lookup with the ticket marked returns that ticket as the SelectedItem
            // object.
            InteractionResponse chosen = Screens.Interact(Screens.Request("controller=\"IncidentLookup\" commandType=\"KS_CMD_INVOKE_ACTION\" eventName=\"Save\"",
                Screens.Marked("FindIncidents", "DT1-" + pid)), "PartitionId", pid);
            string selected = chosen.InteractiveObjects.Single(o => o.name == "SelectedItem").Text;

            // REQUEST_COMPLETED hands SelectedItem back to the detail dialog. The dialog then
            // replaces the partial text with the full ticket ref and sets updateData so the client
            // reloads its data.
            InteractionResponse found = Screens.Interact(Screens.Request("controller=\"AddEditIncidentDetail\" commandType=\"REQUEST_COMPLETED\" eventName=\"FindIncident\"",
                Screens.Interactive("SelectedItem", selected) + Screens.Record("IncidentId", "DT")), "PartitionId", pid);
            Assert.Equal(KS_RESPONSE_CODES.REQUEST_SUCCESS, found.Response.code);
            Assert.True(found.Response.updateData);
            Assert.Equal("DT1-" + pid, Field(found, "IncidentId").Value);
        }

        [Fact]
        public void GoalsAndHoursWorkedSortByTheColumnTheirGroupingCalls()
        {
            decimal pid = Screens.NewPartition();
            // Each dialog is paired with the sort column it forces when grouping by type 2. Goals
            // sort on 6 and hours worked on 3, whatever SortColumn was sent (here 1).
            foreach (var report in new[] { new { dialog = "AddEditIncidentServiceGoals", sort = "6" }, new { dialog = "AddEditIncidentServiceHoursWorked", sort = "3" } })
            {
                InteractionResponse opened = Screens.Interact(Screens.Request("controller=\"" + report.dialog + "\" commandType=\"KS_CMD_INIT_SCREEN\""), "PartitionId", pid);
                Assert.NotNull(Field(opened, "EndDateTime").Value);

                // A grouping change answers KS_RCD_UPDATED with the new SortColumn in the record.
                InteractionResponse grouped = Screens.Interact(Screens.Request("controller=\"" + report.dialog + "\" commandType=\"VALUE_CHANGED\" eventName=\"ReportByChanged\"",
                    Screens.Record("ReportByType", "2", "SortColumn", "1")), "PartitionId", pid);
                Assert.Equal(KS_RESPONSE_CODES.KS_RCD_UPDATED, grouped.Response.code);
                Assert.Equal(report.sort, Field(grouped, "SortColumn").Value);
            }
        }

        [Fact]
        public void ServiceTimesAndVolumesRefuseAYearOutOfRangeOrMissingAndSaveAGoodOne()
        {
            decimal pid = Screens.NewPartition();
            foreach (string dialog in new[] { "AddEditIncidentServiceTimes", "AddEditIncidentServiceVolumes" })
            {
                InteractionResponse opened = Screens.Interact(Screens.Request("controller=\"" + dialog + "\" commandType=\"KS_CMD_INIT_SCREEN\""), "PartitionId", pid);
                // On opening, the Year field holds the current year.
                Assert.Equal(System.DateTime.Now.Year.ToString(), Field(opened, "Year").Value);

                string save = "controller=\"" + dialog + "\" commandType=\"SAVE\" eventName=\"Save\"";
                // 2100 lies outside 1900 to 2099, so the message is put on the Year field.
                InteractionResponse late = Screens.Interact(Screens.Request(save, Screens.Record("Year", "2100")), "PartitionId", pid);
                Assert.Equal("Years must be between 1900 and 2099", Field(late, "Year").validationMessage);

                // An empty year produces exactly one validation error, the required-field message.
                InteractionResponse missing = Screens.Interact(Screens.Request(save, Screens.Record("Year", "")), "PartitionId", pid);
                Assert.Equal(KS_RESPONSE_CODES.KS_CODE_DIALOG_VALIDATION_ERROR, missing.Response.code);
                Assert.Equal("Year is required.", missing.ValidationErrors.Single().message);

                // 2099, the upper bound, is accepted.
                InteractionResponse saved = Screens.Interact(Screens.Request(save, Screens.Record("Year", "2099")), "PartitionId", pid);
                Assert.Equal(KS_RESPONSE_CODES.OK, saved.Response.code);
            }
            // Only the two good saves store a Year of "2099", one per dialog, so the partition
            // holds two such rows. The refused saves add none.
            Assert.Equal(2, Db.Scalar<int>("SELECT COUNT(*) FROM dbo.reportInstanceParameter p JOIN dbo.reportInstance r ON r.id = p.reportInstanceFK " +
                "WHERE r.partitionId = @p AND p.name = 'Year' AND p.value = '2099'", "@p", pid));
        }
    }
}

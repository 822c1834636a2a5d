// 010 application log screen through "Host interact": the entries the project's own saveToAppLog wrote,
// for the partition of the signed-in user.
using System.Linq;
using Pridavex.Model.Interaction;
using ServiceDesk.Common;
using ServiceDesk.Common.enums;
using Xunit;

namespace ServiceDesk.Tests
{
    /// <summary>
    /// Writes two log entries for a new partition and one for a second partition through
    /// saveToAppLog, then asks the log screen for the first page of the first partition. It checks
    /// that only that partition's two entries come back, newest first, with their message, event id
    /// and user name. An item selection on the same screen must return a single data object with no
    /// records.
    /// </summary>
    public class ApplicationLogScreenTests
    {
        [Fact]
        public void TheScreenShowsTheEntriesSaveToAppLogWrote()
        {
            // Two partitions, so that the entry written to the second one proves the screen
            // filters by the caller's PartitionId.
            decimal pid = Screens.NewPartition(), other = Screens.NewPartition();
            // A new id makes the message unique to this run, so the exact-message assertion cannot
            // match older rows.
            string name = "Holiday " + Db.NewId();
            CommonFunctions.saveToAppLog(eAppLogEventId.AddSuccess, pid, 1, "admin", "Holidays", name, LoggingActions.Add);
            CommonFunctions.saveToAppLog(eAppLogEventId.EditSuccess, pid, 1, "admin", "Holidays", name, LoggingActions.Edit);
            CommonFunctions.saveToAppLog(eAppLogEventId.AddSuccess, other, 1, "admin", "Holidays", "elsewhere", LoggingActions.Add);

            InteractionResponse response = Screens.Interact(Screens.Request("controller=\"ApplicationLoggingContextScreen\" dataRequestType=\"Select\"",
                "<DataRequest objectName=\"ApplicationLog\" pageNumber=\"1\" maxRows=\"10\" />"), "PartitionId", pid);

            DataObject log = response.Data("ApplicationLog");
            Assert.Equal(2, log.totalRecords);
            // Each message joins category, name and action with " | ", and the Edit entry, written
            // second, is listed first.
            Assert.Equal(new[] { "Holidays | " + name + " | Edit", "Holidays | " + name + " | Add" }, log.DataRecord.Select(r => r.FindValue<string>("message")).ToArray());
            // The event ids follow the same order: 2 for the Edit entry and 1 for the Add entry.
            Assert.Equal(new[] { 2, 1 }, log.DataRecord.Select(r => r.FindValue<int>("eventId")).ToArray());
            Assert.All(log.DataRecord, r => Assert.Equal("admin", r.FindValue<string>("userName")));

            // An item selection has nothing of its own to show.
            InteractionResponse item = Screens.Interact(Screens.Request("controller=\"ApplicationLoggingContextScreen\" dataRequestType=\"SelectItem\"",
                "<DataRequest objectName=\"ApplicationLog\" />"), "PartitionId", pid);
            Assert.Empty(Assert.Single(item.DataObjects).DataRecord);
        }
    }
}

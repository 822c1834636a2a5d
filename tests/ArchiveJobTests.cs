// Auto-archive (HandleAutoArchive, "pid|desk|days") and the removal of old ticket-request attachments
// (HandleDeleteAttachments, pid), sent as the host sends them.
using System;
using System.IO;
using ServiceDesk.Common.DataAccess.Categories;
using Xunit;

namespace ServiceDesk.Tests
{
    /// <summary>
    /// Drives the archive and attachment-cleanup jobs through Jobs.Send on new partitions, then
    /// reads ticket, category and file state back to see what the job changed. The archive tests
    /// cover the day cutoff, the desk filter, batches beyond one thousand tickets and a day count
    /// of zero. The attachment test writes real files to a temporary folder and checks which one
    /// the job removes.
    /// </summary>
    public class ArchiveJobTests
    {
        /// <summary>
        /// Reads one ticket's archive flag, which the tests compare with "Y" for archived and "N"
        /// for not archived.
        /// </summary>
        private static string Archived(decimal ticketId)
        {
            return Db.Scalar<string>("SELECT sdArchieveFlag FROM kasadmin.SDIncident WHERE id = @id", "@id", ticketId);
        }

        [Fact]
        public void AutoArchiveArchivesTicketsClosedLongerAgoThanTheDaysThenUpdatesCategoryUse()
        {
            decimal pid = Jobs.NewPartition();
            decimal desk = Jobs.AddDesk(pid, "Arc" + pid);
            decimal used = Db.NewId(), unused = Db.NewId();
            CategoriesDataProvider.AddCategory(used, "Arc" + pid + "||Used", pid, 0, 0, "Used", "Used", desk, "");
            CategoriesDataProvider.AddCategory(unused, "Arc" + pid + "||Unused", pid, 0, 0, "Unused", "Unused", desk, "");
            // The unused category is marked in use by hand, so seeing its flag false after the job
            // shows that the job recomputes category use instead of leaving it alone.
            Db.Exec("UPDATE kasadmin.SDCategory SET inUse = 1 WHERE id = @id", "@id", unused);
            // As the assertions read it, the third argument is how many days ago the ticket
            // closed, with null for a ticket still open. Against a limit of 30, the 40-day ticket
            // is archived, while the 10-day ticket and the open one stay. Only the old ticket uses
            // the used category.
            decimal old = Jobs.AddTicket(pid, desk, 40, used), recent = Jobs.AddTicket(pid, desk, 10), open = Jobs.AddTicket(pid, desk, null);
            decimal otherDesk = Jobs.AddDesk(pid, "Arc2" + pid);
            // Same partition and same age as the archived ticket, but on another desk, so the desk
            // in the job's argument must keep it out.
            decimal otherDesksOld = Jobs.AddTicket(pid, otherDesk, 40);

            Jobs.Send("HandleAutoArchive", pid + "|" + desk + "|30");

            Assert.Equal("Y", Archived(old));
            Assert.Equal("N", Archived(recent));
            Assert.Equal("N", Archived(open));
            Assert.Equal("N", Archived(otherDesksOld));
            Assert.True(Db.Scalar<bool>("SELECT inUse FROM kasadmin.SDCategory WHERE id = @id", "@id", used));
            Assert.False(Db.Scalar<bool>("SELECT inUse FROM kasadmin.SDCategory WHERE id = @id", "@id", unused));
        }

        [Fact]
        public void AutoArchiveGoesOnInBatchesOfAThousandUntilAllAreArchived()
        {
            decimal pid = Jobs.NewPartition();
            decimal desk = Jobs.AddDesk(pid, "Batch" + pid);
            decimal first = Db.NewId();
            // Inserts 1001 closed tickets, each 200 days old, with consecutive ids starting at
            // first. That is one more than a batch of a thousand, so a job that stopped after one
            // batch would leave a ticket behind.
            Db.Exec(@"DECLARE @i int
                      SET @i = 0
                      WHILE @i < 1001
                      BEGIN
                          INSERT INTO kasadmin.SDIncident (id, ref, partitionId, orgServDeskDefnFK, incidentClosedFlag, closedDateTime, sdArchieveFlag)
                          VALUES (@first + @i, 'B' + CONVERT(nvarchar(20), @i), @p, @desk, 'Y', DATEADD(day, -200, GETDATE()), 'N')
                          SET @i = @i + 1
                      END", "@first", first, "@p", pid, "@desk", desk);

            Jobs.Send("HandleAutoArchive", pid + "|" + desk + "|90");

            // The count covers the whole partition, and every ticket in it is one of the 1001.
            Assert.Equal(1001, Db.Scalar<int>("SELECT COUNT(*) FROM kasadmin.SDIncident WHERE partitionId = @p AND sdArchieveFlag = 'Y'", "@p", pid));
        }

        [Fact]
        public void AutoArchiveWithNoDaysArchivesNothing()
        {
            decimal pid = Jobs.NewPartition();
            decimal desk = Jobs.AddDesk(pid, "None" + pid);
            decimal old = Jobs.AddTicket(pid, desk, 400);

            // A 400-day-old closed ticket must stay unarchived, so zero days means no archiving at
            // all, not archiving everything that is closed.
            Jobs.Send("HandleAutoArchive", pid + "|" + desk + "|0");

            Assert.Equal("N", Archived(old));
        }

        [Fact]
        public void DeleteAttachmentsRemovesTheFilesOfRequestsTwoToThreeWeeksOld()
        {
            decimal pid = Jobs.NewPartition();
            // The folder name carries the partition id, so each run gets its own folder, and the
            // finally block deletes it with its contents.
            string folder = Path.Combine(Path.GetTempPath(), "sdattach-" + pid);
            Directory.CreateDirectory(folder);
            try
            {
                string[] files = { "old.txt", "recent.txt", "ancient.txt" };
                // Request ages in days, matched by index to the files. 15 falls in the
                // two-to-three-week window, 3 is too recent and 30 too old, so only old.txt should
                // be deleted.
                int[] ages = { 15, 3, 30 };
                for (int i = 0; i < files.Length; i++)
                {
                    File.WriteAllText(Path.Combine(folder, files[i]), files[i]);
                    decimal request = Db.NewId();
                    // Requests that became tickets long ago (sdIncidentFK set), so no ticket request reader takes them up.
                    Db.Exec("INSERT INTO dbo.ticRequest (id, partitionId, sdTimestamp, subj, sdIncidentFK) VALUES (@id, @p, DATEADD(day, -@age, GETDATE()), 'attached', 1)",
                        "@id", request, "@p", pid, "@age", ages[i]);
                    // Each attachment row stores the file's name and the folder it sits in, tied
                    // to its request by ticRequestFK.
                    Db.Exec("INSERT INTO dbo.ticRequestAttachment (id, partitionId, ticRequestFK, ticAttchmentName, ticAttachmentLoc) VALUES (@id, @p, @r, @name, @loc)",
                        "@id", Db.NewId(), "@p", pid, "@r", request, "@name", files[i], "@loc", folder);
                }

                // HandleDeleteAttachments takes the bare partition id as its argument.
                Jobs.Send("HandleDeleteAttachments", pid.ToString());

                Assert.False(File.Exists(Path.Combine(folder, "old.txt")));
                Assert.True(File.Exists(Path.Combine(folder, "recent.txt")));
                Assert.True(File.Exists(Path.Combine(folder, "ancient.txt")));
            }
            finally { Directory.Delete(folder, true); }
        }
    }
}

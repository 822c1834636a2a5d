/*
 * Plugin step that prunes email-processing files on disk and old receipts. Each Process call trims
 * the parser log directory to its 50 newest files. At most once every 24 hours, it also deletes
 * .eml files older than the configured retention outside incoming folders and purges receipts
 * older than the same cutoff. Errors are logged and Process still returns true.
 */
using System;
using System.IO;
using System.Linq;
using Pridavex.Application;
using Pridavex.AppFoundation.Common;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Defaults;
using ServiceDesk.Common.DataAccess.ProcessEmail;
using ServiceDesk.Common.enums;

namespace ServiceDesk.ProcessEmail
{
    class HandleFileCleanup : GenericPluginBase
    {
        /// <summary>
        /// This field is static, so one 24-hour schedule is shared by every instance in the
        /// process. MinValue forces a purge on the first call.
        /// </summary>
        private static DateTime nextPurge = DateTime.MinValue;

        public override bool Initialize()
        {
            return base.Initialize();
        }

        public override bool Process()
        {
            try
            {
                CleanupEmlFiles();
                CleanupEmailLogFiles();
            }
            catch (Exception ex)
            {
                CommonFunctions.LogException(1m, ex, "Error cleaning filesystem");
            }
            return true;
        }

        internal void CleanupEmailLogFiles()
        {
            try
            {
                var directoryPath = Common.RebexMailLogFileDirectory;
                if (Directory.Exists(directoryPath))
                {
                    var di = new DirectoryInfo(directoryPath);
                    // Files are sorted oldest first by creation time, so the first Count - 50
                    // entries are deleted: with 53 files the 3 oldest go, and with 50 or fewer
                    // none do. Any exception ends the pass silently.
                    var files = di.GetFiles().OrderBy(p => p.CreationTime).ToArray();
                    if (files.Count() >= 50)
                    {
                        for (int i = 0; i < (files.Count() - 50); i++)
                        {
                            files[i].Delete();
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        internal void CleanupEmlFiles()
        {
            var dtNow = DateTime.Now;
            if (nextPurge == DateTime.MinValue || dtNow >= nextPurge) // purge once per day
            {
                // The next purge time is set before the work runs, so if the purge throws, the
                // next attempt still waits 24 hours.
                nextPurge = dtNow.AddHours(24);

                // Ask for maximum number of days to preserve, cleanup files created before that.
                var dataRecord = DefaultsDataProvider.GetDefault(PartitionID, ServiceDesk.Common.enums.defaults.EmailFileCleanupDays);
                int days;
                if (dataRecord != null)
                {
                    var value = dataRecord.FindValue("value", "30");
                    // A missing record or a non-numeric value falls back to 30 days.
                    if (!int.TryParse(value, out days))
                    {
                        days = 30;
                    }
                }
                else
                {
                    days = 30;
                }

                var maxAge = TimeSpan.FromDays(days);
                // Example: with 30 days and the current time at noon, files created before noon 30
                // days earlier qualify for deletion.
                var minDate = dtNow.Subtract(maxAge);
                CommonFunctions.LogDebug(PartitionID, "Cleaning up old mail log files, next purge at {0}", nextPurge);
                var di = new DirectoryInfo(Common.MailLogFileDirectory);
                if (di.Exists)
                {
                    var files = di.GetFiles("*.eml", SearchOption.AllDirectories);
                    foreach (var file in files)
                    {
                        // A trailing backslash is appended and forward slashes are normalised, so
                        // any path segment named incoming, in any letter case, matches. This
                        // includes files directly inside such a folder, and those files are never
                        // deleted here.
                        if (!(file.DirectoryName + "\\").Replace('/', '\\').ToLower().Contains("\\incoming\\") && file.CreationTime < minDate)
                        {
                            try
                            {
                                file.Delete();
                            }
                            catch (Exception ex)
                            {
                                // A failed delete is logged and the loop moves on to the next
                                // file.
                                CommonFunctions.LogException(PartitionID, ex, "Failed to delete file '{0}'", file.FullName);
                            }
                        }
                    }
                }

                CommonFunctions.LogDebug(PartitionID, "Cleaning up old receipts");
                // Receipts are purged using the same cutoff date as the files.
                ProcessEmailDataProvider.DelSDReceipt(minDate);
            }
        }
    }
}

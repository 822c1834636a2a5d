/*
 * Shared static helpers for email processing: record lookups through ProcessEmailDataProvider,
 * stream copying, log directory paths, and loading of per-partition defaults and email reader
 * settings. Both LoadPartitionDefaults overloads work in two passes. They first build defaults
 * from partition default records, then merge default service desk records into them, so a
 * partition can get defaults from either source or from both. LoadFromKeywords fills the shared
 * static fromKeywords list, which stays empty until it runs. SetProcEmailReq_Status only returns a
 * status command and leaves running it to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Pridavex.AppFoundation.Data;
using Pridavex.AppFoundation.Common;
using ServiceDesk.Common.DataAccess.ProcessEmail;
using Hermes;
using Commands = ServiceDesk.Common.DataAccess.ProcessEmail.Commands;

namespace ServiceDesk.ProcessEmail
{
    public class Common
    {
        // This is the list of keywords that distinguish "from", and the corresponding language pack keyword
        public static List<string> fromKeywords = new List<string>();

        /// <summary>
        /// Returns the trimmed IncidentIdFK of the record matched for this partition and reply-to
        /// reference. It returns an empty string when no record comes back or when the record lacks
        /// that field.
        /// </summary>
        public static string GetIncidentIdFromReplyTo(decimal PartitionId, string refReplyTo)
        {
            string idinc = string.Empty;
            Pridavex.Model.Interaction.DataRecord dataRecord = ProcessEmailDataProvider.GetIncidentIdFromReplyTo(PartitionId, refReplyTo);
            if (dataRecord != null)
            {
                idinc = dataRecord.FindValue<string>("IncidentIdFK", string.Empty);
                idinc = idinc.Trim();
            }
            return idinc;
        }

        public static void LogStr(string logstring)
        {
        }

        public static void LogStr(string message, params Object[] args)
        {
        }

        /// <summary>
        /// Copies from the stream's current position to its end in 16 KB chunks and stops when Read
        /// returns 0. The input stream is left open and positioned at its end.
        /// </summary>
        public static byte[] StreamToByteArray(Stream input)
        {
            byte[] buffer = new byte[16384];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        public static string MailLogFileDirectory
        {
            get
            {
                // The path is recomputed from Util.GetPathVSARoot on every access, and the
                // relative part uses backslash separators, as in the two properties below.
                return Path.Combine(Util.GetPathVSARoot(), @"Logs\ServiceDesk\MailLog");
            }
        }

        public static string InMsgMailLogFileDirectory
        {
            get
            {
                return Path.Combine(Util.GetPathVSARoot(), @"Logs\ServiceDesk\InMsg");
            }
        }

        public static string RebexMailLogFileDirectory
        {
            get
            {
                return Path.Combine(Util.GetPathVSARoot(), @"Logs\ServiceDesk\EmailParser");
            }
        }

        /// <summary>
        /// The first pass adds one entry per partition defaults record, and Dictionary.Add throws
        /// if two records share a PartitionID. The second pass merges default service desk records
        /// into those entries and creates an entry when a partition has none yet. The map can
        /// therefore hold partitions found by only one of the two queries.
        /// </summary>
        public static Dictionary<decimal, PartitionDefaults> LoadPartitionDefaults()
        {
            var defaultsMap = new Dictionary<decimal, PartitionDefaults>();

            {
                var dataObject = ProcessEmailDataProvider.GetPartitionDefaults(Commands.GetPartitionDefaults.SearchType.PartitionDefaults);
                if (dataObject != null)
                {
                    foreach (var defaultRecord in dataObject.DataRecord)
                    {
                        var defaults = new PartitionDefaults(defaultRecord);
                        defaultsMap.Add(defaults.PartitionID, defaults);
                    }
                }
            }

            {
                var dataObject = ProcessEmailDataProvider.GetPartitionDefaults(Commands.GetPartitionDefaults.SearchType.DefaultServiceDesk);
                if (dataObject != null)
                {
                    foreach (var defaultRecord in dataObject.DataRecord)
                    {
                        // A record without a partitionID is treated as partition 1.
                        var pid = defaultRecord.FindValue("partitionID", 1m);

                        PartitionDefaults defaults;
                        // Example: if the first pass made entries for partitions 1 and 5 and a
                        // service desk record names partition 7, a new entry for 7 is added before
                        // its service desk data is applied.
                        if (!defaultsMap.TryGetValue(pid, out defaults))
                        {
                            defaults = new PartitionDefaults(pid);
                            defaultsMap.Add(pid, defaults);
                        }

                        defaults.UpdateDefaultServiceDesk(defaultRecord);
                    }
                }
            }

            return defaultsMap;
        }

        /// <summary>
        /// Single-partition form of the same two-step load. It returns null when both queries come
        /// back empty. If only the service desk query returns data, the result is built from the
        /// partition ID alone and then updated.
        /// </summary>
        public static PartitionDefaults LoadPartitionDefaults(decimal partitionId)
        {
            PartitionDefaults defaults = null;

            {
                var dataRecord = ProcessEmailDataProvider.GetPartitionDefaults(Commands.GetPartitionDefaults.SearchType.PartitionDefaults, partitionId);
                if (dataRecord != null)
                {
                    // update defaults
                    defaults = new PartitionDefaults(dataRecord);
                }
            }

            {
                var dataRecord = ProcessEmailDataProvider.GetPartitionDefaults(Commands.GetPartitionDefaults.SearchType.DefaultServiceDesk, partitionId);
                if (dataRecord != null)
                {
                    if (defaults == null)
                    {
                        defaults = new PartitionDefaults(partitionId);
                    }
                    defaults.UpdateDefaultServiceDesk(dataRecord);
                }
            }

            return defaults;
        }

        public static NonQueryCommand SetProcEmailReq_Status(decimal PartitionId, decimal configId, decimal TranID, decimal EffectiveID)
        {
            var dataRecord = ProcessEmailDataProvider.GetPollIntervalFromSDEmailStatus(PartitionId);

            bool rowExists = false;
            if (dataRecord != null)
            {
                // -1111 is a sentinel that FindValue returns only when pollInterval is absent. Any
                // stored value, including 0, therefore counts as an existing status row.
                var i = dataRecord.FindValue("pollInterval", -1111);
                if (i != -1111)
                {
                    rowExists = true;
                }
            }

            NonQueryCommand cmd = null;

            if (rowExists)
            {
                // For an existing row, only the current time and the configuration ID are passed.
                cmd = ProcessEmailDataProvider.SetSDEmailStatusNQ(PartitionId, DateTime.Now, configId);
            }
            else
            {
                // For a new row, a fresh key from Util.GetKID, the transaction and effective IDs,
                // and fixed initial values are passed.
                var kId = Util.GetKID();
                cmd = ProcessEmailDataProvider.SetSDEmailStatusNQ(kId, "Std", PartitionId, TranID, EffectiveID, 0, "N", 2, DateTime.Now, configId);
            }

            return cmd;
        }

        /// <summary>
        /// Builds one EmailReader per record returned for the partition; the first query argument
        /// is always true. The list is empty when the query returns nothing.
        /// </summary>
        public static List<EmailReader> LoadAllEmailReaders(decimal PartitionId)
        {
            List<EmailReader> readers = new List<EmailReader>();

            Pridavex.Model.Interaction.DataObject readerRecords = ProcessEmailDataProvider.GetEmailReaders(true, PartitionId);
            if (readerRecords != null)
            {
                foreach (var readerRecord in readerRecords.DataRecord)
                {
                    readers.Add(new EmailReader(readerRecord));
                }
            }
            return readers;
        }

        /// <summary>
        /// Adds the literal "From:", then each non-blank language pack string, trimmed and given a
        /// trailing colon if it lacks one; for example " Sender " becomes "Sender:". Entries are
        /// appended without clearing the list, so each call adds another full set.
        /// </summary>
        public static void LoadFromKeywords()
        {
            fromKeywords.Add("From:");
            Pridavex.Model.Interaction.DataObject results = ProcessEmailDataProvider.GetFromLanguagePac();
            if (results != null)
            {
                foreach (var fromRecord in results.DataRecord)
                {
                    string fstr = fromRecord.FindValue("str", string.Empty).Trim();
                    if (!(string.IsNullOrEmpty(fstr)))
                    {
                        if (!(fstr.EndsWith(":")))
                        {
                            fstr += ":";
                        }
                        fromKeywords.Add(fstr);
                    }
                }
            }
        }
    }
}

// Stand-in for the platform's document store (Pridavex.AppFoundation.Presentation), which a list exports
// into: SaveFile runs the list's command (every row, unpaged) and writes the request's columns as
// CSV to the document's file, under the web site's managed files (Util.GetPathWebManagedFiles()):
// StoredDocuments\<partition>\<document id>\<file name>, where the platform lets the user download it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Hermes;
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;

namespace Pridavex.AppFoundation.Presentation
{
    /// <summary>A document kept for a user of a partition until it expires.</summary>
    public class StoredDocument : IDisposable
    {
        public StoredDocument(string application, string fileName, bool shared, string owner, int adminId, decimal partitionId, Guid documentId, DateTime expires)
        {
            Application = application;
            FileName = fileName;
            Shared = shared;
            Owner = owner;
            AdminId = adminId;
            PartitionId = partitionId;
            DocumentId = documentId;
            Expires = expires;
        }

        public string Application { get; private set; }
        public string FileName { get; private set; }
        public bool Shared { get; private set; }
        public string Owner { get; private set; }
        public int AdminId { get; private set; }
        public decimal PartitionId { get; private set; }
        public Guid DocumentId { get; private set; }
        public DateTime Expires { get; private set; }

        /// <summary>Where the document's file is kept.</summary>
        public string FilePath
        {
            get { return Path.Combine(Util.GetPathWebManagedFiles(), "StoredDocuments", PartitionId.ToString(System.Globalization.CultureInfo.InvariantCulture), DocumentId.ToString(), FileName); }
        }

        /// <summary>Runs the command for every row and writes the request's columns (all the rows' columns when it names none) as CSV.</summary>
        public void SaveFile(SelectCommand command, DataExportRequest request)
        {
            DataObject rows = DataHelper.ExecuteDataObject(command, request.objectName);
            List<string> columns = request.Columns.Select(c => c.columnName).ToList();
            if (columns.Count == 0)
                columns = rows.DataRecord.SelectMany(r => r.Items.Select(f => f.name)).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            var csv = new StringBuilder();
            csv.AppendLine(string.Join(",", columns.Select(Quote)));
            foreach (DataRecord row in rows.DataRecord)
                csv.AppendLine(string.Join(",", columns.Select(c => Quote(row[c]))));
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, csv.ToString(), Encoding.UTF8);
        }

        private static string Quote(string value)
        {
            if (value == null)
                return "";
            return value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        public void Dispose() { }
    }
}

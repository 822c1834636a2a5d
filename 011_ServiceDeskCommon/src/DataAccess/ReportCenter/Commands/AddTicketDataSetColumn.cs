/*
 * Inserts one column row for a ticket data set that is looked up by partition, file path and
 * category 6, and takes its dataSetId from that lookup. The caller supplies the new row's id and
 * the column's registration id, fully qualified name and caption.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ReportCenter.Commands
{
    /// <summary>
    /// Adds one column to the ticket data set registered under the partition and file path.
    /// </summary>
    public class AddTicketDataSetColumn : NonQueryCommand
    {
        /// <summary>
        /// Every value goes in as a parameter, so the file path and caption are never spliced into
        /// the SQL text.
        /// </summary>
        public AddTicketDataSetColumn(decimal id, decimal partitionId, string filePath, string registrationId, string fullyQualifiedName, string caption)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
            baseCommand.Parameters.AddWithValue("@filePath", filePath);
            baseCommand.Parameters.AddWithValue("@registrationId", registrationId);
            baseCommand.Parameters.AddWithValue("@fullyQualifiedName", fullyQualifiedName);
            baseCommand.Parameters.AddWithValue("@caption", caption);

            // INSERT ... SELECT adds nothing when no data set matches. When several match, each
            // gets a row with the same @id.
            BaseSqlStatement = @"
                INSERT INTO reportCenter.DB_DataSetColumns (id, dataSetId, registrationId, fullyQualifiedName, caption)
                SELECT @id, ds.dataSetId, @registrationId, @fullyQualifiedName, @caption
                FROM reportCenter.DataSet ds
                WHERE ds.partitionId = @partitionId AND ds.categoryId = 6 AND ds.filePath = @filePath";
        }
    }
}

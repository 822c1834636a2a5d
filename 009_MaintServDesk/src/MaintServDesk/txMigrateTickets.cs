// The migration engine of rMigrateTickets: it runs the rows of its transaction
// (serv_desk_name, new_serv_desk_flag, new_serv_desk_prefix, partitionID, incident_ref).
// Each MigrateTicket row is one ticket of the legacy ticketing module (dbo.ticSummary, its notes in dbo.ticNotes):
// the desk is made first when the row says so (rCreateServiceDesk, with the name and prefix), the ticket is
// created on the desk through the ticket API (rCreateIncident: summary, submitter, the notes headed by their authors, a note
// with the old ticket's number, assignee and status) and recorded in kasadmin.SDMigratedTickets with the ticket it became.
// A ticket recorded there already is left alone.
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;
using Hermes;
using Hermes.Transport;
using Pridavex.Context;
using Pridavex.Model.Interaction;

namespace MaintServDesk
{
    /// <summary>The migration's context: its input rows only (the tickets are written by the ticket API).</summary>
    public class cxMigrateTickets : KContextDetailSet
    {
        /// <summary>
        /// The context starts from an empty MigrateTicket data set built by NewDataSet.
        /// </summary>
        public cxMigrateTickets(decimal effectiveId, decimal partitionId, decimal transactionId)
            : base(NewDataSet(), effectiveId, partitionId, transactionId)
        {
        }

        /// <summary>
        /// Creates the single MigrateTicket table with the five row columns, all typed as string.
        /// </summary>
        private static DataSet NewDataSet()
        {
            var ds = new DataSet("MigrateTickets");
            DataTable table = ds.Tables.Add("MigrateTicket");
            foreach (string column in new[] { "serv_desk_name", "new_serv_desk_flag", "new_serv_desk_prefix", "partitionID", "incident_ref" })
                table.Columns.Add(column, typeof(string));
            return ds;
        }

        /// <summary>
        /// Reports zero rows saved, because Execute does its writing through messages and its own
        /// SQL commands.
        /// </summary>
        public override int ContextSave() { return 0; }
    }

    /// <summary>Migrates the legacy ticket of each MigrateTicket row to its desk.</summary>
    public class txMigrateTickets : KTransactionEngine
    {
        /// <summary>
        /// Namespace set on the root element of both the desk definition and the Incident document.
        /// </summary>
        private const string DefinitionNs = "http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd";

        public txMigrateTickets(decimal idEffective, decimal idPartition, decimal idTransaction)
            : base(idEffective, idPartition, idTransaction)
        {
        }

        /// <summary>
        /// Returns the number of tickets created in this run. Skipped rows are not counted. Any
        /// failed API call or missing ticket number throws, which ends the loop for the rows that
        /// remain.
        /// </summary>
        public override int Execute(KTransactionBase txCustom, KContextDetailSet cxTarget)
        {
            // Read once; every message of the run carries this header.
            hermesHeader header = KContextUtility.HermesHeader;
            int migrated = 0;
            // Only input tables named MigrateTicket are handled, and any other input element is
            // ignored.
            foreach (TransactionTable row in txCustom.InputElementNodes.OfType<TransactionTable>().Where(t => t.name == "MigrateTicket"))
            {
                string desk = Value(row, "serv_desk_name");
                string ticketId = Value(row, "incident_ref");
                // A row without a desk name or a ticket ref is skipped silently.
                if (string.IsNullOrEmpty(desk) || string.IsNullOrEmpty(ticketId))
                    continue;
                // The desk name doubles as the desk ref in this check. The flag must be exactly
                // "Y" after trimming, so "y" creates no desk. An existing desk in the partition is
                // not created again.
                if (Value(row, "new_serv_desk_flag") == "Y" && Scalar("SELECT COUNT(*) FROM kasadmin.orgServDeskDefn WHERE ref = @desk AND partitionId = @p", "@desk", desk) == 0)
                    Send(header, "rCreateServiceDesk", "<ServiceDeskDefinition xmlns=\"" + DefinitionNs + "\"><Name>" + Xml(desk) + "</Name><SDPrefix>" +
                        Xml(Value(row, "new_serv_desk_prefix")) + "</SDPrefix><ServiceDeskType>Incident</ServiceDeskType></ServiceDeskDefinition>");
                // Runs after the desk step, so a flagged desk is still created even when its
                // ticket was migrated before. This check lets the same rows be run again.
                if (Scalar("SELECT COUNT(*) FROM kasadmin.SDMigratedTickets WHERE ticketId = @t AND partitionId = @p", "@t", ticketId) > 0)
                    continue;
                string incident = IncidentOf(desk, ticketId);
                // Null when the ref is not an integer or the legacy ticket is not in this
                // partition.
                if (incident == null)
                    continue;
                hermes answer = Send(header, "rCreateIncident", incident);
                string number = FirstText(answer.MTTransaction.Response.Data, "IncidentNumber");
                // A created ticket with no number in the response stops the run, naming both the
                // ticket and the desk.
                if (string.IsNullOrEmpty(number))
                    throw new InvalidOperationException("Ticket " + ticketId + " was not migrated to " + desk + ".");
                // Maps the legacy ticket ref to the new ticket number; this row is what the check
                // above looks for.
                Execute("INSERT INTO kasadmin.SDMigratedTickets (ticketId, partitionId, incidentRef) VALUES (@t, @p, @ref)", "@t", ticketId, "@ref", number);
                migrated++;
            }
            return migrated;
        }

        /// <summary>The ticket API's Incident for the legacy ticket, or null when there is no such ticket.</summary>
        private string IncidentOf(string desk, string ticketId)
        {
            int id;
            // Invariant integer parsing: "0042" gives 42, while "T42" gives null.
            if (!int.TryParse(ticketId, NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                return null;
            var xml = new StringBuilder("<Incident xmlns=\"" + DefinitionNs + "\"><ServiceDeskName>" + Xml(desk) + "</ServiceDeskName>");
            string legacy;
            // The reader is disposed before the notes query opens, since one SqlConnection without
            // MARS cannot have two open readers.
            using (SqlCommand command = Command("SELECT summary, submitterName, submitterEmail, assignee, status, createdDate FROM dbo.ticSummary WHERE id = @id AND partitionId = @p", "@id", id))
            using (SqlDataReader reader = command.ExecuteReader())
            {
                // No row in this partition means there is nothing to migrate.
                if (!reader.Read())
                    return null;
                string summary = Text(reader, 0);
                // An empty or null summary becomes "Ticket 42" for ref 42. The Description keeps
                // the raw summary, or an empty string.
                xml.Append("<Summary>" + Xml(string.IsNullOrEmpty(summary) ? "Ticket " + ticketId : summary) + "</Summary>");
                xml.Append("<Description>" + Xml(summary) + "</Description>");
                // Written in the sortable "s" pattern, with no time zone offset.
                if (!reader.IsDBNull(5))
                    xml.Append("<CreateDateTime>" + reader.GetDateTime(5).ToString("s", CultureInfo.InvariantCulture) + "</CreateDateTime>");
                // Submitter and SubmitterEmail are omitted when their columns are null or empty.
                if (!string.IsNullOrEmpty(Text(reader, 1)))
                    xml.Append("<Submitter>" + Xml(Text(reader, 1)) + "</Submitter>");
                if (!string.IsNullOrEmpty(Text(reader, 2)))
                    xml.Append("<SubmitterEmail>" + Xml(Text(reader, 2)) + "</SubmitterEmail>");
                // A null assignee or status reads "none", e.g. "Migrated from ticket 42 (assignee
                // none, status none)." An empty string stays blank.
                legacy = string.Format("Migrated from ticket {0} (assignee {1}, status {2}).", ticketId, Text(reader, 3) ?? "none", Text(reader, 4) ?? "none");
            }
            // Opens Notes with this hidden note first; the element is closed after the loop.
            xml.Append("<Notes><Note><Text>" + Xml(legacy) + "</Text><Hidden>true</Hidden></Note>");
            // Notes are ordered by date and then by id, so notes sharing a date keep a stable
            // order.
            using (SqlCommand command = Command("SELECT note, author, noteDate, hidden FROM dbo.ticNotes WHERE ticketId = @id ORDER BY noteDate, id", "@id", id))
            using (SqlDataReader reader = command.ExecuteReader())
                while (reader.Read())
                {
                    // The old note's author is a name of the legacy module (not a user of the desk): it heads the text.
                    string author = Text(reader, 1);
                    xml.Append("<Note>");
                    if (!reader.IsDBNull(2))
                        xml.Append("<Timestamp>" + reader.GetDateTime(2).ToString("s", CultureInfo.InvariantCulture) + "</Timestamp>");
                    // Only a hidden value of exactly "Y" gives true. A null or any other value
                    // gives false.
                    xml.Append("<Text>" + Xml(string.IsNullOrEmpty(author) ? Text(reader, 0) : author + ": " + Text(reader, 0)) + "</Text><Hidden>" + (Text(reader, 3) == "Y" ? "true" : "false") + "</Hidden></Note>");
                }
            xml.Append("</Notes></Incident>");
            return xml.ToString();
        }

        /// <summary>
        /// Throws when the response reports a SysError, naming the called class. A response without
        /// errors is returned as it is.
        /// </summary>
        private static hermes Send(hermesHeader header, string className, string data)
        {
            hermes answer = new Broker().Send(MessageBus.Create(header, data, "ServiceDeskApi", "Pridavex.ServiceDesk.Core", className));
            response response = answer.MTTransaction.Response;
            if (response != null && response.errors != null && response.errors.SysError != null)
                throw new InvalidOperationException(className + ": " + response.errors.SysError.Message);
            return answer;
        }

        /// <summary>
        /// Matches by local name anywhere in the document, ignoring namespaces. Returns null for
        /// empty input or no match. With XmlResolver null, no external resource is fetched while
        /// loading.
        /// </summary>
        private static string FirstText(string xml, string localName)
        {
            if (string.IsNullOrEmpty(xml))
                return null;
            var document = new System.Xml.XmlDocument { XmlResolver = null };
            document.LoadXml(xml);
            System.Xml.XmlNode node = document.SelectSingleNode("//*[local-name()='" + localName + "']");
            return node == null ? null : node.InnerText;
        }

        /// <summary>
        /// Null when the column is missing or has no text; otherwise its text, trimmed.
        /// </summary>
        private static string Value(TransactionTable row, string column)
        {
            var item = row.FindItem(column) as TransactionColumn;
            return item == null || item.Text == null ? null : string.Concat(item.Text).Trim();
        }

        private static string Text(SqlDataReader reader, int i)
        {
            // DBNull becomes null, and any other value becomes its invariant-culture string.
            return reader.IsDBNull(i) ? null : Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture);
        }

        private static string Xml(string text)
        {
            // Escapes the XML special characters; null becomes an empty string so that elements
            // are still written.
            return SecurityElement.Escape(text ?? "");
        }

        private SqlCommand Command(string sql, params object[] parameters)
        {
            // @p is always bound to the partition, and the rest of the arguments are read as
            // name/value pairs. A trailing odd argument is ignored, and a null value is sent as
            // DBNull. The caller disposes the command.
            ConnVerify();
            var command = new SqlCommand(sql, ConnAsHdm);
            command.Parameters.AddWithValue("@p", PartitionId);
            for (int i = 0; i + 1 < parameters.Length; i += 2)
                command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
            return command;
        }

        private int Scalar(string sql, params object[] parameters)
        {
            using (SqlCommand command = Command(sql, parameters))
                return Convert.ToInt32(command.ExecuteScalar(), CultureInfo.InvariantCulture);
        }

        private void Execute(string sql, params object[] parameters)
        {
            // The affected row count is discarded.
            using (SqlCommand command = Command(sql, parameters))
                command.ExecuteNonQuery();
        }
    }
}

// Stand-in for the platform's outbound mail store (Pridavex.Core.Email.EmailDaemonCore): queued messages
// are rows of dbo.Email, pending (sendStatus 0) until the mail service sends them; a message carries a
// unique tag (a ticket number) by which it can be found, and cancelled while pending.
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Pridavex.Core.Email
{
    public enum SendStatus
    {
        Pending = 0,
        Sent = 1,
        Cancelled = 2,
        Failed = 3,
    }

    public class EmailMessage
    {
        public decimal ID { get; set; }
        public SendStatus SendStatus { get; set; }
        public string To { get; set; }
        public string Subject { get; set; }
    }

    public class EmailDaemonCore
    {
        private readonly string connectionString;

        public EmailDaemonCore(string connectionString, string vsaRoot)
        {
            this.connectionString = connectionString;
        }

        /// <summary>The queued messages with that unique tag.</summary>
        public EmailMessage[] FindMessagesByTag(string tag)
        {
            var found = new List<EmailMessage>();
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand("SELECT id, sendStatus, toAddress, subject FROM dbo.Email WHERE uniqueTag = @tag", connection))
            {
                command.Parameters.AddWithValue("@tag", tag);
                connection.Open();
                using (SqlDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        found.Add(new EmailMessage
                        {
                            ID = reader.GetDecimal(0),
                            SendStatus = (SendStatus)reader.GetInt32(1),
                            To = reader.IsDBNull(2) ? null : reader.GetString(2),
                            Subject = reader.IsDBNull(3) ? null : reader.GetString(3),
                        });
            }
            return found.ToArray();
        }

        /// <summary>Cancels a message that is still pending.</summary>
        public bool CancelByID(decimal id)
        {
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand("UPDATE dbo.Email SET sendStatus = 2 WHERE id = @id AND sendStatus = 0", connection))
            {
                command.Parameters.AddWithValue("@id", id);
                connection.Open();
                return command.ExecuteNonQuery() == 1;
            }
        }
    }
}

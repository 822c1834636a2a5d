// Stand-in for the platform's user inbox (Pridavex.Application): a message a plug-in leaves for a user
// (an export or import done), kept in dbo.inboxMessage for the user's inbox to show.
using System.Data;

namespace Pridavex.Application
{
    public class InboxMessage
    {
        public InboxMessage(string userName, string subject, string body)
        {
            UserName = userName;
            Subject = subject;
            Body = body;
        }

        public string UserName { get; private set; }
        public string Subject { get; private set; }
        public string Body { get; private set; }
    }

    public partial class GenericPluginBase
    {
        /// <summary>Puts the message into its user's inbox (partition of the message).</summary>
        public void SendMessageToUser(InboxMessage message)
        {
            ADODataManager.ClearParameterCache();
            ADODataManager.AddParameter("@id", SqlDbType.Decimal, ParameterDirection.Input, 26, Hermes.Util.GetKID());
            ADODataManager.AddParameter("@partitionId", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
            ADODataManager.AddParameter("@adminName", SqlDbType.NVarChar, ParameterDirection.Input, 100, message.UserName);
            ADODataManager.AddParameter("@subject", SqlDbType.NVarChar, ParameterDirection.Input, 256, message.Subject);
            ADODataManager.AddParameter("@body", SqlDbType.NVarChar, ParameterDirection.Input, -1, message.Body);
            ADODataManager.ExecuteNonQuery("INSERT INTO dbo.inboxMessage (id, partitionId, adminName, subject, body, createdDate) VALUES (@id, @partitionId, @adminName, @subject, @body, GETDATE())", CommandType.Text);
            ADODataManager.ClearParameterCache();
        }
    }
}

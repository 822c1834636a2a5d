// Stand-in for the Rebex mail library's IMAP client (Rebex.Net.Imap and its ImapMessageInfo, ImapListFields,
// ImapSearchParameter, ImapException), handing on to MailKit's ImapClient.
using System;
using System.Linq;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using Rebex.Mail;

namespace Rebex.Net
{
    public enum ImapListFields
    {
        /// <summary>Every field an ImapMessageInfo holds.</summary>
        All
    }

    public class ImapSearchParameter
    {
        internal readonly SearchQuery Query;

        private ImapSearchParameter(SearchQuery query)
        {
            Query = query;
        }

        public static ImapSearchParameter All { get; } = new ImapSearchParameter(SearchQuery.All);
    }

    public class ImapMessageInfo
    {
        internal ImapMessageInfo(int sequenceNumber, string uniqueId)
        {
            SequenceNumber = sequenceNumber;
            UniqueId = uniqueId;
        }

        /// <summary>1-based position of the message in the selected folder.</summary>
        public int SequenceNumber { get; }

        public string UniqueId { get; }
    }

    public class ImapException : Exception
    {
        public ImapException(string message, Exception inner = null)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// An IMAP client: Connect, Login, SelectFolder, then messages by sequence number; DeleteMessage marks a message
    /// \Deleted and Purge expunges the folder. Server and protocol failures come as ImapException.
    /// </summary>
    public class Imap
    {
        private ImapClient client;
        private IMailFolder folder;

        /// <summary>Milliseconds; MailKit's default until set.</summary>
        public int Timeout { get; set; } = 2 * 60 * 1000;

        public FileLogWriter LogWriter { get; set; }

        public TlsSettings Settings { get; } = new TlsSettings();

        public bool IsAuthenticated => client != null && client.IsAuthenticated;

        public void Connect(string serverName, int port, SslMode security)
        {
            Disconnect();
            client = LogWriter == null ? new ImapClient() : new ImapClient(LogWriter.CreateLogger());
            client.Timeout = Timeout;
            Run(() => client.Connect(serverName, port, Tls.Options(security)));
        }

        public void Login(string userName, string password)
        {
            Run(() => Client().Authenticate(userName, password));
        }

        public void SelectFolder(string folderName)
        {
            Run(() =>
            {
                var selected = Client().GetFolder(folderName);
                selected.Open(FolderAccess.ReadWrite);
                folder = selected;
            });
        }

        /// <summary>The unique ids of the selected folder's messages that match.</summary>
        public string[] Search(ImapSearchParameter parameter)
        {
            return Run(() => Folder().Search(parameter.Query).Select(uid => uid.ToString()).ToArray());
        }

        /// <summary>The message at a sequence number, or null past the last one.</summary>
        public ImapMessageInfo GetMessageInfo(int sequenceNumber, ImapListFields fields)
        {
            var selected = Folder();
            if (sequenceNumber < 1 || sequenceNumber > selected.Count)
                return null;
            var summary = Run(() => selected.Fetch(sequenceNumber - 1, sequenceNumber - 1, MessageSummaryItems.UniqueId)).FirstOrDefault();
            return summary == null ? null : new ImapMessageInfo(sequenceNumber, summary.UniqueId.ToString());
        }

        public MailMessage GetMailMessage(int sequenceNumber)
        {
            return new MailMessage(Run(() => Folder().GetMessage(sequenceNumber - 1)));
        }

        public void DeleteMessage(string uniqueId)
        {
            Run(() => Folder().AddFlags(UniqueId.Parse(uniqueId), MessageFlags.Deleted, true));
        }

        /// <summary>Removes the selected folder's messages marked deleted; nothing when no folder is selected.</summary>
        public void Purge()
        {
            if (folder != null && folder.IsOpen)
                Run(() => folder.Expunge());
        }

        public void Disconnect()
        {
            if (client == null)
                return;
            try
            {
                if (client.IsConnected)
                    Run(() => client.Disconnect(true));
            }
            finally
            {
                client.Dispose();
                client = null;
                folder = null;
            }
        }

        private ImapClient Client()
        {
            return client ?? throw new ImapException("Not connected.");
        }

        private IMailFolder Folder()
        {
            return folder ?? throw new ImapException("No folder is selected.");
        }

        private static void Run(Action action)
        {
            Run(() => { action(); return true; });
        }

        private static T Run<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (Exception ex) when (!(ex is ImapException))
            {
                throw new ImapException(ex.Message, ex);
            }
        }
    }
}

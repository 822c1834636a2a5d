// Stand-in for the Rebex mail library's POP3 client (Rebex.Net.Pop3 and its Pop3MessageInfo, Pop3ListFields,
// Pop3Exception), handing on to MailKit's Pop3Client.
using System;
using MailKit.Net.Pop3;
using Rebex.Mail;

namespace Rebex.Net
{
    public enum Pop3ListFields
    {
        /// <summary>Every field a Pop3MessageInfo holds.</summary>
        All
    }

    public class Pop3MessageInfo
    {
        internal Pop3MessageInfo(int sequenceNumber)
        {
            SequenceNumber = sequenceNumber;
        }

        /// <summary>1-based position of the message in the mailbox.</summary>
        public int SequenceNumber { get; }
    }

    public class Pop3Exception : Exception
    {
        public Pop3Exception(string message, Exception inner = null)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// A POP3 client: Connect, Login, then messages by sequence number; Delete marks a message and Disconnect (QUIT)
    /// makes the server remove the marked ones. Server and protocol failures come as Pop3Exception.
    /// </summary>
    public class Pop3
    {
        private Pop3Client client;

        /// <summary>Milliseconds; MailKit's default until set.</summary>
        public int Timeout { get; set; } = 2 * 60 * 1000;

        public FileLogWriter LogWriter { get; set; }

        public TlsSettings Settings { get; } = new TlsSettings();

        public bool IsAuthenticated => client != null && client.IsAuthenticated;

        public void Connect(string serverName, int port, SslMode security)
        {
            Disconnect();
            client = LogWriter == null ? new Pop3Client() : new Pop3Client(LogWriter.CreateLogger());
            client.Timeout = Timeout;
            Run(() => client.Connect(serverName, port, Tls.Options(security)));
        }

        public void Login(string userName, string password)
        {
            Run(() => Client().Authenticate(userName, password));
        }

        /// <summary>The message at a sequence number, or null past the last one the server counted at login.</summary>
        public Pop3MessageInfo GetMessageInfo(int sequenceNumber, Pop3ListFields fields)
        {
            if (sequenceNumber < 1 || sequenceNumber > Client().Count)
                return null;
            return new Pop3MessageInfo(sequenceNumber);
        }

        public MailMessage GetMailMessage(int sequenceNumber)
        {
            return new MailMessage(Run(() => Client().GetMessage(sequenceNumber - 1)));
        }

        public void Delete(int sequenceNumber)
        {
            Run(() => Client().DeleteMessage(sequenceNumber - 1));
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
            }
        }

        private Pop3Client Client()
        {
            return client ?? throw new Pop3Exception("Not connected.");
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
            catch (Exception ex) when (!(ex is Pop3Exception))
            {
                throw new Pop3Exception(ex.Message, ex);
            }
        }
    }
}

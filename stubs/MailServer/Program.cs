// Stands in for the mail server the e-mail readers poll: the stand-in server's entry point.
//
//   dotnet run --project stubs/MailServer -- --root DIR [--pop3 PORT] [--imap PORT]
//
// Serves the .eml files of DIR/USER/ as the mailbox (IMAP: INBOX) of the user USER, over POP3 and IMAP on
// 127.0.0.1, and prints "listening on ..." when ready. A login succeeds when the user's folder exists; the
// password is not checked (sign-in is not rebuilt). What a client deletes (POP3 DELE then QUIT, IMAP \Deleted
// then EXPUNGE or CLOSE) is deleted from the folder. SIGTERM or Ctrl+C stops it.
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace MailServerStandIn;

public static class Program
{
    public static int Main(string[] args)
    {
        string root = null;
        int pop3Port = 0, imapPort = 0;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--root": root = args[++i]; break;
                case "--pop3": pop3Port = int.Parse(args[++i]); break;
                case "--imap": imapPort = int.Parse(args[++i]); break;
                default: Console.Error.WriteLine($"unknown argument {args[i]}"); return 2;
            }
        }
        if (root == null || (pop3Port == 0 && imapPort == 0))
        {
            Console.Error.WriteLine("usage: MailServer --root DIR [--pop3 PORT] [--imap PORT]");
            return 2;
        }
        root = Path.GetFullPath(root);
        Directory.CreateDirectory(root);

        var cts = new CancellationTokenSource();
        var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; cts.Cancel(); });
        var intr = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; cts.Cancel(); });
        var listening = new List<string>();
        var listeners = new List<TcpListener>();
        if (pop3Port != 0)
        {
            listeners.Add(Listen(pop3Port, stream => new Pop3Session(stream, root).Run(), cts.Token));
            listening.Add($"127.0.0.1:{pop3Port} (POP3)");
        }
        if (imapPort != 0)
        {
            listeners.Add(Listen(imapPort, stream => new ImapSession(stream, root).Run(), cts.Token));
            listening.Add($"127.0.0.1:{imapPort} (IMAP)");
        }
        Console.WriteLine($"listening on {string.Join(", ", listening)}, mailboxes in {root}");
        Console.Out.Flush();
        cts.Token.WaitHandle.WaitOne();
        foreach (var listener in listeners)
            listener.Stop();
        Console.Error.WriteLine("stopped");
        GC.KeepAlive(term); GC.KeepAlive(intr);
        return 0;
    }

    static TcpListener Listen(int port, Action<Stream> session, CancellationToken token)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (!token.IsCancellationRequested)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(token); }
                catch (Exception) { return; }
                _ = Task.Run(() =>
                {
                    using (client)
                    {
                        try { session(client.GetStream()); }
                        catch (IOException) { }
                        catch (Exception ex) { Console.Error.WriteLine($"session failed: {ex.Message}"); }
                    }
                });
            }
        });
        return listener;
    }
}

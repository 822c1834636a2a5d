// Stands in for the mail server's POP3 side (RFC 1939): USER/PASS, STAT, LIST, UIDL, RETR, TOP, DELE, RSET,
// NOOP, CAPA, QUIT. Messages marked with DELE are deleted from the folder at QUIT.
namespace MailServerStandIn;

sealed class Pop3Session
{
    readonly Connection connection;
    readonly string root;
    string user;
    Mailbox mailbox;

    public Pop3Session(Stream stream, string root)
    {
        connection = new Connection(stream);
        this.root = root;
    }

    public void Run()
    {
        Ok("POP3 server ready");
        string line;
        while ((line = connection.ReadLine()) != null)
        {
            var args = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (args.Length == 0)
            {
                Err("empty command");
                continue;
            }
            var command = args[0].ToUpperInvariant();
            if (command == "QUIT")
            {
                Quit();
                return;
            }
            try
            {
                if (mailbox == null)
                    Authorization(command, args, line);
                else
                    Transaction(command, args);
            }
            catch (FormatException)
            {
                Err("invalid argument");
            }
        }
    }

    void Authorization(string command, string[] args, string line)
    {
        switch (command)
        {
            case "CAPA":
                Lines("capability list follows", "USER", "UIDL", "TOP");
                break;
            case "USER" when args.Length == 2:
                user = args[1];
                Ok("send PASS");
                break;
            // The PASS argument is never read: any password, or none at all, opens the mailbox
            // once USER has named a user whose mailbox Mailbox.Open finds. RFC 1939 has the server
            // check the password and answer -ERR when it is wrong.
            case "PASS" when user != null:
                mailbox = Mailbox.Open(root, user);
                if (mailbox == null)
                    Err("[AUTH] no such mailbox");
                else
                    Ok($"{user} has {mailbox.Messages.Count} messages");
                break;
            default:
                Err("command not valid before login");
                break;
        }
    }

    void Transaction(string command, string[] args)
    {
        switch (command)
        {
            case "CAPA":
                Lines("capability list follows", "USER", "UIDL", "TOP");
                break;
            case "NOOP":
                Ok("");
                break;
            case "STAT":
                var live = Live().ToList();
                Ok($"{live.Count} {live.Sum(m => m.message.Data.Length)}");
                break;
            case "LIST" when args.Length == 1:
                Lines("scan listing follows", Live().Select(m => $"{m.number} {m.message.Data.Length}").ToArray());
                break;
            case "LIST":
                if (Find(args[1], out var listed))
                    Ok($"{args[1]} {listed.Data.Length}");
                break;
            case "UIDL" when args.Length == 1:
                Lines("unique-id listing follows", Live().Select(m => $"{m.number} {m.message.Name}").ToArray());
                break;
            case "UIDL":
                if (Find(args[1], out var named))
                    Ok($"{args[1]} {named.Name}");
                break;
            case "RETR" when args.Length == 2:
                if (Find(args[1], out var retrieved))
                    Body($"{retrieved.Data.Length} octets", retrieved.Data);
                break;
            case "TOP" when args.Length == 3:
                int bodyLines = int.Parse(args[2]);
                if (Find(args[1], out var top))
                    Body("top of message follows", Top(top, bodyLines));
                break;
            case "DELE" when args.Length == 2:
                if (Find(args[1], out var deleted))
                {
                    deleted.Deleted = true;
                    Ok($"message {args[1]} deleted");
                }
                break;
            case "RSET":
                mailbox.Messages.ForEach(m => m.Deleted = false);
                Ok("");
                break;
            default:
                Err("unknown command");
                break;
        }
    }

    void Quit()
    {
        if (mailbox != null)
        {
            foreach (var message in mailbox.Messages.Where(m => m.Deleted))
                message.Delete();
        }
        Ok("bye");
    }

    IEnumerable<(int number, Message message)> Live()
    {
        return mailbox.Messages.Select((m, i) => (i + 1, m)).Where(m => !m.Item2.Deleted);
    }

    bool Find(string number, out Message message)
    {
        int n = int.Parse(number);
        message = n >= 1 && n <= mailbox.Messages.Count ? mailbox.Messages[n - 1] : null;
        if (message == null || message.Deleted)
        {
            Err("no such message");
            return false;
        }
        return true;
    }

    static byte[] Top(Message message, int bodyLines)
    {
        var text = message.Text;
        int end = 0;
        for (int line = 0; line < bodyLines && end < text.Length; line++)
        {
            int lf = Array.IndexOf(text, (byte)'\n', end);
            end = lf < 0 ? text.Length : lf + 1;
        }
        return [.. message.Header, .. text[..end]];
    }

    void Ok(string text) => connection.Write($"+OK {text}\r\n");

    void Err(string text) => connection.Write($"-ERR {text}\r\n");

    void Lines(string text, params string[] lines)
    {
        connection.Write($"+OK {text}\r\n" + string.Concat(lines.Select(l => l + "\r\n")) + ".\r\n");
    }

    /// <summary>A multi-line answer of CRLF-ended lines, those starting with '.' dot-stuffed.</summary>
    void Body(string text, byte[] data)
    {
        var output = new MemoryStream();
        output.Write(System.Text.Encoding.Latin1.GetBytes($"+OK {text}\r\n"));
        bool lineStart = true;
        foreach (byte b in data)
        {
            if (lineStart && b == '.')
                output.WriteByte((byte)'.');
            output.WriteByte(b);
            lineStart = b == '\n';
        }
        output.Write(".\r\n"u8);
        connection.Write(output.ToArray());
    }
}

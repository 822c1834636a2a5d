// Stands in for the mail server's IMAP side (IMAP4rev1, RFC 3501, the part a mail reader uses): CAPABILITY,
// NOOP, LOGIN, LIST/LSUB, SELECT/EXAMINE of INBOX, SEARCH ALL, FETCH (UID, FLAGS, RFC822.SIZE, INTERNALDATE,
// BODY[]/BODY.PEEK[] with HEADER and TEXT, RFC822, RFC822.HEADER, RFC822.TEXT), STORE, EXPUNGE, CLOSE, CHECK,
// LOGOUT, and UID FETCH/STORE/SEARCH. Messages flagged \Deleted are deleted from the folder at EXPUNGE or CLOSE.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace MailServerStandIn;

sealed class ImapSession
{
    static int uidValidity = (int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() % 1000000000);

    readonly Connection connection;
    readonly string root;
    string user;
    Mailbox selected;
    bool readOnly;

    public ImapSession(Stream stream, string root)
    {
        connection = new Connection(stream);
        this.root = root;
    }

    sealed class BadCommand(string message) : Exception(message);

    public void Run()
    {
        connection.Write("* OK [CAPABILITY IMAP4rev1] IMAP server ready\r\n");
        while (true)
        {
            var tokens = ReadCommand();
            if (tokens == null)
                return;
            if (tokens.Count < 2 || tokens[0] is not string tag || tokens[1] is not string name)
            {
                connection.Write("* BAD missing tag or command\r\n");
                continue;
            }
            var args = tokens.Skip(2).ToList();
            try
            {
                if (!Execute(tag, name.ToUpperInvariant(), args))
                    return;
            }
            catch (BadCommand ex)
            {
                connection.Write($"{tag} BAD {ex.Message}\r\n");
            }
            catch (Exception ex) when (ex is not IOException)
            {
                connection.Write($"{tag} NO {ex.Message}\r\n");
            }
        }
    }

    /// <summary>Runs one command; false after LOGOUT.</summary>
    bool Execute(string tag, string name, List<object> args)
    {
        bool uid = false;
        if (name == "UID")
        {
            uid = true;
            name = Text(args, 0).ToUpperInvariant();
            args = args.Skip(1).ToList();
            if (name != "FETCH" && name != "STORE" && name != "SEARCH")
                throw new BadCommand("UID takes FETCH, STORE or SEARCH");
        }
        switch (name)
        {
            case "CAPABILITY":
                connection.Write("* CAPABILITY IMAP4rev1\r\n");
                break;
            case "NOOP":
            case "CHECK":
                break;
            case "LOGOUT":
                connection.Write("* BYE logging out\r\n");
                connection.Write($"{tag} OK LOGOUT completed\r\n");
                return false;
            // The password argument is never read in this stub: LOGIN succeeds whenever a folder
            // named by the user name exists, unlike an IMAP server, which checks the password.
            case "LOGIN":
                if (Mailbox.Open(root, Text(args, 0)) == null)
                {
                    connection.Write($"{tag} NO [AUTHENTICATIONFAILED] no such mailbox\r\n");
                    return true;
                }
                user = Text(args, 0);
                connection.Write($"{tag} OK [CAPABILITY IMAP4rev1] LOGIN completed\r\n");
                return true;
            case "LIST":
            case "LSUB":
                Authenticated();
                List(name, Text(args, 1));
                break;
            case "SELECT":
            case "EXAMINE":
                Authenticated();
                if (!string.Equals(Text(args, 0), "INBOX", StringComparison.OrdinalIgnoreCase))
                {
                    selected = null;
                    connection.Write($"{tag} NO no such mailbox\r\n");
                    return true;
                }
                Select(name == "EXAMINE");
                connection.Write($"{tag} OK [{(readOnly ? "READ-ONLY" : "READ-WRITE")}] {name} completed\r\n");
                return true;
            case "SEARCH":
                Selected();
                Search(args, uid);
                break;
            case "FETCH":
                Selected();
                Fetch(Text(args, 0), args.Count > 1 ? args[1] : throw new BadCommand("missing fetch items"), uid);
                break;
            case "STORE":
                Selected();
                Store(Text(args, 0), Text(args, 1), args.Count > 2 ? args[2] : throw new BadCommand("missing flags"), uid);
                break;
            case "EXPUNGE":
                Selected();
                Expunge(true);
                break;
            case "CLOSE":
                Selected();
                Expunge(false);
                selected = null;
                break;
            default:
                throw new BadCommand("unknown command");
        }
        connection.Write($"{tag} OK {(uid ? "UID " : "")}{name} completed\r\n");
        return true;
    }

    void Authenticated()
    {
        if (user == null)
            throw new BadCommand("not logged in");
    }

    void Selected()
    {
        Authenticated();
        if (selected == null)
            throw new BadCommand("no mailbox selected");
    }

    void List(string command, string pattern)
    {
        if (pattern == "")
        {
            connection.Write($"* {command} (\\Noselect) \"/\" \"\"\r\n");
            return;
        }
        var regex = "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace("%", "[^/]*") + "$";
        // Only INBOX exists in this stub, so LIST and LSUB report at most that one name and SELECT
        // or EXAMINE of any other name answers NO.
        if (Regex.IsMatch("INBOX", regex, RegexOptions.IgnoreCase))
            connection.Write($"* {command} (\\HasNoChildren) \"/\" INBOX\r\n");
    }

    void Select(bool examine)
    {
        // Flags live on the Message objects that Mailbox.Open builds afresh here, so a new SELECT
        // or a new session starts every message with no flags, though PERMANENTFLAGS announces
        // them; under RFC 3501 permanent flags outlast the session.
        selected = Mailbox.Open(root, user) ?? throw new InvalidOperationException("the mailbox is gone");
        readOnly = examine;
        // UIDs are handed out again as 1..n on each SELECT, and UIDVALIDITY changes each time, so
        // a client's cached UIDs never carry over, unlike a server that keeps UIDs stable while
        // UIDVALIDITY stays the same.
        uint next = 1;
        foreach (var message in selected.Messages)
            message.Uid = next++;
        connection.Write("* FLAGS (\\Answered \\Flagged \\Deleted \\Seen \\Draft)\r\n");
        connection.Write("* OK [PERMANENTFLAGS (\\Answered \\Flagged \\Deleted \\Seen \\Draft)] flags kept until logout\r\n");
        connection.Write($"* {selected.Messages.Count} EXISTS\r\n");
        // RECENT is always 0 and no message ever carries \Recent in this stub.
        connection.Write("* 0 RECENT\r\n");
        connection.Write($"* OK [UIDVALIDITY {Interlocked.Increment(ref uidValidity)}] UIDs valid\r\n");
        connection.Write($"* OK [UIDNEXT {next}] predicted next UID\r\n");
    }

    void Search(List<object> args, bool uid)
    {
        int i = 0;
        if (args.Count > 1 && args[0] is string charset && charset.Equals("CHARSET", StringComparison.OrdinalIgnoreCase))
            i = 2;
        // Only SEARCH ALL is accepted, with an optional CHARSET name ahead of it; any other search
        // key gets BAD, though RFC 3501 defines many.
        if (args.Count != i + 1 || !(args[i] is string key) || !key.Equals("ALL", StringComparison.OrdinalIgnoreCase))
            throw new BadCommand("only SEARCH ALL is supported");
        var numbers = selected.Messages.Select((m, n) => uid ? m.Uid : (uint)(n + 1));
        connection.Write("* SEARCH" + string.Concat(numbers.Select(n => " " + n)) + "\r\n");
    }

    void Fetch(string set, object items, bool uid)
    {
        var names = (items is List<object> list ? list : [items]).Select(o => o as string ?? throw new BadCommand("invalid fetch item"))
            .Select(n => n.ToUpperInvariant()).ToList();
        if (names.Count == 1 && names[0] == "FAST")
            names = ["FLAGS", "INTERNALDATE", "RFC822.SIZE"];
        if (uid && !names.Contains("UID"))
            names.Insert(0, "UID");
        // Items outside FetchItems get BAD, among them ENVELOPE, BODYSTRUCTURE, BODY[HEADER.FIELDS
        // ...] and partial fetches, and only the FAST macro is expanded, not ALL or FULL, unlike
        // RFC 3501, which defines all of these.
        foreach (var n in names)
            if (!FetchItems.Contains(n))
                throw new BadCommand($"unsupported fetch item {n}");

        foreach (var (number, message) in Messages(set, uid))
        {
            var output = new MemoryStream();
            output.Write(Encoding.Latin1.GetBytes($"* {number} FETCH ("));
            for (int i = 0; i < names.Count; i++)
            {
                if (i > 0)
                    output.WriteByte((byte)' ');
                FetchItem(output, names[i], message);
            }
            output.Write(")\r\n"u8);
            connection.Write(output.ToArray());
        }
    }

    static readonly HashSet<string> FetchItems =
    [
        "UID", "FLAGS", "RFC822.SIZE", "INTERNALDATE", "RFC822", "RFC822.HEADER", "RFC822.TEXT",
        "BODY[]", "BODY.PEEK[]", "BODY[HEADER]", "BODY.PEEK[HEADER]", "BODY[TEXT]", "BODY.PEEK[TEXT]",
    ];

    void FetchItem(MemoryStream output, string name, Message message)
    {
        switch (name)
        {
            case "UID":
                output.Write(Encoding.Latin1.GetBytes($"UID {message.Uid}"));
                return;
            case "FLAGS":
                output.Write(Encoding.Latin1.GetBytes($"FLAGS ({string.Join(" ", message.Flags)})"));
                return;
            case "RFC822.SIZE":
                output.Write(Encoding.Latin1.GetBytes($"RFC822.SIZE {message.Data.Length}"));
                return;
            case "INTERNALDATE":
                output.Write(Encoding.Latin1.GetBytes(
                    "INTERNALDATE \"" + message.Received.ToString("dd-MMM-yyyy HH:mm:ss", CultureInfo.InvariantCulture) + " +0000\""));
                return;
        }
        // the contents: BODY[...] and RFC822 fetched without PEEK set \Seen
        bool peek = name.StartsWith("BODY.PEEK[");
        string section = name.Replace(".PEEK", "");
        byte[] data = section switch
        {
            "RFC822.HEADER" or "BODY[HEADER]" => message.Header,
            "RFC822.TEXT" or "BODY[TEXT]" => message.Text,
            _ => message.Data,
        };
        if (!peek && section != "RFC822.HEADER" && !readOnly)
            message.Flags.Add(@"\Seen");
        output.Write(Encoding.Latin1.GetBytes($"{section} {{{data.Length}}}\r\n"));
        output.Write(data);
    }

    void Store(string set, string operation, object flagsToken, bool uid)
    {
        var op = operation.ToUpperInvariant();
        bool silent = op.EndsWith(".SILENT");
        op = silent ? op[..^7] : op;
        if (op != "FLAGS" && op != "+FLAGS" && op != "-FLAGS")
            throw new BadCommand($"invalid STORE operation {operation}");
        if (readOnly)
            throw new InvalidOperationException("the mailbox is read-only");
        var flags = (flagsToken is List<object> list ? list : [flagsToken]).Select(o => o as string ?? throw new BadCommand("invalid flag")).ToList();
        foreach (var (number, message) in Messages(set, uid))
        {
            if (op == "FLAGS")
                message.Flags.Clear();
            foreach (var flag in flags)
            {
                if (op == "-FLAGS")
                    message.Flags.Remove(flag);
                else
                    message.Flags.Add(flag);
            }
            if (!silent)
                connection.Write($"* {number} FETCH (FLAGS ({string.Join(" ", message.Flags)}){(uid ? $" UID {message.Uid}" : "")})\r\n");
        }
    }

    void Expunge(bool report)
    {
        if (readOnly)
            return;
        for (int i = selected.Messages.Count - 1; i >= 0; i--)
        {
            if (!selected.Messages[i].Deleted)
                continue;
            selected.Messages[i].Delete();
            selected.Messages.RemoveAt(i);
            if (report)
                connection.Write($"* {i + 1} EXPUNGE\r\n");
        }
    }

    /// <summary>The messages a sequence set (1,3:5,7:*) names, by sequence number or by UID.</summary>
    List<(int number, Message message)> Messages(string set, bool uid)
    {
        var messages = selected.Messages;
        uint last = uid ? (messages.Count > 0 ? messages[^1].Uid : 0) : (uint)messages.Count;
        var found = new SortedDictionary<int, Message>();
        foreach (var range in set.Split(','))
        {
            var ends = range.Split(':');
            if (ends.Length > 2)
                throw new BadCommand("invalid sequence set");
            uint from = Bound(ends[0], last), to = ends.Length == 2 ? Bound(ends[1], last) : from;
            if (from > to)
                (from, to) = (to, from);
            for (int i = 0; i < messages.Count; i++)
            {
                uint key = uid ? messages[i].Uid : (uint)(i + 1);
                if (key >= from && key <= to)
                    found[i + 1] = messages[i];
            }
            if (!uid && (from < 1 || to > last))
                throw new BadCommand("invalid message sequence number");
        }
        return found.Select(p => (p.Key, p.Value)).ToList();
    }

    static uint Bound(string text, uint last)
    {
        if (text == "*")
            return last;
        return uint.TryParse(text, out var n) ? n : throw new BadCommand("invalid sequence set");
    }

    static string Text(List<object> args, int index)
    {
        return index < args.Count && args[index] is string s ? s : throw new BadCommand("missing or invalid argument");
    }

    /// <summary>
    /// Reads one command, literals ({n}, answered with a continuation, or {n+}) included, as tokens: strings (atoms,
    /// quoted strings, literals) and lists for parenthesized groups. Null when the client has closed.
    /// </summary>
    List<object> ReadCommand()
    {
        var segments = new List<(string text, bool literal)>();
        var line = connection.ReadLine();
        while (line != null)
        {
            var m = Regex.Match(line, @"\{(\d+)(\+?)\}$");
            if (!m.Success)
            {
                segments.Add((line, false));
                return Tokenize(segments);
            }
            segments.Add((line[..m.Index], false));
            if (m.Groups[2].Value == "")
                connection.Write("+ Ready for literal data\r\n");
            segments.Add((Encoding.Latin1.GetString(connection.ReadBytes(int.Parse(m.Groups[1].Value))), true));
            line = connection.ReadLine();
        }
        return null;
    }

    static List<object> Tokenize(List<(string text, bool literal)> segments)
    {
        var top = new List<object>();
        var stack = new Stack<List<object>>();
        var current = top;
        foreach (var (text, literal) in segments)
        {
            if (literal)
            {
                current.Add(text);
                continue;
            }
            for (int i = 0; i < text.Length;)
            {
                char c = text[i];
                if (c == ' ')
                {
                    i++;
                }
                else if (c == '(')
                {
                    var list = new List<object>();
                    current.Add(list);
                    stack.Push(current);
                    current = list;
                    i++;
                }
                else if (c == ')')
                {
                    current = stack.Count > 0 ? stack.Pop() : current;
                    i++;
                }
                else if (c == '"')
                {
                    var quoted = new StringBuilder();
                    for (i++; i < text.Length && text[i] != '"'; i++)
                    {
                        if (text[i] == '\\' && i + 1 < text.Length)
                            i++;
                        quoted.Append(text[i]);
                    }
                    i++;
                    current.Add(quoted.ToString());
                }
                else
                {
                    // an atom; brackets hold spaces and parentheses (BODY[HEADER.FIELDS (FROM)])
                    int start = i, depth = 0;
                    for (; i < text.Length; i++)
                    {
                        char a = text[i];
                        if (a == '[') depth++;
                        else if (a == ']') depth--;
                        else if (depth == 0 && (a == ' ' || a == '(' || a == ')')) break;
                    }
                    current.Add(text[start..i]);
                }
            }
        }
        return top;
    }
}

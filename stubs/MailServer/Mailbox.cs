// Stands in for the mail server's message store: a user's mailbox is the folder ROOT/USER, its messages the
// .eml files in it, in name order.
using System.Text;

namespace MailServerStandIn;

sealed class Mailbox
{
    public readonly List<Message> Messages;

    Mailbox(List<Message> messages)
    {
        Messages = messages;
    }

    /// <summary>The user's mailbox as it is now, or null when the user has no folder.</summary>
    public static Mailbox Open(string root, string user)
    {
        if (string.IsNullOrEmpty(user) || user != Path.GetFileName(user) || user == "." || user == "..")
            return null;
        var dir = Path.Combine(root, user);
        if (!Directory.Exists(dir))
            return null;
        var files = Directory.GetFiles(dir, "*.eml").OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal);
        return new Mailbox(files.Select(f => new Message(f)).ToList());
    }
}

sealed class Message
{
    public readonly string Path;
    public readonly HashSet<string> Flags = new(StringComparer.OrdinalIgnoreCase);
    public uint Uid;
    byte[] data;

    public Message(string path)
    {
        Path = path;
    }

    public string Name => System.IO.Path.GetFileNameWithoutExtension(Path);

    public bool Deleted
    {
        get => Flags.Contains(@"\Deleted");
        set { if (value) Flags.Add(@"\Deleted"); else Flags.Remove(@"\Deleted"); }
    }

    /// <summary>The file's bytes with every line ended by CRLF, as the protocols send them.</summary>
    public byte[] Data => data ??= ToCrLf(File.ReadAllBytes(Path));

    public DateTime Received => File.GetLastWriteTimeUtc(Path);

    /// <summary>The header block, up to and including the empty line that ends it.</summary>
    public byte[] Header
    {
        get
        {
            int end = HeaderLength();
            return Data[..end];
        }
    }

    public byte[] Text => Data[HeaderLength()..];

    int HeaderLength()
    {
        var bytes = Data;
        for (int i = 0; i + 1 < bytes.Length; i++)
        {
            if (bytes[i] == '\r' && bytes[i + 1] == '\n' && (i == 0 || (i >= 2 && bytes[i - 2] == '\r' && bytes[i - 1] == '\n')))
                return i + 2;
        }
        return bytes.Length;
    }

    public void Delete()
    {
        File.Delete(Path);
    }

    static byte[] ToCrLf(byte[] bytes)
    {
        var output = new MemoryStream(bytes.Length + bytes.Length / 40);
        for (int i = 0; i < bytes.Length; i++)
        {
            if (bytes[i] == '\n' && (i == 0 || bytes[i - 1] != '\r'))
                output.WriteByte((byte)'\r');
            output.WriteByte(bytes[i]);
        }
        if (output.Length > 0 && bytes[^1] != '\n')
            output.Write("\r\n"u8);
        return output.ToArray();
    }
}

/// <summary>A client connection read by lines (CRLF) and by counted bytes.</summary>
sealed class Connection
{
    readonly Stream stream;
    readonly byte[] buffer = new byte[8192];
    int start, end;

    public Connection(Stream stream)
    {
        this.stream = stream;
    }

    /// <summary>The next line without its line end, or null when the client has closed.</summary>
    public string ReadLine()
    {
        var line = new MemoryStream();
        while (true)
        {
            if (start == end && !Fill())
                return line.Length > 0 ? Encoding.Latin1.GetString(line.ToArray()) : null;
            byte b = buffer[start++];
            if (b == '\n')
            {
                var bytes = line.ToArray();
                int length = bytes.Length > 0 && bytes[^1] == '\r' ? bytes.Length - 1 : bytes.Length;
                return Encoding.Latin1.GetString(bytes, 0, length);
            }
            line.WriteByte(b);
        }
    }

    public byte[] ReadBytes(int count)
    {
        var bytes = new byte[count];
        for (int read = 0; read < count;)
        {
            if (start == end && !Fill())
                throw new IOException("connection closed");
            int n = Math.Min(count - read, end - start);
            Array.Copy(buffer, start, bytes, read, n);
            start += n;
            read += n;
        }
        return bytes;
    }

    public void Write(string text)
    {
        Write(Encoding.Latin1.GetBytes(text));
    }

    public void Write(byte[] bytes)
    {
        stream.Write(bytes, 0, bytes.Length);
        stream.Flush();
    }

    bool Fill()
    {
        start = 0;
        end = stream.Read(buffer, 0, buffer.Length);
        return end > 0;
    }
}

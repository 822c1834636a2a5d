// Stand-in for the Rebex mail library's communication log (Rebex.FileLogWriter, Rebex.LogLevel): the file the
// IMAP and POP3 clients write their conversation to. MailKit's ProtocolLogger writes it.
using MailKit;

namespace Rebex
{
    public enum LogLevel
    {
        Debug
    }

    /// <summary>The log file a client writes its protocol conversation to, appended to.</summary>
    public class FileLogWriter
    {
        public FileLogWriter(string path, LogLevel level)
        {
            Path = path;
            Level = level;
        }

        public string Path { get; }

        public LogLevel Level { get; }

        internal IProtocolLogger CreateLogger()
        {
            return new ProtocolLogger(Path, true);
        }
    }
}

// Stand-in for the platform's system log (Pridavex.AppFoundation.Common.SysLog): log channels are enums
// marked [Logger]; a message is written when its level is at or above the LogLevel setting (Debug, Info,
// Warn, Error; default Warn), to standard error, with channel and partition.
using System;
using Hermes;

namespace Pridavex.AppFoundation.Common
{
    [AttributeUsage(AttributeTargets.Enum)]
    public class LoggerAttribute : Attribute { }

    public static class SysLog
    {
        private enum Level { Debug = 0, Info = 1, Warn = 2, Error = 3 }

        private static Level Threshold
        {
            get
            {
                Level level;
                return Enum.TryParse(PlatformSettings.Get("LogLevel", "Warn"), true, out level) ? level : Level.Warn;
            }
        }

        private static bool Enabled(Level level) { return level >= Threshold; }

        private static void Write(Level level, Enum logType, decimal partitionId, string message, Exception ex = null)
        {
            if (!Enabled(level))
                return;
            Console.Error.WriteLine("{0:u} {1} [{2}] p{3}: {4}{5}", DateTime.Now, level.ToString().ToUpperInvariant(), logType, partitionId, message,
                ex == null ? "" : Environment.NewLine + ex);
        }

        private static string Format(string message, object[] args)
        {
            return args == null || args.Length == 0 ? message : string.Format(message, args);
        }

        public static bool IsDebugEnabled(Enum logType, decimal partitionId) { return Enabled(Level.Debug); }

        public static void Assert(Enum logType, bool condition, string message)
        {
            if (condition)
                Write(Level.Error, logType, 0, "Assertion failed: " + message);
        }

        public static void IfDebugThenLog(Enum logType, decimal partitionId, string message) { Write(Level.Debug, logType, partitionId, message); }
        public static void IfDebugThenLogFormat(Enum logType, decimal partitionId, string message, params object[] args) { Write(Level.Debug, logType, partitionId, Format(message, args)); }
        public static void IfInfoThenLog(Enum logType, decimal partitionId, string message) { Write(Level.Info, logType, partitionId, message); }
        public static void IfInfoThenLogFormat(Enum logType, decimal partitionId, string message, params object[] args) { Write(Level.Info, logType, partitionId, Format(message, args)); }
        public static void IfWarnThenLog(Enum logType, decimal partitionId, string message) { Write(Level.Warn, logType, partitionId, message); }
        public static void IfWarnThenLogFormat(Enum logType, decimal partitionId, string message, params object[] args) { Write(Level.Warn, logType, partitionId, Format(message, args)); }
        public static void IfErrorThenLog(Enum logType, decimal partitionId, string message) { Write(Level.Error, logType, partitionId, message); }
        public static void IfErrorThenLogFormat(Enum logType, decimal partitionId, string message, params object[] args) { Write(Level.Error, logType, partitionId, Format(message, args)); }
        public static void IfErrorThenLog(Enum logType, decimal partitionId, string message, Exception ex) { Write(Level.Error, logType, partitionId, message, ex); }
        public static void IfErrorThenLogFormat(Enum logType, decimal partitionId, string message, Exception ex, params object[] args) { Write(Level.Error, logType, partitionId, Format(message, args), ex); }
    }
}

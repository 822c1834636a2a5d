// Stand-in for the platform's application helpers (Pridavex.Application): the application log (Log, on
// the system log), message maps and XML files of the XML folder (MessageMap, XmlFileManager: message files
// are InteractionDialog documents under the folder of their kind, e.g. Xml/DynVal/SDIncidentErrors.xml),
// and SafeDataReader, a data reader read by column name with nulls as null.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Hermes;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;

namespace Pridavex.Application
{
    public enum DebugLogLevel
    {
        Level1 = 1, BASIC = 1,
        Level2 = 2, High = 2,
        Level3 = 3, FINE = 3,
    }

    [Logger]
    public enum ApplicationLog { Application }

    public static partial class Log
    {
        public static bool IsDebugEnabled(Enum logType, decimal partitionId) { return SysLog.IsDebugEnabled(logType, partitionId); }

        public static void Debug(DebugLogLevel level, string message, params object[] args) { SysLog.IfDebugThenLogFormat(ApplicationLog.Application, 0, message, args); }
        public static void Debug(int level, string message, params object[] args) { Debug((DebugLogLevel)level, message, args); }
        public static void Warning(string message, params object[] args) { SysLog.IfWarnThenLogFormat(ApplicationLog.Application, 0, message, args); }
        public static void Exception(string message, Exception ex) { SysLog.IfErrorThenLog(ApplicationLog.Application, 0, message, ex); }
        public static void Assert(bool condition, string message) { SysLog.Assert(ApplicationLog.Application, condition, message); }

        /// <summary>Logs a request and its response as XML, at debug level.</summary>
        public static void SaveRequestResponse(object request, object response)
        {
            if (!SysLog.IsDebugEnabled(ApplicationLog.Application, 0))
                return;
            SysLog.IfDebugThenLogFormat(ApplicationLog.Application, 0, "Request {0} Response {1}",
                request == null ? "-" : Util.SerializeObject(request), response == null ? "-" : Util.SerializeObject(response));
        }
    }

    /// <summary>The folders of the XML folder that hold files of each kind.</summary>
    public enum XmlFileType
    {
        DynVal,
        Form,
        Language,
    }

    public static class XmlFileManager
    {
        private static readonly ConcurrentDictionary<string, object> files = new ConcurrentDictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The XML file of that kind and name (the language's folder first, when the XML folder has one), read once.</summary>
        public static T GetFile<T>(XmlFileType type, int langId, string name)
        {
            string folder = Path.Combine(Util.GetPathXML(), type.ToString());
            string path = Path.Combine(folder, langId.ToString(CultureInfo.InvariantCulture), name);
            if (!File.Exists(path))
                path = Path.Combine(folder, name);
            return (T)files.GetOrAdd(typeof(T).FullName + "|" + path, key =>
            {
                using (var reader = File.OpenRead(path))
                    return SerializationExtensions.GetXmlSerializer(typeof(T)).Deserialize(reader);
            });
        }
    }

    /// <summary>A plug-in's messages by key, from its message file (an InteractionDialog of XmlFileType.DynVal).</summary>
    public class MessageMap
    {
        private readonly Dictionary<string, string> messages = new Dictionary<string, string>();

        public MessageMap(string fileName, int langId)
        {
            InteractionDialog dialog = XmlFileManager.GetFile<InteractionDialog>(XmlFileType.DynVal, langId, fileName);
            foreach (MessageText message in dialog.Messages)
                if (!messages.ContainsKey(message.key))
                    messages.Add(message.key, message.Value);
        }

        public MessageMap(InteractionDialog dialog)
        {
            foreach (MessageText message in dialog.Messages)
                if (!messages.ContainsKey(message.key))
                    messages.Add(message.key, message.Value);
        }

        /// <summary>The message of that key; the key itself when the file has none.</summary>
        public string GetMessage(string key)
        {
            string text;
            return messages.TryGetValue(key, out text) ? text : key;
        }
    }

    /// <summary>A data reader read by column name: a null value reads as null (or the type's default for the plain getters).</summary>
    public class SafeDataReader : IDisposable
    {
        private readonly SqlDataReader reader;

        public SafeDataReader(SqlDataReader reader)
        {
            this.reader = reader;
        }

        public bool Read() { return reader.Read(); }
        public bool NextResult() { return reader.NextResult(); }
        public void Close() { reader.Close(); }
        public void Dispose() { reader.Dispose(); }
        public int GetOrdinal(string name) { return reader.GetOrdinal(name); }
        public bool IsDBNull(string name) { return reader.IsDBNull(reader.GetOrdinal(name)); }
        public object GetValue(string name) { return IsDBNull(name) ? null : reader.GetValue(reader.GetOrdinal(name)); }

        private object Value(string name)
        {
            return GetValue(name);
        }

        public string GetString(string name)
        {
            object value = Value(name);
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public decimal? GetDecimalOrNull(string name)
        {
            object value = Value(name);
            return value == null ? (decimal?)null : Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        public decimal GetDecimal(string name) { return GetDecimalOrNull(name) ?? 0; }

        public int? GetIntOrNull(string name)
        {
            object value = Value(name);
            return value == null ? (int?)null : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public int GetInt(string name) { return GetIntOrNull(name) ?? 0; }

        public DateTime? GetDateTime(string name)
        {
            object value = Value(name);
            return value == null ? (DateTime?)null : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
        }

        /// <summary>A flag column ("Y"/"N", a bit or a number) as a boolean; null when null.</summary>
        public bool? GetBooleanOrNull(string name)
        {
            object value = Value(name);
            if (value == null)
                return null;
            if (value is bool)
                return (bool)value;
            string text = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            return text.Equals("Y", StringComparison.OrdinalIgnoreCase) || text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        public bool GetBoolean(string name) { return GetBooleanOrNull(name) ?? false; }

        /// <summary>A bit column as a boolean; null when null.</summary>
        public bool? GetRealBooleanOrNull(string name) { return GetBooleanOrNull(name); }

        /// <summary>An enum column (its name, any case, or its number); null when null or not one of the enum's names.</summary>
        public T? GetEnumType<T>(string name) where T : struct
        {
            object value = Value(name);
            if (value == null)
                return null;
            T parsed;
            if (!(value is string))
                return (T)Enum.ToObject(typeof(T), Convert.ToInt32(value, CultureInfo.InvariantCulture));
            return Enum.TryParse((string)value, true, out parsed) && Enum.IsDefined(typeof(T), parsed) ? parsed : (T?)null;
        }

        public SqlXml GetSqlXml(string name)
        {
            int ordinal = reader.GetOrdinal(name);
            if (reader.IsDBNull(ordinal))
                return SqlXml.Null;
            string text = Convert.ToString(reader.GetValue(ordinal), CultureInfo.InvariantCulture);
            return new SqlXml(System.Xml.XmlReader.Create(new StringReader(text)));
        }
    }
}

namespace Pridavex.Model.Interaction
{
    /// <summary>A dialog's message file: its messages by key.</summary>
    [XmlRoot("InteractionDialog", Namespace = InteractionNamespace.Uri)]
    public class InteractionDialog
    {
        public InteractionDialog()
        {
            Messages = new List<MessageText>();
        }

        [XmlArray("Messages")]
        [XmlArrayItem("MessageText")]
        public List<MessageText> Messages { get; set; }
    }

    public class MessageText
    {
        [XmlAttribute]
        public string key { get; set; }

        [XmlText]
        public string Value { get; set; }
    }
}

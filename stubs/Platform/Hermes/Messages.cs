// Stand-in for the platform's message bus (Hermes): the message envelope (hermes, HermesHeader,
// MTTransaction with Request/Response), the bases of the classes a message reaches, and the in-process
// dispatch. A message is addressed (app, namespace or assembly, class); the bus creates the class by name
// from the loaded assemblies, hands it the header and request data, calls Initialize() and Process(), and
// returns what it set as response, with its errors.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;

namespace Hermes
{
    public partial class hermesHeader
    {
        public string PartitionId { get; set; }
        public int AdminID { get; set; }
        public string UserName { get; set; }
        public decimal ScopeID { get; set; }
        public string ScopeName { get; set; }
        public int RoleID { get; set; }
        public string RoleName { get; set; }
        public int langId { get; set; }
        public string ConnString { get; set; }
        public string agentGuid { get; set; }
        public string AppSessionId { get; set; }
        public string PartnerUserId { get; set; }
        public decimal TranID { get; set; }
        public decimal EffectiveID { get; set; }
        public string CompanyName { get; set; }
        public string WindowID { get; set; }
        public int TimeFormat { get; set; }
        public bool IsSaaSAdmin { get; set; }
        public bool IsMasterAdmin { get; set; }

        /// <summary>The signed-in user of the platform's settings (sign-in itself is not rebuilt).</summary>
        public static hermesHeader FromSettings()
        {
            return new hermesHeader
            {
                PartitionId = PlatformSettings.Get("PartitionId", "1"),
                AdminID = int.Parse(PlatformSettings.Get("AdminId", "0"), CultureInfo.InvariantCulture),
                UserName = PlatformSettings.Get("UserName", ""),
                ScopeID = decimal.Parse(PlatformSettings.Get("ScopeId", "0"), CultureInfo.InvariantCulture),
                ScopeName = PlatformSettings.Get("ScopeName", ""),
                RoleID = int.Parse(PlatformSettings.Get("RoleId", "0"), CultureInfo.InvariantCulture),
                RoleName = PlatformSettings.Get("RoleName", ""),
                langId = int.Parse(PlatformSettings.Get("LangId", "1"), CultureInfo.InvariantCulture),
                ConnString = PlatformSettings.ConnectionString,
                AppSessionId = PlatformSettings.Get("AppSessionId", "0"),
                PartnerUserId = PlatformSettings.Get("PartnerUserId", "0"),
                IsMasterAdmin = PlatformSettings.Get("IsMasterAdmin", "false").ToLowerInvariant() == "true",
                IsSaaSAdmin = PlatformSettings.Get("IsSaaSAdmin", "false").ToLowerInvariant() == "true",
            };
        }
    }

    public class request
    {
        public string Data { get; set; }
    }

    public class SysError
    {
        public string Message { get; set; }
        public string Location { get; set; }
    }

    public class errors
    {
        public SysError SysError { get; set; }
    }

    public class response
    {
        public string Data { get; set; }
        public string Result { get; set; }
        public errors errors { get; set; }
    }

    public class mTTransaction
    {
        public string Conduit { get; set; }
        public string Plugin { get; set; }
        public string Class { get; set; }
        public request Request { get; set; }
        public response Response { get; set; }
    }

    [XmlRoot("hermes")]
    public class hermes
    {
        public hermes()
        {
            MTTransaction = new mTTransaction { Request = new request(), Response = new response() };
        }

        public hermesHeader HermesHeader { get; set; }
        public mTTransaction MTTransaction { get; set; }
    }

    /// <summary>Base of the classes a message reaches: the bus sets the message, calls Initialize() then Process().</summary>
    public abstract class TransactionGenericBase
    {
        protected TransactionGenericBase()
        {
            hermes = new hermes { HermesHeader = hermesHeader.FromSettings(), MTTransaction = new mTTransaction { Request = new request(), Response = new response() } };
        }

        public hermes hermes { get; set; }
        public hermesHeader HermesHeader { get { return hermes.HermesHeader; } }
        public mTTransaction MTTransaction { get { return hermes.MTTransaction; } }

        public virtual bool Initialize() { return true; }
        public virtual bool Process() { return true; }

        /// <summary>Called by the bus after Process, for the target to put its answer on the response.</summary>
        protected internal virtual void OnProcessed() { }

        /// <summary>Records an error on the response; the sender of a synchronous message reads it.</summary>
        public void AddSystemError(string message, string location)
        {
            if (MTTransaction.Response == null)
                MTTransaction.Response = new response();
            MTTransaction.Response.errors = new errors { SysError = new SysError { Message = message, Location = location } };
        }

        public void AddSystemError(Exception ex)
        {
            AddSystemError(ex.Message, ex.TargetSite == null ? GetType().FullName : ex.TargetSite.DeclaringType + "." + ex.TargetSite.Name);
        }

        public string Translate(string text) { return text; }

        /// <summary>The partition of the message's header.</summary>
        public decimal Partition { get { return decimal.Parse(HermesHeader.PartitionId, CultureInfo.InvariantCulture); } }

        /// <summary>A new unique numeric id (Util.GetKID).</summary>
        public decimal GetKID() { return Util.GetKID(); }

        /// <summary>Sends data to (app, namespace or assembly, class) under this message's header and waits for its response.</summary>
        public hermes SendMessage(string data, string application, string plugin, string className)
        {
            return SendMessage(MessageBus.Create(hermes.HermesHeader, data, application, plugin, className));
        }

        public hermes SendMessage(hermes message)
        {
            return MessageBus.Send(message);
        }

        /// <summary>Sends data without waiting for the outcome: the target runs, its errors are logged, not returned.</summary>
        public void SendMessageOneWay(string data, string application, string plugin, string className)
        {
            MessageBus.SendOneWay(MessageBus.Create(hermes.HermesHeader, data, application, plugin, className));
        }

        private DataManager dataManager;
        private System.Data.DataView routingTable;

        /// <summary>The data manager on the platform database (the header's connection).</summary>
        public DataManager ADODataManager
        {
            get { return dataManager ?? (dataManager = new DataManager(hermes.HermesHeader.ConnString)); }
            set { dataManager = value; }
        }

        /// <summary>
        /// Rows of hermes.routing for this endpoint (sourceEndpoint "App.Namespace-or-assembly.Class" of the message):
        /// TargetEndpoint, eventCategory, eventType. Read when first needed unless set.
        /// </summary>
        public System.Data.DataView RoutingTable
        {
            get
            {
                if (routingTable == null)
                {
                    var manager = new DataManager(hermes.HermesHeader.ConnString);
                    manager.AddParameter("@source", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 256,
                        MTTransaction.Conduit + "." + MTTransaction.Plugin + "." + MTTransaction.Class);
                    routingTable = manager.ExecuteDataView("SELECT TargetEndpoint, eventCategory, eventType FROM hermes.routing WHERE sourceEndpoint = @source", System.Data.CommandType.Text);
                    manager.CloseConnection();
                }
                return routingTable;
            }
            set { routingTable = value; }
        }

        /// <summary>Sends the payload one way to every routed endpoint of that event category and type.</summary>
        public void RouteMessage(string payload, string category, string type)
        {
            foreach (System.Data.DataRowView row in RoutingTable)
            {
                if (!string.Equals(Convert.ToString(row["eventCategory"]), category, StringComparison.OrdinalIgnoreCase)
                    || !string.Equals(Convert.ToString(row["eventType"]), type, StringComparison.OrdinalIgnoreCase))
                    continue;
                string target = Convert.ToString(row["TargetEndpoint"]);
                int first = target.IndexOf('.'), last = target.LastIndexOf('.');
                if (first < 0 || last <= first)
                    continue;
                SendMessageOneWay(payload, target.Substring(0, first), target.Substring(first + 1, last - first - 1), target.Substring(last + 1));
            }
        }
    }

    /// <summary>A plug-in: a message target with the platform's site facts.</summary>
    public abstract class TransactionPluginBase : TransactionGenericBase
    {
        private PluginUtilData utilData;

        public PluginUtilData UtilData { get { return utilData ?? (utilData = new PluginUtilData()); } }
    }

    /// <summary>The platform's site facts a plug-in reads.</summary>
    public class PluginUtilData
    {
        public string GetVsaUrl() { return UtilData.GetVsaUrl(); }
    }

    /// <summary>The site's URL (setting VsaUrl).</summary>
    public static class UtilData
    {
        public static string GetVsaUrl() { return PlatformSettings.Get("VsaUrl", "http://127.0.0.1/"); }
    }

    public partial class UtilDataAware
    {
        public string GetVsaUrl() { return UtilData.GetVsaUrl(); }
    }

    [Pridavex.AppFoundation.Common.Logger]
    public enum BusLog { Hermes }

    /// <summary>The in-process bus: finds the addressed class among the loaded assemblies and runs it.</summary>
    public static class MessageBus
    {
        public static hermes Create(hermesHeader header, string data, string application, string plugin, string className)
        {
            return new hermes
            {
                HermesHeader = Copy(header),
                MTTransaction = new mTTransaction { Conduit = application, Plugin = plugin, Class = className, Request = new request { Data = data }, Response = new response() },
            };
        }

        private static hermesHeader Copy(hermesHeader header)
        {
            var serializer = new XmlSerializer(typeof(hermesHeader));
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, header ?? hermesHeader.FromSettings());
                using (var reader = new StringReader(writer.ToString()))
                    return (hermesHeader)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// The class a (namespace or assembly, class) address names: Plugin.Class, else the class of that name in that
        /// namespace or assembly (a message target first). The setting PluginAssemblies lists the plug-in assembly names
        /// the project's one assembly (ServiceDesk) stands for.
        /// </summary>
        public static Type FindTarget(string plugin, string className)
        {
            IEnumerable<Type> types = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(LoadableTypes);
            Type exact = types.FirstOrDefault(t => t.FullName == plugin + "." + className);
            if (exact != null)
                return exact;
            bool project = PlatformSettings.Get("PluginAssemblies", "").Split(',').Any(a => a.Trim() == plugin);
            return types.Where(t => t.Name == className && (t.Namespace == plugin || t.Assembly.GetName().Name == plugin
                                                            || (project && t.Assembly.GetName().Name == "ServiceDesk")))
                        .OrderBy(t => typeof(TransactionGenericBase).IsAssignableFrom(t) ? 0 : 1).FirstOrDefault();
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        /// <summary>Runs the addressed class and returns the message with the response it set; a missing target or a failure is an error on the response.</summary>
        public static hermes Send(hermes message)
        {
            if (message.MTTransaction.Response == null)
                message.MTTransaction.Response = new response();
            Type type = FindTarget(message.MTTransaction.Plugin, message.MTTransaction.Class);
            if (type == null || !typeof(TransactionGenericBase).IsAssignableFrom(type) || type.IsAbstract)
            {
                message.MTTransaction.Response.errors = new errors { SysError = new SysError { Message = string.Format("No message target {0}/{1}/{2}", message.MTTransaction.Conduit, message.MTTransaction.Plugin, message.MTTransaction.Class), Location = "Hermes" } };
                Console.Error.WriteLine("Hermes: " + message.MTTransaction.Response.errors.SysError.Message);
                return message;
            }
            try
            {
                // A plug-in made to be used by another one (only a caller constructor) is reached with no caller.
                bool callerOnly = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                                  && type.GetConstructor(new[] { typeof(TransactionPluginBase) }) != null;
                var target = (TransactionGenericBase)(callerOnly ? Activator.CreateInstance(type, new object[] { null }) : Activator.CreateInstance(type, true));
                target.hermes = message;
                if (target.Initialize() && target.Process())
                    target.OnProcessed();
                return target.hermes;
            }
            catch (Exception ex)
            {
                Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                Pridavex.AppFoundation.Common.SysLog.IfDebugThenLog(BusLog.Hermes, 0, type.FullName + " failed: " + inner);
                message.MTTransaction.Response.errors = new errors { SysError = new SysError { Message = inner.Message, Location = type.FullName } };
                return message;
            }
        }

        public static void SendOneWay(hermes message)
        {
            // The bus log (at debug level) tells a one-way message from a synchronous one: the stand-in runs both at once.
            Pridavex.AppFoundation.Common.SysLog.IfDebugThenLog(BusLog.Hermes, 0, string.Format("one-way {0}/{1}/{2}", message.MTTransaction.Conduit, message.MTTransaction.Plugin, message.MTTransaction.Class));
            hermes result = Send(message);
            if (result.MTTransaction.Response != null && result.MTTransaction.Response.errors != null && result.MTTransaction.Response.errors.SysError != null)
                Console.Error.WriteLine("Hermes one-way {0}.{1}: {2}", message.MTTransaction.Plugin, message.MTTransaction.Class, result.MTTransaction.Response.errors.SysError.Message);
        }
    }

    public static partial class Util
    {
        private static long lastKid;

        /// <summary>The text that stands for a null value in a message's XML data.</summary>
        public const string XmlNullValue = "!NULL!";

        /// <summary>A new unique numeric id, increasing: milliseconds since 2000 times 1000 plus a sequence.</summary>
        public static decimal GetKID()
        {
            long candidate = (long)(DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalMilliseconds * 1000;
            while (true)
            {
                long last = Interlocked.Read(ref lastKid);
                long next = Math.Max(candidate, last + 1);
                if (Interlocked.CompareExchange(ref lastKid, next, last) == last)
                    return next;
            }
        }

        public static string SerializeObject(object value)
        {
            var serializer = new XmlSerializer(value.GetType());
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static object DeSerializeObject(string xml, Type type)
        {
            var serializer = new XmlSerializer(type);
            using (var reader = new StringReader(xml))
                return serializer.Deserialize(reader);
        }
    }
}

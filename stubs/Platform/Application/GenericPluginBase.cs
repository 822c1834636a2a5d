// Stand-in for the platform's application plug-in base (Pridavex.Application.GenericPluginBase): a Hermes
// message target whose request is XML (Deserialize<T>, IsRequestType), whose answer is an object
// serialized as the response (SetResponseData, GetResponse), with the signed-in user's facts, its message
// map, and CreateTransaction: the plug-in gives the values (GetFieldValue) and sub-table rows
// (FillTemplateDataTable) a transaction template asks for (KTransactionTemplate), and the engine the
// template names runs the filled transaction on the platform connection.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using Hermes;
using Pridavex.AppFoundation.Common;
using Pridavex.Context;
using Pridavex.Model.Interaction;

namespace Pridavex.Application
{
    public enum TemplateAction
    {
        None = 0,
        Insert = 1, Create = 1,
        Update = 2,
        Delete = 3,
    }

    /// <summary>A row the plug-in gives for a template's sub-table, with what to do with it.</summary>
    public class TemplateDataRow : DataRow
    {
        protected internal TemplateDataRow(DataRowBuilder builder) : base(builder) { }

        public TemplateAction Action { get; set; }
    }

    public class TemplateDataTable : DataTable
    {
        public TemplateDataTable() { }

        public TemplateDataTable(string tableName) : base(tableName) { }

        public TemplateDataRow NewTemplateDataRow() { return (TemplateDataRow)NewRow(); }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new TemplateDataRow(builder); }

        protected override Type GetRowType() { return typeof(TemplateDataRow); }
    }

    public partial class GenericPluginBase : TransactionPluginBase
    {
        private readonly string messageFile;
        private MessageMap messages;

        public GenericPluginBase() { }

        public GenericPluginBase(string messageFile)
        {
            this.messageFile = messageFile;
        }

        /// <summary>A plug-in used by another one: it shares the caller's message and data manager.</summary>
        public GenericPluginBase(TransactionPluginBase caller) : this(caller, null) { }

        public GenericPluginBase(TransactionPluginBase caller, string messageFile)
        {
            this.messageFile = messageFile;
            if (caller != null)
            {
                hermes = caller.hermes;
                RoutingTable = caller.RoutingTable;
                ADODataManager = caller.ADODataManager;
            }
        }

        /// <summary>The request, as DeserializeRequest read it.</summary>
        public object Request { get; protected set; }

        private decimal? partitionId;

        /// <summary>The partition of the message, unless the plug-in was given another one.</summary>
        public decimal PartitionID
        {
            get { return partitionId ?? decimal.Parse(hermes.HermesHeader.PartitionId, CultureInfo.InvariantCulture); }
            set { partitionId = value; }
        }
        /// <summary>The session ("0" when there is none).</summary>
        public string SessionID { get { return string.IsNullOrEmpty(hermes.HermesHeader.AppSessionId) ? "0" : hermes.HermesHeader.AppSessionId; } }
        public int UserID { get { return hermes.HermesHeader.AdminID; } }
        public string UserName { get { return hermes.HermesHeader.UserName; } }
        public int CurrentRoleID { get { return hermes.HermesHeader.RoleID; } }
        public string CurrentRoleName { get { return hermes.HermesHeader.RoleName; } }
        public decimal CurrentScopeID { get { return hermes.HermesHeader.ScopeID; } }
        public string CurrentScopeName { get { return hermes.HermesHeader.ScopeName; } }

        /// <summary>Makes the message's header and data manager those of the platform code it reaches, then reads the request.</summary>
        public override bool Initialize()
        {
            KContextUtility.HermesHeader = hermes.HermesHeader;
            KContextUtility.DataManager = ADODataManager;
            Pridavex.Scripting.Context.HermesHeader = hermes.HermesHeader;
            Request = DeserializeRequest();
            return base.Initialize();
        }

        /// <summary>The request object; the request text unless the plug-in reads it otherwise.</summary>
        protected virtual object DeserializeRequest()
        {
            return MTTransaction.Request.Data;
        }

        protected T Deserialize<T>()
        {
            using (var reader = new StringReader(MTTransaction.Request.Data ?? ""))
                return (T)SerializationExtensions.GetXmlSerializer(typeof(T)).Deserialize(reader);
        }

        /// <summary>An object read from an XML file (its root element's name and namespace taken as given); a context
        /// screen is read as a view definition's (its Selector's grids and its Selection).</summary>
        public static T Deserialize<T>(string path)
        {
            var document = new XmlDocument();
            document.Load(path);
            if (typeof(T) == typeof(ViewContextScreen))
                return (T)(object)FormManager.ReadContextScreen(document.DocumentElement);
            var root = new XmlRootAttribute(document.DocumentElement.LocalName) { Namespace = document.DocumentElement.NamespaceURI };
            using (var reader = new XmlNodeReader(document.DocumentElement))
                return (T)new XmlSerializer(typeof(T), root).Deserialize(reader);
        }

        /// <summary>Whether the request's root element has that name.</summary>
        protected bool IsRequestType(string rootName)
        {
            try
            {
                using (var reader = XmlReader.Create(new StringReader(MTTransaction.Request.Data ?? ""), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }))
                    return reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == rootName;
            }
            catch (XmlException)
            {
                return false;
            }
        }

        /// <summary>The response object a plug-in gives after Process; set as the response data when not null.</summary>
        protected virtual object GetResponse() { return null; }

        protected internal override void OnProcessed()
        {
            object response = GetResponse();
            // A dialog's own response (ApplicationBase's) goes out as every dialog's does, with its record.
            if (response == null || response == InteractionDialogResponse)
                response = GetDialogResponse();
            if (response != null)
                SetResponseData(response);
        }

        /// <summary>Serializes the object as the response data.</summary>
        public void SetResponseData(object data)
        {
            MTTransaction.Response.Data = data == null ? null : Util.SerializeObject(data);
        }

        /// <summary>The message of that key from the plug-in's message map, formatted with the arguments.</summary>
        public string GetMessage(string key, params object[] args)
        {
            if (messages == null)
                messages = new MessageMap(messageFile ?? GetType().Name + "Messages.xml", hermes.HermesHeader.langId);
            string text = messages.GetMessage(key);
            return args == null || args.Length == 0 ? text : string.Format(text, args);
        }

        /// <summary>Logs a request and its response (the platform's request log) at debug level.</summary>
        protected void LogRequestResponse(object request, object response)
        {
            Log.SaveRequestResponse(request, response);
        }

        /// <summary>Writes the action to the admin log (dbo.adminLog) under the signed-in user's name.</summary>
        protected void LogAdminAction(string description)
        {
            ADODataManager.ClearParameterCache();
            ADODataManager.AddParameter("@name", SqlDbType.NVarChar, ParameterDirection.Input, 100, UserName);
            ADODataManager.AddParameter("@desc", SqlDbType.NVarChar, ParameterDirection.Input, 2000, description);
            ADODataManager.ExecuteNonQuery("INSERT INTO dbo.adminLog (adminName, description) VALUES (@name, @desc)", CommandType.Text);
            ADODataManager.ClearParameterCache();
        }

        /// <summary>The value of a data field (a property or field path of the data object); null when it is not given.</summary>
        public virtual object GetFieldValue(object data, string fieldName)
        {
            return ApplicationDataHelper.GetFieldValue(data, fieldName);
        }

        /// <summary>The rows of a template's sub-table; null when the plug-in has none.</summary>
        public virtual DataTable FillTemplateDataTable(object dataInstance, string templateName, TemplateAction action)
        {
            return FillTemplateDataTable(templateName, action);
        }

        protected virtual DataTable FillTemplateDataTable(string templateName, TemplateAction action)
        {
            return null;
        }

        public TransactionContextResponse CreateTransaction(string templateName)
        {
            return CreateTransaction(templateName, null, null);
        }

        public TransactionContextResponse CreateTransaction(string templateName, object data)
        {
            return CreateTransaction(templateName, data, null);
        }

        /// <summary>Fills the template with the data and runs it on the platform connection; returns the engine's response.</summary>
        public TransactionContextResponse CreateTransaction(string templateName, object data, string application)
        {
            KTransaction transaction = KTransactionTemplate.Load(templateName)
                .Fill(data, GetFieldValue, (instance, name, action) => FillTemplateDataTable(instance, name, action));
            KContextUtility.HermesHeader = hermes.HermesHeader;
            Pridavex.Scripting.Context.HermesHeader = hermes.HermesHeader;
            // The platform runs a transaction as a message of its own: on a data manager of its own, which starts
            // without the plug-in's parameters.
            var dataManager = new DataManager(hermes.HermesHeader.ConnString ?? PlatformSettings.ConnectionString);
            try
            {
                KContextUtility.DataManager = dataManager;
                return transaction.Run(TransactionHeader(), dataManager);
            }
            finally
            {
                dataManager.CloseConnection();
                KContextUtility.DataManager = ADODataManager;
            }
        }
    }

    /// <summary>Reading values of data objects and rows.</summary>
    public static partial class ApplicationDataHelper
    {
        /// <summary>
        /// The value of a property or field path ("A.B") of the object; null when a part is null, missing, or not given
        /// (its XSpecified member is false); a date given as DateTime.MinValue (its XSpecified member true) is a cleared
        /// date, !NULL!.
        /// </summary>
        public static object GetFieldValue(object data, string fieldName)
        {
            object current = data;
            foreach (string part in (fieldName ?? "").Split('.'))
            {
                if (current == null)
                    return null;
                Type type = current.GetType();
                const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
                MemberInfo specified = (MemberInfo)type.GetProperty(part + "Specified", flags) ?? type.GetField(part + "Specified", flags);
                if (specified != null && !(bool)Value(specified, current))
                    return null;
                MemberInfo member = (MemberInfo)type.GetProperty(part, flags) ?? type.GetField(part, flags);
                if (member == null)
                    return null;
                current = Value(member, current);
                if (specified != null && current is DateTime && (DateTime)current == DateTime.MinValue)
                    return Util.XmlNullValue;
            }
            return current;
        }

        private static object Value(MemberInfo member, object target)
        {
            var property = member as PropertyInfo;
            return property != null ? property.GetValue(target, null) : ((FieldInfo)member).GetValue(target);
        }

        public static string SafeParse(object value, string fallback) { return KContextUtility.SafeParse(value, fallback); }
        public static int SafeParse(object value, int fallback) { return KContextUtility.SafeParse(value, fallback); }
        public static decimal SafeParse(object value, decimal fallback) { return KContextUtility.SafeParse(value, fallback); }
        public static bool SafeParse(object value, bool fallback) { return KContextUtility.SafeParse(value, fallback); }
        public static DateTime SafeParse(object value, DateTime fallback) { return KContextUtility.SafeParse(value, fallback); }
    }

    /// <summary>The static helpers of the application plug-in base (the rest of it comes with the application plug-ins).</summary>
    public partial class ApplicationBase
    {
        /// <summary>A deep copy, through XML serialization.</summary>
        public static object Clone(object value)
        {
            if (value == null)
                return null;
            return Util.DeSerializeObject(Util.SerializeObject(value), value.GetType());
        }

        /// <summary>A name as it goes into a ref: without white space.</summary>
        public static string SanitizeName(string name)
        {
            return name == null ? null : new string(name.Where(c => !char.IsWhiteSpace(c)).ToArray());
        }

        /// <summary>The ref of a thing within another: "outer||inner".</summary>
        public static string CompoundRef(string outer, string inner)
        {
            return outer + "||" + inner;
        }
    }
}

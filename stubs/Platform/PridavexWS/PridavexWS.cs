// Stand-in for the platform's web service base (PridavexWS): the ASMX base class PridavexWSbase, which signs a
// request in by its session id (a dbo.appSession row, see Hermes.AppSession) and fills its header; the data
// access base PridavexDALbase; the request and response bases; and Util, which serializes the XML contracts
// and sends them over the message bus (Hermes.MessageBus) to the service desk's API.
using System;
using System.IO;
using System.Web.Services;
using System.Xml.Serialization;
using Hermes;
using Pridavex.AppFoundation.Common;

namespace PridavexWS
{
    [Logger]
    public enum WebServiceLogs { WebService }

    /// <summary>What every request carries: the caller's session id, and once signed in, its header and partition.</summary>
    [Serializable]
    public class RequestBase
    {
        protected internal decimal _SessionID;

        [XmlIgnore]
        public hermesHeader _Hheader;

        [XmlIgnore]
        public decimal _PartitionId;
    }

    /// <summary>What every response carries: the method, the transaction id and the error, if any.</summary>
    [Serializable]
    public class ResponseBase
    {
        [XmlIgnore]
        public string _Method;

        [XmlIgnore]
        public decimal _TransactionID;

        [XmlIgnore]
        public string _ErrorMessage;

        [XmlIgnore]
        public string _ErrorLocation;
    }

    /// <summary>Base of the platform's web services.</summary>
    public class PridavexWSbase : WebService
    {
        /// <summary>Signs the request in: its session id must name a session; the session's header and partition are set on it.</summary>
        protected void Initialize(object req)
        {
            var request = req as RequestBase;
            if (request == null)
                throw new ArgumentException("The request is missing.");
            hermesHeader header = AppSession.GetHeader(request._SessionID);
            if (header == null)
                throw new UnauthorizedAccessException(string.Format("Session '{0}' is not signed in.", request._SessionID));
            request._Hheader = header;
            request._PartitionId = decimal.Parse(header.PartitionId);
        }

        /// <summary>Ends a call: gives the response its transaction id and logs the outcome.</summary>
        protected void FinalizeMethod(object req, object res)
        {
            var request = req as RequestBase;
            var response = res as ResponseBase;
            if (response == null)
                return;
            response._TransactionID = Hermes.Util.GetKID();
            decimal partitionId = request == null ? 0 : request._PartitionId;
            if (string.IsNullOrEmpty(response._ErrorMessage))
                SysLog.IfDebugThenLogFormat(WebServiceLogs.WebService, partitionId, "{0} {1}: done", response._Method, response._TransactionID);
            else
                SysLog.IfWarnThenLogFormat(WebServiceLogs.WebService, partitionId, "{0} {1}: {2}", response._Method, response._TransactionID, response._ErrorMessage);
        }
    }

    /// <summary>Base of a web service's data access: a data manager on the platform database.</summary>
    public class PridavexDALbase
    {
        protected DataManager dm = new DataManager();
    }

    public static class Util
    {
        /// <summary>The object as XML, or null for null.</summary>
        public static string SerializeObject(object value)
        {
            return value == null ? null : Hermes.Util.SerializeObject(value);
        }

        /// <summary>The XML read back as an object of the example's type.</summary>
        public static object DeSerializeObject(string xml, object example)
        {
            return Hermes.Util.DeSerializeObject(xml, example.GetType());
        }

        /// <summary>Sends data to (app, namespace or assembly, class) under the serialized header, and waits for the
        /// response; the header comes back as the target left it.</summary>
        public static hermes SendMessage(string data, string application, string plugin, string className, ref string header)
        {
            var hermesHeader = (hermesHeader)Hermes.Util.DeSerializeObject(header, typeof(hermesHeader));
            hermes result = MessageBus.Send(MessageBus.Create(hermesHeader, data, application, plugin, className));
            header = Hermes.Util.SerializeObject(result.HermesHeader);
            return result;
        }

        /// <summary>The response data read as T (default when there is none); an error of the target is thrown.</summary>
        public static T GetResponseData<T>(hermes message)
        {
            response response = message.MTTransaction.Response;
            if (response == null)
                return default(T);
            if (response.errors != null && response.errors.SysError != null)
                throw new Exception(response.errors.SysError.Message);
            if (string.IsNullOrEmpty(response.Data))
                return default(T);
            return (T)Hermes.Util.DeSerializeObject(response.Data, typeof(T));
        }
    }
}

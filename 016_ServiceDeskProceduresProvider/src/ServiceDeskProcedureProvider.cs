/*
 * Relays browser requests for service desk procedures to a back end through HermesProvider and
 * returns its reply, as Ext.Direct remote methods. Each method URL-decodes its string argument and
 * deserializes it only to read WebWindowId. It then runs the presentation session check and
 * forwards the decoded JSON along with the shared conduit and plugin names and its own endpoint
 * name. The response data goes back URL-encoded, while a failed session check returns its error
 * text unencoded.
 */
using Ext.Direct;
using Pridavex.Web.Providers.Data;
using System;
using System.Web;
using System.Web.SessionState;
using Newtonsoft.Json;
using ServiceDesk.Procedures.Model;
using Pridavex.WebFoundation;

namespace ServiceDesk.Procedures.Provider
{
    /// <summary>
    /// Because the class implements IReadOnlySessionState, ASP.NET loads session state for these
    /// calls in read-only mode.
    /// </summary>
    [DirectAction]
    public class ServiceDeskProcedureProvider : BaseProvider, IReadOnlySessionState, IRequiresSessionState
    {
        /// <summary>
        /// Conduit name passed on every SubmitRequest call in this class, so changing it reroutes
        /// all six methods at once.
        /// </summary>
        string _Conduit = "MaintServDesk";
        /// <summary>
        /// Plugin name sent with every request alongside the conduit and the per-method endpoint
        /// string.
        /// </summary>
        string _Plugin = "ServiceDesk.Procedures.ManageProcedures";

        #region Calls for TPP Display Fields

        [DirectMethod]
        public string GetProcedureEditorInitializationData(string request)
        {
            // Decoding comes first because both the deserializer and the forwarded payload need
            // plain JSON. UrlDecode turns '+' into a space, so a client that sends unencoded JSON
            // containing "a+b" would have it arrive as "a b".
            request = HttpUtility.UrlDecode(request);

            // The typed object is used only for its WebWindowId and is never forwarded. If the
            // JSON is the literal null, the result is null and the next line throws.
            GetProcedureEditorInitializationDataRequest initializationRequest = JsonConvert.DeserializeObject<GetProcedureEditorInitializationDataRequest>(request);
            // This runs before any back-end call, so an invalid window id never reaches Hermes; a
            // null or empty return means the session is usable.
            string errorMsg = this.PersistCookiesAndEnsurePresentationSession(initializationRequest.WebWindowId);
            if (!String.IsNullOrEmpty(errorMsg))
            {
                // bad Presentation ID. 
                return errorMsg;
            }

            // The decoded string, not the deserialized object, is forwarded, so JSON members the
            // request model does not declare still reach the back end unchanged.
            Hermes.hermes response = HermesProvider.Instance.SubmitRequest(initializationRequest.WebWindowId,
                                                                           request,
                                                                           _Conduit,
                                                                           "GetProcedureInitializationDataEndpoint",
                                                                           _Plugin);

            // The success path returns URL-encoded data while the error path above returns raw
            // text, so the client must decode only successful replies.
            return HttpUtility.UrlEncode(response.MTTransaction.Response.Data);
        }

        [DirectMethod]
        public string GetProcedure(string request)
        {
            request = HttpUtility.UrlDecode(request);

            // Same decode, check and forward sequence as above, differing only in the model type
            // used to read WebWindowId and in the endpoint name.
            GetProcedureRequest procedureRequest = JsonConvert.DeserializeObject<GetProcedureRequest>(request);
            string errorMsg = this.PersistCookiesAndEnsurePresentationSession(procedureRequest.WebWindowId);
            if (!String.IsNullOrEmpty(errorMsg))
            {
                // bad Presentation ID. 
                return errorMsg;
            }

            Hermes.hermes response = HermesProvider.Instance.SubmitRequest(procedureRequest.WebWindowId,
                                                                           request,
                                                                           _Conduit,
                                                                           "GetProcedureEndpoint",
                                                                           _Plugin);

            return HttpUtility.UrlEncode(response.MTTransaction.Response.Data);
        }

        [DirectMethod]
        public string SaveProcedure(string request)
        {
            request = HttpUtility.UrlDecode(request);

            // With default Json.NET settings, unknown members are ignored and absent ones keep
            // their defaults, so this line rejects only malformed JSON, not a save body with the
            // wrong shape.
            SaveProcedureRequest procedureRequest = JsonConvert.DeserializeObject<SaveProcedureRequest>(request);
            string errorMsg = this.PersistCookiesAndEnsurePresentationSession(procedureRequest.WebWindowId);
            if (!String.IsNullOrEmpty(errorMsg))
            {
                // bad Presentation ID. 
                return errorMsg;
            }

            // Whatever the back end returns is passed through as-is; this method adds no check
            // that the save succeeded.
            Hermes.hermes response = HermesProvider.Instance.SubmitRequest(procedureRequest.WebWindowId,
                                                                           request,
                                                                           _Conduit,
                                                                           "SaveProcedureEndpoint",
                                                                           _Plugin);

            return HttpUtility.UrlEncode(response.MTTransaction.Response.Data);
        }

        [DirectMethod]
        public string GetProcedureList(string request)
        {
            request = HttpUtility.UrlDecode(request);

            // Only WebWindowId is read from the list request here; any other fields it carries
            // reach the back end only through the raw JSON forwarded below.
            GetProcedureListRequest procedureRequest = JsonConvert.DeserializeObject<GetProcedureListRequest>(request);
            string errorMsg = this.PersistCookiesAndEnsurePresentationSession(procedureRequest.WebWindowId);
            if (!String.IsNullOrEmpty(errorMsg))
            {
                // bad Presentation ID. 
                return errorMsg;
            }

            Hermes.hermes response = HermesProvider.Instance.SubmitRequest(procedureRequest.WebWindowId,
                                                                           request,
                                                                           _Conduit,
                                                                           "GetProcedureListEndpoint",
                                                                           _Plugin);

            return HttpUtility.UrlEncode(response.MTTransaction.Response.Data);
        }

        [DirectMethod]
        public string GetProcedureVariablesList(string request)
        {
            request = HttpUtility.UrlDecode(request);

            // A request that fails to deserialize throws here, before the session check, so no
            // session or cookie work happens for it.
            GetProcedureVariablesListRequest procedureRequest = JsonConvert.DeserializeObject<GetProcedureVariablesListRequest>(request);
            string errorMsg = this.PersistCookiesAndEnsurePresentationSession(procedureRequest.WebWindowId);
            if (!String.IsNullOrEmpty(errorMsg))
            {
                // bad Presentation ID. 
                return errorMsg;
            }

            Hermes.hermes response = HermesProvider.Instance.SubmitRequest(procedureRequest.WebWindowId,
                                                                           request,
                                                                           _Conduit,
                                                                           "GetProcedureVariablesListEndpoint",
                                                                           _Plugin);

            return HttpUtility.UrlEncode(response.MTTransaction.Response.Data);
        }

        #endregion

        // this is the name of the sencha remoting API set
        public override string ProviderName
        {
            // Client scripts look up the remoting API by this name, so it must match what the page
            // loads.
            get { return "Ext.app.ServiceDeskProcedureProvider_REMOTING_API"; }
        }

        // this is the namespace for the ext.Direct interface
        public override string Namespace
        {
            get { return String.Empty; }
        }
		
		
		#region "Calls for Dynamic Lists"
        /// <summary>
        /// Performs the Hermes request for retrieving the list
        /// </summary>
        /// <param name="request">The serialized version of a GetListByKeyRequest</param>
        /// <returns>The serialized list</returns>
        [DirectMethod]
        public string GetListByKey(string request)
        {
            request = HttpUtility.UrlDecode(request);

            // Follows the same sequence as the procedure calls, using the same conduit and plugin.
            GetListByKeyRequest getListReq = JsonConvert.DeserializeObject<GetListByKeyRequest>(request);
            string errorMsg = this.PersistCookiesAndEnsurePresentationSession(getListReq.WebWindowId);
            if (!String.IsNullOrEmpty(errorMsg))
            {
                // bad Presentation ID. 
                return errorMsg;
            }

            // The endpoint string is sent exactly as written; the back end must register this
            // exact spelling for the call to resolve.
            Hermes.hermes response = HermesProvider.Instance.SubmitRequest(getListReq.WebWindowId,
                                                                           request,
                                                                           _Conduit,
                                                                           "GetDyanmicListsEndpoint",
                                                                           _Plugin);

            // If the back end returns a null or missing transaction, this dereference throws
            // rather than returning an empty result.
            return HttpUtility.UrlEncode(response.MTTransaction.Response.Data);
        }
        #endregion
    }
}

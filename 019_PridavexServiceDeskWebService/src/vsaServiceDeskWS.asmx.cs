/*
 * Exposes service desk operations as ASMX SOAP methods built on the PridavexWSbase service base.
 * Most typed methods share one shape. They build an empty response, call Initialize with the
 * request, hand the request to the MessageSysCall field and take its response, copy any
 * exception's message and stack trace into the response, and call FinalizeMethod in a finally
 * block. QueueAddIncident and LocateQueuedAddIncident instead store and look up queued ticket
 * records through ProcessEmailDataProvider, and neither calls FinalizeMethod. The Primitive
 * methods take the same request as an XML string, strip a SOAP wrapper with stripXMLRequest when
 * one is present, deserialize it, call the matching typed method and return the response
 * serialized back to XML.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Services.Configuration;

using Pridavex.Model.ServiceDesk;
using Pridavex.AppFoundation.Common;

namespace Pridavex.ServiceDesk.WebService
{
    /// <summary>
    /// Summary description for vsaServiceDeskWS
    /// </summary>
    [WebService(Namespace = "vsaServiceDeskWS")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class vsaServiceDeskWS : PridavexWS.PridavexWSbase
    {

        /// <summary>
        /// The delegating methods hand their requests to this one object; QueueAddIncident and
        /// LocateQueuedAddIncident bypass it.
        /// </summary>
        MessageSysCall messageSys = new MessageSysCall();

        [WebMethod(Description = "Returns the ServiceDesks the Logged in User can access.")]
        public GetServiceDesksResponse GetServiceDesks(GetServiceDesksRequest req)
        {
            // Created before the try so the catch has an object to hold the error, even when
            // Initialize or the delegated call throws before a response is returned.
            GetServiceDesksResponse res = new GetServiceDesksResponse();

            try
            {
                // Inside the try, so a failure here is reported through ErrorMessage and
                // ErrorLocation instead of leaving the method.
                Initialize((object)req);

                res = messageSys.GetServiceDesks(req);
            }
            catch (Exception e)
            {
                // Errors go back inside the normal response object rather than as a SOAP fault:
                // the message in ErrorMessage and the stack trace in ErrorLocation.
                res.ErrorMessage = e.Message;
                res.ErrorLocation = e.StackTrace;
            }
            finally
            {
                // Runs on both paths. It receives either the delegated response or the pre-built
                // one carrying the error.
                FinalizeMethod(req, res);
            }

            return res;
        }

        [WebMethod(Description = "Returns the Service Desk Definition of the ServiceDeskID or ServiceDeskName submitted.")]
        public GetServiceDeskResponse GetServiceDesk(GetServiceDeskRequest req)
        {

            GetServiceDeskResponse res = new GetServiceDeskResponse();

            try
            {
                Initialize((object)req);

                // Replaces the pre-built response; the earlier instance survives only when this
                // call or Initialize throws.
                res = messageSys.GetServiceDesk(req);
            }
            catch (Exception e)
            {
                res.ErrorMessage = e.Message;
                res.ErrorLocation = e.StackTrace;
            }
            finally
            {
                FinalizeMethod(req, res);
            }

            return res;
        }

        [WebMethod(Description = "Gets a ServiceDesk Incident by submitted IncidentNumber or IncidentID.")]
        public GetIncidentResponse GetIncident(GetIncidentReq req)
        {
            // The request type here is GetIncidentReq rather than the ...Request naming of the
            // other methods, and stripXMLRequest renames to that same name.
            GetIncidentResponse res = new GetIncidentResponse();

            try
            {
                Initialize((object)req);

                res = messageSys.GetIncident(req);
            }
            catch (Exception e)
            {
                res.ErrorMessage = e.Message;
                res.ErrorLocation = e.StackTrace;
            }
            finally
            {
                FinalizeMethod(req, res);
            }

            return res;
        }

        [WebMethod(Description = "Gets a list of ServiceDesk Incidents.")]
        public GetIncidentListResponse GetIncidentList(GetIncidentListRequest req)
        {
            GetIncidentListResponse res = new GetIncidentListResponse();

            try
            {
                Initialize((object)req);

                res = messageSys.GetIncidentList(req);
            }
            catch (Exception e)
            {
                res.ErrorMessage = e.Message;
                res.ErrorLocation = e.StackTrace;
            }
            finally
            {
                FinalizeMethod(req, res);
            }

            return res;
        }

        [WebMethod(Description = "Gets a list of ServiceDesk Incidents.")]
        public GetIncidentList2Response GetIncidentList2(GetIncidentList2Request req)
        {
            // Uses its own request and response types, separate from GetIncidentList, although the
            // published description is identical.
            GetIncidentList2Response res = new GetIncidentList2Response();

            try
            {
                Initialize((object)req);

                res = messageSys.GetIncidentList2(req);
            }
            catch (Exception e)
            {
                res.ErrorMessage = e.Message;
                res.ErrorLocation = e.StackTrace;
            }
            finally
            {
                FinalizeMethod(req, res);
            }

            return res;
        }

        [WebMethod(Description = "Adds a ServiceDesk Incident.")]
        public AddIncidentResponse AddIncident(AddIncidentRequest req)
        {
            AddIncidentResponse res = new AddIncidentResponse();

            try
            {
                Initialize((object)req);

                // Delegated directly, unlike QueueAddIncident, which takes the same
                // AddIncidentRequest but only stores it as a queued record.
                res = messageSys.AddIncident(req);
            }
            catch (Exception e)
            {
                res.ErrorMessage = e.Message;
                res.ErrorLocation = e.StackTrace;
            }
            finally
            {
                FinalizeMethod(req, res);
            }

            return res;
        }

        [WebMethod(Description = "Locates a QueueAddIncident request status from the transactionID.")]
        public LocateQueuedAddIncidentResponse LocateQueuedAddIncident(LocateQueuedAddIncidentRequest req)
        {
            // Status comes back in the response fields: IncidentNumber on success, otherwise
            // ErrorMessage describing the state.
            LocateQueuedAddIncidentResponse res = new LocateQueuedAddIncidentResponse();
            try
            {
                Initialize((object)req);
                global::ServiceDesk.Common.Models.JALDETRO_TicketRequest requestModel = new global::ServiceDesk.Common.Models.JALDETRO_TicketRequest();
                requestModel.id = Hermes.Util.GetKID();
                requestModel.partitionId = Convert.ToDecimal(req._Hheader.PartitionId);
                requestModel.partnerUserId = req._Hheader.AdminID;
                requestModel.createdDate = DateTime.Now;

                // Serializes the request for the level-1 debug log; a null or empty serialization
                // is logged as "Request is null".
                String requestStr = PridavexWS.Util.SerializeObject(req);
                String logString = String.Format("LocateQueuedAddIncident {0}: {1}", req.GetType().ToString(), (string.IsNullOrEmpty(requestStr)) ? "Request is null" : requestStr);
                global::ServiceDesk.Common.CommonFunctions.LogDebug(1, logString);

                // Looks the record up by TransactionID together with the header's PartitionId. A
                // null result gives the "was not located" text in both ErrorMessage and
                // ErrorLocation.
                Pridavex.Model.Interaction.DataRecord locatedTicketRequest = global::ServiceDesk.Common.DataAccess.ProcessEmail.ProcessEmailDataProvider.LocateQueuedTicketRequest(req.TransactionID,req._Hheader.PartitionId);
                if (locatedTicketRequest != null)
                {
                    // Missing columns fall back to defaults: an empty reference, an FK of -1 and
                    // empty error text. A record without sdIncidentFK therefore reads as still
                    // queued.
                    string incidentRef = locatedTicketRequest.FindValue<string>("sdIncidentRef", String.Empty);
                    decimal sdIncidentFk = locatedTicketRequest.FindValue<Decimal>("sdIncidentFK", -1);
                    string errorMsg = locatedTicketRequest.FindValue<string>("errorMsg", "");
                    
                    // State comes from sdIncidentFK. A positive value with a reference is success,
                    // e.g. 42 returns the stored reference as IncidentNumber. Below 0 but above
                    // -100, e.g. -1, is queued. -100 or lower, e.g. -150, is failed. Zero, or a
                    // positive value with an empty reference, falls to the "being processed" text.
                    if (sdIncidentFk > 0 && !incidentRef.IsNullOrEmpty())
                          res.IncidentNumber = incidentRef;
                    else if (sdIncidentFk < 0)
                    {
                        if (sdIncidentFk > -100)
                        {
                            // ErrorMessage is set even for this non-failure queued state, and
                            // ErrorLocation carries the record's stored errorMsg.
                            res.ErrorMessage  = string.Format("TransactionID '{0}' has been queued, waiting on completion", req.TransactionID);
                            res.ErrorLocation = errorMsg;
                        }
                        else
                        {
                            // For failed records ErrorLocation holds the stored errorMsg instead
                            // of a stack trace.
                            res.ErrorMessage  = string.Format("TransactionID '{0}' has errored, please check errorLocation for more information", req.TransactionID);
                            res.ErrorLocation = errorMsg;
                        }

                    }
                    else 
                        res.ErrorLocation = res.ErrorMessage = string.Format("TransactionID '{0}' is being processed, please try again", req.TransactionID);
                }
                else
                    res.ErrorLocation = res.ErrorMessage = string.Format("TransactionID '{0}' was not located", req.TransactionID);
            }
            catch (Exception e)
            {
                // Exceptions, including a null _Hheader or a failing lookup, become error text in
                // the response.
                res.ErrorMessage = e.Message;
                res.ErrorLocation = e.StackTrace;
            }
                return res;
        }

        [WebMethod(Description = "Queues an AddIncident request")]
        public QueueAddIncidentResponse QueueAddIncident(AddIncidentRequest req)
        {
            // Stores the request as a queued ticket record instead of calling
            // messageSys.AddIncident; the response carries only the record's ID as the transaction
            // ID.
            QueueAddIncidentResponse res = new QueueAddIncidentResponse();

            try
            {
                Initialize((object)req);
                global::ServiceDesk.Common.Models.JALDETRO_TicketRequest requestModel = new global::ServiceDesk.Common.Models.JALDETRO_TicketRequest();
                // This generated ID is what the method returns as _TransactionID.
                requestModel.id = Hermes.Util.GetKID();
                requestModel.partitionId = Convert.ToDecimal(req._Hheader.PartitionId);
                requestModel.partnerUserId = req._Hheader.AdminID;
                requestModel.createdDate = DateTime.Now;
                // A request without AddSDIncident throws a NullReferenceException here, which the
                // catch returns as the error.
                requestModel.serviceDeskName = req.AddSDIncident.ServiceDeskName;
                // Only the incident payload is serialized, not the whole request, and the same
                // text is both logged and stored.
                String requestStr = PridavexWS.Util.SerializeObject(req.AddSDIncident);
                String logString = String.Format("QueueAddIncident {0}: {1}", req.GetType().ToString(), (string.IsNullOrEmpty(requestStr)) ? "Request is null" : requestStr);
                global::ServiceDesk.Common.CommonFunctions.LogDebug(1, logString);
                // Runs after logging, so the log holds the unaltered text. Any "<script" or
                // "&lt;script" prefix, opening or closing, in any letter case, has "script" turned
                // into "p". For example, "<Script>" becomes "<p>", "&lt;/SCRIPT&gt;" becomes
                // "&lt;/p&gt;", and "<scripting" becomes "<ping".
                requestStr = System.Text.RegularExpressions.Regex.Replace(requestStr, "(&lt;|<)(/?)script", "${1}${2}p", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                requestModel.xmlCommand = requestStr;
                requestModel.subject = req.AddSDIncident.Summary;
                requestModel.submitterName = req.AddSDIncident.Submitter;
                requestModel.submitterEmailAddr = req.AddSDIncident.SubmitterEmail;
                // Each optional value is copied only when its ...Specified flag, which XML
                // deserialization sets when the element was present, is true; otherwise the model
                // field keeps its default.
                if (req.AddSDIncident.SourceTypeSpecified)
                    requestModel.sourceType = req.AddSDIncident.SourceType.ToString();
                if (req.AddSDIncident.MachineGroupGuidSpecified)
                    requestModel.assocMachineGroupID = req.AddSDIncident.MachineGroupGuid.ToString();

                if (req.AddSDIncident.MachineGuidSpecified)
                    requestModel.assocMachineId = req.AddSDIncident.MachineGuid.ToString();


                // If storing throws, the next line is skipped, so the response carries an error
                // and no transaction ID.
                global::ServiceDesk.Common.DataAccess.ProcessEmail.ProcessEmailDataProvider.AddQueuedTicketRequest(requestModel);

                res._TransactionID = requestModel.id;
            }
            catch (Exception e)
            {
                res.ErrorMessage = e.Message;
                res.ErrorLocation = e.StackTrace;
            }
            return res;
        }

        [WebMethod(Description = "Updates a ServiceDesk Incident.")]
        public UpdateIncidentResponse UpdateIncident(UpdateIncidentRequest req)
        {
            UpdateIncidentResponse res = new UpdateIncidentResponse();

            try
            {
                Initialize((object)req);

                res = messageSys.UpdateIncident(req);
            }
            catch (Exception e)
            {
                res.ErrorMessage = e.Message;
                res.ErrorLocation = e.StackTrace;
            }
            finally
            {
                FinalizeMethod(req, res);
            }

            return res;
        }

        [WebMethod(Description = "Adds a ServiceDesk to a Scope.")]
        public AddServDeskToScopeResponse AddServDeskToScope(AddServDeskToScopeRequest req)
        {
            AddServDeskToScopeResponse res = new AddServDeskToScopeResponse();

            try
            {
                Initialize((object)req);

                res = messageSys.AddServDeskToScope(req);
            }
            catch (Exception e)
            {
                res.ErrorMessage = e.Message;
                res.ErrorLocation = e.StackTrace;
            }
            finally
            {
                FinalizeMethod(req, res);
            }

            return res;
        }

        /// <summary>
        /// Turns a full SOAP request string into the bare request XML that DeSerializeObject is
        /// given. It removes the XML declaration, the envelope and body tags, the service's default
        /// namespace and the &lt;req&gt; wrapper. It then renames the operation element to the
        /// request type name, for example GetIncident to GetIncidentReq. The else-if chain tests
        /// exact closing tags, so "&lt;/GetIncident&gt;" does not match a GetIncidentList request,
        /// and at most one rename is applied.
        /// </summary>
        public static string stripXMLRequest(string text)
        {
            // Only this exact declaration text, with double quotes, is targeted; other forms stay
            // in the string.
            global::ServiceDesk.Common.CommonFunctions.ReplaceString(ref text, @"<?xml version=""1.0"" encoding=""utf-8""?>", "");
            // The opening envelope tag carries namespace attributes, so it is cut by position
            // rather than by fixed text: from its start up to and including the first '>' after
            // it.
            int x = text.IndexOf("<soap:Envelope");
            if (x > -1)
            {
                // The length is the '>' index + 1 - x. For example, a tag starting at 0 whose '>'
                // sits at 120 removes 121 characters. The repeated IndexOf here yields the same x.
                text = text.Remove(text.IndexOf("<soap:Envelope"), text.IndexOf(">", x) + 1 - x);


            }
            global::ServiceDesk.Common.CommonFunctions.ReplaceString(ref text, "<soap:Body>", "");
            global::ServiceDesk.Common.CommonFunctions.ReplaceString(ref text, "</soap:Body>", "");
            global::ServiceDesk.Common.CommonFunctions.ReplaceString(ref text, "</soap:Envelope>", "");
            // Removed as literal text, so it matches only with the leading space and double quotes
            // exactly as written.
            global::ServiceDesk.Common.CommonFunctions.ReplaceString(ref text, " xmlns=\"vsaServiceDeskWS\"", "");
            // The <req> element matches the typed methods' parameter name; removing it leaves the
            // request fields directly under the operation element.
            global::ServiceDesk.Common.CommonFunctions.ReplaceString(ref text, "<req>", "");
            global::ServiceDesk.Common.CommonFunctions.ReplaceString(ref text, "</req>", "");
            //fix the names
            if (text.Contains("</GetServiceDesk>"))
                global::ServiceDesk.Common.CommonFunctions.ReplaceString(ref text, "GetServiceDesk", "GetServiceDeskRequest");
            else if (text.Contains("</GetServiceDesks>"))
                global::ServiceDesk.Common.CommonFunctions.ReplaceString(ref text, "GetServiceDesks", "GetServiceDesksRequest");
            else if (text.Contains("</GetIncidentList2>"))
                global::ServiceDesk.Common.CommonFunctions.ReplaceString(ref text, "GetIncidentList2", "GetIncidentList2Request");
            else if (text.Contains("</GetIncidentList>"))
                global::ServiceDesk.Common.CommonFunctions.ReplaceString(ref text, "GetIncidentList", "GetIncidentListRequest");
            else if (text.Contains("</AddIncident>"))
                global::ServiceDesk.Common.CommonFunctions.ReplaceString(ref text, "AddIncident", "AddIncidentRequest");
            else if (text.Contains("</GetIncident>"))
                global::ServiceDesk.Common.CommonFunctions.ReplaceString(ref text, "GetIncident", "GetIncidentReq");
            else if (text.Contains("</UpdateIncident>"))
                global::ServiceDesk.Common.CommonFunctions.ReplaceString(ref text, "UpdateIncident", "UpdateIncidentRequest");
            else if (text.Contains("</AddServDeskToScope>"))
                global::ServiceDesk.Common.CommonFunctions.ReplaceString(ref text, "AddServDeskToScope", "AddServDeskToScopeRequest");

            return text;
        }


        [WebMethod(Description = "Primitive Datatype version of GetServiceDesk using the same xml contract in string form.")]
        public string PrimitiveGetServiceDesk(string XmlRequest)
        {
            // Stripping is triggered only by a "<req>" tag, so either a full SOAP message or bare
            // request XML is accepted; bare XML passes through unchanged.
            if (XmlRequest.Contains("<req>"))
            {
                XmlRequest = stripXMLRequest(XmlRequest);
            }

            // Deserialize the string request into an object into myobj
            GetServiceDeskRequest myobj = (GetServiceDeskRequest)PridavexWS.Util.DeSerializeObject(XmlRequest, new GetServiceDeskRequest());

            // The steps before this call sit outside any try. A null XmlRequest throws at
            // Contains, and anything the stripping or deserialization throws leaves the method
            // instead of becoming ErrorMessage.
            GetServiceDeskResponse res = this.GetServiceDesk(myobj);

            // Serialize the result so we can write it back out again.
            string text = PridavexWS.Util.SerializeObject(res);
            // The typed response serialized to XML, giving the typed method's contract in string
            // form.
            return text;
        }

        [WebMethod(Description = "Primitive Datatype version of GetServiceDesks using the same xml contract in string form.")]
        public string PrimitiveGetServiceDesks(string XmlRequest)
        {
            if (XmlRequest.Contains("<req>"))
            {
                XmlRequest = stripXMLRequest(XmlRequest);
            }

            // Deserialize the string request into an object into myobj
            GetServiceDesksRequest myobj = (GetServiceDesksRequest)PridavexWS.Util.DeSerializeObject(XmlRequest, new GetServiceDesksRequest());
            // GetServiceDesks has its own rename branch; "</GetServiceDesk>" cannot match this
            // request because the closing tag differs by the trailing s.
            GetServiceDesksResponse res = this.GetServiceDesks(myobj);
            
            // Serialize the result so we can write it back out again.
            string text = PridavexWS.Util.SerializeObject(res);
            return text;
        }

        [WebMethod(Description = "Primitive Datatype version of GetIncident using the same xml contract in string form.")]
        public string PrimitiveGetIncident(string XmlRequest)
        {
            if (XmlRequest.Contains("<req>"))
            {
                XmlRequest = stripXMLRequest(XmlRequest);
            }

            // Deserialize the string request into an object into myobj
            GetIncidentReq myobj = (GetIncidentReq)PridavexWS.Util.DeSerializeObject(XmlRequest, new GetIncidentReq());
            // By the time this returns, FinalizeMethod has already run inside GetIncident's
            // finally, and any error sits in res before serialization.
            GetIncidentResponse res = this.GetIncident(myobj);
      
            // Serialize the result so we can write it back out again.
            string text = PridavexWS.Util.SerializeObject(res);
            return text;
        }

        [WebMethod(Description = "Primitive Datatype version of GetIncidentList using the same xml contract in string form.")]
        public string PrimitiveGetIncidentList(string XmlRequest)
        {
            if (XmlRequest.Contains("<req>"))
            {
                XmlRequest = stripXMLRequest(XmlRequest);
            }

            // Deserialize the string request into an object into myobj
            GetIncidentListRequest myobj = (GetIncidentListRequest)PridavexWS.Util.DeSerializeObject(XmlRequest, new GetIncidentListRequest());
            // The GetIncidentList branch of the rename chain applies here; a GetIncidentList2
            // request has its own earlier branch.
            GetIncidentListResponse res = this.GetIncidentList(myobj);

            // Serialize the result so we can write it back out again.
            string text = PridavexWS.Util.SerializeObject(res);
            return text;
        }

        [WebMethod(Description = "Primitive Datatype version of UpdateIncident using the same xml contract in string form.")]
        public string PrimitiveUpdateIncident(string XmlRequest)
        {
            if (XmlRequest.Contains("<req>"))
            {
                XmlRequest = stripXMLRequest(XmlRequest);
            }

            // Deserialize the string request into an object into myobj
            UpdateIncidentRequest myobj = (UpdateIncidentRequest)PridavexWS.Util.DeSerializeObject(XmlRequest, new UpdateIncidentRequest());
            // UpdateIncident errors arrive the same way, as fields on the serialized response.
            UpdateIncidentResponse res = this.UpdateIncident(myobj);

            // Serialize the result so we can write it back out again.
            string text = PridavexWS.Util.SerializeObject(res);
            return text;
        }

        [WebMethod(Description = "Primitive Datatype version of AddIncident using the same xml contract in string form.")]
        public string PrimitiveAddIncident(string XmlRequest)
        {
            if (XmlRequest.Contains("<req>"))
            {
                XmlRequest = stripXMLRequest(XmlRequest);
            }

            // Deserialize the string request into an object into myobj
            AddIncidentRequest myobj = (AddIncidentRequest)PridavexWS.Util.DeSerializeObject(XmlRequest, new AddIncidentRequest());
            // Goes through AddIncident's direct path, not the queued path.
            AddIncidentResponse res = this.AddIncident(myobj);

            // Serialize the result so we can write it back out again.
            string text = PridavexWS.Util.SerializeObject(res);
            return text;
        }

        [WebMethod(Description = "Primitive Datatype version of AddServDeskToScope using the same xml contract in string form.")]
        public string PrimitiveAddServDeskToScope(string XmlRequest)
        {
            if (XmlRequest.Contains("<req>"))
            {
                XmlRequest = stripXMLRequest(XmlRequest);
            }

            // Deserialize the string request into an object into myobj
            AddServDeskToScopeRequest myobj = (AddServDeskToScopeRequest)PridavexWS.Util.DeSerializeObject(XmlRequest, new AddServDeskToScopeRequest());
            // AddServDeskToScope is the last name in stripXMLRequest's rename chain; an operation
            // the chain does not list keeps its element name.
            AddServDeskToScopeResponse res = this.AddServDeskToScope(myobj);

            // Serialize the result so we can write it back out again.
            string text = PridavexWS.Util.SerializeObject(res);
            return text;
        }
        
    }
}

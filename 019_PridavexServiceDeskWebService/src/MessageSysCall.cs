/*
 * Serves the service desk web service operations by turning each typed request into a call on the
 * ServiceDeskApi bus or on a stored procedure, then wrapping the result in a typed response. Most
 * methods follow one path: serialize the request payload, log it at debug level, serialize the
 * caller's header, send the JSON to the Pridavex.ServiceDesk.Core handler named for the operation,
 * then deserialize the reply into the response field and log that as well. GetServiceDesks and
 * AddServDeskToScope skip the bus and run stored procedures instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using PridavexWS;

namespace Pridavex.ServiceDesk.WebService
{
	/// <summary>
	/// Every logged line has the form 'MessageSysCall &lt;type name&gt;: &lt;json&gt;', with
	/// 'Request is null' or 'Response is null' in place of the JSON when serialization gives an
	/// empty string, so a request and its reply can be paired in the log by their type names.
	/// </summary>
	public class MessageSysCall : PridavexWS.PridavexDALbase
	{
		#region "GetIncidentList" Methods

		/// <summary>
		/// Sends the filter to the rGetIncidents handler and reads the reply as an IncidentList.
		/// ServiceDeskName is the only field checked before sending; if it is null or empty, a
		/// plain Exception is thrown before anything is logged or sent.
		/// </summary>
		public GetIncidentListResponse GetIncidentList(GetIncidentListRequest req)
		{
			GetIncidentListResponse response = new GetIncidentListResponse();

			if (string.IsNullOrEmpty(req.IncidentListRequest.ServiceDeskName))
				throw new Exception("GetIncidentRequest requires the ServiceDeskName to be sent.");

			var reqJson =Util.SerializeObject(req.IncidentListRequest);
			var logResult = string.Format("MessageSysCall {0}: {1}", req.GetType(),
			    string.IsNullOrEmpty(reqJson) ? "Request is null" : reqJson);
			global::ServiceDesk.Common.CommonFunctions.LogDebug(1, logResult);

			// The caller's header travels beside the payload as its own JSON string, passed by
			// reference, so SendMessage may hand back a changed value in the same variable.
			var header = Util.SerializeObject(req._Hheader);
			var msg = Util.SendMessage(reqJson, "ServiceDeskApi",
				"Pridavex.ServiceDesk.Core", "rGetIncidents", ref header);

			response.IncidentList = Util.GetResponseData<Pridavex.Model.ServiceDesk.IncidentList>(msg);

			var jsonRes = Util.SerializeObject(response.IncidentList);
			logResult = string.Format("MessageSysCall {0}: {1}", response.GetType(),
				string.IsNullOrEmpty(jsonRes) ? "Response is null" : jsonRes);
			global::ServiceDesk.Common.CommonFunctions.LogDebug(1, logResult);

			return response;
		}

		#endregion // End "GetIncidentList" Methods

		#region "GetIncidentList2" Methods

		/// <summary>
		/// Makes the same bus call as GetIncidentList, to the same rGetIncidents handler, but sends
		/// the IncidentListFilter2 payload and reads the reply as IncidentList2; it does not
		/// require ServiceDeskName.
		/// </summary>
		public GetIncidentList2Response GetIncidentList2(GetIncidentList2Request req)
		{
			GetIncidentList2Response response = new GetIncidentList2Response();

			var reqJson = Util.SerializeObject(req.IncidentListRequest);
			var logResult = string.Format("MessageSysCall {0}: {1}", req.GetType(),
				string.IsNullOrEmpty(reqJson) ? "Request is null" : reqJson);
			global::ServiceDesk.Common.CommonFunctions.LogDebug(1, logResult);

			var header = Util.SerializeObject(req._Hheader);
			var msg = Util.SendMessage(reqJson, "ServiceDeskApi",
				"Pridavex.ServiceDesk.Core", "rGetIncidents", ref header);

			response.IncidentList = Util.GetResponseData<Pridavex.Model.ServiceDesk.IncidentList2>(msg);

			var jsonRes = Util.SerializeObject(response.IncidentList);
			logResult = string.Format("MessageSysCall {0}: {1}", response.GetType(),
				string.IsNullOrEmpty(jsonRes) ? "Response is null" : jsonRes);
			global::ServiceDesk.Common.CommonFunctions.LogDebug(1, logResult);

			return response;
		}
		#endregion // End "GetIncidentList2" Methods


		#region "GetIncident" Methods
		/// <summary>
		/// Fetches one incident from rGetIncident and, before returning it, removes hidden notes
		/// when the desk's access rights do not allow viewing them.
		/// </summary>
		public GetIncidentResponse GetIncident(GetIncidentReq req)
		{
			GetIncidentResponse response = new GetIncidentResponse();

			var reqJson = Util.SerializeObject(req.IncidentRequest);
			var logResult = string.Format("MessageSysCall {0}: {1}", req.GetType(),
				string.IsNullOrEmpty(reqJson) ? "Request is null" : reqJson);
			global::ServiceDesk.Common.CommonFunctions.LogDebug(1, logResult);

			var header = Util.SerializeObject(req._Hheader);
			var msg = Util.SendMessage(reqJson, "ServiceDeskApi",
				"Pridavex.ServiceDesk.Core", "rGetIncident", ref header);

			response.IncidentResponse = Util.GetResponseData<Pridavex.Model.ServiceDesk.Incident>(msg);

			// Only the first AccessRights entry decides. If the incident, its notes, its desk
			// definition or its rights are missing, or the rights list is empty, the notes are
			// returned untouched. Example: notes [A hidden, B visible, C hidden] with
			// ViewHiddenNotes false become [B].
			if (response.IncidentResponse != null && response.IncidentResponse.Notes != null
				&& response.IncidentResponse.ServiceDeskDefinition != null
				&& response.IncidentResponse.ServiceDeskDefinition.AccessRights != null
				&& response.IncidentResponse.ServiceDeskDefinition.AccessRights.Count() > 0
				&& !response.IncidentResponse.ServiceDeskDefinition.AccessRights[0].ViewHiddenNotes)
			{
				List<Pridavex.Model.ServiceDesk.Note> noteList = response.IncidentResponse.Notes.ToList<Pridavex.Model.ServiceDesk.Note>().FindAll(xxx => { return xxx.Hidden == false; });
				response.IncidentResponse.Notes = noteList.ToArray();
			}

			// The reply is logged after filtering, so notes removed above do not appear in the
			// debug log.
			var jsonRes = Util.SerializeObject(response.IncidentResponse);
			logResult = string.Format("MessageSysCall {0}: {1}", response.GetType(),
				string.IsNullOrEmpty(jsonRes) ? "Response is null" : jsonRes);
			global::ServiceDesk.Common.CommonFunctions.LogDebug(1, logResult);

			return response;
		}
		#endregion // End "GetIncident" Methods


		#region "GetServiceDesks" Methods

		/// <summary>
		/// Reads the desks for a session straight from the database through dbo.wsGetServiceDesks
		/// rather than the bus, and logs the whole request object rather than a nested payload.
		/// </summary>
		public GetServiceDesksResponse GetServiceDesks(GetServiceDesksRequest req)
		{
			GetServiceDesksResponse response = new GetServiceDesksResponse();

			var reqJson = Util.SerializeObject(req);
			var logResult = string.Format("MessageSysCall {0}: {1}", req.GetType(),
				string.IsNullOrEmpty(reqJson) ? "Request is null" : reqJson);
			global::ServiceDesk.Common.CommonFunctions.LogDebug(1, logResult);

			// SessionId is typed decimal with precision 26 and scale 0.
			dm.AddParameter("SessionId",SqlDbType.Decimal,ParameterDirection.Input,26,0,req.SessionID);
			List<ServiceDesk> lsServDesk = new List<ServiceDesk>();
			using (SqlDataReader reader = dm.ExecuteDataReader("dbo.wsGetServiceDesks",CommandType.StoredProcedure))
			{
				while(reader.Read())
				{
					ServiceDesk servDesk = new ServiceDesk();
					// Only the exact text 'Y' marks the default desk; 'y', 'N', NULL and any other
					// value give false. ID and REF are cast directly, so each row needs a non-null
					// decimal ID and a non-null string REF.
					servDesk.IsDefault = reader["org_serv_desk_default"].ToString()=="Y";
					servDesk.ServiceDeskID = (decimal)reader["ID"];
					servDesk.ServiceDeskName = (string)reader["REF"];
					lsServDesk.Add(servDesk);
				}
				reader.Close();
			}
			// When the procedure returns no rows, the result is an empty array, not null.
			response.ServiceDesks = lsServDesk.ToArray();
			
			var jsonRes = Util.SerializeObject(response.ServiceDesks);
			logResult = string.Format("MessageSysCall {0}: {1}", response.GetType(),
				string.IsNullOrEmpty(jsonRes) ? "Response is null" : jsonRes);
			global::ServiceDesk.Common.CommonFunctions.LogDebug(1, logResult);

			return response;
		}

		/// <summary>
		/// Fetches one desk's definition from rGetServiceDeskDefinition; the deserialized reply
		/// replaces the empty definition that the response constructor created.
		/// </summary>
		public
			GetServiceDeskResponse GetServiceDesk(GetServiceDeskRequest req)
		{
			GetServiceDeskResponse response = new GetServiceDeskResponse();

			var reqJson = Util.SerializeObject(req.ServiceDeskDefinitionRequest);
			var logResult = string.Format("MessageSysCall {0}: {1}", req.GetType(),
				string.IsNullOrEmpty(reqJson) ? "Request is null" : reqJson);
			global::ServiceDesk.Common.CommonFunctions.LogDebug(1, logResult);

			var header = Util.SerializeObject(req._Hheader);
			var msg = Util.SendMessage(reqJson, "ServiceDeskApi",
				"Pridavex.ServiceDesk.Core", "rGetServiceDeskDefinition", ref header);

			response.ServiceDeskDefinitionResponse = Util.GetResponseData<Pridavex.Model.ServiceDesk.ServiceDeskDefinition>(msg);
			var jsonRes = Util.SerializeObject(response.ServiceDeskDefinitionResponse);
			logResult = string.Format("MessageSysCall {0}: {1}", response.GetType(),
				string.IsNullOrEmpty(jsonRes) ? "Response is null" : jsonRes);
			global::ServiceDesk.Common.CommonFunctions.LogDebug(1, logResult);

			return response;
		}
		#endregion // End "GetServiceDesks" Methods

		#region "AddIncident" Methods

		/// <summary>
		/// Creates an incident through rCreateIncident and returns the bus reply as a
		/// CreateIncidentResponse.
		/// </summary>
		public AddIncidentResponse AddIncident(AddIncidentRequest req)
		{
			AddIncidentResponse response = new AddIncidentResponse();

			string dataJson = Util.SerializeObject(req.AddSDIncident);
			string logResult = string.Format("MessageSysCall {0}: {1}", req.GetType(),
				string.IsNullOrEmpty(dataJson) ? "Request is null" : dataJson);
			global::ServiceDesk.Common.CommonFunctions.LogDebug(1, logResult);

			// The request is logged before this rewrite, so the debug log holds the text as
			// received and the bus gets the rewritten form. The match ignores case and covers both
			// the encoded "&lt;script" form and the raw "<script" form.
			dataJson = Regex.Replace(dataJson, "(&lt;|<)(/?)script", "${1}${2}p", RegexOptions.IgnoreCase);

			var header = Util.SerializeObject(req._Hheader);
			var msg = Util.SendMessage(dataJson, "ServiceDeskApi",
				"Pridavex.ServiceDesk.Core", "rCreateIncident", ref header);

			response.AddSDIncidentResponse = Util.GetResponseData<Pridavex.Model.ServiceDesk.CreateIncidentResponse>(msg);

			string jsonRes = Util.SerializeObject(response.AddSDIncidentResponse);
			logResult = string.Format("MessageSysCall {0}: {1}", response.GetType(),
				string.IsNullOrEmpty(jsonRes) ? "Response is null" : jsonRes);
			global::ServiceDesk.Common.CommonFunctions.LogDebug(1, logResult);

			return response;
		}


		#endregion // End "AddIncident" Methods

		#region "UpdateIncident" Methods

		/// <summary>
		/// Sends the incident changes to rUpdateIncident. The reply from SendMessage is not kept,
		/// so the returned response carries only what its constructor sets, which is Method
		/// 'UpdateIncident'.
		/// </summary>
		public UpdateIncidentResponse UpdateIncident(UpdateIncidentRequest req)
		{
			UpdateIncidentResponse res = new UpdateIncidentResponse();

			string dataJson = Util.SerializeObject(req.UpdateSDIncident);
			string logResult = string.Format("MessageSysCall {0}: {1}", req.GetType(),
				string.IsNullOrEmpty(dataJson) ? "Request is null" : dataJson);
			global::ServiceDesk.Common.CommonFunctions.LogDebug(1, logResult);

            // Same rewrite as AddIncident: the logged text is the raw request, the sent text has
            // script tags, encoded or raw and in any case, turned into paragraph tags.
            dataJson = Regex.Replace(dataJson, "(&lt;|<)(/?)script", "${1}${2}p", RegexOptions.IgnoreCase);

			var header = Util.SerializeObject(req._Hheader);
			Util.SendMessage(dataJson, "ServiceDeskApi",
				"Pridavex.ServiceDesk.Core", "rUpdateIncident",ref header);

			// Response logging is wrapped, so a failure while serializing or logging is recorded
			// as a warning and the method still returns normally; the update message has already
			// been sent by then.
			try
			{
				string jsonRes = Util.SerializeObject(res);
				logResult = string.Format("MessageSysCall {0}: {1}", res.GetType(),
					string.IsNullOrEmpty(jsonRes) ? "Response is null" : jsonRes);
				global::ServiceDesk.Common.CommonFunctions.LogDebug(1, logResult);
			}
			catch (Exception)
			{
				global::ServiceDesk.Common.CommonFunctions.LogWarn(1, "Could not log debug UpdateIncident");
			}

			return res;
		}

        /// <summary>
        /// Links a desk to a scope by name through dbo.sp_AddServDeskToScope, with no bus call and
        /// no response logging; the returned response holds only Method 'AddServDeskToScope'.
        /// </summary>
        public AddServDeskToScopeResponse AddServDeskToScope(AddServDeskToScopeRequest req)
        {
            var response = new AddServDeskToScopeResponse();
            var jsonReq = Util.SerializeObject(req);
            var logResult = string.Format("MessageSysCall {0}: {1}", req.GetType(),
                string.IsNullOrEmpty(jsonReq) ? "Request is null" : jsonReq);
            global::ServiceDesk.Common.CommonFunctions.LogDebug(1, logResult);

            // The partition ID comes from the request's _PartitionId as a decimal of precision 26
            // and scale 0. Both names are varchar of size 100, and a name the caller did not set
            // arrives as the empty string because of the request's field initializers.
            dm.AddParameter("PARTITIONID", SqlDbType.Decimal, ParameterDirection.Input, 26, 0, req._PartitionId);
            dm.AddParameter("@servDeskName", SqlDbType.VarChar, ParameterDirection.Input, 100, req.servDeskName);
            dm.AddParameter("@scopeName", SqlDbType.VarChar, ParameterDirection.Input, 100, req.scopeName);
            // The call's return value is not kept, so nothing the procedure reports reaches the
            // response.
            dm.ExecuteNonQuery("dbo.sp_AddServDeskToScope",CommandType.StoredProcedure);

            return response;
        }


		#endregion // End "UpdateIncident" Methods
	}
}

/*
 * Defines the serializable request and response types that MessageSysCall takes and returns,
 * mostly in pairs per operation. Each request exposes SessionID over the _SessionID field of
 * RequestBase and adds the operation's payload as a public field. Each response exposes Method,
 * TransactionID, ErrorMessage and ErrorLocation over ResponseBase fields and sets Method to the
 * operation name in its constructor, so a serialized response names the call that produced it.
 * ServiceDesk is a plain row type that GetServiceDesks fills from database columns.
 */
using System;
using System.Web.Services;
using Hermes;
using Pridavex.Model.ServiceDesk;
using PridavexWS;

namespace Pridavex.ServiceDesk.WebService
{
	/// <summary>
	/// The session ID is the only input; MessageSysCall logs this whole object and passes SessionID
	/// to the stored procedure.
	/// </summary>
	[Serializable]
	public class GetServiceDesksRequest : RequestBase
	{
		public decimal SessionID
		{
			get{ return _SessionID; }
			set{ _SessionID = value; }
		}

		public GetServiceDesksRequest() { }
	}

	[Serializable]
	public class GetServiceDesksResponse : ResponseBase
	{
		/// <summary>
		/// Holds one entry per database row; it is an empty array when the procedure returns no
		/// rows.
		/// </summary>
		public ServiceDesk[] ServiceDesks;

		/// <summary>
		/// Method is set in the constructor, so it is present even while ServiceDesks is still
		/// null.
		/// </summary>
		public GetServiceDesksResponse() { Method = "GetServiceDesks"; }

		public string Method
		{
			get{ return _Method; }
			set{ _Method = value; }
		}

		public decimal TransactionID
		{
			get{ return _TransactionID; }
			set{ _TransactionID = value; }
		}

		public string ErrorMessage
		{
			get{ return _ErrorMessage; }
			set{ _ErrorMessage = value; }
		}

		public string ErrorLocation
		{
			get{ return _ErrorLocation; }
			set{ _ErrorLocation = value; }
		}
	}

	/// <summary>
	/// One desk as read by GetServiceDesks: IsDefault is true only for a 'Y' flag, ServiceDeskID
	/// comes from the ID column and ServiceDeskName from the REF column.
	/// </summary>
	[Serializable]
	public class ServiceDesk
	{
		public bool IsDefault;
		public decimal ServiceDeskID;
		public string ServiceDeskName;
	}

	#region GetServiceDesk Classes

	/// <summary>
	/// ServiceDeskDefinitionRequest starts as a new instance, so a caller that sets nothing still
	/// sends an empty object rather than null to rGetServiceDeskDefinition.
	/// </summary>
	[Serializable]
	public class GetServiceDeskRequest : RequestBase	{
		public decimal SessionID {			get { return _SessionID; }			set { _SessionID = value; }		}

		public ServiceDeskDefinitionRequest ServiceDeskDefinitionRequest = new ServiceDeskDefinitionRequest();

		public GetServiceDeskRequest() { }
	}

	/// <summary>
	/// MessageSysCall.GetServiceDesk replaces the initial empty definition with whatever it
	/// deserializes from the bus reply.
	/// </summary>
	[Serializable]
	public class GetServiceDeskResponse : ResponseBase	{
		public ServiceDeskDefinition ServiceDeskDefinitionResponse = new ServiceDeskDefinition();

		public GetServiceDeskResponse() { Method = "GetServiceDesk"; }

		public string Method {			get { return _Method; }			set { _Method = value; }		}
		public decimal TransactionID {			get { return _TransactionID; }			set { _TransactionID = value; }		}
		public string ErrorMessage {			get { return _ErrorMessage; }			set { _ErrorMessage = value; }		}
		public string ErrorLocation {			get { return _ErrorLocation; }			set { _ErrorLocation = value; }		}
	}
	#endregion GetServiceDesk Classes

	#region GetIncidentList Classes

	/// <summary>
	/// IncidentListRequest has no initializer, so it is null unless the caller sets it;
	/// GetIncidentList also requires its ServiceDeskName to be non-empty.
	/// </summary>
	[Serializable]
	public class GetIncidentListRequest : RequestBase
	{
		public decimal SessionID
		{
			get { return _SessionID; }
			set { _SessionID = value; }
		}

		public IncidentListFilter IncidentListRequest;
	}

	[Serializable]
	public class GetIncidentListResponse : ResponseBase
	{
		public IncidentList IncidentList;

		public GetIncidentListResponse() { Method = "GetIncidentList"; }

		public string Method
		{
			get { return _Method; }
			set { _Method = value; }
		}

		public decimal TransactionID
		{
			get { return _TransactionID; }
			set { _TransactionID = value; }
		}

		public string ErrorMessage
		{
			get { return _ErrorMessage; }
			set { _ErrorMessage = value; }
		}

		public string ErrorLocation
		{
			get { return _ErrorLocation; }
			set { _ErrorLocation = value; }
		}
	}
	#endregion GetIncidentList Classes

	#region GetIncidentList2 Classes

	/// <summary>
	/// Carries the IncidentListFilter2 payload to the same rGetIncidents handler; ServiceDeskName
	/// is not checked for this request.
	/// </summary>
	[Serializable]
	public class GetIncidentList2Request : RequestBase
	{
		public decimal SessionID
		{
			get { return _SessionID; }
			set { _SessionID = value; }
		}

		public IncidentListFilter2 IncidentListRequest;
	}

	[Serializable]
	public class GetIncidentList2Response : ResponseBase
	{
		/// <summary>
		/// The reply from the same handler is read into IncidentList2, a different model type from
		/// the one GetIncidentListResponse uses.
		/// </summary>
		public IncidentList2 IncidentList;

		public GetIncidentList2Response() { Method = "GetIncidentList2"; }

		public string Method
		{
			get { return _Method; }
			set { _Method = value; }
		}

		public decimal TransactionID
		{
			get { return _TransactionID; }
			set { _TransactionID = value; }
		}

		public string ErrorMessage
		{
			get { return _ErrorMessage; }
			set { _ErrorMessage = value; }
		}

		public string ErrorLocation
		{
			get { return _ErrorLocation; }
			set { _ErrorLocation = value; }
		}
	}
	#endregion GetIncidentList2 Classes


	#region GetIncident Classes
	/// <summary>
	/// The payload is the model type GetIncidentRequest, which is serialized and sent to
	/// rGetIncident.
	/// </summary>
	[Serializable]
	public class GetIncidentReq : RequestBase
	{
		public decimal SessionID
		{
			get { return _SessionID; }
			set { _SessionID = value; }
		}

		public GetIncidentRequest IncidentRequest;
	}

	[Serializable]
	public class GetIncidentResponse : ResponseBase
	{
		/// <summary>
		/// Set from the bus reply; MessageSysCall.GetIncident may already have removed the hidden
		/// entries from its Notes.
		/// </summary>
		public Incident IncidentResponse;

		public GetIncidentResponse() { Method = "GetIncident"; }

		public string Method
		{
			get { return _Method; }
			set { _Method = value; }
		}

		public decimal TransactionID
		{
			get { return _TransactionID; }
			set { _TransactionID = value; }
		}

		public string ErrorMessage
		{
			get { return _ErrorMessage; }
			set { _ErrorMessage = value; }
		}

		public string ErrorLocation
		{
			get { return _ErrorLocation; }
			set { _ErrorLocation = value; }
		}
	}
	#endregion GetIncident Classes

	#region "QueueAddIncident"

	#region LocateQueuedAddIncident Classes

	/// <summary>
	/// TransactionID is a public field declared on this class. It is separate from the
	/// _TransactionID-backed property that the response types expose.
	/// </summary>
	[Serializable]
	public class LocateQueuedAddIncidentRequest : RequestBase
	{
		public decimal SessionID
		{
			get { return _SessionID; }
			set { _SessionID = value; }
		}

		public decimal TransactionID;
	}

	[Serializable]
	public class LocateQueuedAddIncidentResponse : ResponseBase
	{
		/// <summary>
		/// The incident number is the only payload of this response.
		/// </summary>
		public string IncidentNumber;

		public LocateQueuedAddIncidentResponse() { Method = "LocateQueuedAddIncident"; }

		public string Method
		{
			get { return _Method; }
			set { _Method = value; }
		}

		public decimal TransactionID
		{
			get { return _TransactionID; }
			set { _TransactionID = value; }
		}

		public string ErrorMessage
		{
			get { return _ErrorMessage; }
			set { _ErrorMessage = value; }
		}

		public string ErrorLocation
		{
			get { return _ErrorLocation; }
			set { _ErrorLocation = value; }
		}
	}
	#endregion LocateQueuedAddIncident Classes
	#endregion "QueueAddIncident"

	#region AddIncident Classes
	/// <summary>
	/// The incident model is serialized whole for rCreateIncident. The script-tag rewrite changes
	/// only that serialized text, never this object.
	/// </summary>
	[Serializable]
	public class AddIncidentRequest : RequestBase
	{
		public decimal SessionID
		{
			get { return _SessionID; }
			set { _SessionID = value; }
		}

		public Incident AddSDIncident;
	}

	[Serializable]
	public class AddIncidentResponse : ResponseBase
	{
		/// <summary>
		/// Holds the bus reply from rCreateIncident.
		/// </summary>
		public CreateIncidentResponse AddSDIncidentResponse;

		public AddIncidentResponse() { Method = "AddIncident"; }

		public string Method
		{
			get { return _Method; }
			set { _Method = value; }
		}

		public decimal TransactionID
		{
			get { return _TransactionID; }
			set { _TransactionID = value; }
		}

		public string ErrorMessage
		{
			get { return _ErrorMessage; }
			set { _ErrorMessage = value; }
		}

		public string ErrorLocation
		{
			get { return _ErrorLocation; }
			set { _ErrorLocation = value; }
		}

	}

	/// <summary>
	/// Declares no payload field; apart from what ResponseBase holds, it has only the Method,
	/// TransactionID and error properties.
	/// </summary>
	[Serializable]
	public class QueueAddIncidentResponse : ResponseBase
	{
		#region "Properties"
		public QueueAddIncidentResponse() { Method = "QueueAddIncident"; }

		public string Method
		{
			get { return _Method; }
			set { _Method = value; }
		}

		public decimal TransactionID
		{
			get { return _TransactionID; }
			set { _TransactionID = value; }
		}

		public string ErrorMessage
		{
			get { return _ErrorMessage; }
			set { _ErrorMessage = value; }
		}

		public string ErrorLocation
		{
			get { return _ErrorLocation; }
			set { _ErrorLocation = value; }
		}
		#endregion "Properties"
	}
	#endregion AddIncident Classes
	
	#region UpdateIncident Classes
	/// <summary>
	/// As with AddIncidentRequest, the incident is serialized and its script tags are rewritten
	/// before it is sent, here to rUpdateIncident.
	/// </summary>
	[Serializable]
	public class UpdateIncidentRequest : RequestBase
	{
		public decimal SessionID
		{
			get { return _SessionID; }
			set { _SessionID = value; }
		}

		public Incident UpdateSDIncident;
	}

	/// <summary>
	/// Nothing from the bus reply is copied in, so after UpdateIncident this carries only its
	/// constructor's Method value and whatever the base class holds.
	/// </summary>
	[Serializable]
	public class UpdateIncidentResponse : ResponseBase
	{
		public UpdateIncidentResponse() { Method = "UpdateIncident"; }

		public string Method
		{
			get { return _Method; }
			set { _Method = value; }
		}

		public decimal TransactionID
		{
			get { return _TransactionID; }
			set { _TransactionID = value; }
		}

		public string ErrorMessage
		{
			get { return _ErrorMessage; }
			set { _ErrorMessage = value; }
		}

		public string ErrorLocation
		{
			get { return _ErrorLocation; }
			set { _ErrorLocation = value; }
		}
	}
	#endregion UpdateIncident Classes

    #region AddServDeskToScope Classes
    /// <summary>
    /// Both names default to the empty string, so an omitted one still reaches
    /// dbo.sp_AddServDeskToScope as an empty varchar instead of NULL. The partition ID sent comes
    /// from the inherited _PartitionId, not from this class.
    /// </summary>
    [Serializable]
    public class AddServDeskToScopeRequest : RequestBase
    {
        #region "Parameters"
        public decimal SessionID
        {
            get { return _SessionID; }
            set { _SessionID = value; }
        }
     
        public string servDeskName = "";
        public string scopeName = "";
        #endregion "Parameters"
    }

    /// <summary>
    /// Only Method is set; MessageSysCall.AddServDeskToScope returns it without reading any result
    /// from the procedure.
    /// </summary>
    [Serializable]
    public class AddServDeskToScopeResponse : ResponseBase
    {
        #region "Properties"
        public AddServDeskToScopeResponse() { Method = "AddServDeskToScope"; }

        public string Method
        {
            get { return _Method; }
            set { _Method = value; }
        }

        public decimal TransactionID
        {
            get { return _TransactionID; }
            set { _TransactionID = value; }
        }

        public string ErrorMessage
        {
            get { return _ErrorMessage; }
            set { _ErrorMessage = value; }
        }

        public string ErrorLocation
        {
            get { return _ErrorLocation; }
            set { _ErrorLocation = value; }
        }
        #endregion "Properties"
    }
    #endregion AddServDeskToScope Classes
}

/*
 * Updates and deletes service desk incidents as transaction plugins built on rCreateIncident. An
 * update resolves the attachment URL root, sets a default transaction header, resolves the service
 * desk definition, validates the request and checks access. It then normalizes the notes and
 * description, moves uploaded files into the incident's attachment directory under unique names,
 * and runs the change transaction, which can report a delete or an insert. A delete runs the same
 * validation and access check, then the delete transaction. Each Process method deserializes an
 * Incident and dispatches it; only the update path refuses closed tickets.
 */
namespace Pridavex.ServiceDesk
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.IO.Compression;
	using System.Linq;
	using System.Security.AccessControl;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Xml.Serialization;
	using Pridavex.AppFoundation.Common;
	using Pridavex.Model.Interaction;
	using Pridavex.Model.ServiceDesk;
	using global::ServiceDesk.Common;
	using global::ServiceDesk.Common.DataAccess;
	using global::ServiceDesk.Common.DataAccess.Globals;
	using global::ServiceDesk.Common.DataAccess.Incidents;

	public class rUpdateIncident : rCreateIncident
	{
		#region Constructors

		public rUpdateIncident()
		{}

		public rUpdateIncident(Hermes.TransactionPluginBase caller)
			: base(caller)
		{}

		#endregion

		#region Methods

		/// <summary>
		/// Call this version when you do not need to retrieve the files placed in an UPLOAD folder on the server
		/// </summary>
		/// <param name="request"></param>
		public void UpdateIncident(Incident request)
		{
			// The deleted flag is discarded, so callers of this overload cannot tell whether the
			// change transaction removed the ticket.
			var ticketDeleted = false;
			UpdateIncident(request, out ticketDeleted);
		}

		/// <summary>
		/// Call this version when you need to retrieve the files placed in an UPLOAD folder on the server
		/// </summary>
		/// <param name="request"></param>
		/// <param name="ticketDeleted"></param>
		public void UpdateIncident(Incident request, out bool ticketDeleted)
		{
			// The stopwatch exists only when debug logging is on for this partition, which is why
			// every timing log below checks for null first.
			Stopwatch sw = null;
			if (SysLog.IsDebugEnabled(ServiceDeskLogs.ApplicationService, PartitionID))
			{
				sw = new Stopwatch();
				sw.Start();
			}
			ticketDeleted = false;

			// The partition's setting is used first, with UtilData.GetVsaUrl as the fallback when
			// it is empty; a trailing slash is then guaranteed.
			vsaUrlRoot = GlobalsDataProvider.SelectAttachmentUrl(PartitionID);
			if (string.IsNullOrEmpty(vsaUrlRoot))
				vsaUrlRoot = UtilData.GetVsaUrl();
			if (!vsaUrlRoot.EndsWith("/")) vsaUrlRoot += "/";

			// A header is filled in only when none exists, so a header already set by the caller
			// is kept.
			if (hermes.MTTransaction == null)
			{
				hermes.MTTransaction = new Hermes.mTTransaction();
				hermes.MTTransaction.Class = "rIncidentEdit";
				hermes.MTTransaction.Conduit = "MaintServDesk";
				hermes.MTTransaction.Plugin = "MaintServDesk";
			}

			// A supplied definition provides the name here and also skips the
			// GetServiceDeskDefinition lookup below.
			if (request.ServiceDeskName == null && request.ServiceDeskDefinition != null)
				request.ServiceDeskName = request.ServiceDeskDefinition.Name;
			if (string.IsNullOrEmpty(request.ServiceDeskName)) throw new ApplicationException("The service desk name is missing from the incident update request");
			
			if (sw != null)
				CommonFunctions.LogInfo(ServiceDeskLogs.ApplicationService, PartitionID, "rUpdateIncident Before GetServiceDeskDefinition  '{0}'", sw.Elapsed);
			var sd = (request.ServiceDeskDefinition != null)
				? request.ServiceDeskDefinition
				: GetServiceDeskDefinition(null, request.ServiceDeskName);
			if (sw != null)
				CommonFunctions.LogInfo(ServiceDeskLogs.ApplicationService, PartitionID, "rUpdateIncident After GetServiceDeskDefinition  '{0}'", sw.Elapsed);

			if (sw != null)
				CommonFunctions.LogInfo(ServiceDeskLogs.ApplicationService, PartitionID, "rUpdateIncident Before Validate  '{0}'", sw.Elapsed);
			Validate(ADODataManager, request, sd);
			if (sw != null)
				CommonFunctions.LogInfo(ServiceDeskLogs.ApplicationService, PartitionID, "rUpdateIncident After FixUpNotes  '{0}'", sw.Elapsed);
			// Access is refused when there are no access rights or the first entry grants no field
			// rights; a null user name is shown as "-" in the message.
			if (sd.AccessRights == null || sd.AccessRights[0].FieldRights.Length == 0)
				throw new ApplicationException(String.Format(GetMessage("UserAccessDenied"), hermes.HermesHeader.UserName == null ? "-" : hermes.HermesHeader.UserName, request.ServiceDeskName));
			if (sw != null)
				CommonFunctions.LogInfo(ServiceDeskLogs.ApplicationService, PartitionID, "rUpdateIncident BeforeCheckMissing  '{0}'", sw.Elapsed);
			CheckMissing("IncidentNumber", request.IncidentNumber);

			if (sw != null)
				CommonFunctions.LogInfo(ServiceDeskLogs.ApplicationService, PartitionID, "rUpdateIncident Before FixUpNotes  '{0}'", sw.Elapsed);
			// The returned names are treated below as file names relative to UploadDirectory.
			var attachments = FixupNotes(request);
			
			if (sw != null)
				CommonFunctions.LogInfo(ServiceDeskLogs.ApplicationService, PartitionID, "rUpdateIncident Before FixUpText  '{0}'", sw.Elapsed);
			var newDescription = FixupText(request.Description);
			if (sw != null)
				CommonFunctions.LogInfo(ServiceDeskLogs.ApplicationService, PartitionID, "rUpdateIncident After FixUpText  '{0}'", sw.Elapsed);
			// Attachments carried on the request take precedence; otherwise the names gathered
			// from the notes are used together with the incident number.
			if (newDescription != null)
			{
				if (request.Attachments != null)
				{
					request.Description = CheckForEmbeddedAttachments(newDescription, request.Attachments);
				}
				else
				{
					request.Description = CheckForExternalAttachments(newDescription, attachments, request.IncidentNumber);
				}
			}

			if (sw != null)
				CommonFunctions.LogInfo(ServiceDeskLogs.ApplicationService, PartitionID, "rUpdateIncident Before filesToMove  '{0}'", sw.Elapsed);
			if (attachments.Count > 0)
			{
				var parts = SplitIncidentNumber(request.IncidentNumber);
				var attachmentPath = GetAttachmentDirectory(parts);

				foreach (var part in attachments)
				{
					var src = Path.Combine(UploadDirectory, part);
					// Both source and destination are resolved to full paths and must stay within
					// their folders, so a name such as "..\x" is rejected before any file moves.
					if (!IsInsideFolder(src, UploadDirectory))
						throw new ApplicationException(String.Format("The attachment name '{0}' is not valid", part));
					var move = part;
					// Picks a free name by prefixing a counter: if "a.txt" exists, it tries
					// "1a.txt", then "2a.txt", until no match is found.
					var seq = 1;
					var filesInDirectory = attachmentPath.GetFileSystemInfos(move);
					while (filesInDirectory != null && filesInDirectory.Length > 0)
					{
						move = seq + part;
						filesInDirectory = attachmentPath.GetFileSystemInfos(move);
						seq++;
					}

					var dest = Path.Combine(attachmentPath.FullName, move);
					if (!IsInsideFolder(dest, attachmentPath.FullName))
						throw new ApplicationException(String.Format("The attachment name '{0}' is not valid", part));
					// Moving the file, rather than copying it, removes it from the upload folder.
					File.Move(src, dest);
				}
			}

			if (sw != null)
				CommonFunctions.LogInfo(ServiceDeskLogs.ApplicationService, PartitionID, "rUpdateIncident BeforeCreateTransaction  '{0}'", sw.Elapsed);
			var context = CreateTransaction("ServiceDesk\\tChangeIncident.xml", request, "MaintServDesk");
			if (sw != null)
				CommonFunctions.LogInfo(ServiceDeskLogs.ApplicationService, PartitionID, "rUpdateIncident AfterCreateTransaction  '{0}'", sw.Elapsed);
			// A delete action only sets the out flag. On an insert, a missing id is taken from the
			// primary record's uniqueId, which must parse as a decimal, before the time events are
			// updated.
			if (context.RecordCurrent.action == TransactionModel.ActionDelete)
			{
				ticketDeleted = true;
			}
			else if (context.RecordCurrent.action == TransactionModel.ActionInsert)
			{
				if (!request.idSpecified)
				{
					request.id = Decimal.Parse(context.RecordPrimary.uniqueId);
					request.idSpecified = true;
				}
				UpdateTimeEvents(request, context, sd.ShowWorkOrders);
			}
			if (sw != null)
				CommonFunctions.LogInfo(ServiceDeskLogs.ApplicationService, PartitionID, "rUpdateIncident  '{0}'", sw.Elapsed);
		}

		public override bool Process()
		{
			var ticketDeleted = false;
			var request = Deserialize<Incident>();

			// The closed-ticket check happens only here, so calling UpdateIncident directly does
			// not apply it.
			if (IncidentsDataProvider.IncidentIsClosed(request.IncidentNumber, PartitionID))
			{
				throw new ApplicationException("You cannot edit a closed ticket.");
			}
			UpdateIncident(request, out ticketDeleted);

			return true;
		}

		private static bool IsInsideFolder(string path, string folder)
		{
			var root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
				root += Path.DirectorySeparatorChar;
			var full = Path.GetFullPath(path);
			return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}

		#endregion
	}

	public class rDeleteIncident : rCreateIncident
	{
		#region Constructors

		public rDeleteIncident()
		{}

		public rDeleteIncident(Hermes.TransactionPluginBase caller)
			: base(caller)
		{}
        
		#endregion

		#region Methods

		/// <summary>
		/// Runs the same name resolution, validation and access check as an update, with no
		/// attachment handling, then runs the delete transaction. Here the user name is passed to
		/// the message unchanged.
		/// </summary>
		public void DeleteIncident(Incident request)
		{
			if (request.ServiceDeskName == null && request.ServiceDeskDefinition != null)
				request.ServiceDeskName = request.ServiceDeskDefinition.Name;
			if (string.IsNullOrEmpty(request.ServiceDeskName)) throw new ApplicationException("The service desk name is missing from the incident delete request");
			var sd = (request.ServiceDeskDefinition != null)
				? request.ServiceDeskDefinition
				: GetServiceDeskDefinition(null, request.ServiceDeskName);
			Validate(ADODataManager, request, sd);
			if (sd.AccessRights == null || sd.AccessRights[0].FieldRights.Length == 0)
				throw new ApplicationException(String.Format(GetMessage("UserAccessDenied"), hermes.HermesHeader.UserName, request.ServiceDeskName));
			CheckMissing("IncidentNumber", request.IncidentNumber);

			CreateTransaction("ServiceDesk\\tDelIncident.xml", request, "MaintServDesk");
		}

		public override bool Process()
		{
			var request = Deserialize<Incident>();
			// Unlike the update plugin, no closed-ticket check is made before deleting.
			DeleteIncident(request);

			return true;
		}

		#endregion
	}
}

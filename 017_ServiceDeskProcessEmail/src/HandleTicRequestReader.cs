/*
 * Turns pending ticket requests for the plugin's partition into tickets, taking at most a
 * configured number of rows per run and combining each row with its partition's defaults into a
 * TicRequestMessage for ProcessTicRequest. It then closes the tickets listed as closed requests
 * and deletes each row whose close succeeded. While it works, it refreshes the "Handle Alarms"
 * default with the current time at most every five minutes, and at the end it writes that default
 * empty. HandleProcessEmailAndAlarms reads this default to decide when to send this handler again.
 * A failure on one request or in the closing step is logged and does not end the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pridavex.AppFoundation.Common;

namespace ServiceDesk.ProcessEmail
{
	public class HandleTicRequestReader : Pridavex.Application.GenericPluginBase
	{
		public override bool Initialize()
		{
			return base.Initialize();
		}

		public override bool Process()
		{
			// Partition defaults keyed by partition id. A row whose partition has no entry gets a
			// fresh PartitionDefaults with null procedures and service desks.
			Dictionary<decimal, PartitionDefaults> dc = Common.LoadPartitionDefaults();

			// Starting at now means the first status refresh happens only after five minutes of
			// work.
			DateTime dtLastUpdate = DateTime.Now;
			TimeSpan processSpan = TimeSpan.FromMinutes(5);

			Pridavex.Model.Interaction.DataRecord dr = ServiceDesk.Common.DataAccess.Defaults.DefaultsDataProvider.GetDefault(base.PartitionID, global::ServiceDesk.Common.enums.defaults.MaxTicRequestsInGetRequest);
			// Used when no MaxTicRequestsInGetRequest default exists for this partition.
			int maxTicRequests = global::ServiceDesk.Common.CommonStrings.Default_MaxTicRequests;
			if (dr != null)
				maxTicRequests = dr.FindValue("value", maxTicRequests);

			Pridavex.Model.Interaction.DataObject dt = global::ServiceDesk.Common.DataAccess.ProcessEmail.ProcessEmailDataProvider.GetTicRequests(base.PartitionID, maxTicRequests);
			if (dt != null)
			{
				foreach (Pridavex.Model.Interaction.DataRecord dtr in dt.DataRecord)
				{
					try
					{
						// Rows without a partitionID are treated as partition 1.
						decimal partitionID = dtr.FindValue("partitionID", 1m);
						PartitionDefaults dft;
						if (!dc.TryGetValue(partitionID, out dft))
							dft = new PartitionDefaults(partitionID);

						TicRequestMessage ticRM = new TicRequestMessage();

						ticRM.PartitionID = partitionID;
						// -1 stands for no procedure; ProcessTicRequest copies only values above
						// zero.
						ticRM.AlarmDupProc = (dft.AlarmDupProc.HasValue ? dft.AlarmDupProc.Value : -1);
						ticRM.AlarmMapProc = (dft.AlarmMapProc.HasValue ? dft.AlarmMapProc.Value : -1);
						ticRM.AlarmServiceDesk = dft.AlarmServiceDesk;
						ticRM.DefaultServiceDesk = dft.DefaultServiceDesk;
						ticRM.dataRecord = dtr;

						ProcessTicRequest(ticRM);
					}
					catch (Exception ex)
					{
						// Swallowed so the next row is still processed; the status refresh below
						// runs for failed rows too.
						global::ServiceDesk.Common.CommonFunctions.LogException(1, ex, "Error processing TicRequest");
					}
					// Called after every row, but it writes only once five minutes have passed
					// since the last write.
					updateStatusTime(processSpan, ref dtLastUpdate);
				}
			}

			// Close tickets
			try
			{
				// The catch sits outside the loop, so an exception on any row ends this pass, and
				// the remaining closes wait for a later run.
				Pridavex.Model.Interaction.DataObject closeTickets = global::ServiceDesk.Common.DataAccess.ProcessEmail.ProcessEmailDataProvider.GetTicRequestClosed();
				Pridavex.ServiceDesk.rCloseTicket closer = new Pridavex.ServiceDesk.rCloseTicket(this);
				foreach (Pridavex.Model.Interaction.DataRecord closeTicket in closeTickets.DataRecord)
				{
					Pridavex.ServiceDesk.CloseTicketRequest ticReq = new Pridavex.ServiceDesk.CloseTicketRequest();
					ticReq.AdminID = closeTicket.FindValue("AdminID", 0);
					ticReq.CloseNote = closeTicket.FindValue("closeNote", "");
					ticReq.TicketRequestID = closeTicket.FindValue("ticRequestFK", "");
					bool bClosed = closer.closeTicket(ticReq);

					// A row is deleted only when its close succeeded and it has a positive id, so
					// unclosed rows stay queued for the next run.
					if (bClosed)
					{
						decimal id = closeTicket.FindValue("id", 0m);
						if (id > 0)
							global::ServiceDesk.Common.DataAccess.ProcessEmail.ProcessEmailDataProvider.DeleteTicRequestClosed(id);
					}
					updateStatusTime(processSpan, ref dtLastUpdate);
				}
				closer = null;
			}
			catch (Exception ex)
			{
				global::ServiceDesk.Common.CommonFunctions.LogException(1, ex, "Error closing tickets in dbo.ticRequestAutoClose");
			}

			// Final update of status table.
			global::ServiceDesk.Common.DataAccess.Defaults.DefaultsDataProvider.AddEditDefault(1, "", global::ServiceDesk.Common.enums.defaults.HandleAlarms, "Handle Alarms");

			return true;
		}

		/// <summary>
		/// Example with a five-minute span: if the last write was at 10:00, a call at 10:04 writes
		/// nothing, while a call at 10:06 writes and moves dtLastUpdate to 10:06. Errors are
		/// logged, so a failed write never stops the caller's loop.
		/// </summary>
		private void updateStatusTime(TimeSpan processSpan, ref DateTime dtLastUpdate)
		{
			try
			{
				DateTime dtEvalTime = DateTime.Now.Subtract(processSpan);
				if (dtLastUpdate <= dtEvalTime)
				{
					dtLastUpdate = DateTime.Now;
					global::ServiceDesk.Common.DataAccess.Defaults.DefaultsDataProvider.AddEditDefault(1, dtLastUpdate.ToString(), global::ServiceDesk.Common.enums.defaults.HandleAlarms, "Handle Alarms");
				}
			}
			catch (Exception ex)
			{
				global::ServiceDesk.Common.CommonFunctions.LogException(1, ex, "Error updating Default table");
			}
		}

		/// <summary>
		/// Builds a ReceiptContext from the row and runs the map and duplicate procedures. Unless
		/// the context cancels creation, it then creates an incident. The outcome is written back
		/// to the ticRequest row: the incident number and id, "Cancelled" with -2000, or "-110"
		/// when a link to this request already exists. Errors are logged, and when the row has an
		/// ID the exception message is recorded on it.
		/// </summary>
		public void ProcessTicRequest(TicRequestMessage ticRMsg)
		{
			Pridavex.Model.ServiceDesk.Incident incident = null;
			bool bDup = false;
			bool bCreated = false;

			// Fresh defaults for the message's partition. Only positive procedure ids from the
			// message override the null procedures.
			PartitionDefaults dft = new PartitionDefaults(ticRMsg.PartitionID);
			try
			{	
				ReceiptContext Ctx = new ReceiptContext(ticRMsg.dataRecord, true);

				if (ticRMsg.AlarmDupProc > 0)
					dft.AlarmDupProc = ticRMsg.AlarmDupProc;

				if (ticRMsg.AlarmMapProc > 0)
					dft.AlarmMapProc = ticRMsg.AlarmMapProc;

				dft.AlarmServiceDesk = ticRMsg.AlarmServiceDesk;
				dft.DefaultServiceDesk = ticRMsg.DefaultServiceDesk;

				global::ServiceDesk.Common.CommonFunctions.LogDebug(global::ServiceDesk.Common.ServiceDeskLogs.Transaction, dft.PartitionID, "Processing ticket request {0}", Ctx.Ref);

				// The alarm service desk is preferred; the default service desk is used when that
				// one is null or empty.
				string sd = dft.AlarmServiceDesk;
				if (String.IsNullOrEmpty(sd))
					sd = dft.DefaultServiceDesk;

				// Needed for Hermes Classes to populate for this incident ON this partition
				this.hermes.HermesHeader.PartitionId = dft.PartitionID.ToString();

				TicketRequest TR = new TicketRequest(Ctx, this, sd);

				global::ServiceDesk.Common.CommonFunctions.LogDebug(global::ServiceDesk.Common.ServiceDeskLogs.Transaction, dft.PartitionID, "Executing procedures for ticket request");
				TR.ExecuteProcedures(this, dft.AlarmMapProc, dft.AlarmDupProc);

				// Captured before ticket creation so the catch block can still see the duplicate
				// flag if creation throws.
				bDup = Ctx.DuplicateTicketRequest;

				if (!Ctx.CancelTicketCreation)
				{
					TR.CreateTicket(out incident, this);
					bCreated = true;
				}
				else
				{
					global::ServiceDesk.Common.CommonFunctions.LogInfo(global::ServiceDesk.Common.ServiceDeskLogs.Transaction, dft.PartitionID, "CancelTicketCreation for '{0}'", Ctx.Ref);
				}

				if (bCreated)
				{
					// A nonzero count means this request is already linked to a ticket. The row is
					// then marked "-110" and the method returns without inserting a second link.
					Pridavex.Model.Interaction.DataRecord drTicReqTic = global::ServiceDesk.Common.DataAccess.ProcessEmail.ProcessEmailDataProvider.GetTicRequestTicketCount(Ctx.Ref);
					if (drTicReqTic != null)
					{
						int cnt = drTicReqTic.FindValue("cnt", 0);
						if (cnt != 0)
						{
							global::ServiceDesk.Common.CommonFunctions.LogInfo(dft.PartitionID, "Attempt to add duplicate ticRequestTicket entry, ticRequest id: {0} and incident id: {1}", Ctx.Ref, incident.id);
							global::ServiceDesk.Common.CommonFunctions.LogDebug(dft.PartitionID, "Setting the sdIncidentFK column to a value of -100 for the row in the ticRequest table where id: {0}", Ctx.Ref);

							global::ServiceDesk.Common.DataAccess.ProcessEmail.ProcessEmailDataProvider.UpdateTicRequest(Ctx.Ref, "-110", string.Format("Attempt to add duplicate ticRequestTicket entry, ticRequest id: {0} and incident id: {1}", Ctx.Ref, incident.id));
							return;
						}
					}

					// The ticRequest row is updated with the incident before the link row is
					// inserted under a new id from Hermes.Util.GetKID.
					global::ServiceDesk.Common.DataAccess.ProcessEmail.ProcessEmailDataProvider.UpdateTicRequest(Ctx.Ref, incident.IncidentNumber, incident.id);
					global::ServiceDesk.Common.DataAccess.ProcessEmail.ProcessEmailDataProvider.InsertTicRequestTicket(dft.PartitionID, Hermes.Util.GetKID(), incident.IncidentNumber, Ctx.Ref);
				}
				else
					global::ServiceDesk.Common.DataAccess.ProcessEmail.ProcessEmailDataProvider.UpdateTicRequest(Ctx.Ref, "Cancelled", -2000);
			}
			catch (Exception ex)
			{
				string strMsg;

				if (incident == null || String.IsNullOrEmpty(incident.IncidentNumber))
					strMsg = "no ticket created";
				else
					strMsg = "ticket " + incident.IncidentNumber + " was not created";

				string strError = string.Format("Error processing a ticket request ({0})", strMsg);

				// When the row has no ID, the error goes only to the logs and the admin log, and
				// no ticRequest row is updated.
				string refID = ticRMsg.dataRecord.FindValue("ID", string.Empty);

				// Timeouts are logged as warnings, since the message says they will be retried;
				// every other exception is logged as an error.
				if (ex.Message.Contains("Timeout expired"))
					global::ServiceDesk.Common.CommonFunctions.LogWarn(global::ServiceDesk.Common.ServiceDeskLogs.Transaction, dft.PartitionID, "Timeout processing TicRequest message: will retry '{0}' ({1}) : {2}.", refID, strMsg, ex.Message);
				else
					global::ServiceDesk.Common.CommonFunctions.LogException(global::ServiceDesk.Common.ServiceDeskLogs.Transaction, dft.PartitionID, ex, "Error processing TicRequest message '{0}' ({1}) : {2}.", refID, strMsg, ex.Message);

				// For a duplicate, or the database's name-collision message, the incident number
				// is blanked so the row update below stores no number.
				if (incident != null && (bDup || ex.Message.Contains("An item with the same name already exists in the database.  Please choose a different name")))
					incident.IncidentNumber = string.Empty;

				strError += (" : " + ex.Message);

				// Capped at 2000 characters before it goes into the admin log.
				if (strError.Length > 2000)
					strError = strError.Substring(0, 2000);

				global::ServiceDesk.Common.DataAccess.Common.CommonDataProvider.AddAdminLogEntry(strError);

				if (!string.IsNullOrEmpty(refID))
				{
					if(incident != null && !incident.IncidentNumber.IsNullOrEmpty())
						global::ServiceDesk.Common.DataAccess.ProcessEmail.ProcessEmailDataProvider.UpdateTicRequest(true, refID, ex.Message, incident.IncidentNumber);
					else
						global::ServiceDesk.Common.DataAccess.ProcessEmail.ProcessEmailDataProvider.UpdateTicRequest(true, refID, ex.Message, string.Empty);
				}
			}
		}

	}
}

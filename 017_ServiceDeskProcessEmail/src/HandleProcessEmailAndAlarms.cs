/*
 * Reads a partition id from the request data, loads that partition's email readers, and for each
 * reader whose status timestamp is missing or at least ten minutes old, stamps it with the current
 * time and sends it a one-way "HandleEmlReader" message carrying the reader id. It then checks
 * timestamps stored as defaults, so the alarm, queued-ticket-request and (partition 1 only)
 * incoming-email messages are each sent at most once per ten-minute window. On partition 1 a
 * file-cleanup message goes out on every run. Status commands gathered while walking the readers
 * run in one SQL transaction. Initialize must run before Process, since Process depends on the
 * parsed partition id.
 */
using System;
using System.Collections.Generic;
using Pridavex.AppFoundation.Common;

namespace ServiceDesk.ProcessEmail
{
	public class HandleProcessEmailAndAlarms : Hermes.TransactionGenericBase
	{
		/// <summary>
		/// Stays 0 until Initialize parses it; selects which readers load and gates the
		/// partition-1-only messages.
		/// </summary>
		decimal _PartitionId = 0;
		/// <summary>
		/// Rebuilt by each LoadActiveEmailReaders call; Process falls back to the first entry's Id
		/// when no status command was queued.
		/// </summary>
		protected List<EmailReader> ReaderList;

		public override bool Initialize()
		{
			// The request data must be a decimal string; decimal.Parse throws on anything else,
			// which fails Initialize before any work is done.
			_PartitionId = decimal.Parse(hermes.MTTransaction.Request.Data);
			hermes.MTTransaction.Request.Data = "";
			return base.Initialize();
		}

		public override bool Process()
		{
			// Receives one status command per reader walked, passed by ref to WalkEmailReaders and
			// executed in a single transaction at the end.
			Queue<Pridavex.AppFoundation.Data.NonQueryCommand> cmdList = new Queue<Pridavex.AppFoundation.Data.NonQueryCommand>();
			try
			{
				LoadActiveEmailReaders();
				WalkEmailReaders(ref cmdList);


				// The update status job runs every 10 minutes
				Pridavex.Model.Interaction.DataRecord defaultsRecord = ServiceDesk.Common.DataAccess.Defaults.DefaultsDataProvider.GetDefault(1, global::ServiceDesk.Common.enums.defaults.HandleAlarms); // Handle Alarms Processing
				DateTime? latestCompleted = null;
				if (defaultsRecord != null)
				{
					// The MinValue default is mapped to null, so a record without a usable value
					// counts as never run and triggers the message.
					latestCompleted = defaultsRecord.FindValue("value", DateTime.MinValue);
					if (latestCompleted.Value == DateTime.MinValue)
						latestCompleted = null;
				}
				// Example: at 10:15 the cutoff is 10:05, so a stored stamp of 10:04 sends the
				// message and one of 10:06 does not.
				TimeSpan processSpan = TimeSpan.FromMinutes(10);
				DateTime dtEvalTime = DateTime.Now.Subtract(processSpan);
				if (latestCompleted.IsNull() || (!latestCompleted.IsNull() && latestCompleted.Value <= dtEvalTime))
				{
					// The stamp is written before the message is sent. HandleTicRequestReader
					// refreshes this same default every five minutes while working and writes it
					// empty when done.
					global::ServiceDesk.Common.DataAccess.Defaults.DefaultsDataProvider.AddEditDefault(1, DateTime.Now.ToString(), global::ServiceDesk.Common.enums.defaults.HandleAlarms, "Handle Alarms");
					SendMessageOneWay("", "ServiceDeskProcessEmail", "ServiceDesk.ProcessEmail", "HandleTicRequestReader");
				}

				// The update status job runs every 10 minutes
				defaultsRecord = ServiceDesk.Common.DataAccess.Defaults.DefaultsDataProvider.GetDefault(1, global::ServiceDesk.Common.enums.defaults.HandleQueuedTicketRequests);
				// Reset so the previous default's value does not carry over when this record is
				// null.
				latestCompleted = null;
				if (defaultsRecord != null)
				{
					latestCompleted = defaultsRecord.FindValue("value", DateTime.MinValue);
					if (latestCompleted.Value == DateTime.MinValue)
						latestCompleted = null;
				}

				if (latestCompleted.IsNull() || (!latestCompleted.IsNull() && latestCompleted.Value <= dtEvalTime))
				{
					global::ServiceDesk.Common.DataAccess.Defaults.DefaultsDataProvider.AddEditDefault(1, DateTime.Now.ToString(), global::ServiceDesk.Common.enums.defaults.HandleQueuedTicketRequests, "Handle TicketRequests");
					SendMessageOneWay("", "ServiceDeskProcessEmail", "ServiceDesk.ProcessEmail", "HandleQueuedTicketRequestReader");
				}

				if (_PartitionId == 1)
				{
					defaultsRecord = ServiceDesk.Common.DataAccess.Defaults.DefaultsDataProvider.GetDefault(1, global::ServiceDesk.Common.enums.defaults.ProcessIncomingEmails);

					latestCompleted = null;
					if (defaultsRecord != null)
					{
						latestCompleted = defaultsRecord.FindValue("value", DateTime.MinValue);
						if (latestCompleted.Value == DateTime.MinValue)
							latestCompleted = null;
					}

					if (latestCompleted.IsNull() || (!latestCompleted.IsNull() && latestCompleted.Value <= dtEvalTime))
					{
						global::ServiceDesk.Common.DataAccess.Defaults.DefaultsDataProvider.AddEditDefault(1, DateTime.Now.ToString(), global::ServiceDesk.Common.enums.defaults.ProcessIncomingEmails, "Process Incoming Emails");
						SendMessageOneWay(global::ServiceDesk.Common.CommonStrings.PROCESSEMAIL_INCOMING.ToString(), "ServiceDeskProcessEmail", "ServiceDesk.ProcessEmail", "HandleEmlReader");
					}

					// Not throttled: sent on every partition-1 run.
					SendMessageOneWay("", "ServiceDeskProcessEmail", "ServiceDesk.ProcessEmail", "HandleFileCleanup");
				}
			}
			catch (Exception ex)
			{
				// Logged and swallowed so the status commands below still run after a failure.
				global::ServiceDesk.Common.CommonFunctions.LogException(global::ServiceDesk.Common.ServiceDeskLogs.Transaction, 1, ex, "HandleProcessEmailAndAlarms");
			}

			// Nothing was queued when no reader loaded or every reader failed before enqueueing;
			// one command is then queued with the first reader's id, or 0 when the list is empty.
			if (cmdList.Count == 0)
			{
				decimal emailReaderID = 0;
				if (ReaderList.Count > 0)
					emailReaderID = this.ReaderList[0].Id;
				cmdList.Enqueue(Common.SetProcEmailReq_Status(_PartitionId, emailReaderID, hermes.HermesHeader.TranID, hermes.HermesHeader.EffectiveID));
			}

			if (cmdList.Count > 0)
				global::ServiceDesk.Common.CommonFunctions.ProcessSqlCommandsInTransaction(cmdList);
				
			return true;
		}

		internal void LoadActiveEmailReaders()
		{
			ReaderList = new List<EmailReader>();
			Pridavex.Model.Interaction.DataObject ObjDataObject = global::ServiceDesk.Common.DataAccess.ProcessEmail.ProcessEmailDataProvider.GetEmailReaders(false, _PartitionId);
			
			if (ObjDataObject != null)
			{
				foreach (Pridavex.Model.Interaction.DataRecord dr in ObjDataObject.DataRecord)
				{
					ReaderList.Add(new EmailReader(dr));
				}
			}
		}

		internal void WalkEmailReaders(ref Queue<Pridavex.AppFoundation.Data.NonQueryCommand> cmdList)
		{
			// The cutoff is computed once, so every reader is compared against the same moment.
			TimeSpan processSpan = TimeSpan.FromMinutes(10);
			DateTime dtEvalTime = DateTime.Now.Subtract(processSpan);

			foreach (EmailReader Reader in ReaderList)
			{
				try
				{
					// A null status means the reader has never been dispatched and is treated like
					// a stale one.
					if (Reader.CurrentStatus.IsNull() || (!Reader.CurrentStatus.IsNull() && Reader.CurrentStatus.Value <= dtEvalTime))
					{
						// The new stamp is saved before the message is sent, so a reader is
						// dispatched at most once per ten minutes even if its handler fails.
						Reader.CurrentStatus = DateTime.Now;
						global::ServiceDesk.Common.DataAccess.ProcessEmail.ProcessEmailDataProvider.UpdateEmailReaderStatus(Reader.Id, Reader.CurrentStatus);
						SendMessageOneWay(Reader.Id.ToString(), "ServiceDeskProcessEmail", "ServiceDesk.ProcessEmail", "HandleEmlReader");
					}

					// Queued for each reader, dispatched or not; a reader whose try block throws
					// earlier gets no command.
					cmdList.Enqueue(Common.SetProcEmailReq_Status(Reader.PartitionId, Reader.Id, hermes.HermesHeader.TranID, hermes.HermesHeader.EffectiveID));
				}
				catch (Exception ex)
				{
					// The failure is logged under the default partition, and the loop moves on so
					// one bad reader does not stop the rest.
					global::ServiceDesk.Common.CommonFunctions.LogException(global::ServiceDesk.Common.ServiceDeskLogs.Transaction, Helpers.DefaultsHelper.GetDefaultPartition(), ex, "Error walking email readers");
					continue;
				}
			}
		}
	}
}

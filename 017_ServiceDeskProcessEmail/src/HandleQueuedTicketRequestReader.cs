/*
 * Plugin step that turns queued ticket requests into incidents. Process loads defaults for every
 * partition once and passes a configured maximum when fetching queued requests. It wraps each
 * request, with its partition's alarm procedure IDs and service desk names, in a TicRequestMessage
 * for ProcessTicketRequest. That method runs the mapping and duplicate procedures first. It then
 * either deserializes the request's incident XML and creates the ticket or marks the request
 * cancelled, and records the outcome on the queued request. A status default is refreshed at most
 * every five minutes during the loop and written once more afterwards.
 */
using ServiceDesk.Common.enums;
using ServiceDesk.Common.DataAccess;
using System;
using System.Linq;
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Data;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Common;
using ServiceDesk.Common.DataAccess.Defaults;
using ServiceDesk.Common.DataAccess.ProcessEmail;

namespace ServiceDesk.ProcessEmail
{
    public class HandleQueuedTicketRequestReader : GenericPluginBase
    {
        public override bool Initialize()
        {
            return base.Initialize();
        }

        public override bool Process()
        {
            // get default map
            var defaultsMap = Common.LoadPartitionDefaults();

            var lastStatusUpdateTime = DateTime.Now;
            var statusUpdateInterval = TimeSpan.FromMinutes(5); // update status time in DefaultsByOrg once every 5 minutes

            // get max number of requests
            var record = DefaultsDataProvider.GetDefault(PartitionID, ServiceDesk.Common.enums.defaults.MaxTicRequestsQueue);
            var maxRequests = CommonStrings.Default_MaxTicRequests;
            if (record != null)
            {
                // The configured value replaces the built-in maximum only when a default record
                // exists.
                maxRequests = record.FindValue("value", maxRequests);
            }

            var dataObject = ProcessEmailDataProvider.GetTicketRequests(PartitionID, maxRequests);
            if (dataObject != null)
            {
                foreach (var dataRecord in dataObject.DataRecord)
                {
                    try
                    {
                        //resolve partition ID
                        var pid = dataRecord.FindValue("partitionID", 1m);

                        // resolve default service desk name
                        PartitionDefaults defaults;
                        // A partition with no loaded defaults gets an empty PartitionDefaults for
                        // this request only; it is not added to the map.
                        if (!defaultsMap.TryGetValue(pid, out defaults))
                        {
                            defaults = new PartitionDefaults(pid);
                        }

                        // Missing procedure IDs become -1, which ProcessTicketRequest ignores
                        // because it copies only values above zero.
                        var ticRMgs = new TicRequestMessage
                        {
                            PartitionID = pid,
                            AlarmDupProc = (defaults.AlarmDupProc != null) ? defaults.AlarmDupProc.Value : -1,
                            AlarmMapProc = (defaults.AlarmMapProc != null) ? defaults.AlarmMapProc.Value : -1,
                            AlarmServiceDesk = defaults.AlarmServiceDesk,
                            DefaultServiceDesk = defaults.DefaultServiceDesk,
                            dataRecord = dataRecord
                        };

                        ProcessTicketRequest(ticRMgs);
                    }
                    catch (Exception ex)
                    {
                        // An error on one record is logged and the loop continues with the next
                        // record.
                        CommonFunctions.LogException(1m, ex, "Error processing TicketRequest");
                    }

                    // This runs after every record, whether it succeeded or not, but writes only
                    // once the interval has elapsed.
                    updateStatusTime(statusUpdateInterval, ref lastStatusUpdateTime);
                }
            }

            // Update regDefault value to be later checked by ProcWatcher
            DefaultsDataProvider.AddEditDefault(1m, "", ServiceDesk.Common.enums.defaults.RegKeyHandleAlarms, "Handle Alarms");
            return true;
        }

        /// <summary>
        /// Writes the current time to the RegKeyHandleAlarms default when the last write is at
        /// least processSpan old, and updates the caller's timestamp through ref. Example: last
        /// write 10:00 with a 5-minute span; at 10:04 the cutoff is 9:59 and nothing happens, at
        /// 10:05 the cutoff is 10:00 and the write occurs. Failures are logged and do not stop
        /// processing.
        /// </summary>
        private void updateStatusTime(TimeSpan processSpan, ref DateTime dtLastUpdate)
        {
            try
            {
                var dtCompare = DateTime.Now.Subtract(processSpan);

                if (dtLastUpdate <= dtCompare)
                {
                    dtLastUpdate = DateTime.Now;

                    DefaultsDataProvider.AddEditDefault(1m, dtLastUpdate.ToString(), ServiceDesk.Common.enums.defaults.RegKeyHandleAlarms, "Handle Alarms");
                }
            }
            catch (Exception ex)
            {
                CommonFunctions.LogException(1m, ex, "Error updating Default table");
            }
        }

        public void ProcessTicketRequest(TicRequestMessage ticRMsg)
        {
            Incident newIncident = null;

            // A fresh defaults object is built from the message values instead of being taken from
            // the map, so only the fields copied below are set.
            var defaults = new PartitionDefaults(ticRMsg.PartitionID);

            try
            {
                var info = new ReceiptContext(ticRMsg.dataRecord, false);

                if (ticRMsg.AlarmDupProc > 0)
                {
                    defaults.AlarmDupProc = ticRMsg.AlarmDupProc;
                }

                if (ticRMsg.AlarmMapProc > 0)
                {
                    defaults.AlarmMapProc = ticRMsg.AlarmMapProc;
                }

                defaults.AlarmServiceDesk = ticRMsg.AlarmServiceDesk;
                defaults.DefaultServiceDesk = ticRMsg.DefaultServiceDesk;

                CommonFunctions.LogDebug(ServiceDeskLogs.ProcessAlarming, defaults.PartitionID, "Processing ticket request {0}", info.Ref);

                // The alarm service desk takes priority; the default desk is used only when the
                // alarm desk is null or empty.
                var serviceDesk = defaults.AlarmServiceDesk;
                if (string.IsNullOrEmpty(serviceDesk))
                {
                    serviceDesk = defaults.DefaultServiceDesk;
                }

                hermes.HermesHeader.PartitionId = defaults.PartitionID.ToString();
                var xmlCommand = ticRMsg.dataRecord.FindValue("xmlCommand", "");

                // Before write something in database, run the proc
                var ticketRequest = new TicketRequest(info, this, serviceDesk);

                CommonFunctions.LogDebug(ServiceDeskLogs.ProcessAlarming, defaults.PartitionID, "Executing procedures for ticket request");
                // The procedures run before any XML is parsed or any ticket is written. The
                // receipt context's cancel flag is read only after this call returns.
                ticketRequest.ExecuteProcedures(this, defaults.AlarmMapProc, defaults.AlarmDupProc);

                if (!info.CancelTicketCreation)
                {
                    var ser = typeof(Incident).GetXmlSerializer();
                    var tr = new System.Xml.XmlTextReader(xmlCommand, System.Xml.XmlNodeType.Document, null);
                    // A null resolver keeps the reader from fetching external resources named in
                    // the XML.
                    tr.XmlResolver = null;
                    var ticket = (Incident)ser.Deserialize(tr);

                    ticketRequest.HandleTicketRequest(out newIncident, ticket, this);

                    // On success, the request identified by info.Ref is updated with the new
                    // incident number and ID.
                    ProcessEmailDataProvider.UpdateQueuedTicketRequest(info.Ref, newIncident.IncidentNumber, newIncident.id);
                }
                else
                {
                    // Cancellation is recorded with the text Cancelled and -2000 in place of an
                    // incident ID.
                    ProcessEmailDataProvider.UpdateQueuedTicketRequest(info.Ref, "Cancelled", -2000m);
                }
            }
            catch (Exception ex)
            {
                // The message text records whether an incident number had been assigned before the
                // failure.
                var incidentNumber = (newIncident == null || string.IsNullOrEmpty(newIncident.IncidentNumber)) ?
                    "no ticket created" : "ticket " + newIncident.IncidentNumber + " was not created";
                var msg = string.Format("Error processing a ticket request ({0})", incidentNumber);
                var tid = ticRMsg.dataRecord.FindValue("ID", string.Empty);

                // Errors whose message contains "Timeout expired" are logged as warnings saying
                // the request will be retried; all other errors are logged as exceptions.
                if (ex.Message.Contains("Timeout expired"))
                {
                    CommonFunctions.LogWarn(ServiceDeskLogs.ProcessAlarming, defaults.PartitionID, "Timeout processing TicketRequest message: will retry '{0}' ({1}) : {2}.",
                               tid, incidentNumber, ex.Message);
                }
                else
                {
                    CommonFunctions.LogException(ServiceDeskLogs.ProcessAlarming, defaults.PartitionID, ex,
                               "Error processing TicketRequest message '{0}' ({1}) : {2}.", tid, incidentNumber, ex.Message);
                }

                msg += " : " + ex.Message;
                // The message is cut to at most 2000 characters before it goes to the admin log.
                if (msg.Length > 2000) { msg = msg.Substring(0, 2000); }

                CommonDataProvider.AddAdminLogEntry(msg);

                // The failure is written back only when the record has an ID, and the incident
                // number is included when one exists.
                if (!string.IsNullOrEmpty(tid))
                {
                    if (newIncident != null && !newIncident.IncidentNumber.IsNullOrEmpty())
                    {
                        ProcessEmailDataProvider.UpdateQueuedTicketRequest(true, tid, ex.Message, newIncident.IncidentNumber);
                    }
                    else
                    {
                        ProcessEmailDataProvider.UpdateQueuedTicketRequest(true, tid, ex.Message, string.Empty);
                    }
                }
            }
        }
    }
}

/*
 * Reverses time tracking entries for deleted incidents or notes. Initialize deserializes an
 * IncidentDeleteCmnd from the request XML into a field. Process reads time entries per incident ID
 * or per note ID and hands each batch to HandleDataObject. HandleDataObject turns each record into
 * a WorkOrderNote with negated hours. UpdateTimeEvents expands that note into an
 * IncidentTimeEvent, adds task, customer and work order line item IDs looked up through
 * ADODataManager, and serializes and routes the event to time tracking. Failures are logged at
 * each level rather than thrown, so Process reports success either way.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;
using Pridavex.AppFoundation.Common;
using ServiceDesk.Common;
using System.Xml;
using ServiceDesk.Common.Models;
using ServiceDesk.Common.DataAccess.Incidents;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using Pridavex.Model.TimeEvent;
using ServiceDesk.Common.DataAccess;


namespace Pridavex.ServiceDesk
{
    public class DeleteTimeTrackingEntries : Hermes.TransactionGenericBase
    {
        /// <summary>
        /// Set by Initialize and read by Process, so Initialize has to run first.
        /// </summary>
        IncidentDeleteCmnd inDeleteCmd;

        public override bool Initialize()
        {
            var serializer = typeof(IncidentDeleteCmnd).GetXmlSerializer();
            var reader = new XmlTextReader(hermes.MTTransaction.Request.Data, XmlNodeType.Document, null);
            inDeleteCmd = (IncidentDeleteCmnd)serializer.Deserialize(reader);
            return base.Initialize();
        }

        public override bool Process()
        {
            DataObject notesDo = new DataObject();


            try
            {
                // Incidents takes precedence: when it is non-null, Notes is ignored even if it is
                // also set.
                if (inDeleteCmd.Incidents != null)
                {
                    foreach (string incidentId in inDeleteCmd.Incidents)
                    {
                        // Each incident has its own try, so a failed lookup is logged and the loop
                        // moves on to the next incident.
                        try
                        {
                            notesDo = IncidentsDataProvider.getTimeEntries(incidentId, inDeleteCmd.partitionId);
                            HandleDataObject(notesDo);
                        }
                        catch (Exception ex)
                        {
                            Pridavex.Application.Log.Exception("Failed Getting Time Entries for Incident.", ex);
                        }
                    }

                    // After all incidents are handled, the carried XML command is forwarded; with
                    // 3 incidents it goes through SendMessage, with 4 or more through
                    // SendMessageOneWay.
                    if (!string.IsNullOrEmpty(inDeleteCmd.XmlCommand))
                    {
                        if (inDeleteCmd.Incidents.Length < 4)
                        {
                            SendMessage(inDeleteCmd.XmlCommand, "BackendTransaction",
                                "Common", "Write");
                        }
                        else
                        {
                            SendMessageOneWay(inDeleteCmd.XmlCommand, "BackendTransaction",
                                "Common", "Write");
                        }
                    }
                }
                else if(inDeleteCmd.Notes != null)
                { 
                    // Unlike the incident loop, there is no per-note catch here, so an exception
                    // for one note skips the remaining notes and lands in the outer catch.
                    foreach (decimal noteId in inDeleteCmd.Notes)
                    {
                        notesDo = IncidentsDataProvider.getTimeEntries(noteId, inDeleteCmd.partitionId);
                        HandleDataObject(notesDo);
                    }
                }
            }
            catch (Exception ex)
            {
                Pridavex.Application.Log.Exception("Failed Getting and Resending Missing Notes.", ex);
            }

            // Returns true even after errors, since every failure above is only logged.
            return true;
        }

        /// <summary>
        /// Loop through the passed in data object and Disperse notes to time tracking.
        /// </summary>
        private void HandleDataObject(DataObject doNotes)
        {
            // Each record's failure is caught separately, so the remaining records are still sent.
            foreach (DataRecord drNote in doNotes.DataRecord)
            {
                try
                {
                    string noteText = drNote.GetStringField("sdNote");
                    bool billable = drNote.GetBooleanField("billable");
                    DateTime editTimestamp = drNote.GetDateTimeField("incidentEditDateTime");
                    bool hidden = drNote.GetBooleanField("hiddenFlag");
                    decimal hoursWorked = drNote.GetNumberField("sdHoursWorked");
                    decimal noteId = drNote.GetNumberField("noteId");
                    // Empty optional fields become "0", and TryParse leaves 0 when the text does
                    // not parse, so missing or unparsable override rate, work order and resource
                    // type values all end up as 0.
                    string strOverrideRate = string.IsNullOrEmpty(drNote.GetStringField("overrideRate")) ? "0" : drNote.GetStringField("overrideRate");
                    decimal overrideRate = 0;
                    decimal.TryParse(strOverrideRate, out overrideRate);
                    decimal incidentId = drNote.GetNumberField("incidentId"); //we now need to do this without a readincident
                    string incidentNumber = drNote.GetStringField("ref");
                    string incidentOrganization = drNote.GetStringField("organization");
                    string strWorkOrderIdNumber = string.IsNullOrEmpty(drNote.GetStringField("workOrderDetailFK")) ? "0" : drNote.GetStringField("workOrderDetailFK");
                    decimal workOrderIdNumber = 0;
                    decimal.TryParse(strWorkOrderIdNumber, out workOrderIdNumber);
                    string strresourceType = string.IsNullOrEmpty(drNote.GetStringField("resourceTypeFK")) ? "0" : drNote.GetStringField("resourceTypeFK");
                    decimal resourceType = 0;
                    decimal.TryParse(strresourceType, out resourceType);
                    // Service billing integration is sent as false from this path.
                    bool EnableServiceBilling = false;

                    // Create a note object to pass to time tracking.
                    WorkOrderNote note = new WorkOrderNote
                    {
                        IncludeOnInvoice = true,
                        IncludeOnInvoiceSpecified = true,
                        ResourceTypeID = resourceType,
                        ResourceTypeIDSpecified = true,
                        Text = noteText,
                        Billable = billable,
                        BillableSpecified = true,
                        DateStarted = editTimestamp,
                        DateStartedSpecified = true,
                        Hidden = hidden,
                        HoursWorked = hoursWorked * new decimal(-1), // Need to put a negative on it so its subtracted.
                        HoursWorkedSpecified = true,
                        id = noteId,
                        idSpecified = true,
                        OverrideBillRate = overrideRate,
                        OverrideBillRateSpecified = (overrideRate > 0)?true:false
                    };
                    // OverrideBillRateSpecified is true only for a rate above 0, so a 0 rate is
                    // left out of the event.
                    UpdateTimeEvents(note, incidentId, incidentNumber, incidentOrganization, workOrderIdNumber,
                            EnableServiceBilling);
                    // This line runs even when routing failed, because UpdateTimeEvents catches
                    // its own send errors.
                    CommonFunctions.LogDebug(Partition, "Delete the Time event for Incident Ref: {0}, NoteId: {1}",incidentNumber,note.id.ToString());
                }
                catch (Exception ex)
                {
                    Pridavex.Application.Log.Exception("Failed to delete time tracking event", ex);
                }

            }
        }

        /// <summary>
        /// Send the time tracking for Delete.
        /// </summary>
        private void UpdateTimeEvents(Note note, decimal incidentId, string incidentNumber, string incidentOrganization, decimal incidentWorkOrderId, bool EnableServiceBilling)
        {
            Pridavex.Application.Log.Debug(Pridavex.Application.DebugLogLevel.FINE, "ReSending note text to time tracking Incident: {0}, noteId: {1}", incidentNumber, note.id.ToString());
            // The Specified flags mark which optional values the serialized event carries.
            var incidentEvent = new IncidentTimeEvent
            {
                incidentActivityId = note.id,
                incidentActivityIdSpecified = true,
                serviceBillingIntergration = EnableServiceBilling,
                billable = note.Billable,
                billableSpecified = note.BillableSpecified,
            };

            // add day selector hours to eventMinutes
            if (note.HoursWorkedSpecified)
            {
                // The already negated hours become minutes: sdHoursWorked of 1.5 arrives as -1.5
                // and gives -90.
                incidentEvent.durationInMinutes = note.HoursWorked * 60;
            }

            // HTML encode the note text
            if (!string.IsNullOrEmpty(note.Text))
            {
                //need to encode the < and > for time tracking
                incidentEvent.Note = note.Text.Replace("<", "&lt;").Replace(">", "&gt;").Replace("&nbsp;", " ");
            }
            else
            {
                // Null or empty text is sent as an empty string rather than omitted.
                incidentEvent.Note = string.Empty;
            }

            incidentEvent.source = TimeSenderSource.Incident;
            incidentEvent.eventType = TimeEventType.Labor;
            incidentEvent.eventTypeSpecified = true;

            // Falls back to the note's Timestamp when DateStarted still holds DateTime.MinValue.
            incidentEvent.startDate = (note.DateStarted == DateTime.MinValue) ? note.Timestamp : note.DateStarted;

            incidentEvent.incidentId = incidentId;
            incidentEvent.@ref = incidentNumber;
            if (!string.IsNullOrEmpty(note.sessionTimeID))
            {
                // decimal.Parse throws on a non-numeric value; nothing here catches it, so it
                // reaches the per-record catch in HandleDataObject.
                incidentEvent.sessionTimerId = decimal.Parse(note.sessionTimeID);
                incidentEvent.sessionTimerIdSpecified = true;
            }


            // Handle task note
            if (note.TaskNumberSpecified)
            {
                // The task reference joins the incident number and task number with a dot, for
                // example incident ABC and task 2 give ABC.2, looked up in sdTaskDetail for this
                // partition.
                string taskRef = incidentNumber + "." + note.TaskNumber.ToString();

                // Need the task identifier here
                ADODataManager.ClearParameterCache();
                ADODataManager.AddParameter("@partitionID", System.Data.SqlDbType.Decimal,
                    System.Data.ParameterDirection.Input, 26, hermes.HermesHeader.PartitionId);
                ADODataManager.AddParameter("@TaskRef", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, taskRef);
                object id = ADODataManager.ExecuteScalar("SELECT id FROM kasadmin.sdTaskDetail WHERE ref=@TaskRef AND partitionID=@partitionID", System.Data.CommandType.Text);
                // With no matching task, the task ID stays unset.
                if (id != null)
                {
                    incidentEvent.incidentTaskId = (decimal)id;
                    incidentEvent.incidentTaskIdSpecified = true;
                }
            }

            // Only a WorkOrderNote contributes line item, resource type, activity type, invoice
            // and rate fields; other Note types skip this block.
            WorkOrderNote woNote = note as WorkOrderNote;

            if (woNote != null)
            {
                if (woNote.WorkOrderActivityIDSpecified)
                {
                    incidentEvent.lineItemId = woNote.WorkOrderActivityID;
                    incidentEvent.lineItemIdSpecified = true;
                }

                if (woNote.ResourceTypeIDSpecified)
                {
                    incidentEvent.resourceTypeId = woNote.ResourceTypeID;
                    incidentEvent.resourceTypeIdSpecified = true;
                }

                if (woNote.ActivityTypeIDSpecified)
                {
                    incidentEvent.activityTypeId = woNote.ActivityTypeID;
                    incidentEvent.activityTypeIdSpecified = true;
                }

                // Show on invoice flag.
                if (woNote.IncludeOnInvoiceSpecified)
                {
                    incidentEvent.showNoteOnInvoice = woNote.IncludeOnInvoice;
                    incidentEvent.showNoteOnInvoiceSpecified = true;
                }

                // Bill rate override
                if (woNote.OverrideBillRateSpecified)
                {
                    incidentEvent.overrideRate = woNote.OverrideBillRate;
                    incidentEvent.overrideRateSpecified = true;
                }
            };

            // Check for work order/service billing organization
            if (!string.IsNullOrEmpty(incidentOrganization) )
            {

                // The cache is cleared before each lookup group so parameters from an earlier
                // query are not carried into this one.
                ADODataManager.ClearParameterCache();
                string PSActivatedFlag = "N";
                string PSStatus = "N";
                ADODataManager.AddParameter("@partitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, hermes.HermesHeader.PartitionId);
                // The loop keeps the last row's values; with no row both stay "N" and the customer
                // lookup is skipped.
                using (System.Data.SqlClient.SqlDataReader localReader = ADODataManager.ExecuteDataReader("SELECT activatedFlag, status FROM dbo.partnerApp WHERE partitionId=@PartitionID AND id=42", System.Data.CommandType.Text))
                {
                    while (localReader.Read())
                    {
                        PSActivatedFlag = (string)localReader["activatedFlag"];
                        PSStatus = (string)localReader["status"];
                    }
                    localReader.Close();
                }
                if (PSStatus.Equals("Installed") && PSActivatedFlag.Equals("Y"))
                {

                    // @partitionID, added before the partnerApp query, is still in the cache, so
                    // the customer query uses it alongside @orgName.
                    ADODataManager.AddParameter("@orgName", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, incidentOrganization);
                    object cusId = ADODataManager.ExecuteScalar("SELECT customerID FROM psa.customer c inner join kasadmin.org o on c.orgId=o.id WHERE o.REF=@orgName and o.partitionID=@partitionID and c.Archived = 0", System.Data.CommandType.Text);
                    // A null or DBNull result leaves orgCustomerFK unset.
                    if (cusId != null && cusId != System.DBNull.Value)
                    {
                        incidentEvent.orgCustomerFK = (decimal)cusId;
                        incidentEvent.orgCustomerFKSpecified = true;
                    }
                }
            }

            // Check for bill services work order.
            if (incidentWorkOrderId > 0)
            {
                ADODataManager.ClearParameterCache();
                ADODataManager.AddParameter("@workOrderNumber", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, incidentWorkOrderId);
                ADODataManager.AddParameter("@partitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, hermes.HermesHeader.PartitionId);
                // Takes the most recently created item of the work order; because this block runs
                // after the WorkOrderNote block, a found ID replaces any lineItemId set from
                // WorkOrderActivityID.
                object lineItemId = ADODataManager.ExecuteScalar("SELECT top 1 woi.id FROM ksb.workOrders wo join KSB.workorderitems woi on woi.workOrderId=wo.id WHERE wo.id=@workOrderNumber AND wo.partitionID=@partitionID  order by woi.createdDate desc", System.Data.CommandType.Text);

                if (lineItemId != null && lineItemId != System.DBNull.Value)
                {
                    incidentEvent.lineItemId = (decimal)lineItemId;
                    incidentEvent.lineItemIdSpecified = true;
                    incidentEvent.workOrderId = incidentWorkOrderId;
                    incidentEvent.workOrderIdSpecified = true;
                }
                else
                {
                    Pridavex.Application.Log.Debug(Pridavex.Application.DebugLogLevel.BASIC,
                        "Failed to find a work order '{0}' for incident '{1}'", incidentWorkOrderId, incidentNumber);
                }
            }

            // write out the request/response
            Pridavex.Application.Log.SaveRequestResponse(incidentEvent, null);

            // Send message to Time tracking
            string xmlCmd = SerializeToString<Pridavex.Model.TimeEvent.TimeEvent>(incidentEvent);
            CommonFunctions.LogDebug(Partition, "Delete Time Event Sent, Payload: {0}", xmlCmd);
            try
            {
                // Routing errors are logged and not rethrown, so the caller moves on to the next
                // record.
                RouteMessage(xmlCmd, "kTimeTracking",
                    "ServiceDeskTime");
            }
            catch (Exception ex)
            {
                Pridavex.Application.Log.Exception("Failed to send delete time tracking event", ex);
            }

        }


        /// <summary>
        /// Produces indented XML text in a StringBuilder; the writer is closed, which flushes its
        /// output, before the builder is read.
        /// </summary>
        private string SerializeToString<T>(T objectToSerialize)
        {
            StringBuilder sb = new StringBuilder();
            XmlSerializer ser = typeof(T).GetXmlSerializer();
            var settings = new XmlWriterSettings
            {
                Encoding = Encoding.UTF8,
                Indent = true,
            };

            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                ser.Serialize(writer, objectToSerialize);
                writer.Close();
            }
            return sb.ToString();
        }

    }
}

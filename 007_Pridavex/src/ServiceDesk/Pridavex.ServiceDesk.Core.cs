/*
 * Resends time tracking events for service desk notes, and imports or exports service desk message
 * templates. RecreateTimeEntries reads a selector from the transaction request in Initialize. In
 * Process it fetches the matching note records, builds a work order note from each row and passes
 * it to UpdateTimeEvents. UpdateTimeEvents adds task, customer and work order line item ids from
 * the database to an incident time event, then serializes the event to XML and routes it onward.
 * rMessageTemplateImportExport deserializes a template list and adds or replaces each template
 * through a transaction, or reads templates by reference and serializes them to a writer; both
 * directions return per-template error messages. Both classes share ADODataManager's parameter
 * cache, so each query clears and sets its parameters just before it runs.
 */
using System;

namespace Pridavex.ServiceDesk
{
    /// <summary>
    /// Initialize must run before Process, because Process picks one of three lookups from the
    /// fields that Initialize sets. The incident reference takes precedence over the note id, and
    /// the note id takes precedence over the date.
    /// </summary>
    public class RecreateTimeEntries : Hermes.TransactionGenericBase
    {
        /// <summary>
        /// Parses the request data into one selector. For "IncidentRef:ABC-7" the 12-character
        /// prefix is dropped, leaving "ABC-7". For "NoteId:315" the 7-character prefix is dropped
        /// and 315 is parsed. Any other text is parsed as a date. base.Initialize runs and its
        /// result is returned even when parsing throws, because the catch only logs.
        /// </summary>
        public override bool Initialize()
        {
            try
            {
                Pridavex.Application.Log.Debug(0, "Enter RecreateTimeEntries Initialize. Data: {0}", hermes.MTTransaction.Request.Data);
                if (!string.IsNullOrEmpty(this.hermes.MTTransaction.Request.Data))
                {
                    if (this.hermes.MTTransaction.Request.Data.StartsWith("IncidentRef:"))
                    {
                        this._incidentRef = this.hermes.MTTransaction.Request.Data.Substring(12, this.hermes.MTTransaction.Request.Data.Length - 12);
                    }
                    else if (this.hermes.MTTransaction.Request.Data.StartsWith("NoteId:"))
                    {
                        string noteIdString = this.hermes.MTTransaction.Request.Data.Substring(7, this.hermes.MTTransaction.Request.Data.Length - 7);
                        // A note id that fails to parse leaves _noteId at zero, so Process falls
                        // through to the date lookup with the default date.
                        decimal.TryParse(noteIdString, out _noteId);
                    }
                    else
                    {
                        // DateTime.TryParse always assigns its out argument, so text that is not a
                        // date sets _sinceWhen to DateTime.MinValue and replaces the field's
                        // default.
                        DateTime.TryParse(this.hermes.MTTransaction.Request.Data, out this._sinceWhen);
                    }
                }
                this.hermes.MTTransaction.Request.Data = null;
            }
            catch(Exception ex)
            {
                Pridavex.Application.Log.Exception("Failed on Initialize() in RecreateTimeEntries.", ex);
            }
            return base.Initialize();
        }

        /// <summary>
        /// Always returns true; fetch failures and per-note failures are logged, not rethrown. The
        /// record list is read twice: first to log the incident and note ids being processed, then
        /// again to build and send each event.
        /// </summary>
        public override bool Process()
        {
            Pridavex.Model.Interaction.DataObject dataObj = new Pridavex.Model.Interaction.DataObject();
            System.Collections.Generic.List<Pridavex.Model.ServiceDesk.Note> notesOnError = new System.Collections.Generic.List<Pridavex.Model.ServiceDesk.Note>();

            try
            {
                if (!string.IsNullOrEmpty(_incidentRef))
                {
                    // decimal.Parse throws if the partition id in the header is not numeric. The
                    // outer catch logs that, and dataObj stays the empty object created above.
                    dataObj = global::ServiceDesk.Common.DataAccess.Incidents.IncidentsDataProvider.getMissingTimeEntries(_incidentRef, decimal.Parse(this.hermes.HermesHeader.PartitionId));
                }
                else if (_noteId > 0)
                {
                    dataObj = global::ServiceDesk.Common.DataAccess.Incidents.IncidentsDataProvider.getMissingTimeEntries(_noteId);
                }
                else
                {
                    dataObj = global::ServiceDesk.Common.DataAccess.Incidents.IncidentsDataProvider.getMissingTimeEntries(_sinceWhen);
                }
                System.Text.StringBuilder sb = new System.Text.StringBuilder("Processing the following Incidents:" + System.Environment.NewLine);
                foreach (Pridavex.Model.Interaction.DataRecord dr in dataObj.DataRecord)
                {
                    decimal noteId = dr.GetNumberField("noteId");
                    string incidentRefNo = dr.GetStringField("ref");
                    sb.AppendLine(string.Format("  {0}     {1}", incidentRefNo, noteId));
                }
                Pridavex.Application.Log.Debug(0, sb.ToString());

            }
            catch (Exception ex)
            {
                Pridavex.Application.Log.Exception("Failed Getting and Resending Missing Notes.", ex);
            }
            // Each record has its own try block, so a malformed row or a failed send skips only
            // that note.
            foreach (Pridavex.Model.Interaction.DataRecord dr in dataObj.DataRecord)
            {
                try
                {
                    string noteText = dr.GetStringField("sdNote");
                    bool billable = dr.GetBooleanField("billable");
                    DateTime timestamp = dr.GetDateTimeField("incidentEditDateTime");
                    bool hidden = dr.GetBooleanField("hiddenFlag");
                    decimal hoursWorked = dr.GetNumberField("sdHoursWorked");
                    decimal noteId = dr.GetNumberField("noteId");
                    // An empty override rate becomes "0", and a rate that fails to parse also ends
                    // as 0. OverrideBillRateSpecified is true only for a positive rate: "12.5"
                    // sends 12.5, while "0" sends no override.
                    string rate = string.IsNullOrEmpty(dr.GetStringField("overrideRate")) ? "0" : dr.GetStringField("overrideRate");
                    decimal overRideRate = 0;
                    decimal.TryParse(rate, out overRideRate);
                    bool noteHidden = dr.GetBooleanField("hiddenFlag");
                    decimal incidentId = dr.GetNumberField("incidentId");
                    string incidentNumber = dr.GetStringField("ref");
                    string orgName = dr.GetStringField("organization");
                    // Empty work order and resource type keys default to 0. A zero work order id
                    // makes UpdateTimeEvents skip the work order line item lookup.
                    string woNoStr = string.IsNullOrEmpty(dr.GetStringField("workOrderDetailFK")) ? "0" : dr.GetStringField("workOrderDetailFK");
                    decimal incidentWorkOrderId = 0;
                    decimal.TryParse(woNoStr, out incidentWorkOrderId);

                    string resourceTypeStr = string.IsNullOrEmpty(dr.GetStringField("resourceTypeFK")) ? "0" : dr.GetStringField("resourceTypeFK");
                    decimal resourceTypeId = 0;
                    decimal.TryParse(resourceTypeStr, out resourceTypeId);
                    bool enableServiceBilling = dr.GetBooleanField("enableServiceBilling");
                    // The note is always marked for invoice and for a resource type, even when the
                    // type is 0, so both values reach the event through the WorkOrderNote branch
                    // of UpdateTimeEvents.
                    Pridavex.Model.ServiceDesk.WorkOrderNote note = new Pridavex.Model.ServiceDesk.WorkOrderNote()
                    {
                        IncludeOnInvoice = true,
                        IncludeOnInvoiceSpecified = true,
                        ResourceTypeID = resourceTypeId,
                        ResourceTypeIDSpecified = true,
                        Text = noteText,
                        Billable = billable,
                        BillableSpecified = true,
                        DateStarted = timestamp,
                        DateStartedSpecified = true,
                        Hidden = hidden,
                        HoursWorked = hoursWorked,
                        HoursWorkedSpecified = true,
                        id = noteId,
                        idSpecified = true,
                        OverrideBillRate = overRideRate,
                        OverrideBillRateSpecified = overRideRate > 0
                    };

                    UpdateTimeEvents(note, incidentId, incidentNumber, orgName, incidentWorkOrderId, enableServiceBilling);
                    Pridavex.Application.Log.Debug(0, "Resent the Time event for Incident Ref: {0}, NoteId: {1}", incidentNumber, note.id.ToString());



                }
                catch (Exception ex)
                {
                    Pridavex.Application.Log.Exception("Failed to ReSend time tracking event", ex);
                }
            }
            return true;
        }

        /// <summary>
        /// Default cut-off used by the date lookup when the request carries no data, or when the
        /// note id branch parses to zero.
        /// </summary>
        private System.DateTime _sinceWhen = new DateTime(2012, 06, 01);
        private string _incidentRef = "";
        private decimal _noteId = 0;



        /// <summary>
        /// Routine to Create and Send Time Event message to time tracking server
        /// </summary>
        /// <param name="note"></param>
        /// <param name="incidentId"></param>
        /// <param name="incidentNumber"></param>
        /// <param name="incidentOrganization"></param>
        /// <param name="incidentWorkOrderId"></param>
        /// <param name="EnableServiceBilling"></param>
        private void UpdateTimeEvents(Pridavex.Model.ServiceDesk.Note note, decimal incidentId, string incidentNumber, string incidentOrganization, decimal incidentWorkOrderId, bool EnableServiceBilling)
        {
            // Builds the event in a fixed order: note fields, then the task id, then WorkOrderNote
            // fields, then the customer, then the work order lookup, which overwrites any line
            // item id taken from the note. The event is logged and serialized before routing.
            // Routing errors are logged rather than thrown, but database errors before that point
            // propagate to the caller's per-record catch.
            Pridavex.Application.Log.Debug(Pridavex.Application.DebugLogLevel.Level1, "ReSending note text to time tracking Incident: {0}, noteId: {1}", incidentNumber, note.id.ToString());
            object id;
            Pridavex.Model.TimeEvent.IncidentTimeEvent incEvent = new Pridavex.Model.TimeEvent.IncidentTimeEvent();
            incEvent.serviceBillingIntergration = EnableServiceBilling;
            incEvent.incidentActivityId = note.id;
            incEvent.incidentActivityIdSpecified = true;

            incEvent.billable = note.Billable;
            incEvent.billableSpecified = note.BillableSpecified;

            if (note.HoursWorkedSpecified)
            {
                // Hours are converted to minutes; for example, 1.25 hours gives 75.
                incEvent.durationInMinutes = note.HoursWorked * 60;
            }

            if (!string.IsNullOrEmpty(note.Text))
            {
                // Angle brackets are escaped before the non-breaking-space entity is replaced, so
                // an escaped "&lt;" in the text is not altered again.
                incEvent.Note = note.Text.Replace("<", "&lt;").Replace(">", "&gt;").Replace("&nbsp;", " ");
            }
            else
            {
                incEvent.Note = string.Empty;
            }

            incEvent.source = Pridavex.Model.TimeEvent.TimeSenderSource.Service_Desk;
            incEvent.eventType = Pridavex.Model.TimeEvent.TimeEventType.Activity;
            incEvent.eventTypeSpecified = true;
            // A DateStarted left at DateTime.MinValue means no start was set, so the note's
            // Timestamp is used instead.
            incEvent.startDate = note.DateStarted == DateTime.MinValue ? note.Timestamp : note.DateStarted;

            incEvent.incidentId = incidentId;
            incEvent.@ref = incidentNumber;

            if (!string.IsNullOrEmpty(note.sessionTimeID))
            {
                // decimal.Parse throws on a non-numeric session timer id, which aborts this event.
                incEvent.sessionTimerId = decimal.Parse(note.sessionTimeID);
                incEvent.sessionTimerIdSpecified = true;
            }

            if (note.TaskNumberSpecified) // task, or the entire incident?
            {
                // A task reference is the incident reference plus a dot and the task number; for
                // example, incident "ABC-7" with task 3 gives "ABC-7.3".
                string taskRef = incidentNumber + "." + note.TaskNumber.ToString();
                ADODataManager.ClearParameterCache();
                ADODataManager.AddParameter("@partitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, (object)this.hermes.HermesHeader.PartitionId);
                ADODataManager.AddParameter("@TaskRef", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, (object)taskRef);
                id = ADODataManager.ExecuteScalar("SELECT id FROM kasadmin.sdTaskDetail WHERE ref=@TaskRef AND partitionID=@partitionID", System.Data.CommandType.Text);
                // ExecuteScalar returns null when no task row matches, and the task id is then
                // left unspecified.
                if (id != null)
                {
                    incEvent.incidentTaskId = (decimal)id;
                    incEvent.incidentTaskIdSpecified = true;
                }
            }

            // Only WorkOrderNote carries the line item, resource, activity, invoice and
            // override-rate fields. Each is copied only when its Specified flag is set, so unset
            // values stay out of the XML.
            Pridavex.Model.ServiceDesk.WorkOrderNote woNote = note as Pridavex.Model.ServiceDesk.WorkOrderNote;
            if (woNote != null)
            {
                if (woNote.WorkOrderActivityIDSpecified)
                {
                    incEvent.lineItemId = woNote.WorkOrderActivityID;
                    incEvent.lineItemIdSpecified = true;
                }
                if (woNote.ResourceTypeIDSpecified)
                {
                    incEvent.resourceTypeId = woNote.ResourceTypeID;
                    incEvent.resourceTypeIdSpecified = true;
                }
                if (woNote.ActivityTypeIDSpecified)
                {
                    incEvent.activityTypeId = woNote.ActivityTypeID;
                    incEvent.activityTypeIdSpecified = true;
                }
                if (woNote.IncludeOnInvoiceSpecified)
                {
                    incEvent.showNoteOnInvoice = woNote.IncludeOnInvoice;
                    incEvent.showNoteOnInvoiceSpecified = true;
                }
                if (woNote.OverrideBillRateSpecified)
                {
                    incEvent.overrideRate = woNote.OverrideBillRate;
                    incEvent.overrideRateSpecified = true;
                }
            }

            // if the service billing integration is installed and the object contains an 
            // organization, get a customer from the service billing db
            if (!string.IsNullOrEmpty(incidentOrganization))
            {
                ADODataManager.ClearParameterCache();
                string activatedFlag = "N";
                string status = "N";
                ADODataManager.AddParameter("@partitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, (object)this.hermes.HermesHeader.PartitionId);
                // If several rows are returned, the values from the last row are kept. With no
                // row, both values stay "N" and the customer lookup is skipped.
                System.Data.SqlClient.SqlDataReader dr = ADODataManager.ExecuteDataReader("SELECT activatedFlag, status FROM dbo.partnerApp WHERE partitionId=@PartitionID AND id=42",System.Data.CommandType.Text);
		        try
		        {
			        while (dr.Read())
			        {
				        activatedFlag = (string)dr["activatedFlag"];
				        status = (string)dr["status"];
			        }
			        dr.Close();
		        }
		        finally
		        {
			        dr.Dispose();
		        }

                if (status.Equals("Installed") && activatedFlag.Equals("Y"))
                {
                    // The cache is not cleared here, so @partitionID from the partner query is
                    // still present and only @orgName is added. Archived customers are excluded.
                    ADODataManager.AddParameter("@orgName", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, (object)incidentOrganization);
                    id = ADODataManager.ExecuteScalar("SELECT customerID FROM psa.customer c inner join kasadmin.org o on c.orgId=o.id WHERE o.REF=@orgName and o.partitionID=@partitionID and c.Archived = 0", System.Data.CommandType.Text);
                    if (id != null && id != System.DBNull.Value)
                    {
                        incEvent.orgCustomerFK = (decimal)id;
                        incEvent.orgCustomerFKSpecified = true;
                    }
                }
            }

            // This runs last, so the most recently created item of the work order replaces any
            // line item id set from the note. If no item is found, the work order id is not sent
            // and any earlier line item id stays.
            if (incidentWorkOrderId > 0)
            {
                ADODataManager.ClearParameterCache();
                ADODataManager.AddParameter("@workOrderNumber", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, (object)incidentWorkOrderId);
                ADODataManager.AddParameter("@partitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, (object)this.hermes.HermesHeader.PartitionId);
                id = ADODataManager.ExecuteScalar("SELECT top 1 woi.id FROM ksb.workOrders wo join KSB.workorderitems woi on woi.workOrderId=wo.id WHERE wo.id=@workOrderNumber AND wo.partitionID=@partitionID  order by woi.createdDate desc", System.Data.CommandType.Text);
                if (id != null && id != System.DBNull.Value)
                {
                    incEvent.lineItemId = (decimal)id;
                    incEvent.lineItemIdSpecified = true;

                    incEvent.workOrderId = incidentWorkOrderId;
                    incEvent.workOrderIdSpecified = true;
                }
                else
                {
                    Pridavex.Application.Log.Debug(0, "Failed to find a work order '{0}' for incident '{1}'", incidentWorkOrderId, incidentNumber);
                }
            }

            // The event object is saved to the request log before serialization, so it is recorded
            // even if serialization or routing fails.
            Pridavex.Application.Log.SaveRequestResponse(incEvent, null);
            string txt = this.SerializeToString<Pridavex.Model.TimeEvent.TimeEvent>(incEvent);
            Pridavex.Application.Log.Debug(Pridavex.Application.DebugLogLevel.Level3, "Send Time Event, Payload: {0}", txt);

            try
            {
                // A routing error is logged and the event is not retried.
                base.RouteMessage(txt, "kTimeTracking", "ServiceDeskTime");
            }
            catch (Exception ex)
            {
                Pridavex.Application.Log.Exception("Failed to send time tracking event", ex);
            }
        }

        /// <summary>
        /// Picks the serializer by the type argument T, so the call above serializes the event as
        /// TimeEvent. The output is indented XML written into the StringBuilder, and the writer is
        /// closed inside the using block before the text is read.
        /// </summary>
        private string SerializeToString<T>(T objectToSerialize)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            System.Xml.Serialization.XmlSerializer serialize = Pridavex.AppFoundation.Common.SerializationExtensions.GetXmlSerializer(typeof(T));

            // Serialize to a string instead of a file
            System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
            settings.Encoding = System.Text.Encoding.UTF8;
            settings.Indent = true;
            // Use the using pattern so we release the resource.
            using(System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(builder, settings))
            {
                serialize.Serialize(xmlWriter, objectToSerialize);
                xmlWriter.Close();
            }

            // Get the result after all the output has been flushed.
            return builder.ToString();
        }
    }

    /// <summary>
    /// Moves service desk message templates between the database and XML. The constructor that
    /// takes a caller calls Initialize immediately; the parameterless one does not.
    /// </summary>
    public class rMessageTemplateImportExport : Pridavex.Application.GenericPluginBase
    {
        public rMessageTemplateImportExport() : base("MessageTemplateErrors.xml") { }
        public rMessageTemplateImportExport(Hermes.TransactionPluginBase caller)
            : base(caller, "MessageTemplateErrors.xml")
        {
            Initialize();
        }

        public bool IsValid(string filePath)
        {
            return true;
        }

        /// <summary>
        /// Deserializes the whole document first, then adds the templates one by one, so a failure
        /// on one does not stop the rest. The result maps each failed template ID to its message,
        /// which may be empty, and is empty when every add succeeds. Two failing templates with the
        /// same ID make Dictionary.Add throw.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> CreateMessageTemplates(bool overwrite, System.Xml.XmlReader reader)
        {
            string errorMsg;
            System.Collections.Generic.Dictionary<string,string> errors = new System.Collections.Generic.Dictionary<string,string>();

            System.Xml.Serialization.XmlSerializer serializer = Pridavex.AppFoundation.Common.SerializationExtensions.GetXmlSerializer(typeof(Pridavex.Model.ServiceDesk.SDMessageTemplates));
            Pridavex.Model.ServiceDesk.SDMessageTemplates list = (Pridavex.Model.ServiceDesk.SDMessageTemplates)serializer.Deserialize(reader);

            foreach (Pridavex.Model.ServiceDesk.SDMessageTemplate msgT in list.MessageTemplate)
            {
                if (!AddMsgTemplate(overwrite, msgT, out errorMsg))
                {
                    errors.Add(msgT.ID, errorMsg);
                }
            }

            return errors;
        }

        /// <summary>
        /// Returns true only when a new template is created and the add transaction reports no
        /// warnings. With no existing row, the template is added. With an existing row and
        /// overwrite set, the row is deleted, and the template is added only if the delete removed
        /// a row. A non-numeric existing ID gives FailedOverwrite, and an existing row without
        /// overwrite gives ExistIgnored. A zero-row delete or a response with warnings returns
        /// false with an empty message.
        /// </summary>
        private bool AddMsgTemplate(bool overwrite, Pridavex.Model.ServiceDesk.SDMessageTemplate template, out string failMessage)
        {
            bool success = false;
            bool addNewTemplate = false;
            failMessage = string.Empty;

            ADODataManager.ClearParameterCache();
            ADODataManager.AddParameter("@PartitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, base.PartitionID);
            ADODataManager.AddParameter("@Ref", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, (object)template.ID);

            // The lookup is scoped to the partition, as is the export query below.
            object id = ADODataManager.ExecuteScalar("SELECT ID FROM kasadmin.vbo_SDTemplates_List WHERE partitionID=@PartitionID AND REF=@Ref", System.Data.CommandType.Text);
            if (id == null || id == System.DBNull.Value)
            {
                addNewTemplate = true;
            }
            else 
            {
                if (overwrite)
                {
                    // delete structure
                    decimal templateID;
                    if (decimal.TryParse(id.ToString(), out templateID))
                    {
                        // Parameters are reset so the delete receives only @ID.
                        ADODataManager.ClearParameterCache();
                        ADODataManager.AddParameter("@ID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, templateID);
                        if (ADODataManager.ExecuteNonQuery("DELETE FROM kasadmin.SDTemplate WHERE ID=@ID", System.Data.CommandType.Text) > 0)
                        {
                            addNewTemplate = true;
                        }
                    }
                    else
                    {
                        failMessage = this.GetMessage("FailedOverwrite");
                    }
                }
                else
                {
                    failMessage = this.GetMessage("ExistIgnored");
                }
            }
            if (addNewTemplate)
            {
                Pridavex.Model.Interaction.TransactionContextResponse response;
                // Templates with an HtmlBody use the HTML add transaction; all others use the
                // plain one.
                string txName = template.HtmlBody == null ? "ServiceDesk\\tAddMsgTemplate.xml" : "ServiceDesk\\tAddHtmlMsgTemplate.xml";
                response = this.CreateTransaction(txName, template, "MaintServDesk");

                if (response.Warnings.Length == 0)
                {
                    success = true;
                }
            }
            return success;
        }

        public override bool Process()
        {
            return true;
        }

        /// <summary>
        /// Looks up each requested template and always writes one SDMessageTemplates document to
        /// the writer, even when none were found, in which case MessageTemplate is left unset. Each
        /// name that fails is returned with its message: a parse error gives the parser's message,
        /// and a missing row gives an empty one. A null or empty name array writes an empty
        /// document and returns no errors.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> ExportMessageTemplate(string[] templateNames, bool exportVariables, Hermes.TransactionPluginBase host, System.Xml.XmlWriter writer)
        {
            string errMsg;
            System.Collections.Generic.Dictionary<string, string> errors = new System.Collections.Generic.Dictionary<string, string>();
            Pridavex.Model.ServiceDesk.SDMessageTemplates templates = new Pridavex.Model.ServiceDesk.SDMessageTemplates();
            System.Collections.Generic.List<Pridavex.Model.ServiceDesk.SDMessageTemplate> templateList = new System.Collections.Generic.List<Pridavex.Model.ServiceDesk.SDMessageTemplate>();
            // attach to db and get the data for the message template.
            if (templateNames != null && templateNames.Length > 0)
            {
                Pridavex.Model.ServiceDesk.SDMessageTemplate xMsg;
                foreach (string template in templateNames)
                {
                    xMsg = GetMessageTemplate(template, out errMsg);
                    // A template counts only when it is non-null and no error was set, because
                    // GetMessageTemplate clears the template on parse errors.
                    if (xMsg != null && string.IsNullOrEmpty(errMsg))
                    {
                        templateList.Add(xMsg);
                    }
                    else
                    {
                        errors.Add(template, errMsg);
                    }
                }
            }

            if (templateList.Count > 0)
            {
                templates.MessageTemplate = templateList.ToArray();
            }

            System.Xml.Serialization.XmlSerializer serializer = Pridavex.AppFoundation.Common.SerializationExtensions.GetXmlSerializer(typeof(Pridavex.Model.ServiceDesk.SDMessageTemplates));
            serializer.Serialize(writer, templates);

            return errors;
        }

        /// <summary>
        /// Runs the text with whatever parameters the caller last added to ADODataManager, so the
        /// parameters must be set before this call; the raw reader is wrapped in SafeDataReader.
        /// </summary>
        private Pridavex.Application.SafeDataReader ExecuteSelectQuery(string strSQL)
        {
            System.Data.SqlClient.SqlDataReader dr = ADODataManager.ExecuteDataReader(strSQL, System.Data.CommandType.Text);
            Pridavex.Application.SafeDataReader sdr = new Pridavex.Application.SafeDataReader(dr);
            return sdr;
        }

        /// <summary>
        /// Reads only the first matching row; if there is no row, it returns null with an empty
        /// message. Bodies judged to be HTML are normalized to XHTML and parsed into an XML
        /// element, and all other bodies are stored as plain text in Body.
        /// </summary>
        private Pridavex.Model.ServiceDesk.SDMessageTemplate GetMessageTemplate(string templateID, out string errorMsg)
        {
            Pridavex.Model.ServiceDesk.SDMessageTemplate template = null;
            errorMsg = string.Empty;
            string strSQL = string.Empty;

            ADODataManager.ClearParameterCache();
            ADODataManager.AddParameter("@PartitionID", System.Data.SqlDbType.Decimal, System.Data.ParameterDirection.Input, 26, base.PartitionID);
            ADODataManager.AddParameter("@Ref", System.Data.SqlDbType.NVarChar, System.Data.ParameterDirection.Input, 100, (object)templateID);
            strSQL = "SELECT * FROM kasadmin.vbo_SDTemplates_General WHERE partitionID = @PartitionID AND Ref = @Ref;";

            using (Pridavex.Application.SafeDataReader dr = this.ExecuteSelectQuery(strSQL))
            {
                try
                {
                    if (dr.Read())
                    {
                        template = new Pridavex.Model.ServiceDesk.SDMessageTemplate();
                        template.ID = dr.GetString("REF");
                        template.Description = dr.GetString("org_serv_desk_desc");
                        template.MsgFrom = dr.GetString("org_serv_desk_from");
                        template.MsgTo = dr.GetString("org_serv_desk_to");
                        template.Subject = dr.GetString("org_serv_desk_subj");
                        string body = dr.GetString("org_serv_desk_body");

                        NormalizeXHtml normalzier = new NormalizeXHtml();
                        if (body != null && normalzier.isHtmlFormated(body))
                        {
                            try
                            {
                                // &nbsp; is not a predefined XML entity, so it is replaced with a
                                // space before LoadXml, which would otherwise reject it.
                                body = body.Replace("&nbsp;", " ");
                                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                                doc.LoadXml(normalzier.NormalizeXHTML(body));
                                template.HtmlBody = doc.DocumentElement;
                            }
                            catch (Exception ex)
                            {
                                // A body that cannot be parsed discards the whole template and
                                // passes the parser's message to the caller.
                                errorMsg = ex.Message;
                                template = null;
                            }
                        }
                        else
                        {
                            template.Body = body;
                        }
                    }
                }
                catch(Exception ex)
                {
                    errorMsg = ex.Message;
                    template = null;
                }
            }
            return template;
        }

    }
}

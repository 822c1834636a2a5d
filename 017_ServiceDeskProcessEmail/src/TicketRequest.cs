/*
 * Turns one received email or ticket request, held in a ReceiptContext, into a service desk
 * incident and saves it through the create or update plugins. CreateTicket and HandleTicketRequest
 * choose the service desk through LoadServiceDesk and pass note, body and subject text through
 * ReplaceFields. ReplaceFields removes ~hide markers and copies ~name=value tokens into the shared
 * receipt context. For a new incident, CreateTicket also loads attachments and resolves machine,
 * organization and staff from submitter-email lookups, then MapReceiptContext resolves foreign
 * keys by reflection. CreateOrUpdateIncident saves the incident and sends a time-tracking event
 * for each timed note, and ExecuteProcedures runs the configured procedures on their own, logging
 * any failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pridavex.Model.ServiceDesk;
using ServiceDesk.Common.DataAccess.Asset;
using ServiceDesk.Common.DataAccess.ProcessEmail;
using ServiceDesk.Common.DataAccess.Defaults;
using Pridavex.Model.Interaction;
using System.IO;
using Hermes;
using Pridavex.ServiceDesk;
using System.Linq.Expressions;
using ServiceDesk.Common;
using System.Reflection;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.TimeEvent;
using System.Web;
using System.Xml.Serialization;
using ServiceDesk.Common.DataAccess.Notes;
using ServiceDesk.Common.DataAccess.Users;
using HtmlAgilityPack;
using System.Xml;
using ServiceDesk.Common.DataAccess;
using ServiceDesk.Common.DataAccess.OrgServDesk;
using ServiceDesk.Common.DataAccess.Globals;
using Pridavex.Scripting;
using Pridavex.AppFoundation;
using Pridavex.Application;

namespace ServiceDesk.ProcessEmail
{
    /// <summary>
    /// Works on a single receipt context that it changes throughout. The plugin's Hermes header is
    /// reused for partition, language and routing on every data call and plugin call made here.
    /// </summary>
    public class TicketRequest
    {
        /// <summary>
        /// Shared working state for all methods. ReplaceFields writes parsed token values into it
        /// and later steps read them, so the order in which body, subject and notes are processed
        /// decides which values win.
        /// </summary>
        private ReceiptContext receiptContext;
        /// <summary>
        /// Its hermes.HermesHeader supplies the partition and language, is changed for a moment in
        /// LoadServiceDesk, and is the source for every rCreateIncident, rUpdateIncident and
        /// rGetServiceDeskDefinition built here.
        /// </summary>
        private TransactionPluginBase plugin;
        /// <summary>
        /// Desk name used by LoadServiceDesk when the receipt names none. If this is empty as well,
        /// LoadServiceDesk throws.
        /// </summary>
        private string defaultServiceDesk;
        /// <summary>
        /// Set only in the existing-incident branch of CreateTicket, from the AdminName of the user
        /// matched by submitter email. It is passed as EmailReaderName to the save plugin and
        /// otherwise keeps whatever an earlier call left, starting as null.
        /// </summary>
        private string PridavexUserName;


        /// <summary>
        /// Only stores its arguments. No desk, incident or data is loaded until a method is called.
        /// </summary>
        public TicketRequest(ReceiptContext receiptContext, TransactionPluginBase plugin,string defaultServiceDesk)
        {
            this.receiptContext = receiptContext;
            this.plugin = plugin;
            this.defaultServiceDesk = defaultServiceDesk;
        }

        /// <summary>
        /// Runs up to two compiled procedures against the receipt. The duplicate procedure runs
        /// first, and only while the receipt has no incident; the receipt procedure runs next. A
        /// null key, or a key equal to the large constant tested below, skips that procedure. Each
        /// procedure gets its own Context, which is disposed right after Execute. Any exception is
        /// logged with the receipt reference and swallowed, so the caller carries on as if nothing
        /// happened.
        /// </summary>
        public void ExecuteProcedures(TransactionPluginBase host,decimal? receiptProcFK,decimal? dupProcFK)
        {
            if (receiptProcFK != null || dupProcFK != null)
            {
                string scriptName = null;
                try
                {
                    // The header is assigned on the Context type itself before any Context is
                    // created, so both compiled procedures run with this plugin's header.
                    Context.HermesHeader = plugin.hermes.HermesHeader;

                    //we only want to run the duplicate procedure if we are not recreating the incident, which should be true of any 
                    //docid equal to a valid string
                    if (receiptContext.Incident == null && dupProcFK != null && !dupProcFK.Equals(99999999999999999999999999m))
                    {
                        using (Context context = new Context(receiptContext, null))
                        {
                            Procedure procedure = context.Compile(host, dupProcFK.Value);
                            // scriptName is assigned only after Compile returns. If compiling the
                            // first procedure fails, the log gets the generic message without a
                            // procedure name.
                            scriptName = procedure.Name;
                            context.Execute();
                        }
                    }

                    // Runs whether or not an incident already exists. When both procedures apply,
                    // this one runs after the duplicate procedure.
                    if (receiptProcFK != null && !receiptProcFK.Equals(99999999999999999999999999m))
                    {
                        using (Context context = new Context(receiptContext, null))
                        {
                            Procedure procedure = context.Compile(host, receiptProcFK.Value);
                            scriptName = procedure.Name;
                            context.Execute();
                        }
                    }


                }
                catch (Exception x)
                {
                    string errmsg;
                    if (scriptName != null)
                    {
                        errmsg = String.Format("Error processing procedure '{0}' for receipt {1}", scriptName, receiptContext.Ref);
                    }
                    else
                    {
                        errmsg = String.Format("Error processing receipt {0}", receiptContext.Ref);
                    }

                    // Written to the email reader log for the host's partition. The exception goes
                    // no further, so ExecuteProcedures never reports failure to its caller.
                    CommonFunctions.LogException(ServiceDeskLogs.EmailReader ,host.Partition, x, errmsg);
                }
            }
        }

        /// <summary>
        /// Makes sure receiptContext.ServiceDeskDef is filled. A definition already on the incident
        /// wins. Otherwise the cached definition is kept only when its Name equals the wanted name
        /// exactly, case included, and a fresh one is fetched when it is missing or differs.
        /// Example: the receipt names no desk, the default is "Support" and the cached definition
        /// is "Billing", so the definition for "Support" is looked up.
        /// </summary>
        public void LoadServiceDesk(decimal partitionId)
        {
            //Load the service desk to be used
            string serviceDeskName = receiptContext.ServiceDesk;

            //use the default service desk 
            if (String.IsNullOrEmpty(serviceDeskName))
                serviceDeskName = defaultServiceDesk;

            // Reached when both the receipt's desk name and the default desk name are null or
            // empty. The text comes from the localized error map.
            if (String.IsNullOrEmpty(serviceDeskName))
                throw new ApplicationException(GetErrorMessage("NoServiceDesk"));

            //Check to see if the service desk is different from the current
            // or if there was a service desk in the ERF body

            if ((receiptContext.Incident != null) &&
                (receiptContext.Incident.ServiceDeskDefinition != null))
            {
                // The incident's own definition is used even when the receipt names a different
                // desk.
                receiptContext.ServiceDeskDef = receiptContext.Incident.ServiceDeskDefinition;
            }
            else if (receiptContext.ServiceDeskDef == null ||
                ((receiptContext.ServiceDeskDef != null) &&
                !receiptContext.ServiceDeskDef.Name.Equals(serviceDeskName)))
            {
                //Retrieve the service desk by name
                DataRecord dataRecord = ProcessEmailDataProvider.GetServiceDeskByName(partitionId.ToString(), serviceDeskName);
                // -9696 is also the FindValue default, so a missing record and a record without an
                // ID both end in the throw below.
                decimal iServiceDeskID = -9696;

                if (dataRecord != null)
                    iServiceDeskID = dataRecord.FindValue("ID", -9696m);

                if (iServiceDeskID == -9696)
                    throw new ApplicationException(string.Format(GetErrorMessage("MissingServiceDesk"), serviceDeskName));

                // The shared header's partition is switched to the requested one only while
                // rGetServiceDeskDefinition is built from the plugin. It is restored before
                // GetServiceDeskDefinition is called, so later calls through the plugin use the
                // original partition.
                string partitionId_bak = plugin.hermes.HermesHeader.PartitionId;
                plugin.hermes.HermesHeader.PartitionId = partitionId.ToString();
                rGetServiceDeskDefinition getServiceDesk = new rGetServiceDeskDefinition(plugin);
                plugin.hermes.HermesHeader.PartitionId = partitionId_bak;
                
                receiptContext.ServiceDeskDef = getServiceDesk.GetServiceDeskDefinition(iServiceDeskID);
            }
        }

        /// <summary>
        /// Merges a parsed ticket request into the receipt's incident, or adopts the request itself
        /// as the incident when the receipt has none, then saves it. The request's notes are placed
        /// ahead of notes already collected, and every collected note goes through ReplaceFields
        /// and the length limit. Custom fields are merged by case-insensitive name, first from the
        /// request and then from the receipt context, so context values win on matching names.
        /// </summary>
        public void HandleTicketRequest(out Pridavex.Model.ServiceDesk.Incident incident,Pridavex.Model.ServiceDesk.Incident ticketRequestIncident,TransactionGenericBase tBase)
        {
            // The out value is the same object that is finally passed to CreateOrUpdateIncident,
            // so the caller sees the id and number set by a create.
            incident = receiptContext.Incident;
            bool bReUseIncidentId = false;

            if (incident == null)
            {
                // The request object becomes the incident. Without a service desk definition, its
                // ServiceDeskName is copied into the receipt first so that LoadServiceDesk
                // resolves that desk rather than the receipt's or the default.
                incident = ticketRequestIncident;
                if (incident.ServiceDeskDefinition == null)
                {
                    receiptContext.ServiceDesk = ticketRequestIncident.ServiceDeskName;
                    LoadServiceDesk(receiptContext.PartitionID);
                    incident.ServiceDeskDefinition = receiptContext.ServiceDeskDef;
                }

                // A non-empty reuse number is copied onto the incident, and the flag is later
                // handed to CreateIncident. Update calls ignore it.
                if (receiptContext.ReuseIncidentId.IsNullOrEmpty() == false)
                {
                    bReUseIncidentId = true;
                    incident.IncidentNumber = receiptContext.ReuseIncidentId;
                }

                if (incident.Notes != null)
                {
                    if (receiptContext.AddedNotes == null)
                    {
                        receiptContext.AddedNotes = new List<Note>();
                    }
                    // Inserting at index i keeps the request notes in their own order ahead of
                    // earlier notes. With AddedNotes [A] and Notes [X, Y], the list becomes [X, A]
                    // and then [X, Y, A].
                    for (int i = 0; i < incident.Notes.Length; i++)
                    {
                        receiptContext.AddedNotes.Insert(i, incident.Notes[i]);
                    }
                }
            }
            else
            {
                // For an existing incident the request's notes are queued the same way, ahead of
                // the earlier added notes, but the incident's current notes are not included.
                if (ticketRequestIncident.Notes != null)
                {
                    if (receiptContext.AddedNotes == null)
                    {
                        receiptContext.AddedNotes = new List<Note>();
                    }
                    for (int i = 0; i < ticketRequestIncident.Notes.Length; i++)
                    {
                        receiptContext.AddedNotes.Insert(i, ticketRequestIncident.Notes[i]);
                    }
                }

                // Request fields overwrite incident fields that have the same name, ignoring case,
                // and fields with unknown names are appended. When the incident has no fields, it
                // takes a copy of the request's array.
                if (ticketRequestIncident.CustomFields != null)
                {
                    if (incident.CustomFields != null)
                    {
                        List<CustomField> customFields = incident.CustomFields.ToList();
                        foreach (CustomField cf in ticketRequestIncident.CustomFields)
                        {
                            // Find returns the first match, so if the incident holds two fields
                            // with the same name, only the first is updated.
                            CustomField matchcf = customFields.Find(xxx => xxx.fieldName.Equals(cf.fieldName, StringComparison.InvariantCultureIgnoreCase));
                            if (matchcf != null)
                            {
                                matchcf.Value = cf.Value;
                            }
                            else
                            {
                                // The request's CustomField object itself is added, not a copy of
                                // it.
                                customFields.Add(cf);
                            }
                        }
                        incident.CustomFields = customFields.ToArray();
                    }
                    else
                    {
                        incident.CustomFields = ticketRequestIncident.CustomFields.ToArray();
                    }
                }
            }

            // ReplaceFields runs on each note before the custom field merge below. Tokens in note
            // text can create and fill receiptContext.CustomFields and other context fields that
            // the merge and the save depend on.
            if (receiptContext.AddedNotes != null)
            {
                // Per-partition limit on note length. A longer note is cut to its first
                // MaxRTCharsAllowed characters: a 4500-character note with a limit of 4000 keeps
                // 4000 characters and sets bExceededMaxChars.
                decimal MaxRTCharsAllowed = DefaultsDataProvider.GetDefaultRTEMaxLengthAllowed(receiptContext.PartitionID);

                foreach (Note note in receiptContext.AddedNotes)
                {
                    note.Text = ReplaceFields(note.Text, incident.ServiceDeskDefinition, receiptContext, receiptContext.PartitionID);
                    if (note.Text.Length > MaxRTCharsAllowed)
                    {
                        note.Text = note.Text.Substring(0, (int)(MaxRTCharsAllowed));
                        receiptContext.bExceededMaxChars = true;
                    }
                }

                // The flag lives on the receipt context, so a truncation in any earlier pass also
                // adds this notice. Here the notice is appended at the end of the list, whereas
                // CreateTicket inserts it near the front.
                if (receiptContext.bExceededMaxChars)
                {
                    Note strippedText = new Note();
                    strippedText.SystemFlag = true;// Note:bIsSendContentByEmailNote
                    strippedText.Text = tBase.Translate("Maximum characters exceeded in processing notes");
                    receiptContext.AddedNotes.Add(strippedText);
                }
                // Notes is replaced, not appended to, by the whole collected list.
                incident.Notes = receiptContext.AddedNotes.ToArray();
            }

            // Context custom fields may just have been created by ReplaceFields from the desk
            // definition's defaults. They are merged after the request's fields, so their values
            // replace the request's on matching names.
            if (receiptContext.CustomFields != null && receiptContext.CustomFields.CustomFields != null)
            {
                if (incident.CustomFields != null)
                {
                    List<CustomField> customFields = incident.CustomFields.ToList();
                    foreach (CustomField cf in receiptContext.CustomFields.CustomFields)
                    {
                        CustomField matchcf = customFields.Find(xxx => xxx.fieldName.Equals(cf.fieldName, StringComparison.InvariantCultureIgnoreCase));
                        if (matchcf != null)
                        {
                            matchcf.Value = cf.Value;
                        }
                        else
                        {
                            customFields.Add(cf);
                        }
                    }
                    incident.CustomFields = customFields.ToArray();
                }
                else
                {
                    incident.CustomFields = receiptContext.CustomFields.CustomFields.ToArray();
                }
            }

            // Saves with the receipt's partition ID; CreateTicket uses the partition from the
            // Hermes header instead.
            CreateOrUpdateIncident(incident, receiptContext.PartitionID, bReUseIncidentId);
        }

        /// <summary>
        /// Builds a new incident from the receipt when none exists, or refreshes the existing one,
        /// then saves it with the receipt's attachments. The new-incident path sets desk defaults,
        /// reads and deletes request attachment files, and builds notes. It then runs tokens in the
        /// body and subject, derives organization, machine, group and staff from the context and
        /// from submitter-email lookups, and finishes with MapReceiptContext. The existing-incident
        /// path merges custom fields, rebuilds the notes and stamps them with the submitter's user
        /// ID.
        /// </summary>
        public void CreateTicket(out Pridavex.Model.ServiceDesk.Incident incident,TransactionGenericBase tBase)
        {

            // keeps track of the note created from the body of the request
            Pridavex.Model.ServiceDesk.Note incidentSummaryDescriptionNote = new Pridavex.Model.ServiceDesk.Note();

            incident = receiptContext.Incident;

            // This partition comes from the Hermes header and is used for the lookups in this
            // method, while LoadServiceDesk receives receiptContext.PartitionID. Convert.ToDecimal
            // throws if the header value is not numeric.
            decimal _PartitionId = Convert.ToDecimal(plugin.hermes.HermesHeader.PartitionId);

            bool bReUseIncidentId = false;

            if (incident == null)
            {

                incident = new Pridavex.Model.ServiceDesk.Incident();

                //Loads the service desk.
                LoadServiceDesk(receiptContext.PartitionID);

                if (receiptContext.ReuseIncidentId.IsNullOrEmpty() == false)
                {
                    bReUseIncidentId = true;
                    incident.IncidentNumber = receiptContext.ReuseIncidentId;
                }

                // ServiceDeskName must be set here because MapReceiptContext later resolves a
                // category path within that desk name.
                incident.ServiceDeskDefinition = receiptContext.ServiceDeskDef;
                incident.ServiceDeskName = incident.ServiceDeskDefinition.Name;

                //Sets various default values
                DateTime currentTime = DateTime.Now;
                incident.CreateDateTime = currentTime;
                incident.CreateDateTimeSpecified = true;
                // New tickets start as user-submitted with no assignee. A named assignee further
                // down switches the type to Person.
                incident.SubmitterType = SubmitterType.User;
                incident.SubmitterTypeSpecified = true;
                incident.AssigneeType = AssigneeType.None;
                incident.AssigneeTypeSpecified = true;

                // Each default is the ref of the list entry whose id equals the desk's default id,
                // or null when that id is 0 or no entry matches. Category and foreign-key tokens
                // resolved in MapReceiptContext can later replace these values.
                incident.Category = SetDefaultCategory(incident.ServiceDeskDefinition.Categories, incident.ServiceDeskDefinition.DefaultCategory);
                incident.Priority = SetDefault(incident.ServiceDeskDefinition.Priority, incident.ServiceDeskDefinition.DefaultPriority);
                incident.Severity = SetDefault(incident.ServiceDeskDefinition.Severity, incident.ServiceDeskDefinition.DefaultSeverity);
                incident.Resolution = SetDefault(incident.ServiceDeskDefinition.Resolution, incident.ServiceDeskDefinition.DefaultResolution);
                incident.Status = SetDefault(incident.ServiceDeskDefinition.Status, incident.ServiceDeskDefinition.DefaultStatus);

                // The template is copied only when the receipt gives one. This is repeated for
                // existing incidents further down.
                if (!string.IsNullOrEmpty(receiptContext.EditingTemplate))
                {
                    incident.EditingTemplate = receiptContext.EditingTemplate;
                }

                // The asset id must be numeric text, because Convert.ToDecimal throws otherwise
                // and the exception leaves CreateTicket.
                if (!String.IsNullOrEmpty(receiptContext.AssocAssetId))
                {
                    incident.InventoryAssetID = Convert.ToDecimal(receiptContext.AssocAssetId);
                    incident.InventoryAssetIDSpecified = true;

                    // With Hamachi, we provide an Asset ID that is not for an agent but rather a discovery object
                    DataRecord assetRecord = AssetDataProvider.GetAssetByID(incident.InventoryAssetID,_PartitionId);
                    if (assetRecord != null)
                    {
                        // A positive agentGuid makes the asset's displayName the machine.
                        // Otherwise Machine is cleared, which later enables the email-based
                        // machine lookup unless a machineid token in the body sets it again.
                        decimal agentGuid = assetRecord.FindValue("agentGuid", 0.0M);

                        if (agentGuid > 0)
                        {
                            receiptContext.Machine = assetRecord.FindValue("displayName", "");
                        }
                        else
                        {
                            receiptContext.Machine = "";
                        }

                        // The asset's group is taken whether or not the asset has an agent.
                        receiptContext.MachineGroup = assetRecord.FindValue("groupName", "");
                    }
                }



                // listAttachments stays null when no rows come back, in which case
                // receiptContext.Attachments keeps its earlier value.
                List<Attachment> listAttachments = null;
                decimal ticRequestID = 0;
                StringBuilder bodyAttachments = new StringBuilder();
                // Attachments are fetched only when the receipt reference parses as a number. That
                // number is used as the ticket request ID for the lookup.
                if (decimal.TryParse(receiptContext.Ref, out ticRequestID))
                {
                    DataObject dataObject = ProcessEmailDataProvider.GetTicRequestAttachments(ticRequestID,_PartitionId);
                    for (int count = 0; count < dataObject.DataRecord.Count; count++)
                    {
                        DataRecord record = dataObject.DataRecord[count];
                        string attachmentName = record.FindValue("ticAttchmentName", "");
                        string attachmentLocation = record.FindValue("ticAttachmentLoc", "");
                        // An empty display name falls back to the stored file name.
                        string attachmentDisplayName = String.IsNullOrEmpty(record.FindValue("ticAttachmentDisplayName", "")) ? attachmentName : record.FindValue("ticAttachmentDisplayName", "");
                        string attachmentType = record.FindValue("isImage", false) ? "image" : "file";
                        //Deleting file from vsa after reading 
                        byte[] fileContent = File.ReadAllBytes(Path.Combine(attachmentLocation, attachmentName));
                        File.Delete(Path.Combine(attachmentLocation, attachmentName));

                        Common.LogStr(
                            "Attachment '{0}' DisplayName='{1}' ({2}).",
                            attachmentName,
                            attachmentDisplayName,
                            attachmentType);
                        Pridavex.Model.ServiceDesk.Attachment attachment = new Pridavex.Model.ServiceDesk.Attachment();
                        if (listAttachments == null)
                        {
                            listAttachments = new List<Pridavex.Model.ServiceDesk.Attachment>();
                        }
                        listAttachments.Add(attachment);
                        attachment.Name = attachmentDisplayName;
                        attachment.FileName = attachmentName;
                        attachment.Content = fileContent;
                        attachment.DocumentType = attachmentType;

                        // Images become an img tag and other files become a link. Both name the
                        // HTML-encoded display name, and the markup is appended to the body
                        // further down so it ends up in the description.
                        if (attachmentType.StartsWith("image"))
                        {
                            bodyAttachments.Append("<br/>Attached Image:<br/><img src=\"");
                            bodyAttachments.Append(HttpUtility.HtmlEncode(attachment.Name));
                            bodyAttachments.Append("\"/>");
                        }
                        else
                        {
                            bodyAttachments.Append("<br/>Attachment: <a target='blank' href=\"");
                            bodyAttachments.Append(HttpUtility.HtmlEncode(attachment.Name));
                            bodyAttachments.Append("\">");
                            bodyAttachments.Append(HttpUtility.HtmlEncode(attachmentName));
                            bodyAttachments.Append("</a>");
                        }
                    }
                }
                // The array is copied onto the incident just before saving, at the end of
                // CreateTicket.
                if (listAttachments != null)
                {
                    receiptContext.Attachments = listAttachments.ToArray();
                }

                //Sets the notes for the incident.
                if (incident.Notes == null)
                {
                    // Notes are built only when the new incident has none. Two Insert(0) calls
                    // run, notice first, so the final order is summary note, truncation notice if
                    // any, then the added notes.
                    if (receiptContext.AddedNotes != null)
                    {

                        // Added notes go through ReplaceFields before the body and subject do, so
                        // a token in the body overrides the same token found in a note.
                        decimal MaxRTCharsAllowed = DefaultsDataProvider.GetDefaultRTEMaxLengthAllowed(_PartitionId);

                        foreach (Note note in receiptContext.AddedNotes)
                        {
                            note.Text = ReplaceFields(note.Text, incident.ServiceDeskDefinition, receiptContext,_PartitionId);
                            if (note.Text.Length > MaxRTCharsAllowed)
                            {
                                note.Text = note.Text.Substring(0, (int)(MaxRTCharsAllowed));
                                receiptContext.bExceededMaxChars = true;
                            }
                        }

                        if (receiptContext.bExceededMaxChars)
                        {
                            Note strippedText = new Note();
                            strippedText.SystemFlag = true;// Note:bIsSendContentByEmailNote
                            strippedText.Text = tBase.Translate("Maximum characters exceeded in processing notes");
                            receiptContext.AddedNotes.Insert(0, strippedText);
                        }
                        // The summary note is still empty when it is inserted. Its text and Hidden
                        // flag are filled in below, after the body has been processed.
                        receiptContext.AddedNotes.Insert(0, incidentSummaryDescriptionNote);
                        incident.Notes = receiptContext.AddedNotes.ToArray();
                    }
                    else if (receiptContext.bExceededMaxChars)
                    {
                        Note strippedText = new Note();
                        strippedText.SystemFlag = true;// Note:bIsSendContentByEmailNote
                        strippedText.Text = tBase.Translate("Maximum characters exceeded in processing notes");
                        incident.Notes = new Pridavex.Model.ServiceDesk.Note[] { incidentSummaryDescriptionNote, strippedText };
                    }
                    else
                    {
                        incident.Notes = new Pridavex.Model.ServiceDesk.Note[] { incidentSummaryDescriptionNote };
                    }
                }
                // Attachment markup is appended before ReplaceFields runs on the body, so the
                // markup becomes part of the description and the summary note.
                receiptContext.Body += bodyAttachments.ToString();

                // Leave in the notes about the processing done (they may be modified below)
                incident.Description = incidentSummaryDescriptionNote.Text =
                        ReplaceFields(receiptContext.Body,incident.ServiceDeskDefinition, receiptContext,_PartitionId);
                // The ReplaceFields calls on body and subject set context values such as Hidden,
                // Organization, Machine, MachineGroup, Assignee, SubmitterEmail and custom fields.
                // Every step below reads those values, so these calls must stay ahead of them.
                incident.Summary = ReplaceFields(receiptContext.Subject, incident.ServiceDeskDefinition,
                    receiptContext,_PartitionId);

                // The value may come from an organization token in the body or subject parsed just
                // above.
                if (!String.IsNullOrEmpty(receiptContext.Organization))
                {
                    incident.Organization = receiptContext.Organization;
                }
                // The org-staff lookup needs both names. Only the REF column of the row is stored
                // on the incident, and nothing changes when no row is found.
                if (!String.IsNullOrEmpty(receiptContext.Staff) && !String.IsNullOrEmpty(receiptContext.Organization))
                {
                    // look up the Org Staff
                    DataRecord dataRecord = ProcessEmailDataProvider.GetOrgStaffByStaff(_PartitionId, receiptContext.Organization, receiptContext.Staff);
                    if (dataRecord != null)
                    {
                        // what we want to store in the KDN ticket is the orgstaff ref, and we used: receiptContext.staff to get this.
                        incident.OrganizationStaff = dataRecord.FindValue("REF", "");
                    }                    
                }

                // Hidden may have been set by a ~hide marker in the body, so this must follow the
                // body's ReplaceFields call.
                incidentSummaryDescriptionNote.Hidden = receiptContext.Hidden;

                incident.SubmitterEmail = receiptContext.SubmitterEmail;
                incident.Submitter = receiptContext.SubmitterName;

                // A named assignee switches AssigneeType from the None default to Person.
                if (!String.IsNullOrEmpty(receiptContext.Assignee))
                {
                    incident.Assignee = receiptContext.Assignee;
                    incident.AssigneeType = AssigneeType.Person;
                }


                // Note, the receiptContext.CustomFields has a list of custom fields from the email which are not assured to be the custom fields expected to be 
                // on the ticket (ie this hasn't been cross checked with the fields defined via the loaded ServiceDeskDefintion from KDN).

                // fill out the machine if it was alone, and the organization was not specified
                if (!string.IsNullOrEmpty(receiptContext.Machine))
                {
                    incident.Machine = receiptContext.Machine;
                    // The machine lookup fills Organization and MachineGroup when either is
                    // missing. When only the group is missing, an organization already set is
                    // overwritten as well.
                    if (String.IsNullOrEmpty(incident.Organization) || String.IsNullOrEmpty(receiptContext.MachineGroup))
                    {
                        DataRecord dataRecord = ProcessEmailDataProvider.GetOrgMachineGroupFromMachine(incident.Machine);

                        if (dataRecord != null)
                        {
                            incident.Organization = dataRecord.FindValue("Ref", "");                            
                            incident.MachineGroup = dataRecord.FindValue("groupName", "");
                            
                        }
                    }
                }

                // A group from the context replaces any group found through the machine. The
                // group's organization is used only when no organization is known yet.
                if (!String.IsNullOrEmpty(receiptContext.MachineGroup))
                {
                    incident.MachineGroup = receiptContext.MachineGroup;
                    if (String.IsNullOrEmpty(incident.Organization))
                    {
                        DataRecord dataRecord = ProcessEmailDataProvider.GetOrgFromMachineGroup(incident.MachineGroup, _PartitionId);

                        if (dataRecord != null)
                        {
                            incident.Organization = dataRecord.FindValue("Ref", "");
                            
                        }
                    }
                }

                // The context's array replaces the incident's fields outright, with no merge.
                // ReplaceFields creates it from the desk defaults when a token names a custom
                // field.
                if (receiptContext.CustomFields != null)
                {
                    incident.CustomFields = receiptContext.CustomFields.CustomFields;
                }

                // Enum.IsDefined on a string matches member names exactly, case included. Any
                // other text falls back to EMAIL.
                if (Enum.IsDefined(typeof(SourceType), receiptContext.SourceType))
                {
                    incident.SourceType = (SourceType)Enum.Parse(typeof(SourceType), receiptContext.SourceType);
                }
                else
                {
                    incident.SourceType = SourceType.EMAIL;
                }
                incident.SourceTypeSpecified = true;
                 
                // determine what the org is so that we can 1. use the orgstaff info 2. to pass to auto assign later on
                decimal MachineOrgId = -1;

                // if no machine was specified and we have a submitter email we need to do an additional lookup 
                // as it's possible the emailAddress is tied to a unique machine that we can just auto fill in for the submitter.
                if (String.IsNullOrEmpty(receiptContext.Machine) && !String.IsNullOrEmpty(receiptContext.SubmitterEmail))
                {
                    // Runs only when no machine is known and a submitter email is present. The
                    // first returned row supplies the machine name, the machine's org id and the
                    // group. MachineOrgId stays -1 when no row comes back, which makes
                    // GetOrgStaffwSubmitterEmail select its first staff row.
                    DataObject dataObject = ProcessEmailDataProvider.GetAutoAssignBySubmitterEmail(plugin.hermes.HermesHeader.PartitionId, receiptContext.SubmitterEmail);
                    if (dataObject != null)
                    {

                        if (dataObject.DataRecord.Count > 1)
                        {
                            CommonFunctions.LogWarn(ServiceDeskLogs.EmailReader ,_PartitionId,
                                "More than one machine name is associated with the email address {0}, using the first one found {1}",
                                receiptContext.SubmitterEmail,
                                receiptContext.Machine
                            );

                        }

                        if (dataObject.DataRecord.Count > 0)
                        {
                            // -1 is the FindValue default, so the inventory asset lookup is
                            // skipped for a row without an agentGuid.
                            decimal agentGuid = dataObject.DataRecord[0].FindValue("agentGuid", -1.0M);
                            incident.Machine = receiptContext.Machine = dataObject.DataRecord[0].FindValue("DisplayName", "");
                            MachineOrgId = dataObject.DataRecord[0].FindValue("orgFK", 1.0M);  // 1 = -- System --
                            incident.MachineGroup = dataObject.DataRecord[0].FindValue("groupName", "");

                            if (agentGuid != -1)
                            {
                                // InventoryAssetID receives whatever the lookup returns, 0
                                // included, but InventoryAssetIDSpecified is set only for a
                                // non-zero result.
                                if ((incident.InventoryAssetID = AssetDataProvider.GetInventoryAssetIDByAgentGuid(agentGuid, Convert.ToDecimal(plugin.hermes.HermesHeader.PartitionId))) != 0)
                                {
                                    incident.InventoryAssetIDSpecified = true;
                                }
                            }

                            CommonFunctions.LogDebug(ServiceDeskLogs.EmailReader ,_PartitionId,
                                "Auto-assigning machine '{0}' based on email address '{1}'  - InventoryAssetId '{2}'",
                                receiptContext.Machine, receiptContext.SubmitterEmail, incident.InventoryAssetID);
                        }
                    }
                }

                // Every note on the incident, the summary note included, gets the ID of the user
                // matched by the submitter email. Nothing changes when no user or an empty ID is
                // found.
                if (!string.IsNullOrEmpty(receiptContext.SubmitterEmail))
                {
                    DataRecord dataRecord = ProcessEmailDataProvider.GetUserIdBySubmitterEmail(plugin.hermes.HermesHeader.PartitionId, receiptContext.SubmitterEmail);

                    if (dataRecord != null)
                    {
                        string usr = dataRecord.FindValue("ID", "");

                        if (!String.IsNullOrEmpty(usr))
                        {
                            if (incident.Notes != null)
                            {

                                foreach (Note note in incident.Notes)
                                {
                                    note.User = usr;
                                }
                            }
                        }
                    }
                }

                // we want to do this always, ignoring the machine, as the customers submitting emails might have different e-mails for their work/home or
                // may be submitting emails to a company alias, in this case we do want to override the org & orgStaff.
                if (!String.IsNullOrEmpty(receiptContext.SubmitterEmail))
                {
                    // Add Notes to identify what has changed, so the Technician can know something has changed
                    // This is doing a more intelligent matching for the organization/staff than before (helper routines for this are used in ProcessEmailGenericDataProvider.cs)
                    StringBuilder extraRows = new StringBuilder();
                    List<Note> listNotes = new List<Note>();
                    int retVal;
                    string staffInfo = String.Empty;
                    string staffOrgRef = String.Empty;
                    string orgInfo = String.Empty;
                    string staffFone = String.Empty;

                    // The out arguments map by position: orgInfo receives the organization ref,
                    // staffInfo the staff ref, staffOrgRef the "name/title/organization" text and
                    // staffFone the phone. The local names therefore do not match what they hold.
                    // The return value is the number of rows read.
                    retVal = GetOrgStaffwSubmitterEmail(MachineOrgId, receiptContext.SubmitterEmail, out orgInfo, out staffInfo, out staffOrgRef, out staffFone,out string xtraRows, _PartitionId);

                    // A blank email, an empty result, or an exception before the first row all
                    // give 0.
                    if (retVal == 0)
                    {
                        extraRows.Append("<h4>While attempting to look up the organization and staff using the submitter email address I did not find any matches.</h4><br />");
                        CommonFunctions.LogWarn(ServiceDeskLogs.EmailReader ,_PartitionId,
                            "I did not find any matches for the submitter email address '{0}'.",
                             receiptContext.SubmitterEmail
                        );
                    }
                    else
                    {                  
                        // Helper routines for this specific work were built in ProcessEmailGenericDataProvider.cs
                        // Peformed a simple lookup for the OrgStaff id( BTW does not match the staffRef variable).
                        // Check if the org returned and the org on the KDN ticket are the same.  If not give a warning in the notes

                        if (!string.IsNullOrEmpty(orgInfo))
                        {
                            // A found organization never replaces one already on the receipt. A
                            // different one, compared ignoring case, only adds a note line and a
                            // warning.
                            if (!string.IsNullOrEmpty(receiptContext.Organization) &&
                                !string.Equals(receiptContext.Organization, orgInfo, StringComparison.InvariantCultureIgnoreCase))
                            {
                                extraRows.Append(string.Format("<h4>From the submitter email address, I found an Org '{0}' that differs from the current Incident org '{1}'.  I did not change it.</h4><br />", orgInfo, HttpUtility.HtmlEncode(receiptContext.Organization)));
                                CommonFunctions.LogWarn(ServiceDeskLogs.EmailReader ,_PartitionId,
                                    "From the submitter email address, I found an Org '{0}' that differs from the current Incident org '{1}'.  No changes made.",
                                    orgInfo, receiptContext.Organization);
                            }
                            else if (string.IsNullOrEmpty(receiptContext.Organization))
                            {
                                // we want to do this if the person submitting the email does NOT have a machine assigned to them
                                receiptContext.Organization = orgInfo;
                                // Only receiptContext.Organization is set here, not
                                // incident.Organization. The staff check below compares against
                                // this updated value, so it passes.
                                extraRows.Append(string.Format("<h4>From the submitter email address, I found this Organization '{0}'.  I have set the Incident Organization to this.</h4><br />", orgInfo));
                                CommonFunctions.LogDebug(ServiceDeskLogs.EmailReader ,_PartitionId,
                                    "The Organization was not set, so I set it to '{0}'.</h4><br />", orgInfo);
                            }
                        }
                        else
                        {
                            // Rows came back but none was selected. This happens, for example,
                            // when MachineOrgId is 1, because GetOrgStaffwSubmitterEmail then
                            // highlights no row.
                            CommonFunctions.LogWarn(ServiceDeskLogs.EmailReader ,_PartitionId,
                                "I did not find an Organization from the submitter email address lookup.  I did find {0} rows of data.  This should NOT happen.", retVal);
                        }

                        //if Orgstaff not empty ignore it
                        if (!string.IsNullOrEmpty(staffInfo))
                        {
                            // An OrganizationStaff already on the incident is never replaced. An
                            // empty one is filled, together with SubmitterPhone, only when the
                            // receipt's organization equals the organization of the selected staff
                            // row, ignoring case.
                            if (!string.IsNullOrEmpty(incident.OrganizationStaff) &&
                                !string.Equals(incident.OrganizationStaff, staffInfo, StringComparison.InvariantCultureIgnoreCase))
                            {
                                extraRows.Append(string.Format("<h4>From the submitter email address, I found this OrgStaff '{0}' ({2}) that differs from the current Incident orgStaff '{1}'.  I did not change it.</h4><br />", staffInfo, incident.OrganizationStaff, staffOrgRef));
                                CommonFunctions.LogDebug(ServiceDeskLogs.EmailReader ,_PartitionId,
                                    "From the submitter email address, I found an OrgStaff '{0}' ({2}) that differs from the current Incident orgStaff '{1}'. No changes made.",
                                    staffInfo, incident.OrganizationStaff, staffOrgRef);
                            }
                            else if (string.IsNullOrEmpty(incident.OrganizationStaff))
                            {
                                // we want to do this if the person submitting the email does NOT have a machine assigned to them
                                if(string.Equals(receiptContext.Organization, orgInfo, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    incident.OrganizationStaff = staffInfo;
                                    incident.SubmitterPhone = staffFone;
                                    extraRows.Append(string.Format("<h4>From the submitter email address, I found this OrgStaff '{0}' ({1}) and have set the Incident OrgStaff and submitterPhone to this.</h4><br />", staffInfo, staffOrgRef));
                                    CommonFunctions.LogDebug(ServiceDeskLogs.EmailReader ,_PartitionId,
                                        "The OrganizationStaff was not set, so I set it to '{0}' ({1}) because the Organization I found matches.", staffInfo, staffOrgRef);
                                }
                                else
                                {
                                    extraRows.Append(string.Format("<h4>Found '{1}' ({2}) which is different from {0}, so I did not set the OrganizationStaff member.</h4><br />",
                                        HttpUtility.HtmlEncode(receiptContext.Organization), orgInfo, staffOrgRef));
                                    CommonFunctions.LogDebug(ServiceDeskLogs.EmailReader ,_PartitionId,
                                        "The OrganizationStaff was not set, BUT the Organization I found '{1}' ({2}) is different, so I can NOT set the OrganizationStaff to '{0}'.", 
                                        staffInfo, orgInfo, staffOrgRef);

                                }
                            }                           
                        }
                    }

                    // xtraRows always begins with "<br />", so this append runs every time. The
                    // hidden note below is therefore created whenever a submitter email is
                    // present.
                    if (!String.IsNullOrEmpty(xtraRows))
                    {
                        extraRows.Append(xtraRows);
                    }

                    // Refresh the notes to include the modifications done above
                    if (extraRows.Length > 0)
                    {
                        // The hidden system note listing what the lookup found and changed is
                        // placed before all existing notes.
                        Note newOrgNote = new Note();
                        newOrgNote.Hidden = true;
                        newOrgNote.Text = extraRows.ToString();
                        newOrgNote.SystemFlag = true;
                        listNotes.Add(newOrgNote);
                        
                        for (int i = 0; i < incident.Notes.Length; i++)
                        {
                            listNotes.Add(incident.Notes[i]);
                        }                                               
                        incident.Notes = listNotes.ToArray();                        
                    }
                }

                // Runs last, so that category and foreign-key tokens parsed from the body, subject
                // and notes can replace the desk defaults set above.
                MapReceiptContext(receiptContext, incident);
            }
            else if (incident != null)
            {
                // For an existing incident, context custom fields overwrite matching incident
                // fields by case-insensitive name, and unmatched ones are appended.
                if (receiptContext.CustomFields != null && receiptContext.CustomFields.CustomFields != null)
                {
                    if (incident.CustomFields != null)
                    {
                        List<CustomField> customFields = incident.CustomFields.ToList();
                        foreach (CustomField cf in receiptContext.CustomFields.CustomFields)
                        {
                            CustomField matchcf = customFields.Find(xxx => xxx.fieldName.Equals(cf.fieldName, StringComparison.InvariantCultureIgnoreCase));
                            if (matchcf != null)
                            {
                                matchcf.Value = cf.Value;
                            }
                            else
                            {
                                customFields.Add(cf);
                            }
                        }
                        incident.CustomFields = customFields.ToArray();
                    }
                    else
                    {
                        incident.CustomFields = receiptContext.CustomFields.CustomFields.ToArray();
                    }
                }
                // A positive IsTicketRequestVal means the notes came from the request. They are
                // token-processed and cut to the limit, and Notes is replaced by them with no
                // summary note and no truncation notice. When AddedNotes is null, the incident's
                // notes stay as they are.
                if (receiptContext.IsTicketRequestVal > 0)
                {
                    decimal MaxRTCharsAllowed = DefaultsDataProvider.GetDefaultRTEMaxLengthAllowed(_PartitionId);

                    if (receiptContext.AddedNotes != null)
                    {
                        foreach (Note note in receiptContext.AddedNotes)
                        {
                            note.Text = ReplaceFields(note.Text, incident.ServiceDeskDefinition, receiptContext,_PartitionId);
                            if (note.Text.Length > MaxRTCharsAllowed)
                            {
                                note.Text = note.Text.Substring(0, (int)(MaxRTCharsAllowed));
                                receiptContext.bExceededMaxChars = true;
                            }
                        }
                        incident.Notes = receiptContext.AddedNotes.ToArray();
                   }
                }
                else
                {
                    // Otherwise the body becomes a summary note placed ahead of the added notes,
                    // as for a new incident. The incident's Description and Summary are not
                    // changed on this path.
                    incidentSummaryDescriptionNote.Text =
                        ReplaceFields(receiptContext.Body, incident.ServiceDeskDefinition, receiptContext,_PartitionId);

                    incidentSummaryDescriptionNote.Hidden = receiptContext.Hidden;

                    if (receiptContext.AddedNotes != null)
                    {
                        decimal MaxRTCharsAllowed = DefaultsDataProvider.GetDefaultRTEMaxLengthAllowed(_PartitionId);
                        foreach (Note note in receiptContext.AddedNotes)
                        {
                            note.Text = ReplaceFields(note.Text, incident.ServiceDeskDefinition, receiptContext,_PartitionId);
                            if (note.Text.Length > MaxRTCharsAllowed)
                            {
                                note.Text = note.Text.Substring(0, (int)(MaxRTCharsAllowed));
                                receiptContext.bExceededMaxChars = true;
                            }
                        }

                        // As for a new incident, the notice is inserted first and the summary
                        // second, giving summary, notice, then the added notes.
                        if (receiptContext.bExceededMaxChars)
                        {
                            Note strippedText = new Note();
                            strippedText.SystemFlag = true;// Note:bIsSendContentByEmailNote
                            strippedText.Text = tBase.Translate("Maximum characters exceeded in processing notes");
                            receiptContext.AddedNotes.Insert(0, strippedText);
                        }
                        receiptContext.AddedNotes.Insert(0, incidentSummaryDescriptionNote);
                        incident.Notes = receiptContext.AddedNotes.ToArray();
                    }
                    else if (receiptContext.bExceededMaxChars)
                    {
                        Note strippedText = new Note();
                        strippedText.SystemFlag = true;// Note:bIsSendContentByEmailNote
                        strippedText.Text = tBase.Translate("Maximum characters exceeded in processing notes");
                        incident.Notes = new Pridavex.Model.ServiceDesk.Note[] { incidentSummaryDescriptionNote, strippedText };
                    }
                    else
                    {
                        incident.Notes = new Pridavex.Model.ServiceDesk.Note[] { incidentSummaryDescriptionNote };
                    }
                }

                if (!string.IsNullOrEmpty(receiptContext.EditingTemplate))
                {
                    incident.EditingTemplate = receiptContext.EditingTemplate;
                }

                // Stamps the notes with the matched user's ID, as for a new incident. It also
                // takes that user's AdminName, or "anonymous" when the column is absent, as the
                // name passed to the save plugin.
                if (!string.IsNullOrEmpty(receiptContext.SubmitterEmail))
                {
                    DataRecord dataRecord = ProcessEmailDataProvider.GetUserIdBySubmitterEmail(plugin.hermes.HermesHeader.PartitionId, receiptContext.SubmitterEmail);

                    if (dataRecord != null)
                    {
                        string adminId = dataRecord.FindValue("ID", "");
                        if (!String.IsNullOrEmpty(adminId))
                        {
                            if (incident.Notes != null)
                            {
                                foreach (Note note in incident.Notes)
                                {
                                    note.User = adminId;
                                }
                            }
                        }
                        this.PridavexUserName = dataRecord.FindValue("AdminName", "anonymous");
                    }
                }
            }
            // Only the new-incident path loads attachment files. For an existing incident this
            // carries whatever receiptContext.Attachments already held.
            incident.Attachments = receiptContext.Attachments;

            CreateOrUpdateIncident(incident, _PartitionId, bReUseIncidentId);


        }





        /// <summary>
        /// Looks the key up in MailReaderErrors.xml for the header's language, building a new
        /// MessageMap on every call.
        /// </summary>
        private string GetErrorMessage(string key)
        {
            MessageMap messageMap = new MessageMap("MailReaderErrors.xml", plugin.hermes.HermesHeader.langId);
            return messageMap.GetMessage(key);
        }

        /// <summary>
        /// Returns the ref of the first item whose id equals defaultID, or null when defaultID is 0
        /// or nothing matches. Example: defaultID 3 with items whose ids are 1 and 3 returns the
        /// second item's ref.
        /// </summary>
        private string SetDefault(RefItem[] items, decimal defaultID)
        {
            String retVal = null;
            if (defaultID != 0)
            {
                foreach (RefItem item in items)
                {
                    if (item.id == defaultID)
                    {
                        retVal = item.@ref;
                        break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Works like SetDefault, but reads the id and ref from each category's nested Item.
        /// </summary>
        private string SetDefaultCategory(CategoryItem[] items, decimal defaultID)
        {
            String retVal = null;
            if (defaultID != 0)
            {
                foreach (CategoryItem item in items)
                {
                    if (item.Item.id == defaultID)
                    {
                        retVal = item.Item.@ref;
                        break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Chooses update when the incident already has an id and create otherwise. After a create,
        /// the returned id and number are written back so the time events below refer to the new
        /// incident. Either plugin is built from the shared plugin and given PridavexUserName and a
        /// cleared UserName. That plugin is then used to send a time event for each note in
        /// AddedNotesWithTime.
        /// </summary>
        private void CreateOrUpdateIncident(Pridavex.Model.ServiceDesk.Incident incident,decimal _PartitionId, bool bReUseIncidentId)
        {
            rCreateIncident incidentPlugin;
            if (incident.idSpecified)
            {
                CommonFunctions.LogDebug(ServiceDeskLogs.EmailReader ,_PartitionId,"Updating existing ticket '{0}'", incident.IncidentNumber);

                rUpdateIncident updatePlugin = new rUpdateIncident(plugin);
                updatePlugin.EmailReaderName = PridavexUserName;

                // we clear the userName from the jwtHeader, as the sdk, sets it to anonymous when the updateIncident doesn't contain ev's, which is
                // the common case for the ticket responder
                updatePlugin.hermes.HermesHeader.UserName = null;

                bool bUpdateDueDate = false;

                updatePlugin.UpdateIncident(incident, out bUpdateDueDate);
                incidentPlugin = updatePlugin;
            }
            else
            {
                CommonFunctions.LogDebug(ServiceDeskLogs.EmailReader ,_PartitionId,"Creating a new ticket");

                rCreateIncident createPlugin = new rCreateIncident(plugin);

                createPlugin.EmailReaderName = PridavexUserName;

                // we clear the userName from the jwtHeader, as the sdk, sets it to anonymous when the createIncident doesn't contain ev's, which is
                // the common case for the ticket responder
                createPlugin.hermes.HermesHeader.UserName = null;

                // bReUseIncidentId is passed only on create.
                CreateIncidentResponse response = createPlugin.CreateIncident(incident, bReUseIncidentId);
                incident.id = response.IncidentID;
                incident.idSpecified = true;
                incident.IncidentNumber = response.IncidentNumber;

                incidentPlugin = createPlugin;

                CommonFunctions.LogDebug(ServiceDeskLogs.EmailReader ,_PartitionId,"Created ticket '{0}'", incident.IncidentNumber);
            }


            // Time tracking impact
            if ((receiptContext.AddedNotesWithTime != null) && (receiptContext.AddedNotesWithTime.Count > 0 ))
            {

                // For each timed note, the saved note's id and edit time are looked up by incident
                // id and override bill rate, and then the override rate is cleared for that note
                // id. The lookup must come first because it matches on that rate. When no row
                // matches, the note keeps its own id and start date.
                foreach (Note note in receiptContext.AddedNotesWithTime)
                {
                    DataRecord dr = NotesDataProvider.GetNoteIDbyOverrideRate(incident.id, note.OverrideBillRate);
                    if (dr != null)
                    {
                        note.id = dr.FindValue("id", 0.0M);
                        note.DateStarted = dr.FindValue("incidentEditDateTime", DateTime.MinValue);
                    }

                    NotesDataProvider.ClearNoteOverrideRate(note.id);

                    SendTimeEvent(note, _PartitionId, incident, incidentPlugin);
                }
            }
        }

        /// <summary>
        /// Builds an IncidentTimeEvent from one note and the saved incident, serializes it to XML
        /// and routes it to time tracking. The billing integration flag, customer id and work order
        /// id are each looked up and set only when found. Failures while resolving the user or
        /// sending are logged and not rethrown, but an exception from the earlier lookups still
        /// propagates.
        /// </summary>
        private void SendTimeEvent(Note note, decimal partitionId, Pridavex.Model.ServiceDesk.Incident incident, rCreateIncident Plugin)
        {
            CommonFunctions.LogDebug(partitionId,
                "~TicketRequest - SendTimeEvent - Sending note text to time tracking," +
                "{0}" +
                " PartitionId: {1}" +
                "{0}" +
                " TicketRef:{2}{0}" +
                " NoteId:{3}",
                Environment.NewLine, partitionId, incident.IncidentNumber, note.id);
            IncidentTimeEvent timeEvent = new IncidentTimeEvent();

            bool serviceBillingIntegration = false;
            DataRecord drSD = OrgServDeskDataProvider.GetSDInfoByTicket(incident.id);

            if ( drSD != null)
            {
                // Only the exact value "Y" in workOrdersFlag turns integration on. A missing
                // record leaves it off.
                serviceBillingIntegration = (drSD.FindValue("workOrdersFlag", "N") == "Y" ? true : false);
            }

                        timeEvent.serviceBillingIntergration = serviceBillingIntegration;
                        timeEvent.incidentActivityId = note.id;
            timeEvent.incidentActivityIdSpecified = true;
            timeEvent.billable = note.Billable;
            timeEvent.billableSpecified = note.BillableSpecified;
            // Hours become minutes, so 1.5 hours gives 90. Zero or negative hours leave the
            // duration unset.
            if (note.HoursWorked > 0)
            {
                timeEvent.durationInMinutes = note.HoursWorked * 60;
            }

            if (!String.IsNullOrEmpty(note.Text))
            {
                // Note text is HTML-encoded before it goes into the payload. Null or empty text is
                // sent as an empty string.
                timeEvent.Note = HttpUtility.HtmlEncode(note.Text);
            }
            else
            {
                timeEvent.Note = String.Empty;
            }

            timeEvent.source = TimeSenderSource.Hermes;
            timeEvent.eventType = TimeEventType.Incident;
            timeEvent.eventTypeSpecified = true;
            // DateStarted may have been replaced in CreateOrUpdateIncident by the saved note's
            // edit time.
            timeEvent.startDate = note.DateStarted;
            timeEvent.incidentId = incident.id;
            timeEvent.@ref = incident.IncidentNumber;

            // A customer id is attached only when the incident has an organization, the service
            // billing record has status "Installed" and activatedFlag "Y", and the lookup returns
            // a positive id.
            if (!String.IsNullOrEmpty(incident.Organization))
            {
                DataRecord serviceBilling = GlobalsDataProvider.GetServiceBillingActive(partitionId);
                string activated = "N";
                string status = "N";
                if (serviceBilling != null)
                {
                    activated = serviceBilling.FindValue("activatedFlag", "N");
                    status = serviceBilling.FindValue("status", "N");
                }
                
                if (status.Equals("Installed") && activated.Equals("Y"))
                {
                    decimal customerId = GlobalsDataProvider.GetCustomerId(incident.Organization, partitionId);
                    if (customerId > 0)
                    {
                        timeEvent.orgCustomerFK = customerId;
                        timeEvent.orgCustomerFKSpecified = true;
                    }
                }
            }

            // A work order that resolves to no positive id is logged and left out; the event is
            // still sent.
            if (!String.IsNullOrEmpty(incident.WorkOrder))
            {
                decimal workOrderId = GlobalsDataProvider.GetWorkOrderId(incident.WorkOrder, partitionId);
                if (workOrderId > 0)
                {
                    timeEvent.workOrderId = workOrderId;
                    timeEvent.workOrderIdSpecified = true;
                }
                else
                {
                    CommonFunctions.LogDebug(partitionId, 
                        "~TicketRequest - Failed to find a work order '{0}' for incident '{1}'", 
                        incident.WorkOrder, incident.id);
                }
            }

            // Serialized with the serializer for TimeEvent, and logged in readable form before it
            // is sent.
            string payload = this.SerializeToString<TimeEvent>(timeEvent);

            CommonFunctions.LogDebug(partitionId, "~TicketRequest - Send Time Event, editingUser: {0}, Payload: {1}",
                note.User, CommonFunctions.PrintXML(payload));

            try
            {
                // The partner user id of the note's user is set on the plugin's header, which
                // SendToTimeTracking routes with, so it must be set before the send. The change
                // stays on that header after the event.
                Plugin.hermes.HermesHeader.PartnerUserId =
                    UsersDataProvider.GetPartnerUserIdFromName(partitionId, note.User).ToString();

                SendToTimeTracking(payload, Plugin);
            }
            catch (Exception ex)
            {
                CommonFunctions.LogException(partitionId, ex, "~TicketRequest - Failed to send time tracking event");
            }
        }

        /// <summary>
        /// Hands the header, the payload and the two fixed names "kTimeTracking" and
        /// "ServiceDeskTime" to SDRouteMessage on a new CommonFunctions instance.
        /// </summary>
        private void SendToTimeTracking(string payload, rCreateIncident Plugin)
        {
            CommonFunctions common = new CommonFunctions();
            common.SDRouteMessage(Plugin.hermes.HermesHeader, payload, "kTimeTracking", "ServiceDeskTime");
        }

        /// <summary>
        /// Writes the object as indented XML into a StringBuilder, using the serializer returned by
        /// GetXmlSerializer for T. The string is read only after the writer has been closed, so all
        /// output has been flushed into the builder.
        /// </summary>
        private string SerializeToString<T>(T objectToSerialize)
        {
            string responseContent;

            StringBuilder sb = new StringBuilder();
            XmlSerializer serializer = typeof(T).GetXmlSerializer();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.Indent = true;
            using (XmlWriter responseWriter = XmlWriter.Create(sb, settings))
            {
                serializer.Serialize(responseWriter, objectToSerialize);
                responseWriter.Close();
            }
            responseContent = sb.ToString();

            return responseContent;
        }
 



        /// <summary>
        /// Returns true when token appears at iStartPos, ignoring case. The length check runs first
        /// so Substring stays in range, and a token that would run past the end gives false.
        /// Example: text "a~HIDE", position 1, token "~hide" gives true.
        /// </summary>
        private bool IsToken(string text,int iStartPos,string token)
        {
            int iLen = token.Length;

            return (iStartPos + iLen <= text.Length) &&
                  (text.Substring(iStartPos, iLen).Equals(token, StringComparison.InvariantCultureIgnoreCase));
        }


        /// <summary>
        /// Scans text for '~' markers. ~hide markers set context.Hidden and are cut from the
        /// returned text. Each ~name=value token is parsed and copied into the context, either to a
        /// fixed field or, for other names, to a validated custom field of the given desk
        /// definition. Scanning stops at the first '~' whose value cannot be parsed, because the
        /// loop continues only while value is non-null.
        /// </summary>
        private string ReplaceFields(string text, ServiceDeskDefinition serviceDesk, ReceiptContext context,decimal _PartitionId)
        {
            int pos = 0;
            int pos2;
            string value = string.Empty;

            // value starts as an empty string so the first pass runs. pos marks where the next
            // search for '~' begins.
            while (value != null && (pos2 = text.IndexOf("~", pos)) >= 0)
            {
                string name_str;
                int iLen = 0;

                // The forms of ~hide followed by a line break or a space are tried first, so that
                // separator is removed along with the marker. The bare "~hide" is tried last.
                if (IsToken(text,pos2,"~hide\r\n"))
                {
                    context.Hidden = true;
                    iLen = "~hide\r\n".Length;
                }
                else if (IsToken(text, pos2, "~hide\n"))
                {
                    context.Hidden = true;
                    iLen = "~hide\n".Length;
                }
                else if (IsToken(text, pos2, "~hide\r"))
                {
                    context.Hidden = true;
                    iLen = "~hide\r".Length;
                }
                else if (IsToken(text, pos2, "~hide "))
                {
                    context.Hidden = true;
                    iLen = "~hide ".Length;
                }
                else if (IsToken(text, pos2, " ~hide"))
                {
                    // assumes a " " in front of the ~hide
                    context.Hidden = true;
                    iLen = "~hide".Length + 1;
                }
                else if (IsToken(text, pos2, "~hide"))
                {               
                    context.Hidden = true;
                    iLen = "~hide".Length;
                }

                if (iLen > 0)
                {
                    // Removing the marker shifts the rest of the text left while pos stays put, so
                    // the search resumes at the same place without skipping any text.
                    text = text.Remove(pos2,iLen);
                    continue;
                }

                // opportunistically search for the end of hte token.
                value = null;
                // From here on, a parse that yields no value ends the whole loop. pos moves past
                // the '~' so the name starts on the next character.
                pos = pos2 + 1;
                // The name runs up to the first '=' after the '~', and at least one character must
                // follow that '='. Otherwise value stays null and scanning stops.
                pos2 = text.IndexOf("=", pos2);
                if (pos2 > 0 && pos2 + 1 < text.Length)
                {
                    // let's get the name of the ~ variable
                    name_str = text.Substring(pos,pos2-pos).ToLower();

                    pos = pos2 + 1;
                    // The character after '=' picks the value form: quoted, wrapped in a numeric
                    // entity, or a bare word. Example: in "Hello ~priority='High' there", the '~'
                    // is at 6, the '=' at 15 and the quotes at 16 and 21, so the name is
                    // "priority", the value is "High" and pos moves to 22.
                    char ch = text[pos];
                    // A value opened by an apostrophe, a double quote, or the Unicode right single
                    // or right double quotation mark ends at the next occurrence of that same
                    // character. A missing closing character leaves value null.
                    if (ch == '\'' || ch == '\"' || ch == '\u2019' || ch == '\u201d')
                    {
                        //we've found the delimiters for the ~ variable, so find the matching end lets get the value of the variable.
                        pos2 = text.IndexOf(ch, pos + 1);
                        if (pos2 > 0)
                        {
                            value = text.Substring(pos + 1, pos2 - pos - 1);
                            pos = pos2 + 1;
                        }
                    }
                    else if (text[pos] == '&' && text[pos + 1] == '#')
                    {          
                        // Handles a value wrapped in the same numeric entity on both sides. For
                        // "~status=&#39;Open&#39;", the digits run from 10 to the ';' at 12, so
                        // codeStr is "39;". It is found again at 19, and the value runs from 13 to
                        // two characters before that, dropping "&#", which gives "Open"; pos then
                        // moves to 22.
                        pos += 2;                        
                        // Advances over digits. The value is parsed only when the character it
                        // stops on is ';'.
                        for (pos2 = pos; ((text[pos2] != ';') && char.IsDigit(text[pos2])); pos2++)
                           ;

                        if (text[pos2] == ';')
                        {
                            string codeStr = text.Substring(pos, pos2 - pos + 1);
                            pos = pos2 + 1;

                            pos2 = text.IndexOf(codeStr, pos);
                            if (pos2 > 0)
                            {
                                value = text.Substring(pos, pos2 - pos - 2);
                                pos = pos2 + codeStr.Length;
                            }
                        }
                    }
                    else
                    {
                        // A bare value skips leading whitespace and then runs to the next
                        // whitespace or the end of the text. pos2 starts one past pos, so at least
                        // one character is taken. Example: "~priority= High rest" gives "High".
                        while (pos < text.Length)
                        {
                            ch = text[pos];
                            if (!char.IsWhiteSpace(ch))
                                break;
                            pos++;
                        }

                        pos2 = pos + 1;
                        while (pos2 < text.Length)
                        {
                            ch = text[pos2];
                            if (char.IsWhiteSpace(ch))
                                break;
                            pos2++;
                        }

                        if (pos < pos2)
                        {
                            value = text.Substring(pos, pos2 - pos);
                        }
                    }

                    if (value != null)
                    {
                        // if we find html encoded tokens, we decode them                  
                        HtmlDocument htmlDoc = new HtmlDocument();
                        // The raw value is parsed as HTML and only its inner text is kept, so
                        // markup and encoded entities from HTML bodies become plain text.
                        htmlDoc.LoadHtml(value);
                        // Names were lower-cased, so the fixed names below match whatever their
                        // case in the text. Each fixed name overwrites its context field, and
                        // "ticid" is accepted and ignored. Any other name is treated as a custom
                        // field only when the desk definition has custom fields, and is dropped
                        // otherwise.
                        value = htmlDoc.DocumentNode.InnerText;

                        // tokenize the ones we find from here.
                        if (name_str == "username")
                            context.SubmitterName = value;
                        else if (name_str == "useremail")
                            context.SubmitterEmail = value;
                        else if (name_str == "userphone")
                            context.SubmitterPhone = value;
                        else if (name_str == "category")
                            context.Category = value;
                        else if (name_str == "priority")
                            context.Priority = value;
                        else if (name_str == "status")
                            context.Status = value;
                        else if (name_str == "assignee")
                            context.Assignee = value;
                        else if (name_str == "severity")
                            context.Severity = value;
                        else if (name_str == "solutiontype")
                            context.SolutionType = value;
                        else if (name_str == "machineid")
                            context.Machine = value;
                        else if (name_str == "machinegroup")
                            context.MachineGroup = value;
                        else if (name_str == "organization")
                            context.Organization = value;
                        else if (name_str == "ticid")
                        {
                            // do nothing as a variable
                        }
                        else if (serviceDesk != null && serviceDesk.CustomFields != null)
                        {
                            // let's make sure we have the custom fields array of values which is sourced from the email
                            if (context.CustomFields == null)
                            {
                                // The first custom-field token fills the map with every field of
                                // the definition at its default value, so the incident later
                                // receives the full set of fields, not only those named in the
                                // text.
                                context.CustomFields = new CustomFieldMap();
                                foreach (CustomFieldType cfield in serviceDesk.CustomFields)
                                {
                                    context.CustomFields.Add(cfield.FieldName, cfield.DefaultValue);
                                }
                            }

                            // Add the values to the custom fields array if they were provided and the values seem to fit
                            bool bValidCustomVariable = true;
                            // bValidCustomVariable is true when the value is rejected. List fields
                            // start rejected and are accepted when the value equals a list entry,
                            // ignoring case. Numeric, decimal, date and boolean formats are
                            // accepted when the value parses, and any other format is accepted as
                            // is. Example: a Number field takes "12", while "12.5" is logged and
                            // skipped.
                            foreach (CustomFieldType cfield in serviceDesk.CustomFields)
                            {
                                if (cfield.FieldName.Equals(name_str, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    if (cfield.FieldFormat == FieldFormat.List)
                                    {
                                        foreach (RefItem refItems in cfield.Values)
                                        {
                                            // Matching compares each list entry's Value, not its
                                            // ref.
                                            if (refItems.Value.Equals(value, StringComparison.InvariantCultureIgnoreCase))
                                                bValidCustomVariable = false;
                                        }
                                    }
                                    else if (cfield.FieldFormat == FieldFormat.Currency || cfield.FieldFormat == FieldFormat.Decimal
                                       || cfield.FieldFormat == FieldFormat.DoubleField)
                                    {
                                        decimal currencyNumber;
                                        bValidCustomVariable = !decimal.TryParse(value, out currencyNumber);
                                    }
                                    else if (cfield.FieldFormat == FieldFormat.Number)
                                    {
                                        int intNumber;
                                        bValidCustomVariable = !int.TryParse(value, out intNumber);
                                    }
                                    else if (cfield.FieldFormat == FieldFormat.DateTime || cfield.FieldFormat == FieldFormat.Date)
                                    {
                                        DateTime dateValue;
                                        bValidCustomVariable = !DateTime.TryParse(value, out dateValue);
                                    }
                                    else if (cfield.FieldFormat == FieldFormat.Boolean)
                                    {
                                        bool booleanValue;
                                        bValidCustomVariable = !bool.TryParse(value, out booleanValue);
                                    }
                                    else
                                    {
                                        bValidCustomVariable = false;
                                    }

                                    if (bValidCustomVariable)
                                    {
                                        string su_name = null;

                                        // The warning names the submitter by name when one is
                                        // known, otherwise by email.
                                        su_name = ((receiptContext.SubmitterName != null)
                                            ? receiptContext.SubmitterName
                                            : receiptContext.SubmitterEmail);

                                        CommonFunctions.LogWarn(ServiceDeskLogs.EmailReader ,_PartitionId,
                                            "Ticket request from '{0}' contains an invalid value '{1}' for field '{2}'",
                                            su_name, value, name_str);
                                    }
                                    else
                                    {
                                        // ok let's update the values with the submitted value value
                                        context.CustomFields[name_str] = value;
                                    }
                                    // Only the first definition field with a matching name is
                                    // considered.
                                    break; //we have found an update the correct custom field, stop looking
                                }
                            }
                        }
                    }
                }
            }
            // Only ~hide markers have been removed. The name=value tokens remain in the returned
            // text.
            return text;
        }

        /// <summary>
        /// Copies receipt values that must become references onto the incident. Category is
        /// resolved to a category ref through its pipe-separated path within the incident's desk.
        /// Every other public field of the receipt carrying a ForeignKeyAttribute is looked up in
        /// the attribute's schema.table by column value, scoped to the incident's desk when
        /// UseServiceDesk is set. The REF found is written by reflection to the incident property
        /// named by IncidentField.
        /// </summary>
        private void MapReceiptContext(ReceiptContext context,Pridavex.Model.ServiceDesk.Incident incident)
        {
            // Map items that don't need foreign key lookups
            Dictionary<string, PropertyInfo> props = new Dictionary<string, PropertyInfo>();
            // Incident properties are indexed by exact name so that each attribute's IncidentField
            // can be matched. A name with no matching property is skipped without a log entry.
            PropertyInfo[] properties = incident.GetType().GetProperties();
            foreach (PropertyInfo info in properties)
            {
                props[info.Name] = info;
            }

            //Map items that require foreign key lookups
            FieldInfo[] fields = context.GetType().GetFields();
            foreach (FieldInfo info in fields)
            {
                // Category is matched by field name, ignoring case, and handled before the
                // attribute check. A path that does not resolve leaves the current category, such
                // as the desk default.
                if (info.Name.Equals("Category",StringComparison.CurrentCultureIgnoreCase))
                {
                    if (!String.IsNullOrEmpty(context.Category))
                    {
                        string catRef = CommonFunctions.LocateCategoryRefUsingFullPathWithPipes(incident.ServiceDeskName,
                            context.PartitionID, context.Category);

                        if (!string.IsNullOrEmpty(catRef))
                        {
                            incident.Category = catRef;
                        }
                    }

                    // continue keeps the Category field away from the foreign-key handling below.
                    continue;
                }

                // Only the first ForeignKeyAttribute on a field is used.
                object[] attributes = info.GetCustomAttributes(typeof(ForeignKeyAttribute), false);
                if (attributes != null && attributes.Length > 0)
                {
                    ForeignKeyAttribute fkAttribute = (ForeignKeyAttribute)attributes[0];
                    // The cast requires every attributed field to be a string. A null value skips
                    // the lookup.
                    string value = (string)info.GetValue(context);
                    if (value != null)
                    {
                        decimal serviceDeskID;
                        if (fkAttribute.UseServiceDesk)
                        {
                            // When the attribute is not desk-scoped, 0 is passed as the desk id.
                            serviceDeskID = incident.ServiceDeskDefinition.id;
                        }
                        else
                        {
                            serviceDeskID = 0;
                        }
                        DataRecord record = ProcessEmailDataProvider.GetRefDynamic(fkAttribute.Schema + "."
                            + fkAttribute.Table, fkAttribute.Column, value, serviceDeskID);
                        
                        string matchedObjectRef = string.Empty;
                        if (record != null)
                        {
                            matchedObjectRef = record.FindValue("REF", string.Empty);
                        }
                        string fieldName = fkAttribute.IncidentField;

                        // An unmatched value is only logged, and the incident keeps what it had,
                        // such as a desk default.
                        if (string.IsNullOrEmpty(matchedObjectRef) == true)
                        {
                            // The ref name could not be located
                            CommonFunctions.LogWarn(ServiceDeskLogs.EmailReader ,context.PartitionID, "The field '{0}' in receipt '{1}' contains an invalid value '{2}'.", info.Name, context.ID, value);
                        }
                        else if (props.ContainsKey(fieldName))
                        {
                            PropertyInfo info2 = props[fieldName];
                            // The property receives the REF string, so the target property must be
                            // a writable string property.
                            info2.SetValue(incident, matchedObjectRef, null);
                        }
                    }
                }
            }
        }



        // pass in a MachineOrgId (in service desk terms it's the machine's orgFk)
        // pass in a eMailAddr with which to search with
        // Returns
        // retVal 0 -- If nothing was found, empty staffOrgId provided and the global vars were not updated
        // retVal n -- Was the number of rows that were actually retrieved
        private int GetOrgStaffwSubmitterEmail(decimal MachineOrgId,string eMailAddr,out string orgRef,out string staffRef,
            out string orgStaffInfo,out string orgStaffFone,out string xtraRows,decimal PartitionId)
        {
            // Prepare these for return
            staffRef = string.Empty;
            // The out values start empty, so callers see empty strings when no row is selected.
            // Every row is listed in an HTML table for the note, and at most one is selected and
            // highlighted. With MachineOrgId -1 the first row is taken; with any value other than
            // 1, the first row whose Orgid equals MachineOrgId is taken; with 1, no row is taken.
            // Example: MachineOrgId 42 and rows with Orgid 7, 42, 42 select the second row.
            orgRef = string.Empty;
            orgStaffInfo = string.Empty;
            orgStaffFone = string.Empty;

            // Markup pieces for the report table. The caption is filled with the HTML-encoded
            // email address.
            string tableHead = "<table border=\"0\" bordercolor=\"#0000FF\" cellpadding=\"3\" style=\"background-color:#FFFFFF\" width=\"600\" >";
            string tableTail = "</table><br />";
            string tableCaption = "<caption style=\"font-size:large\" >Staff associations found for '{0}' are listed below, the 1st highlighted row was used</caption>";
            string tableHeaderRow = "<tr><th style=\"font-weight:bold\" >Name</th><th style=\"font-weight:bold\" >Title</th>" +
                "<th style=\"font-weight:bold\" >Organization</th><th style=\"font-weight:bold\" >Telephone</th>" +
                "<th style=\"font-weight:bold\" >Source</th></tr>";
            StringBuilder retVals = new StringBuilder();

            int retVal = 0;

            if (!string.IsNullOrEmpty(eMailAddr))
            {
                try
                {
                    // helper values for sorting:emailAddr,username,machineName,orgName,ascending,ticId,notesRefId,orgRef,asset_id,lastname,firstname,email,title,orgid,ticprefix
                    // helper values for _fieldsToMatchOn: emailAddr, username, machineName, orgName
                    
                    DataObject dataObject = ProcessEmailDataProvider.GetOrgStaffBySubmitterEmail(PartitionId, eMailAddr, "emailAddr");

                    // The lookup matches on the emailAddr field. bRet records whether a row has
                    // been selected, so every later row is only listed.
                    bool bRet = false;
                    if (dataObject != null)
                    {
                        if (dataObject.DataRecord.Count > 0)
                        {
                            retVals.Append(tableHead);
                            retVals.Append(string.Format(tableCaption, HttpUtility.HtmlEncode(eMailAddr)));
                            retVals.Append(tableHeaderRow);
                            foreach (DataRecord record in dataObject.DataRecord)
                            {
                                // retVal counts every row returned, not only the selected one.
                                retVal++;

                                string staffRef_tmp = record.FindValue("StaffRef", "");
                                string orgRef_tmp = record.FindValue("OrgRef", "");
                                string staffFullName = record.FindValue("StaffFullName", "");
                                string staffTitle = record.FindValue("StaffTitle", "");
                                string orgName = record.FindValue("OrgName", "");
                                string emailAddr = record.FindValue("email", "");
                                string fone = record.FindValue("fone", "");
                                string source = record.FindValue("srcPath", "");
                                decimal orgId= record.FindValue("Orgid", -21m);



                                // The selected row supplies the staff ref, the org ref, the phone
                                // and a text such as "Name/Title/Org" joined with '/'. It is shown
                                // with a coloured background, while the other rows get a white
                                // one.
                                if ((MachineOrgId == -1) && (retVal == 1))
                                {
                                    // use the 1st returned record
                                    bRet = true;
                                    staffRef = staffRef_tmp;
                                    orgRef = orgRef_tmp;
                                    orgStaffInfo = staffFullName + '/' + staffTitle + '/' + orgName;
                                    orgStaffFone = fone;

                                    retVals.Append(string.Format("<tr style=\"background-color:#99FFFF\" ><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td></tr>",
                                        staffFullName, staffTitle, orgName, fone, source));
                                }
                                else if ((MachineOrgId != 1) && (bRet == false))
                                {
                                    // use the machineID
                                    if (orgId == MachineOrgId)
                                    {
                                        bRet = true; // exit condition when this is set to TRUE

                                        staffRef = staffRef_tmp;
                                        orgRef = orgRef_tmp;
                                        orgStaffInfo = staffFullName + '/' + staffTitle + '/' + orgName;
                                        orgStaffFone = fone;
                                        retVals.Append(string.Format("<tr style=\"background-color:#99FFFF\" ><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td></tr>",
                                            staffFullName, staffTitle, orgName, fone, source));
                                    }
                                    else
                                    {
                                        // when there is NO overlap between the query results and the machine's org id - use the 1st returned record
                                        retVals.Append(string.Format("<tr style=\"background-color:#FFFFFF\" ><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td></tr>",
                                            staffFullName, staffTitle, orgName, fone, source));
                                    }
                                }
                                else
                                {
                                    retVals.Append(string.Format("<tr style=\"background-color:#FFFFFF\" ><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td></tr>",
                                        staffFullName, staffTitle, orgName, fone, source));
                                }

                            }

                            retVals.Append(tableTail);

                            // After the table, a heading is added when a machine organization was
                            // given but no row matched it. With -1 a row is always selected, so
                            // this applies only to values other than -1 and 1.
                            if ((MachineOrgId != 1) && (bRet == false))
                            {
                                // if we don't find matching Orgs, we change the exception condition message.
                                retVals.Append("<h2 style=\"font-weight:bold\">Unable to locate matching Organization for Auto Assigned Machine</h2>");
                            }

                        }
                        else
                        {
                            // An empty result produces a heading saying so, and retVal stays 0.
                            retVals.Append(string.Format("<h2 style=\"font-weight:bold\">There were no staff associations found for '{0}'</h2>",
                                HttpUtility.HtmlEncode(eMailAddr)));
                        }
                    }

                }
                catch (Exception exc)
                {
                    // A failure is logged, and the method returns whatever was gathered so far,
                    // including the count of rows read before the error.
                    CommonFunctions.LogException(ServiceDeskLogs.EmailReader ,PartitionId, exc,
                        "{0} : Error in ProcessEmail:TicketRequest.cs:GetOrgStaffwSubmitterEmail - eMailAddr='{1}'  retVal='{2}'  orgRef='{3}'  staffRef='{4}'.",
                        GetType().FullName, exc, eMailAddr, retVal, orgRef, staffRef);
                }
            }
            else
            {
                CommonFunctions.LogWarn(ServiceDeskLogs.EmailReader ,PartitionId, "WARNING - ProcessEmail:TicketRequest.cs:GetOrgStaffwSubmitterEmail was called with a BLANK eMailAddr parameter.");
            }

            // xtraRows is never empty because of the leading "<br />", even for a blank email or
            // an empty result.
            xtraRows = "<br />" + retVals.ToString();

            return retVal;
        }

    }

}

/*
 * Moves service desk tickets between the database and an XML export document, and runs as a
 * background plugin whose request picks either export or import. Export writes a root element
 * holding one service desk definition, taken from the first ticket that can be exported, followed
 * by the tickets themselves. Validate and CreateTickets read that layout back in the same order.
 * Import deletes or skips tickets that already exist, clears references to users, organizations
 * and staff the partition does not know, and creates each ticket. It collects related-ticket links
 * in a dictionary so that the associations are created only after every ticket exists, and it
 * reports outcomes to the user through inbox messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

using Pridavex.Model.ServiceDesk;
using Pridavex.Model.Interaction;

using Pridavex.Application;
using Pridavex.AppFoundation.Common;
using Pridavex.ImportCenter;
using Request = Pridavex.ImportCenter.Request;

using System.Data.SqlClient;

namespace Pridavex.ServiceDesk
{

    /**
     * This class implements the import/export of tickets.
     *
     * Validate checks that a file is a ticket export and that the service desk it
     * refers to exists.  CreateTickets writes the tickets into the database through
     * rCreateIncident, and afterwards creates the associations between related tickets.
     **/
    public class rImportIncidents : GenericPluginBase
    {
        /// <summary>
        /// XML namespace that the root, definition and ticket elements must carry for Validate and
        /// CreateTickets to recognize them.
        /// </summary>
        private const string ServiceDeskNS = "http://www.pridavex.com/vsa/2007/12/ServiceDeskDefinition.xsd";
        /// <summary>
        /// Set by DeserializeRequest. When it is non-null, Process runs an export instead of an
        /// import.
        /// </summary>
        private ExportDetail exportDetail;
        /// <summary>
        /// Set by DeserializeRequest and read by Process on the import path for the file name and
        /// the overwrite flag.
        /// </summary>
        private ImportDetail importDetail;
        /// <summary>
        /// Ticket numbers of the association group being created at the moment.
        /// ProcessRelatedTickets overwrites it for each group, and FillTemplateDataTable builds its
        /// rows from whatever was stored last.
        /// </summary>
        private string[] SelectedIncidents;

        /// <summary>
        /// Filled by Validate from the file's service desk definition and exposed through Prefix
        /// and ServiceDeskName. Both stay empty until Validate has read a definition.
        /// </summary>
        private string prefix = String.Empty;
        private string servDesk = String.Empty;

        /// <summary>
        /// This overload passes only the error file name to the base and, unlike the caller
        /// overload, does not call Initialize.
        /// </summary>
        public rImportIncidents()
            : base("IncidentEntryErrors.xml")
        {
        }

        /// <summary>
        /// Shares the caller's transaction context and initializes at once. CreateTickets and
        /// ExportTickets build helpers such as rCreateIncident and rGetIncident in the same way,
        /// handing them this instance.
        /// </summary>
        public rImportIncidents(Hermes.TransactionPluginBase caller)
            : base(caller, "IncidentEntryErrors.xml")
        {
            //Tell this plugin to do its initilization
            Initialize();
        }

        /// <summary>
        /// Stores the request in exportDetail or importDetail as a side effect, so the type of the
        /// incoming request decides which path Process takes. A plain Request is returned but sets
        /// neither field.
        /// </summary>
        protected override object DeserializeRequest()
        {
            if (IsRequestType("ExportDetail")) return exportDetail = this.Deserialize<ExportDetail>();
            if (IsRequestType("ImportDetail")) return importDetail = this.Deserialize<ImportDetail>();
            if (IsRequestType("Request")) return this.Deserialize<Request>();
            return null;
        }

        /**
         * Exports a list of tickets IDs into the given file.
         **/
        public void ExportTickets(string fileName, string[] tickets)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;

            // The writer is closed here once the overload has written the whole document, so the
            // output file is complete only after this call returns.
            XmlWriter writer = XmlWriter.Create(fileName);
            ExportTickets(fileName, writer, tickets);
            writer.Close();
        }

        /**
         * Exports a list of tickets IDs into the given writer.
         **/
        public void ExportTickets(string fileName, XmlWriter writer, string[] tickets)
        {
            // Every ticket is fetched through the same rGetIncident instance, which is built with
            // this plugin as its caller.
            rGetIncident getTicket = new rGetIncident(this);

            XmlSerializer xsTicket = typeof(Incident).GetXmlSerializer();
            XmlSerializer xsDKLDef = typeof(ServiceDeskDefinition).GetXmlSerializer();

            // The root element name comes from the XmlRoot attribute on TicketExport, falling back
            // to TicketExport when the attribute names none. Its namespace is written as given,
            // and the code expects the attribute to be present.
            object[] obj = typeof(TicketExport).GetCustomAttributes(typeof(XmlRootAttribute), false);
            XmlRootAttribute rootAttr = (XmlRootAttribute)obj[0];
            string elementName = rootAttr.ElementName;
            if (string.IsNullOrEmpty(elementName))
                elementName = "TicketExport";
            writer.WriteStartElement(elementName, rootAttr.Namespace);

            bool firstTicket = true;
            // A ticket that ExportIncident cannot return is left out without notice, so the output
            // may hold fewer tickets than requested. If none can be exported, the root stays empty
            // and holds no definition either.
            foreach (string ticketRef in tickets)
            {
                ADODataManager.ClearParameterCache();
                Incident ticket = getTicket.ExportIncident(ticketRef);
                if (ticket == null)
                    continue;

                // Only the first exported ticket's service desk definition is written, so a list
                // mixing desks is exported under that one definition. Import likewise reads
                // exactly one definition before the tickets.
                if (firstTicket == true)
                {
                    ADODataManager.ClearParameterCache();
                    rGetServiceDeskDefinition getSdDef = new rGetServiceDeskDefinition(this);
                    ServiceDeskDefinition sdDef = getSdDef.ExportServiceDeskDefinition(ticket.ServiceDeskName, false);
                    xsDKLDef.Serialize(writer, sdDef);
                    firstTicket = false;
                }

                xsTicket.Serialize(writer, ticket);
            }

            writer.WriteEndElement();
            {
                // The completion message is built from the application URL, the file name and a
                // time three days after now.
                InboxMessage message = new InboxMessage(UserName, GetMessage("TicketExportDone"),
                    GetMessage("TicketsExported", new object[] { UtilData.GetVsaUrl(), fileName, DateTime.Now.Add(new TimeSpan(3, 0, 0, 0)) }));
                SendMessageToUser(message);
            }
        }

        /**
         * Validates a file is valid and can be imported.
         **/
        public string Validate(string fileName)
        {
            // A null result means the file passed. Every problem that is found comes back as a
            // user message rather than an exception.
            string error = null;
            XmlReader reader = null;
            try
            {
                reader = XmlReader.Create(fileName);
                if (reader.MoveToContent() == XmlNodeType.Element)
                {
                    // A root that is not TicketExport in the service desk namespace is rejected.
                    // Otherwise the service desk check runs only when the first child element is a
                    // ServiceDeskDefinition.
                    if (reader.IsStartElement("TicketExport", ServiceDeskNS) == false)
                    {
                        error = GetMessage("FileNotImport");
                    }
                    else if (reader.Read() && reader.MoveToContent() == XmlNodeType.Element && reader.IsStartElement("ServiceDeskDefinition", ServiceDeskNS))
                    {
                        XmlSerializer sdDefSerializer = typeof(ServiceDeskDefinition).GetXmlSerializer();
                        ServiceDeskDefinition sdDef = (ServiceDeskDefinition)sdDefSerializer.Deserialize(reader);
                        this.prefix = sdDef.SDPrefix;
                        this.servDesk = sdDef.Name;

                        // The definition's Name must match an existing service desk REF in this
                        // partition. A null or DBNull result means no such desk, and the error
                        // message names the missing desk.
                        ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
                        ADODataManager.AddParameter("@name", SqlDbType.NVarChar, ParameterDirection.Input, 100, sdDef.Name);
                        object obj = ADODataManager.ExecuteScalar("SELECT REF FROM kasadmin.orgservDeskDefn WHERE REF=@name AND PartitionID=@PartitionID", CommandType.Text);
                        ADODataManager.ClearParameterCache();

                        if (obj == null || obj == DBNull.Value)
                        {
                            error = string.Format(GetMessage("NoServiceDesk", sdDef.Name));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any read or parse failure, including a file that is not XML at all, is logged
                // with the full exception text and reported as an invalid import file.
                AddSystemError("Error reading ticket import file : " + e, this.GetType().FullName);
                error = GetMessage("TicketImportInvalid");
            }
            finally
            {
                if (reader != null) reader.Close();
            }
            return error;
        }

        /**
         * Imports the tickets in the given file and returns the tickets that were skipped.
         **/
        public List<string> ImportTickets(string fileName, bool overwrite)
        {
            // The result is null when no ticket was skipped, and Process treats null as full
            // success.
            List<string> skippedTickets = null;
            XmlReader reader = null;
            try
            {
                // MoveToContent lands on the root element and Read steps past its start tag. That
                // leaves the reader at the content CreateTickets expects: the service desk
                // definition, then the tickets.
                reader = XmlReader.Create(fileName);
                reader.MoveToContent();
                reader.Read();
                // No response object is passed on this path, so STAFFCLEAR notices are not
                // collected.
                skippedTickets = CreateTickets(overwrite, reader, null);
            }
            finally
            {
                if (reader != null) reader.Close();
            }
            return skippedTickets;
        }

        /**
         * Imports tickets from the given XmlReader.
         **/
        public List<string> CreateTickets(bool overwrite, XmlReader reader, ImportResponse response)
        {
            Incident xmlIncident;
            
            // Maps a ticket number to the tickets it will be associated with. BuildTicketRelation
            // fills it during the loop and ProcessRelatedTickets consumes it afterwards.
            Dictionary<string, IList<string>> rhash = new Dictionary<string, IList<string>>();
            int numIncidents = 0;
            List<string> skippedTickets = null;

            // These reference lists are loaded once, up front, so each ticket's owner, submitter,
            // assignee, note users and organization can be checked in memory instead of by one
            // query per ticket.
            List<string> validUsers = new List<string>();
            List<string> validOrgs = new List<string>();
            List<string> validStaff = new List<string>();

            try
            {
                // Only partner users with an admin ID count as valid users, while every
                // organization in the partition counts. Both queries share the one @PartitionID
                // parameter, which is cleared only after the second query.
                ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
                using (SqlDataReader ureader = ADODataManager.ExecuteDataReader("SELECT REF FROM PartnerUser WHERE PartitionID=@partitionID AND adminID IS NOT NULL", CommandType.Text))
                {
                    while (ureader.Read())
                    {
                        validUsers.Add(ureader.GetString(0));
                    }
                    ureader.Close();
                }

                using (SqlDataReader oreader = ADODataManager.ExecuteDataReader("SELECT REF FROM kasadmin.organization WHERE PartitionID=@PartitionID", CommandType.Text))
                {
                    while (oreader.Read())
                    {
                        validOrgs.Add(oreader.GetString(0));
                    }
                    oreader.Close();
                }
                ADODataManager.ClearParameterCache();

                //don't know why mtTransaction isn't setup for us, but to be safe, do it for them.
                if (hermes.MTTransaction == null) hermes.MTTransaction = new Hermes.mTTransaction();

                //First things first, get servdesk--if DNE, create it.

                XmlSerializer xsDKLDef = typeof(ServiceDeskDefinition).GetXmlSerializer();
                // The definition must be the element the reader is positioned on. If no service
                // desk of that name exists in this partition, rCreateServiceDesk creates one from
                // the imported definition before any ticket is written.
                ServiceDeskDefinition sdDef = (ServiceDeskDefinition)xsDKLDef.Deserialize(reader);
                ADODataManager.ClearParameterCache();
                ADODataManager.AddParameter("@ref", SqlDbType.NVarChar, ParameterDirection.Input, 100, sdDef.Name);
                ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
                object obj = ADODataManager.ExecuteScalar("SELECT ID FROM kasadmin.orgServDeskDefn WHERE REF=@ref AND PartitionID=@PartitionID", CommandType.Text);

                if (obj == null || obj == DBNull.Value)
                {
                    //Need to create a servdesk referene.
                    rCreateServiceDesk rCreateSD = new rCreateServiceDesk(this);
                    rCreateSD.SetServDesk(sdDef);
                    rCreateSD.Process();
                }

                XmlSerializer xmlDeserializer = typeof(Incident).GetXmlSerializer();

                // Deserialize consumes each Incident element, so the loop ends at the first
                // element that is not a ticket in the service desk namespace.
                while (reader.IsStartElement("Incident", ServiceDeskNS))
                {
                    xmlIncident = (Incident)xmlDeserializer.Deserialize(reader);
                    bool skipTicket = false;
                    
                    ADODataManager.ClearParameterCache();
                    ADODataManager.AddParameter("@ref", SqlDbType.NVarChar, ParameterDirection.Input, 100, xmlIncident.IncidentNumber);
                    ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
                    // Existing tickets are matched by number within the partition. With overwrite,
                    // the old row is deleted by ID and the ticket is imported again. Without it,
                    // the number goes into skippedTickets, a list created only on the first skip
                    // so that it stays null when nothing is skipped.
                    obj = ADODataManager.ExecuteScalar("SELECT ID FROM kasadmin.SDIncident WHERE REF=@ref AND PartitionID=@PartitionID", CommandType.Text);
                    ADODataManager.ClearParameterCache();

                    if (obj != null && obj != DBNull.Value)
                    {
                        if (overwrite == true)
                        {
                            ADODataManager.AddParameter("@ID", SqlDbType.Decimal, ParameterDirection.Input, 26, obj);
                            ADODataManager.ExecuteNonQuery("DELETE FROM kasadmin.SDIncident WHERE ID=@ID", CommandType.Text);
                        }
                        else
                        {
                            if (skippedTickets == null)
                                skippedTickets = new List<string>();

                            skippedTickets.Add(xmlIncident.IncidentNumber);
                            skipTicket = true;
                        }
                    }

                    if (skipTicket == false)
                    {
                        //Make sure everything is consistent.
                        
                        if (string.IsNullOrEmpty(xmlIncident.Owner) == false && !validUsers.Contains(xmlIncident.Owner))
                            xmlIncident.Owner = null;

                        if (string.IsNullOrEmpty(xmlIncident.Submitter) == false && !validUsers.Contains(xmlIncident.Submitter))
                            xmlIncident.Submitter = null;

                        if (xmlIncident.AssigneeType == AssigneeType.USER && string.IsNullOrEmpty(xmlIncident.Assignee) == false && !validUsers.Contains(xmlIncident.Assignee))
                        {
                            xmlIncident.Assignee = null;
                            xmlIncident.AssigneeType = AssigneeType.NONE;
                        }
                        xmlIncident.LockTimeSpecified = false;
                        xmlIncident.LockUser = null;

                        //ORG IMPORT
                        if (string.IsNullOrEmpty(xmlIncident.Organization) == false && !validOrgs.Contains(xmlIncident.Organization))
                            xmlIncident.Organization = null;

                        // An organization ID that matches no org row stays on the ticket but is
                        // marked as not specified.
                        if (xmlIncident.OrgIDSpecified)
                        {
                            ADODataManager.AddParameter("@orgID", SqlDbType.Decimal, ParameterDirection.Input, 26, xmlIncident.OrgID);
                            obj = ADODataManager.ExecuteScalar("SELECT ID FROM kasadmin.org WHERE ref=@orgID", CommandType.Text);
                            if (obj == null || obj == DBNull.Value) 
                                xmlIncident.OrgIDSpecified = false;
                        }

                        //Staff imports.
                        if (!String.IsNullOrEmpty(xmlIncident.OrganizationStaff))
                        {
                            ADODataManager.AddParameter("@staffID", SqlDbType.NVarChar, ParameterDirection.Input, 26, xmlIncident.OrganizationStaff);
                            ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
                            obj = ADODataManager.ExecuteScalar("SELECT ID FROM kasadmin.orgStaff WHERE ref=@staffID AND partitionId=@PartitionID", CommandType.Text);
                            if (obj == null || obj == DBNull.Value)
                            {
                                if (! (String.IsNullOrEmpty(xmlIncident.OrganizationStaffName) && String.IsNullOrEmpty(xmlIncident.OrganizationStaffEmail)))
                                {
                                    xmlIncident.OrganizationStaff = null;
                                    ADODataManager.ClearParameterCache();
                                    ADODataManager.AddParameter("@eType", SqlDbType.VarChar, ParameterDirection.Input, 256, "emailAddr");
                                    ADODataManager.AddParameter("@eaddress", SqlDbType.VarChar, ParameterDirection.Input, 256, xmlIncident.OrganizationStaffEmail);
                                    ADODataManager.AddParameter("@staffName", SqlDbType.VarChar, ParameterDirection.Input, 35, xmlIncident.OrganizationStaffName);
                                    ADODataManager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, this.PartitionID);
                                    string firstEmailMatch = (string)ADODataManager.ExecuteScalar("SELECT TOP 1 o.ref FROM kasadmin.EAddress e "
                                        + "INNER JOIN kasadmin.orgStaff o on o.primaryEmailFK = e.id where o.partitionId=@PartitionID and (e.eaddressType=@eType and e.eaddressNo=@eaddress or "
                                        + " o.staffFullName = @staffName)", CommandType.Text);

                                    if (!String.IsNullOrEmpty(firstEmailMatch))
                                    {
                                        xmlIncident.OrganizationStaff = firstEmailMatch;
                                    }
                                    else
                                    {
                                        //Null check to make testing easier.
                                        if (response != null) response.AddMessage("STAFFCLEAR",
                                            new string[] { xmlIncident.IncidentNumber, String.IsNullOrEmpty(xmlIncident.OrganizationStaffName) ? "EMPTY" : xmlIncident.OrganizationStaffName,
                                                String.IsNullOrEmpty(xmlIncident.OrganizationStaffEmail) ? "EMPTY" : xmlIncident.OrganizationStaffEmail });

                                        xmlIncident.OrganizationStaffName = null;
                                        xmlIncident.OrganizationStaffEmail = null; 
                                    }

                                }
                            }
                        }
                                

                        //End of Org Import.
                        //Clean bad owners on notes.
                        if (xmlIncident.Notes != null)
                        {
                            // Note authors that are not valid users are cleared, the same rule
                            // that is applied to the owner and the submitter.
                            foreach (Note n in xmlIncident.Notes)
                            {
                                if (!String.IsNullOrEmpty(n.User) && !(validUsers.Contains(n.User)))
                                {
                                    n.User = null;
                                }
                            }
                        }

                        // This must run before ImportIncident. It records the related tickets and
                        // then clears RelatedIncidents, so the ticket is created without them, and
                        // the associations are created after the loop once every ticket exists.
                        BuildTicketRelation(xmlIncident, rhash);

                        rCreateIncident incidentCreator = new rCreateIncident(this);
                        incidentCreator.ImportIncident(xmlIncident);

                        numIncidents++;
                    }
                }

                //Now attempt to do the related tickets.
                if (rhash != null && rhash.Count > 0)
                {
                    // Runs only when at least one association survived pruning, and only after the
                    // last ticket has been created.
                    ProcessRelatedTickets(rhash);
                }
                string msg = string.Empty;
                // Chooses the message. No skips gives the success message, more than 50 skips
                // gives a summary, and 1 to 50 skips lists the numbers joined by commas, so three
                // skipped tickets 101, 102 and 103 give "101, 102, 103".
                if (skippedTickets == null || skippedTickets.Count == 0)
                {
                    msg = GetMessage("TicketImportSuccess");
                }
                else if (skippedTickets.Count > 50)
                {
                    msg = GetMessage("TicketImportManySkipped");
                }
                else
                {
                    msg = GetMessage("TicketImportSomeSkipped", string.Join(", ", skippedTickets.ToArray()));
                }

                InboxMessage message = new InboxMessage(UserName, GetMessage("TicketImportDone"), msg);
                SendMessageToUser(message);
            }
            catch (Exception e)
            {
                // Logs the full exception, then sends the user a failure message carrying the
                // exception text before rethrowing.
                AddSystemError("Failed to import tickets in the background : " + e, this.GetType().FullName);
                InboxMessage message = new InboxMessage(UserName, GetMessage("TicketExportFailed"), GetMessage("TicketExportFailure", e.Message));
                SendMessageToUser(message);
                // The caller reports the failure too, rather than an import without skipped tickets.
                throw;
            }
            return skippedTickets;
        }

        /// <summary>
        /// Keeps each pair of related tickets at most once across the whole import. For example, if
        /// A lists B and C, A is stored with [B, C]. If B then lists A and C, A is dropped because
        /// A's list already holds B, and C is dropped because A's list holds both B and C, so B
        /// gets no entry.
        /// </summary>
        private void BuildTicketRelation(Incident ticket, Dictionary<string, IList<string>> allAssoc)
        {
            IList<string> currentAssoc = null;
            // A ticket with no related entries leaves the dictionary unchanged and keeps its
            // RelatedIncidents as they are.
            if (ticket == null || ticket.RelatedIncidents == null || ticket.RelatedIncidents.Length == 0)
                return;

            //bidirectional storage.
            string currentTicket = ticket.IncidentNumber;
            // Starts from any list already stored for this ticket number, so a number that appears
            // twice adds to its earlier list.
            allAssoc.TryGetValue(currentTicket, out currentAssoc);
            if (currentAssoc == null)
            {
                currentAssoc = new List<string>();
            }

            //Build out this hash index, with pruning.
            foreach (RelatedIncident currentTicketReference in ticket.RelatedIncidents)
            {
                string relatedTicket = currentTicketReference.IncidentNumber;
                // A ticket listing itself is ignored.
                if (currentTicket == relatedTicket)
                {
                    continue;
                }
                else
                {
                    if (currentAssoc.Contains(relatedTicket))
                    {
                        continue;
                    }
                    else
                    {
                        //Case 1 : other ticket already lists this.
                        if (allAssoc.ContainsKey(relatedTicket) && allAssoc[relatedTicket].Contains(currentTicket))
                        {
                            continue;
                        }

                        //Case 2 : both tickets are already listed as related tickets of one ticket, so don't add it.
                        if (allAssoc.Any(p => p.Value.Contains(currentTicket) && p.Value.Contains(relatedTicket)))
                        {
                            continue;
                        }

                        //Everything passes, add the association.
                        currentAssoc.Add(relatedTicket);
                    }
                }

            }

            // Only non-empty lists are stored, so a ticket whose links were all pruned gets no
            // entry.
            if (currentAssoc != null && currentAssoc.Count > 0)
            {
                //Assign the array.
                allAssoc[currentTicket] = currentAssoc;
            }

            // Cleared so the import creates the ticket without its related references. The
            // dictionary now carries them instead.
            ticket.RelatedIncidents = null;
        }

        /**
         * Creates the association transactions for the related tickets.  This needs to happen
         * after the last ticket is imported.
         * */

        private bool ProcessRelatedTickets(Dictionary<String, IList<String>> allAssoc)
        {
            bool ret_value = false;

            // Creates one association transaction per dictionary entry, listing the key ticket
            // first and then its related tickets. In the example above, A's entry produces the
            // list A, B, C.
            foreach (KeyValuePair<string, IList<string>> currentTicketAssoc in allAssoc)
            {
                List<string> tickets = new List<string>();
                tickets.Add(currentTicketAssoc.Key);
                foreach (string relatedTicket in currentTicketAssoc.Value)
                {
                    tickets.Add(relatedTicket);
                }

                // FillTemplateDataTable reads this field, so it is set to the current group right
                // before that group's transaction is created.
                this.SelectedIncidents = tickets.ToArray();
                CreateTransaction(@"ServiceDesk\tAddIncidentAssoc.xml", tickets, "MaintServDesk");
            }

            return ret_value;
        }

        /// <summary>
        /// Builds rows that pair consecutive SelectedIncidents, each with the Link value from
        /// CompoundRef, plus a first-to-last row. For [A, B, C] the loop adds (A, B) and (B, C) and
        /// then the extra row (A, C). Two tickets give the single row (A, B), and one ticket gives
        /// no rows.
        /// </summary>
        public override System.Data.DataTable FillTemplateDataTable(object data, string templateName, TemplateAction action)
        {
            System.Data.DataTable dt = new System.Data.DataTable(templateName);
            dt.Columns.Add("Prev", typeof(string));
            dt.Columns.Add("Link", typeof(string));
            dt.Columns.Add("Next", typeof(string));

            string[] sel = this.SelectedIncidents;
            int i = 0;

            string cur = null;
            string next = sel[i];
            while (sel.Length > ++i)
            {
                cur = next;
                next = sel[i];
                string link = Pridavex.Application.ApplicationBase.CompoundRef(cur, next);
                dt.Rows.Add(cur, link, next);
            }

            // After the loop, i equals the array length, so the first-to-last row is added only
            // for three or more tickets, where it is not already a consecutive pair.
            if (i > 2)
            {
                cur = sel[0];
                next = sel[i - 1];
                string link = Pridavex.Application.ApplicationBase.CompoundRef(cur, next);
                dt.Rows.Add(cur, link, next);
            }

            return dt;
        }

        /* Process the request.*/
        public override bool Process()
        {
            // Export runs when exportDetail was deserialized, and import runs otherwise, using
            // importDetail.
            try
            {
                if (this.exportDetail != null)
                {
                    ExportTickets(this.exportDetail.FileName, this.exportDetail.TicketIDs);
                }
                else
                {
                    var skippedTickets = ImportTickets(importDetail.FileName, importDetail.Overwrite);
                    string msg = string.Empty;
                    // A null list from ImportTickets means nothing was skipped. Fewer than 50
                    // skipped numbers are each formatted through the TicketImportSkipLine message
                    // and placed into TicketImportSomeSkipped, and 50 or more give the summary
                    // message instead.
                    if (skippedTickets == null)
                    {
                        msg = GetMessage("TicketImportSuccess");
                    }
                    else if (skippedTickets.Count < 50)
                    {
                        var sb = new System.Text.StringBuilder();
                        var item = GetMessage("TicketImportSkipLine");
                        foreach (var skip in skippedTickets)
                        {
                            sb.AppendFormat(item, skip);
                        }

                        msg = GetMessage("TicketImportSomeSkipped", sb.ToString());
                    }
                    else
                    {
                        msg = GetMessage("TicketImportManySkipped");
                    }
                    InboxMessage message = new InboxMessage(UserName, GetMessage("TicketImportDone"), msg);
                    SendMessageToUser(message);
                }
                return true;
            }
            catch (Exception e)
            {
                // Any exception, including one rethrown by CreateTickets, is logged and reported
                // to the user, then turned into a false return instead of propagating.
                AddSystemError("Failed to import/export tickets in the background : " + e, this.GetType().FullName);
                InboxMessage message = new InboxMessage(UserName, GetMessage("TicketExportFailed"), GetMessage("TicketExportFailure", e.Message));
                SendMessageToUser(message);
                return false;
            }
        }
        /// <summary>
        /// Both values come from the last Validate call and are empty before it.
        /// </summary>
        public string Prefix { get { return this.prefix; } }
        public string ServiceDeskName { get { return this.servDesk; } }
    }
}

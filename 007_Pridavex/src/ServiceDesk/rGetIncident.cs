/*
 * Loads one service desk incident from the database and turns it into an Incident model,
 * optionally with its service desk definition and with web-linked files pulled in as attachments.
 * GetIncident runs kasadmin.sp_GetIncident and reads its result sets in a fixed order through the
 * shared reader field: the incident row, notes, stored attachments, related incidents, a
 * pool-assignee check, then tasks with their resources. Process serves a request read from the
 * hermes message, and ExportIncident returns the same incident with inline attachments and no
 * definition. AddAttachments rewrites http and https links in description and note text to "cid:"
 * names and collects the linked content. It reads that content from files under the web root or
 * fetches it from the platform URL, so both roots must be set before attachments are gathered.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using Hermes;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;

using Pridavex.Model.ServiceDesk;
using Pridavex.Model.Interaction;
using Pridavex.Application;
using ServiceDesk.Common.DataAccess;
using ServiceDesk.Common.DataAccess.Common;
using ServiceDesk.Common.DataAccess.CustomFieldsValues;
using ServiceDesk.Common;



namespace Pridavex.ServiceDesk
{
    /// <summary>
    /// Request handler for fetching one incident; the reader, both roots and the partition override
    /// are instance state, shared by every call made on the same instance.
    /// </summary>
    public class rGetIncident : IncidentServiceBase
    {
        /// <summary>
        /// Open reader for sp_GetIncident, reassigned on each GetIncident call. GetNotes,
        /// GetAttachments(), GetRelatedIncidents and GetTaskDetails each advance it with
        /// NextResult, so they only work while GetIncident's using block holds it open, and only in
        /// the order it calls them.
        /// </summary>
        SafeDataReader reader;

        /// <summary>
        /// Platform base URL from UtilData.GetVsaUrl. AddAttachments maps a link that starts with
        /// it to a file under webRoot, or else fetches it over HTTP. It stays null until the
        /// caller-taking constructor or Initialize sets it.
        /// </summary>
        string vsaUrlRoot;
        /// <summary>
        /// The folder that mapped links are combined with, and the folder that IsUnderFolder
        /// requires local files to sit inside.
        /// </summary>
        string webRoot;  // ManagedFiles path

        /// <summary>
        /// -1 means no override: GetIncident then takes the partition from the hermes header and
        /// may add session and scope parameters. Any other value replaces the header partition and
        /// suppresses those two parameters.
        /// </summary>
        decimal EmailPartitionId = -1;


        /// <summary>
        /// Leaves both roots null; Initialize fills them once base initialization succeeds.
        /// </summary>
        public rGetIncident()
            : base()
        {
        }

        public rGetIncident(TransactionPluginBase caller)
            : base(caller)
        {
            // Resolving the roots here means the later check in Initialize finds vsaUrlRoot
            // already set and skips a second lookup, unless GetVsaUrl returned null.
            vsaUrlRoot = UtilData.GetVsaUrl();
            webRoot = Util.GetPathWebRoot();
        }

        /// <summary>
        /// Has effect only if called before GetIncident, because the partition and the
        /// session/scope choice are read when the procedure parameters are built.
        /// </summary>
        public void SetEmailPartitionId(decimal pid)
        {
            EmailPartitionId = pid;
        }

        /// <summary>
        /// Get the information about an incident
        /// </summary>
        /// <param name="incidentNumber">The incident number, ex. 000000015</param>
        /// <returns>The Incident</returns>
        public Incident GetIncident(string incidentNumber, bool LoadServiceDeskDef)
        {
            return GetIncident(null, incidentNumber, LoadServiceDeskDef);
        }

        /// <summary>
        /// Looks up by numeric ID with no incident number; the private overload prefers the ID
        /// whenever it is given.
        /// </summary>
        public Incident GetIncident(decimal incidentID, bool LoadServiceDeskDef)
        {
            return GetIncident((decimal?)incidentID, null, LoadServiceDeskDef);
        }

        string AddAttachments(ref Dictionary<string, Attachment> attachments, string text)
        {
            StringBuilder sb = new StringBuilder();

            // Index in text up to which content has already been copied into sb. Each processed
            // tag copies from here either to the start of the URL or to its closing quote.
            int lastCopied = 0;

            // check for "src=" attribute in img tags, also href in anchor tags
            int attribIndex, href, src;
            char delimiter;

            // Positions of the next img and anchor tags; the loop handles whichever comes first
            // and ends once both are -1.
            src = text.IndexOf("<img", StringComparison.InvariantCultureIgnoreCase);
            href = text.IndexOf("<a", StringComparison.InvariantCultureIgnoreCase);

            while ((lastCopied >= 0) && (src >= 0 || href >= 0))
            {
                bool inImg = false;
                // The img branch is taken when the img tag comes first or no anchor remains. An
                // img without "src=" sets src to -1, so the anchor path carries on alone.
                if (src >= 0 && (href < 0 || src < href))
                {
                    // check the src attribute
                    attribIndex = text.IndexOf("src=", src, StringComparison.InvariantCultureIgnoreCase);
                    // attribIndex now points at the character right after "src=", which becomes
                    // the delimiter below; an unquoted value would use its own first character as
                    // the delimiter.
                    if (attribIndex > 0)
                    {
                        attribIndex += 4;
                        inImg = true;
                    }
                    else
                        src = -1;
                }
                else
                {
                    // Same step for anchors; the 5 skips past "href=".
                    if ((attribIndex = text.IndexOf("href=", href, StringComparison.InvariantCultureIgnoreCase)) > 0)
                        attribIndex += 5;
                    else
                        href = -1;
                }
                if (attribIndex > 0)
                {
                    // The first character after the equals sign is the delimiter, and the value
                    // runs to the next occurrence of that same character. Example: href='x.html'
                    // gives delimiter ' and value x.html.
                    delimiter = text[attribIndex++];
                    int lastIndex = text.IndexOf(delimiter, attribIndex);
                    if (lastIndex < 0)
                    {
                        // An unclosed value ends the scan; whatever was built so far, plus the
                        // rest of the text, is returned as it stands.
                        src = href = -1;
                    }
                    else
                    {
                        // A new ID is drawn for every URL, even one that ends up left unchanged.
                        decimal id = Util.GetKID();

                        // Any exception in this block, such as a relative URL that new Uri rejects
                        // or a failed web request, copies the original value unchanged and moves
                        // on to the next tag.
                        try
                        {
                            int startIndex = attribIndex;
                            string uriString = text.Substring(attribIndex, lastIndex - attribIndex);
                            Uri uri = new Uri(uriString);
                            uriString = Uri.UnescapeDataString(uriString);

                            // Other schemes, such as file or mailto, are copied unchanged.
                            if (uri.Scheme == "http" || uri.Scheme == "https")
                            {
                                Attachment attachment = new Attachment();
                                // This "cid:" name is what replaces the URL in the text, so the
                                // text and the attachment stay linked by it.
                                attachment.Name = "cid:" + id.ToString();
                                attachment.FileName = uriString;
                                attachment.DisplayName = uri.Segments[uri.Segments.Length - 1];
                                if (!inImg)
                                {
                                    // Link text is taken as the characters between the first '>'
                                    // after the closing quote and the next '<', so any nested
                                    // markup inside the anchor cuts it short.
                                    int anchorEnd = text.IndexOf('>', lastIndex);
                                    if (anchorEnd > 0)
                                    {
                                        int anchorStart = text.IndexOf('<', anchorEnd + 1);
                                        if (anchorStart > 0)
                                        {
                                            attachment.DisplayName = text.Substring(anchorEnd + 1, anchorStart - anchorEnd - 1);
                                        }
                                    }
                                }

                                // Only links under the platform root become local paths or get
                                // fetched. Any other link keeps its URL in FileName, gets no
                                // Content, and so is left as it is in the text.
                                bool onVsaUrlRoot = uriString.StartsWith(vsaUrlRoot, StringComparison.InvariantCultureIgnoreCase);
                                if (onVsaUrlRoot)
                                {
                                    // The path is taken from "/ManagedFiles" onward. A URL on the
                                    // root without that segment gives -1 here, the following
                                    // search then throws, and the catch leaves the link unchanged.
                                    int index = uriString.IndexOf("/ManagedFiles", StringComparison.InvariantCultureIgnoreCase);
                                    int nextDelim;
                                    if ((nextDelim = uriString.LastIndexOfAny(new char[] { '"', '\'' }, index)) < 0)
                                        uriString = uriString.Substring(index + 1);
                                    else
                                    {
                                        // When a quote does precede the path, the value is cut
                                        // from two characters after that quote up to the next
                                        // occurrence of the same quote character.
                                        delimiter = uriString[nextDelim];
                                        index = uriString.IndexOf(delimiter, nextDelim + 1);
                                        uriString = uriString.Substring(nextDelim + 2, index - nextDelim - 2);
                                    }
                                    // Resolves to a file path under webRoot, turning any remaining
                                    // %20 into a space.
                                    uriString = Path.Combine(webRoot, uriString.Replace("%20", " "));
                                }

                                // The local file is used only if it exists and its full path stays
                                // inside webRoot, so a path whose ".." segments climb out of that
                                // folder is not read from disk.
                                if (File.Exists(uriString) && IsUnderFolder(webRoot, uriString))
                                {
                                    attachment.Content = Util.ReadFile(uriString, 0);
                                }
                                else if (onVsaUrlRoot)
                                {
                                    // Only the platform's own pages are fetched; a link to any
                                    // other host stays a link in the text.
                                    WebRequest request = WebRequest.Create(uri);
                                    // A failure here goes to the outer catch, which leaves the
                                    // link unchanged.
                                    WebResponse response = request.GetResponse();
                                    MemoryStream ms = new MemoryStream();
                                    // Copies the response in 16 KB chunks. A read error is
                                    // swallowed, so any content received before it is still kept
                                    // as the attachment.
                                    byte[] buffer = new byte[0x4000];
                                    Stream strm = response.GetResponseStream();
                                    try
                                    {
                                        int lenRead;
                                        while ((lenRead = strm.Read(buffer, 0, buffer.Length)) > 0)
                                            ms.Write(buffer, 0, lenRead);
                                    }
                                    catch { }
                                    finally
                                    {
                                        strm.Close();
                                        response.Close();
                                    }

                                    // An empty response yields a zero-length array, which still
                                    // counts as content in the check below.
                                    attachment.Content = ms.ToArray();
                                }

                                // An attachment is kept only if it has content and its display
                                // name is not yet used. A second link with the same display name
                                // stays a plain link, even if it points somewhere else.
                                if ((attachment.Content != null)
                                    && ((attachments == null) || !attachments.ContainsKey(attachment.DisplayName))
                                   )
                                {
                                    if (attachments == null)
                                        attachments = new Dictionary<string, Attachment>();
                                    attachments.Add(attachment.DisplayName, attachment);

                                    // Copies up to and including the opening quote, then writes
                                    // the cid name. The URL itself is skipped because lastCopied
                                    // then jumps to the closing quote.
                                    sb.Append(text, lastCopied, startIndex - lastCopied);
                                    sb.Append(attachment.Name);
                                }
                                else
                                    sb.Append(text, lastCopied, lastIndex - lastCopied);
                            }
                            else
                                sb.Append(text, lastCopied, lastIndex - lastCopied);
                        }
                        catch (Exception) { sb.Append(text, lastCopied, lastIndex - lastCopied); }

                        // The next copy starts at the closing quote, so that quote is kept.
                        // lastIndex is never negative here, so the search below always runs.
                        lastCopied = lastIndex;
                        if (lastCopied < 0)
                            src = -1;
                        else
                        {
                            // Searches resume after this value, so each tag is visited once.
                            src = text.IndexOf("<img", lastCopied);
                            href = text.IndexOf("<a", lastCopied, StringComparison.InvariantCultureIgnoreCase);
                        }
                    }
                }
            }

            // sb stays empty when no tag had a closed value, and in that case the text is returned
            // as given.
            if (sb.Length > 0)
            {
                sb.Append(text.Substring(lastCopied));
                text = sb.ToString();
            }

            return text;
        }

        /// <summary>
        /// Returns true when path resolves inside folder; a null or empty folder means the current
        /// directory. The separator is appended so a sibling folder cannot match: C:\web becomes
        /// C:\web\, and C:\web2\x does not start with it. The comparison ignores case.
        /// </summary>
        private static bool IsUnderFolder(string folder, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Rewrites the description, then each note in order, through one shared dictionary, so a
        /// display name first seen in the description is not added again from a note.
        /// </summary>
        void GetAttachments(Incident incident)
        {
            Dictionary<string, Attachment> attachments = null;
            if (incident.Description != null)
                incident.Description = AddAttachments(ref attachments, incident.Description);

            if (incident.Notes != null)
            {
                foreach (Note note in incident.Notes)
                {
                    // Clears each note's idSpecified flag before its text is rewritten; the id
                    // value itself is kept.
                    note.idSpecified = false;

                    string str = note.Text;
                    if (str != null)
                        note.Text = AddAttachments(ref attachments, str);
                }
            }

            // When any inline attachment was collected, this array replaces incident.Attachments
            // and drops the stored attachments read from the database. With none found, the stored
            // list stays. The array order follows dictionary enumeration.
            if (attachments != null)
            {
                incident.Attachments = new Attachment[attachments.Count];
                int i = 0;
                foreach (KeyValuePair<string, Attachment> pair in attachments)
                    incident.Attachments[i++] = pair.Value;
            }
        }

        /// <summary>
        /// Passes its argument as the incident number, not the ID, loads no definition, and always
        /// inlines linked files. Returns null when no incident matches.
        /// </summary>
        public Pridavex.Model.ServiceDesk.Incident ExportIncident(string incidentID)
        {
            Pridavex.Model.ServiceDesk.Incident incident = GetIncident((decimal?)null, incidentID, false);
            if (incident == null)
                return null;
            // The definition was not loaded, because LoadServiceDeskDef was false; it is cleared
            // here anyway.
            incident.ServiceDeskDefinition = null;

            GetAttachments(incident);

            return incident;
        }

        /// <summary>
        /// Resolves the roots lazily for instances built with the parameterless constructor, and
        /// only if base initialization succeeded.
        /// </summary>
        public override bool Initialize()
        {
            bool ret = base.Initialize();

            if (ret && vsaUrlRoot == null)
            {
                vsaUrlRoot = UtilData.GetVsaUrl();
                webRoot = Util.GetPathWebRoot();
            }

            return ret;
        }

        public override bool Process()
        {
            GetIncidentRequest request = (GetIncidentRequest)Util.GetRequestData(hermes, typeof(GetIncidentRequest));

            decimal? incidentId = null;
            // The ID is used only when it is flagged as specified; otherwise the number is used,
            // and GetIncident throws when neither is given.
            if (request.IncidentIdSpecified)
                incidentId = request.IncidentId;

            // The definition is loaded unless the request explicitly sets IncludeDefinition to
            // false, so an absent flag means load.
            bool LoadIncidentDef = true;
            if (request.IncludeDefinitionSpecified && !request.IncludeDefinition)
                LoadIncidentDef = false;

            Pridavex.Model.ServiceDesk.Incident incident = GetIncident(incidentId, request.IncidentNumber, LoadIncidentDef);

            // Inline attachments, by contrast, need IncludeAttachments to be explicitly true.
            if (incident != null && request.IncludeAttachmentsSpecified && request.IncludeAttachments)
                GetAttachments(incident);

            // When no incident matched, a null incident is set as the response; Process reports
            // success either way.
            SetResponseData(incident);

            return true;
        }

        /// <summary>
        /// Builds the parameters for kasadmin.sp_GetIncident, runs it, maps the first row to an
        /// Incident, then reads the following result sets through the helper methods. After the
        /// reader is closed, it looks up the work order number and the service desk definition.
        /// Returns null and logs a warning when the first result set is empty; throws when neither
        /// an ID nor a number is given.
        /// </summary>
        private Pridavex.Model.ServiceDesk.Incident GetIncident(decimal? incidentId, string incidentNumber, bool LoadServiceDeskDef)
        {
            //datareader1: incident info
            ADODataManager.ClearParameterCache();
            // sb mirrors the parameters as text for the debug log and the not-found warning.
            StringBuilder sb = new StringBuilder();
            sb.Append("GetIncident Parameters:");

            // The ID wins when both are given.
            if (incidentId != null)
            {
                ADODataManager.AddParameter("@IncidentID", SqlDbType.Decimal, ParameterDirection.Input, 0, incidentId.Value);
                sb.Append(" @IncidentID=" + incidentId.Value);
            }
            else if (!string.IsNullOrEmpty(incidentNumber))
            {
                ADODataManager.AddParameter("@IncidentNumber", SqlDbType.VarChar, ParameterDirection.Input, 100, incidentNumber);
                sb.Append(" @IncidentNumber=" + incidentNumber);
            }
            else
                throw new Exception("Either the incident ID or incident number must be specified");

            ADODataManager.AddParameter("@AdminID", SqlDbType.Int, ParameterDirection.Input, 0, UserID);
            // The override partition is sent as its string form; otherwise the header's partition
            // string is passed as it is.
            ADODataManager.AddParameter("@partitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, EmailPartitionId != -1 ? EmailPartitionId.ToString() : hermes.HermesHeader.PartitionId);

            sb.AppendFormat(" @AdminID= {0} @partitionID={1}", UserID, EmailPartitionId != -1 ? EmailPartitionId.ToString() : hermes.HermesHeader.PartitionId);
            // Session and scope are added only for a real session ("0" means none), a nonzero
            // scope and no partition override. decimal.Parse throws on a non-numeric session ID.
            if (!SessionID.Equals("0") && CurrentScopeID != 0 && EmailPartitionId == -1)
            {
                ADODataManager.AddParameter("@sessionID", SqlDbType.Decimal, ParameterDirection.Input, 26, decimal.Parse(SessionID));

                ADODataManager.AddParameter("@scopeID", SqlDbType.Decimal, ParameterDirection.Input, 26, hermes.HermesHeader.ScopeID);
                sb.AppendFormat(" @sessionID={0} @scopeID={1}", SessionID, hermes.HermesHeader.ScopeID);
            }
            Incident incident = null;
            decimal? woID = null;
            string orgServDeskRef = null;
            // The log's desk ID comes from the header partition even when an override is set; a
            // non-numeric header partition makes decimal.Parse throw before the procedure runs.
            decimal deskId = Decimal.Parse(hermes.HermesHeader.PartitionId);
            CommonFunctions.LogDebug(deskId, "kasadmin.sp_GetIncident " + sb);
            // The using block disposes the reader before the work order query below reuses
            // ADODataManager.
            using (reader = new SafeDataReader(ExecuteStoredProcedure("kasadmin.sp_GetIncident")))
            {
                if (reader.Read())
                {
                    incident = new Incident();

                    // Kept beyond the using block so the service desk definition can be loaded by
                    // it.
                    orgServDeskRef = reader.GetString("org_serv_Desk_defn_ref");
                    incident.ServiceDeskName = orgServDeskRef;
                    // Passed to CommonDataProvider.GetCustomFieldsSelect further down.
                    decimal siteId = reader.GetDecimal("DeskId");

                    // Pattern for every nullable column: the Specified flag records whether the
                    // value is present, and the value is assigned only when it is.
                    DateTime? date_Time;
                    date_Time = reader.GetDateTime("actual_completed_date");
                    incident.ActualCompletionDateSpecified = date_Time.HasValue;
                    if (date_Time.HasValue)
                        incident.ActualCompletionDate = date_Time.GetValueOrDefault();

                    date_Time = reader.GetDateTime("actual_resolution_date");
                    incident.ActualResolutionDateSpecified = date_Time.HasValue;
                    if (date_Time.HasValue)
                        incident.ActualResolutionDate = date_Time.GetValueOrDefault();

                    incident.AssigneeEmail = reader.GetString("assigneeEmail");

                    incident.Assignee = reader.GetString("assignee");

                    AssigneeType? assigneeType = reader.GetEnumType<AssigneeType>("assignee_type");
                    incident.AssigneeTypeSpecified = assigneeType.HasValue;
                    if (assigneeType.HasValue)
                        incident.AssigneeType = assigneeType.GetValueOrDefault();

                    incident.Category = reader.GetString("category");

                    date_Time = reader.GetDateTime("closed_datetime");
                    incident.CloseDateTimeSpecified = date_Time.HasValue;
                    if (date_Time.HasValue)
                        incident.CloseDateTime = date_Time.GetValueOrDefault();

                    // Creation time is always marked specified; a null column leaves the default
                    // DateTime value.
                    incident.CreateDateTime = reader.GetDateTime("creation_datetime").GetValueOrDefault();
                    incident.CreateDateTimeSpecified = true;

                    date_Time = reader.GetDateTime("current_goal_datetime");
                    incident.CurrentGoalDateTimeSpecified = date_Time.HasValue;
                    if (date_Time.HasValue)
                        incident.CurrentGoalDateTime = date_Time.GetValueOrDefault();

                    incident.CurrentStage = reader.GetString("current_stage");

                    date_Time = reader.GetDateTime("current_esc_datetime");
                    incident.CurrentStageEscalationDateTimeSpecified = date_Time.HasValue;
                    if (date_Time.HasValue)
                        incident.CurrentStageEscalationDateTime = date_Time.GetValueOrDefault();

                    incident.Description = reader.GetString("description");

                    incident.EditingTemplate = reader.GetString("editingTemplate");

                    incident.ErrorMessage = reader.GetString("error_message");

                    date_Time = reader.GetDateTime("expected_due_date");
                    incident.ExpectedCompletionDateSpecified = date_Time.HasValue;
                    if (date_Time.HasValue)
                        incident.ExpectedCompletionDate = date_Time.GetValueOrDefault();

                    incident.id = reader.GetDecimal("ID");
                    incident.idSpecified = true;

                    incident.IncidentNumber = reader.GetString("REF");

                    bool? nullableBool;

                    nullableBool = reader.GetBooleanOrNull("archieve_flag");
                    incident.IsArchivedSpecified = nullableBool.HasValue;
                    if (nullableBool.HasValue)
                        incident.IsArchived = nullableBool.GetValueOrDefault();

                    nullableBool = reader.GetBooleanOrNull("incident_closed_flag");
                    incident.IsClosedSpecified = nullableBool.HasValue;
                    if (nullableBool.HasValue)
                        incident.IsClosed = nullableBool.GetValueOrDefault();

                    nullableBool = reader.GetBooleanOrNull("error_flag");
                    incident.IsErrorSpecified = nullableBool.HasValue;
                    if (nullableBool.HasValue)
                        incident.IsError = nullableBool.GetValueOrDefault();

                    nullableBool = reader.GetBooleanOrNull("participant_flag");
                    incident.IsParticipantSpecified = nullableBool.HasValue;
                    if (nullableBool.HasValue)
                        incident.IsParticipant = nullableBool.GetValueOrDefault();

                    nullableBool = reader.GetBooleanOrNull("read_flag");
                    incident.IsUnreadSpecified = nullableBool.HasValue;
                    if (nullableBool.HasValue)
                        incident.IsUnread = nullableBool.GetValueOrDefault();

                    date_Time = reader.GetDateTime("incident_edit_datetime");
                    incident.LastEditDateTimeSpecified = date_Time.HasValue;
                    if (date_Time.HasValue)
                        incident.LastEditDateTime = date_Time.GetValueOrDefault();

                    date_Time = reader.GetDateTime("lockTime");
                    incident.LockTimeSpecified = date_Time.HasValue;
                    if (date_Time.HasValue)
                        incident.LockTime = date_Time.GetValueOrDefault();

                    incident.LockUser = reader.GetString("lockUser");

                    incident.Machine = reader.GetString("machine");

                    decimal? nullableDecimal;

                    nullableDecimal = reader.GetDecimalOrNull("machine_guid");
                    incident.MachineGuidSpecified = nullableDecimal.HasValue;
                    if (nullableDecimal.HasValue)
                        incident.MachineGuid = nullableDecimal.GetValueOrDefault();

                    incident.MachineGroup = reader.GetString("machine_group");

                    nullableDecimal = reader.GetDecimalOrNull("machine_group_guid");
                    incident.MachineGroupGuidSpecified = nullableDecimal.HasValue;
                    if (nullableDecimal.HasValue)
                        incident.MachineGroupGuid = nullableDecimal.GetValueOrDefault();

                    nullableBool = reader.GetBooleanOrNull("notify_flag");
                    incident.NotifySpecified = nullableBool.HasValue;
                    if (nullableBool.HasValue)
                        incident.Notify = nullableBool.GetValueOrDefault();

                    incident.Organization = reader.GetString("org_ref");

                    incident.OrganizationName = reader.GetString("orgName");

                    // The organization address is assembled from five columns.
                    string orgAddr1 = reader.GetString("org_addr1");
                    string orgCity = reader.GetString("org_city");
                    string orgState = reader.GetString("org_state");
                    string orgZip = reader.GetString("org_zip");
                    string orgCountry = reader.GetString("org_country");
                    // An OrgAddress is created only if at least one part is present. Address then
                    // holds addr1 as a single element, even when addr1 is null.
                    if ((orgAddr1 != null) || (orgCity != null) || (orgState != null) || (orgZip != null) || (orgCountry != null))
                    {
                        incident.OrgAddress = new OrgAddress();
                        incident.OrgAddress.Address = new string[] { orgAddr1 };
                        incident.OrgAddress.City = orgCity;
                        incident.OrgAddress.State = orgState;
                        incident.OrgAddress.Zip = orgZip;
                        incident.OrgAddress.Country = orgCountry;
                    }

                    incident.OrganizationStaff = reader.GetString("staff_ref");

                    incident.OrganizationStaffName = reader.GetString("staffFullName");

                    incident.OrganizationStaffEmail = reader.GetString("staff_email");

                    incident.Owner = reader.GetString("owner");

                    incident.Policy = reader.GetString("policy_name");

                    incident.PreviousStage = reader.GetString("previous_stage");

                    incident.Priority = reader.GetString("priority");

                    date_Time = reader.GetDateTime("promised_date");
                    incident.PromisedDateSpecified = date_Time.HasValue;
                    if (date_Time.HasValue)
                        incident.PromisedDate = date_Time.GetValueOrDefault();

                    incident.ResolutionNote = reader.GetString("resolutionNote");

                    incident.Severity = reader.GetString("severity");

                    incident.Resolution = reader.GetString("solution_type");

                    SourceType? sourceType = reader.GetEnumType<SourceType>("sourceType");
                    incident.SourceTypeSpecified = sourceType.HasValue;
                    if (sourceType.HasValue)
                        incident.SourceType = sourceType.GetValueOrDefault();

                    incident.Stage = reader.GetString("stage");

                    incident.Status = reader.GetString("status");

                    incident.SubCategory = reader.GetString("sub_category");

                    incident.Submitter = reader.GetString("submitter_name");

                    incident.SubmitterEmail = reader.GetString("submitter_email_addr");

                    incident.SubmitterPhone = reader.GetString("submitter_phone");

                    SubmitterType? submitterType = reader.GetEnumType<SubmitterType>("submitter_type");
                    incident.SubmitterTypeSpecified = submitterType.HasValue;
                    if (submitterType.HasValue)
                        incident.SubmitterType = submitterType.GetValueOrDefault();

                    incident.Summary = reader.GetString("summary");

                    date_Time = reader.GetDateTime("workPerformedDateTime");
                    incident.WorkPerformedDateTimeSpecified = date_Time.HasValue;
                    if (date_Time.HasValue)
                        incident.WorkPerformedDateTime = date_Time.GetValueOrDefault();

                    // The work order link is held until the reader is closed, then resolved to a
                    // work order number.
                    woID = reader.GetDecimalOrNull("workOrderDetailFK");

                    incident.InventoryAssetID = reader.GetDecimal("InventoryAssetID");

                    // These custom fields may be replaced further down by the per-desk query.
                    incident.CustomFields = GetIncidentCustomFields(reader, "incident_custom_fields");

                    // From here on, each helper moves to the next result set, so this call order
                    // must match the order in which the procedure returns them.
                    incident.Notes = GetNotes();
                    // TotalHours is the sum of HoursWorked over notes that have it: notes with
                    // 1.5, none and 2 give 3.5. It stays unspecified when no note has hours.
                    if (incident.Notes != null)
                    {
                        foreach (Note note in incident.Notes)
                        {
                            if (note.HoursWorkedSpecified)
                            {
                                incident.TotalHoursSpecified = true;
                                incident.TotalHours += note.HoursWorked;
                            }
                        }
                    }

                    // Stored attachments from the database; GetAttachments(incident) may later
                    // replace this array with inline ones.
                    incident.Attachments = GetAttachments();

                    incident.RelatedIncidents = GetRelatedIncidents();

                    // The fifth result set only signals pool assignment: any row sets
                    // IsPoolAssignee to true, and no row leaves both fields unset rather than
                    // false.
                    if (reader.NextResult() && reader.Read())
                    {
                        incident.IsPoolAssignee = true;
                        incident.IsPoolAssigneeSpecified = true;
                    }

                    // Estimated hours are summed over the tasks the same way note hours are.
                    incident.Task = GetTaskDetails();
                    if (incident.Task != null)
                    {
                        foreach (TaskDetail task in incident.Task)
                            if (task.EstimatedHoursSpecified)
                            {
                                incident.EstimatedHours += task.EstimatedHours;
                                incident.EstimatedHoursSpecified = true;
                            }
                    }

                    // Per-desk select for custom field values; an empty result keeps the fields
                    // read above.
                    string customFieldSelect = CommonDataProvider.GetCustomFieldsSelect(siteId);

                    if (!string.IsNullOrEmpty(customFieldSelect))
                    {
                        // When values come back, they replace incident.CustomFields entirely, with
                        // one CustomField per data field, named and valued as returned.
                        DataRecord dr = CustomFieldsValuesDataProvider.GetCustomFieldsValues(incident.id, customFieldSelect);
                        if (dr != null)
                        {
                            List<CustomField> customFieldsList = new List<CustomField>();
                            foreach (DataComponent dataComp in dr.Items)
                            {
                                // Each item of the record is cast to DataField; an item of another
                                // component type would throw here.
                                DataField itemProperty = (DataField)dataComp;
                                CustomField fieldValue = new CustomField();
                                fieldValue.fieldName = itemProperty.name;
                                fieldValue.Value = itemProperty.Value;

                                customFieldsList.Add(fieldValue);
                            }

                            incident.CustomFields = customFieldsList.ToArray();
                        }
                    }
                }
                else
                {
                    // The not-found message includes the parameters from sb and names the ID or
                    // the number, whichever was used.
                    string msg;

                    if (incidentId != null)
                        msg = string.Format("There is no incident with ID {0} in the database.\r\n Execute kasadmin.sp_GetIncident - {1}", incidentId.Value, sb);
                    else
                        msg = string.Format("There is no incident '{0}' in the database.\r\n Execute kasadmin.sp_GetIncident - {1}", incidentNumber, sb);

                    CommonFunctions.LogWarn(deskId, msg);
                    incident = null;
                }
            }

            // These lookups run only for a found incident.
            if (incident != null)
            {
                if (woID.HasValue)
                {
                    // Clears the procedure's parameters so that only @workOrderID goes with this
                    // query.
                    ADODataManager.ClearParameterCache();
                    ADODataManager.AddParameter("@workOrderID", SqlDbType.Decimal, ParameterDirection.Input, 26, woID.Value);
                    // The result is null when the query returns nothing or a non-string value.
                    incident.WorkOrder = ADODataManager.ExecuteScalar("SELECT workOrderNumber FROM ksb.fn_GetWorkOrder(@workOrderID)", CommandType.Text) as string;
                }

                // Loaded by the desk reference read from the first row.
                if (LoadServiceDeskDef)
                    incident.ServiceDeskDefinition = GetServiceDeskDefinition(null, orgServDeskRef);
            }
            return incident;
        }

        /// <summary>
        /// Reads the notes result set. Returns null, not an empty array, when the set is missing or
        /// has no rows.
        /// </summary>
        private Note[] GetNotes()
        {
            if (!reader.NextResult())
                return null;

            List<Note> noteList = new List<Note>();
            while (reader.Read())
            {
                Note note = new Note();

                note.id = reader.GetDecimal("ID");
                note.idSpecified = true;
                note.Hidden = reader.GetBoolean("HIDDENFLAG");
                note.User = reader.GetString("UserName");
                note.Text = reader.GetString("SDNOTE");

                DateTime? date_Time;

                date_Time = reader.GetDateTime("INCIDENTEDITDATETIME");
                note.TimestampSpecified = date_Time.HasValue;
                if (date_Time.HasValue)
                    note.Timestamp = date_Time.GetValueOrDefault();

                decimal? nullableDecimal;

                nullableDecimal = reader.GetDecimalOrNull("SDHoursWorked");
                note.HoursWorkedSpecified = nullableDecimal.HasValue;
                if (nullableDecimal.HasValue)
                    note.HoursWorked = nullableDecimal.GetValueOrDefault();

                int? nullableInt;

                nullableInt = reader.GetIntOrNull("taskSequence");
                note.TaskNumberSpecified = nullableInt.HasValue;
                if (nullableInt.HasValue)
                    note.TaskNumber = nullableInt.GetValueOrDefault();

                bool? nullableBool;

                nullableBool = reader.GetBooleanOrNull("billable");
                note.BillableSpecified = nullableBool.HasValue;
                if (nullableBool.HasValue)
                    note.Billable = nullableBool.GetValueOrDefault();

                bool? nullableRealBool = reader.GetRealBooleanOrNull("systemFlag");
                // A null system flag is stored as false.
                note.SystemFlag = nullableRealBool != null ? nullableRealBool.GetValueOrDefault() : false;

                noteList.Add(note);
            }
            if (noteList.Count == 0)
                return null;
            return noteList.ToArray();
        }

        /// <summary>
        /// Reads related incidents from the next result set, taking each id from assoc_id. Returns
        /// null when the set is missing or empty.
        /// </summary>
        private RelatedIncident[] GetRelatedIncidents()
        {
            if (!reader.NextResult())
                return null;

            List<RelatedIncident> relatedIncidentList = new List<RelatedIncident>();
            while (reader.Read())
            {
                RelatedIncident relatedIncident = new RelatedIncident();

                relatedIncident.id = reader.GetDecimal("assoc_id");
                relatedIncident.idSpecified = true;

                relatedIncident.IncidentNumber = reader.GetString("REF");
                relatedIncident.Status = reader.GetString("Status");
                relatedIncident.Summary = reader.GetString("Summary");
                relatedIncident.Description = reader.GetString("Description");

                relatedIncidentList.Add(relatedIncident);
            }
            if (relatedIncidentList.Count == 0)
                return null;
            return relatedIncidentList.ToArray();
        }

        /// <summary>
        /// Reads the stored attachment records from the next result set, keeping each REF as Name.
        /// Returns null when the set is missing or empty.
        /// </summary>
        private Attachment[] GetAttachments()
        {
            if (!reader.NextResult())
                return null;

            List<Attachment> attachmentList = new List<Attachment>();
            while (reader.Read())
            {
                Attachment attachment = new Attachment();

                attachment.Name = reader.GetString("REF");
                attachment.DisplayName = reader.GetString("DisplayName");
                attachment.DocumentType = reader.GetString("SDDocumentType");
                attachment.FileName = reader.GetString("DocumentFileName");
                attachment.id = reader.GetDecimal("ID");
                attachment.idSpecified = true;

                attachmentList.Add(attachment);
            }
            if (attachmentList.Count == 0)
                return null;
            return attachmentList.ToArray();
        }

        /// <summary>
        /// Reads the tasks result set, where each row is one task-resource pair and the rows of one
        /// task must come together. A new TaskDetail starts whenever taskSequence changes, and the
        /// resources collected so far go to the previous task. Rows (1, A), (1, B), (2, no
        /// assignee) give task 1 with resources A and B, and task 2 with Resource left unset. Rows
        /// (1, A), (2, B), (1, C) would give three tasks.
        /// </summary>
        private TaskDetail[] GetTaskDetails()
        {
            // read the tasks info and the resources associated with tasks
            List<TaskDetail> taskList = new List<TaskDetail>();
            if (reader.NextResult())
            {
                TaskDetail currTask = null;
                List<TaskResource> resourceList = null;
                // Starts at 0, so a first row with taskSequence 0 opens no task; its resources are
                // collected but never assigned.
                int prevTaskNumber = 0;
                while (reader.Read())
                {
                    int taskNumber = reader.GetInt("taskSequence");
                    if (taskNumber != prevTaskNumber)
                    {
                        // Hands the collected resources to the previous task before switching.
                        if (currTask != null && resourceList != null)
                            currTask.Resource = resourceList.ToArray();

                        prevTaskNumber = taskNumber;
                        currTask = new TaskDetail();
                        taskList.Add(currTask);

                        currTask.id = reader.GetDecimal("id");
                        currTask.idSpecified = true;

                        currTask.Summary = reader.GetString("summary");

                        currTask.Description = reader.GetString("description");

                        currTask.taskNumber = taskNumber;

                        bool? nullableBool;

                        nullableBool = reader.GetBooleanOrNull("billable");
                        currTask.BillableSpecified = nullableBool.HasValue;
                        if (nullableBool.HasValue)
                            currTask.Billable = nullableBool.GetValueOrDefault();

                        DateTime? date_Time;

                        date_Time = reader.GetDateTime("startDate");
                        currTask.StartDateSpecified = date_Time.HasValue;
                        if (date_Time.HasValue)
                            currTask.StartDate = date_Time.GetValueOrDefault();

                        date_Time = reader.GetDateTime("endDate");
                        currTask.EndDateSpecified = date_Time.HasValue;
                        if (date_Time.HasValue)
                            currTask.EndDate = date_Time.GetValueOrDefault();

                        date_Time = reader.GetDateTime("completionDate");
                        currTask.CompletionDateSpecified = date_Time.HasValue;
                        if (date_Time.HasValue)
                            currTask.CompletionDate = date_Time.GetValueOrDefault();

                        date_Time = reader.GetDateTime("followupDate");
                        currTask.FollowupDateSpecified = date_Time.HasValue;
                        if (date_Time.HasValue)
                            currTask.FollowupDate = date_Time.GetValueOrDefault();

                        date_Time = reader.GetDateTime("updateTime");
                        currTask.UpdateTimeSpecified = date_Time.HasValue;
                        if (date_Time.HasValue)
                            currTask.UpdateTime = date_Time.GetValueOrDefault();

                        decimal? nullableDecimal;

                        nullableDecimal = reader.GetDecimalOrNull("estHours");
                        currTask.EstimatedHoursSpecified = nullableDecimal.HasValue;
                        if (nullableDecimal.HasValue)
                            currTask.EstimatedHours = nullableDecimal.GetValueOrDefault();

                        int? nullableInt;

                        nullableInt = reader.GetIntOrNull("percentComplete");
                        currTask.PercentCompleteSpecified = nullableInt.HasValue;
                        if (nullableInt.HasValue)
                            currTask.PercentComplete = nullableInt.GetValueOrDefault();

                        date_Time = reader.GetDateTime("approvalDate");
                        currTask.ApprovalDateSpecified = date_Time.HasValue;
                        if (date_Time.HasValue)
                            currTask.ApprovalDate = date_Time.GetValueOrDefault();

                        date_Time = reader.GetDateTime("taskPromiseDate");
                        currTask.PromiseDateSpecified = date_Time.HasValue;
                        if (date_Time.HasValue)
                            currTask.PromiseDate = date_Time.GetValueOrDefault();

                        currTask.Approver = reader.GetString("approverRef");

                        currTask.TaskStatus = reader.GetString("TaskStatusRef");

                        // Reset so the new task starts with no resources.
                        resourceList = null;
                    }

                    // Rows without an assignee add no resource, so a task made only of such rows
                    // keeps Resource unset.
                    decimal? assigneeId = reader.GetDecimalOrNull("assigneeID");
                    if (assigneeId != null)
                    {
                        if (resourceList == null)
                            resourceList = new List<TaskResource>();

                        TaskResource resource = new TaskResource();
                        resource.Name = reader.GetString("assigneeUserName");

                        decimal? nullableDecimal;

                        nullableDecimal = reader.GetDecimalOrNull("actualBillRate");
                        resource.BillingRateSpecified = nullableDecimal.HasValue;
                        if (nullableDecimal.HasValue)
                            resource.BillingRate = nullableDecimal.GetValueOrDefault();

                        nullableDecimal = reader.GetDecimalOrNull("sdHoursWorked");
                        resource.HoursWorkedSpecified = nullableDecimal.HasValue;
                        if (nullableDecimal.HasValue)
                            resource.HoursWorked = nullableDecimal.GetValueOrDefault();

                        nullableDecimal = reader.GetDecimalOrNull("mileage");
                        resource.MileageSpecified = nullableDecimal.HasValue;
                        if (nullableDecimal.HasValue)
                            resource.Mileage = nullableDecimal.GetValueOrDefault();

                        resource.ResourceType = reader.GetDecimal("ResourceTypeID");

                        resourceList.Add(resource);
                    }
                }
                // The last task's resources are handed over after the loop.
                if (currTask != null && resourceList != null)
                    currTask.Resource = resourceList.ToArray();
            }
            // Returns null for a missing or empty set, like the other readers.
            if (taskList.Count == 0)
                return null;
            return taskList.ToArray();
        }
    }
}

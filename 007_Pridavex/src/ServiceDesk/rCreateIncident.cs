/*
 * Creates a service desk incident from a deserialized Incident request. It checks the request and
 * the caller's field rights, assigns an incident number from a database sequence and the desk's
 * prefix pattern, then saves or moves attachments and rewrites links to them in the description
 * and notes. After that it runs the add-incident transaction and sends one time-tracking message
 * per qualifying note. The private CreateIncident runs these steps in a fixed order. FixupNotes
 * must come before the description is rewritten, because SaveEmbeddedAttachments replaces each
 * attachment's FileName with its final URL, which CheckForEmbeddedAttachments then puts into the
 * text. Upload files found in the text are gathered in one shared list and moved into a
 * per-incident directory only after CreateTransaction returns.
 */
namespace Pridavex.ServiceDesk
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.Web;
    using System.Xml;
    using System.Xml.Serialization;
    using global::ServiceDesk.Common;
    using global::ServiceDesk.Common.DataAccess.Globals;
    using Hermes;
    using Pridavex.AppFoundation.Common;
    using Pridavex.Application;
    using Pridavex.Model;
    using Pridavex.Model.Interaction;
    using Pridavex.Model.ServiceDesk;
    using Pridavex.Model.TimeEvent;
    using TransactionPluginBase = Hermes.TransactionPluginBase;

    /// <summary>
    /// Request handler for adding incidents, with helpers that derived handlers reuse. Create-only
    /// rules, such as forced Summary rights and custom field defaults, apply only while the runtime
    /// type is exactly rCreateIncident.
    /// </summary>
    public class rCreateIncident : IncidentServiceBase
    {
        /// <summary>
        /// Base URL for attachment links. It is set at the start of each create call from the
        /// partition's attachment URL, or from the global default when that is empty, and always
        /// ends in '/' so relative paths can be appended directly.
        /// </summary>
        protected string vsaUrlRoot;
        /// <summary>
        /// Characters that SaveEmbeddedAttachments turns into '_' when building a local file name;
        /// for example "a:b?.txt" becomes "a_b_.txt".
        /// </summary>
        private const string reservedFilenameChars = "\\:*?\"<>|/+&";

        /// <summary>
        /// Maps a field name to its access level. Validate fills it from the first access-rights
        /// entry, and only the first entry for a given name is kept. The map lives as long as the
        /// instance, so later calls add only names not seen yet. GetFieldValue reads it, and so
        /// does SanitizeCustomFields, which uses the key "cf" plus the lower-case custom field
        /// name.
        /// </summary>
        private readonly Dictionary<string, AccessType> fieldEditMap =
            new Dictionary<string, AccessType>();

        public string EmailReaderName = string.Empty;
        /// <summary>
        /// Backspace, form feed and NUL: the characters FixupText swaps out in description and note
        /// text.
        /// </summary>
        private readonly char[] invalidTextChars = new[] {(char) 0x8, (char) 0xC, (char) 0x0};
        /// <summary>
        /// True only when the runtime type is exactly rCreateIncident. SanitizeCustomFields uses it
        /// to decide between applying definition defaults and restoring the stored values.
        /// </summary>
        private bool isCreate;
        /// <summary>
        /// Custom field values read from the stored incident the first time an update-style
        /// sanitize needs them, then reused for the rest of the instance's life.
        /// </summary>
        private CustomField[] currentCustomFields;
        /// <summary>
        /// Cached session upload folder; it stays null until UploadDirectory is first read.
        /// </summary>
        private string uploadDir;
        /// <summary>
        /// Index into incident.Task for the TaskAssignees template. Each such call handles the task
        /// at this index and then increments it, so the calls must arrive in task order.
        /// </summary>
        private int taskCount = 0;

        public rCreateIncident()
        {
            // Compares the exact runtime type, so every subclass gets false here.
            this.isCreate = this.GetType() == typeof(rCreateIncident);
        }

        public rCreateIncident(TransactionPluginBase caller)
            : base(caller)
        {
            this.isCreate = this.GetType() == typeof(rCreateIncident);
        }

        public override bool Initialize()
        {
            bool rc = base.Initialize();
            // Set again after base initialization so that the flag is correct whichever
            // constructor was used.
            this.isCreate = this.GetType() == typeof(rCreateIncident);
            return rc;
        }

        public override bool Process()
        {
            // Reads the Incident from the incoming request and answers with the new number and ID.
            // A normal create never reuses a number, and errors surface as exceptions rather than
            // a false return.
            var request = Deserialize<Incident>();
            SetResponseData(this.CreateIncident(request, false));

            return true;
        }

        /// <summary>
        /// Normal create path with import switched off. The number comes from the desk sequence
        /// unless ReUseIncidentRef keeps the number already on the request.
        /// </summary>
        public CreateIncidentResponse CreateIncident(Incident request, bool ReUseIncidentRef)
        {
            return CreateIncident(request, false, ReUseIncidentRef);
        }

        public CreateIncidentResponse ImportIncident(Incident request)
        {
            // Import path. A number supplied on the request is kept, and the desk sequence is
            // realigned afterwards through sp_FixTicketSequence; without a number, one is
            // generated as usual.
            return this.CreateIncident(request, true, false);
        }

        protected string UploadDirectory
        {
            get
            {
                // Resolved once per instance as <managed files root>\Session\<SessionID>\, where
                // uploaded files wait before they are moved.
                if (this.uploadDir == null)
                {
                    string rootPath = Util.GetPathWebManagedFiles();
                    this.uploadDir = Path.Combine(rootPath, "Session\\" + this.SessionID + "\\");
                }

                return this.uploadDir;
            }
        }

        protected string[] SplitIncidentNumber(string incidentNumber)
        {
            // Splits the trailing digits into groups of three from the right and keeps any leading
            // text whole. Trace for "INC12345": the digits 5, 4 and 3 close the group "345", then
            // 2 and 1 leave "12", and "INC" remains, giving ["INC","12","345"].
            List<string> incidentNumberParts = new List<string>();
            int dCount = 0;
            int i = incidentNumber.Length;
            // Moves left over the trailing digits only. Every third digit closes a group, which is
            // put at the front so the parts stay in reading order.
            while (i > 0 && Char.IsDigit(incidentNumber[i - 1]))
            {
                i--;
                if (++dCount == 3)
                {
                    incidentNumberParts.Insert(0, incidentNumber.Substring(i, 3));
                    dCount = 0;
                }
            }

            // Fewer than three digits are left over at the left end, as with "12" above; they form
            // a shorter part.
            if (dCount > 0)
            {
                incidentNumberParts.Insert(0, incidentNumber.Substring(i, dCount));
            }

            // Everything before the trailing digits becomes one part. A number with no trailing
            // digits gives a single part, and an empty string gives an empty array.
            if (i > 0)
            {
                incidentNumberParts.Insert(0, incidentNumber.Substring(0, i));
            }

            return incidentNumberParts.ToArray();
        }

        protected DirectoryInfo GetAttachmentDirectory(string[] incidentNumberParts)
        {
            DirectoryInfo rootDir;
            if (hermes.HermesHeader.PartitionId == "1")
            {
                // to support older webroots created by the move scripts, we will store the dir in the existing directory.
                rootDir = new DirectoryInfo(
                    Path.Combine(Util.GetPathWebManagedFiles(), "VSATicketFiles\\"));
            }
            else
            {
                // Partitions other than "1" are kept apart under uploads\<partition>\<admin>\,
                // which is created if it does not exist. The VSATicketFiles root used for
                // partition "1" is not created here.
                rootDir = new DirectoryInfo(Path.Combine(
                    Util.GetPathWebManagedFiles(),
                    "uploads\\" + this.hermes.HermesHeader.PartitionId + "\\" +
                    this.hermes.HermesHeader.AdminID + "\\"));
                if (!rootDir.Exists)
                {
                    rootDir.Create();
                }
            }

            // Each part of the number becomes one directory level, so "INC12345" maps to
            // <root>\INC\12\345. DirectoryInfo.Create builds any missing levels.
            string dirname = rootDir.FullName;
            foreach (var incidentNumberPart in incidentNumberParts)
            {
                dirname = Path.Combine(dirname, incidentNumberPart);
            }

            DirectoryInfo rc = new DirectoryInfo(dirname);
            if (!rc.Exists)
            {
                rc.Create();
            }

            return rc;
        }

        private CreateIncidentResponse CreateIncident(Incident request, bool import, bool bReUseIncidentRef)
        {
            // The stopwatch exists only when programming debug logging is on; every timing log
            // below is skipped while sw is null.
            Stopwatch sw = null;
            if (SysLog.IsDebugEnabled(ServiceDeskLogs.ServiceDeskLogProgramming, PartitionID))
            {
                sw = new Stopwatch();
                sw.Start();
            }

            // The partition's own attachment URL takes precedence, and the global URL is used only
            // when that is null or empty.
            vsaUrlRoot = GlobalsDataProvider.SelectAttachmentUrl(this.PartitionID);
            if (string.IsNullOrEmpty(vsaUrlRoot))
            {
                vsaUrlRoot = Hermes.UtilData.GetVsaUrl();
            }

            if (!vsaUrlRoot.EndsWith("/"))
            {
                vsaUrlRoot = vsaUrlRoot + "/";
            }

            // A default transaction descriptor is supplied only when the caller has not already
            // set one.
            if (this.hermes.MTTransaction == null)
            {
                this.hermes.MTTransaction = new mTTransaction();
                this.hermes.MTTransaction.Class = "rIncidentNew";
                this.hermes.MTTransaction.Conduit = "MaintServDesk";
                this.hermes.MTTransaction.Plugin = "MaintServDesk";
            }

            // Uses the desk definition carried by the request if present. Otherwise the definition
            // is looked up by name and stored back on the request, where Validate's call to
            // SanitizeCustomFields reads it.
            var serviceDesk = request.ServiceDeskDefinition ??
                              (request.ServiceDeskDefinition = this.GetServiceDeskDefinition(null, request.ServiceDeskName));
            // Validate throws for a missing desk name or summary, and for an unknown organization,
            // contact, machine or machine group. It also attaches the resolved access rights to
            // serviceDesk, which the next check relies on.
            this.Validate(this.ADODataManager, request, serviceDesk);

            // Access is refused when no rights were found even after falling back to the default
            // rights, or when the first rights entry grants no field rights. The message shows "-"
            // when the header has no user name.
            if (serviceDesk.AccessRights == null || serviceDesk.AccessRights[0].FieldRights.Length == 0)
            {
                throw new ApplicationException(string.Format(this.GetMessage("UserAccessDenied"),
                    hermes.HermesHeader.UserName ?? "-",
                    request.ServiceDeskName));
            }

            var response = new CreateIncidentResponse();

            // An import that carries its own number keeps it and skips the sequence altogether.
            if (import && !string.IsNullOrEmpty(request.IncidentNumber))
            {
                response.IncidentNumber = request.IncidentNumber;
            }
            else
            {
                if (!bReUseIncidentRef)
                {
                    // Clears parameters left over from Validate before the sequence procedure runs
                    // with its own two parameters: the desk's sequence name, and an output decimal
                    // with precision 10 and scale 0.
                    this.ADODataManager.ClearParameterCache();
                    SqlParameter assigneeFKParm = new SqlParameter("@SEQUENCESTR", SqlDbType.NVarChar, 30);
                    assigneeFKParm.Value = serviceDesk.SequenceName;
                    SqlParameter sequenceParm = new SqlParameter("@NEXTSEQUENCE", SqlDbType.Decimal, 10,
                        ParameterDirection.Output,
                        false, 10, 0, null, DataRowVersion.Current, null);
                    sequenceParm.Value = 0m;
                    SqlDataReader dr = this.ADODataManager.ExecuteDataReader("dbo.sp_GetNextSequence",
                        assigneeFKParm, sequenceParm);
                    // The output parameter is set once the reader is closed; it is the next
                    // sequence value for this desk's sequence name.
                    dr.Close();
                    decimal nextSequence = (Decimal) sequenceParm.Value;
                    StringBuilder refBuilder = new StringBuilder();
                    int startIndex = 0;
                    // A prefix without '{' is used as plain text followed by the sequence padded
                    // to six digits. For example, prefix "INC" with sequence 42 gives "INC000042",
                    // and startIndex -1 skips both the loop and the trailing copy.
                    int i = serviceDesk.SDPrefix.IndexOf('{');
                    if (i < 0)
                    {
                        refBuilder.Append(serviceDesk.SDPrefix);
                        refBuilder.Append(nextSequence.ToString("000000"));
                        startIndex = -1;
                    }

                    // Each {key} in the prefix is replaced. Keys starting with N or a digit format
                    // the sequence number, keys starting with y, M, d, H, m or s format the
                    // current local time, and a key starting with anything else adds nothing.
                    // Trace for "T{0000}X" with sequence 42: "T" is copied, the key "0000" gives
                    // "0042", startIndex moves to 7, no further '{' is found, and the trailing "X"
                    // completes "T0042X".
                    try
                    {
                        DateTime dt = DateTime.Now;
                        while (i >= 0)
                        {
                            refBuilder.Append(serviceDesk.SDPrefix, startIndex, i - startIndex);
                            int j = serviceDesk.SDPrefix.IndexOf('}', i);
                            if (j < 0)
                            {
                                // An opening brace without a closing brace makes the whole prefix
                                // invalid.
                                throw new ApplicationException(
                                    String.Format(this.GetMessage("InvalidPrefix"), serviceDesk.SDPrefix));
                            }

                            string key = serviceDesk.SDPrefix.Substring(i + 1, j - i - 1);
                            // Empty braces "{}" make key[0] throw; the catch below reports that as
                            // InvalidPrefix too.
                            if (key[0] == 'N' || Char.IsDigit(key[0]))
                            {
                                refBuilder.Append(nextSequence.ToString(key));
                            }
                            else if (key[0] == 'y' || key[0] == 'M' || key[0] == 'd' || key[0] == 'H' || key[0] == 'm' ||
                                     key[0] == 's')
                            {
                                refBuilder.Append(dt.ToString(key));
                            }

                            // startIndex -1 marks that the prefix ended on a closing brace, so
                            // there is no literal tail to copy.
                            startIndex = j + 1;
                            if (startIndex >= serviceDesk.SDPrefix.Length)
                            {
                                startIndex = -1;
                                i = -1;
                            }
                            else
                            {
                                i = serviceDesk.SDPrefix.IndexOf('{', startIndex);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any failure while formatting, such as an unsupported format string, is
                        // reported with the same InvalidPrefix message and keeps the original
                        // exception inside.
                        throw new ApplicationException(
                            String.Format(this.GetMessage("InvalidPrefix"), serviceDesk.SDPrefix), e);
                    }

                    // Copies the literal text after the last closing brace, such as the "X" in the
                    // example above.
                    if (startIndex >= 0)
                    {
                        refBuilder.Append(serviceDesk.SDPrefix.Substring(startIndex));
                    }

                    response.IncidentNumber = refBuilder.ToString();
                    // The number is stored on the request as well, because attachment saving,
                    // template rows and time events all read it from there.
                    request.IncidentNumber = response.IncidentNumber;
                }
                else
                {
                    // ReUseIncidentRef keeps whatever number the caller already put on the
                    // request, without consulting the sequence.
                    response.IncidentNumber = request.IncidentNumber;
                }
            }

            // Must run after the number is assigned, since attachment directories are named from
            // it. It saves request attachments, which turns their FileName into a URL, and it
            // fixes note text. The list it returns holds the session upload files that note text
            // refers to.
            var filesToMove = this.FixupNotes(request);
            // FixupText returns null for a null description, in which case the description is left
            // untouched.
            string description = FixupText(request.Description);
            if (description != null)
            {
                // With attachments on the request, attachment names in the description are
                // replaced by the URLs set in FixupNotes. Otherwise links into the session upload
                // folder are rewritten, and matching upload files are added to the same
                // filesToMove list.
                if (request.Attachments != null)
                    request.Description = CheckForEmbeddedAttachments(description, request.Attachments);
                else
                    request.Description = CheckForExternalAttachments(description, filesToMove, response.IncidentNumber);
            }

            if (sw != null)
                CommonFunctions.LogInfo(ServiceDeskLogs.ServiceDeskLogProgramming, PartitionID,
                    "rCreateIncident BeforeCreateTransaction  '{0}'", sw.Elapsed);

            // Runs the add-incident transaction template with the prepared request. The returned
            // context supplies the new incident's ID and the history records that UpdateTimeEvents
            // maps to notes.
            TransactionContextResponse tc = this.CreateTransaction("ServiceDesk\\tAddIncident.xml",
                request, "MaintServDesk");

            if (sw != null)
                CommonFunctions.LogInfo(ServiceDeskLogs.ServiceDeskLogProgramming, PartitionID,
                    "rCreateIncident AfterCreateTransaction  '{0}'", sw.Elapsed);

            // Upload files are moved only after the transaction has returned, into the directory
            // derived from the incident number, as in GetAttachmentDirectory.
            if (filesToMove.Count > 0)
            {
                string[] incidentNumberParts = SplitIncidentNumber(response.IncidentNumber);
                DirectoryInfo attachmentDir = GetAttachmentDirectory(incidentNumberParts);

                foreach (string file in filesToMove)
                {
                    // The source is the session upload folder. If a name is already taken in the
                    // attachment directory, a growing number is put in front of it, so "a.png"
                    // becomes "1a.png", then "2a.png", until no existing entry matches.
                    string sourceFile = Path.Combine(UploadDirectory, file);
                    string destFile = file;
                    int nConflict = 1;
                    var matches = attachmentDir.GetFileSystemInfos(destFile);
                    while (matches != null && matches.Length > 0)
                    {
                        destFile = nConflict + file;
                        matches = attachmentDir.GetFileSystemInfos(destFile);
                        nConflict++;
                    }

                    System.IO.File.Move(sourceFile, Path.Combine(attachmentDir.FullName, destFile));
                }
            }

            // The primary record's uniqueId must parse as a decimal. It becomes the incident ID on
            // both the response and the request, so that time events can carry it.
            response.IncidentID = decimal.Parse(tc.RecordPrimary.uniqueId);
            request.id = response.IncidentID;
            request.idSpecified = true;

            // The desk's ShowWorkOrders flag decides whether time events are flagged for service
            // billing integration.
            this.UpdateTimeEvents(request, tc, serviceDesk.ShowWorkOrders);
            // After an import with a supplied number, the stored procedure realigns the desk's
            // sequence for this partition and desk definition.
            if (import && !string.IsNullOrEmpty(request.IncidentNumber))
            {
                this.ADODataManager.ClearParameterCache();
                this.ADODataManager.AddParameter("@PartitionId", SqlDbType.Decimal, ParameterDirection.Input, 26,
                    this.hermes.HermesHeader.PartitionId);
                this.ADODataManager.AddParameter("@OrgServDeskDefnFK", SqlDbType.Decimal, ParameterDirection.Input, 26,
                    serviceDesk.id);
                this.ADODataManager.ExecuteNonQuery("kasadmin.sp_FixTicketSequence", CommandType.StoredProcedure);
            }

            if (sw != null)
                CommonFunctions.LogInfo(ServiceDeskLogs.ServiceDeskLogProgramming, PartitionID,
                    "rCreateIncident  '{0}'", sw.Elapsed);
            return response;
        }

        private void SaveEmbeddedAttachments(Attachment[] attachments, string incidentNumber)
        {
            Stopwatch sw = null;
            if (SysLog.IsDebugEnabled(ServiceDeskLogs.ServiceDeskLogProgramming, PartitionID))
            {
                sw = new Stopwatch();
                sw.Start();
            }

            CommonFunctions.LogDebug(PartitionID, "Saving attachments for new incident {0}", incidentNumber);
            // The target directory and its URL come from the incident number, partition and user.
            // The number must therefore be assigned before this is called.
            IncidentDirectory incidentDir = new IncidentDirectory(incidentNumber, null,
                decimal.Parse(this.hermes.HermesHeader.PartitionId),
                this.UserID.ToString());
            foreach (Attachment attachment in attachments)
            {
                // Attachments that carry content are written to disk here; attachments without
                // content take the marker-based branch below.
                if (attachment.Content != null)
                {
                    // '#' is replaced in the stored FileName itself, so the display-name fallback
                    // further down also sees '_'.
                    attachment.FileName = attachment.FileName.Replace("#", "_");
                    // Files uploaded from the end user portal provide the full path
                    // of the file on the end users machine.  We discard the path info
                    // for the local copy.
                    string localName = attachment.FileName;
                    // For a URL, "%20" becomes a space. A 'fileName':'...' selection found after
                    // position 0 supplies the name, and only the text after the last '/' is kept,
                    // so a URL ending in "/My%20File.txt" gives "My File.txt".
                    if (localName.StartsWith("http://") || localName.StartsWith("https://"))
                    {
                        // replace white spaces with actual white space
                        localName = localName.Replace("%20", " ");

                        int pos = localName.IndexOf("'fileName':'");
                        if (pos > 0)
                        {
                            // If no closing quote follows the selection value, IndexOf returns -1
                            // and Substring throws.
                            int len = localName.IndexOf('\'', pos + 12);
                            localName = localName.Substring(pos + 12, len - pos - 12);
                        }

                        pos = localName.LastIndexOf('/');
                        if (pos > 0)
                        {
                            localName = localName.Substring(pos + 1);
                        }
                    }

                    // Reserved characters become '_', an apostrophe becomes '`', and anything
                    // below space or above '~' becomes '~'. For example, "résumé's.doc" becomes
                    // "r~sum~`s.doc".
                    char[] chars = localName.ToCharArray();
                    for (int i = 0; i < chars.Length; i++)
                    {
                        if (reservedFilenameChars.IndexOf(chars[i]) >= 0)
                        {
                            chars[i] = '_';
                        }
                        else if (chars[i] == '&')
                        {
                            chars[i] = '+';
                        }
                        else if (chars[i] == '\'')
                        {
                            chars[i] = '`';
                        }
                        else if (chars[i] < ' ' || chars[i] > '~')
                        {
                            chars[i] = '~';
                        }
                    }

                    string finalName = new string(chars);
                    // Names of four characters or fewer always get ".vsa" appended, and longer
                    // names get it only when they contain no '.'. So "x.js" becomes "x.js.vsa",
                    // "README" becomes "README.vsa", and "photo.png" is unchanged.
                    if (finalName.Length > 4)
                    {
                        if (finalName.LastIndexOf('.') < 0)
                        {
                            finalName = finalName + ".vsa";
                        }
                    }
                    else
                    {
                        finalName = finalName + ".vsa";
                    }

                    // On a clash, a counter goes between the base name and the extension:
                    // "photo.png", then "photo-1.png", "photo-2.png", and so on.
                    string b = Path.GetFileNameWithoutExtension(finalName);
                    string c = Path.GetExtension(finalName);
                    string finalPath = Path.Combine(incidentDir.FullName, finalName);
                    int n = 1;
                    while (System.IO.File.Exists(finalPath))
                    {
                        // Check for filename conflicts
                        finalName = string.Format("{0}-{1}{2}", b, n, c);
                        finalPath = Path.Combine(incidentDir.FullName, finalName);
                        n++;
                    }

                    CommonFunctions.LogDebug(PartitionID, "Saving attachment file '{0}' as '{1}'", attachment.FileName, finalPath);
                    // Public URL of the saved file: the attachment root, then the incident
                    // directory's URL, then the final file name.
                    Uri u = new Uri(this.vsaUrlRoot + incidentDir.Url + finalName);
                    // handle the image and attach cases 
                    string ext = c.ToLower();

                    // The && binds tighter than ||. An image/ document type, or a .jpg, .png,
                    // .jpeg or .gif extension in any case, links straight to the file; everything
                    // else goes through the download handler.
                    if (attachment.DocumentType != null && attachment.DocumentType.StartsWith("image/") ||
                        (ext.Equals(".jpg") || ext.Equals(".png") || ext.Equals(".jpeg") || ext.Equals(".gif")))
                    {
                        attachment.FileName = u.ToString();
                    }
                    else
                    {
                        // The display name falls back to the already modified FileName. '#' and
                        // '&' are removed, and single quotes in both values are doubled because
                        // the selection places them inside single-quoted strings.
                        string displayName = attachment.DisplayName;
                        if (string.IsNullOrEmpty(displayName))
                        {
                            displayName = attachment.FileName;
                        }

                        //remove any special character
                        displayName = displayName.Replace("#", "");
                        displayName = displayName.Replace("&", "");
                        UriBuilder uriBuilder = new UriBuilder(vsaUrlRoot);
                        uriBuilder.Path = "vsaPres/Web20/core/Downloader.ashx";
                        uriBuilder.Query = string.Format(
                            "rteUpload=true&selections={{'fileName':'{0}','displayName':'{1}'}}",
                            u.AbsolutePath.Replace("'", "''"), displayName.Replace("'", "''"));
                        attachment.FileName = uriBuilder.ToString();
                    }

                    CommonFunctions.LogDebug(PartitionID, "Attachment '{0}' will be accessible as '{1}'", attachment.Name, attachment.FileName);

                    // FileMode.Create is used on a path the clash loop has already found free, and
                    // the whole content array is written.
                    FileStream f = new FileStream(finalPath, FileMode.Create, FileAccess.Write);
                    f.Write(attachment.Content, 0, attachment.Content.Length);
                    f.Close();
                }
                else
                {
                    // the file is already available on the server
                    // local available case
                    if (!String.IsNullOrEmpty(attachment.DocumentType))
                    {
                        // DocumentType may carry one of two markers followed by data, and the text
                        // before the marker becomes the real document type. The first marker means
                        // the file is already in place, so nothing is moved. The second marker is
                        // followed by the source path of a staged file, which is moved in. With
                        // neither marker present, the attachment is left as it is.
                        bool isWFManageFile = true;
                        bool bHasLocalFile = false;
                        string localFilePath = "";
                        int ndx = attachment.DocumentType.IndexOf("~~F!O#U$N%D");
                        if (ndx != -1)
                        {
                            attachment.DocumentType = attachment.DocumentType.Substring(0, ndx);
                            isWFManageFile = false;
                            bHasLocalFile = true;
                        }
                        else if ((ndx = attachment.DocumentType.IndexOf("~~At~t!ACH~!@#=")) != -1)
                        {
                            // ndx + 15 skips past the second marker, which is 15 characters long,
                            // to reach the source path.
                            localFilePath = attachment.DocumentType.Substring(ndx + 15);
                            attachment.DocumentType = attachment.DocumentType.Substring(0, ndx);
                            bHasLocalFile = true;
                        }

                        if (bHasLocalFile)
                        {
                            string extension = Path.GetExtension(attachment.FileName);
                            string finalPath = Path.Combine(incidentDir.FullName, attachment.FileName);
                            // The destination built from the given FileName must resolve inside
                            // the incident directory; "..\x.txt", for example, fails. A file that
                            // is to be moved must also come from under the managed-files root,
                            // otherwise the request is rejected.
                            if (!IsPathUnder(finalPath, incidentDir.FullName) ||
                                (isWFManageFile && !IsPathUnder(localFilePath, Util.GetPathWebManagedFiles())))
                            {
                                throw new ApplicationException("Invalid attachment path: " + attachment.FileName);
                            }
                            string destinationFileShortName = attachment.FileName;
                            CommonFunctions.LogDebug(PartitionID, "Saving attachment file '{0}' as '{1}'", attachment.FileName,
                                finalPath);
                            // Unlike the content branch, the FileName is used as given for both
                            // the destination and the link, with no renaming and no clash check.
                            Uri u = new Uri(this.vsaUrlRoot + incidentDir.Url + destinationFileShortName);
                            string ext = extension.ToLower();

                            if (attachment.DocumentType != null && attachment.DocumentType.StartsWith("image/") ||
                                (ext.Equals(".jpg") || ext.Equals(".png") || ext.Equals(".jpeg") || ext.Equals(".gif")))
                            {
                                attachment.FileName = u.ToString();
                            }
                            else
                            {
                                string displayName = attachment.DisplayName;
                                if (string.IsNullOrEmpty(displayName))
                                {
                                    displayName = attachment.FileName;
                                }

                                //remove any special character
                                displayName = displayName.Replace("#", "");
                                displayName = displayName.Replace("&", "");
                                UriBuilder uriBuilder = new UriBuilder(vsaUrlRoot);
                                uriBuilder.Path = "vsaPres/Web20/core/Downloader.ashx";
                                uriBuilder.Query = string.Format(
                                    "rteUpload=true&selections={{'fileName':'{0}','displayName':'{1}'}}",
                                    u.AbsolutePath.Replace("'", "''"), displayName.Replace("'", "''"));
                                attachment.FileName = uriBuilder.ToString();
                            }


                            if (isWFManageFile)
                            {
                                // move the file from the temporary upload staging area
                                // to the incident directory.
                                System.IO.File.Move(localFilePath, finalPath);
                            }

                            CommonFunctions.LogDebug(PartitionID, "Attachment '{0}' will be accessible as '{1}'", attachment.Name,
                                attachment.FileName);
                        }
                    }
                }
            }

            if (sw != null)
                CommonFunctions.LogInfo(ServiceDeskLogs.ServiceDeskLogProgramming, PartitionID,
                    "rCreateIncident::SaveEmbeddedAttachments  '{0}'", sw.Elapsed);
        }

        private static bool IsPathUnder(string path, string baseDir)
        {
            // Both paths are made absolute, and the base gets a trailing separator, so "C:\a\bc\f"
            // is not counted as being under "C:\a\b". The prefix test ignores case.
            string fullBase = Path.GetFullPath(baseDir);
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fullBase += Path.DirectorySeparatorChar;
            }

            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        protected string CheckForEmbeddedAttachments(string text, Attachment[] attachments)
        {
            Stopwatch sw = null;
            if (SysLog.IsDebugEnabled(ServiceDeskLogs.ServiceDeskLogProgramming, PartitionID))
            {
                sw = new Stopwatch();
                sw.Start();
            }

            // For each attachment, every case-insensitive occurrence of its Name is replaced by
            // its FileName, which is a URL by now, but only when the characters on both sides are
            // equal. With Name "a.png", src="a.png" becomes src="<url>", while "see a.png." is
            // kept, because ' ' and '.' differ.
            foreach (Attachment attachment in attachments)
            {
                int start = 0;
                StringBuilder b = null;
                // Each attachment searches the text as already rewritten for earlier attachments.
                // A match at the very end is compared with '\0' as its following character.
                int i = string.IsNullOrEmpty(text) ? -1 : text.IndexOf(attachment.Name, StringComparison.InvariantCultureIgnoreCase);
                while (i > 0)
                {
                    char preceding = text[i - 1];
                    int j = i + attachment.Name.Length;
                    char following = j < text.Length ? text[j] : '\0';
                    if (following == preceding)
                    {
                        if (b == null)
                        {
                            b = new StringBuilder();
                        }

                        b.Append(text, start, i - start);
                        b.Append(attachment.FileName);
                        start = j;
                    }

                    // The search resumes after the match whether or not it was replaced, so
                    // overlapping occurrences are not revisited.
                    i = string.IsNullOrEmpty(text) ? -1 : text.IndexOf(attachment.Name, j, StringComparison.InvariantCultureIgnoreCase);
                }

                // A start above 0 means at least one replacement took place, so the text after the
                // last one is copied.
                if (start > 0)
                {
                    b.Append(text, start, text.Length - start);
                }

                if (b != null)
                {
                    text = b.ToString();
                }
            }

            if (sw != null)
                CommonFunctions.LogInfo(ServiceDeskLogs.ServiceDeskLogProgramming, PartitionID,
                    "rCreateIncident::CheckForEmbeddedAttachments  '{0}'", sw.Elapsed);
            return text;
        }

        protected string CheckForExternalAttachments(string text, List<string> filesToMove, string incidentNumber)
        {
            Stopwatch sw = null;
            if (SysLog.IsDebugEnabled(ServiceDeskLogs.ServiceDeskLogProgramming, PartitionID))
            {
                sw = new Stopwatch();
                sw.Start();
            }

            // The directory URL is needed for rewriting links even when no file is moved.
            IncidentDirectory incidentDir = new IncidentDirectory(incidentNumber, null,
                decimal.Parse(this.hermes.HermesHeader.PartitionId),
                this.UserID.ToString());
            if (!string.IsNullOrEmpty(text))
            {
                bool bHasAttachments = false;
                // Links to the session upload folder, written as
                // managedfiles/session/<SessionID>/, are pointed at the incident directory's URL.
                // The replacement is case-insensitive.
                string target = "managedfiles/session/" + this.SessionID + "/";
                string repUrl = vsaUrlRoot + "vsapres/js/thirdparty/tinymce/jscripts/tiny_mce/plugins/emotions/img";
                // Finding "/<SessionID>/" anywhere in the text also marks it as having
                // attachments, which triggers the scan of the upload folder below.
                if (text.Contains("/" + this.SessionID + "/"))
                {
                    System.Text.RegularExpressions.Regex rx =
                        new System.Text.RegularExpressions.Regex(target,
                            System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    text = rx.Replace(text, incidentDir.Url);
                    bHasAttachments = true;
                }

                // Relative download-handler links in onclick handlers are turned into absolute
                // links under the attachment root.
                if (text.Contains("<a onclick=\"javascript:window.open('Downloader.ashx?"))
                {
                    string str1 = "<a onclick=\"javascript:window.open('" + vsaUrlRoot +
                                  "vsaPres/web20/core/Downloader.ashx?";
                    System.Text.RegularExpressions.Regex rx1 =
                        new System.Text.RegularExpressions.Regex(
                            "<a onclick[=][\"]javascript:window.open[(][']Downloader.ashx[?]",
                            System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    text = rx1.Replace(text, str1);
                }

                // Image sources written as ../../../ plus the incident directory URL are made
                // absolute under the attachment root.
                string target2 = "src=\"" + vsaUrlRoot + incidentDir.Url;
                System.Text.RegularExpressions.Regex rx2 =
                    new System.Text.RegularExpressions.Regex("src[=][\"]../../../" + incidentDir.Url,
                        System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                text = rx2.Replace(text, target2);

                //replaces inaccesible path of emotion files to accessible path
                string sourceUrl = "../../../vsapres/js/thirdparty/tinymce/jscripts/tiny_mce/plugins/emotions/img";
                System.Text.RegularExpressions.Regex rx6 =
                    new System.Text.RegularExpressions.Regex(sourceUrl,
                        System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                text = rx6.Replace(text, repUrl);

                // Runs only when the text referred to the session folder; the folder is then
                // scanned for files that the text names.
                if (bHasAttachments)
                {
                    DirectoryInfo sessionDir = new DirectoryInfo(UploadDirectory);
                    if (sessionDir.Exists)
                    {
                        FileInfo[] files = sessionDir.GetFiles("*.*");
                        if (files != null)
                        {
                            //Checking to see if there is any similarity in the name of the attachments uploaded and the ones which are on the description field, before defaulting to upload everything.
                            bool attachmentNamesMatch = false;
                            string descriptionLower = text.ToLower();
                            foreach (var file in files)
                            {
                                // Names are compared in lower case and URI-escaped, so "My
                                // File.png" is searched for as "my%20file.png".
                                string attachedFileName = Uri.EscapeUriString(file.Name.ToLower());
                                // The list is shared across the description and every note, so a
                                // file added earlier is not added twice.
                                if (!filesToMove.Contains(file.Name))
                                {
                                    if (descriptionLower.Contains(attachedFileName))
                                    {
                                        filesToMove.Add(file.Name);
                                        attachmentNamesMatch = true;
                                    }
                                    else
                                    {
                                        //we should see if the file name starts with a date-time stamp and perform additional checks
                                        int i = 1;
                                        int index = 0;
                                        while (i < 5 && index >= 0)
                                        {
                                            index = attachedFileName.IndexOf('-', index + 1);
                                            i++;
                                        }

                                        if (index > 0)
                                        {
                                            string fileNameMinusTimeStamp =
                                                attachedFileName.Substring(0, index);
                                            if (descriptionLower.Contains(fileNameMinusTimeStamp))
                                            {
                                                filesToMove.Add(file.Name);
                                                attachmentNamesMatch = true;
                                            }
                                        }
                                    }
                                }
                            }

                            //This means that there are attachments uploaded but name of the attachment is not in the description field
                            //In that case based on the older implementation all attachments will be moved with the assumption that all of them are inline images
                            if (!attachmentNamesMatch)
                            {
                                // When no upload file name could be matched to the text, every
                                // file in the folder is added.
                                foreach (var file in files)
                                {
                                    if (!filesToMove.Contains(file.Name))
                                    {
                                        filesToMove.Add(file.Name);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A referenced session folder that does not exist is only logged, and no
                        // files are added.
                        CommonFunctions.LogWarn(PartitionID,
                            "Check for External Attachments: Could not find Upload Dir:{0}", UploadDirectory);
                    }
                }

                if (sw != null)
                    CommonFunctions.LogInfo(ServiceDeskLogs.ServiceDeskLogProgramming, PartitionID,
                        "rCreateIncident::CheckForExternalAttachments  '{0}'", sw.Elapsed);
            }

            return text;
        }

        private CustomField[] GetCurrentCustomFieldsForIncident(DataManager dm, string incidentNumber)
        {
            // Returns null when no incident row matches the number in this partition; otherwise it
            // returns the custom fields parsed from the first row.
            CustomField[] rc = null;
            dm.ClearParameterCache();
            dm.AddParameter("@incident", SqlDbType.NVarChar, ParameterDirection.Input, 100, incidentNumber);
            dm.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, hermes.HermesHeader.PartitionId);
            using (
                SafeDataReader dr =
                    new SafeDataReader(
                        dm.ExecuteDataReader(
                            "SELECT incident_custom_fields FROM kasadmin.vbo_SDIncidents_General WHERE REF=@Incident AND PartitionID=@PartitionID",
                            CommandType.Text)))
            {
                if (dr.Read())
                {
                    rc = GetIncidentCustomFields(dr, "incident_custom_fields");
                }

                dr.Close();
            }

            return rc;
        }

        protected string FixupText(string text)
        {
            if (text == null)
            {
                return null;
            }

            // Backspace, form feed and NUL are swapped for numeric references such as "&#08",
            // because the text goes into XML where they are not allowed.
            int nInvalid = text.IndexOfAny(this.invalidTextChars);
            if (nInvalid < 0)
            {
                return text;
            }

            // Each invalid character becomes "&#" followed by its code in two hex digits. Form
            // feed gives "0C", so "a\fb" becomes "a&#0Cb". Text without any of these characters is
            // returned unchanged.
            StringBuilder b = new StringBuilder();
            int start = 0;
            while (nInvalid >= 0)
            {
                b.Append(text, start, nInvalid - start);
                b.Append("&#");
                b.Append(((int) text[nInvalid]).ToString("X02"));
                start = nInvalid + 1;
                nInvalid = text.IndexOfAny(this.invalidTextChars, start);
            }

            b.Append(text, start, text.Length - start);
            return b.ToString();
        }

        protected List<string> FixupNotes(Incident request)
        {
            Stopwatch sw = null;
            if (SysLog.IsDebugEnabled(ServiceDeskLogs.ServiceDeskLogProgramming, PartitionID))
            {
                sw = new Stopwatch();
                sw.Start();
            }

            // This list is the one CreateIncident later uses for the description and then moves;
            // every note adds to it.
            List<string> filesToMove = new List<string>();
            // Attachments are saved once, before any text is processed, so their FileName already
            // holds the final URL when names in the text are replaced.
            if (request.Attachments != null)
            {
                this.SaveEmbeddedAttachments(request.Attachments, request.IncidentNumber);
            }

            if (request.Notes != null)
            {
                // One timestamp is taken for the whole call, so every note without its own
                // timestamp gets the same time.
                DateTime now = DateTime.Now;
                foreach (Note note in request.Notes)
                {
                    string fixedup = this.FixupText(note.Text);
                    // Notes that already have an id get only the character fix; link rewriting is
                    // skipped for them.
                    if (!note.idSpecified)
                    {
                        if (request.Attachments != null)
                            fixedup = this.CheckForEmbeddedAttachments(fixedup, request.Attachments);
                        else
                            fixedup = this.CheckForExternalAttachments(fixedup, filesToMove,
                                request.IncidentNumber);
                    }

                    // Only new notes should be modified: timestamp and HTML URLs
                    if (!note.TimestampSpecified)
                    {
                        note.Timestamp = now;
                        note.TimestampSpecified = true;
                    }

                    note.Text = fixedup;
                }
            }

            if (sw != null)
                CommonFunctions.LogInfo(ServiceDeskLogs.ServiceDeskLogProgramming, PartitionID, "rCreateIncident::FixupNotes  '{0}'",
                    sw.Elapsed);


            return filesToMove;
        }

        private string SerializeToString<T>(T objectToSerialize)
        {
            // Serializes with the type's XmlSerializer into an indented XmlWriter over a
            // StringBuilder, and returns the text used as the time-event payload.
            var builder = new StringBuilder();
            var serializer = typeof(T).GetXmlSerializer();
            var settings = new XmlWriterSettings
            {
                Encoding = Encoding.UTF8,
                Indent = true
            };
            using (var writer = XmlWriter.Create(builder, settings))
            {
                serializer.Serialize(writer, objectToSerialize);
                writer.Close();
            }

            return builder.ToString();
        }

        protected void UpdateTimeEvents(Incident request, TransactionContextResponse ctxResponse, bool SendToServiceBilling)
        {
            Stopwatch sw = null;
            if (SysLog.IsDebugEnabled(ServiceDeskLogs.ServiceDeskLogProgramming, PartitionID))
            {
                sw = new Stopwatch();
                sw.Start();
            }

            if (request.Notes != null)
            {
                // Activity IDs are matched to notes by position. The n-th SDIncidentActivity
                // record in the transaction history is paired with the n-th note, and any records
                // beyond the number of notes are ignored.
                string[] noteIDs = new string[request.Notes.Length];
                if (ctxResponse.RecordHistory != null)
                {
                    int n = 0;
                    foreach (Record record in ctxResponse.RecordHistory)
                    {
                        if (record.tableName.Equals("SDIncidentActivity", StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (n < noteIDs.Length)
                            {
                                noteIDs[n] = record.uniqueId;
                            }

                            n++;
                        }
                    }
                }

                int notePos = 0;
                while (notePos < request.Notes.Length)
                {
                    Note note = request.Notes[notePos];
                    // Sends an event for new notes, and for notes whose id is no greater than the
                    // note count and which name a task. FillTemplateDataTable treats those small
                    // ids as inserts too.
                    if (!note.idSpecified || (note.idSpecified && note.id <= request.Notes.Length && note.TaskNumberSpecified))
                    {
                        CommonFunctions.LogDebug(PartitionID, "Sending note text to time tracking");
                        IncidentTimeEvent timeEvent = new IncidentTimeEvent();
                        timeEvent.serviceBillingIntergration = SendToServiceBilling;
                        // Without a matching history record, the event is sent with no activity
                        // id.
                        if (!string.IsNullOrEmpty(noteIDs[notePos]))
                        {
                            timeEvent.incidentActivityId = noteIDs[notePos].ToDecimal();
                            timeEvent.incidentActivityIdSpecified = true;
                        }

                        timeEvent.billable = note.Billable;
                        timeEvent.billableSpecified = note.BillableSpecified;

                        // Hours become minutes, so 1.5 hours gives 90.
                        if (note.HoursWorkedSpecified)
                        {
                            timeEvent.durationInMinutes = (note.HoursWorked *60);
                        }

                        if (!string.IsNullOrEmpty(note.Text))
                        {
                            // Note text is HTML-encoded for the event, and a null or empty text is
                            // sent as an empty string.
                            timeEvent.Note = HttpUtility.HtmlEncode(note.Text);
                        }
                        else
                        {
                            timeEvent.Note = string.Empty;
                        }

                        timeEvent.source = TimeSenderSource.Ticketing;
                        timeEvent.eventType = TimeEventType.WorkLog;
                        timeEvent.eventTypeSpecified = true;
                        // An unset DateStarted, which equals DateTime.MinValue, falls back to the
                        // note's timestamp.
                        timeEvent.startDate = note.DateStarted == DateTime.MinValue ? note.Timestamp : note.DateStarted;
                        timeEvent.incidentId = request.id;
                        timeEvent.@ref = request.IncidentNumber;
                        if (!string.IsNullOrEmpty(note.sessionTimeID))
                        {
                            // sessionTimeID must be numeric, otherwise decimal.Parse throws.
                            timeEvent.sessionTimerId = decimal.Parse(note.sessionTimeID);
                            timeEvent.sessionTimerIdSpecified = true;
                        }

                        if (note.TaskNumberSpecified)
                        {
                            // Tasks are looked up by "<incident number>.<task number>", for
                            // example "INC123.2". The task id is set only when a row is found.
                            var taskRef = request.IncidentNumber + "." + note.TaskNumber;
                            ADODataManager.ClearParameterCache();
                            ADODataManager.AddParameter("@partitionID",
                                SqlDbType.Decimal, ParameterDirection.Input,
                                26, hermes.HermesHeader.PartitionId);
                            ADODataManager.AddParameter("@TaskRef",
                                SqlDbType.NVarChar, ParameterDirection.Input,
                                100, taskRef);
                            object o =
                                ADODataManager.ExecuteScalar(
                                    "SELECT id FROM kasadmin.sdTaskDetail WITH(NOLOCK) WHERE ref=@TaskRef AND partitionID=@partitionID",
                                    CommandType.Text);
                            if (o != null)
                            {
                                timeEvent.incidentTaskId = (decimal) o;
                                timeEvent.incidentTaskIdSpecified = true;
                            }
                        }

                        // Work-order notes add their line item, resource type, activity type,
                        // invoice flag and override rate, each only when it is marked as
                        // specified.
                        WorkOrderNote workOrderNote = note as WorkOrderNote;
                        if (workOrderNote != null)
                        {
                            if (workOrderNote.WorkOrderActivityIDSpecified)
                            {
                                timeEvent.lineItemId = workOrderNote.WorkOrderActivityID;
                                timeEvent.lineItemIdSpecified = true;
                            }

                            if (workOrderNote.ResourceTypeIDSpecified)
                            {
                                timeEvent.resourceTypeId = workOrderNote.ResourceTypeID;
                                timeEvent.resourceTypeIdSpecified = true;
                            }

                            if (workOrderNote.ActivityTypeIDSpecified)
                            {
                                timeEvent.activityTypeId = workOrderNote.ActivityTypeID;
                                timeEvent.activityTypeIdSpecified = true;
                            }

                            if (workOrderNote.IncludeOnInvoiceSpecified)
                            {
                                timeEvent.showNoteOnInvoice = workOrderNote.IncludeOnInvoice;
                                timeEvent.showNoteOnInvoiceSpecified = true;
                            }

                            if (workOrderNote.OverrideBillRateSpecified)
                            {
                                timeEvent.overrideRate = workOrderNote.OverrideBillRate;
                                timeEvent.overrideRateSpecified = true;
                            }
                        }

                        // An organization customer is looked up only when the partner application
                        // row for this partition reads status "Installed" and flag "Y". Without a
                        // row, the "N" defaults keep the lookup off, and with several rows the
                        // last one read wins.
                        if (!string.IsNullOrEmpty(request.Organization))
                        {
                            this.ADODataManager.ClearParameterCache();
                            string activatedFlag = "N";
                            string status = "N";
                            this.ADODataManager.AddParameter("@partitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, hermes.HermesHeader.PartitionId);
                            using (
                                var dr = this.ADODataManager.ExecuteDataReader(
                                    "SELECT activatedFlag, status FROM dbo.partnerApp WITH(NOLOCK) WHERE partitionId=@PartitionID AND id=42", CommandType.Text))
                            {
                                while (dr.Read())
                                {
                                    activatedFlag = (string)dr["activatedFlag"];
                                    status = (string)dr["status"];
                                }

                                dr.Close();
                            }

                            if (status.Equals("Installed") && activatedFlag.Equals("Y"))
                            {
                                // The organization name is added to the partition parameter that
                                // is still in the cache from the query above.
                                this.ADODataManager.AddParameter("@orgName", SqlDbType.NVarChar, ParameterDirection.Input, 100, request.Organization);
                                object o = this.ADODataManager.ExecuteScalar("SELECT customerID FROM psa.customer c WITH(NOLOCK) inner join kasadmin.org o WITH(NOLOCK) on c.orgId=o.id WHERE o.REF=@orgName and o.partitionID=@partitionID and c.Archived = 0", CommandType.Text);
                                if (o != null && o != DBNull.Value)
                                {
                                    timeEvent.orgCustomerFK = (decimal)o;
                                    timeEvent.orgCustomerFKSpecified = true;
                                }
                            }
                        }

                        // The work order number is resolved to its ID. An unknown number is logged
                        // and the event is still sent without it.
                        if (!string.IsNullOrEmpty(request.WorkOrder))
                        {
                            //need to do a lookup to see if this is needed to pass to service billing
                            this.ADODataManager.ClearParameterCache();
                            this.ADODataManager.AddParameter("@workOrderNumber", SqlDbType.NVarChar, ParameterDirection.Input, 100, request.WorkOrder);
                            this.ADODataManager.AddParameter("@partitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, hermes.HermesHeader.PartitionId);
                            object o = ADODataManager.ExecuteScalar("SELECT ID FROM ksb.workOrders WITH(NOLOCK) WHERE workOrderNumber=@workOrderNumber AND partitionID=@partitionID", CommandType.Text);

                            if (o != null && o != DBNull.Value)
                            {
                                //send the information to service billing
                                timeEvent.workOrderId = (decimal)o;
                                timeEvent.workOrderIdSpecified = true;
                            }
                            else
                            {
                                CommonFunctions.LogDebug(PartitionID, "Failed to find a work order '{0}' for incident '{1}'", request.WorkOrder, request.IncidentNumber);
                            }
                        }

                        // Each event is serialized and routed on its own. A routing failure is
                        // recorded as a system error rather than thrown, so the remaining notes
                        // are still sent.
                        var message = this.SerializeToString<Pridavex.Model.TimeEvent.TimeEvent>(timeEvent);
                        Log.Debug(DebugLogLevel.High, "Send Time Event, Payload: {0}", message);
                        try
                        {
                            this.RouteMessage(message, "kTimeTracking", "ServiceDeskTime");
                        }
                        catch (Exception ex)
                        {
                            this.AddSystemError("Failed to send time tracking event : " + ex, GetType().FullName);
                        }
                    }

                    notePos++;
                }
            }

            if (sw != null)
                CommonFunctions.LogInfo(ServiceDeskLogs.ServiceDeskLogProgramming, PartitionID,
                    "rCreateIncident::UpdateTimeEvents  '{0}'", sw.Elapsed);
        }

        protected void MissingField(string fieldName)
        {
            // Throws ArgumentNullException with the field name as the parameter name and a
            // localized message that contains it.
            throw new ArgumentNullException(fieldName, String.Format(this.GetMessage("MissingRequiredValue"), fieldName));
        }

        protected void CheckMissing(string fieldName, string value)
        {
            // Null and empty values both count as missing.
            if (string.IsNullOrEmpty(value))
            {
                this.MissingField(fieldName);
            }
        }

        protected void Validate(DataManager dm, Incident request, ServiceDeskDefinition serviceDesk)
        {
            Stopwatch sw = null;
            if (SysLog.IsDebugEnabled(ServiceDeskLogs.ServiceDeskLogProgramming, PartitionID))
            {
                sw = new Stopwatch();
                sw.Start();
            }

            if (sw != null)
                CommonFunctions.LogInfo(ServiceDeskLogs.ServiceDeskLogProgramming, PartitionID,
                    "rUpdateIncident: Validate Before CheckMissings '{0}'", sw.Elapsed);

            // The desk name and the summary are required before any lookups take place.
            this.CheckMissing("ServiceDeskName", request.ServiceDeskName);
            this.CheckMissing("Summary", request.Summary);

            if (sw != null)
                CommonFunctions.LogInfo(ServiceDeskLogs.ServiceDeskLogProgramming, PartitionID,
                    "rUpdateIncident: Validate After CheckMissings '{0}'", sw.Elapsed);


            if (sw != null)
                CommonFunctions.LogInfo(ServiceDeskLogs.ServiceDeskLogProgramming, PartitionID,
                    "rUpdateIncident: Validate Before AccessRights '{0}'", sw.Elapsed);
            // Rights are taken from the desk's first entry, then from the user's rights for the
            // desk, which are stored on the desk, and finally from the desk defaults. The defaults
            // are stored only when the desk still has no rights.
            AccessRights accessRights;
            if (serviceDesk.AccessRights != null && serviceDesk.AccessRights.Length > 0)
            {
                accessRights = serviceDesk.AccessRights[0];
            }
            else
            {
                accessRights = this.GetServiceDeskRightsForUser(null, request.ServiceDeskName);
                if (accessRights != null)
                {
                    serviceDesk.AccessRights = new[] {accessRights};
                }
            }

            if (accessRights == null)
            {
                // No user permissions found - Use default permissions
                accessRights = GetDefaultRights(null, request.ServiceDeskName);
                if (serviceDesk.AccessRights == null && accessRights != null)
                {
                    serviceDesk.AccessRights = new[] {accessRights};
                }
            }

            if (accessRights != null)
            {
                // Only names not already in the map are added, so rights from an earlier call on
                // the same instance stay.
                foreach (var fieldRight in accessRights.FieldRights)
                {
                    if (!this.fieldEditMap.ContainsKey(fieldRight.FieldName))
                    {
                        this.fieldEditMap.Add(fieldRight.FieldName, fieldRight.AccessType);
                    }
                }
            }

            if (sw != null)
                CommonFunctions.LogInfo(ServiceDeskLogs.ServiceDeskLogProgramming, PartitionID,
                    "rUpdateIncident: Validate After AccessRights '{0}'", sw.Elapsed);

            // fields that can be set only for added incidents
            if (this.GetType() == typeof(rCreateIncident))
            {
                this.fieldEditMap["Summary"] = AccessType.MandatoryWrite;
                AccessType tempAccessType;
                if (!this.fieldEditMap.TryGetValue("Description", out tempAccessType) ||
                    tempAccessType == AccessType.ReadOnly)
                {
                    this.fieldEditMap["Description"] = AccessType.ReadWrite;
                }
            }

            // Organization permissions
            if (sw != null)
                CommonFunctions.LogInfo(ServiceDeskLogs.ServiceDeskLogProgramming, PartitionID,
                    "rUpdateIncident: Validate Before Org Check '{0}'", sw.Elapsed);
            // Partition setting that widens contact lookups from the organization to the whole
            // partition and stops the organization from being derived from the contact.
            bool useRootOrgForStaff =
                global::ServiceDesk.Common.DataAccess.Defaults.DefaultsDataProvider.GetDefaultUseRootOrgForStaff(
                    hermes.HermesHeader.PartitionId.ToDecimal());
            // With an organization given, it must exist in the partition, otherwise
            // InvalidOrganization is thrown. Its key then scopes the contact, machine and machine
            // group checks.
            if (!string.IsNullOrEmpty(request.Organization))
            {
                object o;
                dm.ClearParameterCache();
                dm.AddParameter("@OrgRef", SqlDbType.NVarChar, ParameterDirection.Input, 0,
                    request.Organization);
                dm.AddParameter("@partitionId", SqlDbType.Decimal, ParameterDirection.Input, 0,
                    this.hermes.HermesHeader.PartitionId);
                object orgFK = dm.ExecuteScalar(
                    "SELECT orgFK FROM kasadmin.organization WITH(NOLOCK) where ref=@orgRef AND partitionID=@partitionId",
                    CommandType.Text);
                if (orgFK == null || orgFK == DBNull.Value)
                {
                    throw new ApplicationException(this.GetMessage("InvalidOrganization"));
                }


                dm.AddParameter("@orgFK", SqlDbType.Decimal, ParameterDirection.Input, 0, orgFK);
                // "!NULL!" counts as no contact. A contact matches by ref, codeRef or full name,
                // and is then replaced on the request by its REF.
                if (!string.IsNullOrEmpty(request.OrganizationStaff) && !request.OrganizationStaff.Equals("!NULL!"))
                {
                    dm.AddParameter("@staffRef", SqlDbType.NVarChar, ParameterDirection.Input, 100,
                        request.OrganizationStaff);
                    if (!useRootOrgForStaff)
                    {
                        o = dm.ExecuteScalar(
                            "SELECT REF FROM kasadmin.orgStaff WITH(NOLOCK) WHERE (ref=@staffRef OR codeRef=@staffRef or staffFullName=@staffRef) AND orgFK=@orgFK",
                            CommandType.Text);
                    }
                    else
                    {
                        o = dm.ExecuteScalar(
                            "SELECT REF FROM kasadmin.orgStaff WITH(NOLOCK) WHERE (ref=@staffRef OR codeRef=@staffRef or staffFullName=@staffRef) AND partitionId=@partitionId",
                            CommandType.Text);
                    }

                    if (o == null || o == DBNull.Value)
                    {
                        CommonFunctions.LogWarn(PartitionID,
                            this.GetMessage("InvalidContact") + "SELECT REF FROM kasadmin.orgStaff WITH(NOLOCK) WHERE (ref='{0}' OR codeRef='{0}' or staffFullName='{0}') AND orgFK={1}", request.OrganizationStaff, orgFK);
                        throw new ApplicationException(this.GetMessage("InvalidContact"));
                    }

                    request.OrganizationStaff = o.ToString();
                    dm.AddParameter("@orgFK", SqlDbType.Decimal, ParameterDirection.Input, 0, orgFK);
                }
                else if (!string.IsNullOrEmpty(request.OrganizationStaffName) &&
                         !request.OrganizationStaffName.Equals("!NULL!"))
                {
                    dm.AddParameter("@staffRef", SqlDbType.NVarChar, ParameterDirection.Input, 100,
                        request.OrganizationStaffName);
                    if (!useRootOrgForStaff)
                    {
                        o = dm.ExecuteScalar(
                            "SELECT REF FROM kasadmin.orgStaff WITH(NOLOCK) WHERE codeRef=@staffRef AND orgFK=@orgFK",
                            CommandType.Text);
                    }
                    else
                    {
                        o = dm.ExecuteScalar("SELECT REF FROM kasadmin.orgStaff WITH(NOLOCK) WHERE codeRef=@staffRef AND partitionId=@partitionId",
                            CommandType.Text);
                    }

                    if (o == null || o == DBNull.Value)
                    {
                        throw new ApplicationException(this.GetMessage("InvalidContact"));
                    }

                    request.OrganizationStaff = o.ToString();
                    dm.AddParameter("@orgFK", SqlDbType.Decimal, ParameterDirection.Input, 0, orgFK);
                }

                // A machine must sit in a machine group that belongs to the organization.
                // Util.XmlNullValue counts as no machine.
                if (!string.IsNullOrEmpty(request.Machine) && request.Machine != Util.XmlNullValue)
                {
                    dm.AddParameter("@machName", SqlDbType.NVarChar, ParameterDirection.Input, 100, request.Machine);
                    o = dm.ExecuteScalar(
                        "SELECT agentGuid FROM machNameTab m WITH(NOLOCK) inner join machGroup mg WITH(NOLOCK) on m.machGroupGuid=mg.machGroupGuid WHERE m.displayName=@machName AND mg.orgFK=@orgFK",
                        CommandType.Text);
                    if (o == null || o == DBNull.Value)
                    {
                        CommonFunctions.LogWarn(PartitionID, "The machine {0} does not belong to the organization {1}",
                            request.Machine,
                            request.Organization);
                        CommonFunctions.LogWarn(PartitionID,
                            "SELECT agentGuid FROM machNameTab m inner join machGroup mg on m.machGroupGuid=mg.machGroupGuid WHERE m.displayName='{0}' AND mg.orgFK={1}", request.Machine, orgFK);
                        throw new ApplicationException(this.GetMessage("WrongMachineOrganization"));
                    }
                }
                else if (!string.IsNullOrEmpty(request.MachineGroup))
                {
                    // A machine group is checked by its GUID when one greater than zero is
                    // specified, and otherwise by its group name, in both cases within the
                    // organization.
                    if (request.MachineGroupGuidSpecified && request.MachineGroupGuid > 0)
                    {
                        dm.AddParameter("@machineGroupGuid", SqlDbType.Decimal, ParameterDirection.Input,
                            26, request.MachineGroupGuid);
                        o = dm.ExecuteScalar(
                            "SELECT machGroupGuid FROM machGroup WITH(NOLOCK) WHERE machGroupGuid=@machineGroupGuid AND orgFK=@orgFK",
                            CommandType.Text);
                    }
                    else
                    {
                        dm.AddParameter("@machGroup", SqlDbType.NVarChar, ParameterDirection.Input, 100, request.MachineGroup);
                        o = dm.ExecuteScalar(
                            "SELECT machGroupGuid FROM machGroup WITH(NOLOCK) WHERE groupName=@machGroup AND orgFK=@orgFK",
                            CommandType.Text);
                    }

                    if (o == null || o == DBNull.Value)
                    {
                        CommonFunctions.LogWarn(PartitionID,
                            "The machineGroup {0} does not belong to the organization {1}",
                            request.MachineGroup,
                            request.Organization);
                        CommonFunctions.LogWarn(PartitionID,
                            "SELECT machGroupGuid FROM machGroup WITH(NOLOCK) WHERE groupName='{0}' AND orgFK={1}", request.MachineGroup,
                            orgFK);
                        throw new ApplicationException(this.GetMessage("WrongMachineOrganization"));
                    }
                }
            }
            else if (!string.IsNullOrEmpty(request.OrganizationStaff) && !request.OrganizationStaff.Equals("!NULL!"))
            {
                // Without an organization, the contact is looked up by REF or codeRef across the
                // partition. Unless useRootOrgForStaff is on, the organization is then filled in
                // from the contact's organization.
                object o;
                dm.ClearParameterCache();
                dm.AddParameter("@staffRef", SqlDbType.NVarChar, ParameterDirection.Input, 100,
                    request.OrganizationStaff);
                dm.AddParameter("@partitionId", SqlDbType.Decimal, ParameterDirection.Input, 0,
                    this.hermes.HermesHeader.PartitionId);
                o = dm.ExecuteScalar("SELECT REF FROM kasadmin.orgStaff WITH(NOLOCK) WHERE (ref=@staffRef OR codeRef=@staffRef) AND partitionId=@partitionId",
                    CommandType.Text);
                if (o == null || o == DBNull.Value)
                {
                    throw new ApplicationException(this.GetMessage("InvalidContact"));
                }

                // The contact is stored as its REF, which then derives the organization.
                request.OrganizationStaff = o.ToString();
                if (!useRootOrgForStaff)
                {
                    dm.AddParameter("@staffRef", SqlDbType.NVarChar, ParameterDirection.Input, 100, o);
                    o = dm.ExecuteScalar(
                        "SELECT o.REF FROM kasadmin.organization o WITH(NOLOCK) INNER JOIN kasadmin.orgStaff s WITH(NOLOCK) ON s.orgFK=o.orgFK WHERE s.ref=@staffRef",
                        CommandType.Text);
                    if (o != null && o != DBNull.Value)
                    {
                        request.Organization = o.ToString();
                    }
                }
            }
            else if (!string.IsNullOrEmpty(request.OrganizationStaffName) &&
                     !request.OrganizationStaffName.Equals("!NULL!"))
            {
                // Same as the branch above, but the contact name is matched by codeRef only.
                object o;
                dm.AddParameter("@staffRef", SqlDbType.NVarChar, ParameterDirection.Input, 100,
                    request.OrganizationStaffName);
                dm.AddParameter("@partitionId", SqlDbType.Decimal, ParameterDirection.Input, 0,
                    this.hermes.HermesHeader.PartitionId);
                o = dm.ExecuteScalar("SELECT REF FROM kasadmin.orgStaff WITH(NOLOCK) WHERE codeRef=@staffRef AND partitionId=@partitionId",
                    CommandType.Text);
                if (o == null || o == DBNull.Value)
                {
                    throw new ApplicationException(this.GetMessage("InvalidContact"));
                }

                request.OrganizationStaff = o.ToString();
                if (!useRootOrgForStaff)
                {
                    dm.AddParameter("@staffRef", SqlDbType.NVarChar, ParameterDirection.Input, 100, o);
                    o = dm.ExecuteScalar(
                        "SELECT o.REF FROM kasadmin.organization o WITH(NOLOCK) INNER JOIN kasadmin.orgStaff s WITH(NOLOCK) ON s.orgFK=o.orgFK WHERE s.ref=@staffRef",
                        CommandType.Text);
                    if (o != null && o != DBNull.Value)
                    {
                        request.Organization = o.ToString();
                    }
                }
            }

            if (sw != null)
                CommonFunctions.LogInfo(ServiceDeskLogs.ServiceDeskLogProgramming, PartitionID,
                    "rUpdateIncident: Validate After Org Check '{0}'", sw.Elapsed);
            // Runs after rights are known, because protected custom fields are reset through
            // fieldEditMap.
            request.CustomFields = this.SanitizeCustomFields(request, false, request.ServiceDeskDefinition);

            if (sw != null)
                CommonFunctions.LogInfo(ServiceDeskLogs.ServiceDeskLogProgramming, PartitionID,
                    "rUpdateIncident: Validate After SanitizeCustom Fields '{0}'", sw.Elapsed);

            dm.ClearParameterCache();
        }

        internal CustomField[] SanitizeCustomFields(Incident request, bool DoUpdate, ServiceDeskDefinition serviceDesk)
        {
            // Lower-case field name to a fallback value: the definition default when creating, or
            // the stored value on an update. Each entry that the request also sends is removed; on
            // create, the entries left are added as new fields.
            Dictionary<string, string> staleDict = new Dictionary<string, string>();
            if (serviceDesk == null)
            {
                serviceDesk = this.GetServiceDeskDefinition(null, request.ServiceDeskName);
            }

            // On create, every definition field that has a non-empty default seeds the fallback
            // map.
            if (this.isCreate)
            {
                if (serviceDesk.CustomFields != null)
                {
                    foreach (var customType in serviceDesk.CustomFields)
                    {
                        if (!string.IsNullOrEmpty(customType.DefaultValue) && !staleDict.ContainsKey(customType.FieldName))
                        {
                            staleDict.Add(customType.FieldName.ToLower(), customType.DefaultValue);
                        }
                    }
                }
            }
            else if (DoUpdate)
            {
                // On update, the stored values are read once and kept in currentCustomFields.
                // Their names are lower-cased in place to match the request's keys.
                if (this.currentCustomFields == null)
                {
                    this.currentCustomFields = this.GetCurrentCustomFieldsForIncident(this.ADODataManager,
                        request.IncidentNumber);
                }

                if (this.currentCustomFields != null)
                {
                    foreach (var staleField in this.currentCustomFields)
                    {
                        if (!string.IsNullOrEmpty(staleField.fieldName))
                        {
                            staleField.fieldName = staleField.fieldName.ToLower();
                            if (!staleDict.ContainsKey(staleField.fieldName))
                            {
                                staleDict.Add(staleField.fieldName, staleField.Value);
                            }
                        }
                    }
                }
            }

            List<CustomField> modifiedFields = new List<CustomField>();
            if (request.CustomFields != null)
            {
                foreach (var customField in request.CustomFields)
                {
                    // Fields with no name are logged and dropped from the result.
                    if (string.IsNullOrEmpty(customField.fieldName))
                    {
                        Log.Warning("Bad Custom Field passed in (no field name)");
                        continue;
                    }

                    customField.fieldName = customField.fieldName.ToLower();

                    modifiedFields.Add(customField);
                    // If the caller's right to a custom field is None or ReadOnly and a fallback
                    // exists, the value sent is replaced by the default or stored value. For
                    // example, a ReadOnly "region" defaulting to "East" stays "East".
                    if (this.fieldEditMap.ContainsKey("cf" + customField.fieldName))
                    {
                        if ((this.fieldEditMap["cf" + customField.fieldName] == AccessType.None
                             || this.fieldEditMap["cf" + customField.fieldName] == AccessType.ReadOnly)
                            && staleDict.ContainsKey(customField.fieldName))
                        {
                            customField.Value = staleDict[customField.fieldName];
                        }
                    }

                    if (staleDict.ContainsKey(customField.fieldName))
                    {
                        staleDict.Remove(customField.fieldName);
                    }
                }
            }

            // On create, defaults for fields that the request did not send are added, so
            // "region"="East" appears even when the request omits it.
            if (this.isCreate && staleDict.Count > 0)
            {
                foreach (var kvp in staleDict)
                {
                    var customField = new CustomField();
                    customField.fieldName = kvp.Key.ToLower();
                    customField.Value = kvp.Value;
                    modifiedFields.Add(customField);
                }
            }

            // Each field that appears in the desk definition gets the definition's exact name
            // casing, and its value is normalized by format.
            if (serviceDesk != null && serviceDesk.CustomFields != null)
            {
                foreach (var customType in serviceDesk.CustomFields)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(customType.FieldName))
                        {
                            var customField = modifiedFields.Find(
                                x => string.Compare(customType.FieldName, x.fieldName, true) == 0);
                            if (customField != null)
                            {
                                customField.fieldName = customType.FieldName;
                                if (customType.FieldFormat == FieldFormat.DateAndTime)
                                {
                                    if (!String.IsNullOrEmpty((customField.Value)))
                                    {
                                        // Date-time values are parsed with the current culture,
                                        // marked as UTC without being converted, and written as
                                        // "yyyy-MM-ddTHH:mm:ss".
                                        DateTime dt = DateTime.Parse(customField.Value);
                                        dt = DateTime.SpecifyKind(dt, DateTimeKind.Utc);
                                        customField.Value = dt.ToString("yyyy-MM-ddTHH:mm:ss");
                                    }
                                }
                                else if (customType.FieldFormat == FieldFormat.Boolean)
                                {
                                    // An empty Boolean becomes "false".
                                    if (String.IsNullOrEmpty(customField.Value))
                                    {
                                        customField.Value = "false";
                                    }
                                }
                                else if (customType.FieldFormat == FieldFormat.List)
                                {
                                    // we must verify that the name/value matches on the case-sensitive table
                                    if (customType.Values != null)
                                    {
                                        // A list value is replaced by the list entry that matches
                                        // it case-insensitively, so "high" becomes the defined
                                        // "High". A value with no match is kept as sent.
                                        foreach (RefItem refItem in customType.Values)
                                        {
                                            if (refItem.Value != null && customField.Value != null &&
                                                string.Compare(refItem.Value, customField.Value, true) == 0)
                                            {
                                                customField.Value = refItem.Value;
                                                break;
                                            }
                                        }
                                    }

                                }
                            }
                        }
                        else
                        {
                            CommonFunctions.LogWarn(PartitionID, "CustomField definition has empty or null value");
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure on one field, such as an unparseable date, is logged and the
                        // next field is processed. The failing field keeps its raw value.
                        CommonFunctions.LogError(PartitionID, "CustomType.FieldName: {0} failed to process", e,
                            customType.FieldName);
                    }
                }
            }

            return modifiedFields.ToArray();
        }

        public override object GetFieldValue(object data, string fieldName)
        {
            var incident = (Incident) data;
            object rc;
            // Custom fields are sanitized again, with the desk looked up by name, and returned as
            // an XML element of the serialized collection.
            if (fieldName.Equals("CustomFields") && incident.CustomFields != null)
            {
                var collection = new CustomFieldValueCollection();
                collection.Field = this.SanitizeCustomFields(incident, true, null);

                var doc = new XmlDocument();
                var xfw = new XmlNodeWriter(doc, false);

                var s = typeof (CustomFieldValueCollection).GetXmlSerializer();
                s.Serialize(xfw, collection);
                rc = doc.DocumentElement;
            }
            else if (fieldName.Equals("AssigneeGroup"))
            {
                // A group assignee already prefixed with the desk name without spaces plus "||",
                // such as "ITHelp||" for "IT Help", is used as it is. Otherwise the pool ref is
                // read from the stored incident's assigneePoolFK.
                if (incident.AssigneeTypeSpecified
                    && incident.AssigneeType == AssigneeType.Group
                    && !string.IsNullOrEmpty(incident.Assignee))
                {
                    var nameKey = incident.ServiceDeskName.Replace(" ", "") + "||";
                    var assignee = incident.Assignee;
                    if (!assignee.StartsWith(nameKey))
                    {
                        this.ADODataManager.AddParameter("@IncidentId", SqlDbType.NVarChar, ParameterDirection.Input, 26,
                            incident.id);
                        var result =
                            this.ADODataManager.ExecuteScalar(
                                "SELECT assigneePoolFK FROM kasadmin.SDIncident WHERE ID=@IncidentId", CommandType.Text);
                        this.ADODataManager.AddParameter("@PoolId", SqlDbType.NVarChar, ParameterDirection.Input, 26,
                            result);
                        var result2 =
                            this.ADODataManager.ExecuteScalar("SELECT ref FROM kasadmin.SDPool WHERE ID=@PoolId",
                                CommandType.Text);
                        var newGroupName = (string) result2;
                        rc = newGroupName;
                    }
                    else
                    {
                        rc = assignee;
                    }
                }
                else
                {
                    rc = Util.XmlNullValue;
                }
            }
            else if (fieldName.Equals("IsUnread"))
            {
                // An unspecified flag gives null. When specified, not unread maps to "U" and
                // unread maps to "Y".
                if (!incident.IsUnreadSpecified)
                    rc = null;
                else
                    rc = (!incident.IsUnread) ? "U" : "Y";
            }
            else if (fieldName.Equals("Assignee"))
            {
                // Only an individual assignee is passed on; a group assignee goes through
                // AssigneeGroup instead.
                if (incident.AssigneeTypeSpecified
                    && incident.AssigneeType == AssigneeType.Individual)
                {
                    rc = incident.Assignee;
                }
                else
                {
                    rc = Util.XmlNullValue;
                }
            }
            else if (!this.fieldEditMap.ContainsKey(fieldName)
                     || (this.fieldEditMap[fieldName] == AccessType.ReadWrite)
                     || (this.fieldEditMap[fieldName] == AccessType.MandatoryWrite))
            {
                // Fields with no rights entry, or with ReadWrite or MandatoryWrite rights, take
                // their value from the base implementation. ReadOnly and None fields fall through
                // to null.
                rc = base.GetFieldValue(data, fieldName);

                // A mandatory field whose value is null or XmlNullValue throws through
                // MissingField.
                if (rc == null || rc.Equals(Util.XmlNullValue))
                {
                    if (this.fieldEditMap.ContainsKey(fieldName) &&
                        this.fieldEditMap[fieldName] == AccessType.MandatoryWrite)
                    {
                        this.MissingField(fieldName);
                    }
                }

                // List-type fields get the desk prefix unless they already start with it, ignoring
                // case. For example, Priority "High" in desk "IT Help" becomes "ITHelp||High".
                string strval = rc as string;
                //append service desk name only for drop down lists
                if (!string.IsNullOrEmpty(strval) && !rc.Equals(Util.XmlNullValue) && (fieldName.Equals("Status") || fieldName.Equals("Stage") || fieldName.Equals("Priority") || fieldName.Equals("Severity") || fieldName.Equals("Category") || fieldName.Equals("SolutionType") || fieldName.Equals("SubCategory") || fieldName.Equals("AssigneeGroup")))
                {
                    var nameKey = incident.ServiceDeskName.Replace(" ", "") + "||";
                    if (!strval.StartsWith(nameKey, StringComparison.InvariantCultureIgnoreCase))
                    {
                        rc = nameKey + strval;
                    }
                }
            }
            else
            {
                rc = null;
            }

            return rc;
        }

        public override DataTable FillTemplateDataTable(object dataInstance, string templateName, TemplateAction action)
        {
            var incident = (Incident) dataInstance;
            DataTable dt = null;

            // Note rows are filled by column index, so the column order declared here must match
            // the dr[n] assignments below.
            if (templateName.Equals("Notes"))
            {
                dt = new TemplateDataTable(templateName);
                dt.Columns.Add("ID", typeof (decimal));
                dt.Columns.Add("Hidden", typeof (bool));
                dt.Columns.Add("Text", typeof (string));
                dt.Columns.Add("Hours", typeof (decimal));
                dt.Columns.Add("SuppressNotify", typeof (bool));
                dt.Columns.Add("Billable", typeof (bool));
                dt.Columns.Add("TaskID", typeof (string));
                dt.Columns.Add("User", typeof (string));
                dt.Columns.Add("EditTime", typeof (DateTime));
                dt.Columns.Add("OverrideBillRate", typeof (decimal));
                dt.Columns.Add("noteTime", typeof (DateTime));
                dt.Columns.Add("systemFlag", typeof (int));
                dt.Columns.Add("ResourceTypeFK", typeof (decimal));
                dt.Columns.Add("ActivityFK", typeof (decimal));

                if (incident.Notes != null && incident.Notes.Length > 0)
                {
                    foreach (var note in incident.Notes)
                    {
                        var dr = (TemplateDataRow) dt.NewRow();

                        // An id greater than the note count is a stored note, which is updated or
                        // deleted under that id. Smaller or missing ids become inserts with a null
                        // ID.
                        if (note.idSpecified && note.id > incident.Notes.Length)
                        {
                            dr[0] = note.id;
                            if (note.deleteSpecified && note.delete)
                            {
                                dr.Action = TemplateAction.Delete;
                            }
                            else
                            {
                                dr.Action = TemplateAction.Update;
                            }
                        }
                        else
                        {
                            dr[0] = DBNull.Value;
                            dr.Action = TemplateAction.Insert;
                        }

                        dr[1] = note.Hidden;
                        dr[2] = note.Text;
                        // Hours are written under the same condition UpdateTimeEvents uses to send
                        // a time event.
                        if(note.HoursWorkedSpecified && (!note.idSpecified || (note.idSpecified && note.id <= incident.Notes.Length && note.TaskNumberSpecified)))
                        {
                            dr[3] = note.HoursWorked;
                        }
                        else
                        {
                            dr[3] = DBNull.Value;
                        }

                        if (note.SuppressNotifySpecified)
                        {
                            dr[4] = note.SuppressNotify;
                        }
                        else
                        {
                            dr[4] = DBNull.Value;
                        }

                        if (note.BillableSpecified)
                        {
                            dr[5] = note.Billable;
                        }
                        else
                        {
                            dr[5] = DBNull.Value;
                        }

                        // TaskID stays null unless both the note and the incident name tasks. A
                        // task whose id differs from its number gives its id. One whose id equals
                        // its number, or a number missing from the list, gives "<incident>.<task
                        // number>". A task number below 1 gives null.
                        dr[6] = DBNull.Value;
                        if (note.TaskNumberSpecified)
                        {
                            if (incident.Task != null)
                            {
                                if (note.TaskNumber >= 1)
                                {
                                    bool taskFoundInIncident = false;
                                    foreach (var task in incident.Task)
                                    {
                                        if (note.TaskNumber == task.taskNumber)
                                        {
                                          if (task.id == task.taskNumber)
                                          {
                                              break;
                                          }
                                          else
                                          {
                                              taskFoundInIncident = true;
                                              dr[6] = task.id.ToString();
                                              break;
                                          }
                                        }
                                    }

                                    if (!taskFoundInIncident)
                                    {
                                        dr[6] = incident.IncidentNumber.ToString() + "." + note.TaskNumber.ToString();
                                    }
                                }
                                else
                                {
                                    dr[6] = DBNull.Value;
                                }
                            }
                        }

                        // User, EditTime, OverrideBillRate and noteTime are left unassigned when
                        // not given, so the new row keeps DBNull for them.
                        if (!string.IsNullOrEmpty(note.User))
                        {
                            dr[7] = note.User;
                        }

                        if (note.TimestampSpecified)
                        {
                            dr[8] = note.Timestamp;
                        }

                        if (note.OverrideBillRateSpecified)
                        {
                            dr[9] = note.OverrideBillRate;
                        }

                        if (note.DateStartedSpecified)
                        {
                            dr[10] = note.DateStarted;
                        }

                        dr[11] = note.SystemFlag.ToInt();
                        // Resource and activity types are filled only when the note's type is
                        // exactly WorkOrderNote; every other note gets nulls.
                        if (note.GetType() == typeof (WorkOrderNote))
                        {
                            WorkOrderNote oWorkOrderNote = note as WorkOrderNote;
                            if (oWorkOrderNote.ResourceTypeIDSpecified)
                            {
                                dr[12] = oWorkOrderNote.ResourceTypeID;
                            }
                            else
                            {
                                dr[12] = DBNull.Value;
                            }

                            if (oWorkOrderNote.ActivityTypeIDSpecified)
                            {
                                dr[13] = oWorkOrderNote.ActivityTypeID;
                            }
                            else
                            {
                                dr[13] = DBNull.Value;
                            }
                        }
                        else
                        {
                            dr[12] = DBNull.Value;
                            dr[13] = DBNull.Value;
                        }


                        dt.Rows.Add(dr);
                    }
                }
            }
            else if (templateName.Equals("Attachments"))
            {
                // Attachment rows carry the document type, the display name and the FileName,
                // which CreateIncident has already rewritten.
                dt = new DataTable(templateName);
                dt.Columns.Add("DocumentType", typeof (string));
                dt.Columns.Add("DisplayName", typeof (string));
                dt.Columns.Add("FileName", typeof (string));

                if (incident.Attachments != null)
                {
                    foreach (Attachment attachment in incident.Attachments)
                    {
                        dt.Rows.Add(attachment.DocumentType, attachment.DisplayName, attachment.FileName);
                    }
                }
            }
            else if (templateName.Equals("Related"))
            {
                // No table is returned when the request lists no related incidents. Relations
                // already recorded for this incident are skipped.
                if (incident.RelatedIncidents != null)
                {
                    dt = new DataTable(templateName);
                    dt.Columns.Add("ThisIncident", typeof(string));
                    dt.Columns.Add("RelatedIncident", typeof(string));
                    foreach (RelatedIncident refinc in incident.RelatedIncidents)
                    {
                        //check to see if the relation already exists in kasadmin.sdRelatedIncident
                        if (!global::ServiceDesk.Common.DataAccess.Incidents.IncidentsDataProvider.RelatedIncidentAlreadyEntered(incident.id, refinc.IncidentNumber))
                            dt.Rows.Add(incident.IncidentNumber, refinc.IncidentNumber);
                    }
                }
            }
            else if (templateName.Equals("TaskDetails"))
            {
                // Task rows are keyed "<incident>.<task number>". A task whose type is "Delete"
                // produces a delete row holding only that key, and the deletion is logged.
                if (incident.Task != null)
                {
                    dt = new TemplateDataTable(templateName);
                    dt.Columns.Add("ref", typeof(string));
                    dt.Columns.Add("Summary", typeof(string));
                    dt.Columns.Add("Description", typeof(string));
                    dt.Columns.Add("taskNumber", typeof(int));
                    dt.Columns.Add("TaskType", typeof(string));
                    dt.Columns.Add("EstimatedHours", typeof(decimal));
                    dt.Columns.Add("ResourceType", typeof(string));
                    dt.Columns.Add("TaskApprover", typeof(string));
                    dt.Columns.Add("Billable", typeof(bool));
                    dt.Columns.Add("StartDate", typeof(DateTime));
                    dt.Columns.Add("EndDate", typeof(DateTime));
                    dt.Columns.Add("UpdateTime", typeof(DateTime));
                    dt.Columns.Add("FollowupDate", typeof(DateTime));
                    dt.Columns.Add("CompletionDate", typeof(DateTime));
                    dt.Columns.Add("ApprovalDate", typeof(DateTime));
                    dt.Columns.Add("PromiseDate", typeof(DateTime));
                    dt.Columns.Add("PercentComplete", typeof(int));
                    dt.Columns.Add("TaskStatus", typeof(string));
                    dt.Columns.Add("ServiceDesk", typeof(string));

                    foreach (TaskDetail task in incident.Task)
                    {
                        if (task != null)
                        {
                            if (!string.IsNullOrEmpty(task.TaskType) && task.TaskType.Equals("Delete"))
                            {
                                TemplateDataRow dr = (TemplateDataRow)dt.NewRow();
                                dr[0] = incident.IncidentNumber + "." + task.taskNumber;
                                dr.Action = TemplateAction.Delete;
                                dt.Rows.Add(dr);
                                this.LogAdminAction("Deleted Task:" + incident.IncidentNumber + "." + task.taskNumber);
                            }
                            else
                            {
                                TemplateDataRow dr = (TemplateDataRow)dt.NewRow();
                                dr[0] = incident.IncidentNumber + "." + task.taskNumber;
                                dr[1] = incident.Summary;
                                if (task.Description != null)
                                {
                                    dr[2] = task.Description;
                                }
                                else
                                {
                                    dr[2] = DBNull.Value;
                                }

                                dr[3] = task.taskNumber;
                                if (task.TaskType != null)
                                {
                                    dr[4] = task.TaskType;
                                }
                                else
                                {
                                    dr[4] = DBNull.Value;
                                }

                                if (task.EstimatedHoursSpecified)
                                {
                                    dr[5] = task.EstimatedHours;
                                }
                                else
                                {
                                    dr[5] = DBNull.Value;
                                }

                                // ResourceType and Billable are always written as null.
                                dr[6] = DBNull.Value;
                                if (task.Approver != null)
                                {
                                    dr[7] = task.Approver;
                                }
                                else
                                {
                                    dr[7] = DBNull.Value;
                                }

                                dr[8] = DBNull.Value;
                                if (task.StartDateSpecified)
                                {
                                    dr[9] = task.StartDate;
                                }
                                else
                                {
                                    dr[9] = DBNull.Value;
                                }

                                if (task.EndDateSpecified)
                                {
                                    dr[10] = task.EndDate;
                                }
                                else
                                {
                                    dr[10] = DBNull.Value;
                                }

                                if (task.UpdateTimeSpecified)
                                {
                                    dr[11] = task.UpdateTime;
                                }
                                else
                                {
                                    dr[11] = DBNull.Value;
                                }

                                if (task.FollowupDateSpecified)
                                {
                                    dr[12] = task.FollowupDate;
                                }
                                else
                                {
                                    dr[12] = DBNull.Value;
                                }

                                if (task.CompletionDateSpecified)
                                {
                                    dr[13] = task.CompletionDate;
                                }
                                else
                                {
                                    dr[13] = DBNull.Value;
                                }

                                if (task.ApprovalDateSpecified)
                                {
                                    dr[14] = task.ApprovalDate;
                                }
                                else
                                {
                                    dr[14] = DBNull.Value;
                                }

                                if (task.PromiseDateSpecified)
                                {
                                    dr[15] = task.PromiseDate;
                                }
                                else
                                {
                                    dr[15] = DBNull.Value;
                                }

                                if (task.PercentCompleteSpecified)
                                {
                                    dr[16] = task.PercentComplete;
                                }
                                else
                                {
                                    dr[16] = DBNull.Value;
                                }

                                if (task.TaskStatus != null)
                                {
                                    dr[17] = task.TaskStatus;
                                }
                                else
                                {
                                    dr[17] = DBNull.Value;
                                }

                                dr[18] = incident.ServiceDeskName;

                                // A task whose id equals its number is new and is marked Insert;
                                // other rows keep the row's default action.
                                if (task.id == (decimal)task.taskNumber)
                                {
                                    dr.Action = TemplateAction.Insert;
                                }

                                dt.Rows.Add(dr);
                            }
                        }
                    }
                }
            }
            else if (templateName.Equals("TaskAssignees"))
            {
                // Handles only the task at taskCount. Rows are keyed "<incident>.<task
                // number>||<assignee>".
                if (incident.Task != null && incident.Task.Length > 0)
                {
                    dt = new TemplateDataTable(templateName);
                    dt.Columns.Add("AssigneeRef", typeof(string));
                    dt.Columns.Add("AssigneeDesc", typeof(string));
                    dt.Columns.Add("AssigneePartnerUser", typeof(string));
                    TaskDetail task = incident.Task[taskCount];
                    // For a new task, the listed assignees are added, or the current user when
                    // none are listed.
                    if (task.id == (decimal)task.taskNumber)
                    {
                        if (task.Assignee != null && task.Assignee.Length > 0)
                        {
                            foreach (string assignee in task.Assignee)
                            {
                                TemplateDataRow dr = (TemplateDataRow)dt.NewRow();
                                dr[0] = incident.IncidentNumber + "." + task.taskNumber + "||" + assignee;
                                dr[1] = assignee;
                                dr[2] = assignee;
                                dt.Rows.Add(dr);
                            }
                        }
                        else
                        {
                            TemplateDataRow dr = (TemplateDataRow)dt.NewRow();
                            dr[0] = incident.IncidentNumber + "." + task.taskNumber + "||" + hermes.HermesHeader.UserName;
                            dr[1] = hermes.HermesHeader.UserName;
                            dr[2] = hermes.HermesHeader.UserName;
                            dt.Rows.Add(dr);
                        }
                    }
                    else
                    {
                        // For an existing task, the requested assignees are compared with the
                        // comma-separated list stored in the database. With "a,b" stored and [b,
                        // c] requested, "c" is added and "a" is deleted. An empty request list
                        // produces no rows at all.
                        List<string> existingAssigneeList = new List<string>();
                        string taskId = task.id.ToString();
                        string taskAssigneesString = "";
                        ADODataManager.ClearParameterCache();
                        this.ADODataManager.AddParameter("@TaskID", SqlDbType.NVarChar, ParameterDirection.Input, 26, taskId);
                        object o = this.ADODataManager.ExecuteScalar("SELECT kasadmin.fn_GetTaskAssignees(@TaskID)", CommandType.Text);
                        if (o != null)
                            taskAssigneesString = o.ToString();

                        if (!string.IsNullOrEmpty(taskAssigneesString))
                        {
                            string[] str = taskAssigneesString.Split(',');
                            foreach (string s in str)
                            {
                                existingAssigneeList.Add(s);
                            }
                        }

                        List<string> AdditionList = new List<string>();
                        List<string> DeletionList = new List<string>();
                        bool found = false;
                        bool found1 = false;

                        if (task.Assignee != null && task.Assignee.Length > 0)
                        {
                            foreach (string modifiedAssignee in task.Assignee)
                            {
                                found = false;
                                foreach (string existingAssignee in existingAssigneeList)
                                {
                                    if (existingAssignee.Equals(modifiedAssignee))
                                    {
                                        found = true;
                                        break;
                                    }
                                }

                                if (!found)
                                {
                                    AdditionList.Add(modifiedAssignee);
                                }
                            }

                            foreach (string existingAssignee in existingAssigneeList)
                            {
                                found1 = false;
                                foreach (string modifiedAssignee in task.Assignee)
                                {
                                    if (modifiedAssignee.Equals(existingAssignee))
                                    {
                                        found1 = true;
                                        break;
                                    }
                                }

                                if (!found1)
                                {
                                    DeletionList.Add(existingAssignee);
                                }
                            }
                        }

                        if (AdditionList != null && AdditionList.Count > 0)
                        {
                            foreach (string add in AdditionList)
                            {
                                TemplateDataRow dr = (TemplateDataRow)dt.NewRow();
                                dr[0] = incident.IncidentNumber + "." + task.taskNumber + "||" + add;
                                dr[1] = add;
                                dr[2] = add;
                                dt.Rows.Add(dr);
                            }
                        }

                        if (DeletionList != null && DeletionList.Count > 0)
                        {
                            foreach (string del in DeletionList)
                            {
                                TemplateDataRow dr = (TemplateDataRow)dt.NewRow();
                                dr[0] = incident.IncidentNumber + "." + task.taskNumber + "||" + del;
                                dr.Action = TemplateAction.Delete;
                                dt.Rows.Add(dr);
                            }
                        }
                    }

                    // Advanced on every call that finds tasks, so the next TaskAssignees call
                    // handles the next task.
                    taskCount++;

                }
            }

            return dt;
        }
    }
}

/*
 * Finds the folder and relative URL that hold an incident's or a session's attachments, and
 * creates the folder on disk when it is missing. The constructor picks the source. An incident
 * number is split into trailing three-digit groups by SplitIncidentNumber, and
 * GetAttachmentDirectory nests those groups under a single-tenant base or under a base for each
 * partition and admin. Otherwise a session ID maps to a Session subfolder. The URL is built from
 * the same parts, and Directory, Url and FullName expose the result.
 */
using System.IO;
using System.Collections.Generic;

using Hermes;

namespace ServiceDesk.Common
{
    public class IncidentDirectory
    {
        private DirectoryInfo attachmentDir;

        private string attachmentDirName;
        private string attachmentUrl;

        /// <summary>
        /// An incident number takes precedence over a session ID; if both are missing, no folder
        /// name is set and only a warning is logged.
        /// </summary>
        public IncidentDirectory( string incidentNumber, string sessionID, decimal partitionID, string adminID)
        {

            if (!string.IsNullOrEmpty(incidentNumber))
            {
                string[] incidentNumberParts = SplitIncidentNumber(incidentNumber);
                attachmentDirName = GetAttachmentDirectory(incidentNumberParts, partitionID, adminID);

                // Make up a URL for this directory
                if (partitionID != 1)
                {
                    // The multi-tenant URL mirrors the Uploads folder layout of partition and
                    // admin from GetAttachmentDirectory, e.g. partition 5 with admin "7" gives
                    // ManagedFiles/uploads/5/7/.
                    attachmentUrl = "ManagedFiles/uploads/" + partitionID.ToString() + @"/" + adminID + @"/";
                }
                else
                {
                    attachmentUrl = "ManagedFiles/VSATicketFiles/";
                }
                // Appends each split part followed by a slash, so INC1234567 under partition 1
                // gives ManagedFiles/VSATicketFiles/INC/1/234/567/.
                foreach (string part in incidentNumberParts)
                {
                    attachmentUrl += part + "/";
                }
            }
            else if (sessionID != null)
            {
                attachmentDirName = System.IO.Path.Combine(Hermes.Util.GetPathWebManagedFiles()
                                        , @"Session\" + sessionID);

                // Make up a URL for this session
                attachmentUrl = "ManagedFiles/Session/" + sessionID;
            }

            if (!string.IsNullOrEmpty(attachmentDirName))
            {
                // DirectoryInfo.Create also makes any missing parent folders, so the whole nested
                // incident path appears in one call.
                DirectoryInfo di = new DirectoryInfo(attachmentDirName);
                if (!di.Exists)
                {
                    di.Create();
                    CommonFunctions.LogDebug(partitionID,"IncidentDirectory: Attachment Directory Does not exists, creating dir {0}. incidentNumber: {1}, sessionID: {2}, partitionID: {3}, adminID: {4}", attachmentDirName, incidentNumber, sessionID, partitionID, adminID);
                }
            }
            else
            {
                CommonFunctions.LogWarn(partitionID, "IncidentDirectory: No incidentNumber or SessionId passed, not creating directory");
            }
        }

		private const int SPLIT_SIZE = 3;
		private string[] SplitIncidentNumber(string incidentNumber)
		{
			List<string> parts = new List<string>();
			int cnt = 0;
			int i = incidentNumber.Length;

            //check to see if we even have an Incident Number passed, that can be a blank if the ticket is a Temp Ticket
			if(i > 0)
			{
				// Walks backwards over the trailing digits and emits a part each time three are
				// collected; parts are inserted at the front so they stay in left-to-right order.
				// Example: INC1234567 yields 567, then 234, then the leftover 1, then the prefix
				// INC, giving [INC, 1, 234, 567].
				while (i>0 && char.IsDigit(incidentNumber[i-1]))
				{
					i--;
					if (++cnt == SPLIT_SIZE)
					{
						parts.Insert(0,incidentNumber.Substring(i,SPLIT_SIZE));
						cnt = 0;
					}
				}
				// Remaining
				if (cnt > 0)
				{
					parts.Insert(0,incidentNumber.Substring(i,cnt));
				}
				// Prefix
				if (i>0)
				{
					// The prefix is everything before the trailing digit run and may itself
					// contain digits, e.g. AB12C345 gives prefix AB12C and part 345.
					parts.Insert(0,incidentNumber.Substring(0,i));
				}
			}

			return parts.ToArray();
		}

        private string GetAttachmentDirectory(string[] incidentNumberParts, decimal partitionID, string adminID)
        {
            DirectoryInfo ski;
            // Partition 1 uses one shared VSATicketFiles base; every other partition gets a base
            // under Uploads made from its partition ID and admin ID, created here if absent.
            if (partitionID == 1) // SingleTenant
            {
                ski = new DirectoryInfo(Path.Combine(Hermes.Util.GetPathWebManagedFiles(), @"VSATicketFiles\"));
            }
            else // MultiTenant
            {
                ski = new DirectoryInfo(Path.Combine(Hermes.Util.GetPathWebManagedFiles(), @"Uploads\" + partitionID.ToString() + @"\" + adminID + @"\"));
                // create dirs if needed
                if (!ski.Exists)
                {
                    ski.Create();
                }
            }

            string parent = ski.FullName;

            foreach (string p in incidentNumberParts)
            {
                parent = Path.Combine(parent,p);
            }

            return parent;
        }

        public DirectoryInfo Directory
        {
            get 
            {
                // Built once and cached. Returns null when no folder name was set, and recreates
                // the folder if it was removed after construction but before first access.
                if (attachmentDir==null)
                {
                    if (attachmentDirName == null)
                        return null;
                    attachmentDir = new DirectoryInfo(attachmentDirName);
                    if ( !attachmentDir.Exists )
                    {
                        attachmentDir.Create();
                    }
                }
                return attachmentDir;
            }
        }

        public string Url
        {
            get { return attachmentUrl; }
        }

        public string FullName
        {
            get { return Directory.FullName; }
        }
    }
}

/*
 * Supplies workflow actions that run against the current Incident, which the script context holds
 * as its instance. During Validate, SendEmail fills empty fields from a stored template and a
 * reply address and checks the address lists. In Execute it resolves user names, pool names and
 * plain addresses into semicolon lists, sets the sender name, a send delay and a ticket tag, lets
 * the base action send, and records the message ID on the incident. The other actions check their
 * fields in Validate, then call into Incident to link tickets, pause or resume goal timers, add
 * notes or create tickets, or read a machine column into a script variable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;


using Hermes;
using Pridavex.Model;
using Pridavex.Model.Interaction;
using Pridavex.Scripting;
using Pridavex.Scripting.Actions;

using ServiceDesk.Common;

using Action = Pridavex.Scripting.Actions.Action;

namespace Pridavex.Context.SDIncidents
{
	/// <summary>
	/// Sends an email to one or more addresses.
	/// </summary>
	public class SendEmail : Pridavex.Scripting.Actions.SendEmail
	{
		/// <summary>
		/// Name of a stored template. When set, Validate fills an empty To, Subject, Body or From
		/// from it, and the body is sent as HTML.
		/// </summary>
		public String MessageTemplate;
		/// <summary>
		/// When true, the empty-changes check in Validate is skipped, so the email goes out even if
		/// the changes text is empty.
		/// </summary>
		public bool IncludePrivateNotes;
        /// <summary>
        /// Set in Validate when the body uses a changes placeholder whose value is empty; Execute
        /// then sends nothing.
        /// </summary>
        private bool hasBlankHtml;

        /// <summary>
        /// Returns the admin email for an admin name that is also a user in the current partition,
        /// or null when nothing matches or the address is NULL; the name is trimmed first.
        /// </summary>
        private string LookupName(Pridavex.Scripting.Context context, string name)
        {
            string text = @"SELECT ad.adminEmail 
                           FROM adminDefaults ad
                           JOIN partnerUser pu ON ad.adminName = pu.ref 
                           WHERE ad.adminName = @name 
                                 AND pu.partitionID = @partitionID";

            using (SqlCommand cmd = context.CreateCommand(text))
            {
                cmd.Parameters.AddWithValue("@name", name.Trim());
                // The header holds the partition ID as text, so it is parsed to decimal for the
                // query.
                cmd.Parameters.AddWithValue("@partitionID", Decimal.Parse(Pridavex.Scripting.Context.HermesHeader.PartitionId));
                object result = cmd.ExecuteScalar();
                if ((result != null) && (result != DBNull.Value))
                    return (string)result;
                else
                    return null;
            }
        }

        /// <summary>
        /// Adds to emailList the non-NULL addresses of every user in the named pool, skipping
        /// addresses already listed. It returns true if any pool member had an address, even one
        /// that was already in the list. When there is an incident, the pool must also belong to
        /// its service desk.
        /// </summary>
        private bool LookupPool(Pridavex.Scripting.Context context, string name, List<string> emailList)
        {
            bool result = false;

            Incident incident = (Incident)context.Instance;
            decimal? serviceDeskId = null;

            string text;

            if ((incident != null) && (incident.currentIncident != null))
            {
                serviceDeskId = incident.currentIncident.orgServDeskDefnFK;
                text = @"SELECT pu.ref, adminEmail from adminDefaults a inner join partnerUser pu ON a.adminName=pu.ref inner join kasadmin.sdpooluser sdpu on sdpu.partnerUserFK=pu.ID inner join kasadmin.sdpool sdp on sdp.ID=sdpu.sdpoolFK WHERE sdp.poolREF=@name AND sdp.orgServDeskDefnFK=@serviceDeskID AND sdp.partitionID=@partitionID";
            }
            else
                text = @"SELECT pu.ref, adminEmail from adminDefaults a inner join partnerUser pu ON a.adminName=pu.ref inner join kasadmin.sdpooluser sdpu on sdpu.partnerUserFK=pu.ID inner join kasadmin.sdpool sdp on sdp.ID=sdpu.sdpoolFK WHERE sdp.poolREF=@name AND sdp.partitionID=@partitionID";

            using (SqlCommand cmd = context.CreateCommand(text))
            {
                cmd.Parameters.AddWithValue("@name", name.Trim());
                cmd.Parameters.AddWithValue("@partitionID", Decimal.Parse(Pridavex.Scripting.Context.HermesHeader.PartitionId));
                // The service desk parameter is added only when the query that filters on it was
                // chosen.
                if (serviceDeskId != null)
                    cmd.Parameters.AddWithValue("@serviceDeskID", serviceDeskId.Value);

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Rows with a NULL address are ignored and do not count toward the result.
                        if (!reader.IsDBNull(1))
                        {
                            result = true;

                            string email = reader.GetString(1);
                            string user = reader.GetString(0);
                            if (!emailList.Contains(email))
                            {
                                emailList.Add(email);
                                CommonFunctions.LogDebug(Decimal.Parse(Pridavex.Scripting.Context.HermesHeader.PartitionId), "Adding email address '{0}' for user '{1}' in pool '{2}'", email, user, name);
                            }
                        }
                    }
                    reader.Close();
                }
            }

            return result;
        }

		/// <summary>
		/// Strips all anchor tags that reference attachment download URL's from 
		/// the specified string.  This is an HTML string.
		/// </summary>
		private string StripAttachments(string text)
		{
			// For null text, or when the download path is not found after the first character, the
			// text is returned unchanged.
			int pos = (text == null) ? -1 : text.IndexOf("/downloader.ashx?", StringComparison.InvariantCultureIgnoreCase);

			if (pos <= 0)
			{
				return text;
			}

			StringBuilder sb = new StringBuilder();

			int startPos = 0;
			// Example: for "see ", then an anchor whose opening tag holds the download path, then
			// "file", "</a>" and " end", the opening tag found from the nearest '<' and the
			// closing "</a>" are dropped, giving "see file end"; the link text stays.
			while (pos > 0)
			{
				//Look backwards for the start of the link
				int tagStart = text.LastIndexOf('<', pos);
				int tagEnd = text.IndexOf('>', pos);

				//Append the text up to the link
				sb.Append(text, startPos, tagStart - startPos);
				startPos = tagEnd + 1; //Set the start to the end of the link

				//Look forwards for the end of the link
				tagStart = text.IndexOf("</a>", startPos, StringComparison.InvariantCultureIgnoreCase);

				// When no closing "</a>" follows, only the opening tag is removed and scanning
				// continues after it.
				if (tagStart > 0)
				{
					//Append the text up to the link, skipping the link itself because we want to exclude it
					sb.Append(text, startPos, tagStart - startPos);
					startPos = tagStart + 4;
				}

				//Look for the next attach
				pos = text.IndexOf("/downloader.ashx?", startPos, StringComparison.InvariantCultureIgnoreCase);
			}

			//Write out the rest of the text and return the result
			sb.Append(text, startPos, text.Length - startPos);
			text = sb.ToString();

			return text;
		}

        /// <summary>
        /// Returns the resolved list for one address field; a list that is empty or contains script
        /// variables comes back as given.
        /// </summary>
        private string CheckEmails(Pridavex.Scripting.Context context, string addressList, string fieldName)
        {
            decimal partitionId = Decimal.Parse(Pridavex.Scripting.Context.HermesHeader.PartitionId);

            CommonFunctions.LogDebug(partitionId, "Address list '{0}' is '{1}'", fieldName, addressList);

            if (!string.IsNullOrEmpty(addressList) && !context.ContainVariables(addressList))
            {
                List<string> emails = new List<string>();
                // Entries are split on commas and semicolons. Each trimmed, non-empty entry is
                // tried as an admin name, then as a plain address, then as a pool name; if all
                // three fail, a validation message is added for the field.
                string[] nameArray = addressList.Split(new char[] { ',', ';' });
                Regex pattern = new Regex(CommonStrings.EmailValidationRegularExpression);

               
                for (int j = 0; j < nameArray.Length; j++)
                {
                    string address = nameArray[j].Trim();
                    if (!string.IsNullOrEmpty(address))
                    {
                        string name = LookupName(context, address);
                        if (!string.IsNullOrEmpty(name))
                        {
                            // An admin match is kept unless the looked-up address equals the entry
                            // itself while the entry fails the address pattern; a resolved address
                            // already in the list is skipped.
                            if ((!name.Equals(address, StringComparison.InvariantCultureIgnoreCase) || pattern.IsMatch(address))
                                && !emails.Contains(name))
                            {
                                emails.Add(name);
                                CommonFunctions.LogDebug(partitionId, "Adding address '{0}' for user '{1}'", address, name);
                            }
                        }
                        else if (pattern.IsMatch(address))
                        {
                            // Plain addresses are added without a duplicate check.
                            emails.Add(address);
                            CommonFunctions.LogDebug(partitionId, "Adding plain email address '{0}'", address);
                        }
                        else if (!LookupPool(context, address, emails))
                        {
                            AddValidationMessage(fieldName, Util.GetMessage("InvalidEmail", address));
                        }
                    }
                }

                // If nothing resolved, the original text is returned instead of an empty list.
                // Example: an admin name that resolves plus one valid plain address gives both
                // addresses joined by ";".
                if (emails.Count > 0)
                {
                    addressList = string.Join(";", emails.ToArray());
                    CommonFunctions.LogDebug(partitionId, "Returning email address list '{0}'", addressList);
                }
            }
            else
                CommonFunctions.LogDebug(partitionId, "Address list is empty or contains variables");

            return addressList;
        }

		#region Action members

		/// <summary>
		/// Called by the framework to validate the action when it is added to a workflow flowchart.
		/// </summary>

        public override void Validate()
        {
            Pridavex.Scripting.Context context = Pridavex.Scripting.Context.Current;
            Incident incident = context.Instance as Incident;
            // This block runs when From is empty or a template is named; with no template, it only
            // fills From from the service desk's reply address.
            if (string.IsNullOrEmpty(From) || !string.IsNullOrEmpty(MessageTemplate))
            {
                bool foundTemplate = false;
                if (!string.IsNullOrEmpty(MessageTemplate))
                {
                    using (SqlCommand cmd = context.CreateCommand("SELECT * FROM kasadmin.SDTemplate WITH(NOLOCK) WHERE REF=@ref AND partitionID=@partitionID"))
                    {
                        cmd.Parameters.AddWithValue("@ref", MessageTemplate);
                        cmd.Parameters.AddWithValue("@partitionID", Decimal.Parse(Pridavex.Scripting.Context.HermesHeader.PartitionId));
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                int ordinal = reader.GetOrdinal("SDTO");
                                // Template values only fill fields that are still empty, and a
                                // From taken from the template also has its fields replaced.
                                if (string.IsNullOrEmpty(To) && !reader.IsDBNull(ordinal))
                                    To = reader.GetString(ordinal);

                                ordinal = reader.GetOrdinal("SDSUBJ");
                                if (string.IsNullOrEmpty(Subject) && !reader.IsDBNull(ordinal))
                                    Subject = reader.GetString(ordinal);

                                ordinal = reader.GetOrdinal("SDBODY");
                                if (string.IsNullOrEmpty(Body) && !reader.IsDBNull(ordinal))
                                    Body = reader.GetString(ordinal);

                                ordinal = reader.GetOrdinal("SDFROM");
                                if (string.IsNullOrEmpty(From) && !reader.IsDBNull(ordinal))
                                    From = Pridavex.Scripting.Context.Current.ReplaceFields(reader.GetString(ordinal));

                                foundTemplate = true;
                            }
                            reader.Close();
                        }
                    }
                }
                else
                    foundTemplate = true;

                // Falls back to the reply address configured for the incident's service desk,
                // found by its name; without an incident, From stays empty here and Execute tries
                // again.
                if(string.IsNullOrEmpty(From) && incident != null)
                {
                    using(SqlCommand cmd = context.CreateCommand("SELECT hostReply FROM kasadmin.SDEmailConfigure WITH(NOLOCK) INNER JOIN kasadmin.orgServDeskDefn WITH(NOLOCK) ON orgServDeskDefn.sdEmailFK=SDEmailConfigure.ID WHERE OrgServDeskDefn.REF=@name AND OrgServDeskDefn.partitionID=@partitionID"))
                    {
                        cmd.Parameters.AddWithValue("@name", incident.ServiceDesk);
                        cmd.Parameters.AddWithValue("@partitionID", Decimal.Parse(Pridavex.Scripting.Context.HermesHeader.PartitionId));
                        From = cmd.ExecuteScalar() as string;
                    }
                }

                // Thrown after the From lookup, so a named template that does not exist fails
                // validation.
                if (!foundTemplate)
                    throw new ArgumentException(Util.GetMessage("MessageMissing", MessageTemplate), "MessageTemplate");
            }

            // The results are discarded; these calls only add validation messages for entries that
            // cannot be resolved, and Execute resolves the lists again.
            CheckEmails(context, To, "To");
            CheckEmails(context, Cc, "Cc");

            // Example: a body containing [$Changes$] on an incident whose Changes text is empty
            // sets hasBlankHtml, unless IncludePrivateNotes is true.
            if (!string.IsNullOrEmpty(Body) && incident != null && !IncludePrivateNotes)
            {
                if ((Body.IndexOf("[$ChangesAsHtml$]", StringComparison.InvariantCultureIgnoreCase) >= 0 && string.IsNullOrEmpty(incident.ChangesAsHtml))
                    || (Body.IndexOf("[$Changes$]", StringComparison.InvariantCultureIgnoreCase) >= 0 && string.IsNullOrEmpty(incident.Changes)))
                    this.hasBlankHtml = true;
            }

            base.Validate();
        }

		/// <summary>
		/// Called by the framework to execute the action.
		/// </summary>
        public override void Execute()
        {
            Pridavex.Scripting.Context context = Pridavex.Scripting.Context.Current;
            Incident incident = context.Instance as Incident;

            // A database function supplies a default sender when Validate left From empty.
            if (string.IsNullOrEmpty(From))
            {
                using (SqlCommand cmd = this.Context.CreateCommand("SELECT dbo.fnGetVsaEmailAddress(@partitionID)", CommandType.Text))
                {
                    cmd.Parameters.AddWithValue("@partitionID", Pridavex.Scripting.Context.HermesHeader.PartitionId);
                    this.From = cmd.ExecuteScalar() as string;
                }
            }

            // The sender keeps its address but takes the service desk's display name, or
            // "Support_Desk" when that name is empty.
            if (!string.IsNullOrEmpty(From))
            {
                EmailAddress ea = Common.ParseAddress(From);
                string displayName = "Support_Desk"; //Setup the default
                if (!string.IsNullOrEmpty(incident.ServiceDeskRow.emailDisplayName))
                    displayName = incident.ServiceDeskRow.emailDisplayName;
                ea.Name = displayName;
                this.From = ea.ToString();
            }
            else
            {
                // Without a sender, the action logs a warning and sends nothing.
                context.Warning("Skipping email without 'From'");
                return;
            }

            // if we determined we should not include any content in this email during validation, skip it.
            if (this.hasBlankHtml) {

                decimal partitionId = Decimal.Parse(Pridavex.Scripting.Context.HermesHeader.PartitionId);
                CommonFunctions.LogDebug(partitionId, "Skipping sending email because the body is empty.");
                return;
            }


            // Address lists are resolved just before sending; entries that cannot be resolved add
            // validation messages, and a list where nothing resolved keeps its text.
            To = CheckEmails(context, To, "To");
            Cc = CheckEmails(context, Cc, "Cc");
            Bcc = CheckEmails(context, Bcc, "Bcc");

            // The delay comes from the first row, ordered by adminGroupID, that matches the
            // current role or user in the partition. With no row, or a NULL value, the email is
            // scheduled 5 minutes from now. The value is cast to int, so the column must hold an
            // int.
            using (SqlCommand cmd = context.CreateCommand(@"SELECT emailSendDelay FROM [kasadmin].[SDIncidentAdmin] WITH(NOLOCK) WHERE (adminGroupID=@roleID OR partnerUserFK=@userID) AND partitionID=@partitionID ORDER BY adminGroupID", CommandType.Text))
            {
                cmd.Parameters.AddWithValue("@roleID", Pridavex.Scripting.Context.HermesHeader.RoleID);
                cmd.Parameters.AddWithValue("@userID", Pridavex.Scripting.Context.HermesHeader.AdminID);
                cmd.Parameters.AddWithValue("@partitionID", Decimal.Parse(Pridavex.Scripting.Context.HermesHeader.PartitionId));
                object intervalObj = cmd.ExecuteScalar();
                if (intervalObj != null && intervalObj != DBNull.Value)
                    SetSendTime(DateTime.Now.AddMinutes((int)intervalObj));
                else
                    SetSendTime(DateTime.Now.AddMinutes(5));
            }

            // Tags the message with the ticket ID under a unique header name.
            SetUniqueTag("X-TicketID", incident.TicketId);

            base.Execute();

            // The message ID is stored on the incident only when the base send set one.
            if (MessageID != null)
                incident.AddEmailReference(MessageID);
        }

		#endregion //Action members

        protected override bool IsBodyHtml
        {
            get
            {
                // Any non-null template name, even an empty one, marks the body as HTML.
                return (this.MessageTemplate != null);
            }
        }
    }

    /// <summary>
    /// Exception type raised by the Fail action, carrying its configured message.
    /// </summary>
    public class ExplicitFailException : System.Exception
    {
        public ExplicitFailException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Explicitly causes a failure to occur.
    /// </summary>
    public class Fail : Action
    {
        /// <summary>
        /// Text of the exception thrown by Execute; it may be null.
        /// </summary>
        public String Message;

        /// <summary>
        /// Called by the framework to execute the action.
        /// </summary>
        public override void Execute()
        {
            throw new ExplicitFailException(Message);
        }
    }

    public class ExecuteScript : Pridavex.Scripting.Actions.ExecuteScript
    {
    }

    /// <summary>
    /// Marks an incident as deleted because it is the same as another.
    /// </summary>
    public class LinkTicket : Action
    {
        public String TicketID;

        /// <summary>
        /// Called by the framework to validate the action when it is added to a workflow flowchart.
        /// </summary>
        public override void Validate()
        {
            // TicketID is required; Execute passes it to Incident.LinkToTicket for the current
            // incident.
            CheckNonNull("TicketID", TicketID);
        }

        /// <summary>
        /// Called by the framework to execute the action.
        /// </summary>
        public override void Execute()
        {
            Incident incident = (Incident)Pridavex.Scripting.Context.Current.Instance;
            incident.LinkToTicket(TicketID);
        }
    }

    public class PauseStageGoal : Action
    {
        public override void Validate()
        {
            base.Validate();
        }

        public override void Execute()
        {
            Incident incident = (Incident)Pridavex.Scripting.Context.Current.Instance;
            // Stores the remaining stage goal time on the incident so that ResumeStageGoal can
            // restart it.
            incident.SetStageGoalRemainingTime();
        }
    }

    public class ResumeStageGoal : Action
    {
        public override void Validate()
        {
            base.Validate();
        }

        public override void Execute()
        {
            Incident incident = (Incident)Pridavex.Scripting.Context.Current.Instance;
            // Resumes only when a positive remaining time was saved; that time becomes the new
            // stage goal, and the saved value is reset to zero.
            if (!incident.currentIncident.IsstageGoalTimeRemainingNull() && incident.currentIncident.stageGoalTimeRemaining > 0)
            {
                incident.SetGoalTime(incident.currentIncident.stageGoalTimeRemaining, 0);
                incident.currentIncident.stageGoalTimeRemaining = 0;
            }
        }
    }

    public class PauseTicketGoal : Action
    {
        public override void Validate()
        {
            base.Validate();
        }

        public override void Execute()
        {
            Incident incident = (Incident)Pridavex.Scripting.Context.Current.Instance;
            incident.SetTicketGoalRemainingTime();
        }
    }

    public class ResumeTicketGoal : Action
    {
        public override void Validate()
        {
            base.Validate();
        }

        public override void Execute()
        {
            Incident incident = (Incident)Pridavex.Scripting.Context.Current.Instance;
            // Same as ResumeStageGoal, but for the ticket goal, and the saved remaining time is
            // set to null rather than zero.
            if (!incident.currentIncident.IsticketGoalTimeRemainingNull() && incident.currentIncident.ticketGoalTimeRemaining > 0)
            {
                incident.SetTicketGoalTime(incident.currentIncident.ticketGoalTimeRemaining, 0);
                incident.currentIncident.SetticketGoalTimeRemainingNull();
            }
        }
    }

    /// <summary>
    /// Gets information about the current agent.
    /// </summary>
    public class GetAgentInfo : Action
    {
        public string PropertyName;
        public string VariableName;

        /// <summary>
        /// Returns a list of values that the PropertyName can have.
        /// </summary>
        public override FLOWCHART_PARAMETER_LIST_ITEMCollection GetListItems(string propertyName, ProcedureType procType)
        {
            // Lists the column names of vMachine, leaving out agentGuid, as the choices for
            // PropertyName.
            FLOWCHART_PARAMETER_LIST_ITEMCollection list = new FLOWCHART_PARAMETER_LIST_ITEMCollection();

            using (SqlCommand cmd = Context.CreateCommand("select name from sys.columns where object_id=object_id('vMachine') AND name NOT IN ('agentGuid')", CommandType.Text))
            {
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string value = reader.GetString(0);
                        list.Add(new FLOWCHART_PARAMETER_LIST_ITEM() { name = value, value = value, Value = value });
                    }
                    reader.Close();
                }
            }
            return list;
        }

        /// <summary>
        /// Called by the framework to validate the action when it is added to a workflow flowchart.
        /// </summary>

        public override void Validate()
        {
            // Validation fails with an ArgumentException unless PropertyName names a column of
            // vMachine.
            using (SqlCommand cmd = Context.CreateCommand("select object_id from sys.columns where object_id=object_id('vMachine') and name=@name", CommandType.Text))
            {
                cmd.Parameters.AddWithValue("@name", PropertyName);
                object result = cmd.ExecuteScalar();
                if ((result == null) || (result == DBNull.Value))
                {
                    throw new ArgumentException(Util.GetMessage("InvalidProperty", PropertyName), "PropertyName");
                }
            }
        }

        /// <summary>
        /// Called by the framework to execute the action.
        /// </summary>
        public override void Execute()
        {
            Incident incident = (Incident)Context.Instance;
            // The column name is bracketed with any ']' doubled, and a null name becomes empty;
            // the row is found by the incident's agent GUID.
            using (SqlCommand cmd = Context.CreateCommand(String.Format("SELECT [{0}] FROM vMachine WHERE agentGuid=@agentGuid", (PropertyName ?? string.Empty).Replace("]", "]]"))))
            {
                cmd.Parameters.AddWithValue("@agentGuid", incident.AgentGuid);
                object value = cmd.ExecuteScalar();
                // The variable is set only when a non-NULL value is found; otherwise it keeps any
                // earlier value.
                if ((value != null) && (value != DBNull.Value))
                {
                    Context.SetScriptVariable(VariableName, value.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Adds a piece of text as a note to all tickets for the same remote user.
    /// </summary>
    public class AddNoteToRelatedTickets : Action
    {
        public string NoteTemplate;
        public string NoteText;
        public bool Hidden;

        /// <summary>
        /// Called by the framework to validate the action when it is added to a workflow flowchart.
        /// </summary>
        public override void Validate()
        {
            // With a template named, the note text is loaded from the stored response template
            // with its fields replaced, overriding any NoteText, and a missing template adds a
            // validation message. Without a template, NoteText is required.
            if (!string.IsNullOrEmpty(this.NoteTemplate))
            {
                DataManager manager = new DataManager();
                manager.AddParameter("REF", SqlDbType.VarChar, ParameterDirection.Input, 50, this.NoteTemplate);
                manager.AddParameter("@partitionID", SqlDbType.Decimal, ParameterDirection.Input, 0, Pridavex.Scripting.Context.HermesHeader.PartitionId);
                using (SqlDataReader reader = manager.ExecuteDataReader("SELECT Body FROM kasadmin.SDREsponseTemplate WHERE REF=@REF AND partitionID=@partitionID", CommandType.Text))
                {
                    if (reader.Read())
                        this.NoteText = Pridavex.Scripting.Context.Current.ReplaceFields(reader.GetString(0));
                    else
                        AddValidationMessage("NoteTemplate", Util.GetMessage("NoteMissing", NoteTemplate));
                    reader.Close();
                }
                manager.CloseConnection();
            }
            else
            {
                CheckNonNull("NoteText", NoteText);
            }
        }

        /// <summary>
        /// Called by the framework to execute the action.
        /// </summary>
        public override void Execute()
        {
            Incident incident = (Incident)Pridavex.Scripting.Context.Current.Instance;
            // The note text and the Hidden flag are handed to the Incident, which adds the note to
            // the related tickets.
            incident.AddNoteToRelatedTickets(NoteText, Hidden);
        }
    }

    /// <summary>
    /// Creates a new ticket in the specified service desk.
    /// </summary>
    public class CreateTicket : Action
    {
        public String ServiceDeskName;
        public String Summary;
        public String Description;
        public String VariableName;

        /// <summary>
        /// Called by the framework to validate the action when it is added to a workflow flowchart.
        /// </summary>
        public override void Validate()
        {
            // Description and VariableName are optional.
            CheckNonNull("ServiceDeskName", ServiceDeskName);
            CheckNonNull("Summary", Summary);
        }

        /// <summary>
        /// Called by the framework to execute the action.
        /// </summary>
        public override void Execute()
        {
            Incident incident = (Incident)Pridavex.Scripting.Context.Current.Instance;
            // The new ticket is wrapped in an Incident that shares the current engine and context
            // only when a variable name is given, so that scripts can then work on it.
            dsSDIncidents.SDIncidentRow incRow = incident.CreateIncident(ServiceDeskName, Summary, Description);

            if(!String.IsNullOrEmpty(VariableName))
            {
                Incident newIncident = new Incident(incident.xactEngine, incident.context, incRow);
                Context.SetScriptVariable(VariableName, newIncident);
            }
        }
    }

    /// <summary>
    /// Helper class to contain data about a related note.
    /// </summary>
    internal class RelatedNote
    {
        /// <summary>
        /// Data holder for one note: the ticket number, the text, the author's name, its visibility
        /// and its edit time.
        /// </summary>
        public string IncidentNumber;
        public string NoteText;
        public string UserName;
        public bool Hidden;
        public DateTime EditTime;
    }
}

/*
 * Sends a message to each user in a named pool for the current incident. Validate can fill Subject
 * and Message from a stored template, and it records a missing template in missingTemplate.
 * Execute checks that flag first, so Validate must run before Execute on the same instance.
 * Execute then replaces merge fields and looks up the pool's users, falling back to the service
 * desk's own user when the pool is empty. Finally it shortens over-long text and queues one mail
 * message per recipient through sp_addMailMessage.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Mail;
using Hermes;
using System.Data.SqlClient;
using System.Data;
using ServiceDesk.Common;
using HtmlAgilityPack;

namespace Pridavex.Context.SDIncidents
{
    using Pridavex.Scripting;

    public class SendMessageToPool : Pridavex.Scripting.Actions.Action
    {
        public String Subject;
        public String Message;
        public String Pool;
        public String MessageTemplate;

        /// <summary>
        /// Set only by Validate when the named template is not found; Execute then throws instead
        /// of sending anything.
        /// </summary>
        private bool missingTemplate = false;

        public override void Validate()
        {
            // Without a template, Subject and Message must come from the fields themselves.
            if (!String.IsNullOrEmpty(this.MessageTemplate))
            {
                bool foundMessageTemplate = false;
                DataManager dm = new DataManager(CommonStrings.ApplicationName, false);

                using (SqlConnection conn = new SqlConnection(dm.ADOConnectionString))
                {
                    conn.Open();
                    SqlCommand comm = new SqlCommand("SELECT * FROM kasadmin.SDTemplate WHERE REF=@REF AND partitionID=@partitionID", conn);
                    comm.CommandType = CommandType.Text;
                    comm.Parameters.AddWithValue("@REF", this.MessageTemplate);
                    comm.Parameters.AddWithValue("@partitionID", decimal.Parse(Context.HermesHeader.PartitionId));

                    using (SqlDataReader rdr = comm.ExecuteReader())
                    {
                        if (rdr.Read())
                        {
                            int ordinal = rdr.GetOrdinal("SDSUBJ");
                            // Template values fill only empty fields, so a Subject or Message
                            // given on the action wins; a database null leaves the field empty.
                            if (String.IsNullOrEmpty(this.Subject) &&
                                !rdr.IsDBNull(ordinal))
                            {
                                this.Subject = rdr.GetString(ordinal);
                            }

                            ordinal = rdr.GetOrdinal("SDBODY");
                            if (String.IsNullOrEmpty(this.Message) &&
                                !rdr.IsDBNull(ordinal))
                            {
                                this.Message = rdr.GetString(ordinal);
                            }

                            foundMessageTemplate = true;
                        }
                        rdr.Close();
                    }
                    conn.Close();
                }
                if (!foundMessageTemplate)
                {
                    this.missingTemplate = true;
                    base.AddValidationMessage("MessageTemplate", Util.GetMessage("MessageMissing", this.MessageTemplate));
                }
            }
            // These checks run after the template lookup, so text supplied by the template counts
            // toward them.
            base.CheckNonNull("Pool", this.Pool);
            base.CheckNonNull("Subject", this.Subject);
            base.CheckNonNull("Message", this.Message);
        }

        public override void Execute()
        {
            if (this.missingTemplate)
            {
                throw new ApplicationException(Util.GetMessage("MessageMissing", this.MessageTemplate));
            }

            // partitionId is used only for logging; the queries take the header value directly.
            decimal partitionId = decimal.Parse(Context.HermesHeader.PartitionId);
            Pridavex.Scripting.Context currentContext = Context.Current;
            string fromName = "Service Desk";

            Incident inc = (Incident)Context.Current.Instance;
            // The replaced text is stored back in the fields, so the length checks below and the
            // message sent both use the merged text.
            this.Subject = currentContext.ReplaceFields(this.Subject);
            this.Message = currentContext.ReplaceFields(this.Message);
            // Find out which users are in the pool
            List<String> users = new List<string>();
            // This one DataManager serves the pool query, the fallback user lookup and every send,
            // and its connection is closed once at the end.
            DataManager data = new DataManager();

            data.AddParameter("@partitionID", SqlDbType.Decimal, ParameterDirection.Input, 0, Context.HermesHeader.PartitionId);
            data.AddParameter("@poolName", SqlDbType.NVarChar, ParameterDirection.Input, 100, this.Pool);
            string query;
            // With an incident row, the pool is looked up only within that incident's service
            // desk; without one, any pool of that name in the partition matches.
            if (inc != null && inc.currentIncident != null)
            {
                data.AddParameter("@serviceDeskID", SqlDbType.Decimal, ParameterDirection.Input, 0, inc.currentIncident.orgServDeskDefnFK);
                query = "SELECT partneruser.ref FROM partneruser INNER JOIN kasadmin.SDPoolUser ON sdpooluser.partneruserfk=partneruser.id INNER JOIN kasadmin.sdpool on sdpooluser.SDPoolFK=SDPool.ID WHERE poolRef=@poolName AND SDPool.orgServDeskDefnFK=@serviceDeskID AND SDPool.partitionID=@partitionID";
            }
            else
            {
                query = "SELECT partneruser.ref FROM partneruser INNER JOIN kasadmin.SDPoolUser ON sdpooluser.partneruserfk=partneruser.id INNER JOIN kasadmin.sdpool on sdpooluser.SDPoolFK=SDPool.ID WHERE poolRef=@poolName AND SDPool.partitionID=@partitionID";
            }
            SqlDataReader dr = data.ExecuteDataReader(query, CommandType.Text);
            // The reader is closed inside the try and disposed in finally, so it is released even
            // if reading a row throws.
            try
            {
                while (dr.Read())
                {
                    users.Add(dr["ref"].ToString());
                }
                dr.Close();
            }
            finally
            {
                if (dr != null)
                    dr.Dispose();
            }
            // Parameters are cleared after each command so the next command starts with only its
            // own parameters.
            data.ClearParameterCache();
            if (users.Count == 0)
            {
                // No one in the pool, send the message to the service desk's user instead
                dsSDIncidents.OrgServDeskDefnRow serviceDesk;
                // Without an incident row there is no service desk to fall back to, so users stays
                // empty and nothing is sent.
                if (inc != null && inc.currentIncident != null)
                    serviceDesk = inc.currentIncident.OrgServDeskDefnRow;
                else
                    serviceDesk = null;
                if (serviceDesk != null && !serviceDesk.IspartnerUserFKNull())
                {
                    // The PoolEmpty text, which names the pool, is put in front of the body sent
                    // to the fallback recipient.
                    this.Message = Util.GetMessage("PoolEmpty", this.Pool) + this.Message;
                    data.AddParameter("@userID", SqlDbType.Decimal, ParameterDirection.Input, 0, serviceDesk.partnerUserFK);
                    String adminEmail = (String)data.ExecuteScalar("SELECT REF FROM dbo.partnerUser WHERE ID=@userID", CommandType.Text);
                    data.ClearParameterCache();
                    // When the lookup returns null, no recipient is added.
                    if (adminEmail != null)
                    {
                        users.Add(adminEmail);
                    }
                }
                // The warning is logged whether or not a fallback recipient was found.
                CommonFunctions.LogWarn(partitionId, "The pool '{0}' does not contain any users, so no message will be sent", this.Pool);
            }
            if (users.Count > 0)
            {
                // Message body has 2000 char max in the database
                if (this.Message.Length > 2000)
                {
                    // A body over 2000 characters is first reduced to its HTML inner text, which
                    // drops the markup, and only then cut to 2000 characters. For example, a
                    // 2500-character body whose text is 1800 characters is sent as those 1800
                    // characters without tags. A body of 2000 characters or fewer keeps its HTML.
                    HtmlAgilityPack.HtmlDocument doc = new HtmlDocument();
                    doc.LoadHtml(this.Message);
                    this.Message = doc.DocumentNode.InnerText;
                    if (this.Message.Length > 2000)
                    {
                        this.Message = this.Message.Substring(0, 2000);
                    }
                }
                if (this.Subject.Length > 256)
                {
                    // The subject follows the same rule with a 256-character limit, matching the
                    // size of the @Subject parameter.
                    HtmlAgilityPack.HtmlDocument doc = new HtmlDocument();
                    doc.LoadHtml(this.Subject);
                    this.Subject = doc.DocumentNode.InnerText;
                    if (this.Subject.Length > 256)
                    {
                        this.Subject = this.Subject.Substring(0, 256);
                    }
                }
                // Send the message out
                foreach (String toName in users)
                {
                    // inc or its ticket row may be null here, as above.
                    CommonFunctions.LogDebug(partitionId, "Sending message template {0} to user {1} for ticket {2}", this.MessageTemplate, toName, inc != null && inc.currentIncident != null ? (object)inc.TicketId : null);
                    // Each recipient gets its own sp_addMailMessage call, using the session and
                    // transaction IDs from the Hermes header and the fixed sender name "Service
                    // Desk".
                    data.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, Context.HermesHeader.PartitionId);
                    data.AddParameter("@SessionID", SqlDbType.Decimal, ParameterDirection.Input, 26, Context.HermesHeader.AppSessionId);
                    data.AddParameter("@TranID", SqlDbType.Decimal, ParameterDirection.Input, 26, Context.HermesHeader.TranID);
                    data.AddParameter("@ToName", SqlDbType.VarChar, ParameterDirection.Input, 100, toName);
                    data.AddParameter("@FromName", SqlDbType.VarChar, ParameterDirection.Input, 100, fromName);
                    data.AddParameter("@Subject", SqlDbType.VarChar, ParameterDirection.Input, 256, this.Subject);
                    data.AddParameter("@MessageBody", SqlDbType.VarChar, ParameterDirection.Input, 2000, this.Message);
                    data.AddParameter("@Priority", SqlDbType.Int, ParameterDirection.Input, 0, 1);
                    data.AddParameter("@DoSoftNotify", SqlDbType.Bit, ParameterDirection.Input, 0, 1);
                    data.AddParameter("@MessageID", SqlDbType.Decimal, ParameterDirection.Output, 26, 0);

                    data.ExecuteNonQuery("sp_addMailMessage", CommandType.StoredProcedure);
                    // Clearing after each call lets the loop add the same parameter names again
                    // for the next user.
                    data.ClearParameterCache();
                }
            }
            data.CloseConnection();
        }
    }
}

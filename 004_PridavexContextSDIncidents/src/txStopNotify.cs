using System;
using System.Data;
using Pridavex.Core.Email;
using Pridavex.Model.Interaction;
using ServiceDesk.Common;

namespace Pridavex.Context.SDIncidents
{

    /// <summary>
    ///
    /// Process: txStopUpdate
    /// <!-- action -->
    ///    <Change name="SDIncident">
    ///       <Element name="SDIncident">
    ///          <inCol name="VMA_GROUP_NAME">N2312N234N324123SD</inCol>
    ///          <inCol name="SDSTATUSFK">3</inCol>
    ///          <inCol name="FLOWCONSTRAINEDFLAG">0</inCol>
    ///          <inCol name="REF">ASDASDASDAS</inCol>
    ///       </Element>
    ///    </Change>
    /// </body>
    /// stateId="SDIncident Updated" current="SDIncident_1" original="SDIncident_2"
    /// </Transaction>
    /// </transaction>
    ///
    /// 
    /// Output
    ///  
    /// <Response name="Change" sessionID="0f05c3fc-0b5d-4a57-8a23-66168b947187" 
    /// systemNameID="WTCS0000" requestID="0.0.0.0.0">
    ///      <Exception>
    ///          <RowId>1</RowId>
    ///          <Number>50000</Number>
    ///          <Message>Hello from sample!</Message>
    ///      </Exception>
    ///      <Exception>
    ///          <RowId>1</RowId>
    ///          <Number>50001</Number>
    ///          <Message>Goodbye from sample!</Message>
    ///      </Exception>
    /// </Response>
    /// 
    /// Processign instructions
    /// 
    /// 1.Parse the transaction.
    /// 2.Fill the dataset
    /// 3.Fetch the data row and its corresponding transaction.
    /// 4.Take column required for validation and make/additional queries 
    ///   into database always using a stored function witch receive natural key
    ///   in an update transaction we have a repern in row if a doesn exists
    ///   we log and message and exit.
    /// 5.Call hand events only if we have data and a callback handle.
    /// 6.Perform a row validation to see that the constraint are 
    /// 
    /// 
    /// SDIncidents.cs
    /// SDIncidents.xsd
    /// parser.cs
    /// PARSER.txt
    /// 
    /// </summary>
    /// 
    /// 
    public class txStopNotify : txIncidentBase
    {
        public txStopNotify()
            : base()
        { }

        public txStopNotify(decimal idEffective, decimal idPartition,
                        decimal idTransaction)
            : base(idEffective, idPartition, idTransaction)
        { }

        /// <summary>
        /// Calling this function! iterate throught rows and cells and signal modifications
        /// as an event to the context.
        /// </summary>
        /// <param name="xTable"></param>
        /// <param name="dsTarget"></param>
        /// <returns></returns>
        protected override int ParseInput(TransactionTable xTable, DataSet dsTarget)
        {
            int result;
            if (xTable.name.Equals("SDIncident"))
            {
                result = base.ParseInput(xTable, dsTarget);

                // Process incident
                KContextDetailSet cxTarget = Context;
                dsSDIncidents ds = (dsSDIncidents)cxTarget.ContextContents;
                dsSDIncidents.SDIncidentDataTable dt = ds.SDIncident;
                dsSDIncidents.SDIncidentActivityDataTable dta = ds.SDIncidentActivity;

                // One e-mail store client serves every ticket in the request.
                var emailDaemonCore = new EmailDaemonCore(DataManager.ADOConnectionString, Hermes.Util.GetPathVSARoot());
                foreach (dsSDIncidents.SDIncidentRow dr in dt.Rows)
                {
                    bool emailNotificationsCancelled = false;
                    //First let's try to cancel notification using Email store and forward.
                    var queuedEmails = emailDaemonCore.FindMessagesByTag(dr._ref);
                    if (queuedEmails != null && queuedEmails.Length > 0)
                    {
                        foreach (var emailMessage in queuedEmails)
                        {
                            // Only messages still pending are cancelled; messages already sent
                            // stay as they are.
                            if (emailMessage.SendStatus == SendStatus.Pending)
                            {
                                emailDaemonCore.CancelByID(emailMessage.ID);
                                emailNotificationsCancelled = true;
                            }
                        }
                    }
                    
                    //Save log if any notification was cancelled
                    if (emailNotificationsCancelled)
                    {
                        var drCancelMessage = NewActivityRow(dta, dr, 
                            DateTime.Now, Util.GetMessage("StoppedNotification"), true, true);
                        if (drCancelMessage != null)
                        {
                            dta.Rows.Add(drCancelMessage);
                        }

                        DataManager.AddParameter("@name", SqlDbType.NVarChar,
                        ParameterDirection.Input, 100, UserName);
                        DataManager.AddParameter("@desc", SqlDbType.NVarChar,
                            ParameterDirection.Input, 2000, Util.GetMessage("StoppedNotificationLog", dr._ref));
                        DataManager.ExecuteNonQuery(
                            "INSERT INTO adminLog(adminName, description) VALUES (@name, @desc)",
                            CommandType.Text);
                        DataManager.ClearParameterCache();

                        // The context is saved only when something was cancelled. With no
                        // cancellations, the result stays that of the base parse.
                        result = cxTarget.ContextSave();                        
                    }

                    // Bumped for every ticket, whether or not anything was cancelled.
                    TransactionIdBump(1);
                }
                // Clears incidents and activity rows so the outer flow does not save them again.
                dt.Rows.Clear();
                dta.Rows.Clear();
            }
            else
            {
                result = base.ParseInput(xTable, dsTarget);
            }
            return result;
        }

    }
}

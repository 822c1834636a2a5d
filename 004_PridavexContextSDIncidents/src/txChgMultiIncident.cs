using System;
using System.Data;
using Hermes;
using Pridavex.AppFoundation;
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;
using Pridavex.Model.Interaction;
using ServiceDesk.Common;

namespace Pridavex.Context.SDIncidents
{

    /// <summary>
    ///
    /// Process: txChgIncident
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
    public class txChgMultiIncident : txIncidentBase
    {
        private const string FAILURE = "txChgMultiIncident Custom Transaction Engine failed";

        public txChgMultiIncident()
            : base()
        { }

        public txChgMultiIncident(decimal idEffective, decimal idPartition,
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

                bool deleted;
                foreach (dsSDIncidents.SDIncidentRow dr in dt.Rows)
                {
                    deleted = false;

                    // The stage FK from before the edit; ChangeIncidentCore uses it to spot a
                    // stage change per row.
                    currentStageFK = GetForeignKey(dr, "SDStageFK", DataRowVersion.Original);

                    ChangeIncidentCore(cxTarget, ds, dt, dr, out deleted);
                    // The returned result is that of the last save inside the loop.
                    result = cxTarget.ContextSave();

                    if (deleted)
                    {
                        CancelProcedures(cxTarget, dr);
                        dr.Delete();
                        cxTarget.ContextSave();
                    }
                    
                    // Notifications need to be to handled via hermes events

                    TransactionIdBump(1);

                    // Child rows are cleared per ticket so later saves do not resubmit rows from
                    // earlier tickets.
                    ds.SDIncidentActivity.Rows.Clear();
                    ds.SDIncidentActivityHours.Rows.Clear();
                    ds.SDIncidentRead.Rows.Clear();
                    

                }

                // Parsed incidents are cleared once all are processed, so the outer flow does not
                // save them again.
                dt.Rows.Clear();
                ds.SDIncidentActivity.Rows.Clear();

            }
            else
            {
                result = base.ParseInput(xTable, dsTarget);
            }
            return result;
        }

    }
}

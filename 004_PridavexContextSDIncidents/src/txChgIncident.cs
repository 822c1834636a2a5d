using System;
using System.Data;
using Hermes;
using Pridavex.AppFoundation;
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;
using Pridavex.Model.Interaction;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Common;
using System.Text;
using ServiceDesk.Common.Models;
using System.Xml.Serialization;
using System.Xml;
using Pridavex.Core.Email;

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
    public class txChgIncident : txIncidentBase
    {

        public txChgIncident()
            : base()
        { }

        public txChgIncident(decimal idEffective, decimal idPartition,
                        decimal idTransaction)
            : base(idEffective, idPartition, idTransaction)
        { }

        /// <summary>
        /// Calling this function! iterate throught rows and cells and signal modifications
        /// as an event to the context.
        /// </summary>
        /// <param name="txCustom"></param>
        /// <param name="cxTarget"></param>
        /// <returns></returns>
        public override int Execute(KTransactionBase txCustom, KContextDetailSet cxTarget)
        {
            // The assert passes whenever the transaction is not custom or not a change, so it only
            // logs.
            SysLog.Assert(ServiceDeskLogs.SdCm, !txCustom.IsTxCustom || !txCustom.IsTxChange, "Expecting a custom 'change' transaction!");

            if (!ConnType.Equals(KContext.ConnectionTypes.HDM))
                throw new ArgumentException("Only ConnectionTypes.HDM supported!", ConnType.ToString());

            if (DataManager == null || ConnAsHdm == null)
                throw new ArgumentException("Missing Hermes DataManager and/or Connection!");

            TransactionTable incidents = (TransactionTable)txCustom.InputElementNodes[0];
            TransactionColumn incidentReferenceColumn = (TransactionColumn)incidents.FindItem("REF");

            // protect object model usage versus schema-led defaults
            VerifySingleNode(incidents, "AssigneeType", "NONE");
            VerifySingleNode(incidents, "SubmitterType", "UNKNOWN");
            VerifySingleNode(incidents, "SystemGenFlag", "N");

            int result = base.Execute(txCustom, cxTarget);

            DataManager serviceDeskDataManager = DataManager;

            dsSDIncidents ds = (dsSDIncidents)cxTarget.ContextContents;
            DataTable dt = ds.SDIncident;

            CommonFunctions.LogDebug(PartitionId, "txChgIncident.Execute(txCustom, cxTarget) Rows: {0}", dt.Rows.Count);


            // Process incident systems 
            bool deleted = false;
            if (dt.Rows.Count > 0)
            {
                // Only the first parsed row is changed; any further rows are saved as parsed.
                dsSDIncidents.SDIncidentRow dr = (dsSDIncidents.SDIncidentRow)dt.Rows[0];


                ChangeIncidentCore(cxTarget, ds, dt, dr, out deleted);
            }

            // Changes are saved before the delete handling, so the deletion below works on a
            // persisted row.
            cxTarget.ContextSave();


            // Notifications need to be to handled via hermes events
            if (deleted)
            {
                dsSDIncidents.SDIncidentRow dr = (dsSDIncidents.SDIncidentRow)dt.Rows[0];

                // Holds the one ticket ref; its XML is sent both to the folder-cleanup event and
                // to the time-tracking message.
                IncidentDeleteCmnd deleteIncidentRegisterCmnd =
                    new IncidentDeleteCmnd()
                    {
                        Incidents = new[] { dr._ref },
                        Notes = null,
                        sessionId = HermesHeader.AppSessionId,
                        userId = HermesHeader.UserName,
                        partitionId = PartitionId,
                        XmlCommand = ""
                    };

                StringBuilder stResult = new StringBuilder();

                XmlSerializer xsResult = SerializationExtensions.GetXmlSerializer(typeof(IncidentDeleteCmnd));
                XmlWriterSettings xwResult = new XmlWriterSettings();
                // The declaration is omitted so the serialized command can be embedded as a
                // fragment in event and message payloads.
                xwResult.OmitXmlDeclaration = true;
                XmlWriter xwResultContents = XmlWriter.Create(stResult, xwResult);
                xsResult.Serialize(xwResultContents, deleteIncidentRegisterCmnd);
                xwResultContents.Close();

                CommonDataProvider.AddHermesEvent("Delete Service Desk Ticket Directories",
                                   "ServiceDeskApi.Pridavex.ServiceDesk.Core.HandleIncidentDeleteFolder", stResult.ToString(), 0, 1);

                #region {Time Tracking - Delete BEGIN}
                Endpoint aEp = new Endpoint
                {
                    hermes = new Hermes.hermes
                    {
                        HermesHeader = HermesHeader,
                        MTTransaction = new Hermes.mTTransaction { Request = new request() }
                    }
                };

                aEp.SendMessage(
                    stResult.ToString(),
                    "MaintServDesk",
                    "Pridavex.ServiceDesk.Core",
                    "DeleteTimeTrackingEntries");
                #endregion {Time Tracking - Delete END}

                // Scheduled procedures for the ticket are cancelled before the row is deleted and
                // saved.
                CancelProcedures(cxTarget, dr);
                dr.Delete();
                cxTarget.ContextSave();

                Response.RecordCurrent.action = TransactionModel.Remove;
            }

            return result;
        }

        /// <summary>
        /// Left empty so deleting a row in this handler does no extra row-level work.
        /// </summary>
        protected override void OnRowDeleting(DataRow row)
        {
        }

    }
}

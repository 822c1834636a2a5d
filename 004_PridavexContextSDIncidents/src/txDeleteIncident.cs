using System;
using System.Collections.Generic;
using System.Data;
using Hermes;
using Pridavex.AppFoundation;
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;
using Pridavex.Model.Interaction;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Common;
using ServiceDesk.Common.Models;
using System.Xml.Serialization;



namespace Pridavex.Context.SDIncidents
{
    /// <summary>
    /// 
    ///    <Delete name="SDIncident">
    ///          <Element name="SDIncident">
    ///             <inCol name="REF">ASDASDASDAS</inCol>
    ///          </Element>
    ///       </Delete>
    /// </body>
    /// </Transaction>
    /// </transaction>
    /// 
    ///  Output
    ///  
    /// <Response name="Delete" sessionID="0f05c3fc-0b5d-4a57-8a23-66168b947187" 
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
    public class txDeleteIncident : txIncidentBase
    {
        private List<string> deletedTickets;

        public txDeleteIncident()
            : base()
        { }

        public txDeleteIncident(decimal idEffective, decimal idPartition,
                        decimal idTransaction)
            : base(idEffective, idPartition, idTransaction)
        { }

        /// <summary>
        /// Records the REF of each row about to be deleted; these refs are logged after the base
        /// run. Assumes REF is a non-null string.
        /// </summary>
        protected override void OnRowDeleting(DataRow row)
        {
            if (deletedTickets == null) deletedTickets = new List<string>();
            deletedTickets.Add((string)row["REF"]);
        }

        public override int Execute(KTransactionBase txSource, KContextDetailSet cxTarget)
        {
            int result = base.Execute(txSource, cxTarget);

            // Writes one adminLog row per deleted ticket, under the current user's name.
            // Parameters are cleared after each row.
            if (deletedTickets != null)
            {
                foreach (string d in deletedTickets)
                {
                    DataManager.AddParameter("@name", SqlDbType.NVarChar,
                        ParameterDirection.Input, 100, UserName);
                    DataManager.AddParameter("@desc", SqlDbType.NVarChar,
                        ParameterDirection.Input, 2000, Util.GetMessage("DeletedTicket", d));
                    DataManager.ExecuteNonQuery(
                        "INSERT INTO adminLog(adminName, description) VALUES (@name, @desc)",
                        CommandType.Text);
                    DataManager.ClearParameterCache();
                }
            }

            // Notifications need to be to handled via hermes events

            Context.ContextSave();
            return result;
        }
    }
}

using System;
using Hermes;
using System.Data;
using Pridavex.Model;
using Pridavex.Model.Interaction;
using Pridavex.Core.Email;
using Pridavex.KID;
using ServiceDesk.Common;
using System.Reflection;
using System.Linq;
using Pridavex.AppFoundation.Presentation;
using ServiceDesk.Common.Models;
using Pridavex.AppFoundation.Common;


namespace Pridavex.Context.SDIncidents
{
    /// <summary>
    /// 
    ///    <Add name="SDIncident">
    ///          <inCol name="FName" value="..."/>
    ///          <inCol name="LName" value="..."/>
    ///          <inCol name="Added" value="Ala Nu Stiu Cum Se Scirie"/>
    ///    </Add>
    /// 
    /// 
    /// Output
    ///  
    /// <Response name="Add" sessionID="0f05c3fc-0b5d-4a57-8a23-66168b947187" 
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
    /// Processing instructions
    /// 
    /// 1.Parse the transaction.
    /// 2.Create an object for each operation and validate integrity 
    ///  of each object (foreign key fields, mandatory fields). 
    ///  Check for user input errors.
    /// 3.Add to the dsTarget each transaction’s inner text filling 
    /// only columns mentioned in the transaction and not the others.
    /// 4.For objects where there are missing columns and dependencies 
    /// are perform a second validation pass.
    /// 5. Validate constraint between dataset with PridavexContextData library
    /// 6.If everything is well save the context
    /// 7.Signal that notifications needs to be send 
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
    public class txAddIncident : txIncidentBase, IDelayedUpdate
    {
        public CustomFieldsHandler cfHandlerPtr;
        public txAddIncident() : base() { }

        public txAddIncident(decimal idEffective, decimal idPartition,
                        decimal idTransaction) : base(idEffective, idPartition, idTransaction) { }

        public txAddIncident(decimal idEffective, decimal idPartition, decimal idTransaction,
            KContextDetailSet cxTarget) : base(idEffective, idPartition, idTransaction, cxTarget) { }

        /// <summary>
        /// Runs the base parse first, then customizes only the last row of SDIncident; any earlier
        /// rows are saved as parsed. Returns the base result unchanged.
        /// </summary>
        public override int  Execute(KTransactionBase txCustom, KContextDetailSet cxTarget)
        {
             decimal idIncidentCreated = new decimal(-1);
             bool bDeleted = false;

             // The assert condition passes whenever the transaction is not custom or not an
             // insert, so it only logs and never stops execution.
             SysLog.Assert(ServiceDeskLogs.SdCm, !txCustom.IsTxCustom || !txCustom.IsTxInsert, "Expecting a custom 'add' transaction!");

             if (!ConnType.Equals(KContext.ConnectionTypes.HDM))
                 throw new ArgumentException("Only ConnectionTypes.HDM supported!", ConnType.ToString());

             if (DataManager == null || ConnAsHdm == null)
                 throw new ArgumentException("Missing Hermes DataManager and/or Connection!");

             // Assumes the first input element node is the SDIncident table; a REF column may be
             // absent, in which case FindItem's result is passed on to GetSequence as is.
             TransactionTable incidents = (TransactionTable)txCustom.InputElementNodes[0];
             TransactionColumn incidentReferenceColumn = (TransactionColumn)incidents.FindItem("REF");

             // protect object model usage versus schema-led defaults
             VerifySingleNode(incidents, "AssigneeType", "UNKNOWN");
             VerifySingleNode(incidents, "SubmitterType", "UNKNOWN");
             VerifySingleNode(incidents, "SystemGenFlag", "N");

             // The base parse fills cxTarget with the incoming row; everything below works on that
             // parsed data.
             int result = base.Execute(txCustom, cxTarget);

             DataManager serviceDeskDataManager = DataManager;

             dsSDIncidents ds = (dsSDIncidents)cxTarget.ContextContents;
             DataTable dt = ds.SDIncident;

             CommonFunctions.LogDebug(PartitionId, "txAddIncident.Execute(txCustom, cxTarget) Rows {0}", dt.Rows.Count);

             int iRow = 0;
             string ticketNumber = "";
             if (dt.Rows.Count > 0)
             {
                 DateTime dtNow = DateTime.Now;

                 // The last parsed row is taken as the new ticket. With zero rows nothing is
                 // customized, yet the context is still saved with an empty ticket number.
                 dsSDIncidents.SDIncidentRow dr = (dsSDIncidents.SDIncidentRow)dt.Rows[dt.Rows.Count - 1];
                 if (SysLog.IsDebugEnabled(ServiceDeskLogs.SdCm, PartitionId))
                 {
                     CommonFunctions.LogDebug(PartitionId, " Customizing Incident: {0}", KContextDataHelper.DumpDataRow(dr));
                 }

                 dsSDIncidents.OrgServDeskDefnRow defnRow  =
                     GetServDeskDefnRow(cxTarget.ContextContent("OrgServDeskDefn"), dr["OrgServDeskDefnFK"], PartitionId);
                 
                 iRow++;
                 // BeginEdit holds the many column changes below as one edit; EndEdit in finally
                 // commits them even if customization throws.
                 dr.BeginEdit();
                 try
                 {
                     InitializeIncident(dr);

                     // Client-supplied creation and edit times are kept; only missing ones get the
                     // shared timestamp dtNow.
                     if (dr.IscreationDateTimeNull())
                         dr.creationDateTime = dtNow;

                     if (dr.IsincidentEditDateTimeNull())
                         dr.incidentEditDateTime = dtNow;

                     //get extra columns for submitter
                     var submitterPFK = CurrentUserID;
                     var submitterName = UserName;
                     // The submitter name is filled only when the client sent none and a current
                     // user exists (CurrentUserID not 0).
                     if (dr.IssubmitterNameNull() && submitterPFK != 0)
                     {
                         dr.submitterName = submitterName;
                     }

                     // The ticket reference is always generated here, overwriting any REF sent by
                     // the client, and is kept for contextSave.
                     dr._ref = GetSequence(defnRow, incidentReferenceColumn);
                     ticketNumber = dr._ref;


                     CompleteExecute((cxSDIncidents)cxTarget, ds, dr, ref bDeleted);
                 }
                 finally
                 {
                     if (SysLog.IsDebugEnabled(ServiceDeskLogs.SdCm, PartitionId))
                     {
                         CommonFunctions.LogDebug(PartitionId, " Update Incident: {0}", KContextDataHelper.DumpDataRow(dr));
                     }

                     // The id is read before saving so the id-change check after the save can
                     // compare old and new values.
                     idIncidentCreated = dr.id;
                     dr.EndEdit();
                 }
             }
                
                
             // Save changes
             contextSave(cxTarget, PartitionId, ticketNumber);
                
             // A stage change can flag the ticket as deleted; it is still saved first, then the last
             // row is deleted, saved again and reported as removed.
             if (bDeleted)
             {
                 // Notify only
                 dsSDIncidents.SDIncidentRow dr = (dsSDIncidents.SDIncidentRow)dt.Rows[dt.Rows.Count - 1];
                 dr.Delete();
                    
                 cxTarget.ContextSave();
                 
                 Response.RecordCurrent.action = TransactionModel.Remove;
             }
             else
             {
                 // build rule to update Ids if needed (in case of update with rename/transaction with two incidents).
                 decimal idIncidentAfterCompletion = default(decimal);
                 // If saving replaced the row id, custom field rows already keyed on the old id
                 // are moved to the new one.
                 if (cxTarget.DidTableIdChange(
                     "SDIncident", idIncidentCreated, ref idIncidentAfterCompletion))
                 {
                     cfHandlerPtr.UpdateEntityIds(idIncidentCreated, idIncidentAfterCompletion);
                 }
             }
             return result;
        }

        #region EXECUTE COMMON

        /// <summary>
        /// Applies policy, due date, stage, closure, defaults, notes, custom fields and read flags,
        /// in that order. Stops right after the stage step when the stage change marks the ticket
        /// deleted.
        /// </summary>
        public void CompleteExecute(cxSDIncidents cxTarget, dsSDIncidents ds, dsSDIncidents.SDIncidentRow drIncident,
            ref bool bDeleted)
        {
            decimal currentPartnerUserFk = CurrentUserID;
            dsSDIncidents.OrgServDeskDefnRow defnRow = drIncident.OrgServDeskDefnRow;

            // SET POLICY
            decimal matchingPolicy = AssignMatchingPolicy(drIncident, defnRow);

            // NILL_FKEY means no policy matched; the existing policyRuleFK is then left alone.
            if (!matchingPolicy.Equals(PridavexID.NILL_FKEY))
            {
                drIncident.policyRuleFK = matchingPolicy;
            }

            // SET DUE DATE
            if (!defnRow.IsgoalTimeNull() && !defnRow.IsgoalTimeUnitNull())
                SetTicketGoalTime(drIncident, defnRow.goalTime, (TimeInterval) defnRow.goalTimeUnit, true);

            // Stage 
            dsSDIncidents.SDStageRow stgSelRow = GetCurrentStage(drIncident);
            // With no current stage, the ticket falls back to the beginning stage of its service
            // desk definition.
            if (stgSelRow == null)
            {
                /* Incident Should always contain a stage */

                string stage = drIncident["SDSTAGEFK"].ToString();
                stgSelRow = GetBeginingStageRow(cxTarget.ContextContent("SDStage"), PartitionId,
                                              drIncident.orgServDeskDefnFK);
            }
            bool stageUnreachable = false;
            if (stgSelRow != null)
            {
                // ProcessStageChange may set bDeleted, or set stageUnreachable to skip goal and
                // escalation scheduling.
                ProcessStageChange(ds, cxTarget, drIncident, null, stgSelRow, ref bDeleted, ref stageUnreachable);
            }

            if (bDeleted)
            {
                return;
            }

            // determine the stage we're assigned
            stgSelRow = GetCurrentStage(drIncident);


            // Status
            string sdStatusAct = "";
            // Status refs are compared lowercase, so a ref ending in ".closed" or "||closed" in
            // any case closes the ticket.
            if (drIncident.SDStatusRow != null) sdStatusAct = drIncident.SDStatusRow._ref.ToLower();


            // set the goal as caught up and close ticket if needed 
            if (!string.IsNullOrEmpty(sdStatusAct))
            {
                // Closing keeps an existing closedDateTime, clears the goal-exceeded flag, and
                // prevents goal scheduling below.
                if (sdStatusAct.EndsWith("||closed") || sdStatusAct.EndsWith(".closed"))
                {
                    if (drIncident.IsclosedDateTimeNull())
                        drIncident.closedDateTime = DateTime.Now;

                    drIncident.incidentClosedFlag = "Y";
                    drIncident.goalExceedFlag = "N";
                    stageUnreachable = true;
                }
            }

            // Force a closure state from client if possible
            if (!drIncident.IsincidentClosedFlagNull() && drIncident.incidentClosedFlag.Equals("Y"))
                stageUnreachable = true;

            // Closed tickets skip escalation and goal scheduling.
            if (!stageUnreachable)
            {
                // schedule goal procedure based on incident's stage
                if (stgSelRow != null)
                {
                    ScheduleEscalationAndGoal(cxTarget, drIncident, stgSelRow);
                }

                // going from one stage to another as a result of direct user action - handle close first
                if (stgSelRow != null && (!string.IsNullOrEmpty(stgSelRow.stageTranType)) && stgSelRow.stageTranType.Equals("End"))
                {
                    // process incident closing
                    if (drIncident.IsclosedDateTimeNull())
                        drIncident.closedDateTime = DateTime.Now;

                    drIncident.incidentClosedFlag = "Y";
                    drIncident.goalExceedFlag = "N";
                }
                else if (!defnRow.IsdefaultGoalKprocFKNull() && ticketGoalTimeReset && (!drIncident.IsexpectedDueDateNull()))
                {
                    // Schedules the default goal-missed procedure at the expected due date. This
                    // needs a reset goal time and a due date.
                    ScheduleProcedure(cxTarget, drIncident, defnRow.defaultGoalKprocFK, drIncident.expectedDueDate,
                                      typeof(TicketGoalMissed));
                    drIncident.goalProcAssignedFlag = "Y";
                }
            }

            SetDefaults(drIncident, defnRow);

            // add activity rows
            if (currentPartnerUserFk != 0)
            {
                // Mark the mining the operator to save that operation
                if (drIncident["PARTNERUSERFK"].Equals(System.DBNull.Value))
                    drIncident.partnerUserFK = currentPartnerUserFk;

                // The editor is always the current user when one is known. The owning partner user
                // is set only if the row has none.
                drIncident.editingpartnerUserFK = currentPartnerUserFk;
            }

            AddNotes(defnRow, drIncident, ds, DateTime.Now, true);

            //process userdefined fields
             this.cfHandlerPtr = new CustomFieldsHandler(drIncident);
             // The handler is kept in a field so Execute can remap custom-field ids after the
             // save.
             this.cfHandlerPtr.SerializeIncidentCustomFields(drIncident, true);

            UpdateReadFlags(ds.SDIncidentRead, drIncident, false);
        }

        #endregion
    }
}

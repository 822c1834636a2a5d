/*
 * Completes a delayed ticket update in a system context. It reads a DelayedUpdate request and
 * builds an incident context from the effective and transaction IDs in the message header. It then
 * creates the named transaction engine by reflection, and the engine finishes its work on the one
 * located incident row through IDelayedUpdate.CompleteExecute. The context is saved afterwards,
 * and saved again if the engine asked for the row to be deleted.
 */
using System;
using Pridavex.Application;
using Pridavex.Context.SDIncidents;
using ServiceDesk.Common;

namespace Pridavex.Context.SDIncidents
{
    /// <summary>
    /// Called to the System context when a delayed update notification is received. Called for one ticket at a time
    /// </summary>
    public class DelayedUpdatePlugin : GenericPluginBase
    {
        protected override object DeserializeRequest()
        {
            CommonFunctions.LogDebug(PartitionID, "Deserializing delayed update request");
            return Deserialize<DelayedUpdate>();
        }

        public override bool Process()
        {
            // Triggered via a system context, with KID having effective and tran ID information, we need to 
            // reset                             
            string callerContext = null;
            try
            {
                var delayedUpdate = (DelayedUpdate)Request;

                // The shared header and data manager are set before the context and engine are
                // built, so KContextUtility holds this message's values when they are constructed.
                KContextUtility.HermesHeader = hermes.HermesHeader;
                var tranID = hermes.HermesHeader.TranID;
                var effectiveID = hermes.HermesHeader.EffectiveID;
                KContextUtility.DataManager = ADODataManager;
            
                var contextToExecute = new cxSDIncidents(effectiveID, PartitionID, tranID);
                contextToExecute.DataManager = ADODataManager;
                CommonFunctions.LogDebug(PartitionID, "Create instance of transaction engine for {0}", delayedUpdate.ClassName);
                // Type.GetType resolves a name without assembly qualification only for types in
                // the calling assembly or the core library; a null result becomes a descriptive
                // error.
                Type transactionType = Type.GetType(delayedUpdate.ClassName);
                if (transactionType == null)
                    throw new ApplicationException(string.Format("Failed to find a transaction engine for type {0}", delayedUpdate.ClassName));
                if (!transactionType.IsSubclassOf(typeof (KTransactionEngine)))
                    throw new ApplicationException(string.Format("The type {0} is not derived from {1}", delayedUpdate.ClassName, typeof(KTransactionEngine).Name));
                // The constructor must take effective ID, partition ID and transaction ID as
                // decimals, then the context, matching the order of the Invoke arguments below.
                var constructor = transactionType.GetConstructor(new[] { typeof(decimal), typeof(decimal), typeof(decimal), typeof(KContextDetailSet)});
                if (constructor == null)
                    throw new ApplicationException(string.Format("Failed to find a constructor for transaction engine in type {0}", delayedUpdate.ClassName));

                var transactionEngine = (KTransactionEngine) constructor.Invoke(new object[] {effectiveID, PartitionID, tranID, contextToExecute});
                transactionEngine.ConnAsHdm = ADODataManager.ADOConnection;

                // Locate the row
                var incidentRow = (dsSDIncidents.SDIncidentRow)transactionEngine.LocateFirst(contextToExecute.ContextContents.SDIncident, "ID", delayedUpdate.IncidentID, PartitionID);
                CommonFunctions.LogDebug(PartitionID, "Calling ExecuteComplete for {0} for incident {1}", delayedUpdate.ClassName, incidentRow._ref);
                // Attaches the service desk definition row, found through the incident's foreign
                // key, before CompleteExecute runs.
                incidentRow.OrgServDeskDefnRow = (dsSDIncidents.OrgServDeskDefnRow)transactionEngine.LocateFirst(contextToExecute.ContextContents.OrgServDeskDefn, "ID", incidentRow.orgServDeskDefnFK, PartitionID);
                // An engine that does not implement IDelayedUpdate makes this cast throw, which
                // the catch below reports.
                var updatetran = (IDelayedUpdate) transactionEngine;
                var delete = false;
                updatetran.CompleteExecute(contextToExecute, contextToExecute.ContextContents, incidentRow, ref delete);

                CommonFunctions.LogDebug(PartitionID, "Completed delayed execution for ticket");

                // All done, now save & leave
                contextToExecute.ContextSave();
                // The first save keeps the engine's changes; the row is deleted afterwards only if
                // the engine set delete, which needs a second save.
                if (delete)
                {
                    incidentRow.Delete();
                    contextToExecute.ContextSave();
                }


                // All done
                return true;

            }
            catch (Exception ex)
            {
                // Any failure, from type lookup to saving, is recorded as a system error and
                // returns false instead of propagating.
                AddSystemError(String.Format(" {0} : Exception processing delayed update for incident {1} for partition {2}", ex, callerContext, PartitionID), GetType().FullName);
                return false;
            }
        }
    }
}

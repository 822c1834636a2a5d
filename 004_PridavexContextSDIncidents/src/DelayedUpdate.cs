using System;
using System.Reflection;

using Pridavex.Application;
using Pridavex.ScriptEngine;
using Pridavex.AppFoundation.Common;
using ServiceDesk.Common;

namespace Pridavex.Context.SDIncidents
{
    /// <summary>
    /// Runs the CompleteExecute step of a transaction engine on one ticket outside the caller's
    /// transaction, then saves the context.
    /// </summary>
    internal class DelayedUpdatePlugin : GenericPluginBase
    {
        protected override object DeserializeRequest()
        {
            return Deserialize<DelayedUpdate>();
        }

        public override bool Process()
        {
            // Never assigned, so the error text always shows an empty incident marker. The id is
            // available in the request.
            string testMarker = null;

   
            try
            {
                DelayedUpdate request = (DelayedUpdate)Request;

                //Setup the hermes context that was sent as part of the custom SOAP header.
                KContextUtility.HermesHeader = hermes.HermesHeader;

                //Get the effective ID, tran id, and any with network stuff out of middle tier
                decimal tranId = hermes.HermesHeader.TranID;
                decimal userId = hermes.HermesHeader.EffectiveID;

                KContextUtility.DataManager = ADODataManager;

                //We need the SD rules to run outside of the transactional context, so outside of the MID Tier that creates
                //A Transaction Id, and rolls back or comits the db if the web process fails.
                cxSDIncidents ctx = new cxSDIncidents(userId, PartitionID, tranId);
                // The context and the engine share this plugin's ADO data manager and connection,
                // so they use the same connection when saving.
                ctx.DataManager = ADODataManager;

                //Now lets find the transaction engine that will run the rules on this work flow.
                Type t = Type.GetType(request.ClassName);

                //We need to make sure that the class we are passed actually exists.
                if (t == null)
                    throw new ApplicationException(
                                string.Format("Failed to find a transaction engine for type {0}", request.ClassName));

                // The type must derive from KTransactionEngine, expose a (decimal, decimal,
                // decimal, KContextDetailSet) constructor and also implement IDelayedUpdate, or
                // the cast below throws.
                if (!t.IsSubclassOf(typeof(KTransactionEngine)))
                    throw new ApplicationException(
                                string.Format("The type {0} is not derived from {1}", request.ClassName,
                                              typeof(KTransactionEngine).Name));

                ConstructorInfo ci =
                    t.GetConstructor(new Type[] { typeof(decimal), typeof(decimal), typeof(decimal), typeof(KContextDetailSet) });

                if (ci == null)
                    throw new ApplicationException(
                                string.Format("Failed to find a constructor for transaction engine in type {0}",
                                              request.ClassName));
               
                // Execute the transaction engine 
                KTransactionEngine te = (KTransactionEngine)ci.Invoke(new object[] { userId, PartitionID, tranId, ctx });
                // The engine is given the plugin's connection so its lookups run through the same
                // data manager.
                te.ConnAsHdm = ADODataManager.ADOConnection;

                //Get the existing record
                dsSDIncidents.SDIncidentRow sdrow = (dsSDIncidents.SDIncidentRow)te.LocateFirst(
                    ctx.ContextContents.SDIncident,"ID",request.IncidentID,PartitionID);

                // If no ticket matches the id, sdrow is null and this throws, which is reported
                // through the catch as a failure.
                CommonFunctions.LogDebug(PartitionID,"Calling ExecuteComplete for {0} for incident {1}", request.ClassName, sdrow._ref);

                //Locate the org so we can be sure to send it with the rule engine.                                
                sdrow.OrgServDeskDefnRow = (dsSDIncidents.OrgServDeskDefnRow)
                                           te.LocateFirst(ctx.ContextContents.OrgServDeskDefn, "ID",
                                                          sdrow.orgServDeskDefnFK, PartitionID);

                // CompleteExecute reports through the flag whether the incident should be deleted;
                // the delete is saved after the engine's changes.
                bool bDelete = false;
                ((IDelayedUpdate)te).CompleteExecute(ctx, ctx.ContextContents, sdrow, ref bDelete);
                ctx.ContextSave();
                if (bDelete)
                {
                    sdrow.Delete();
                    ctx.ContextSave();
                }
                return true;
            }
            catch (Exception ex)
            { 
                // Every failure, including a type or constructor lookup failure, is recorded as a
                // system error and reported by returning false rather than rethrown.
                AddSystemError(
                    string.Format("Exception {0} processing delayed update for incident {1} for partition {2}", ex, testMarker,PartitionID), GetType().FullName);
               
                return false;
            }
        }
    }
}

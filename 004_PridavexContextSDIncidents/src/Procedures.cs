/*
 * Runs scheduled incident procedures. The base constructor loads one incident row and its service
 * desk definition through a single DataManager, wraps the row in an Incident, and cancels other
 * pending runs of the same procedure type. Derived procedures then change the row in their own
 * constructors, after the base has loaded it. The script engine reads and writes the incident
 * through Initialize and the IScriptProperty methods. Dispose pushes the changes through the
 * transaction engine, saves them, deletes the incident when the engine asks for that, and closes
 * the connection, so it must be called once the work is done.
 */
using System;
using System.Data;
using System.Reflection;
using Hermes;
using Pridavex.Model;
using Pridavex.Scripting;
using ServiceDesk.Common;

namespace Pridavex.Context.SDIncidents
{
    /// <summary>
    /// Base class for all scheduled procedure code.
    /// </summary>
    public class ScheduledProcedure : IDisposable, IScriptContextInitializer, IScriptProperty
    {
        /// <summary>
        /// Dataset owned by the context; currentIncidentRow belongs to its SDIncident table, and
        /// Dispose passes both to the engine.
        /// </summary>
        private dsSDIncidents dsIncidents;
        private dsSDIncidents.SDIncidentRow currentIncidentRow;
        private cxSDIncidents context;
        /// <summary>
        /// Transaction engine that locates rows and applies incident changes; Dispose sets it to
        /// null, so a second Dispose does nothing.
        /// </summary>
        private txIncidentBase xactEngine;
        /// <summary>
        /// Script-facing wrapper around currentIncidentRow; Initialize and all the IScriptProperty
        /// methods work through it.
        /// </summary>
        private Incident currentIncident;

        protected ScheduledProcedure(decimal incidentID, decimal partitionID)
        {
            // The header is copied first because the transaction ID and effective admin ID below
            // are read from it.
            KContextUtility.HermesHeader = Pridavex.Scripting.Context.HermesHeader;
            decimal txID = KContextUtility.HermesHeader.TranID;
            decimal effectiveAdminID = KContextUtility.HermesHeader.EffectiveID;

            // The same manager is handed to the utility, the context and the engine, and Dispose
            // closes its connection through the engine.
            DataManager manager = new DataManager(CommonStrings.ApplicationName, false);
            KContextUtility.DataManager = manager;
            context = new cxSDIncidents(effectiveAdminID, partitionID, txID);
            context.DataManager = manager;
            xactEngine = new txIncidentBase(effectiveAdminID, partitionID, txID, context);
            xactEngine.DataManager = manager;

            dsIncidents = context.ContextContents;
            // Looks the incident up by its ID, as text, within the partition; a missing row aborts
            // construction, so derived constructors never see a null row.
            currentIncidentRow = (dsSDIncidents.SDIncidentRow)xactEngine.LocateFirst(dsIncidents.SDIncident, "ID", incidentID.ToString(), partitionID);

            if (currentIncidentRow == null)
                throw new ApplicationException(string.Format("Unable to locate incident where ID={0}", incidentID));

            // Attaches the matching service desk definition row before the Incident wrapper is
            // built around the row.
            currentIncidentRow.OrgServDeskDefnRow = (dsSDIncidents.OrgServDeskDefnRow)xactEngine.LocateFirst(dsIncidents.OrgServDeskDefn, "ID", currentIncidentRow.orgServDeskDefnFK.ToString(), partitionID);
            currentIncident = new Incident(xactEngine, context, currentIncidentRow);

            //Cancel any pending runs of this procedure so that duplication can be avoided
            txIncidentBase.CancelProcedure(context, GetType());
            CommonFunctions.LogDebug(partitionID, "Running {0} procedure for incident {1}", GetType().Name, currentIncidentRow._ref);
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes the underlying data objects.
        /// </summary>
        public void Dispose()
        {
            // A null engine means Dispose has already run.
            if (xactEngine != null)
            {
                bool deleteIncident;
                // Applies pending incident changes; the out flag says whether the incident must be
                // deleted after the save.
                xactEngine.ChangeIncidentCore(context, dsIncidents, dsIncidents.SDIncident, currentIncidentRow, out deleteIncident);
                currentIncident.Dispose();
                try
                {
                    context.ContextSave();

                    //If necessary, cancel procedures and delete the record after trying to save the row
                    if (deleteIncident)
                    {
                        // Deletion happens only after a first save: pending procedures are
                        // cancelled, the row is deleted, and a second save removes it.
                        xactEngine.CancelProcedures(context, currentIncidentRow);
                        currentIncidentRow.Delete();
                        context.ContextSave();
                    }
                }
                catch (Exception ex)
                {
                    // Save failures are not rethrown. They are recorded as a system error and
                    // emailed to the admin, with placeholder text when there is no current script
                    // or row.
                    string procName;
                    if (Pridavex.Scripting.Context.Current != null)
                        procName = Pridavex.Scripting.Context.Current.ProcedureName;
                    else
                        procName = "(No current script)";

                    string incidentRef;
                    if (currentIncidentRow != null)
                        incidentRef = currentIncidentRow._ref;
                    else
                        incidentRef = "(No current incident row)";

                    CommonFunctions.InternalAddSystemError(string.Format("Failed to save incident {0} for proceedure {1} : {2}", incidentRef, procName, ex), GetType().FullName);
                    xactEngine.EmailExceptionToAdmin(ex, currentIncidentRow, Util.GetMessage(GetType().Name + "SaveFailed", procName, incidentRef), null);
                }
                // Runs whether or not saving failed, then clears the engine.
                xactEngine.DataManager.CloseConnection();
                xactEngine = null;
            }
        }

        #endregion

        #region IScriptContextInitializer Members

        public void Initialize(Pridavex.Scripting.Context context)
        {
            // Makes the Incident the script's instance, so script fields and actions act on it.
            context.Instance = currentIncident;
        }

        #endregion

        #region IScriptProperty Members

        public Type GetPropertyType(string propertyName)
        {
            // The Incident is asked first. Only when it returns null does reflection take the
            // first public member with that name and use its property or field type.
            Type result = currentIncident.GetPropertyType(propertyName);
            if (result == null)
            {
                MemberInfo[] members = currentIncident.GetType().GetMember(propertyName);
                if ((members != null) && (members.Length > 0))
                {
                    PropertyInfo prop = members[0] as PropertyInfo;
                    if (prop != null)
                    {
                        result = prop.PropertyType;
                    }
                    else
                    {
                        FieldInfo fi = members[0] as FieldInfo;
                        if (fi != null)
                            result = fi.FieldType;
                    }
                }
            }

            return result;
        }

        public object GetValue(string propertyName)
        {
            // Same order as GetPropertyType: the Incident's own lookup first, then the first
            // reflected property or field.
            object result = currentIncident.GetValue(propertyName);
            if (result == null)
            {
                MemberInfo[] members = currentIncident.GetType().GetMember(propertyName);
                if ((members != null) && (members.Length > 0))
                {
                    PropertyInfo prop = members[0] as PropertyInfo;
                    if (prop != null)
                    {
                        result = prop.GetValue(currentIncident, null);
                    }
                    else
                    {
                        FieldInfo fi = members[0] as FieldInfo;
                        if (fi != null)
                            result = fi.GetValue(currentIncident);
                    }
                }
            }

            return result;
        }

        public void SetValue(string propertyName, object value)
        {
            // Unlike the getters, reflection comes first here, and Incident.SetValue is used only
            // when the type has no member of that name. A member that is neither a property nor a
            // field leaves the value unset.
            MemberInfo[] members = currentIncident.GetType().GetMember(propertyName);
            if (members != null && (members.Length > 0))
            {
                PropertyInfo prop = members[0] as PropertyInfo;
                if (prop != null)
                {
                    prop.SetValue(currentIncident, value, null);
                    return;
                }
                else
                {
                    FieldInfo fi = members[0] as FieldInfo;
                    if (fi != null)
                    {
                        fi.SetValue(currentIncident, value);
                        return;
                    }
                }
            }
            else
            {
                currentIncident.SetValue(propertyName, value);
            }
        }

        #endregion

        /// <summary>
        /// Gets the current incident row.
        /// </summary>
        protected dsSDIncidents.SDIncidentRow CurrentIncidentRow
        {
            get
            {
                return currentIncidentRow;
            }
        }
    }

    /// <summary>
    /// Runs automatically when an incident is escalated.
    /// </summary>
    public class Escalation : ScheduledProcedure
    {
        public Escalation(decimal incidentID, decimal partitionID)
            : base(incidentID, partitionID)
        {
            // A null level counts as zero, so the first escalation gives level 1 and each later
            // one adds 1.
            if (CurrentIncidentRow.IsescLevelNull())
                CurrentIncidentRow.escLevel = 1;
            else
                CurrentIncidentRow.escLevel += 1;

            // Clears the stage escalation time for this run; the change is saved when Dispose
            // runs.
            CurrentIncidentRow.SetcurrentStageEscDateTimeNull();
        }
    }

    /// <summary>
    /// Runs automatically when an incident misses its stage's goal.
    /// </summary>
    public class StageGoalMissed : ScheduledProcedure
    {
        public StageGoalMissed(decimal incidentID, decimal partitionID)
            : base(incidentID, partitionID)
        {
            // Clears the stage goal time; the change is saved in Dispose.
            CurrentIncidentRow.SetcurrentStageGoalDateTimeNull();
        }
    }

    /// <summary>
    /// Runs automatically when an incident misses its entire expected lifetime.
    /// </summary>
    public class TicketGoalMissed : ScheduledProcedure
    {
        public TicketGoalMissed(decimal incidentID, decimal partitionID)
            : base(incidentID, partitionID)
        {
            // Only open incidents are flagged: a null closed flag counts as open, and so does any
            // value other than "Y".
            if (CurrentIncidentRow.IsincidentClosedFlagNull() || CurrentIncidentRow.incidentClosedFlag != "Y")
            {
                CurrentIncidentRow.goalExceedFlag = "Y";
                CommonFunctions.LogDebug(partitionID, "Incident '{0}' setting GOAL EXCEEDED", CurrentIncidentRow._ref);
            }
        }
    }

    public class TransactionPlugin : KContextPluginBase
    {
    }
}

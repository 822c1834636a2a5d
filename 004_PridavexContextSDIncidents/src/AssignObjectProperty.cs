/*
 * Performs the base object-property assignment on a script variable. When the assigned property is
 * an Incident's stage, it then reschedules that incident's escalation and goal from its current
 * stage. Parameter list items come from the Incident type.
 */
using System;
using Pridavex.Scripting;
using Pridavex.Model;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using ServiceDesk.Common;
using System.Reflection;

using Pridavex.Scripting.Actions;
using Pridavex.Model.Interaction;

namespace Pridavex.Context.SDIncidents
{ 
    /// <summary>
    /// Assigns a property on an object held in a script variable; it shares its class name with the
    /// base in Pridavex.Scripting.Actions.
    /// </summary>
    public class AssignObjectProperty : Pridavex.Scripting.Actions.AssignObjectProperty
    {
        public override FLOWCHART_PARAMETER_LIST_ITEMCollection GetListItems(string propertyName, ProcedureType procType)
        {
            return base.GetProperties(typeof(Incident), true);
        }

        public override void Execute()
        {
            base.Execute();

            // Both a variable name and a property name are needed before any rescheduling is
            // considered.
            if (!string.IsNullOrEmpty(this.VariableName) && !string.IsNullOrEmpty(this.PropertyName))
            {
                // Stage is matched by name, ignoring case under the current culture; every other
                // property ends after the base assignment.
                if (this.PropertyName.Equals("stage", StringComparison.CurrentCultureIgnoreCase))
                {
                    object prevValue = base.Context.GetScriptVariableValue(this.VariableName);

                    if (prevValue != null && prevValue is Incident)
                    {
                        Incident curIncident = (Incident)prevValue;

                        dsSDIncidents.SDStageRow curStage = curIncident.xactEngine.GetCurrentStage(curIncident.currentIncident);
                        // When GetCurrentStage returns null, escalation and goal are left as they
                        // were.
                        if (curStage != null)
                        {
                            curIncident.xactEngine.ScheduleEscalationAndGoal(curIncident.context, curIncident.currentIncident, curStage);
                        }
                    }
                }
            }
        }
    }
}

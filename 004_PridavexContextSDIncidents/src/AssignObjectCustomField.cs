/*
 * Assigns a property on an object held in a script variable. When that variable holds an Incident,
 * it then re-serializes the incident's custom fields.
 */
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
    public class AssignObjectCustomField : Pridavex.Scripting.Actions.AssignObjectProperty
    {
        public override FLOWCHART_PARAMETER_LIST_ITEMCollection GetListItems(string propertyName, ProcedureType procType)
        {
            return base.GetProperties(typeof(Incident), true);
        }

        public override void Execute()
        {
            // The assignment runs first so that serialization sees the new value; variables
            // holding anything other than an Incident are only assigned.
            base.Execute();

            object prevValue = base.Context.GetScriptVariableValue(this.VariableName);

            if (prevValue != null && prevValue is Incident)
            {
                Incident curIncident = (Incident)prevValue;

                curIncident.SerializeIncidentCustomFields();
            }
        }
    }
}

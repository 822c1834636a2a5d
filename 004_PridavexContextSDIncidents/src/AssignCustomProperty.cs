/*
 * An AssignProperty whose parameter list items come from GetProperties over the Incident type,
 * passing true.
 */
using System.Reflection;
using Pridavex.Scripting;
using Pridavex.Scripting.Actions;
using Pridavex.Model.Interaction;

namespace Pridavex.Context.SDIncidents
{
    public class AssignCustomProperty : AssignProperty
    {
        public override FLOWCHART_PARAMETER_LIST_ITEMCollection GetListItems(string propertyName, ProcedureType procType)
        {
            return base.GetProperties(typeof(Incident), true);
        }
    }
}

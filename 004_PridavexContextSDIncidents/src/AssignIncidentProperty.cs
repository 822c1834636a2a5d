/*
 * Assigns a property on the current incident and logs the change. Before the base assignment runs,
 * it adds the old and new values to the incident's ChangedValues list when they differ. The old
 * value must be read before base.Execute, because that call writes the new value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pridavex.Model;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using ServiceDesk.Common;

using Pridavex.Scripting.Actions;
using Pridavex.Model.Interaction;

namespace Pridavex.Context.SDIncidents
{
    using Pridavex.Scripting;

    public class AssignIncidentProperty : AssignProperty
    {
        public override FLOWCHART_PARAMETER_LIST_ITEMCollection GetListItems(string propertyName, ProcedureType procType)
        {
            return GetProperties(typeof(Incident), true);
        }

        public override void Execute()
        {
            Incident curIncident = (Incident)Context.Current.Instance;
            if (curIncident != null)
            {
                if (curIncident.ChangedValues == null)
                {
                    curIncident.ChangedValues = new List<IncidentChanges>();
                }
                Type memberType;
                Object prevValue = Context.GetMemberValue(curIncident, this.PropertyName, out memberType);
                // On an incident with a service desk, DateTime values are shifted by that desk's
                // offset before comparison; DateTime.MinValue is left unshifted.
                if (prevValue is DateTime && curIncident.ServiceDeskId > 0 && !prevValue.Equals(DateTime.MinValue))
                {
                    prevValue = TimeZoneTools.ApplySDOffset(curIncident.partitionid, prevValue.ToString(), curIncident.ServiceDeskId, PropertyName);
                }
                // The comparison is by text, so prevValue.ToString() must match Value exactly to
                // count as unchanged; a null old value records nothing.
                if (prevValue != null && !prevValue.ToString().Equals(this.Value))
                {
                    CommonFunctions.LogDebug(curIncident.partitionid, "AssignIncidentProperty~~ Procedure Name {0} changed Property Name {1} from {2} to {3}",
                        base.Context.ProcedureName, PropertyName, prevValue.ToString(), Value);
                    curIncident.ChangedValues.Add(new IncidentChanges(prevValue.ToString(), this.Value, base.Context.ProcedureName, this.PropertyName));
                }
            }
            // The base assignment runs even when there is no current incident, in which case
            // nothing is recorded.
            base.Execute();
        }
    }
}

/*
 * Marks the current incident as deleted by setting IncidentDeleted; nothing is removed here.
 */
using System;
using Pridavex.Scripting.Actions;

namespace Pridavex.Context.SDIncidents
{
    using Pridavex.Scripting;

    public class DeleteIncident : Pridavex.Scripting.Actions.Action
    {
        public override void Execute()
        {
            Incident curIncident = (Incident)Context.Current.Instance;
            curIncident.IncidentDeleted = true;
        }
    }
}

/*
 * Declares the callback used to finish an incident update after the main execution step.
 */
namespace Pridavex.Context.SDIncidents
{
    public interface IDelayedUpdate
    {
        void CompleteExecute(cxSDIncidents context, dsSDIncidents ds, dsSDIncidents.SDIncidentRow drIncident, ref bool bDelete);
    }
}

/*
 * Pairs a class name with an incident id in two public fields, nothing more.
 */
namespace Pridavex.Context.SDIncidents
{
    public class DelayedUpdate 
    {        
        public string ClassName;
        public decimal IncidentID;
    }
}

/*
 * Opens the incident view by supplying IncidentEntryCoreView as the form, with viewOnly false.
 */
using Hermes;

using Pridavex.Model.Interaction;
using ServiceDesk.Common;

namespace Pridavex.ServiceDesk
{
    public class rIncidentView : IncidentEntryBase
    {
        protected override IncidentEntryCore CreateForm()
        {
            return new IncidentEntryCoreView(this, false);
        }
    }
}

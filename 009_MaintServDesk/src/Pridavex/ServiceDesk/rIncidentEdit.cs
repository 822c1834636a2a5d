/*
 * An incident entry page whose form is an IncidentEntryCoreEdit bound to this page.
 */
using MaintServDesk;

namespace Pridavex.ServiceDesk
{
    public class rIncidentEdit : IncidentEntryBase
    {
        protected override IncidentEntryCore CreateForm()
        {
            return new IncidentEntryCoreEdit(this);
        }
    }
}

using Pridavex.Model.Interaction;
using Pridavex.Application;

// additional namespaces from omega.xml; do not remove
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;

namespace MaintServDesk
{
    /// <summary>
    /// Uses the shared quarter-hour list and coverage helpers with the add dialog file.
    /// </summary>
    public class rAddHoursCoveredNew : HoursCoveredBase
    {
        public rAddHoursCoveredNew() : base("rAddHoursCovered.xml")
        {
        }
    }
}

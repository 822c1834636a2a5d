using Pridavex.Model.Interaction;
using Pridavex.Application;

// additional namespaces from omega.xml; do not remove
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;

namespace MaintServDesk
{
    /// <summary>
    /// Uses the shared quarter-hour list and coverage helpers with the change dialog file.
    /// </summary>
    public class rChgHoursCoveredNew : HoursCoveredBase
    {
      public rChgHoursCoveredNew() : base("rChgHoursCovered.xml")
        { 
        }
   }
}

using Pridavex.Application;
using Pridavex.Model.Interaction;

// additional namespaces from omega.xml; do not remove
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;

namespace MaintServDesk
{
    /// <summary>
    /// Summary description for rDelHoursCoveredNew.
    /// </summary>
    public class rDelHoursCoveredNew : WindowlessBase
    {
        /// <summary>
        /// Delete runs without a window, so it takes no time lists and only needs its dialog file.
        /// </summary>
        public rDelHoursCoveredNew() : base("rDelHoursCovered.xml")
        {
        }
    }
}

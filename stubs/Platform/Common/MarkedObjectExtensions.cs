// Stand-in for the platform's helpers on marked objects (Pridavex.AppFoundation.Common.MarkedObjectExtensions):
// the marked object of a list in a request's marked objects.
using System;
using System.Linq;
using Pridavex.Model.Interaction;

namespace Pridavex.AppFoundation.Common
{
    public static class MarkedObjectExtensions
    {
        /// <summary>The marked object of that list (any case), or null.</summary>
        public static MarkedObject Find(MarkedObjectCollection markedObjects, string objectName)
        {
            return markedObjects == null ? null : markedObjects.FirstOrDefault(m => string.Equals(m.objectName, objectName, StringComparison.OrdinalIgnoreCase));
        }
    }
}

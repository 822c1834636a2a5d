// Stand-in for the platform (continued): the marked object of a named list, as 009's rRemoveUserTemplate reads it.
using System;
using System.Linq;
using Pridavex.Model.Interaction;

namespace Pridavex.Application
{
    public partial class GenericPluginBase
    {
        /// <summary>The marked object of that list (its marked IDs); null when the request marks none of it.</summary>
        public MarkedObject GetMarkedObject(string objectName)
        {
            InteractionDialogRequest request = InteractionDialogRequest;
            return request == null || request.MarkedObjects == null ? null
                : request.MarkedObjects.FirstOrDefault(m => string.Equals(m.objectName, objectName, StringComparison.OrdinalIgnoreCase));
        }
    }
}

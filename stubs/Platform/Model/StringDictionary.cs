// Stand-in for the platform's string dictionary of its core models (Pridavex.Model.CoreModels.Messaging): a
// dictionary of texts by key that the ticket entry's session data keeps (custom field values, toggled notes).
using System.Collections.Generic;

namespace Pridavex.Model.CoreModels.Messaging
{
    public class StringDictionary : Dictionary<string, string> { }
}

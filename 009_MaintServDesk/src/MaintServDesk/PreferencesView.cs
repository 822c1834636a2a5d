/*
 * Fills a preferences view response with the current transaction's conduit and plugin and the
 * class name PreferencesData, and returns the same response object.
 */
using Pridavex;
using Pridavex.Application;
using Pridavex.Model.Interaction;

namespace MaintServDesk
{
    public class PreferencesView : GetView
    {
        protected override ViewResponse OnGetResponse(ViewResponse response)
        {
            response.conduit = hermes.MTTransaction.Conduit;
            response.plugin = hermes.MTTransaction.Plugin;
            response.className = "PreferencesData";

            return response;
        }
    }
}

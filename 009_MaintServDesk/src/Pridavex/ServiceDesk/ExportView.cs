/*
 * Answers the export view request by naming ExportData as the class that supplies its data, on the
 * current transaction's conduit and plugin.
 */
using Hermes;
using Pridavex.Application;
using Pridavex.AppFoundation;
using Pridavex.Model.CoreModels;
using Pridavex.Model.Interaction;

namespace Pridavex.ServiceDesk
{
    public class ExportView : GetView
    {
        /// <summary>
        /// The base response is only changed in its routing fields.
        /// </summary>
        protected override ViewResponse OnGetResponse(ViewResponse response)
        {
            response.conduit = this.hermes.MTTransaction.Conduit;
            response.plugin = this.hermes.MTTransaction.Plugin;
            response.className = "ExportData";

            return response;
        }
    }
}

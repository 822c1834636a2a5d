/*
 * Deletes a service desk definition without showing a window, asks the client to reload the
 * current screen, and writes an application-log entry when the save reports a result of 1.
 */
namespace MaintServDesk
{
    using Pridavex;
    using Pridavex.AppFoundation.Common;
    using Pridavex.AppFoundation.DocumentEngine;
    using Pridavex.Application;
    using Pridavex.Model.Interaction;
    using ServiceDesk.Common;
    using Pridavex.ServiceDesk;

    public class rDelServDeskDefnNew : WindowlessBase
    {
        public rDelServDeskDefnNew()
            : base("rDelServDeskDefn.xml")
        {
        }

        /// <summary>
        /// Success and a reload of the current screen are set before the base builds the response,
        /// so the returned response carries them.
        /// </summary>
        public override Response GenerateCompleteResponse(Request _Request)
        {
            this.InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.KS_RESPONSE_CODE_SUCCESS;
            this.InteractionDialogResponse.reloadCurrentScreen = true;

            return base.GenerateCompleteResponse(_Request);
        }

        protected override int SaveData()
        {
            int lenFB;
            lenFB = base.SaveData();

            // Only a result of exactly 1 is logged; any other value is returned unchanged without
            // logging. The partition id is parsed as a decimal for the log call, and the desk name
            // is taken from the original ref value.
            if (lenFB == 1)
            {
                //// log the deletion
                string partitionid_ = hermes.HermesHeader.PartitionId;
                string SDName = this.GetValueFromOriginalFieldCollection("ref");
                CommonFunctions.saveToAppLog(ServiceDesk.Common.enums.eAppLogEventId.ServicedeskDeleted, decimal.Parse(partitionid_), this.hermes.HermesHeader.langId, this.hermes.HermesHeader.UserName, "Desk", SDName, ServiceDesk.Common.enums.LoggingActions.Desk);
            }

            return lenFB;
        }
    }
}

using Pridavex.Application;
using Pridavex.Model.Interaction;
using Hermes;

// additional namespaces from omega.xml; do not remove
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;

namespace MaintServDesk
{
    public class rDisableEmail : WindowlessBase
    {
        public rDisableEmail()
            : base("rDisableEmail.xml")
        { 
        }

        /// <summary>
        /// Deletes the email reader event and its instances; when no event is found, or its ID is
        /// 0, nothing is sent and the save still goes ahead.
        /// </summary>
        protected override int SaveData()
        {
            // Look for the existing email reader event; this record doesn't include a PartitionID
            DataRecord eventRecord = ServiceDesk.Common.DataAccess.Common.CommonDataProvider.GetHermesEvent((decimal)1, ServiceDesk.Common.CommonStrings.EmailReaderDescription);
            // If we get an event record, it exists and we'll delete it
            if (eventRecord != null)
            {
                // Confirmed this is the existing email event
                int eventId = eventRecord.FindValue("EventID", 0);
                // Delete the existing record and its instances
                if (eventId != 0)
                {
                    DeleteEvent de = new DeleteEvent();
                    de.EventId = eventId;
                    SendMessage(de, "EventScheduler", "EventScheduler", "DeleteEventAndInstances");
                }
            }

            return base.SaveData();
        }	
 
        public override Pridavex.Model.Interaction.Response GenerateCompleteResponse(Request _Request)
        {
            this.InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.kKS_RESPONSE_SUCCESS;
            // The screen reloads after success so the disabled state is shown.
            this.InteractionDialogResponse.reloadCurrentScreen = true;

            return base.GenerateCompleteResponse(_Request);
        }
        
    }
}

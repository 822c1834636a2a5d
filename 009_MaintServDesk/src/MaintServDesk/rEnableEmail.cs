/*
 * Turns the email reader on as a scheduled event when the dialog saves. It builds an Event whose
 * endpoint depends on the parser setting and whose poll interval comes from the stored email
 * status. It sends the event to the event scheduler, then runs the base save and asks for the
 * current screen to reload.
 */
using System;
using Pridavex.Application;
using Pridavex.Model.Interaction;
using Hermes;

// additional namespaces from omega.xml; do not remove
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;

namespace MaintServDesk
{
    public class rEnableEmail : WindowlessBase
    {
        public rEnableEmail() : base("rEnableEmail.xml")
        { 
        }

        protected override int SaveData()
        {
            // Setup message for windows service to activate email event
            Event ev = new Event();
            ev.EventDesc = ServiceDesk.Common.CommonStrings.EmailReaderDescription;
            ev.Active = 1;
            bool useNewParser = ServiceDesk.Common.CommonFunctions.UseNewEmailParser((decimal)1);
            // The parser setting is read for partition 1, not the current partition.
            ev.EventEndpoint = useNewParser ? "ServiceDeskProcessEmail.ServiceDesk.ProcessEmail.ProcessEmail" : "Monitoring.ProcessEmail.ProcessEmail";
            ev.EventIntervalTypeID = 20;
            ev.EffectiveDate = DateTime.Now.ToString ("s");
            // The expiration is fixed far in the future. Both dates use the sortable "s" format.
            ev.ExpirationDate = new DateTime(2199, 12, 31).ToString("s");
            ev.SuspenseIntervalTypeID = 2;
            ev.SuspenseIntervalIncrement = 5;
            ev.OwnerUserName = "*System*";
            ev.OwnerCoveredPassword = "password";
			// The interval starts at 2. A status record for the current partition replaces it with
			// its pollInterval, with 2 passed as FindValue's default.
			ev.IntervalIncrement = 2;
			DataRecord rec = ServiceDesk.Common.DataAccess.ProcessEmail.ProcessEmailDataProvider.GetPollIntervalFromSDEmailStatus(hermes.HermesHeader.PartitionId.ToDecimal());
			if(rec != null)
			{
				ev.IntervalIncrement = rec.FindValue<int>("pollInterval", 2);
			}

            // Kick off the Windows Service
            SendMessage(ev, "EventScheduler", "EventScheduler", "AddUpdateEvent"); 

            // The scheduler message is sent before the base save runs.
            return base.SaveData();
        }

        public override Response GenerateCompleteResponse(Request _Request)
        {
            this.InteractionDialogResponse.responseCode = KS_RESPONSE_CODES.kKS_RESPONSE_SUCCESS;
            // Reports success and reloads the current screen.
            this.InteractionDialogResponse.reloadCurrentScreen = true;

            return base.GenerateCompleteResponse (_Request);
        }
        
    }
}

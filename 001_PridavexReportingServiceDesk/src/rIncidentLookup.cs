/*
 * Provides the incident lookup dialog page, whose layout comes from the XML file named in the
 * constructor. Start and return add nothing beyond the base behaviour.
 */
using Pridavex.AppFoundation.Presentation;
using Pridavex.AppFoundation.Data;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;

namespace Pridavex.Reporting.ServiceDesk
{
    public class rIncidentLookup
        : DialogPage
    {

        public rIncidentLookup()
        {
            DialogFileName = @"Reports\ServiceDesk\rIncidentLookup.xml";
        }

        protected override void Dialog_Start()
        {
            base.Dialog_Start();
        }


        protected override void Dialog_Return()
        {
            base.Dialog_Return();
        }

        [InteractionControllerHandler("Save", KS_REQUEST_ACTION_CMD_TYPES.VALUE_CHANGED)]
        private void Save()
        {
            // A Save value change is answered with the NONE response code, and nothing else is
            // done.
            SetInteractionResponse(KS_RESPONSE_CODES.NONE);
        }

    }
}

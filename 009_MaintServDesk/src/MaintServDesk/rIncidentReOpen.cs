/*
 * Reopens one closed ticket. Initialize loads the incident behind the active marked object.
 * ModifyControls then either disables Save with an error, when the ticket is not closed, or shows
 * a confirmation warning. TranslateFieldValue supplies the ticket number and the definition's
 * default status and stage for the reopen fields.
 */
using System;

using Hermes;

using Pridavex.Application;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using Pridavex.AppFoundation.Common;
using Pridavex.ServiceDesk;

namespace MaintServDesk
{
    public class rIncidentReOpen : ApplicationBase
    {
        /// <summary>
        /// Loaded once in Initialize, and only when base initialization succeeds; both later
        /// overrides depend on it.
        /// </summary>
        private Incident markedIncident;

        public rIncidentReOpen()
            : base("rIncidentReOpen.xml")
        {
        }

        public override bool Initialize()
        {
            bool ret = base.Initialize();
            if (ret)
            {
                var mo = GetActiveMarkedObject();
                var gi = new rGetIncident(this);
                // Only the first ID of the active marked object is used.
                markedIncident = gi.GetIncident(mo.ID[0], true);
            }
            return ret;
        }

        protected override void ModifyControls()
        {
            if (!this.markedIncident.IsClosed)
            {
                // Disabling Save keeps a ticket that is still open from being submitted for
                // reopening.
                Controller Actn_SaveNow = ((FormManager)base.Form).FindActionByName("Save");
                Actn_SaveNow.enabled = false;
                String msg = base.GetMessage("notClosed");
                base.RootDataObject.DataObjectMessages.Add(new Pridavex.Model.Interaction.DataObjectMessage()
                {
                    text = msg,
                    type = Pridavex.Model.Interaction.KS_MESSAGE_TYPES.KS_MSG_ERROR,
                    image = "error"
                });
                // Returning here keeps the confirmation warning from being added next to the
                // error.
                return;
            }

            String message = base.GetMessage("confirm");
            base.RootDataObject.DataObjectMessages.Add(new Pridavex.Model.Interaction.DataObjectMessage()
            {
                text = message,
                type = Pridavex.Model.Interaction.KS_MESSAGE_TYPES.KS_MSG_WARNING,
                image = "warning"
            });
        }

        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            if (fieldName.Equals("incident_ref"))
                return this.markedIncident.IncidentNumber;

            if (fieldName.Equals("open_status"))
            {
                // A DefaultStatus of 0 means there is no default, so "!NULL!" is returned instead.
                // A value of 5, for example, is returned as 5.
                if (this.markedIncident.ServiceDeskDefinition.DefaultStatus != 0)
                    return markedIncident.ServiceDeskDefinition.DefaultStatus;
                return "!NULL!";
            }

            if (fieldName.Equals("open_stage"))
            {
                // DefaultStage follows the same rule: 0 gives "!NULL!".
                if (this.markedIncident.ServiceDeskDefinition.DefaultStage != 0)
                    return markedIncident.ServiceDeskDefinition.DefaultStage;
                return "!NULL!";
            }

            // Any other field falls through to the base translation.
            return base.TranslateFieldValue(fieldName, fromControl, value);
        }
    }
}

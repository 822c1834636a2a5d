// additional namespaces from omega.xml; do not remove
using ServiceDesk.Common;
using Pridavex.Application;
using Pridavex.AppFoundation.Presentation;
using Pridavex.AppFoundation.Common;

namespace MaintServDesk
{
    public class Fixed_Width_Tabbed_TestIFrameAndAspx : ApplicationBase
    {
        private string _incidentId;

        protected override Pridavex.Application.FormManager LoadForm()
        {
            Pridavex.Application.FormManager form = null;

            //Call Base Class LoadForm
            form = base.LoadForm();

		    // Finds the control named "iFrame" and casts it to a view iframe field. The form must
		    // contain such a control.
		    Pridavex.Model.Interaction.ViewIFrameField field = (Pridavex.Model.Interaction.ViewIFrameField)form.FindControl("iFrame");
            Pridavex.Model.Interaction.MarkedObject ActiveMarkedObject = base.GetActiveMarkedObject();
            // Only the first ID of the active marked object is used as the incident number.
            _incidentId = ActiveMarkedObject.ID[0]; 

            // Fills three placeholders in the iframe URL: the window ID, the incident number and
            // the form action "View". Each Replace works on the result of the one before.
            field.staticUrl = field.staticUrl.Replace("--your_windowid_here--", this.hermes.HermesHeader.WindowID).Replace("--your_incident_num_here--", _incidentId).Replace("--FormActionHere--", "View");

            return form;
        }
    }
}

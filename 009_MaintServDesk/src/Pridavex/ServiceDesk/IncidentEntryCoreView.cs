/*
 * Shows an incident read-only by reusing the incident edit form and forcing view mode when the
 * session data is created. IsActionAllowed and OnFormCommand let edit mode, Prev/Next and a few
 * other commands through to the base edit form. The Edit command sets the ticket status to Open
 * and rebuilds the form. OpenIncident loads the number typed into the view and shows it with
 * editing off. The viewOnly flag, set when the view is built, blocks every action. IsDirty always
 * reports false, so nothing seen in this view is treated as unsaved.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

using Pridavex.Model.ServiceDesk;
using Pridavex.Model.Interaction;
using Pridavex.Application;
using ServiceDesk.Common;

namespace Pridavex.ServiceDesk
{
    public class IncidentEntryCoreView : IncidentEntryCoreEdit
    {
        /// <summary>
        /// When true, IsActionAllowed rejects every action, including Prev/Next and Cancel.
        /// </summary>
        private bool viewOnly;

        public IncidentEntryCoreView(IIncidentHost host, bool viewOnly)
            : base(host)
        {
            this.viewOnly = viewOnly;
        }

        public override void CreateSessionData()
        {
            // The base session data is built first and only its mode is replaced afterwards, so
            // every other value it sets is kept.
            base.CreateSessionData();

            // Always open in View mode.
            SessionData.EditMode = EditMode.View;
        }

        public override bool IsDirty { get { return false; } }

        protected override bool IsActionAllowed(string actionName)
        {
            if (viewOnly)
                return false;

            // Once the user has switched to edit mode, and for navigation in either mode, the base
            // edit form decides.
            if (SessionData.EditMode == EditMode.Edit || actionName == ActionPrev || actionName == ActionNext)
                return base.IsActionAllowed(actionName);

            if (actionName.Equals(ActionEdit))
            {
                Incident incident = SessionData.CurrentIncident;
                // The edit permission is checked by a numeric function id chosen by the service
                // desk type. Other desk types, or no form, allow Edit without a check.
                if (form != null)
                    if (incident.ServiceDeskDefinition.ServiceDeskType == ServiceDeskType.Change)
                        return form.IsFunctionAllowed(18132);
                    else if (incident.ServiceDeskDefinition.ServiceDeskType == ServiceDeskType.Incident)
                        return form.IsFunctionAllowed(18102);
                    else
                        return true;
                else
                    return true;
            }

            if (actionName.Equals(ActionCancel))
                return true;

            if (actionName.Equals(ActionPrintTicket))
                return true;

            // Any other action in view mode is refused.
            return false;
        }

        public override FormCommandResponse OnFormCommand(string commandName)
        {
            FormCommandResponse rCode = FormCommandResponse.Repaint;

            // Edit mode, navigation and "ShowOrgDetail" are handled entirely by the base edit
            // form.
            if (SessionData.EditMode == EditMode.Edit || commandName == ActionPrev || commandName == ActionNext
                                                      || commandName == "ShowOrgDetail")
                return base.OnFormCommand(commandName);

            if (commandName != null && commandName.Equals(ActionEdit))
            {
                // Set ticket status
                if (SetTicketStatus(TicketStatus.Open))
                    Create();
            }
            else if (commandName != null && commandName.Equals("OpenIncident"))
            {
                if (!string.IsNullOrEmpty(SessionData.sNewIncidentNo))
                {
                    // The second argument passed to LoadIncident is false. On a failed load, and
                    // also on an empty number, the form is reloaded and an InvalidIncidentNo error
                    // is attached to the incident number field.
                    bool status = LoadIncident(SessionData.sNewIncidentNo, false);

                    if (status)
                    {
                        // Save the newly loaded incident into our private data.
                        SessionData.SelectedIncidents = new string[] { SessionData.sNewIncidentNo };

                        LoadForm("");
                        // Display the new incident.
                        Create();

                        // Turn off editing since we opened this from the view screen.
                        DisableEdit(true);
                    }
                    else
                    {
                        LoadForm("");
                        AddValidationMessage(FieldIncidentNumber, KS_MESSAGE_TYPES.ERROR, GetMessage("InvalidIncidentNo"));
                    }
                }
                else
                {
                    LoadForm("");
                    AddValidationMessage(FieldIncidentNumber, KS_MESSAGE_TYPES.ERROR, GetMessage("InvalidIncidentNo"));
                }

                rCode = FormCommandResponse.Repaint;
            }
            else if (commandName == "ViewRelated")
                rCode = base.OnFormCommand(commandName);

            // Commands not matched above fall through and only request a repaint.
            return rCode;
        }
        
        protected override void LoadFieldControls()
        {
            base.LoadFieldControls();

            // DisableEdit only runs here when viewOnly is false and the session is in view mode.
            if (!viewOnly && SessionData.EditMode == EditMode.View)
                DisableEdit(true);

            if (CurrentUserName != null && !string.IsNullOrEmpty(SessionData.sIncidentNo))
            {
                // Whenever a user name is present and the session has an incident number, that
                // incident's ticket status is set to Closed each time the controls load.
                SetTicketStatus(SessionData.sIncidentNo, TicketStatus.Closed);
            }           
        }

        protected override void DisableEdit(bool bDefault)
        {
            // After the base disables the fields, the incident number field inside the
            // "IncidentForm" container gets the opposite of bDefault passed to SetEditable.
            base.DisableEdit(bDefault);
            // Incident number is allowed to be changed.
            FormManager.SetEditable(!bDefault, (ViewFormContainer)FindControlByFieldName("IncidentForm"), FieldIncidentNumber);
        }

        public override string WindowTitle
        {
            get
            {
                // Returns null before the session data exists. Otherwise the current incident
                // number is placed into the "ViewTicketWindowTitle" message format.
                if (SessionData == null)
                    return null;

                return string.Format(GetMessage("ViewTicketWindowTitle"), SessionData.sIncidentNo);
            }
        }
    }
}

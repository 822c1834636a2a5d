using System.Data;
using Pridavex.Model.Interaction;

namespace MaintServDesk
{
    /// <summary>
    /// The subclass for rChgAdminGroup that contains the logic necessary
    /// for the login-free WEB VIEW.
    /// </summary>
    public class rViewChgAdminGroup : rChgAdminGroup
    {
        #region Methods

        /// <summary>
        /// Receive a dialog for inspection after it has been filled with a CommandType of Navigate and before it is
        /// translated into a response.
        /// </summary>
        protected override void ModifyControls()
        {
            // Viewers may not edit, so the whole sectControls section is made read-only before the
            // base builds the controls.
            ViewFormContainer mbVFC = (ViewFormContainer)FindControlByName("sectControls");

            if (mbVFC == null)
            {
                // Without this section the form cannot be locked, so the request stops with a
                // fatal error.
                AddFatalError("The form does not contain a SECTION with the fieldName of sectControls");
            }
            else
            {
                mbVFC.editable = false;
            }

            base.ModifyControls();
        }

        #endregion
    }
}


namespace Pridavex.ServiceDesk
{
	/// <summary>
	/// rIncidentNew implements the Incident Entry screen.
	/// </summary>
	public class rIncidentNew : IncidentEntryBase
	{
		/// <summary>
		/// Creates concrete instance of IncidentEntryCore class.
		/// </summary>
		/// <returns>IncidentEntryCore object.</returns>
		protected override IncidentEntryCore CreateForm()
		{
            // This runs only when the desk selector triggered the rebuild.
            if (InteractionDialogRequest.activeController == "cboServiceDesk")
            {

                string ChangedSD = InteractionDialogRequest.DataObject.DataRecord[0].GetStringField("cboServiceDesk");

                // The desk is appended to the session before the form is built, so the new form
                // reflects the chosen desk; each desk change appends another entry.
                hermes.HermesHeader.PrivateSession = hermes.HermesHeader.PrivateSession + "||SD=" + ChangedSD;
            }
            return new IncidentEntryCoreNew(this);
		}
	}
}

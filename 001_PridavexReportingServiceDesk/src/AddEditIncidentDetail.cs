/*
 * Backs the add/edit dialog for an incident detail report, whose IncidentId is picked through a
 * lookup dialog. Starting the lookup hands over the current IncidentId text. On completion the
 * chosen item is fetched by ref within the current partition, and when a record comes back its REF
 * is written to IncidentId.
 */
using System.Xml.Serialization;
using System.Web;
using Pridavex.Reporting.Common.StandardReports;
using Pridavex.AppFoundation.Presentation;
using Pridavex.AppFoundation.Data;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;
using Pridavex.Reporting.Common.Models;

namespace Pridavex.Reporting.ServiceDesk
{
    /// <summary>
    /// AddEditIncidentDetail
    /// </summary>
    public class AddEditIncidentDetail
        : AddEditDialog
    {
        #region Constructors

        public AddEditIncidentDetail()
        {
           
        }

        #endregion

        #region Properties

        #endregion

        #region Methods
        
        /// <summary>
        /// Launches the incident lookup dialog.
        /// </summary>
        [Pridavex.AppFoundation.Presentation.InteractionControllerHandler("FindIncident", KS_REQUEST_ACTION_CMD_TYPES.REQUEST_START)]
        protected void FindIncident_Start()
        {
            // The current text, possibly empty, is passed to the lookup under the key IncidentId.
            string incNum = RootDataRecord.GetStringField("IncidentId");

            InteractiveObjects.Add("IncidentId", incNum);

            SetInteractionResponse(KS_RESPONSE_CODES.REQUEST_SUCCESS);
            
        }

        /// <summary>
        /// Receives the return from the Incident lookup dialog.
        /// </summary>
        [Pridavex.AppFoundation.Presentation.InteractionControllerHandler("FindIncident", KS_REQUEST_ACTION_CMD_TYPES.REQUEST_COMPLETED)]
        protected void FindIncident_Complete()
        {
            // The ticket chosen in the lookup is fetched and its reference written into this
            // dialog's IncidentId field.
            string selectedId = InteractiveObjects.FindValue<string>("SelectedItem");            

            DataRecord incident = GetIncidentId(selectedId);
            if (incident != null)
                RootDataRecord.Add("IncidentId", incident.GetStringField("REF"));

            SetInteractionResponse(KS_RESPONSE_CODES.REQUEST_SUCCESS, false, true);
        }

        [Pridavex.AppFoundation.Presentation.ConstrainedStringDataHandler("EditReportDetail", "IncidentId", ConstrainedStringDataEventType.determineValues)]
        protected FieldValidValueCollection LoadIncidentId()
        {
            // Supplies no valid-value list for IncidentId, since that field is filled from the
            // lookup's result.
            return null;
        }

        private DataRecord GetIncidentId (string incidentId)
        {
            DataRecord output = null;
            // A null or empty id skips the query and returns null, so FindIncident_Complete leaves
            // IncidentId as it was.
            if (!string.IsNullOrEmpty(incidentId))
            {
                SelectIncidentGeneralRowByRef cmd = new SelectIncidentGeneralRowByRef(this.PartitionId, incidentId);
                output = DataHelper.ExecuteDataRecord(cmd);
            }

            return output;

        }

        #endregion
    }
}

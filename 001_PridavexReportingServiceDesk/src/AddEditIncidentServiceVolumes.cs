/*
 * Drives the add/edit dialog for the incident service-volumes report, which has one Year
 * parameter. Add mode seeds it with the current year, and validation limits it to the years 1900
 * through 2099.
 */
using System;
using System.Xml.Serialization;
using System.Web;
using Pridavex.Reporting.Common.StandardReports;
using Pridavex.AppFoundation.Presentation;
using Pridavex.AppFoundation.Data;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;
using Pridavex.Reporting.Common;
using Pridavex.Reporting.Common.Models;


namespace Pridavex.Reporting.ServiceDesk
{
    /// <summary>
    /// AddEditIncidentServiceVolumes
    /// </summary>
    public class AddEditIncidentServiceVolumes
        : AddEditDialog
    {
        #region Constructors

        public AddEditIncidentServiceVolumes()
        {
           
        }

        #endregion

        #region Properties

        #endregion

        #region Methods
        
        protected override void Dialog_Start()
        {            
            base.Dialog_Start();
            if (Mode == AddEditModeType.Add)
            {
                RootDataRecord.Add("Year", DateTime.Now.Year);
            }
        }

        protected override bool ValidateReportParameters()
        {
            int year = RootDataRecord.GetIntField("Year");
            // The upper test is exclusive, so 2099 is the last year accepted and 2100 is rejected.
            // On rejection the Year field carries the message, a success response is set and base
            // validation is skipped.
            if (year < 1900 || year >= 2100)
            {
                Pridavex.Model.Interaction.DataField df = RootDataRecord.Find<Pridavex.Model.Interaction.DataField>("Year");
                df.validationMessage = "Years must be between 1900 and 2099";
                SetInteractionResponse(KS_RESPONSE_CODES.REQUEST_SUCCESS, true, true);
                return false;
            }
            return base.ValidateReportParameters();
        }
        #endregion
    }
}

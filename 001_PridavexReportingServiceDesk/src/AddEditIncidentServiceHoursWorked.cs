/*
 * Drives the add/edit dialog for an incident service hours-worked report. In Add mode it seeds
 * start and end times to now, then applies the current time range type through TimeRangeHelper. A
 * change of the report-by choice resets the sort column to hours worked, whichever grouping is
 * picked. Each handler replies with an updated response code.
 */
using System;
using Pridavex.AppFoundation.Presentation;

using Pridavex.AppFoundation.Data;
using Pridavex.AppFoundation.Common;

using Pridavex.Model.Interaction;

using Pridavex.Reporting.Common;
using Pridavex.Reporting.Common.StandardReports;


namespace Pridavex.Reporting.ServiceDesk
{
    public class AddEditIncidentServiceHoursWorked: AddEditDialog
    {
        /// <summary>
        /// The handler below stores the same sort column for every member of this enum.
        /// </summary>
        internal enum ServiceHoursReportBy
        {
            ByTicket = 1,
            ByContributor = 2,
            ByOrganization = 3
        };

        /// <summary>
        /// The numeric value is what lands in the SortColumn field of the record.
        /// </summary>
        internal enum ServiceHoursSortColumn
        {
            TicketNumber = 1,
            Summary = 2,
            HoursWorked = 3,
            Organization = 4,
            Contributor = 5,
            Contact = 6
        }

        public AddEditIncidentServiceHoursWorked()
        {
        }

        protected override void Dialog_Start()
        {
            base.Dialog_Start();

            // In Edit mode the stored times are left as loaded.
            if (Mode == AddEditModeType.Add)
            {
                RootDataRecord.Add("StartDateTime", DateTime.Now);
                RootDataRecord.Add("EndDateTime", DateTime.Now);
            }

            // Applies the time range type once on open, after the Add-mode defaults are in place.
            ProcessTimeRangeTypeChange();
        }

        [InteractionControllerHandler("ReportByChanged", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_CHANGED)]
        void ProcessReportByTypeChange()
        {
            // Stores 3 for every report-by value, so any sort picked earlier is replaced on each
            // change.
            RootDataRecord.Add("SortColumn", (int)ServiceHoursSortColumn.HoursWorked);

            this.SetInteractionResponse(KS_RESPONSE_CODES.KS_RCD_UPDATED, true, true);
        }

        [InteractionControllerHandler("TimeRangeTypeChanged", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_CHANGED)]
        void ProcessTimeRangeTypeChange()
        {
            TimeRangeHelper timeRangeHelper = new TimeRangeHelper();
            // Time-range handling is delegated; this dialog only reports the update.
            timeRangeHelper.HandleTimeRangeTypeChange(Controls, RootDataRecord, true);

            this.SetInteractionResponse(KS_RESPONSE_CODES.KS_RCD_UPDATED, true, true);
        }
    }
}

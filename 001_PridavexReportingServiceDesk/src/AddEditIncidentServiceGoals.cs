/*
 * Drives the add/edit dialog for an incident service-goals report. On start it calls the base
 * start, seeds start and end times to now in Add mode, and applies the current time range type. It
 * then handles two change requests from the form. A change of the report-by choice picks a default
 * sort column for that choice and writes its number into the root record. A change of the time
 * range type is handed to TimeRangeHelper. Both handlers reply with an updated response code.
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
    public class AddEditIncidentServiceGoals : AddEditDialog
    {
        /// <summary>
        /// Values are cast straight from the integer ReportByType field, so these numbers must
        /// match what that field holds.
        /// </summary>
        internal enum ReportsByType
        {
            GoalsByTicket = 1,
            TicketNumber = 2
        };

        /// <summary>
        /// The numeric value, not the name, is what gets stored in the SortColumn field.
        /// </summary>
        internal enum SortColumn
        {
            TicketNumber = 1,
            Summary = 2,
            CreationDateTime = 3,
            GoalStatus = 4,
            GoalExceedDuration = 5,
            Assigneee = 6,
            Passed = 7,
            Failed = 8,
            GoalNotSet = 9
        }

        public AddEditIncidentServiceGoals()
        {
        }

        protected override void Dialog_Start()
        {
            // The base start runs first, so RootDataRecord and Mode are read only after it has
            // done its work.
            base.Dialog_Start();

            // Only new reports get both times set to the current moment; in Edit mode the loaded
            // values are kept.
            if (Mode == AddEditModeType.Add)
            {
                RootDataRecord.Add("StartDateTime", DateTime.Now);
                RootDataRecord.Add("EndDateTime", DateTime.Now);
            }

            // Called directly so the time-range controls match the record when the dialog opens,
            // not only after the user changes the type.
            ProcessTimeRangeTypeChange();
        }

        [InteractionControllerHandler("ReportByChanged", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_CHANGED)]
        void ProcessReportByTypeChange()
        {
            ReportsByType reportsType = (ReportsByType)RootDataRecord.GetIntField("ReportByType");
            // Fallback for any ReportByType value other than 1 or 2; for example 0 stores 5.
            SortColumn sortColumn = SortColumn.GoalExceedDuration;

            // Example: ReportByType 1 stores SortColumn 4, and ReportByType 2 stores 6.
            switch (reportsType)
            {
                case ReportsByType.GoalsByTicket:
                    sortColumn = SortColumn.GoalStatus;
                    break;
                   
                case ReportsByType.TicketNumber:
                    sortColumn = SortColumn.Assigneee;
                    break;
            }

            // The enum is cast to int, so the record holds the plain number.
            RootDataRecord.Add("SortColumn", (int)sortColumn);

            this.SetInteractionResponse(KS_RESPONSE_CODES.KS_RCD_UPDATED, true, true);
        }

        [InteractionControllerHandler("TimeRangeTypeChanged", KS_REQUEST_ACTION_CMD_TYPES.KS_ACMD_CHANGED)]
        void ProcessTimeRangeTypeChange()
        {
            TimeRangeHelper timeRangeHelper = new TimeRangeHelper();
            // The helper gets the dialog's controls and the root record together, so it works from
            // the time range type held in that record.
            timeRangeHelper.HandleTimeRangeTypeChange(Controls, RootDataRecord, true);

            this.SetInteractionResponse(KS_RESPONSE_CODES.KS_RCD_UPDATED, true, true);
        }

    }
}

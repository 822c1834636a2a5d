/*
 * Backs the add/edit dialog for an incident report. On start, a new report gets the current time
 * for both ends of its range, and then the time-range and category handlers are called once so
 * that their control updates also apply when the dialog opens. The assignee, status, priority and
 * category lists are each filled by a handler keyed to a field of EditReportDetail. Each handler
 * runs a select command for the current partition and passes the header's language and scope ids.
 * Selected multi-value entries are read from the root data record and joined into comma-separated
 * strings.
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
    public class AddEditIncident
        : AddEditDialog
    {

        #region Constructors

        public AddEditIncident()
        {

        }

        #endregion

        #region Methods

        protected override void Dialog_Start()
        {
            base.Dialog_Start();
            // In Add mode both ends of the range start at the current time, while an edited report
            // keeps its saved values. The two handlers below are called directly rather than by an
            // event, so the tab and time-range controls are set up on the first pass too.
            if (base.Mode == AddEditModeType.Add)
            {
                RootDataRecord.Add("StartDateTime", DateTime.Now);
                RootDataRecord.Add("EndDateTime", DateTime.Now);
            }
            ProcessTimeRangeTypeChange();
            ProcessCategoryChanged();
        }

        /// <summary>
        /// Registered as the determineValues handler for AssigneeFilter on EditReportDetail, so the
        /// framework calls it for that field's choices, and the rows the command returns become the
        /// list as they are.
        /// </summary>
        [ConstrainedStringDataHandler("EditReportDetail", "AssigneeFilter", ConstrainedStringDataEventType.determineValues)]
        protected FieldValidValueCollection GetAssignees()
        {
            SelectIncidentAssignees command = new SelectIncidentAssignees(this.PartitionId, 0/*Not used for this reports*/, (int)AdminId, hermes.HermesHeader.langId, hermes.HermesHeader.ScopeID);
            return DataHelper.ExecuteFieldValidValues(command);

        }

        [ConstrainedStringDataHandler("EditReportDetail", "StatusFilter", ConstrainedStringDataEventType.determineValues)]
        protected FieldValidValueCollection GetStatusFilters()
        {
            SelectStatusFilters command = new SelectStatusFilters(this.PartitionId, 0/*Not used for this reports*/, hermes.HermesHeader.ScopeID, hermes.HermesHeader.langId);
            return DataHelper.ExecuteFieldValidValues(command);
        }

        [ConstrainedStringDataHandler("EditReportDetail", "PriorityFilter", ConstrainedStringDataEventType.determineValues)]
        protected FieldValidValueCollection GetPriorityFilters()
        {
            SelectPriorityFilters command = new SelectPriorityFilters(this.PartitionId, 0/*Not used for this reports*/, hermes.HermesHeader.ScopeID, hermes.HermesHeader.langId);
            return DataHelper.ExecuteFieldValidValues(command);
        }

        [ConstrainedStringDataHandler("EditReportDetail", "CategoryFilter", ConstrainedStringDataEventType.determineValues)]
        protected FieldValidValueCollection GetCategoryFilters()
        {
            SelectCategoryFilters command = new SelectCategoryFilters(this.PartitionId, 0/*Not used for this reports*/, hermes.HermesHeader.ScopeID, hermes.HermesHeader.langId);
            return DataHelper.ExecuteFieldValidValues(command);
        }

        [InteractionControllerHandler("OnCategorySelected", KS_REQUEST_ACTION_CMD_TYPES.VALUE_CHANGED)]
        private void ProcessCategoryChanged()
        {
            // Joins the chosen categories, for example "3,7". When nothing is chosen the string
            // falls back to "*".
            string selectedCategory= GetSelectedCategories();
            if (string.IsNullOrEmpty(selectedCategory))
            {
                selectedCategory = "*";
            }
            
            // Whatever the selection, the Parameters tab is made active and success is reported.
            ViewTabstripContainer tabstrip = Controls.Find<ViewTabstripContainer>("EditReportTabstrip");
            tabstrip.SetActiveTab("Parameters");
            SetInteractionResponse(KS_RESPONSE_CODES.REQUEST_SUCCESS, true, true);
        }


        [InteractionControllerHandler("TimeRangeTypeChanged", KS_REQUEST_ACTION_CMD_TYPES.VALUE_CHANGED)]
        private void ProcessTimeRangeTypeChange()
        {
            // TimeRangeHelper applies the selected range type to the controls and the root record.
            TimeRangeHelper helper = new TimeRangeHelper();
            helper.HandleTimeRangeTypeChange(Controls, RootDataRecord, true/*Report is SQLServerScopeSelectable*/);
            SetInteractionResponse(KS_RESPONSE_CODES.REQUEST_SUCCESS, true, true);
        }

        /// <summary>
        /// Joins the non-empty values of the named field with commas. For example, the values "",
        /// "A" and "B" give "A,B", and a field that is absent from the root record gives an empty
        /// string.
        /// </summary>
        private string GetSelectedValuesFromMVCSF(string controlName)
        {
            string value = string.Empty;
            Pridavex.Model.Interaction.DataField df = RootDataRecord.Find<Pridavex.Model.Interaction.DataField>(controlName);
            if (df != null)
            {
                foreach (Pridavex.Model.Interaction.FieldValue fval in df.FieldValue)
                {
                    if (!string.IsNullOrEmpty(fval.value))
                    {
                        if (value.Length > 0) { value += ","; }
                        value += fval.value;
                    }
                }   
            }
            return value;
        }


        /// <summary>
        /// Does the same joining but is fixed to CategoryFilter, and it assumes that field exists
        /// in the root record.
        /// </summary>
        private string GetSelectedCategories()
        {
            string value = string.Empty;
            Pridavex.Model.Interaction.DataField df = RootDataRecord.Find<Pridavex.Model.Interaction.DataField>("CategoryFilter");
            foreach (Pridavex.Model.Interaction.FieldValue fval in df.FieldValue)
            {
                if (!string.IsNullOrEmpty(fval.value))
                {
                    if (value.Length > 0) { value += ","; }
                    value += fval.value;
                }
            }
            return value;
        }

        #endregion
    }
}

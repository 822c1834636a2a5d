/*
 * Backs the add/edit dialog for a custom ticket report, where every choice list is scoped to one
 * service desk. The desk id is held in a lazily filled field. A new report reads as -1 unless the
 * desk list has set a default, an edited report reads the id from its saved ServiceDeskFilter
 * parameter, and a desk change overwrites it directly. Status, priority, category, assignee and
 * ticket-field lists are each loaded for that id. A desk change reloads all five into the
 * EditReportDetail field definitions. Validation caps the ticket-field selection at six before
 * deferring to the base rules.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Web;
using Pridavex.Reporting.Common.StandardReports;
using Pridavex.AppFoundation.Presentation;
using Pridavex.AppFoundation.Data;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;
using Pridavex.Reporting.Common;
using Pridavex.Reporting.Common.Models;
using System.Data.SqlClient;

namespace Pridavex.Reporting.ServiceDesk
{
    public class AddEditIncidentCustom
        : AddEditDialog
    {
        #region Constructors

        public AddEditIncidentCustom()
        {
            
        }

        #endregion

        #region Properties

        /// <summary>
        /// Backing field for ServiceDeskID, where null means not yet resolved. GetServiceDesks and
        /// ProcessServiceDeskChange write it directly and bypass the getter's lookup.
        /// </summary>
        private decimal? serviceDeskID;
        private decimal ServiceDeskID
        {
            get
            {
                // The id is resolved once and then cached. Add mode gives -1. Otherwise the last
                // report parameter named ServiceDeskFilter is parsed, so a saved value of "4"
                // gives 4. decimal.Parse throws on a non-numeric value, and if no such parameter
                // exists the field stays null and the cast below throws InvalidOperationException.
                if (serviceDeskID == null)
                {
                    if (Mode == AddEditModeType.Add)
                    {
                        serviceDeskID = -1;
                    }
                    else
                    {
                        foreach (ParameterInstance pi in this.ReportInstance.Parameters)
                        {                            
                            if (pi.Name == "ServiceDeskFilter")
                            {
                                serviceDeskID = decimal.Parse(pi.Value);
                            }
                        }
                    }
                }
                return (decimal)serviceDeskID;
            }
        }
        #endregion

        #region Methods
        
        protected override void Dialog_Start()
        {
            base.Dialog_Start();
            if (Mode == AddEditModeType.Add)
            {
                RootDataRecord.Add("StartDateTime", DateTime.Now);
                RootDataRecord.Add("EndDateTime", DateTime.Now);
            }
            // This reads the backing field, not the property, so the desk is copied into the form
            // only when it is already resolved. An unresolved id triggers no parameter lookup
            // here.
            if (serviceDeskID != null)
            {
                RootDataRecord["ServiceDeskFilter"] = serviceDeskID.Value.ToString();
            }

            ProcessTimeRangeTypeChange();
            ProcessCategoryChanged();
            
        }

        protected override bool ValidateReportParameters()
        {
            Pridavex.Model.Interaction.DataField df = RootDataRecord.Find<Pridavex.Model.Interaction.DataField>("TicketFields");
            // More than six ticket fields fails with a message on that field and skips base
            // validation, so seven selections fail and six pass.
            if (df.FieldValue.Count > 6)
            {
                df.validationMessage = "Custom Ticket Reports must not contain more than six ticket fields.";
                return false;
            }
            return base.ValidateReportParameters();
        }

        [ConstrainedStringDataHandler("EditReportDetail", "ServiceDeskFilter", ConstrainedStringDataEventType.determineValues)]
        protected FieldValidValueCollection GetServiceDesks()
        {
            MetaObjectType metaObject = MetaObjects.Find<MetaObjectType>("EditReportDetail");
            ConstrainedStringField fieldDef = metaObject.Find<ConstrainedStringField>("ServiceDeskFilter");
            // The field definition's own collection is appended to and returned, so any statically
            // defined entries stay at the front ahead of the queried desks.
            FieldValidValueCollection validValues = fieldDef.FieldValidValue;

            // AppSessionId must be a decimal string, or decimal.Parse throws before the query
            // runs.
            SelectServiceDesk cmd = new SelectServiceDesk(hermes.HermesHeader.ScopeID, Decimal.Parse(hermes.HermesHeader.AppSessionId));
            cmd.Connection = ADODataManager.ADOConnection;
            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                int nameIdx = reader.GetOrdinal("id");
                int refIdx = reader.GetOrdinal("ref");
                int defaultFlag = reader.GetOrdinal("defaultServDeskDefnFlag");
                while (reader.Read())
                {
                    // The "id" column supplies the option value, stored as text, and the "ref"
                    // column supplies its label.
                    decimal id = reader.GetDecimal(nameIdx);
                    string name = reader.GetString(refIdx);

                    // A new report starts on the default desk (a null flag counts as not default; if
                    // several rows are flagged, the last one read); an edited one keeps its own.
                    if (Mode == AddEditModeType.Add && !reader.IsDBNull(defaultFlag) && reader.GetString(defaultFlag) == "Y")
                    {
                        serviceDeskID = id;
                    }

                    validValues.Add(new FieldValidValue(name, id.ToString()));
                }
                reader.Close();
            }
            return validValues;
        }

        [ConstrainedStringDataHandler("EditReportDetail", "TicketFields", ConstrainedStringDataEventType.determineValues)]
        protected FieldValidValueCollection GetTicketFields()
        {
            MetaObjectType metaObject = MetaObjects.Find<MetaObjectType>("EditReportDetail");
            MultiValueConstrainedStringField fieldDef = metaObject.Find<MultiValueConstrainedStringField>("TicketFields");

            decimal test;
            // Removes every entry whose value parses as a decimal, which is the form custom-field
            // ids take when they are added below. Reloading after a desk change therefore replaces
            // the previous desk's fields rather than piling them up, while non-numeric entries
            // stay. The index advances only when nothing is removed, because RemoveAt shifts the
            // next item into slot i. For example, "Ref", "Status", "12", "15" becomes "Ref",
            // "Status".
            for (int i = 0; i < fieldDef.FieldValidValue.Count; )
            {
                if (decimal.TryParse(fieldDef.FieldValidValue[i].value, out test))
                {
                    fieldDef.FieldValidValue.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            // Custom fields are loaded for the current desk and role, so in Add mode before any
            // desk is known the query uses -1. Each one is added with its caption as label and its
            // id as text.
            SelectCustomFields cmd = new SelectCustomFields(ServiceDeskID, hermes.HermesHeader.RoleID);
            cmd.Connection = ADODataManager.ADOConnection;
            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                int nameIdx = reader.GetOrdinal("Caption");
                int idIdx = reader.GetOrdinal("id");
                while (reader.Read())
                {
                    fieldDef.FieldValidValue.Add(new FieldValidValue(reader.GetString(nameIdx), reader.GetDecimal(idIdx).ToString()));
                }
                reader.Close();
            }
            // Returns the definition's own collection, which this method has already changed in
            // place.
            return fieldDef.FieldValidValue;
        }

        [ConstrainedStringDataHandler("EditReportDetail", "AssigneeFilter", ConstrainedStringDataEventType.determineValues)]
        protected FieldValidValueCollection GetAssignees()
        {
            // Unlike the plain incident dialog, these queries pass the resolved desk id, and
            // reading it runs the ServiceDeskID getter if the id is not yet resolved.
            SelectIncidentAssignees command = new SelectIncidentAssignees(this.PartitionId, this.ServiceDeskID, (int)AdminId, hermes.HermesHeader.langId, hermes.HermesHeader.ScopeID);
            return DataHelper.ExecuteFieldValidValues(command);
        }

        [ConstrainedStringDataHandler("EditReportDetail", "StatusFilter", ConstrainedStringDataEventType.determineValues)]
        protected FieldValidValueCollection GetStatusFilters()
        {
            SelectStatusFilters command = new SelectStatusFilters(this.PartitionId, ServiceDeskID, hermes.HermesHeader.ScopeID, hermes.HermesHeader.langId);
            return DataHelper.ExecuteFieldValidValues(command);
        }

        [ConstrainedStringDataHandler("EditReportDetail", "PriorityFilter", ConstrainedStringDataEventType.determineValues)]
        protected FieldValidValueCollection GetPriorityFilters()
        {
            SelectPriorityFilters command = new SelectPriorityFilters(this.PartitionId, ServiceDeskID, hermes.HermesHeader.ScopeID, hermes.HermesHeader.langId);
            return DataHelper.ExecuteFieldValidValues(command);
        }

        [ConstrainedStringDataHandler("EditReportDetail", "CategoryFilter", ConstrainedStringDataEventType.determineValues)]
        protected FieldValidValueCollection GetCategoryFilters()
        {
            SelectCategoryFilters command = new SelectCategoryFilters(this.PartitionId, ServiceDeskID, hermes.HermesHeader.ScopeID, hermes.HermesHeader.langId);
            return DataHelper.ExecuteFieldValidValues(command);
        }

        [InteractionControllerHandler("ServiceDeskChanged", KS_REQUEST_ACTION_CMD_TYPES.VALUE_CHANGED)]
        private void ProcessServiceDeskChange()
        {
            // Writes the backing field directly so that the new desk replaces any cached id. It
            // must be set before OnServiceDeskChanged, whose loaders all read ServiceDeskID.
            serviceDeskID = RootDataRecord.GetNumberField("ServiceDeskFilter");
            OnServiceDeskChanged();
        }

        [InteractionControllerHandler("OnCategorySelected", KS_REQUEST_ACTION_CMD_TYPES.VALUE_CHANGED)]
        private void ProcessCategoryChanged()
        {
            // Joins the chosen categories, and with none chosen the string falls back to "*".
            string selectedCategory = GetSelectedCategories();
            if (string.IsNullOrEmpty(selectedCategory))
            {
                selectedCategory = "*";
            }

            // The Parameters tab is then made active and success is reported.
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

        private void OnServiceDeskChanged()
        {
            // Swaps freshly loaded valid values into each desk-dependent field definition: four
            // multi-value fields and the single-value AssigneeFilter. TicketFields gets back the
            // same collection that GetTicketFields edited in place.
            MetaObjectType metaObject = MetaObjects.Find<MetaObjectType>("EditReportDetail");

            MultiValueConstrainedStringField fieldDef = metaObject.Find<MultiValueConstrainedStringField>("StatusFilter");
            fieldDef.FieldValidValue = GetStatusFilters();

            fieldDef = metaObject.Find<MultiValueConstrainedStringField>("PriorityFilter");
            fieldDef.FieldValidValue = GetPriorityFilters();

            fieldDef = metaObject.Find<MultiValueConstrainedStringField>("CategoryFilter");
            fieldDef.FieldValidValue = GetCategoryFilters();

            fieldDef = metaObject.Find<MultiValueConstrainedStringField>("TicketFields");
            fieldDef.FieldValidValue = GetTicketFields();

            ConstrainedStringField field = metaObject.Find<ConstrainedStringField>("AssigneeFilter");
            field.FieldValidValue = GetAssignees();

            // Returns the user to the Parameters tab once the lists are rebuilt.
            ViewTabstripContainer tabstrip = Controls.Find<ViewTabstripContainer>("EditReportTabstrip");
            tabstrip.SetActiveTab("Parameters");
            SetInteractionResponse(KS_RESPONSE_CODES.REQUEST_SUCCESS, true, true);
        }

        /// <summary>
        /// Joins the non-empty values of the named field with commas. For example, "", "A" and "B"
        /// give "A,B", and a missing field gives an empty string.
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

/*
 * Adds a note to the service desk task picked in a task list, by writing it onto the task's
 * incident. Reading ServiceDeskID loads the first marked task row and caches the row, the task id
 * and the incident number. The status list, field defaults and SaveData all rely on those cached
 * values, so that property must be read before saving. ModifyControls and Validate show, require
 * and check the hours and start-time fields from the auto-clock setting and role permissions.
 * SaveData builds one Note and sends the incident to the incident update.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;

using Hermes;

using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using Pridavex.Reporting.Common;
using Pridavex.AppFoundation;
using Pridavex.AppFoundation.Presentation;
using Pridavex.ServiceDesk;

namespace MaintServDesk
{
    public class rAddTaskNote : TaskBase
    {
        private string sTaskID;
        /// <summary>
        /// Marked task row cached by the ServiceDeskID getter; SaveData reads its taskSequence
        /// column.
        /// </summary>
        private DataRow markedRow;
        /// <summary>
        /// Set by OnStart and not reset anywhere in this class. While true, TranslateFieldValue
        /// supplies default values for status, percent complete and start time.
        /// </summary>
        private bool isStart = false;
	
        public rAddTaskNote() : base("rAddTaskNote.xml") { }
        protected override void OnStart()
        {
            // Set before calling the base so that field values translated during base start-up
            // already see the flag.
            this.isStart = true;
            base.OnStart();
        }

        protected override decimal ServiceDeskID
        {
            // The getter has side effects. Each read refreshes the cached row, the task id and the
            // incident number, then runs a query.
            get
            {
                DataTable dt = GetMarkedRows("kasadmin.vbo_SDTasks_List", "vbo_SDTasks_List");
                // Only the first marked row is used. An empty selection makes this index throw.
                this.markedRow = dt.Rows[0];
                this.sCurrentIncidentNo = markedRow["incident_ref"].ToString();
                this.sTaskID = markedRow["id"].ToString();
                // The parameter is added just before ExecuteScalar, which consumes it. The scalar
                // must be a boxed decimal, or the cast throws.
                ADODataManager.AddParameter("@TaskID", SqlDbType.NVarChar, ParameterDirection.Input, 26, sTaskID);
                return (decimal)ADODataManager.ExecuteScalar("SELECT orgServDeskDefnFK FROM kasadmin.sdTaskDetail WHERE id=@TaskID AND partitionid=" + hermes.HermesHeader.PartitionId, CommandType.Text);
            }
        }

        protected override void ModifyControls()
        {
            Field cboTaskNo = FindMetaField("cboTaskNo");
            // The task and incident numbers come from the marked row, so the user is not asked for
            // them.
            cboTaskNo.visible = false;

            Field txtIncidentNo = FindMetaField("txtIncidentNo");
            txtIncidentNo.visible = false;

            ViewContainerBase parentContainer;
            ViewComponent woSection = Form.FindControl("secWorkOrder", out parentContainer);
            if (woSection != null)
            {
                ViewSectionContainer section = parentContainer as ViewSectionContainer;
                // The work order section is removed from its parent container rather than hidden.
                section.Items.Remove(woSection);
            }

            Field hoursField = FindMetaField("actHours");
            Field timeField = FindMetaField("dtStarted");


            // With the auto clock on, SaveData works out hours and timestamp itself, so both
            // inputs are hidden.
            if (ServiceDesk.AutoSaveClock)
            {
                hoursField.visible = false;
                timeField.visible = false;
            }
            else
            {
                // NoAccess hides the field. MustCreate makes it required and keeps the form's own
                // visibility. Any other access shows it as optional. The start-time field below
                // follows the same mapping.
                AccessType hoursAccess = HoursWorkedRolePermissionInfo;
                if (hoursAccess == AccessType.NoAccess)
                {
                    hoursField.visible = false;
                }
                else if (hoursAccess == AccessType.MustCreate)
                {
                    hoursField.required = true;
                }
                else
                {
                    hoursField.visible = true;
                    hoursField.required = false;
                }

                AccessType timeAccess = NoteTimeRolePermissionInfo;
                if (timeAccess == AccessType.NoAccess)
                {
                    timeField.visible = false;
                }
                else if (timeAccess == AccessType.MustCreate)
                {
                    timeField.required = true;
                }
                else
                {
                    timeField.visible = true;
                    timeField.required = false;
                }
            }

            // The base runs after these adjustments.
            base.ModifyControls();
        }

        protected override LIST ReadDataList(string fieldName, string sDataSourceName, string dataSourceNameColumn, string dataSourceValueColumn, bool usePartitionId, ref string currentValue)
        {
            // Status choices are limited to the statuses defined for this task's service desk. All
            // other lists come from the base.
            if (fieldName.Equals("cboStatus"))
            {
                LIST classList = new LIST();
                // ServiceDeskID is evaluated as an argument, so its own @TaskID query finishes
                // before this parameter is added.
                ADODataManager.AddParameter("@ServiceDeskID", SqlDbType.NVarChar, ParameterDirection.Input, 26, ServiceDeskID);
                DataSet listResults = ADODataManager.ExecuteDataSet("SELECT * FROM kasadmin.sdTaskStatus WHERE orgServDeskDefnFK=@ServiceDeskID AND partitionid=" + hermes.HermesHeader.PartitionId, CommandType.Text);
                DataTable dtList = listResults.Tables[0];
                foreach (DataRow drStatus in dtList.Rows)
                {
                    // Each status row contributes its codeRef and id.
                    classList.AddItem(drStatus["codeRef"].ToString(), drStatus["id"].ToString());
                }

                return classList;
            }

            return base.ReadDataList(fieldName, sDataSourceName, dataSourceNameColumn, dataSourceValueColumn, usePartitionId, ref currentValue);
        }

        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            // The marked rows are fetched again on every call, including for fields that don't use
            // them.
            DataTable dt = GetMarkedRows("kasadmin.vbo_SDTasks_List", "vbo_SDTasks_List");
            DataRow dr = dt.Rows[0];

            if (fieldName.Equals("txtIncidentNo"))
            {
                return dr["incident_ref"].ToString();
            }
            else if (fieldName.Equals("txtTaskNo"))
            {
                return dr["ref"].ToString();
            }
            else if (fieldName.Equals("cboTaskNo"))
            {
                return dr["ref"].ToString();
            }
            else if (fieldName.Equals("id"))
            {
                return dr["id"].ToString();
            }
            else if (fieldName.Equals("ref"))
            {
                return dr["ref"].ToString();
            }
            else if (fieldName.Equals("TaskRef"))
            {
                // TaskRef and TaskStatusFK take the values the user edited in the matching combos.
                return GetValueFromUpdatedFieldCollection("cboTaskNo");
            }
            else if (fieldName.Equals("TaskStatusFK"))
            {
                return GetValueFromUpdatedFieldCollection("cboStatus");
            }
            else if (fieldName.Equals("cboStatus"))
            {
                if (this.isStart)
                {
                    // The status, percent and start-time branches return row values or the current
                    // time only when isStart is true. Otherwise they fall through to the base.
                    return dr["task_status_id"].ToString();
                }
            }
            else if (fieldName.Equals("percentComplete"))
            {
                if (this.isStart)
                {
                    return dr["percentComplete"].ToString();
                }
            }
            else if (fieldName.Equals("dtStarted"))
            {
                if (this.isStart)
                {
                    return System.DateTime.Now;
                }
            }

            return base.TranslateFieldValue(fieldName, fromControl, value);
        }

        protected override bool Validate()
        {
            // Base validation runs first. The checks below only add errors and never clear an
            // earlier failure.
            bool bValid = base.Validate();

            // Additional validation
            Field hoursField = FindMetaField("actHours");
            Field timeField = FindMetaField("dtStarted");

            // Hidden fields are not checked.
            if (hoursField.visible)
            {
                if (GetValueFromUpdatedFieldCollection("chkBillable").Equals("Y"))
                {
                    decimal decTime;
                    // A billable note needs parseable, non-zero hours. For example, "0" or "abc"
                    // fails, while "0.25" or even "-1" passes.
                    if (!decimal.TryParse(GetValueFromUpdatedFieldCollection("actHours"), out decTime) ||
                        decTime == 0)
                    {
                        AddValidationError("actHours", GetMessage("BillingTimeRequired"));
                        bValid = false;
                    }
                }

                AccessType hoursAccess = HoursWorkedRolePermissionInfo;
                if (hoursAccess == AccessType.MustCreate)
                {
                    decimal decTime;
                    // With MustCreate, the same test runs again, so one bad value can add two
                    // errors to actHours.
                    if (!decimal.TryParse(GetValueFromUpdatedFieldCollection("actHours"), out decTime) || decTime == 0)
                    {
                        AddValidationError("actHours", GetMessage("HoursWorkedRequired"));
                        bValid = false;
                    }
                }
            }

            if (timeField.visible)
            {
                DateTime dtTime;
                // Any string DateTime.TryParse accepts passes. Nothing checks the range.
                if (!DateTime.TryParse(GetValueFromUpdatedFieldCollection("dtStarted"), out dtTime))
                {
                    AddValidationError("dtStarted", GetMessage("InvalidTime"));
                    bValid = false;
                }
            }

            return bValid;
        }

        protected override int SaveData()
        {
            rGetIncident getIncident = new rGetIncident(this);
            // Uses the incident number cached by the ServiceDeskID getter.
            Incident sdIncident = getIncident.GetIncident(this.sCurrentIncidentNo, true);

            Note note = new Note();
            note.Text = GetValueFromUpdatedFieldCollection("txtNote");
            if (GetValueFromUpdatedFieldCollection("chkNoteSuppressed").Equals("Y"))
            {
                note.SuppressNotify = true;
            }
            else
            {
                note.SuppressNotify = false;
            }
            // The Specified flags follow the XmlSerializer convention that optional value-type
            // members are written only when their flag is true.
            note.SuppressNotifySpecified = true;

            if (GetValueFromUpdatedFieldCollection("chkNoteHidden").Equals("Y"))
            {
                note.Hidden = true;
            }
            else
            {
                note.Hidden = false;
            }

            // Parse throws if dtStarted does not hold a parseable date. Validate checks it only
            // while the field is visible.
            DateTime dtNote = System.DateTime.Parse(GetValueFromUpdatedFieldCollection("dtStarted"));
            if (ServiceDesk.AutoSaveClock)
            {
                // Elapsed hours run from the start time to now. For example, a start at 09:00 and
                // a save at 10:30 give 1.5.
                note.HoursWorked = (decimal)System.DateTime.Now.Subtract(dtNote).TotalHours;
                note.Timestamp = DateTime.Now;
            }
            else
            {
                // In manual mode the hours are set only when the text parses; otherwise
                // HoursWorked keeps its default. The timestamp is the entered start time.
                if (!String.IsNullOrEmpty(GetValueFromUpdatedFieldCollection("actHours")))
                {
                    decimal hoursWorked;
                    if (decimal.TryParse(GetValueFromUpdatedFieldCollection("actHours"), out hoursWorked))
                        note.HoursWorked = hoursWorked;
                }
                note.Timestamp = dtNote;
            }
            note.HoursWorkedSpecified = true;
            note.TimestampSpecified = true;

            note.User = UserName;

            if (GetValueFromUpdatedFieldCollection("chkBillable").Equals("Y"))
            {
                note.Billable = true;
            }
            else
            {
                note.Billable = false;
            }
            note.BillableSpecified = true;

            // Links the note to the task by its sequence number in the incident. This needs
            // markedRow to have been loaded.
            note.TaskNumber = int.Parse(markedRow["taskSequence"].ToString());
            note.TaskNumberSpecified = true;

            Note[] noteArray = { note };
            // The incident's notes are replaced by this single note, so the update carries only
            // the new note.
            sdIncident.Notes = noteArray;

            rUpdateIncident updateIncident = new rUpdateIncident(this);
            bool bIgnored;
            // The out flag is not used.
            updateIncident.UpdateIncident(sdIncident, out bIgnored);

            return base.SaveData();
        }
    }
}

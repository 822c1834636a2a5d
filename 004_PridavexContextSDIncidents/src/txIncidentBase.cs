using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Hermes;
using Pridavex.AppFoundation.Common;
using Pridavex.KID;
using Pridavex.Model;
using Pridavex.Model.Interaction;
using Pridavex.Scripting;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Common;

namespace Pridavex.Context.SDIncidents
{
    /// <summary>
    /// The rules every ticket transaction shares: the ticket number from the desk's sequence, the
    /// desk's defaults and policy, due dates and stage goals within the policy's coverage, stage
    /// changes with their entry and exit procedures, the scheduled escalation and goal procedures,
    /// notes (the automatic change note among them) and read flags.
    /// </summary>
    public class txIncidentBase : KTransactionEngine
    {
        public const string CRLF = "\r\n";

        /// <summary>The ticket's stage before the change, when the caller knows it; NILL_FKEY otherwise.</summary>
        protected decimal currentStageFK = PridavexID.NILL_FKEY;

        /// <summary>Set when a goal time was set anew, so that the ticket goal procedure is scheduled for it.</summary>
        public bool ticketGoalTimeReset;

        public txIncidentBase() { }

        public txIncidentBase(decimal idEffective, decimal idPartition, decimal idTransaction)
            : base(idEffective, idPartition, idTransaction) { }

        public txIncidentBase(decimal idEffective, decimal idPartition, decimal idTransaction, KContextDetailSet cxTarget)
            : base(idEffective, idPartition, idTransaction, cxTarget) { }

        /// <summary>True while tickets are being merged.</summary>
        public bool InMergeTicket { get; set; }

        public decimal RandomId { get { return Hermes.Util.GetKID(); } }

        #region Desk, defaults and sequence

        public dsSDIncidents.OrgServDeskDefnRow GetServDeskDefnRow(DataTable table, object deskFK, decimal partitionId)
        {
            if (deskFK == null || deskFK is DBNull)
                return null;
            return (dsSDIncidents.OrgServDeskDefnRow)LocateFirst(table, "ID", deskFK, partitionId);
        }

        /// <summary>The flags a new ticket starts with.</summary>
        public void InitializeIncident(dsSDIncidents.SDIncidentRow row)
        {
            DefaultDataRowFields(row);
            foreach (string flag in new[] { "incidentClosedFlag", "sdArchieveFlag", "goalExceedFlag", "escProcAssignedFlag", "goalProcAssignedFlag", "systemGenFlag", "notificationFlag" })
                if (row.IsNull(flag))
                    row[flag] = "N";
            if (row.IschangeMaskNull())
                row.changeMask = new string('0', 40);
            if (row.IscreationDateTimeNull())
                row.creationDateTime = DateTime.Now;
        }

        /// <summary>The ticket number: the one the input gives, else the next of the desk's sequence in the desk's prefix.</summary>
        public string GetSequence(dsSDIncidents.OrgServDeskDefnRow defnRow, TransactionColumn column)
        {
            string given = GetColumnText(column);
            if (!string.IsNullOrEmpty(given) && given != Hermes.Util.XmlNullValue)
                return given;
            return GetSequence(defnRow);
        }

        public string GetSequence(dsSDIncidents.OrgServDeskDefnRow defnRow)
        {
            decimal next;
            using (var command = new SqlCommand("dbo.sp_GetNextSequence", ConnAsHdm) { CommandType = CommandType.StoredProcedure })
            {
                command.Parameters.AddWithValue("@SEQUENCESTR", defnRow.IssequenceNameNull() ? defnRow._ref : defnRow.sequenceName);
                SqlParameter output = command.Parameters.Add("@NEXTSEQUENCE", SqlDbType.Decimal);
                output.Precision = 10;
                output.Direction = ParameterDirection.Output;
                ConnVerify();
                command.ExecuteNonQuery();
                next = Convert.ToDecimal(output.Value, CultureInfo.InvariantCulture);
            }
            string prefix = defnRow.IssdPrefixNull() ? "" : defnRow.sdPrefix;
            if (prefix.IndexOf('{') < 0)
                return prefix + next.ToString("000000", CultureInfo.InvariantCulture);
            DateTime now = DateTime.Now;
            return Regex.Replace(prefix, @"\{([^}]+)\}", m =>
            {
                string key = m.Groups[1].Value;
                if (key[0] == 'N' || char.IsDigit(key[0]))
                    return next.ToString(key, CultureInfo.InvariantCulture);
                return "yMdHms".IndexOf(key[0]) >= 0 ? now.ToString(key, CultureInfo.InvariantCulture) : "";
            });
        }

        /// <summary>Saves the context; a failure is logged with the ticket number and passed on.</summary>
        public void contextSave(KContextDetailSet cxTarget, decimal partitionId, string ticketNumber)
        {
            try
            {
                cxTarget.ContextSave();
            }
            catch (Exception ex)
            {
                CommonFunctions.LogException(partitionId, ex, string.Format("Failed to save ticket {0}", ticketNumber));
                throw;
            }
        }

        /// <summary>
        /// The policy of the desk that matches the ticket: an association of the desk with the ticket's machine group,
        /// else with its organization, else the desk's default policy; NILL_FKEY when none.
        /// </summary>
        public decimal AssignMatchingPolicy(dsSDIncidents.SDIncidentRow row, dsSDIncidents.OrgServDeskDefnRow defnRow)
        {
            var ds = (dsSDIncidents)row.Table.DataSet;
            FillRelatedTable(ds.SDPolicyAssoc, "orgServDeskDefnFK", defnRow.id.ToString(CultureInfo.InvariantCulture), PartitionId, false);
            dsSDIncidents.SDPolicyAssocRow[] assocs = ds.SDPolicyAssoc.Cast<dsSDIncidents.SDPolicyAssocRow>()
                .Where(a => a.RowState != DataRowState.Deleted && !a.IssdPolicyFKNull() && a.orgServDeskDefnFK == defnRow.id).ToArray();
            dsSDIncidents.SDPolicyAssocRow match =
                assocs.FirstOrDefault(a => !row.IsmachineGroupFKNull() && !a.IssdMachineGroupFKNull() && a.sdMachineGroupFK == row.machineGroupFK)
                ?? assocs.FirstOrDefault(a => !row.IsorganizationFKNull() && !a.IsorganizationFKNull() && a.organizationFK == row.organizationFK);
            if (match != null)
                return match.sdPolicyFK;
            return defnRow.IsdefaultPolicyRuleFKNull() ? PridavexID.NILL_FKEY : defnRow.defaultPolicyRuleFK;
        }

        /// <summary>Fills what the ticket leaves empty from its desk: status, priority, severity, category and resolution.</summary>
        public void SetDefaults(dsSDIncidents.SDIncidentRow row, dsSDIncidents.OrgServDeskDefnRow defnRow)
        {
            foreach (string column in new[] { "sdStatusFK", "sdPriorityFK", "sdSeverityFK", "sdCategoryFK", "sdSolutionTypeFK" })
                if (row.IsNull(column) && !defnRow.IsNull(column))
                    row[column] = defnRow[column];
            if (row.IsincidentClosedFlagNull())
                row.incidentClosedFlag = "N";
        }

        #endregion

        #region Times and coverage

        private static TimeSpan ToSpan(int value, TimeInterval unit)
        {
            switch (unit)
            {
                case TimeInterval.Minutes: return TimeSpan.FromMinutes(value);
                case TimeInterval.Hours: return TimeSpan.FromHours(value);
                case TimeInterval.Days: return TimeSpan.FromDays(value);
                case TimeInterval.Weeks: return TimeSpan.FromDays(7 * value);
                case TimeInterval.Months: return TimeSpan.FromDays(30 * value);
                default: throw new ArgumentException(Util.GetMessage("TimeValueInvalid"), "unit");
            }
        }

        /// <summary>The time that lies that long after the start within the ticket's coverage (its policy's hours), else plainly after it.</summary>
        private DateTime AddInCoverage(dsSDIncidents.SDIncidentRow row, DateTime start, int value, TimeInterval unit)
        {
            TimeSpan span = ToSpan(value, unit);
            if (!row.IspolicyRuleFKNull())
            {
                bool exists;
                CoverageMap map = GetCoverageMap(ConnAsHdm, row.policyRuleFK, out exists);
                if (exists)
                    return unit >= TimeInterval.Days ? map.GetNextBusinessDay(start, span, map.hasHolidays())
                                                     : map.GetNextTime(start, span, row.orgServDeskDefnFK, map.hasHolidays());
            }
            return start.Add(span);
        }

        /// <summary>Sets the ticket's due date (from its creation for a new ticket, else from now), for the ticket goal procedure.</summary>
        public void SetTicketGoalTime(dsSDIncidents.SDIncidentRow row, int timeValue, TimeInterval timeUnit, bool newTicket)
        {
            if (timeValue <= 0)
                return;
            DateTime start = newTicket && !row.IscreationDateTimeNull() ? row.creationDateTime : DateTime.Now;
            row.expectedDueDate = AddInCoverage(row, start, timeValue, timeUnit);
            ticketGoalTimeReset = true;
        }

        /// <summary>Sets the stage goal time from now and moves the stage goal procedure to it.</summary>
        public void SetGoalTime(dsSDIncidents.SDIncidentRow row, int timeValue, TimeInterval timeUnit)
        {
            if (timeValue <= 0)
                return;
            row.currentStageGoalDateTime = AddInCoverage(row, DateTime.Now, timeValue, timeUnit);
            if (!row.IskprocGoalFKNull())
                Reschedule(row, row.kprocGoalFK, row.currentStageGoalDateTime, typeof(StageGoalMissed));
        }

        /// <summary>Sets the escalation time from now and moves the escalation procedure to it.</summary>
        public void SetEscalationTime(dsSDIncidents.SDIncidentRow row, int timeValue, TimeInterval timeUnit)
        {
            if (timeValue <= 0)
                return;
            row.currentStageEscDateTime = AddInCoverage(row, DateTime.Now, timeValue, timeUnit);
            if (!row.IskprocEscFKNull())
                Reschedule(row, row.kprocEscFK, row.currentStageEscDateTime, typeof(Escalation));
        }

        private void Reschedule(dsSDIncidents.SDIncidentRow row, decimal procedureId, DateTime when, Type procedureClass)
        {
            Pridavex.ScriptEngine.ScriptEngine.Cancel(ConnAsHdm, procedureClass, row.id, PartitionId);
            Pridavex.ScriptEngine.ScriptEngine.Schedule(ConnAsHdm, procedureClass, procedureId, row.id, PartitionId, when);
        }

        /// <summary>The seconds of the ticket's coverage between now and the time; 0 without coverage.</summary>
        public int CalculateRemainingTimeInCoverage(dsSDIncidents.SDIncidentRow row, DateTime until)
        {
            if (row.IspolicyRuleFKNull())
                return 0;
            bool exists;
            CoverageMap map = GetCoverageMap(ConnAsHdm, row.policyRuleFK, out exists);
            return exists ? (int)map.GetTimeRemainingInCoverage(until, map.hasHolidays()).TotalSeconds : 0;
        }

        /// <summary>The hours and holidays the policy covers (its hours-covered details).</summary>
        internal CoverageMap GetCoverageMap(SqlConnection connection, decimal policyFK, out bool coverageExists)
        {
            var map = new CoverageMap(policyFK, PartitionId);
            coverageExists = false;
            using (var command = new SqlCommand(
                @"SELECT d.ref AS Detail_Ref, h.ref AS Holiday_Ref, p.id AS policyFK, d.SDBegHour, d.SDEndHour, d.sdTimeZone AS SDTimeZone,
                         d.sdTimeZoneOffset, d.SDDaysCovered, h.holidayDate AS HolidayDate, h.holidayThruDate AS HolidayThruDate
                  FROM kasadmin.SDPolicy p
                  JOIN kasadmin.SDHoursDtl d ON d.SDHoursFK = p.SDHoursFK
                  LEFT JOIN dbo.Holiday h ON h.id = d.SDHoursHolidayFK
                  WHERE p.id = @policyFK", connection))
            {
                command.Parameters.AddWithValue("@policyFK", policyFK);
                if (connection.State != ConnectionState.Open)
                    connection.Open();
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        map.AddHoursCovered(new HoursCovered(reader));
                        coverageExists = true;
                    }
                }
            }
            return map;
        }

        #endregion

        #region Stages

        public dsSDIncidents.SDStageRow GetCurrentStage(dsSDIncidents.SDIncidentRow row)
        {
            if (row.IssdStageFKNull())
                return null;
            return (dsSDIncidents.SDStageRow)LocateFirst(((dsSDIncidents)row.Table.DataSet).SDStage, "ID", row.sdStageFK, PartitionId);
        }

        /// <summary>The desk's Begin stage.</summary>
        public dsSDIncidents.SDStageRow GetBeginingStageRow(DataTable stages, decimal partitionId, decimal deskFK)
        {
            FillRelatedTable(stages, "orgServDeskDefnFK", deskFK.ToString(CultureInfo.InvariantCulture), partitionId, false);
            return stages.Rows.Cast<dsSDIncidents.SDStageRow>().FirstOrDefault(s => s.RowState != DataRowState.Deleted
                && !s.IsorgServDeskDefnFKNull() && s.orgServDeskDefnFK == deskFK
                && !s.IsstageTranTypeNull() && s.stageTranType.Equals("Begin", StringComparison.OrdinalIgnoreCase));
        }

        public void ProcessStageChange(dsSDIncidents ds, cxSDIncidents cxTarget, dsSDIncidents.SDIncidentRow row, decimal? oldStageId,
            decimal newStageId, ref bool deleted, ref bool closedOrUnreachable)
        {
            var stage = (dsSDIncidents.SDStageRow)LocateFirst((ds ?? cxTarget.ContextContents).SDStage, "ID", newStageId, PartitionId);
            if (stage != null)
                ProcessStageChange(ds, cxTarget, row, oldStageId, stage, ref deleted, ref closedOrUnreachable);
        }

        /// <summary>
        /// Moves the ticket into the stage: runs the old stage's exit procedure, cancels its timed procedures, records the
        /// stage, runs the new stage's entry procedure, and closes the ticket when the stage is an End stage. A procedure
        /// may delete the ticket (deleted) or move it on.
        /// </summary>
        public void ProcessStageChange(dsSDIncidents ds, cxSDIncidents cxTarget, dsSDIncidents.SDIncidentRow row, decimal? oldStageId,
            dsSDIncidents.SDStageRow newStage, ref bool deleted, ref bool closedOrUnreachable)
        {
            ds = ds ?? cxTarget.ContextContents;
            if (oldStageId.HasValue)
            {
                var oldStage = (dsSDIncidents.SDStageRow)LocateFirst(ds.SDStage, "ID", oldStageId.Value, PartitionId);
                if (oldStage != null && !oldStage.IsexitKProcFKNull())
                    RunProcedure(cxTarget, row, oldStage.exitKProcFK, ref deleted);
                if (row.RowState != DataRowState.Added)
                {
                    CancelProcedure(cxTarget, row.id, typeof(Escalation));
                    CancelProcedure(cxTarget, row.id, typeof(StageGoalMissed));
                }
                row.previousStageFK = oldStageId.Value;
            }
            row.sdStageFK = newStage.id;
            row.currentStageFK = newStage.id;
            row.currentStageStartDateTime = DateTime.Now;
            row.SetcurrentStageEscDateTimeNull();
            row.SetcurrentStageGoalDateTimeNull();
            row.SetescLevelNull();
            row.escProcAssignedFlag = "N";
            row.goalProcAssignedFlag = "N";
            if (!newStage.IsstageKProcFKNull())
                RunProcedure(cxTarget, row, newStage.stageKProcFK, ref deleted);
            if (!newStage.IsstageTranTypeNull() && newStage.stageTranType.Equals("End", StringComparison.OrdinalIgnoreCase))
            {
                if (row.IsclosedDateTimeNull())
                    row.closedDateTime = DateTime.Now;
                row.incidentClosedFlag = "Y";
                row.goalExceedFlag = "N";
                closedOrUnreachable = true;
            }
        }

        /// <summary>Prepares a stage procedure's context: the ticket is its instance.</summary>
        private class StageProcedure : IScriptContextInitializer
        {
            public Incident Incident;

            public void Initialize(Pridavex.Scripting.Context context)
            {
                context.Instance = Incident;
            }
        }

        /// <summary>Runs a procedure on the ticket; a failing procedure is logged and answered with a warning, and the ticket goes on.</summary>
        private void RunProcedure(cxSDIncidents cxTarget, dsSDIncidents.SDIncidentRow row, decimal procedureId, ref bool deleted)
        {
            var incident = new Incident(this, cxTarget, row);
            try
            {
                Pridavex.Scripting.Context context = Pridavex.ScriptEngine.ScriptEngine.RunProcedure(procedureId, new StageProcedure { Incident = incident });
                foreach (string warning in context.Warnings)
                    AddWarning(warning);
            }
            catch (Exception ex)
            {
                Exception cause = ex is System.Reflection.TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                CommonFunctions.LogException(PartitionId, cause, string.Format("The procedure {0} failed on ticket {1}", procedureId, row._ref));
                AddWarning(string.Format("The procedure {0} failed on ticket {1}: {2}", procedureId, row._ref, cause.Message));
            }
            if (incident.IncidentDeleted)
                deleted = true;
        }

        /// <summary>
        /// What every change of a ticket goes through: a stage that has not been entered yet is entered (with its
        /// procedures and timed procedures), a closing status closes the ticket, a goal set anew schedules the ticket goal
        /// procedure, the editor and time are recorded, the notes completed and the read flags set.
        /// </summary>
        public void ChangeIncidentCore(KContextDetailSet cxTarget, dsSDIncidents ds, DataTable dt, dsSDIncidents.SDIncidentRow row, out bool deleted)
        {
            deleted = false;
            bool closed = false;
            dsSDIncidents.OrgServDeskDefnRow defnRow = GetServDeskDefnRow(ds.OrgServDeskDefn, row.orgServDeskDefnFK, PartitionId);
            if (!row.IssdStageFKNull() && (row.IscurrentStageFKNull() || row.currentStageFK != row.sdStageFK))
            {
                decimal? oldStage = currentStageFK != PridavexID.NILL_FKEY ? currentStageFK
                                  : row.IscurrentStageFKNull() ? (decimal?)null : row.currentStageFK;
                var stage = (dsSDIncidents.SDStageRow)LocateFirst(ds.SDStage, "ID", row.sdStageFK, PartitionId);
                if (stage != null)
                {
                    ProcessStageChange(ds, (cxSDIncidents)cxTarget, row, oldStage, stage, ref deleted, ref closed);
                    if (!deleted && !closed)
                        ScheduleEscalationAndGoal((cxSDIncidents)cxTarget, row, stage);
                }
            }
            currentStageFK = PridavexID.NILL_FKEY;
            if (deleted)
                return;

            if (!row.IssdStatusFKNull())
            {
                var status = (dsSDIncidents.SDStatusRow)LocateFirst(ds.SDStatus, "ID", row.sdStatusFK, PartitionId);
                string statusRef = status == null ? "" : status._ref.ToLower();
                if (statusRef.EndsWith("||closed") || statusRef.EndsWith(".closed"))
                {
                    if (row.IsclosedDateTimeNull())
                        row.closedDateTime = DateTime.Now;
                    row.incidentClosedFlag = "Y";
                    row.goalExceedFlag = "N";
                    closed = true;
                }
            }
            if (closed || (!row.IsincidentClosedFlagNull() && row.incidentClosedFlag == "Y"))
                CancelProcedures(cxTarget, row);
            else if (ticketGoalTimeReset && defnRow != null && !defnRow.IsdefaultGoalKprocFKNull() && !row.IsexpectedDueDateNull())
            {
                Reschedule(row, defnRow.defaultGoalKprocFK, row.expectedDueDate, typeof(TicketGoalMissed));
                row.goalProcAssignedFlag = "Y";
            }
            ticketGoalTimeReset = false;

            DateTime now = DateTime.Now;
            row.incidentEditDateTime = now;
            if (CurrentUserID != 0)
                row.editingpartnerUserFK = CurrentUserID;
            if (defnRow != null)
                AddNotes(defnRow, row, ds, now, false);
            UpdateReadFlags(ds.SDIncidentRead, row, false);
        }

        #endregion

        #region Procedures

        /// <summary>Sets the stage's escalation and goal times on the ticket and schedules their procedures.</summary>
        public void ScheduleEscalationAndGoal(cxSDIncidents cxTarget, dsSDIncidents.SDIncidentRow row, dsSDIncidents.SDStageRow stage)
        {
            if (!stage.IsescKProcFKNull() && !stage.IsescTimeNull() && stage.escTime > 0)
            {
                row.kprocEscFK = stage.escKProcFK;
                row.currentStageEscDateTime = AddInCoverage(row, DateTime.Now, stage.escTime, stage.IsescTimeUnitNull() ? TimeInterval.Minutes : (TimeInterval)stage.escTimeUnit);
                ScheduleProcedure(cxTarget, row, stage.escKProcFK, row.currentStageEscDateTime, typeof(Escalation));
                row.escProcAssignedFlag = "Y";
            }
            if (!stage.IsgoalKProcFKNull() && !stage.IsgoalTimeNull() && stage.goalTime > 0)
            {
                row.kprocGoalFK = stage.goalKProcFK;
                row.currentStageGoalDateTime = AddInCoverage(row, DateTime.Now, stage.goalTime, stage.IsgoalTimeUnitNull() ? TimeInterval.Minutes : (TimeInterval)stage.goalTimeUnit);
                ScheduleProcedure(cxTarget, row, stage.goalKProcFK, row.currentStageGoalDateTime, typeof(StageGoalMissed));
                row.goalProcAssignedFlag = "Y";
            }
        }

        /// <summary>Schedules the procedure to run on the ticket at that time, as the scheduled procedure class (Escalation, StageGoalMissed, TicketGoalMissed).</summary>
        public void ScheduleProcedure(cxSDIncidents cxTarget, dsSDIncidents.SDIncidentRow row, decimal kprocFK, DateTime when, Type procedureClass)
        {
            Pridavex.ScriptEngine.ScriptEngine.Schedule(ConnAsHdm, procedureClass, kprocFK, row.id, PartitionId, when);
        }

        /// <summary>Cancels the ticket's pending escalation and goal procedures.</summary>
        public void CancelProcedures(KContextDetailSet cxTarget, dsSDIncidents.SDIncidentRow row)
        {
            decimal id = row.RowState == DataRowState.Deleted ? (decimal)row["id", DataRowVersion.Original] : row.id;
            foreach (Type procedureClass in new[] { typeof(Escalation), typeof(StageGoalMissed), typeof(TicketGoalMissed) })
                CancelProcedure(cxTarget, id, procedureClass);
        }

        /// <summary>Cancels the pending runs of the procedure class for the tickets of the context.</summary>
        public static void CancelProcedure(KContextDetailSet cxTarget, Type procedureClass)
        {
            var ds = (dsSDIncidents)cxTarget.ContextContents;
            foreach (dsSDIncidents.SDIncidentRow row in ds.SDIncident.Rows)
                if (row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Added)
                    CancelProcedure(cxTarget, row.id, procedureClass);
        }

        private static void CancelProcedure(KContextDetailSet cxTarget, decimal incidentId, Type procedureClass)
        {
            Pridavex.ScriptEngine.ScriptEngine.Cancel(cxTarget.ConnAsHdm, procedureClass, incidentId, cxTarget.PartitionId);
        }

        #endregion

        #region Notes and read flags

        /// <summary>
        /// Completes the notes this change adds to the ticket (time, editor, visibility, their hours' ticket), adds the
        /// automatic note of what changed when the desk asks for one, and points the ticket at its latest note.
        /// </summary>
        public void AddNotes(dsSDIncidents.OrgServDeskDefnRow defnRow, dsSDIncidents.SDIncidentRow row, dsSDIncidents ds, DateTime when, bool isNew)
        {
            List<dsSDIncidents.SDIncidentActivityRow> added = ds.SDIncidentActivity.Cast<dsSDIncidents.SDIncidentActivityRow>()
                .Where(a => a.RowState == DataRowState.Added && !a.IssdIncidentFKNull() && a.sdIncidentFK == row.id).ToList();
            foreach (dsSDIncidents.SDIncidentActivityRow activity in added)
            {
                if (activity.IscreationDateTIMENull())
                    activity.creationDateTIME = when;
                if (activity.IsincidentEditDateTimeNull())
                    activity.incidentEditDateTime = when;
                if (activity.IseditingPartnerUserFKNull() && CurrentUserID != 0)
                    activity.editingPartnerUserFK = CurrentUserID;
                if (activity.IshiddenFlagNull())
                    activity.hiddenFlag = "N";
                if (activity.hiddenFlag == "N" && (row.IslastPublicUpdateNull() || row.lastPublicUpdate < when))
                    row.lastPublicUpdate = when;
                foreach (dsSDIncidents.SDIncidentActivityHoursRow hours in ds.SDIncidentActivityHours.Cast<dsSDIncidents.SDIncidentActivityHoursRow>()
                    .Where(h => h.RowState == DataRowState.Added && !h.IssdIncidentActivityFKNull() && h.sdIncidentActivityFK == activity.id))
                    if (hours.IssdIncidentFKNull())
                        hours.sdIncidentFK = row.id;
            }
            if (defnRow.autoInsertNoteFlag == "Y")
            {
                dsSDIncidents.SDIncidentActivityRow note = NewActivityRow(ds.SDIncidentActivity, row, when, NewActivityNote(row), defnRow.autoHiddenNoteFlag == "Y", true);
                if (note != null)
                {
                    ds.SDIncidentActivity.AddSDIncidentActivityRow(note);
                    added.Add(note);
                }
            }
            if (added.Count > 0)
                row.sdIncidentActivityFK = added.Last().id;
        }

        /// <summary>A new note row of the ticket (not yet added); null when there is no text.</summary>
        public dsSDIncidents.SDIncidentActivityRow NewActivityRow(dsSDIncidents.SDIncidentActivityDataTable table, dsSDIncidents.SDIncidentRow row,
            DateTime when, string note, bool hidden, bool system)
        {
            if (string.IsNullOrEmpty(note))
                return null;
            dsSDIncidents.SDIncidentActivityRow activity = table.NewSDIncidentActivityRow();
            DefaultDataRowFields(activity);
            activity.sdIncidentFK = row.id;
            activity.sdNote = note;
            activity.hiddenFlag = hidden ? "Y" : "N";
            activity.systemFlag = system;
            activity.creationDateTIME = when;
            activity.incidentEditDateTime = when;
            if (CurrentUserID != 0)
                activity.editingPartnerUserFK = CurrentUserID;
            foreach (string column in new[] { "sdStatusFK", "sdPriorityFK", "sdSeverityFK", "sdCategoryFK", "sdSolutionTypeFK", "sdStageFK", "sdStageTranFK" })
                activity[column] = row[column];
            return activity;
        }

        /// <summary>The automatic note of a ticket's change: a line per field whose value changed; empty when none did.</summary>
        public string NewActivityNote(dsSDIncidents.SDIncidentRow row)
        {
            var ds = (dsSDIncidents)row.Table.DataSet;
            var fields = new[]
            {
                Tuple.Create("sdSummary", "Summary", (DataTable)null), Tuple.Create("sdStatusFK", "Status", (DataTable)ds.SDStatus),
                Tuple.Create("sdPriorityFK", "Priority", (DataTable)ds.SDPriority), Tuple.Create("sdSeverityFK", "Severity", (DataTable)ds.SDSeverity),
                Tuple.Create("sdCategoryFK", "Category", (DataTable)ds.SDCategory), Tuple.Create("sdStageFK", "Stage", (DataTable)ds.SDStage),
                Tuple.Create("sdSolutionTypeFK", "Resolution", (DataTable)ds.SDSolutionType), Tuple.Create("assigneePartnerUserFK", "Assignee", (DataTable)ds.partnerUser),
                Tuple.Create("assigneePoolFK", "Assignee Pool", (DataTable)ds.SDPool), Tuple.Create("expectedDueDate", "Due Date", (DataTable)null),
            };
            var text = new StringBuilder();
            bool hasOriginal = row.HasVersion(DataRowVersion.Original);
            decimal deskId = row.IsorgServDeskDefnFKNull() ? 0 : row.orgServDeskDefnFK;
            foreach (Tuple<string, string, DataTable> field in fields)
            {
                string before = hasOriginal ? Display(row[field.Item1, DataRowVersion.Original], field.Item3) : "";
                string after = Display(row[field.Item1], field.Item3);
                var line = new StringBuilder();
                Common.UpdateNoteText(PartitionId, deskId, line, field.Item2, before, after);
                if (line.Length > 0)
                    text.Append(CRLF).Append(line);
            }
            return text.Length == 0 ? "" : Util.GetMessage("AutoNote") + text;
        }

        /// <summary>A column value as a note shows it: a lookup row's code (else its ref) for a key.</summary>
        private string Display(object value, DataTable lookup)
        {
            if (value == null || value is DBNull)
                return "";
            if (lookup == null)
                return value is DateTime ? ((DateTime)value).ToString(CultureInfo.CurrentCulture) : Convert.ToString(value, CultureInfo.CurrentCulture);
            DataRow found = LocateFirst(lookup, "ID", value, PartitionId);
            if (found == null)
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            return lookup.Columns.Contains("codeRef") && !found.IsNull("codeRef") ? (string)found["codeRef"] : Convert.ToString(found["ref"], CultureInfo.CurrentCulture);
        }

        /// <summary>A change mask of forty flags: the given one cut or padded with zeros.</summary>
        public string ReformatChangeMask(string changeMask)
        {
            string mask = new string((changeMask ?? "").Where(c => c == '0' || c == '1').ToArray());
            return mask.Length >= 40 ? mask.Substring(0, 40) : mask.PadRight(40, '0');
        }

        /// <summary>Marks the ticket read (or unread) for every user who has a read mark, and read for the current user.</summary>
        public void UpdateReadFlags(dsSDIncidents.SDIncidentReadDataTable table, dsSDIncidents.SDIncidentRow row, bool read)
        {
            if (row.RowState != DataRowState.Added)
                FillRelatedTable(table, "sdIncidentFK", row.id.ToString(CultureInfo.InvariantCulture), PartitionId, false);
            foreach (dsSDIncidents.SDIncidentReadRow mark in table.Rows.Cast<dsSDIncidents.SDIncidentReadRow>()
                         .Where(r => r.RowState != DataRowState.Deleted && r.sdIncidentFK == row.id).ToList())
                mark.readFlag = read || (CurrentUserID != 0 && mark.partnerUserFK == CurrentUserID) ? "Y" : "N";
            if (CurrentUserID != 0)
                SetReadFlag(table, row, true, CurrentUserID);
        }

        /// <summary>Marks the ticket read (or unread) for one user.</summary>
        public void UpdateReadFlag(KContextDetailSet cxTarget, dsSDIncidents.SDIncidentRow row, bool read, decimal partnerUserFK)
        {
            var table = ((dsSDIncidents)cxTarget.ContextContents).SDIncidentRead;
            FillRelatedTable(table, "sdIncidentFK", row.id.ToString(CultureInfo.InvariantCulture), PartitionId, false);
            SetReadFlag(table, row, read, partnerUserFK);
        }

        private void SetReadFlag(dsSDIncidents.SDIncidentReadDataTable table, dsSDIncidents.SDIncidentRow row, bool read, decimal partnerUserFK)
        {
            dsSDIncidents.SDIncidentReadRow mark = table.Rows.Cast<dsSDIncidents.SDIncidentReadRow>()
                .FirstOrDefault(r => r.RowState != DataRowState.Deleted && r.sdIncidentFK == row.id && r.partnerUserFK == partnerUserFK);
            if (mark == null)
            {
                mark = table.NewSDIncidentReadRow();
                DefaultDataRowFields(mark);
                mark.sdIncidentFK = row.id;
                mark.partnerUserFK = partnerUserFK;
                mark.readFlag = read ? "Y" : "N";
                table.AddSDIncidentReadRow(mark);
            }
            else
                mark.readFlag = read ? "Y" : "N";
        }

        #endregion

        #region Messaging

        /// <summary>Routes a time event to time tracking, credited to the editing user.</summary>
        public void SendToTimeTracking(string payload, decimal editingUser)
        {
            var header = (hermesHeader)Pridavex.Application.ApplicationBase.Clone(HermesHeader);
            header.PartnerUserId = editingUser.ToString(CultureInfo.InvariantCulture);
            new CommonFunctions().SDRouteMessage(header, payload, "kTimeTracking", "ServiceDeskTime");
        }

        /// <summary>Has the engine's delayed rules (CompleteExecute) run on the ticket later, outside this transaction: a Hermes event due now.</summary>
        public void AsynchronousUpdate(dsSDIncidents.SDIncidentRow row, Type engine)
        {
            string data = Hermes.Util.SerializeObject(new DelayedUpdate { ClassName = engine.FullName, IncidentID = row.id });
            CommonDataProvider.AddHermesEvent("Delayed update of ticket " + row._ref,
                "ServiceDeskApi." + typeof(DelayedUpdatePlugin).FullName, data, 0, 24 * 60);
        }

        /// <summary>Logs the failure and mails it to the signed-in admin (when the admin has an address).</summary>
        public void EmailExceptionToAdmin(Exception ex, dsSDIncidents.SDIncidentRow row, string subject, object details)
        {
            CommonFunctions.LogException(PartitionId, ex, subject);
            using (var command = new SqlCommand(
                "INSERT INTO dbo.Email (id, partitionId, uniqueTag, sendStatus, created, toAddress, subject, body) " +
                "SELECT @id, @partitionId, @tag, 0, GETDATE(), adminEmail, @subject, @body FROM dbo.adminDefaults WHERE adminName = @admin AND adminEmail IS NOT NULL", ConnAsHdm))
            {
                command.Parameters.AddWithValue("@id", RandomId);
                command.Parameters.AddWithValue("@partitionId", PartitionId);
                command.Parameters.AddWithValue("@tag", row == null ? (object)DBNull.Value : row._ref);
                command.Parameters.AddWithValue("@subject", subject ?? "");
                command.Parameters.AddWithValue("@body", ex.ToString() + (details == null ? "" : CRLF + details));
                command.Parameters.AddWithValue("@admin", UserName ?? "");
                ConnVerify();
                command.ExecuteNonQuery();
            }
        }

        #endregion
    }
}

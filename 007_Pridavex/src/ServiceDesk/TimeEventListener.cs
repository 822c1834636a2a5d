/*
 * Turns a time event into a note on a service desk incident. DeserializeRequest stores the
 * incoming event in the timeEvent field, and Process reads that field, so the request must be
 * deserialized before Process runs. Process finds the incident from the event's incident id and
 * checks marker rows in the tempData table that say an event should be skipped. Otherwise it
 * builds a Note with the hours worked, task number and text, and sends it through rUpdateIncident.
 * A failure is logged as a system error rather than thrown.
 */
using Hermes;
using Pridavex.Application;
using Pridavex.Model;
using Pridavex.Model.ServiceDesk;
using Pridavex.Model.TimeEvent;
using System;
using System.Data;

namespace Pridavex.ServiceDesk
{
    public class TimeEventListener : GenericPluginBase
    {
        /// <summary>
        /// The Time event this listener is reacting to 
        /// </summary>
        private TimeEvent timeEvent;

        /// <summary>
        /// Deserializes the request as a time event 
        /// </summary>
        /// <returns>A time event object that represens the calling application </returns>
        protected override object  DeserializeRequest()
        {
 	         // Kept in the field because Process takes no parameter and reads the event from here.
 	         timeEvent = Deserialize<TimeEvent>();
             return timeEvent;
        }

        /// <summary>
        /// Returns true in every case. A failure is reported through AddSystemError in the catch
        /// block, not through the return value.
        /// </summary>
        public override bool Process()
        {
            try
            {
                //Only process if the time event did not come from the ticket view it self
                if (timeEvent.source != TimeSenderSource.ServiceDesk)
                {
                    Incident incident = null;
                    decimal? incidentTaskId = null;

                    // Work order time events skip the incident lookup, so incident stays null and
                    // no note is written for them.
                    if (timeEvent is WorkOrderTimeEvent == false)
                    {
                        TimeEvent singleIncidentTimeEvent = timeEvent as TimeEvent;
                        if (singleIncidentTimeEvent != null)
                        {
                            // The task id is kept only when it is flagged as specified; later it
                            // selects the note's task number.
                            if (singleIncidentTimeEvent.incidentTaskIdSpecified)
                            {
                                incidentTaskId = singleIncidentTimeEvent.incidentTaskId;
                            }

                            // An id of zero throws, and the catch below logs it, so the event is
                            // dropped without a note.
                            if (singleIncidentTimeEvent.incidentId == 0)
                            {
                                throw new ApplicationException("The time event does not contain an incident number");
                            }

                            ADODataManager.AddParameter("@IncidentID", SqlDbType.NVarChar, ParameterDirection.Input, 26, singleIncidentTimeEvent.incidentId);
                            // A tempData row keyed by "SDUserCancel" plus this session id and
                            // holding the incident id marks an event that this session wants
                            // ignored.
                            ADODataManager.AddParameter("@key", SqlDbType.NVarChar, ParameterDirection.Input, 100, "SDUserCancel" + this.SessionID);
                            object o1 = ADODataManager.ExecuteScalar("SELECT id FROM tempData WHERE tempName=@key AND tempValue=@IncidentID", CommandType.Text);
                            // With no marker, the incident's ref is read from SDIncident and the
                            // full incident is loaded by that ref. A missing or empty ref leaves
                            // incident null, and nothing is written.
                            if (o1 == null)
                            {
                                ADODataManager.AddParameter("@IncidentID", SqlDbType.NVarChar, ParameterDirection.Input, 26, singleIncidentTimeEvent.incidentId);
                                singleIncidentTimeEvent.@ref = ADODataManager.ExecuteScalar("SELECT ref FROM kasadmin.SDIncident WHERE id=@IncidentID", CommandType.Text) as string;
                                if (!string.IsNullOrEmpty(singleIncidentTimeEvent.@ref))
                                {
                                    var getIncident = new rGetIncident(this);
                                    incident = getIncident.GetIncident(singleIncidentTimeEvent.@ref,true);
                                }
                            }
                            else
                            {
                                // The marker is deleted as it is used, so it suppresses only one
                                // event. Incident stays null and no note is added.
                                ADODataManager.AddParameter("@id", SqlDbType.Int, ParameterDirection.Input, 26, o1);
                                ADODataManager.ExecuteNonQuery("DELETE FROM tempData WHERE id=@id", CommandType.Text);
                            }
                        }
                    }
                    if (incident != null)
                    {
                        bool alreadyProcessed = false;
                        // For timer sessions, a tempData row named after the incident id and
                        // holding the session timer id means this timer's time is already
                        // recorded. The row is removed and the note is skipped, again only once.
                        if (timeEvent.source == TimeSenderSource.TimeEntrySession && timeEvent.sessionTimerIdSpecified)
                        {
                            ADODataManager.ClearParameterCache();
                            ADODataManager.AddParameter("@key", SqlDbType.NVarChar, ParameterDirection.Input, 100, incident.id.ToString());
                            ADODataManager.AddParameter("@value", SqlDbType.NVarChar, ParameterDirection.Input, 100, timeEvent.sessionTimerId);
                            object o = ADODataManager.ExecuteScalar("SELECT id FROM tempData WHERE tempName=@key AND tempValue=@value", CommandType.Text);
                            if (o != null)
                            {
                                alreadyProcessed = true;
                                ADODataManager.AddParameter("@id", SqlDbType.Int, ParameterDirection.Input, 26, o);
                                ADODataManager.ExecuteNonQuery("DELETE FROM tempData WHERE id=@id", CommandType.Text);
                            }
                        }


                        if (!alreadyProcessed)
                        {
                            var note = new Note();
                            if (timeEvent.billableSpecified)
                            {
                                note.BillableSpecified = true;
                                note.Billable = timeEvent.billable;
                            }
                            if (timeEvent.noteHiddenSpecified)
                            {
                                note.Hidden = timeEvent.noteHidden;
                            }
                            note.HoursWorked = timeEvent.durationInMinutes / 60;
                            note.HoursWorkedSpecified = true;
                            if (incidentTaskId != null)
                            {
                                // The event's task id is mapped to its taskSequence in
                                // sdTaskDetail. The note gets a task number only if that row
                                // exists.
                                ADODataManager.ClearParameterCache();
                                ADODataManager.AddParameter("@TaskId", SqlDbType.Decimal, ParameterDirection.Input, 100, incidentTaskId);
                                object o = ADODataManager.ExecuteScalar("SELECT taskSequence FROM kasadmin.sdTaskDetail WHERE id=@TaskId", CommandType.Text);
                                if (o != null)
                                {
                                    note.TaskNumberSpecified = true;
                                    note.TaskNumber = (int)o;
                                }
                            }
                            // The event's start date serves as both the note timestamp and its
                            // start date.
                            note.Timestamp = timeEvent.startDate;
                            note.TimestampSpecified = true;
                            note.User = UserName;
                            // Each literal backslash-n pair in the note text becomes a CR LF line
                            // break.
                            note.Text = timeEvent.Note.Replace(@"\n", "\r\n");
                            note.DateStarted = timeEvent.startDate;
                            note.DateStartedSpecified = true;
                            note.sessionTimeID = timeEvent.sessionTimerId.ToString();
                            // Notes is replaced with a one-element array, so the update carries
                            // only this new note.
                            incident.Notes = new Note[] { note };
                            var rUpdateIncident = new rUpdateIncident(this);
                            bool resetTicketLock = false;
                            rUpdateIncident.UpdateIncident(incident, out resetTicketLock);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Concatenating the exception uses its ToString, so the logged message includes
                // the exception type and stack trace as well as the message.
                AddSystemError("The service desk time listener failed : " + ex, GetType().FullName);
            }
            return true;
        }
    }
}

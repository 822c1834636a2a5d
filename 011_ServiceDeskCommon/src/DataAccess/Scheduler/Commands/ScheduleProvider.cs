/*
 * Registers ServiceDesk scheduled items with an external event scheduler over Hermes messages, and
 * keeps a local scheduled-item table and run history in step with it. SaveScheduledItem fills
 * scheduler fields into the item's schedule record and sends it to the scheduler. It then reads
 * back the resulting run details through the org calendar schedule id and inserts or updates the
 * local row. After a run, SetScheduleInfoAfterScheduleRun refreshes last and next run and adds a
 * history row in one batch. Loading an item's schedule lays stored values over the lowercase field
 * template from GetDefaultSchedule.
 */
using System;
using System.Collections.Generic;
using ServiceDesk.Common.Models;
using ServiceDesk.Common.enums;
using Pridavex.Model.Interaction;
using Hermes;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Scheduler.Commands
{
    /// <summary>
    /// Static helpers only, sharing nothing but the constant field names below. An Id of zero on a
    /// ScheduledItem marks it as not yet saved. The org calendar schedule id found through
    /// GetOrgCalSchedIdFromScheduleId is the key for reading run details.
    /// </summary>
    public class ScheduleProvider
    {
        /// <summary>
        /// Saves an item in three steps that must stay in this order: register the schedule with
        /// the event scheduler, read back the run details it produced, then write the local row.
        /// The schedule must already hold at least one record, since every field is added to
        /// DataRecord[0]. Returns the fresh id for a new item and the unchanged Id otherwise. A
        /// scheduler error throws before any database write, so a failed registration leaves no
        /// local row.
        /// </summary>
        public static decimal SaveScheduledItem(ScheduledItem schedItem, TransactionGenericBase transBase)
        {
            bool isNew = false;
            // Id 0 is the only signal for a new item. It gets its id here so the id can be
            // embedded in the schedule sent below, and only new items get a description.
            if (schedItem.Id == 0)
            {
                isNew = true;
                schedItem.Id = Hermes.Util.GetKID();
                schedItem.Schedule.DataRecord[0].Add(SCHED_EVENT_REG_DESCRIPTION, "ServiceDesk Schedule: " + schedItem.Name);
            }
            else
            {
                // Existing items are flagged for rescheduling instead of receiving a new
                // description.
                schedItem.Schedule.DataRecord[0].Add(SCHED_EVENT_REG_RESCHEDULE,"true");
            }

            // this is so we can get back the event when it expires or was cancelled
            schedItem.Schedule.DataRecord[0].Add(SCHED_EVENT_REG_ENDPOINT, DEFAULTENDPOINTFORSCHEDULE);
            // Our Id is written into data, relatedObjectFK and ref, so the scheduler event can be
            // traced back to this item.
            schedItem.Schedule.DataRecord[0].Add(SCHED_EVENT_REG_DATA, schedItem.Id);
            schedItem.Schedule.DataRecord[0].Add(SCHED_EVENT_REG_REL_FK, schedItem.Id);
            schedItem.Schedule.DataRecord[0].Add(SCHED_EVENT_REG_REF, schedItem.Id);
            // AdminId goes in as the submitter key.
            schedItem.Schedule.DataRecord[0].Add(SCHED_EVENT_REG_ADMIN_FK, schedItem.AdminId);

            // create the event in the event scheduler
            Hermes.hermes schedMessage = new Hermes.hermes();
            // The message reuses the caller's transaction header, and the schedule object is
            // serialized as the request body.
            schedMessage.HermesHeader = transBase.hermes.HermesHeader;
            schedMessage.MTTransaction = new mTTransaction();
            schedMessage.MTTransaction.Request = new request();
            schedMessage.MTTransaction.Request.Data = Util.SerializeObject(schedItem.Schedule);
            schedMessage.MTTransaction.Conduit = "EventScheduler";
            schedMessage.MTTransaction.Plugin = "EventScheduler";
            schedMessage.MTTransaction.Class = "AddSchedulerEvent";
            // Only a non-null errors block counts as failure; its SysError message and location go
            // into the exception text.
            hermes response = transBase.SendMessage(schedMessage);
            if (response.MTTransaction.Response.errors != null)
            {
                throw new Exception(string.Format("Error sending message to event scheduler for item {0}. {1} at {2}", schedItem.Id, 
                    response.MTTransaction.Response.errors.SysError.Message, response.MTTransaction.Response.errors.SysError.Location));
            }

            // We have our schedule id but we need to know the org calendar scheduler ID before saving to the DB
            decimal orgCalScheduleId = GetOrgCalSchedIdFromScheduleId(schedItem.Id);
            // A null record is tolerated; the item then keeps whatever LastRan, NextRun,
            // ScheduleText and Range it arrived with.
            DataRecord dr = GetBasicScheduleInfo(orgCalScheduleId, schedItem.PartitionId, schedItem.AdminId);
            if (dr != null)
            {
                // Missing dates fall back to DateTime.MinValue and missing text to an empty
                // string.
                schedItem.LastRan = dr.FindValue(SCHED_EVENT_RESULT_LAST_RUN, DateTime.MinValue);
                schedItem.LastRanStatusId = (int)ScheduleHistoryStatus.Live;
                schedItem.NextRun = dr.FindValue(SCHED_EVENT_RESULT_NEXT_RUN, DateTime.MinValue);
                // ScheduleText joins recurrence and frequency with one space. For Recurrence "A"
                // and Frequency "B" it is "A B", and with both absent it is a single space.
                schedItem.ScheduleText = string.Format("{0} {1}", dr.FindValue(SCHED_EVENT_RESULT_RECURRENCE, string.Empty), dr.FindValue(SCHED_EVENT_RESULT_FREQUENCY, string.Empty));
                schedItem.Range = dr.FindValue(SCHED_EVENT_RESULT_RANGE, string.Empty);
            }

            // For a new item this overrides the LastRan and Live status just read, since it has
            // never run. NextRun, ScheduleText and Range from the scheduler are kept.
            if (isNew)
            {
                schedItem.LastRan = DateTime.MinValue;
                schedItem.LastRanStatusId = (int)ScheduleHistoryStatus.NotSent;
                InsertScheduledItem(schedItem);
            }
            else
            {
                // Goes through the private wrapper, which skips the write when Id is not positive.
                UpdateScheduledItem(schedItem);
            }

            return schedItem.Id;
        }

        /// <summary>
        /// Records the outcome of one run by refreshing the item's run fields and adding a history
        /// row. It does nothing at all when the org calendar id is not positive or no schedule info
        /// comes back. The caller's history object is changed, because it receives a new Id here.
        /// </summary>
        public static void SetScheduleInfoAfterScheduleRun(ScheduledItemHistory schedItemHistory, int adminId)
        {
            decimal orgCalScheduleId = GetOrgCalSchedIdFromScheduleId(schedItemHistory.ScheduledItemId);

            if (orgCalScheduleId > 0)
            {
                DataRecord dr = GetBasicScheduleInfo(orgCalScheduleId, schedItemHistory.PartitionId, adminId);
                if (dr != null)
                {
                    Queue<NonQueryCommand> commands = new Queue<NonQueryCommand>();
                    // A fresh item is built with only the fields this update needs; the stored row
                    // is not loaded first.
                    ScheduledItem schedItem = new ScheduledItem();
                    schedItem.Id = schedItemHistory.ScheduledItemId;
                    schedItem.PartitionId = schedItemHistory.PartitionId;
                    schedItem.AdminId = adminId;
                    schedItem.LastRanStatusId = (int)schedItemHistory.Status;
                    string recType = dr.FindValue(SCHED_EVENT_RESULT_RECURRENCE_TYPE, string.Empty);
                    // LastRan uses local time from DateTime.Now, not a value reported by the
                    // scheduler.
                    schedItem.LastRan = DateTime.Now;
                    schedItem.NextRun = DateTime.MinValue;
                    // A ONCE schedule, matched case-insensitively, keeps NextRun at
                    // DateTime.MinValue. Any other recurrence type, including an empty one, asks
                    // the database for the next run.
                    if (string.Compare(recType, RECURRENCE_TYPE_ONCE, true) != 0)
                    {
                        schedItem.NextRun = GetNextNextRunForScheduledItem(orgCalScheduleId);
                    }

                    schedItem.ScheduleText = string.Format("{0} {1}", dr.FindValue(SCHED_EVENT_RESULT_RECURRENCE, string.Empty), dr.FindValue(SCHED_EVENT_RESULT_FREQUENCY, string.Empty));
                    schedItem.Range = dr.FindValue(SCHED_EVENT_RESULT_RANGE, string.Empty);
                    // The command type is used directly here, so the Id > 0 check in the private
                    // UpdateScheduledItem wrapper does not apply.
                    UpdateScheduledItem updateItem = new UpdateScheduledItem(schedItem);
                    commands.Enqueue(updateItem);

                    // The update is queued before the history insert, and both are handed to
                    // ProcessSqlCommandsInTransaction together rather than run one by one.
                    schedItemHistory.Id = Util.GetKID();
                    AddScheduledItemHistory addHistory = new AddScheduledItemHistory(schedItemHistory);
                    commands.Enqueue(addHistory);

                    if (commands.Count > 0)
                    {
                        CommonFunctions.ProcessSqlCommandsInTransaction(commands);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts the local row with a single command, outside any batch.
        /// </summary>
        private static void InsertScheduledItem(ScheduledItem schedItem)
        {
            AddScheduledItem addCommand = new AddScheduledItem(schedItem);
            DataHelper.ExecuteNonQuery(addCommand);
        }

        /// <summary>
        /// Writes only when Id is positive; an item with Id 0 or less is ignored without error. The
        /// command class shares this method's name, and the new expression inside resolves to the
        /// type.
        /// </summary>
        private static void UpdateScheduledItem(ScheduledItem schedItem)
        {
            if (schedItem.Id > 0)
            {
                UpdateScheduledItem updateCommand = new UpdateScheduledItem(schedItem);
                DataHelper.ExecuteNonQuery(updateCommand);
            }
        }

        /// <summary>
        /// Builds a one-record template holding a value for every scheduler field, wrapped in a
        /// DataObject named by SCHEDULER_CONTROL with totalRecords set to 1.
        /// GetScheduledItemSchedule uses it as the base that stored values overwrite, so a field
        /// missing here is absent from loaded schedules.
        /// </summary>
        public static DataObject GetDefaultSchedule()
        {
            DataRecord dr = new DataRecord();
            // These two go through the record's Add helper; the rest are built as DataField
            // objects directly.
            dr.Add(SCHED_EVENT_REG_ENDPOINT, DEFAULTENDPOINTFORSCHEDULE);
            dr.Add(SCHED_EVENT_REG_DATA, 0);
            dr.Items.Add(new DataField
            {
                name = "Id",
                FieldValue = new FieldValueCollection { new FieldValue { value = "" } }
            });
            dr.Items.Add(new DataField
            {
                name = SCHED_EVENT_REG_REF,
                FieldValue = new FieldValueCollection { new FieldValue { value = "0" } }
            });
            dr.Items.Add(new DataField
            {
                name = "partitionId",
                FieldValue = new FieldValueCollection { new FieldValue { value = "1" } }
            });
            dr.Items.Add(new DataField
            {
                name = "tranId",
                FieldValue = new FieldValueCollection { new FieldValue { value = "" } }
            });
            dr.Items.Add(new DataField
            {
                name = "status",
                FieldValue = new FieldValueCollection { new FieldValue { value = "2" } }
            });
            dr.Items.Add(new DataField
            {
                name = "hasUserData",
                FieldValue = new FieldValueCollection { new FieldValue { value = "N" } }
            });
            dr.Items.Add(new DataField
            {
                name = SCHED_EVENT_REG_DESCRIPTION,
                FieldValue = new FieldValueCollection { new FieldValue { value = "description of the schedule" } }
            });
            // Dates are text in MM/dd/yyyy HH:mm:ss. Values from DateTime.Today carry a 00:00:00
            // time, while later ones from DateTime.Now carry the current time.
            dr.Items.Add(new DataField
            {
                name = "startDateFrom",
                FieldValue = new FieldValueCollection { new FieldValue { value = DateTime.Today.ToString("MM/dd/yyyy HH:mm:ss") } }
            });
            dr.Items.Add(new DataField
            {
                name = "startTimeFrom",
                FieldValue = new FieldValueCollection { new FieldValue { value = DateTime.Today.ToString("MM/dd/yyyy HH:mm:ss") } }
            });
            dr.Items.Add(new DataField
            {
                name = "startDateTo",
                FieldValue = new FieldValueCollection { new FieldValue { value = DateTime.Today.ToString("MM/dd/yyyy HH:mm:ss") } }
            });
            dr.Items.Add(new DataField
            {
                name = "startTimeTo",
                FieldValue = new FieldValueCollection { new FieldValue { value = DateTime.Today.ToString("MM/dd/yyyy HH:mm:ss") } }
            });
            // The default recurrence type is DAILY, so RECURRENCE_TYPE_ONCE never appears in the
            // template itself.
            dr.Items.Add(new DataField
            {
                name = SCHED_EVENT_REG_RECURRENCE_TYPE,
                FieldValue = new FieldValueCollection { new FieldValue { value = RECURRENCE_TYPE_DAILY } }
            });
            dr.Items.Add(new DataField
            {
                name = "rangeOfRecurrenceType",
                FieldValue = new FieldValueCollection { new FieldValue { value = "1" } }
            });
            dr.Items.Add(new DataField
            {
                name = "skipIfOffline",
                FieldValue = new FieldValueCollection { new FieldValue { value = "N" } }
            });
            dr.Items.Add(new DataField
            {
                name = "powerUpIfOffline",
                FieldValue = new FieldValueCollection { new FieldValue { value = "N" } }
            });
            dr.Items.Add(new DataField
            {
                name = "scheduleId",
                FieldValue = new FieldValueCollection { new FieldValue { value = "0" } }
            });
            dr.Items.Add(new DataField
            {
                name = "excludeTimeRange",
                FieldValue = new FieldValueCollection { new FieldValue { value = "N" } }
            });
            dr.Items.Add(new DataField
            {
                name = "recurringMinutesInterval",
                FieldValue = new FieldValueCollection { new FieldValue { value = "60" } }
            });
            dr.Items.Add(new DataField
            {
                name = "recurringHoursInterval",
                FieldValue = new FieldValueCollection { new FieldValue { value = "1" } }
            });
            dr.Items.Add(new DataField
            {
                name = "recurringDaysInterval",
                FieldValue = new FieldValueCollection { new FieldValue { value = "1" } }
            });
            dr.Items.Add(new DataField
            {
                name = "recurringWeeksInterval",
                FieldValue = new FieldValueCollection { new FieldValue { value = "1" } }
            });
            dr.Items.Add(new DataField
            {
                name = "sundayFlag",
                FieldValue = new FieldValueCollection { new FieldValue { value = "N" } }
            });
            dr.Items.Add(new DataField
            {
                name = "mondayFlag",
                FieldValue = new FieldValueCollection { new FieldValue { value = "Y" } }
            });
            dr.Items.Add(new DataField
            {
                name = "tuesdayFlag",
                FieldValue = new FieldValueCollection { new FieldValue { value = "N" } }
            });
            dr.Items.Add(new DataField
            {
                name = "wednesdayFlag",
                FieldValue = new FieldValueCollection { new FieldValue { value = "N" } }
            });
            dr.Items.Add(new DataField
            {
                name = "thursdayFlag",
                FieldValue = new FieldValueCollection { new FieldValue { value = "N" } }
            });
            dr.Items.Add(new DataField
            {
                name = "fridayFlag",
                FieldValue = new FieldValueCollection { new FieldValue { value = "N" } }
            });
            dr.Items.Add(new DataField
            {
                name = "saturdayFlag",
                FieldValue = new FieldValueCollection { new FieldValue { value = "N" } }
            });
            dr.Items.Add(new DataField
            {
                name = "recurringMonthsInterval",
                FieldValue = new FieldValueCollection { new FieldValue { value = "1" } }
            });
            dr.Items.Add(new DataField
            {
                name = "monthlySpecificOccurrence",
                FieldValue = new FieldValueCollection { new FieldValue { value = "FIRST" } }
            });
            dr.Items.Add(new DataField
            {
                name = "monthlySpecificDay",
                FieldValue = new FieldValueCollection { new FieldValue { value = "DAY" } }
            });
            dr.Items.Add(new DataField
            {
                name = "monthlyIntervalType",
                FieldValue = new FieldValueCollection { new FieldValue { value = "1" } }
            });
            dr.Items.Add(new DataField
            {
                name = "monthDay",
                FieldValue = new FieldValueCollection { new FieldValue { value = "1" } }
            });
            dr.Items.Add(new DataField
            {
                name = "yearlyIntervalType",
                FieldValue = new FieldValueCollection { new FieldValue { value = "1" } }
            });
            dr.Items.Add(new DataField
            {
                name = "yearlySpecificMonth",
                FieldValue = new FieldValueCollection { new FieldValue { value = "1" } }
            });
            dr.Items.Add(new DataField
            {
                name = "yearDay",
                FieldValue = new FieldValueCollection { new FieldValue { value = "1" } }
            });
            dr.Items.Add(new DataField
            {
                name = "yearlySpecificOccurrence",
                FieldValue = new FieldValueCollection { new FieldValue { value = "FIRST" } }
            });
            dr.Items.Add(new DataField
            {
                name = "yearlySpecificDay",
                FieldValue = new FieldValueCollection { new FieldValue { value = "DAY" } }
            });
            dr.Items.Add(new DataField
            {
                name = "yearlySpecificMonth2",
                FieldValue = new FieldValueCollection { new FieldValue { value = "1" } }
            });
            dr.Items.Add(new DataField
            {
                name = "rangeOfRecurrenceEndAfterInterval",
                FieldValue = new FieldValueCollection { new FieldValue { value = "1" } }
            });
            dr.Items.Add(new DataField
            {
                name = "rangeOfRecurrenceEndDateTime",
                FieldValue = new FieldValueCollection { new FieldValue { value = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") } }
            });
            dr.Items.Add(new DataField
            {
                name = "excludeTimeFrom",
                FieldValue = new FieldValueCollection { new FieldValue { value = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") } }
            });
            dr.Items.Add(new DataField
            {
                name = "excludeTimeTo",
                FieldValue = new FieldValueCollection { new FieldValue { value = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") } }
            });
            dr.Items.Add(new DataField
            {
                name = SCHED_EVENT_REG_REL_FK,
                FieldValue = new FieldValueCollection { new FieldValue { value = "0" } }
            });
            dr.Items.Add(new DataField
            {
                name = SCHED_EVENT_REG_ADMIN_FK,
                FieldValue = new FieldValueCollection { new FieldValue { value = "" } }
            });
            dr.Items.Add(new DataField
            {
                name = "agentGuid",
                FieldValue = new FieldValueCollection { new FieldValue { value = "" } }
            });
            dr.Items.Add(new DataField
            {
                name = "machGroupGuid",
                FieldValue = new FieldValueCollection { new FieldValue { value = "" } }
            });
            dr.Items.Add(new DataField
            {
                name = "orgCalendarFK",
                FieldValue = new FieldValueCollection { new FieldValue { value = "" } }
            });
            dr.Items.Add(new DataField
            {
                name = "createDateTime",
                FieldValue = new FieldValueCollection { new FieldValue { value = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") } }
            });
            // The filter and scope keys get Hermes.Util.XmlNullValue instead of an empty string.
            dr.Items.Add(new DataField
            {
                name = "DepartmentFilterFK",
                FieldValue = new FieldValueCollection { new FieldValue { value = Hermes.Util.XmlNullValue } }
            });
            dr.Items.Add(new DataField
            {
                name = "OrganizationFilterFK",
                FieldValue = new FieldValueCollection { new FieldValue { value = Hermes.Util.XmlNullValue } }
            });
            dr.Items.Add(new DataField
            {
                name = "ServiceDeskFilterFK",
                FieldValue = new FieldValueCollection { new FieldValue { value = Hermes.Util.XmlNullValue } }
            });
            dr.Items.Add(new DataField
            {
                name = "MachineFilterFK",
                FieldValue = new FieldValueCollection { new FieldValue { value = Hermes.Util.XmlNullValue } }
            });
            dr.Items.Add(new DataField
            {
                name = "MachineGroupFilterFK",
                FieldValue = new FieldValueCollection { new FieldValue { value = Hermes.Util.XmlNullValue } }
            });
            dr.Items.Add(new DataField
            {
                name = "NamedViewFilterFK",
                FieldValue = new FieldValueCollection { new FieldValue { value = Hermes.Util.XmlNullValue } }
            });
            dr.Items.Add(new DataField
            {
                name = "ScriptId",
                FieldValue = new FieldValueCollection { new FieldValue { value = "" } }
            });
            dr.Items.Add(new DataField
            {
                name = "UserName",
                FieldValue = new FieldValueCollection { new FieldValue { value = "" } }
            });
            dr.Items.Add(new DataField
            {
                name = "execWhenNextOnline",
                FieldValue = new FieldValueCollection { new FieldValue { value = "N" } }
            });
            dr.Items.Add(new DataField
            {
                name = "runAfterNextReboot",
                FieldValue = new FieldValueCollection { new FieldValue { value = "N" } }
            });
            dr.Items.Add(new DataField
            {
                name = "MachineFilterMask",
                FieldValue = new FieldValueCollection { new FieldValue { value = "*" } }
            });
            dr.Items.Add(new DataField
            {
                name = "ScopeFK",
                FieldValue = new FieldValueCollection { new FieldValue { value = Hermes.Util.XmlNullValue } }
            });
            dr.Items.Add(new DataField
            {
                name = "reschedule",
                FieldValue = new FieldValueCollection { new FieldValue { value = "false" } }
            });
            dr.Items.Add(new DataField
            {
                name = "distribution",
                FieldValue = new FieldValueCollection { new FieldValue { value = "3600" } }
            });

            // the scheduler control works with lower case data names, so convert all of them
            foreach (DataField field in dr.Items)
            {
                // Every name becomes lowercase, the constants included, so rowDesc becomes rowdesc
                // and eventEndpoint becomes eventendpoint. Code reading this template must use
                // those lowercase names.
                field.name = field.name.ToLower();
            }

            DataObject dob = new DataObject();
            dob.name = SCHEDULER_CONTROL;
            dob.DataRecord = new DataRecordCollection();
            dob.DataRecord.Add(dr);
            dob.totalRecords = 1;
            return dob;
        }

        /// <summary>
        /// Maps our scheduled item id to the org calendar schedule id with a scalar query.
        /// SetScheduleInfoAfterScheduleRun treats a value of zero or less as not found.
        /// </summary>
        public static decimal GetOrgCalSchedIdFromScheduleId(decimal schedItemId)
        {
            GetOrgCalSchedIdFromOurSchedId cmd = new GetOrgCalSchedIdFromOurSchedId(schedItemId);
            return DataHelper.ExecuteScalar<decimal>(cmd);
        }

        /// <summary>
        /// Returns the record that supplies LastRan, NextRun, Recurrence, Frequency, Range and
        /// recurrenceType to the callers here; each caller checks for null.
        /// </summary>
        public static DataRecord GetBasicScheduleInfo(decimal orgCalendarScheduleId, decimal partitionId, int adminId)
        {
            GetBasicScheduleInfo cmd = new GetBasicScheduleInfo(orgCalendarScheduleId, partitionId, adminId);
            return DataHelper.ExecuteDataRecord(cmd);
        }

        /// <summary>
        /// Scalar query for the NextRun value set after a run whose recurrence type is not ONCE,
        /// keyed by the org calendar schedule id.
        /// </summary>
        private static DateTime GetNextNextRunForScheduledItem(decimal orgCalendarScheduleId)
        {
            GetNextNextRunForScheduledItem cmd = new GetNextNextRunForScheduledItem(orgCalendarScheduleId);
            return DataHelper.ExecuteScalar<DateTime>(cmd);
        }

        /// <summary>
        /// Returns the partition's scheduled items as a DataObject named Schedule.
        /// </summary>
        public static DataObject GetScheduleInfo(decimal partitionId)
        {
            GetScheduledItems cmd = new GetScheduledItems(partitionId);
            return DataHelper.ExecuteDataObject(cmd, "Schedule");
        }

        /// <summary>
        /// Uses the same query as GetScheduleInfo but reads only one record. Returns null when
        /// there is none, otherwise the item with its schedule loaded by its Id.
        /// </summary>
        public static ScheduledItem GetFullScheduleInfo(decimal partitionId)
        {
            GetScheduledItems cmd = new GetScheduledItems(partitionId);
            DataRecord dr = DataHelper.ExecuteDataRecord(cmd);
            if (dr == null) return null;

            ScheduledItem schedItem = new ScheduledItem(dr);
            schedItem.Schedule = GetScheduledItemSchedule(schedItem.Id);
            
            return schedItem;
        }

        /// <summary>
        /// Returns the default template with stored values laid over it, not the stored object
        /// itself. The stored object must have at least one record.
        /// </summary>
        private static DataObject GetScheduledItemSchedule(decimal schedItemId)
        {
            SelectScheduledItemSchedule cmd = new SelectScheduledItemSchedule(schedItemId);
            DataObject baseSchedule = GetDefaultSchedule();
            DataObject dob = DataHelper.ExecuteDataObject(cmd, SCHEDULER_CONTROL);
            // The endpoint, id and reschedule keys are added to the stored record before the
            // overlay, so they can flow into the result wherever the template has a matching
            // field.
            dob.DataRecord[0].Add(SCHED_EVENT_REG_ENDPOINT, DEFAULTENDPOINTFORSCHEDULE);
            dob.DataRecord[0].Add(SCHED_EVENT_REG_DATA, schedItemId);
            dob.DataRecord[0].Add(SCHED_EVENT_REG_REL_FK, schedItemId);
            dob.DataRecord[0].Add(SCHED_EVENT_REG_REF, schedItemId);
            dob.DataRecord[0].Add(SCHED_EVENT_REG_RESCHEDULE, "true");

            // Each template field with a stored field of the same name takes that field's values.
            // Template fields with no stored match keep their defaults, and stored fields the
            // template lacks are left out. Template names are lowercase, so a match depends on how
            // Find compares names.
            foreach (DataField df in baseSchedule.DataRecord[0].Items)
            {
                DataField field = dob.DataRecord[0].Find<DataField>(df.name);
                if (field != null)
                {
                    df.FieldValue = field.FieldValue;
                }
            }
            return baseSchedule;
        }

        /// <summary>
        /// The request is passed into the history command along with the item id; the result is a
        /// DataObject named ScheduleHistoryItems.
        /// </summary>
        public static DataObject GetScheduleHistoryItems(DataRequest request, decimal schedItemId)
        {
            GetScheduledItemHistory cmd = new GetScheduledItemHistory(request, schedItemId);            
            return DataHelper.ExecuteDataObject(cmd, "ScheduleHistoryItems");
        }

        /// <summary>
        /// Deletes the local row first, then asks the event scheduler to remove the org calendar
        /// events, passing the org calendar id as text. Callers supply both ids; nothing here
        /// derives one from the other.
        /// </summary>
        internal static void DeleteScheduledItem(decimal scheduleItemId, decimal orgCalScheduleId, TransactionGenericBase transBase)
        {
            // delete the from our own table
            DeleteSchedule deleteCmd = new DeleteSchedule(scheduleItemId);
            DataHelper.ExecuteNonQuery(deleteCmd);

            // delete from the Org Calendar table
            transBase.SendMessage(orgCalScheduleId.ToString(), "System", "EventScheduler", "DeleteOrgCalendarEvents");
        }

        // hard coding endpoint since it's not otherwise availale to us
        // This needs to match what's in DailyScheduleImpl.cs
        private readonly static string DEFAULTENDPOINTFORSCHEDULE = "ServiceDesk.ServiceDesk.Common.DailySchedule";
        /// <summary>
        /// Name used for the DataObject of both the default template and the stored schedule load.
        /// </summary>
        private readonly static string SCHEDULER_CONTROL = "Scheduler";

        /// <summary>
        /// Keys starting SCHED_EVENT_REG are written into the schedule record sent to the
        /// scheduler. Those starting SCHED_EVENT_RESULT are read from the GetBasicScheduleInfo
        /// record.
        /// </summary>
        private const string SCHED_EVENT_REG_DESCRIPTION = "rowDesc";
        private const string SCHED_EVENT_REG_RESCHEDULE = "reschedule";
        private const string SCHED_EVENT_REG_ENDPOINT = "eventEndpoint";
        private const string SCHED_EVENT_REG_DATA = "data";
        private const string SCHED_EVENT_REG_REL_FK = "relatedObjectFK";
        private const string SCHED_EVENT_REG_REF = "ref";
        private const string SCHED_EVENT_REG_ADMIN_FK = "submittedByFK";
        /// <summary>
        /// Same text as SCHED_EVENT_RESULT_RECURRENCE_TYPE; this one names the template field, the
        /// other is read from run details.
        /// </summary>
        private const string SCHED_EVENT_REG_RECURRENCE_TYPE = "recurrenceType";
        private const string SCHED_EVENT_RESULT_LAST_RUN = "LastRan";
        private const string SCHED_EVENT_RESULT_NEXT_RUN = "NextRun";
        private const string SCHED_EVENT_RESULT_RECURRENCE = "Recurrence";
        private const string SCHED_EVENT_RESULT_FREQUENCY = "Frequency";
        private const string SCHED_EVENT_RESULT_RANGE = "Range";
        private const string SCHED_EVENT_RESULT_RECURRENCE_TYPE = "recurrenceType";
        /// <summary>
        /// Compared case-insensitively against the recurrence type read after a run.
        /// </summary>
        private const string RECURRENCE_TYPE_ONCE = "ONCE";
        private const string RECURRENCE_TYPE_DAILY = "DAILY";
    }
}

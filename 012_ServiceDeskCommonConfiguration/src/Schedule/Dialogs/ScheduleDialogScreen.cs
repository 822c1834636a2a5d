/*
 * Backs a dialog where a user picks one next run time for the schedule of the current partition,
 * and supplies a static template that describes every field of a schedule form. On start, it loads
 * the schedule item and a summary row for PartitionId. It then fills the shared RootDataRecord
 * with the item id, the stored next run time and a translated prompt. On Save, it loads the item
 * again, writes the chosen time into the schedule's start window and saves. It then reports the
 * dialog as modified, or records a system error if any step throws. The "NextRunTime" key is the
 * only data link between start and save, so both steps must use the same spelling.
 * DefaultScheduleMetaObject is static and does not touch dialog state: each call builds a new
 * field-description object, and of its seven recurrence pattern flags only the daily one is left
 * enabled.
 */
using System;
using Hermes;
using Pridavex.AppFoundation.Presentation;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.Scheduler.Commands;
using ServiceDesk.Common.Models;
using Pridavex.AppFoundation.Common;
using System.ComponentModel;

namespace ServiceDesk.CommonConfiguration.Schedule.Dialogs
{
    /// <summary>
    /// Derives from DialogPage and uses members it does not declare, such as PartitionId,
    /// RootDataRecord, DialogFileName, TranslateValue, SetInteractionResponse and AddSystemError.
    /// The class itself adds the layout path, the start-up data, a save handler and the static
    /// field template. Its instance state is the one readonly field plus whatever the two overrides
    /// place in RootDataRecord.
    /// </summary>
    public class ScheduleDialogScreen: DialogPage
    {
        /// <summary>
        /// Protected and readonly, so derived dialogs can read the control name "Scheduler" but
        /// cannot reassign it after construction.
        /// </summary>
        protected readonly string SCHEDULER_CONTROL = "Scheduler";

        /// <summary>
        /// The override only assigns DialogFileName and does nothing else, so any change to the
        /// dialog's layout file location is made here alone.
        /// </summary>
        protected override void XmlFile_Loading()
        {
            // The path is relative and the literal uses escaped backslashes, so each double
            // backslash in the source becomes a single backslash separator in the stored value.
            DialogFileName = "ServiceDesk\\CommonConfiguration\\Schedule\\Dialogs\\XML\\ScheduleDialogScreen.xml";
        }

        /// <summary>
        /// Runs the base start first, then adds three entries to RootDataRecord: "id",
        /// "NextRunTime" and "NextRunText". It makes two separate provider calls for the same
        /// PartitionId, one returning a ScheduledItem and one returning a DataObject, and takes
        /// only one value from each. Nothing is saved here; the values stay in RootDataRecord until
        /// HandleSave reads "NextRunTime" back.
        /// </summary>
        protected override void Dialog_Start()
        {

            // The base start logic runs before any key is added. This keeps whatever the base sets
            // up in place before this override writes its own values into RootDataRecord.
            base.Dialog_Start();

            // Loads the full schedule item for this partition only to take its Id. The object is a
            // local variable and is not kept, which is why HandleSave has to fetch the item again
            // by PartitionId.
            ScheduledItem item = ScheduleProvider.GetFullScheduleInfo(PartitionId);


            // The id is stored under the key "id". HandleSave does not read it back; it works from
            // PartitionId instead.
            RootDataRecord.Add("id", item.Id);

            // A second lookup for the same partition returns a DataObject whose first record
            // supplies the stored NextRun value read two lines below.
            DataObject submitTemplateRow = ScheduleProvider.GetScheduleInfo(PartitionId);

           
            // DateTime.Today is midnight at the start of the current local date, with no time
            // part. For example, a dialog opened in the afternoon still gets 00:00 of that day
            // here.
            DateTime _nextRunDateTime = DateTime.Today;


            // Reads only DataRecord[0], so the lookup must return at least one record. The result
            // goes in under "NextRunTime", the key HandleSave later reads as a DateTime, with
            // DateTime.Today passed to FindValue as the second argument after the "NextRun" key.
            RootDataRecord.Add("NextRunTime", submitTemplateRow.DataRecord[0].FindValue("NextRun", _nextRunDateTime));
            // The prompt passes through TranslateValue before it is stored, so RootDataRecord
            // holds the translated text rather than the English literal.
            RootDataRecord.Add("NextRunText", TranslateValue("Choose time to run scheduler:"));

        }

        /// <summary>
        /// The attribute ties this method to the "Save" interaction with the SAVE command type. The
        /// method takes no arguments and reads everything it needs from RootDataRecord, PartitionId
        /// and HermesHeader.
        /// </summary>
        [InteractionControllerHandler("Save", KS_REQUEST_ACTION_CMD_TYPES.SAVE)]
        protected void HandleSave()
        {
            // The whole save sits in one try block. A failure at any step, from reloading the item
            // to saving it, goes to the catch below and skips the modified response.
            try
            {
                // Fetches a fresh copy of the item for the partition rather than reusing anything
                // loaded in Dialog_Start. Edits made below therefore apply to this newly loaded
                // object.
                ScheduledItem item = ScheduleProvider.GetFullScheduleInfo(PartitionId);
                // Stamps the item with the admin id from HermesHeader before any schedule values
                // change, so the saved item carries the id of the current admin.
                item.AdminId = HermesHeader.AdminID;

                // Reads back, as a DateTime, the value placed under "NextRunTime" in Dialog_Start
                // and possibly changed in the dialog since.
                DateTime DTNextRun = RootDataRecord.FindValue<DateTime>("NextRunTime");

                // The same instant is written to all four start-window fields, so the from and to
                // bounds end up equal. Each write uses DateTime.ToString() with no format, which
                // formats with the current culture. For a choice of 14:30 on a given day, all four
                // fields receive the identical full date-and-time string. This includes the fields
                // whose template entries use DATE or MINUTES precision.
                item.Schedule.DataRecord[0].Add("startdatefrom", DTNextRun.ToString());
                item.Schedule.DataRecord[0].Add("starttimefrom", DTNextRun.ToString());
                item.Schedule.DataRecord[0].Add("startdateto", DTNextRun.ToString());
                item.Schedule.DataRecord[0].Add("starttimeto", DTNextRun.ToString());

                // Passes the dialog itself along with the item. This is the last call that can
                // throw before the response is set.
                ScheduleProvider.SaveScheduledItem(item, this);


                // Reached only when every step above returned without throwing. This marks the
                // configuration dialog as modified for the caller.
                SetInteractionResponse(KS_RESPONSE_CODES.SET_CONFIGURATION_DIALOG_MODIFIED);

            }
            catch (Exception ex)
            {

                // Any exception is caught here and reported with a fixed message plus the
                // exception object. The handler then returns normally, and the modified response
                // stays unset.
                AddSystemError("There was an error scheduling the item. ", ex);
            }

        }


        /// <summary>
        /// Builds and returns a new ScheduleMetaObjectType that describes every field of a schedule
        /// form, together with flags saying which sections and recurrence patterns apply. Each
        /// field object follows one layout: name is the lowercase key, dbColumn the column name,
        /// caption the label, and visible whether it is shown. Number fields add precision and
        /// scale, boolean fields map true and false to "Y" and "N", and choice fields carry
        /// FieldValidValue lists filled by index. Every call constructs new objects and nothing is
        /// cached, so a caller may change the result without affecting later calls.
        /// </summary>
        internal static Pridavex.Model.Interaction.ScheduleMetaObjectType DefaultScheduleMetaObject()
        {
            // Declared before it is assigned. The object initializer below sets the flags and the
            // first group of fields, and the statements after it add the remaining fields one at a
            // time.
            Pridavex.Model.Interaction.ScheduleMetaObjectType scheduleMetaObject;

            // Execution is left out, while the recurrence, range-of-recurrence and date-time
            // sections are included. Of the seven recurrence pattern flags, only daily is set to
            // false, so every other pattern is disabled, as are the distribution window and
            // power-up-if-offline. Each optional setting such as visible, maxLength, precision or
            // scale is paired with its Specified flag set to true, marking that value as given.
            scheduleMetaObject = new Pridavex.Model.Interaction.ScheduleMetaObjectType()
            {
                includeExecution = false,
                includeRangeOfRecurrence = true,
                includeRecurrence = true,
                includeScheduleDateAndTime = true,
                disableDistributionWindow = true,
                disableOneTimeRecurrencePattern = true,
                disableMinutesRecurrencePattern = true,
                disableHourlyRecurrencePattern = true,
                disableDailyRecurrencePattern = false,
                disableWeeklyRecurrencePattern = true,
                disableMonthlyRecurrencePattern = true,
                disableYearlyRecurrencePattern = true,
                disablePowerUpIfOffline = true,
                id = new Pridavex.Model.Interaction.KeyField()
                {
                    name = "id",
                    dbColumn = "id",
                    caption = "Id",
                    visible = false,
                    visibleSpecified = true
                },
                @ref = new Pridavex.Model.Interaction.StringField()
                {
                    name = "ref",
                    dbColumn = "ref",
                    caption = "Ref",
                    maxLength = 100,
                    maxLengthSpecified = true,
                    visible = false,
                    visibleSpecified = true,
                },
                partitionId = new Pridavex.Model.Interaction.NumberField()
                {
                    name = "partitionid",
                    dbColumn = "partitionId",
                    caption = "Partition Id",
                    precision = 26,
                    precisionSpecified = true,
                    scale = 0,
                    scaleSpecified = true,
                    visible = false,
                    visibleSpecified = true
                },
                tranId = new Pridavex.Model.Interaction.NumberField()
                {
                    name = "tranid",
                    dbColumn = "tranId",
                    caption = "Tran Id",
                    precision = 26,
                    precisionSpecified = true,
                    scale = 0,
                    scaleSpecified = true,
                    visible = false,
                    visibleSpecified = true
                },
                effId = new Pridavex.Model.Interaction.NumberField()
                {
                    name = "effid",
                    dbColumn = "effId",
                    caption = "Effective Id",
                    precision = 26,
                    precisionSpecified = true,
                    scale = 0,
                    scaleSpecified = true,
                    visible = false,
                    visibleSpecified = true
                },
                status = new Pridavex.Model.Interaction.NumberField()
                {
                    name = "status",
                    dbColumn = "status",
                    caption = "Status",
                    precision = 8,
                    precisionSpecified = true,
                    scale = 0,
                    scaleSpecified = true,
                    visible = false,
                    visibleSpecified = true
                },
                hasUserData = new Pridavex.Model.Interaction.BooleanField()
                {
                    name = "hasuserdata",
                    dbColumn = "hasUserData",
                    caption = "Has User Data",
                    trueValue = "Y",
                    falseValue = "N",
                    visible = false,
                    visibleSpecified = true
                },
                rowDesc = new Pridavex.Model.Interaction.StringField()
                {
                    name = "rowdesc",
                    dbColumn = "rowDesc",
                    caption = "Description",
                    maxLength = 256,
                    maxLengthSpecified = true,
                    visible = true,
                    visibleSpecified = true
                },
                startTimeFrom = new Pridavex.Model.Interaction.DateTimeField()
                {
                    name = "starttimefrom",
                    dbColumn = "startTimeFrom",
                    caption = "",
                    precision = Pridavex.Model.Interaction.DateTimeFieldPrecision.MINUTES,
                    precisionSpecified = true,
                    visible = true,
                    visibleSpecified = true
                },
                startDateFrom = new Pridavex.Model.Interaction.DateTimeField()
                {
                    name = "startdatefrom",
                    dbColumn = "startDateFrom",
                    caption = "Start Between",
                    precision = Pridavex.Model.Interaction.DateTimeFieldPrecision.DATE,
                    precisionSpecified = true,
                    visible = true,
                    visibleSpecified = true
                },
                startTimeTo = new Pridavex.Model.Interaction.DateTimeField()
                {
                    name = "starttimeto",
                    dbColumn = "startTimeTo",
                    caption = "",
                    precision = Pridavex.Model.Interaction.DateTimeFieldPrecision.MINUTES,
                    precisionSpecified = true,
                    visible = true,
                    visibleSpecified = true
                },
                startDateTo = new Pridavex.Model.Interaction.DateTimeField()
                {
                    name = "startdateto",
                    dbColumn = "startDateTo",
                    caption = "and",
                    precision = Pridavex.Model.Interaction.DateTimeFieldPrecision.DATE,
                    precisionSpecified = true,
                    visible = true,
                    visibleSpecified = true
                },
                recurrenceType = new Pridavex.Model.Interaction.ConstrainedStringField()
                {
                    name = "recurrencetype",
                    dbColumn = "recurrenceType",
                    caption = "Recurrence",
                    visible = true,
                    visibleSpecified = true,
                    FieldValidValue = new Pridavex.Model.Interaction.FieldValidValueCollection()
                    {
                        new Pridavex.Model.Interaction.FieldValidValue()
                    }
                }
            };
            // The initializer seeded recurrenceType with one empty FieldValidValue, so index 0
            // already exists and is filled here. Each later entry is first added and then filled
            // through its new index, which gives Once, Hourly, Daily, Weekly, Monthly and Yearly
            // at indexes 0 to 5. Each index is filled only after the Add that creates it, so a
            // reordering has to keep the Add ahead of its two assignments.
            scheduleMetaObject.recurrenceType.FieldValidValue[0].name = "Once";
            scheduleMetaObject.recurrenceType.FieldValidValue[0].value = "ONCE";
            scheduleMetaObject.recurrenceType.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.recurrenceType.FieldValidValue[1].name = "Hourly";
            scheduleMetaObject.recurrenceType.FieldValidValue[1].value = "HOURLY";
            scheduleMetaObject.recurrenceType.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.recurrenceType.FieldValidValue[2].name = "Daily";
            scheduleMetaObject.recurrenceType.FieldValidValue[2].value = "DAILY";
            scheduleMetaObject.recurrenceType.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.recurrenceType.FieldValidValue[3].name = "Weekly";
            scheduleMetaObject.recurrenceType.FieldValidValue[3].value = "WEEKLY";
            scheduleMetaObject.recurrenceType.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.recurrenceType.FieldValidValue[4].name = "Monthly";
            scheduleMetaObject.recurrenceType.FieldValidValue[4].value = "MONTHLY";
            scheduleMetaObject.recurrenceType.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.recurrenceType.FieldValidValue[5].name = "Yearly";
            scheduleMetaObject.recurrenceType.FieldValidValue[5].value = "YEARLY";
            // Built after the initializer and filled with the same seed-then-Add pattern: one
            // empty value in the collection initializer, then an index assignment for each entry.
            scheduleMetaObject.rangeOfRecurrenceType = new Pridavex.Model.Interaction.ConstrainedStringField()
            {
                name = "rangeofrecurrencetype",
                dbColumn = "rangeOfRecurrenceType",
                caption = "Range of Recurrence",
                visible = true,
                visibleSpecified = true,
                FieldValidValue = new Pridavex.Model.Interaction.FieldValidValueCollection()
                {
                    new Pridavex.Model.Interaction.FieldValidValue()
                }
            };
            // Three entries result: value "1" labelled "No end date", then values "2" and "3",
            // whose display names are empty strings.
            scheduleMetaObject.rangeOfRecurrenceType.FieldValidValue[0].name = "No end date";
            scheduleMetaObject.rangeOfRecurrenceType.FieldValidValue[0].value = "1";
            scheduleMetaObject.rangeOfRecurrenceType.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.rangeOfRecurrenceType.FieldValidValue[1].name = "";
            scheduleMetaObject.rangeOfRecurrenceType.FieldValidValue[1].value = "2";
            scheduleMetaObject.rangeOfRecurrenceType.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.rangeOfRecurrenceType.FieldValidValue[2].name = "";
            scheduleMetaObject.rangeOfRecurrenceType.FieldValidValue[2].value = "3";
            // Boolean fields in this template store "Y" for true and "N" for false. This one is
            // visible, as are the two offline-related flags that follow.
            scheduleMetaObject.skipIfOffline = new Pridavex.Model.Interaction.BooleanField()
            {
                name = "skipifoffline",
                dbColumn = "skipIfOffline",
                caption = "Skip if offline",
                trueValue = "Y",
                falseValue = "N",
                visible = true,
                visibleSpecified = true
            };
            scheduleMetaObject.powerUpIfOffline = new Pridavex.Model.Interaction.BooleanField()
            {
                name = "powerupifoffline",
                dbColumn = "powerUpIfOffline",
                caption = "Power up if offline",
                trueValue = "Y",
                falseValue = "N",
                visible = true,
                visibleSpecified = true
            };
            scheduleMetaObject.execWhenNextOnline = new Pridavex.Model.Interaction.BooleanField()
            {
                name = "execwhennextonline",
                dbColumn = "execWhenNextOnline",
                caption = "If offline, execute immediately when next online",
                trueValue = "Y",
                falseValue = "N",
                visible = true,
                visibleSpecified = true
            };
            // Another visible Y/N flag. The DateTime fields excludeTimeFrom and excludeTimeTo are
            // defined later, each at minute precision.
            scheduleMetaObject.excludeTimeRange = new Pridavex.Model.Interaction.BooleanField()
            {
                name = "excludetimerange",
                dbColumn = "excludeTimeRange",
                caption = "Exclude time range",
                trueValue = "Y",
                falseValue = "N",
                visible = true,
                visibleSpecified = true
            };
            // The interval fields share precision 4 and scale 0, so each holds a whole number of
            // at most four digits, from 0 to 9999. Each has visible set to false and gives a unit
            // label in promptAfter, here "minutes(s)".
            scheduleMetaObject.recurringMinutesInterval = new Pridavex.Model.Interaction.NumberField()
            {
                name = "recurringminutesinterval",
                dbColumn = "recurringMinutesInterval",
                caption = "Every",
                promptAfter = "minutes(s)",
                precision = 4,
                precisionSpecified = true,
                scale = 0,
                scaleSpecified = true,
                visible = false,
                visibleSpecified = true
            };
            // Same shape as the minutes interval. Only name, column and the "hour(s)" label
            // differ.
            scheduleMetaObject.recurringHoursInterval = new Pridavex.Model.Interaction.NumberField()
            {
                name = "recurringhoursinterval",
                dbColumn = "recurringHoursInterval",
                caption = "Every",
                promptAfter = "hour(s)",
                precision = 4,
                precisionSpecified = true,
                scale = 0,
                scaleSpecified = true,
                visible = false,
                visibleSpecified = true
            };
            // Same shape again, with "day(s)" as its label. Daily is the only recurrence pattern
            // not disabled in the flags above.
            scheduleMetaObject.recurringDaysInterval = new Pridavex.Model.Interaction.NumberField()
            {
                name = "recurringdaysinterval",
                dbColumn = "recurringDaysInterval",
                caption = "Every",
                promptAfter = "day(s)",
                precision = 4,
                precisionSpecified = true,
                scale = 0,
                scaleSpecified = true,
                visible = false,
                visibleSpecified = true
            };
            // The "week(s) on" label comes just before the seven day-of-week flags that follow.
            scheduleMetaObject.recurringWeeksInterval = new Pridavex.Model.Interaction.NumberField()
            {
                name = "recurringweeksinterval",
                dbColumn = "recurringWeeksInterval",
                caption = "Every",
                promptAfter = "week(s) on",
                precision = 4,
                precisionSpecified = true,
                scale = 0,
                scaleSpecified = true,
                visible = false,
                visibleSpecified = true
            };
            // The seven day flags run from Sunday to Saturday, one statement each and in that
            // order. Each is visible, uses the Y/N mapping, and has the day name as its caption.
            scheduleMetaObject.sundayFlag = new Pridavex.Model.Interaction.BooleanField()
            {
                name = "sundayflag",
                dbColumn = "sundayFlag",
                caption = "Sunday",
                trueValue = "Y",
                falseValue = "N",
                visible = true,
                visibleSpecified = true
            };
            scheduleMetaObject.mondayFlag = new Pridavex.Model.Interaction.BooleanField()
            {
                name = "mondayflag",
                dbColumn = "mondayFlag",
                caption = "Monday",
                trueValue = "Y",
                falseValue = "N",
                visible = true,
                visibleSpecified = true
            };
            scheduleMetaObject.tuesdayFlag = new Pridavex.Model.Interaction.BooleanField()
            {
                name = "tuesdayflag",
                dbColumn = "tuesdayFlag",
                caption = "Tuesday",
                trueValue = "Y",
                falseValue = "N",
                visible = true,
                visibleSpecified = true
            };
            scheduleMetaObject.wednesdayFlag = new Pridavex.Model.Interaction.BooleanField()
            {
                name = "wednesdayflag",
                dbColumn = "wednesdayFlag",
                caption = "Wednesday",
                trueValue = "Y",
                falseValue = "N",
                visible = true,
                visibleSpecified = true
            };
            scheduleMetaObject.thursdayFlag = new Pridavex.Model.Interaction.BooleanField()
            {
                name = "thursdayflag",
                dbColumn = "thursdayFlag",
                caption = "Thursday",
                trueValue = "Y",
                falseValue = "N",
                visible = true,
                visibleSpecified = true
            };
            scheduleMetaObject.fridayFlag = new Pridavex.Model.Interaction.BooleanField()
            {
                name = "fridayflag",
                dbColumn = "fridayFlag",
                caption = "Friday",
                trueValue = "Y",
                falseValue = "N",
                visible = true,
                visibleSpecified = true
            };
            scheduleMetaObject.saturdayFlag = new Pridavex.Model.Interaction.BooleanField()
            {
                name = "saturdayflag",
                dbColumn = "saturdayFlag",
                caption = "Saturday",
                trueValue = "Y",
                falseValue = "N",
                visible = true,
                visibleSpecified = true
            };
            // The month interval uses the same hidden, four-digit whole-number layout as the other
            // intervals, with "month(s) on" as its label.
            scheduleMetaObject.recurringMonthsInterval = new Pridavex.Model.Interaction.NumberField()
            {
                name = "recurringmonthsinterval",
                dbColumn = "recurringMonthsInterval",
                caption = "Every",
                promptAfter = "month(s) on",
                precision = 4,
                precisionSpecified = true,
                scale = 0,
                scaleSpecified = true,
                visible = false,
                visibleSpecified = true
            };
            // Occurrence choices from First to Last are built with the seed-then-Add pattern. The
            // yearly occurrence list further down repeats the same five entries in its own
            // collection.
            scheduleMetaObject.monthlySpecificOccurrence = new Pridavex.Model.Interaction.ConstrainedStringField()
            {
                name = "monthlyspecificoccurrence",
                dbColumn = "monthlySpecificOccurrence",
                caption = "",
                visible = true,
                visibleSpecified = true,
                FieldValidValue = new Pridavex.Model.Interaction.FieldValidValueCollection()
                {
                    new Pridavex.Model.Interaction.FieldValidValue()
                }
            };
            // After these statements the list holds five entries at indexes 0 to 4, with uppercase
            // values FIRST, SECOND, THIRD, FOURTH and LAST and mixed-case labels.
            scheduleMetaObject.monthlySpecificOccurrence.FieldValidValue[0].name = "First";
            scheduleMetaObject.monthlySpecificOccurrence.FieldValidValue[0].value = "FIRST";
            scheduleMetaObject.monthlySpecificOccurrence.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.monthlySpecificOccurrence.FieldValidValue[1].name = "Second";
            scheduleMetaObject.monthlySpecificOccurrence.FieldValidValue[1].value = "SECOND";
            scheduleMetaObject.monthlySpecificOccurrence.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.monthlySpecificOccurrence.FieldValidValue[2].name = "Third";
            scheduleMetaObject.monthlySpecificOccurrence.FieldValidValue[2].value = "THIRD";
            scheduleMetaObject.monthlySpecificOccurrence.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.monthlySpecificOccurrence.FieldValidValue[3].name = "Fourth";
            scheduleMetaObject.monthlySpecificOccurrence.FieldValidValue[3].value = "FOURTH";
            scheduleMetaObject.monthlySpecificOccurrence.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.monthlySpecificOccurrence.FieldValidValue[4].name = "Last";
            scheduleMetaObject.monthlySpecificOccurrence.FieldValidValue[4].value = "LAST";
            // Declared with precision 1 and scale 0, one whole digit with no decimals. It is
            // hidden and has an empty trailing prompt.
            scheduleMetaObject.monthlyIntervalType = new Pridavex.Model.Interaction.NumberField()
            {
                name = "monthlyintervaltype",
                dbColumn = "monthlyIntervalType",
                caption = "Month Interval",
                promptAfter = "",
                precision = 1,
                precisionSpecified = true,
                scale = 0,
                scaleSpecified = true,
                visible = false,
                visibleSpecified = true
            };
            // Same layout as monthlyIntervalType: precision 1, scale 0, hidden, with "Day of the
            // month" as the caption.
            scheduleMetaObject.monthday = new Pridavex.Model.Interaction.NumberField()
            {
                name = "monthday",
                dbColumn = "monthday",
                caption = "Day of the month",
                promptAfter = "",
                precision = 1,
                precisionSpecified = true,
                scale = 0,
                scaleSpecified = true,
                visible = false,
                visibleSpecified = true
            };
            // Ten day choices in total: DAY, WEEKDAY and WEEKEND_DAY at indexes 0 to 2, then the
            // seven weekdays from SUNDAY at index 3 to SATURDAY at index 9.
            scheduleMetaObject.monthlySpecificDay = new Pridavex.Model.Interaction.ConstrainedStringField()
            {
                name = "monthlyspecificday",
                dbColumn = "monthlySpecificDay",
                caption = "",
                visible = true,
                visibleSpecified = true,
                FieldValidValue = new Pridavex.Model.Interaction.FieldValidValueCollection()
                {
                    new Pridavex.Model.Interaction.FieldValidValue()
                }
            };
            scheduleMetaObject.monthlySpecificDay.FieldValidValue[0].name = "Day";
            scheduleMetaObject.monthlySpecificDay.FieldValidValue[0].value = "DAY";
            scheduleMetaObject.monthlySpecificDay.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.monthlySpecificDay.FieldValidValue[1].name = "Weekday";
            scheduleMetaObject.monthlySpecificDay.FieldValidValue[1].value = "WEEKDAY";
            scheduleMetaObject.monthlySpecificDay.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.monthlySpecificDay.FieldValidValue[2].name = "Weekend day";
            scheduleMetaObject.monthlySpecificDay.FieldValidValue[2].value = "WEEKEND_DAY";
            scheduleMetaObject.monthlySpecificDay.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.monthlySpecificDay.FieldValidValue[3].name = "Sunday";
            scheduleMetaObject.monthlySpecificDay.FieldValidValue[3].value = "SUNDAY";
            scheduleMetaObject.monthlySpecificDay.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.monthlySpecificDay.FieldValidValue[4].name = "Monday";
            scheduleMetaObject.monthlySpecificDay.FieldValidValue[4].value = "MONDAY";
            scheduleMetaObject.monthlySpecificDay.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.monthlySpecificDay.FieldValidValue[5].name = "Tuesday";
            scheduleMetaObject.monthlySpecificDay.FieldValidValue[5].value = "TUESDAY";
            scheduleMetaObject.monthlySpecificDay.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.monthlySpecificDay.FieldValidValue[6].name = "Wednesday";
            scheduleMetaObject.monthlySpecificDay.FieldValidValue[6].value = "WEDNESDAY";
            scheduleMetaObject.monthlySpecificDay.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.monthlySpecificDay.FieldValidValue[7].name = "Thursday";
            scheduleMetaObject.monthlySpecificDay.FieldValidValue[7].value = "THURSDAY";
            scheduleMetaObject.monthlySpecificDay.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.monthlySpecificDay.FieldValidValue[8].name = "Friday";
            scheduleMetaObject.monthlySpecificDay.FieldValidValue[8].value = "FRIDAY";
            scheduleMetaObject.monthlySpecificDay.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.monthlySpecificDay.FieldValidValue[9].name = "Saturday";
            scheduleMetaObject.monthlySpecificDay.FieldValidValue[9].value = "SATURDAY";
            // Its dbColumn begins with a capital letter, unlike most columns here; Reschedule and
            // Distribution below do the same. The template spells it exactly as given. It is
            // hidden, with precision 1 and scale 0.
            scheduleMetaObject.recurringYearsInterval = new Pridavex.Model.Interaction.NumberField()
            {
                name = "recurringyearsinterval",
                dbColumn = "RecurringYearsInterval",
                caption = "Recurring Years Interval",
                promptAfter = "",
                precision = 1,
                precisionSpecified = true,
                scale = 0,
                scaleSpecified = true,
                visible = false,
                visibleSpecified = true
            };
            // Two choices whose values are the strings "1" and "2", labelled "Every" and "The",
            // added with the same seed-then-Add pattern.
            scheduleMetaObject.yearlyIntervalType = new Pridavex.Model.Interaction.ConstrainedStringField()
            {
                name = "yearlyintervaltype",
                dbColumn = "yearlyIntervalType",
                caption = "",
                visible = true,
                visibleSpecified = true,
                FieldValidValue = new Pridavex.Model.Interaction.FieldValidValueCollection()
                {
                    new Pridavex.Model.Interaction.FieldValidValue()
                }
            };
            scheduleMetaObject.yearlyIntervalType.FieldValidValue[0].name = "Every";
            scheduleMetaObject.yearlyIntervalType.FieldValidValue[0].value = "1";
            scheduleMetaObject.yearlyIntervalType.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlyIntervalType.FieldValidValue[1].name = "The";
            scheduleMetaObject.yearlyIntervalType.FieldValidValue[1].value = "2";
            // Twelve months are stored as string values "1" to "12", January at index 0 and
            // December at index 11, so each value is its index plus one. For example, March sits
            // at index 2 with value "3".
            scheduleMetaObject.yearlySpecificMonth = new Pridavex.Model.Interaction.ConstrainedStringField()
            {
                name = "yearlyspecificmonth",
                dbColumn = "yearlySpecificMonth",
                caption = "",
                visible = true,
                visibleSpecified = true,
                FieldValidValue = new Pridavex.Model.Interaction.FieldValidValueCollection()
                {
                    new Pridavex.Model.Interaction.FieldValidValue()
                }
            };
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue[0].name = "January";
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue[0].value = "1";
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue[1].name = "February";
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue[1].value = "2";
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue[2].name = "March";
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue[2].value = "3";
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue[3].name = "April";
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue[3].value = "4";
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue[4].name = "May";
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue[4].value = "5";
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue[5].name = "June";
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue[5].value = "6";
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue[6].name = "July";
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue[6].value = "7";
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue[7].name = "August";
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue[7].value = "8";
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue[8].name = "September";
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue[8].value = "9";
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue[9].name = "October";
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue[9].value = "10";
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue[10].name = "November";
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue[10].value = "11";
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue[11].name = "December";
            scheduleMetaObject.yearlySpecificMonth.FieldValidValue[11].value = "12";
            // A hidden four-digit whole number with an empty caption, the same numeric shape as
            // the interval fields.
            scheduleMetaObject.yearDay = new Pridavex.Model.Interaction.NumberField()
            {
                name = "yearday",
                dbColumn = "yearDay",
                caption = "",
                precision = 4,
                precisionSpecified = true,
                scale = 0,
                scaleSpecified = true,
                visible = false,
                visibleSpecified = true
            };
            // Holds the same five occurrence values as monthlySpecificOccurrence but in a
            // separately built collection, so the monthly and yearly lists are distinct objects.
            scheduleMetaObject.yearlySpecificOccurrence = new Pridavex.Model.Interaction.ConstrainedStringField()
            {
                name = "yearlyspecificoccurrence",
                dbColumn = "yearlySpecificOccurrence",
                caption = "",
                visible = true,
                visibleSpecified = true,
                FieldValidValue = new Pridavex.Model.Interaction.FieldValidValueCollection()
                {
                    new Pridavex.Model.Interaction.FieldValidValue()
                }
            };
            scheduleMetaObject.yearlySpecificOccurrence.FieldValidValue[0].name = "First";
            scheduleMetaObject.yearlySpecificOccurrence.FieldValidValue[0].value = "FIRST";
            scheduleMetaObject.yearlySpecificOccurrence.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificOccurrence.FieldValidValue[1].name = "Second";
            scheduleMetaObject.yearlySpecificOccurrence.FieldValidValue[1].value = "SECOND";
            scheduleMetaObject.yearlySpecificOccurrence.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificOccurrence.FieldValidValue[2].name = "Third";
            scheduleMetaObject.yearlySpecificOccurrence.FieldValidValue[2].value = "THIRD";
            scheduleMetaObject.yearlySpecificOccurrence.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificOccurrence.FieldValidValue[3].name = "Fourth";
            scheduleMetaObject.yearlySpecificOccurrence.FieldValidValue[3].value = "FOURTH";
            scheduleMetaObject.yearlySpecificOccurrence.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificOccurrence.FieldValidValue[4].name = "Last";
            scheduleMetaObject.yearlySpecificOccurrence.FieldValidValue[4].value = "LAST";
            // Holds the same ten day choices as monthlySpecificDay, again in its own collection:
            // three general choices first, then Sunday to Saturday at indexes 3 to 9.
            scheduleMetaObject.yearlySpecificDay = new Pridavex.Model.Interaction.ConstrainedStringField()
            {
                name = "yearlyspecificday",
                dbColumn = "yearlySpecificDay",
                caption = "",
                visible = true,
                visibleSpecified = true,
                FieldValidValue = new Pridavex.Model.Interaction.FieldValidValueCollection()
                {
                    new Pridavex.Model.Interaction.FieldValidValue()
                }
            };
            scheduleMetaObject.yearlySpecificDay.FieldValidValue[0].name = "Day";
            scheduleMetaObject.yearlySpecificDay.FieldValidValue[0].value = "DAY";
            scheduleMetaObject.yearlySpecificDay.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificDay.FieldValidValue[1].name = "Weekday";
            scheduleMetaObject.yearlySpecificDay.FieldValidValue[1].value = "WEEKDAY";
            scheduleMetaObject.yearlySpecificDay.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificDay.FieldValidValue[2].name = "Weekend day";
            scheduleMetaObject.yearlySpecificDay.FieldValidValue[2].value = "WEEKEND_DAY";
            scheduleMetaObject.yearlySpecificDay.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificDay.FieldValidValue[3].name = "Sunday";
            scheduleMetaObject.yearlySpecificDay.FieldValidValue[3].value = "SUNDAY";
            scheduleMetaObject.yearlySpecificDay.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificDay.FieldValidValue[4].name = "Monday";
            scheduleMetaObject.yearlySpecificDay.FieldValidValue[4].value = "MONDAY";
            scheduleMetaObject.yearlySpecificDay.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificDay.FieldValidValue[5].name = "Tuesday";
            scheduleMetaObject.yearlySpecificDay.FieldValidValue[5].value = "TUESDAY";
            scheduleMetaObject.yearlySpecificDay.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificDay.FieldValidValue[6].name = "Wednesday";
            scheduleMetaObject.yearlySpecificDay.FieldValidValue[6].value = "WEDNESDAY";
            scheduleMetaObject.yearlySpecificDay.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificDay.FieldValidValue[7].name = "Thursday";
            scheduleMetaObject.yearlySpecificDay.FieldValidValue[7].value = "THURSDAY";
            scheduleMetaObject.yearlySpecificDay.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificDay.FieldValidValue[8].name = "Friday";
            scheduleMetaObject.yearlySpecificDay.FieldValidValue[8].value = "FRIDAY";
            scheduleMetaObject.yearlySpecificDay.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificDay.FieldValidValue[9].name = "Saturday";
            scheduleMetaObject.yearlySpecificDay.FieldValidValue[9].value = "SATURDAY";
            // A second month list with the same twelve entries as yearlySpecificMonth, kept in a
            // distinct collection, with each value again equal to its index plus one.
            scheduleMetaObject.yearlySpecificMonth2 = new Pridavex.Model.Interaction.ConstrainedStringField()
            {
                name = "yearlyspecificmonth2",
                dbColumn = "yearlySpecificMonth2",
                caption = "",
                visible = true,
                visibleSpecified = true,
                FieldValidValue = new Pridavex.Model.Interaction.FieldValidValueCollection()
                {
                    new Pridavex.Model.Interaction.FieldValidValue()
                }
            };
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue[0].name = "January";
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue[0].value = "1";
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue[1].name = "February";
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue[1].value = "2";
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue[2].name = "March";
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue[2].value = "3";
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue[3].name = "April";
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue[3].value = "4";
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue[4].name = "May";
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue[4].value = "5";
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue[5].name = "June";
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue[5].value = "6";
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue[6].name = "July";
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue[6].value = "7";
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue[7].name = "August";
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue[7].value = "8";
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue[8].name = "September";
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue[8].value = "9";
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue[9].name = "October";
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue[9].value = "10";
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue[10].name = "November";
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue[10].value = "11";
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue.Add(new Pridavex.Model.Interaction.FieldValidValue());
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue[11].name = "December";
            scheduleMetaObject.yearlySpecificMonth2.FieldValidValue[11].value = "12";
            // The range end uses DateTimeFieldPrecision.ALL in a single field. The start window
            // instead splits date and time into separate DATE and MINUTES fields.
            scheduleMetaObject.rangeOfRecurrenceEndDateTime = new Pridavex.Model.Interaction.DateTimeField()
            {
                name = "rangeofrecurrenceenddatetime",
                dbColumn = "rangeOfRecurrenceEndDateTime",
                caption = "",
                precision = Pridavex.Model.Interaction.DateTimeFieldPrecision.ALL,
                precisionSpecified = true,
                visible = true,
                visibleSpecified = true
            };
            // The occurrence count is a hidden four-digit whole number, captioned "End After" with
            // "occurrences" as its trailing prompt.
            scheduleMetaObject.rangeOfRecurrenceEndAfterInterval = new Pridavex.Model.Interaction.NumberField()
            {
                name = "rangeofrecurrenceendafterinterval",
                dbColumn = "rangeOfRecurrenceEndAfterInterval",
                caption = "End After",
                promptAfter = "occurrences",
                precision = 4,
                precisionSpecified = true,
                scale = 0,
                scaleSpecified = true,
                visible = false,
                visibleSpecified = true
            };
            // Each excluded-time bound is a single DateTime field at minute precision. The pair is
            // captioned "Excluding Date/Time" and "and".
            scheduleMetaObject.excludeTimeFrom = new Pridavex.Model.Interaction.DateTimeField()
            {
                name = "excludetimefrom",
                dbColumn = "excludeTimeFrom",
                caption = "Excluding Date/Time",
                precision = Pridavex.Model.Interaction.DateTimeFieldPrecision.MINUTES,
                precisionSpecified = true,
                visible = true,
                visibleSpecified = true
            };
            scheduleMetaObject.excludeTimeTo = new Pridavex.Model.Interaction.DateTimeField()
            {
                name = "excludetimeto",
                dbColumn = "excludeTimeTo",
                caption = "and",
                precision = Pridavex.Model.Interaction.DateTimeFieldPrecision.MINUTES,
                precisionSpecified = true,
                visible = true,
                visibleSpecified = true
            };
            // The remaining reference fields are hidden and have empty captions. eventId allows
            // eight digits, and the ones after it allow 26.
            scheduleMetaObject.eventId = new Pridavex.Model.Interaction.NumberField()
            {
                name = "eventid",
                dbColumn = "eventId",
                caption = "",
                precision = 8,
                precisionSpecified = true,
                scale = 0,
                scaleSpecified = true,
                visible = false,
                visibleSpecified = true
            };
            scheduleMetaObject.relatedObjectFK = new Pridavex.Model.Interaction.NumberField()
            {
                name = "relatedobjectfk",
                dbColumn = "relatedObjectFK",
                caption = "",
                precision = 26,
                precisionSpecified = true,
                scale = 0,
                scaleSpecified = true,
                visible = false,
                visibleSpecified = true
            };
            scheduleMetaObject.submittedByFK = new Pridavex.Model.Interaction.NumberField()
            {
                name = "submittedbyfk",
                dbColumn = "submittedByFK",
                caption = "",
                precision = 26,
                precisionSpecified = true,
                scale = 0,
                scaleSpecified = true,
                visible = false,
                visibleSpecified = true
            };
            // agentGuid and machGroupGuid are declared as NumberField with precision 26 and scale
            // 0, the same shape as the FK fields around them.
            scheduleMetaObject.agentGuid = new Pridavex.Model.Interaction.NumberField()
            {
                name = "agentguid",
                dbColumn = "agentGuid",
                caption = "",
                precision = 26,
                precisionSpecified = true,
                scale = 0,
                scaleSpecified = true,
                visible = false,
                visibleSpecified = true
            };
            scheduleMetaObject.machGroupGuid = new Pridavex.Model.Interaction.NumberField()
            {
                name = "machgroupguid",
                dbColumn = "machGroupGuid",
                caption = "",
                precision = 26,
                precisionSpecified = true,
                scale = 0,
                scaleSpecified = true,
                visible = false,
                visibleSpecified = true
            };
            scheduleMetaObject.orgCalendarFK = new Pridavex.Model.Interaction.NumberField()
            {
                name = "orgcalendarfk",
                dbColumn = "orgCalendarFK",
                caption = "",
                precision = 26,
                precisionSpecified = true,
                scale = 0,
                scaleSpecified = true,
                visible = false,
                visibleSpecified = true
            };
            // A visible Y/N flag. Like Distribution below, its dbColumn starts with a capital
            // letter.
            scheduleMetaObject.reschedule = new Pridavex.Model.Interaction.BooleanField()
            {
                name = "reschedule",
                dbColumn = "Reschedule",
                caption = "Reschedule",
                trueValue = "Y",
                falseValue = "N",
                visible = true,
                visibleSpecified = true
            };
            // A hidden eight-digit whole number, the same numeric shape as status and eventId.
            scheduleMetaObject.distribution = new Pridavex.Model.Interaction.NumberField()
            {
                name = "distribution",
                dbColumn = "Distribution",
                caption = "Distribution",
                precision = 8,
                precisionSpecified = true,
                scale = 0,
                scaleSpecified = true,
                visible = false,
                visibleSpecified = true
            };
            // Returns the fully built object. Nothing is stored on the class, so the next call
            // builds a new one from scratch.
            return scheduleMetaObject;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Text;

using ServiceDesk.Common;

using System.Web;

using Pridavex.AppFoundation.Common;

using ServiceDesk.Common.DataAccess.Coverage;
using ServiceDesk.Common.DataAccess;


namespace Pridavex.Context.SDIncidents
{
    public class EmailAddress
    {
        public string Name { get; set; }
        public readonly string Email;
        internal EmailAddress()
        {
            this.Name = string.Empty;
            this.Email = string.Empty;
        }
        internal EmailAddress(string display, string addr)
        {
            this.Email = addr;
            this.Name = display;
        }
        public override string ToString()
        {
            var s = "";
            if (!string.IsNullOrEmpty(Name))
            {
                // Gives "Name"<address> with no space between the quoted name and the bracket.
                // Quotes in the name are not escaped.
                s = String.Format(@"""{0}""<{1}>", Name, Email);
            }
            else
            {
                s = Email;
            }
            return s;
        }
    }

    public static class Common
    {
        public static EmailAddress ParseAddress(string line)
        {
            // The last '<' is used so that a '<' inside the display name does not split the entry.
            // With no '<' at all, the whole trimmed text becomes the address and the name is
            // empty.
            int indexOfLessThan = line.LastIndexOf("<"); // The "<" might be in the user name.

            if (indexOfLessThan < 0)
            {
                // We appear not to have an e-mail address.
                // Perhaps we have a sloppy separator such as a space.

                // No address available.
                return new EmailAddress("", line.Trim());
            }

            var s1 = line.Substring(indexOfLessThan);
            // Only one leading '<' is wanted, but TrimStart and TrimEnd remove every repeated '<'
            // or '>' at the ends.
            var addressTrimmed = s1.Trim().TrimStart('<');
            // remove angle bracket
            var email_address = addressTrimmed.TrimEnd('>');

            string display_name = "";
            if (indexOfLessThan >= 1)
            {
                display_name = line.Substring(0, indexOfLessThan - 1).Trim();
            }

            return new EmailAddress(display_name, email_address);
        }

        public static List<EmailAddress> GetAddressList(string addressList)
        {
            var List = new List<EmailAddress>();

            // A null list gives an empty result rather than an exception.
            if (addressList == null)
            {
                return List;
            }

            // Splitting on ">," keeps commas inside display names intact, and this removes the '>'
            // from every entry except the last. ParseAddress accepts entries with or without a
            // closing '>'. An empty string gives one entry with an empty address.
            var arr = addressList.Trim().Split(new string[] { ">,", "> ," }, StringSplitOptions.None);
            foreach (var s in arr)
            {
                List.Add(ParseAddress(s));
            }

            return List;
        }


        //take sb, and if sValueOld != sValueNow append the update note info to sb.
        //Used to generate mass notes. for conditional fields and email rules.
        public static void UpdateNoteText(decimal partitionId, decimal deskId, StringBuilder sb, string fieldName, string sValueOld, string sValueNow)
        {
            // add in offset here. turn them to local dates for notes.
            sValueNow = TimeZoneTools.ApplySDOffset(partitionId, sValueNow, deskId, fieldName);
            // Both values get the same desk offset before they are compared, so dates are compared
            // and reported in local form.
            sValueOld = TimeZoneTools.ApplySDOffset(partitionId, sValueOld, deskId, fieldName);

            // Null and empty count as the same, so a change between them writes no note.
            if (string.IsNullOrEmpty(sValueNow) && !string.IsNullOrEmpty(sValueOld))
            {
                sb.Append(Util.GetMessage("FieldCleared", fieldName));
            }
            else if (string.IsNullOrEmpty(sValueOld) && !string.IsNullOrEmpty(sValueNow))
            {
                // keep a wall.
                if (sValueNow.Length >= 50)
                {
                    sb.Append(Util.GetMessage("FieldAddedLarge", fieldName));
                }
                else
                {
                sb.Append(Util.GetMessage("FieldAdded", fieldName, sValueNow));
                }
            }
            else if (string.IsNullOrEmpty(sValueOld) && string.IsNullOrEmpty(sValueNow))
            {
                // do nothing
            }
            else if (!sValueOld.Equals(sValueNow))
            {
                /**
                 * Number > db will have the value 10.0000000000
                 * The def of Number on Kx will have Precision=20, Scale=10.
                 * Now the conditional action has set "10" (not the "10.000000") to the number on Kx.
                 * Therefore we go in to this else.. and spam the workspace and the service desk where this happens.
                 */
                try
                {
                    // Numeric values that differ only in formatting, such as "10" and
                    // "10.0000000000", compare equal as decimals and produce no note.
                    if (sValueOld.IsNumber() &&  sValueNow != null && sValueNow.IsNumber() && Convert.ToDecimal(sValueOld) == Convert.ToDecimal(sValueNow))
                    {
                        // Do nothing..
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // If either value fails to convert, no change note is written; the value pair
                    // is logged as a warning instead.
                    CommonFunctions.LogError(partitionId, ex.Message);
                    CommonFunctions.LogWarn(partitionId, "sValueOld or sValueNow would not convert to a decimal. sValueOld = '" + sValueOld + "' and sValueNow = '"+sValueNow+"'");
                    return;
                }

                // keep a wall.
                if (sValueNow.Length >= 50 || sValueOld.Length >= 50)
                {
                    sb.Append(Util.GetMessage("FieldChangedLarge", fieldName));
                }
                else
                {
                sb.Append(Util.GetMessage("FieldChanged", fieldName, sValueOld, sValueNow));
                }
            }
        }
    }

    #region "Coverage Helper Class"
    /// <summary>
    /// A helper class that assists when calculating coverage delta and other values.
    /// This class is meant to be used with a list (a collection) of policies.
    /// </summary>
    internal class CoverageMap
    {
        public Dictionary<DayOfWeek, HoursCovered> coverage; //holds the static coverage times for the MtoF etc.
        private List<HoursCovered> holidays;
        private decimal policyRuleFK;
        private decimal partitionId;
        private string timeZoneOffsetName;
        public TimeZoneInfo tziCoverageOffset;

        public CoverageMap(decimal policyRuleFK, decimal _partitionId)
        {
            coverage = new Dictionary<DayOfWeek, HoursCovered>();
            this.policyRuleFK = policyRuleFK;
            this.partitionId = _partitionId;
            timeZoneOffsetName = CoverageDataProvider.GetTimeZoneOffsetNamePerPolicy(policyRuleFK);
            tziCoverageOffset = TimeZoneTools.GetTimeZoneInfo(partitionId, timeZoneOffsetName);
        }

        // don't overlap.
        public void AddHoursCovered(HoursCovered hc)
        {
            // DateTime for service desk time zone offset.
            // NOTE: tzSD applied in constructor. We can then use that for all later values

            var dateTimePolicyNow = TimeZoneInfo.ConvertTime(DateTime.Now, TimeZoneInfo.Local, tziCoverageOffset);

            // A later call for the same day replaces the earlier entry, so MtoF followed by Monday
            // leaves Monday with the Monday hours.
            switch (hc.CoverageType)
            {
                case DaysCovered.MtoF:
                    // DayOfWeek counts Sunday as 0 and Saturday as 6, so Monday to Friday is the
                    // plain range 1 to 5.
                    for (DayOfWeek i = DayOfWeek.Monday; i <= DayOfWeek.Friday; i++)
                    {
                        coverage[i] =  hc;
                    }
                    break;

                case DaysCovered.Weekend:
                    coverage[DayOfWeek.Sunday] = hc;
                    coverage[DayOfWeek.Saturday] = hc;
                    break;
                case DaysCovered.Sunday:
                    coverage[DayOfWeek.Sunday] = hc;
                    break;
                case DaysCovered.Monday:
                    coverage[DayOfWeek.Monday] = hc;
                    break;

                case DaysCovered.Tuesday:
                    coverage[DayOfWeek.Tuesday] = hc;
                    break;

                case DaysCovered.Wednesday:
                    coverage[DayOfWeek.Wednesday] = hc;
                    break;

                case DaysCovered.Thursday:
                    coverage[DayOfWeek.Thursday] = hc;
                    break;

                case DaysCovered.Friday:
                    coverage[DayOfWeek.Friday] = hc;
                    break;

                case DaysCovered.Saturday:
                    coverage[DayOfWeek.Saturday] = hc;
                    break;

                case DaysCovered.Holidays:
                    // rule defined in 2.4.2.16- # 11
                    if (hc.HolidayEnd.Date >= dateTimePolicyNow.Date)
                    {
                        if (holidays == null)
                        {
                            holidays = new List<HoursCovered>();
                        }

                        holidays.Add(hc);
                    }
                    break;

                case DaysCovered.Holiday:
                    if (hc.HolidayEnd.Date >= dateTimePolicyNow.Date)
                    {
                        if (holidays == null)
                        {
                            holidays = new List<HoursCovered>();
                        }
                        // only one holiday with this Ref. 
                        // Existing code in dataprovider blocks the creation of new ones. no need to delete old ones from the table.
                        bool foundit = false;
                        HoursCovered hcOrig = hc;
                        foreach (HoursCovered hcInList in holidays)
                        {
                            // A Holiday entry with the same non-empty Ref updates the stored one
                            // in place instead of adding a duplicate. Holidays-type entries are
                            // always appended with no such check.
                            if (!string.IsNullOrEmpty(hcInList.Ref) && hcInList.Ref.Equals(hcOrig.Ref))
                            {
                                foundit = true;
                                // Replace contents with the update.
                                hcInList.HolidayEnd = hcOrig.HolidayEnd;
                                hcInList.HolidayStart = hcOrig.HolidayStart;
                                hcInList.TimeEnd = hcOrig.TimeEnd;
                                hcInList.TimeStart = hcOrig.TimeStart;
                                break;
                            }
                        }
                        if (!foundit)
                        {
                        holidays.Add(hc);                                                
                        }
                    }
                    break;
            }
        }

        private HoursCovered FindNextHoliday(DateTime when)
        {
            HoursCovered rv = null;
            if (this.holidays != null)
            {
                IEnumerator<HoursCovered> e = holidays.GetEnumerator();
                // Returns the first holiday in insertion order whose date range, inclusive at both
                // ends and compared by date only, contains the given day; null when none does.
                while (rv == null && e.MoveNext())
                {
                    DateTime t = e.Current.HolidayStart;
                    if (t.Date <= when.Date)
                    {
                        if (when.Date <= e.Current.HolidayEnd.Date)
                        {
                            rv = e.Current;
                        }
                    }
                }
            }
            return rv;
        }

        /// <summary>
        /// Returns the HoursCoverd that contains the given date's hours coverage.
        /// Takes care of holidays as well.
        /// </summary>
        /// <param name="dateToEvaluate">DateTime object to evaluate against policy coverage times</param>
        /// <param name="useHolidayHours">
        /// If there is a holiday this variable decides whether to retun the coverages time for holiday coverage (true) or the coverage times for the day of the week (false).
        /// For example, if Monday is Martin Luthor King day and we have a holiday policy that asigns 4 hours on Martin Luthor King day this method would return the
        /// Holiday hours coverage times of 4.
        /// </param>
        /// <returns>HoursCoverd object{TimeSpan StartTime, TimeSpan End Time, bool IsCovered, decimal policyFK (kINCIDENT_POLICY_RULE.INCIDENT_POLICY_RULE_ID)}</returns>
        public HoursCovered GetHoursCovered(DateTime dateToEvaluate, bool useHolidayHours)
        {
            HoursCovered rv = new HoursCovered();
            //debug the values being passed in
            CommonFunctions.LogDebug(partitionId, "GetHoursCovered 1 dateToEvaluate: {0}, useHolidayHours: {1}", dateToEvaluate, useHolidayHours);

            // A holiday overrides the weekday entry only when useHolidayHours is true; otherwise
            // the weekday map decides.
            HoursCovered h = this.FindNextHoliday(dateToEvaluate);
            if (useHolidayHours && h != null)
            {
                rv = h;
            }
            else
            {
                HoursCovered hrsCoverdTemp;
                // A weekday with no entry keeps the new default HoursCovered, which the shown code
                // never marks as covered.
                this.coverage.TryGetValue(dateToEvaluate.DayOfWeek, out hrsCoverdTemp);
                if (hrsCoverdTemp != null)
                {
                    rv = hrsCoverdTemp;
                }
            }
            // NOTE: if time end == start then covered for 24 hours.. yay!
            if (rv.TimeEnd == rv.TimeStart)
            {
                rv.TimeEnd = TimeSpan.FromHours(24);
            }
            //debug the values being returned

            CommonFunctions.LogDebug(partitionId, "GetHoursCovered 2 dateToEvaluate Returning{0}, dateToEvaluate:{1} {0}" +
                "TimeStart {2} {0}" +
                "TimeEnd {3} {0}" +
                "PoicyFK {4} {0}" +
                "CoverageType {5}", Environment.NewLine, dateToEvaluate, rv.TimeStart, rv.TimeEnd, rv.PoicyFK, rv.CoverageType);
            return rv;
        }

        /// <summary>
        /// Returns the delta time between now and the incident due date when from now till due date, to holidays are not excluded.
        /// </summary>
        /// <param name="dueDate">The incident due date</param>
        /// <returns></returns>
        public TimeSpan GetTimeRemainingInCoverage(DateTime dueDate, bool iHaveHolidays)
        {
            // incoming DateTime (local) to seconds
            DateTime dueDateSD = TimeZoneInfo.ConvertTime(dueDate, TimeZoneInfo.Local, tziCoverageOffset);
            TimeSpan timeRemainingInCoverage = TimeSpan.Zero;

            DateTime now = TimeZoneInfo.ConvertTime(DateTime.Now, TimeZoneInfo.Local, tziCoverageOffset);
            //date and time during coverage.
            //as long as we are not past the due date.
            while (now.Date <= dueDateSD.Date)
            {
                TimeSpan deltaTimeHr = TimeSpan.Zero;
                HoursCovered hoursCoverd = this.GetHoursCovered(now, iHaveHolidays);
                if (hoursCoverd.IsCovered)
                {
                    // is this the last day and then check for the time as well...
                    TimeSpan coverEnd = hoursCoverd.TimeEnd;
                    if (now.Date == dueDateSD.Date && dueDateSD.TimeOfDay < coverEnd)
                    {
                        // On the due date's own day, counting stops at the due time instead of the
                        // end of coverage.
                        coverEnd = dueDateSD.TimeOfDay;
                    }

                    if (now.TimeOfDay < hoursCoverd.TimeStart)
                    {
                        // Before coverage starts, counting begins at TimeStart; after TimeEnd, the
                        // day adds nothing.
                        now = now.Add(hoursCoverd.TimeStart - now.TimeOfDay);
                    }

                    if (now.TimeOfDay < coverEnd)
                    {
                        TimeSpan end = coverEnd;
                        deltaTimeHr = end.Subtract(now.TimeOfDay);
                    }

                    timeRemainingInCoverage += deltaTimeHr;
                }

                // Every later day starts counting from midnight, so the full covered span of that
                // day is added.
                now = now.AddDays(1).Date;
            }

            CommonFunctions.LogDebug(partitionId, "GetTimeRemainingInCoverage dueDate: {0}, timeRemainingInCoverage: {1}, policyRuleFK: {2}", dueDate, timeRemainingInCoverage, this.policyRuleFK);

            return timeRemainingInCoverage;
        }

        /// <summary>
        /// Returns the next business hour after a given time based on service desk time zone preference.
        /// </summary>
        /// <param name="when">Current time without time offset(Sdk time zone preference).</param>
        /// <param name="interval">A Timespan added to the end of the coverage time</param>
        /// <returns></returns>
        public DateTime GetNextBusinessDay(DateTime when, TimeSpan interval, bool iHaveHolidays)
        {
            TimeSpan deltaTime = TimeSpan.Zero;
            // converts incoming to Sdk time zone preference
            DateTime nextTime = TimeZoneInfo.ConvertTime(when, TimeZoneInfo.Local, tziCoverageOffset);
            // Stops the loop when a whole year passes without any covered day.
            DateTime limit = nextTime.AddYears(1);

            // With no weekday or weekend coverage there is nothing to step through, so the
            // interval is added to the unconverted input and the time zone is not applied.
            if (this.coverage.Count == 0)
            {
                return when.Add(interval);
            }
            do
            {
                // Any interval with a positive TotalDays counts as at least one whole day, and
                // each covered day takes away exactly one day. An interval that is not a whole
                // number of days never lands exactly on zero, so the loop relies on callers
                // passing whole days.
                if (interval.TotalDays > 0)
                {
                    nextTime = nextTime.AddDays(1).Date;
                    deltaTime = TimeSpan.FromDays(1);
                }

                HoursCovered hoursCoverd = this.GetHoursCovered(nextTime, iHaveHolidays);
                if (hoursCoverd.IsCovered)
                {
                    limit = nextTime.AddYears(1);
                    interval = interval.Subtract(deltaTime);
                    if (interval == TimeSpan.Zero)
                    {
                        // Once the days are used up, the result is the end of coverage on the last
                        // covered day, not the time of day of the input.
                        nextTime = nextTime.Date.Add(hoursCoverd.TimeEnd);
                    }
                }
                if (nextTime > limit)
                {
                    throw new ApplicationException(string.Format("Reached 1 year limit calculating business day, starting time {0}, time span {1}", when, interval));
                }
            } while (interval != TimeSpan.Zero);

            return nextTime;
        }  

        /// <summary>
        /// Returns the next time after a given time based on service desk time zone preference.
        /// Makes two passes over the days until the given nextTime has the hours on the day covered.
        /// </summary>
        /// <param name="when">Current time without time offset(Sdk time zone preference).</param>
        /// <param name="interval">A Timespan added to the end of the coverage time</param>
        /// <returns></returns>
        public DateTime GetNextTime(DateTime timeOfIncident, TimeSpan interval, decimal deskId, bool iHaveHolidays)
        {
            CommonFunctions.LogDebug(partitionId, "Start GetNextTime: TimeOfIncident, {0}, interval {1}", timeOfIncident, interval);
            // we need the pTZI depending on dOffsetName, which is dependant on desk Id
            TimeZoneInfo tzi = TimeZoneTools.GetTimeZoneInfo(partitionId, timeZoneOffsetName);
            // adding overall time zone preference - local(sd) to coverage(user)
            DateTime nextTime = TimeZoneInfo.ConvertTime(timeOfIncident, TimeZoneInfo.Local, tzi);
            // The one-year limit stops the loop when no day ever yields covered hours, for example
            // when every day is marked as not covered, so the interval could never shrink to zero.
            DateTime limit = nextTime.AddYears(1);

            // Same short cut as GetNextBusinessDay: an empty weekday map returns the incident time
            // plus the interval, unconverted, and the holiday list is never consulted.
            if (this.coverage.Count == 0)
            {
                return timeOfIncident.Add(interval);
            }
            do
            {
                TimeSpan deltaTime = TimeSpan.Zero;
                // uses nextTime (no local to SD)
                HoursCovered hoursCoverd = this.GetHoursCovered(nextTime, iHaveHolidays);
                CommonFunctions.LogDebug(partitionId, "GetNextTime {0}, TimeStart {1} {0}" +
                    "TimeEnd {2} {0}" +
                    "PoicyFK {3} {0}" +
                    "CoverageType {4}", Environment.NewLine, hoursCoverd.TimeStart, hoursCoverd.TimeEnd, hoursCoverd.PoicyFK, hoursCoverd.CoverageType);
                if (hoursCoverd.IsCovered)
                {
                    if (nextTime.TimeOfDay < hoursCoverd.TimeStart)
                    {
                        nextTime = nextTime.Add(hoursCoverd.TimeStart - nextTime.TimeOfDay);
                    }
                    if (nextTime.TimeOfDay < hoursCoverd.TimeEnd)
                    {
                        TimeSpan end = hoursCoverd.TimeEnd;
                        deltaTime = end.Subtract(nextTime.TimeOfDay);
                        // Check if the final time goes beyond the interval, no need to use all the delta.
                        if (deltaTime > interval)
                        {
                            deltaTime = interval;
                        }
                        //2294 - debug 
                        CommonFunctions.LogDebug(partitionId, "GetNextTime In TimeOfDay < hoursCovered {0}, TimeStart {1} {0}" +
                            "TimeEnd {2} {0}" +
                            "PoicyFK {3} {0}" +
                            "CoverageType {4}" +
                            "{0}" +
                            "DateToEvaluate: {5}" +
                            "{0}" +
                            "DateToEvaluate.ToTimeOfDay{6}",
                            Environment.NewLine, hoursCoverd.TimeStart, hoursCoverd.TimeEnd, hoursCoverd.PoicyFK, hoursCoverd.CoverageType, nextTime, nextTime.TimeOfDay);
                    }
                    //2294 - debug
                    CommonFunctions.LogDebug(partitionId, "GetNextTime: deltaTime {0}, nextTime:{1}, timeStart{2}, timeEnd: {3} interval: {4} limit {5})", deltaTime, nextTime, hoursCoverd.TimeStart, hoursCoverd.TimeEnd, interval, limit);
                }
                else
                {
                    //2294 - debug
                    CommonFunctions.LogDebug(partitionId, "GetNextTime: deltaTime {0}, nextTime: {1} interval: {2} limit {3})", deltaTime, nextTime, interval, limit);
                }

                // go to the next day
                if (deltaTime == TimeSpan.Zero)
                {
                    // A day that gives no usable time (not covered, or already past TimeEnd) moves
                    // to midnight of the next day, so the TimeStart check applies there.
                    nextTime = nextTime.Date.AddDays(1);
                }
                else
                {
                    // Covered time is consumed day by day. Example: 10:00 on a 09:00-17:00 day
                    // with an 8 hour interval uses 7 hours, leaves 1 hour and resumes at 09:00 the
                    // next covered day, ending at 10:00.
                    interval = interval.Subtract(deltaTime);
                    if (interval > TimeSpan.Zero)
                    {
                        nextTime = nextTime.Date.AddDays(1);
                    }
                    else
                    {
                        try
                        {
                            // Only the last, partial day adds its delta to the current time;
                            // earlier days only reduce the interval.
                            nextTime = nextTime.Add(deltaTime);
                        }
                        catch (Exception)
                        {
                            CommonFunctions.LogError(partitionId, "Failed to add delta time {0} to time {1}", deltaTime, nextTime);
                            throw;
                        }
                    }
                }
                if (nextTime > limit)
                {
                    if (this.holidays != null)
                    {
                        foreach (HoursCovered hc in this.holidays)
                        {
                            if (hc.IsNotCovered)
                            {
                                CommonFunctions.LogError(partitionId, "Holiday: {0} is not covered", hc.HolidayStart);
                            }
                            else
                            {
                                CommonFunctions.LogError(partitionId, "Holiday: {0} start Time {1}, end time {2}", hc.HolidayStart, hc.TimeStart, hc.TimeEnd);
                            }
                        }
                    }

                    if (this.coverage != null)
                    {
                        foreach (KeyValuePair<DayOfWeek, HoursCovered> hc in this.coverage)
                        {
                            if (hc.Value.IsNotCovered)
                            {
                                CommonFunctions.LogError(partitionId, "Coverage: {0} not covered", hc.Key);
                            }
                            else
                            {
                                CommonFunctions.LogError(partitionId, "Coverage: {0}, start time {1}, end time {2}", hc.Key, hc.Value.TimeStart, hc.Value.TimeEnd);
                            }
                        }
                    }

                    throw new ApplicationException(string.Format("Reached 1 year limit calculating time, starting time {0}, time span {1}", timeOfIncident, interval));
                }
            } while (interval > TimeSpan.Zero);

            // time back to local(executing server).
            CommonFunctions.LogDebug(partitionId, "GetNextTime: End nextTime (in Coverage TZ) {0}", nextTime);
            // The result is worked out in the policy's time zone and converted back to server
            // local time before returning, so callers get the same zone they passed in.
            nextTime = TimeZoneInfo.ConvertTime(nextTime, tzi, TimeZoneInfo.Local);
            CommonFunctions.LogDebug(partitionId, "GetNextTime: End nextTime (back to local TZ) {0}", nextTime);

            return nextTime;
        }

        /// <summary>
        /// Returns true if our policy rule matches the passed parameter value.
        /// </summary>
        /// <param name="value">policy value to check against</param>
        /// <returns></returns>
        public bool PolicyMatches(decimal value)
        {
            // Exact decimal comparison of the policy rule key given to the constructor.
            return this.policyRuleFK == value;
        }

       
        /// <summary>
        /// True only when at least one current or future holiday has been added.
        /// </summary>
        public bool hasHolidays() {
            return (this.holidays != null && this.holidays.Count > 0);
        }

    }

    #endregion

    public class SD_CustomFields
    {
        public string fieldName;
        public string value; // incident/change value
        public Type propertyType;
        public string SDCustomFieldValuesRef;
        public List<string> FieldListValues;
        public string cfvRef;
    }


}

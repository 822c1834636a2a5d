/*
 * Runs the dialog that adds one covered-hours detail under the current hours-covered record.
 * ReadDataList fills the drop-downs: hours of the day for both time fields, the system time zones,
 * and for days_covered the regular day choices followed by holidays dated after now.
 * OnActionCommand checks that the end time is not before the begin time and then hands the command
 * to the base. TranslateFieldValue turns the entered values into saved fields: a compound detail
 * ref, a description, begin and end as seconds, the zone's UTC offset and, for holidays, a holiday
 * key. A days_covered value that parses as an integer is treated as a regular day set, and any
 * other value as a holiday ref.
 */
using System;
using System.Data;
using Hermes;
using Pridavex.Application;
using Pridavex.AppFoundation;
using Pridavex.Model.CoreModels;
using Pridavex.Model.Interaction;
using ServiceDesk.Common;

namespace MaintServDesk
{
    public class rAddHoursCoveredDtlNew : HoursCoveredBase
        {
          /// <summary>
          /// Starts false. OnStart sets it and nothing in this class clears it, so ModifyControls
          /// only toggles the coverage controls before OnStart has run.
          /// </summary>
          private bool isStart;
          public rAddHoursCoveredDtlNew() : base("rAddHoursCoveredDtl.xml")
          {
              
          }
          protected override void OnStart()
            {
              // Set before base.OnStart so anything the base runs from there already sees the flag
              // as true.
              isStart = true;
              base.OnStart();
            }
          /// <summary>
          /// When a child dialog completes, the dialog definition is reloaded from dialogFileName
          /// and the values are read again, so the form shows what the child changed.
          /// </summary>
          protected override void OnChildActionComplete(string action)
          {

              //load uninitialized dialog
              LoadDialogDefnFile(dialogFileName);

              ReadDataValues();
            
          }

          protected override bool OnActionCommand(string actionCommand)
          {
              
              // The "coverage" command only rereads the values and reports the command as handled,
              // so the time check and the base handling are both skipped.
              if (actionCommand.Equals("coverage"))
              {
                  ReadDataValues();
                  return true;
              }


              // The radio value decides whether the begin and end times are in use at all.
              string hoursCoveredRadio = GetValueFromUpdatedFieldCollection("hours_covered_radio");


              if (hoursCoveredRadio.Equals("input_coverage"))
              {
                  //Prevent Illogical Time Input
                  int begSeconds = GetSecondsFromEnteredTime("sdBegHourFormatted");
                  int endSeconds = GetSecondsFromEnteredTime("sdEndHourFormatted");
                  // Equal times pass and only a strictly earlier end fails. For example, begin
                  // 9:00 gives 32400 seconds and end 8:00 gives 28800, so the check throws.
                  if (endSeconds < begSeconds)
                  {
                      // Throwing stops the command before base.OnActionCommand can act on it.
                      throw new Exception(Translate("The End Hour needs to be Later than the Begin Hour."));
                  }
              }

              return base.OnActionCommand(actionCommand);
             
          }

          protected override void ModifyControls()
          {
              // The coverage controls are shown for "input_coverage" and hidden for any other
              // radio value; the base then applies its own changes.
              if (!isStart)
              {

                  string hoursCoveredRadio = GetValueFromUpdatedFieldCollection("hours_covered_radio");
                  if (hoursCoveredRadio.Equals("input_coverage"))
                  {
                      setInputCoverageControlsVisible(true);
                  }
                  else
                  {
                      setInputCoverageControlsVisible(false);
                  }
              }
              base.ModifyControls();
          }

          /// <summary>
          /// Field-specific lists are returned here, and every other field falls through to the
          /// base lookup.
          /// </summary>
          protected override LIST ReadDataList(string fieldName, string sDataSourceName, string dataSourceNameColumn, string dataSourceValueColumn, ref string currentValue)
          {
              switch (fieldName) 
              { 
                  case "sdBegHourFormatted" :
                  case "sdEndHourFormatted":
                      // Both time fields share the same HoursOfDay list.
                      return HoursOfDay;
                      

                  case "days_covered" :
                      // The REF of the general hours-covered row scopes both the holiday and the
                      // regular lists of uncovered days.
                      var dr = GetDataRow(hermes, "SDHours", "kasadmin.vbo_SDHoursCovered_General",
                                           "vbo_SDHoursCovered_General");
                      string daysCoveredRef = (string) dr["REF"];

                      var holidayDaysUncoveredList = Hermes.ReadDataLists.DaysUncoveredHolidayList(hermes, 
                          hermes.HermesHeader.PartitionId, 
                          daysCoveredRef, null);

                      var regularDaysUncoveredList = Hermes.ReadDataLists.DaysUncoveredRegularList(hermes, 
                          hermes.HermesHeader.PartitionId, 
                          daysCoveredRef, null);

                      var combinedDaysList = new LIST();
                      // Regular entries are copied in their source order, except the "Specific
                      // Holiday" entry, which is left out.
                      foreach (Item regDay in regularDaysUncoveredList)
                      {
                         if (! regDay.Name.Equals("Specific Holiday"))
                         {
                             combinedDaysList.AddItem(regDay.Name,regDay.Value);
                         }
                      }


                      // Each holiday gets its own DataManager and its own query to fetch its date,
                      // so the cost grows with the number of holidays.
                      foreach (Item holDay in holidayDaysUncoveredList)
                      {

                          Hermes.DataManager dm = new Hermes.DataManager(hermes.HermesHeader.ConnString);

                          dm.AddParameter("@holidayRef", SqlDbType.NVarChar, ParameterDirection.Input, 100,holDay.Value);
                          dm.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, PartitionID);
                          
                          // The date comes back as a scalar and is parsed from its string form in
                          // the next lines.
                          object date = dm.ExecuteScalar("SELECT holidayDate FROM dbo.Holiday WHERE ref=@holidayRef AND PartitionID=@PartitionID", CommandType.Text);
                          string dateString = date.ToString();

                          DateTime holidayDate = System.DateTime.Parse(dateString);
                          DateTime today = System.DateTime.Now;
                          // A holiday is kept only if its stored date is later than the current
                          // local time. A holiday stored at midnight today is already earlier than
                          // now, so it is dropped.
                          if (System.DateTime.Compare(today,holidayDate) < 0)
                          {
                              combinedDaysList.AddItem(holDay.Name, holDay.Value);
                          }
                      }

                      // Regular days come first in the list, followed by the upcoming holidays.
                      return combinedDaysList;
                      
                  case "time_zone":
                      return TimeZoneTools.GetSystemTimeZoneListDisplay();

                 

                  default :
                      break;
              }
            

              return base.ReadDataList(fieldName, sDataSourceName, dataSourceNameColumn, dataSourceValueColumn, ref currentValue);
          }

          /// <summary>
          /// The two values below are only filled when the value comes from a control. Otherwise
          /// they stay empty, so idIsValid is false and every branch takes its holiday path.
          /// </summary>
          protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
            {
                string days_covered_value = string.Empty;
                string timezone_value = string.Empty;
                
                if (fromControl)
                {
                    days_covered_value = GetValueFromUpdatedFieldCollection("days_covered");
                    timezone_value = GetValueFromUpdatedFieldCollection("time_zone");
                }
                
                //validate the id value entered
                int myId;
                // An integer such as "3" means a regular day set. A non-numeric holiday ref fails
                // to parse and selects the holiday branches below.
                bool idIsValid = int.TryParse(days_covered_value, out myId);
                
                switch (fieldName)
                {
                    case "detail_ref":
                        DataRow dr = GetDataRow(hermes, "SDHours", "kasadmin.vbo_SDHoursCovered_General","vbo_SDHoursCovered_General");
                        // The detail ref combines the parent REF with the days value through
                        // CompoundRef.
                        string hoursRef = (string)dr["REF"];
                        
                        if (idIsValid.Equals(true))
                        {
                            string result = ApplicationBase.CompoundRef(hoursRef, GetValueFromUpdatedFieldCollection("days_covered"));
                            return result;
                        }
                        return ApplicationBase.CompoundRef(hoursRef, days_covered_value);

                    case "detail_desc":
                        if (idIsValid.Equals(true))
                        {

                            // Regular day sets get a description built from their id, and anything
                            // else is described as "Holiday".
                            string returnString = Hermes.DomainData.GetDaysCoveredString(hermes.HermesHeader, GetValueFromUpdatedFieldCollection("days_covered"));
                            return returnString;
                        }

                        //holiday ID
                        return "Holiday";
                        

                    case "days_covered_save":
                        if (idIsValid.Equals(true))
                        {

                            return GetValueFromUpdatedFieldCollection("days_covered");
                        }
                        // Holiday selections store the fixed value "5" instead of the entered ref.
                        return "5";
                        
                    case "time_zone_save" :
                        return timezone_value;

                    case "beg_hour_save":
                        // Begin and end are saved as seconds converted from the formatted time
                        // fields.
                        return getInputedHourToSaveInSeconds("sdBegHourFormatted");

                    case "end_hour_save":
                        return getInputedHourToSaveInSeconds("sdEndHourFormatted");

                    case "offset_save":
                        //get offset
                        TimeZoneInfo tz = TimeZoneTools.GetTimeZoneInfo(this.PartitionID,timezone_value);
                        // BaseUtcOffset leaves out daylight saving. A zone at UTC-05:00 gives
                        // -18000, saved as the text "-18000".
                        int offsetsecs = (int) tz.BaseUtcOffset.TotalSeconds;
                        string offset = offsetsecs.ToString();
                        return offset;

                    case "hours_covered_fk":
                        // The foreign key is looked up from the holiday ref only for holiday
                        // selections; regular day sets save an empty string.
                        if (idIsValid.Equals(false))
                        {
                            string hcref = Hermes.ReadDataLists.ReadDataListHoursHolidayRefID(hermes, hermes.HermesHeader.PartitionId, days_covered_value);
                            return hcref;
                        }
                        return string.Empty;
                }
               // Fields not handled above keep the base translation.
               return base.TranslateFieldValue(fieldName, fromControl, value);

            }

    }

}

/*
 * Runs the dialog that edits an existing covered-hours detail, using the stored detail row as its
 * source. On the first pass the coverage radio, the time fields and the control visibility all
 * come from that row. Later passes, or any pass where the active controller is "coverage", use the
 * values the user has changed instead. The radio choice is worked out from the stored begin and
 * end: either one empty gives no_coverage, both at midnight give total_coverage, and anything else
 * gives input_coverage. ModifyControls applies the same rule to show or hide the time inputs.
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
    public class rChgHoursCoveredDtlNew : HoursCoveredBase
    {

        /// <summary>
        /// Set in OnStart and never cleared in this class, so the "coverage" controller check is
        /// what switches the dialog over to the values the user has changed.
        /// </summary>
        private bool isStart;

        public rChgHoursCoveredDtlNew()
            : base("rChgHoursCoveredDtl.xml")
        {

        }

        protected override void OnStart()
        {
            isStart = true;
            base.OnStart();
        }

        protected override bool OnActionCommand(string actionCommand)
        {

            // The "coverage" command only rereads the values and is reported as handled, so it
            // skips the time check and the base.
            if (actionCommand.Equals("coverage"))
            {
                ReadDataValues();
                return true;
            }


            string hoursCoveredRadio = GetValueFromUpdatedFieldCollection("hours_covered_radio");


            if (hoursCoveredRadio.Equals("input_coverage"))
            {
                //Prevent Illogical Time Input
                int begSeconds = GetSecondsFromEnteredTime("sdBegHourFormatted");
                int endSeconds = GetSecondsFromEnteredTime("sdEndHourFormatted");
                // Equal times are accepted, and only an end earlier than the begin time throws.
                if (endSeconds < begSeconds)
                {
                    throw new Exception(Translate("The End Hour needs to be Later than the Begin Hour."));
                }
            }

            return base.OnActionCommand(actionCommand);

        }



        /// <summary>
        /// Adds nothing of its own and simply passes the call to the base.
        /// </summary>
        protected override void ReadDataValues()
        {
            base.ReadDataValues();
        }

        /// <summary>
        /// Unlike the add dialog, there is no days_covered list here, so that field uses the base
        /// lookup.
        /// </summary>
        protected override LIST ReadDataList(string fieldName, string sDataSourceName, string dataSourceNameColumn, string dataSourceValueColumn, ref string currentValue)
        {
            switch (fieldName)
            {
                case "sdBegHourFormatted":
                case "sdEndHourFormatted":
                    return HoursOfDay;


                case "time_zone":
                    return TimeZoneTools.GetSystemTimeZoneListDisplay();

                default:
                    break;
            }


            return base.ReadDataList(fieldName, sDataSourceName, dataSourceNameColumn, dataSourceValueColumn, ref currentValue);
        }

        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            string timezone_value = string.Empty;

            if (fromControl)
            {
                timezone_value = GetValueFromUpdatedFieldCollection("time_zone");
            }


            
            //Get existing data row

            DataRow coveredDataRow = GetDataRow(hermes, "SDHoursDtl", "kasadmin.vbo_SDHoursCovered_Detail",
                                                    "vbo_SDHoursCovered_Detail");


            // The detail row is fetched before the switch, so every field translated here costs
            // one row read, even fields that never use it.
            switch (fieldName)
            {
                case "detail_ref":
                    // The stored ref is returned as it is; editing the days does not rebuild the
                    // detail key.
                    string ref_id = (string)coveredDataRow["REF"];
                    return ref_id;



                case "time_zone":
                    // The time zone always comes from the stored row, whatever the control holds.
                    return (string)coveredDataRow["org_serv_desk_time_zone"];

                case "hours_covered_radio":
                    // Once the dialog is past the start, or the coverage controller is active, the
                    // user's current radio choice wins.
                    if (InteractionDialogRequest.activeController.Equals("coverage", StringComparison.InvariantCultureIgnoreCase) || !isStart)
                    {
                        string hoursCoveredRadio = GetValueFromUpdatedFieldCollection("hours_covered_radio");
                        return hoursCoveredRadio;
                    }
                    else
                    {
                        var beghour = coveredDataRow["org_serv_desk_beg_hour"];
                        var endhour = coveredDataRow["org_serv_desk_end_hour"];

                        string begString = beghour.ToString();
                        string endString = endhour.ToString();


                        // A database null turns into an empty string through ToString, so a
                        // missing begin or end means no coverage.
                        if (String.IsNullOrEmpty(begString) || String.IsNullOrEmpty(endString))
                            return "no_coverage";


                        // The casts below need both columns to hold DateTime values.
                        DateTime begTime = (DateTime)beghour;
                        DateTime endTime = (DateTime)endhour;

                        // Only the time of day counts. 00:00 to 00:00 gives 0 and 0, which is
                        // total coverage; 08:00 to 17:00 gives 28800 and 61200, which is input
                        // coverage.
                        double begDouble = begTime.TimeOfDay.TotalSeconds;
                        double endDouble = endTime.TimeOfDay.TotalSeconds;

                        //0:00 - 0:00 total coverage
                        if (begDouble.Equals(0.0) && endTime.TimeOfDay.TotalSeconds.Equals(0.0))
                            return "total_coverage";
                        else  //coverage
                            return "input_coverage";
                    }

                case "sdBegHourFormatted":
                case "sdEndHourFormatted":
                    // On the first pass the time fields are read from the stored row by field
                    // name. Later passes break out of the switch and use the base translation.
                    if (isStart)
                    {
                        var result = coveredDataRow[fieldName].ToString();
                        return result;
                    }
                    else
                        break;

                case "time_zone_save":
                    return timezone_value;

                case "beg_hour_save":
                    // Begin and end are saved as seconds from the time fields, the same way the
                    // add dialog does it.
                    return getInputedHourToSaveInSeconds("sdBegHourFormatted");

                case "end_hour_save":
                    return getInputedHourToSaveInSeconds("sdEndHourFormatted");

                case "offset_save":
                    //get offset
                    TimeZoneInfo tz = TimeZoneTools.GetTimeZoneInfo(this.PartitionID, timezone_value);
                    // Uses BaseUtcOffset, so daylight saving is left out; UTC+01:00 is saved as
                    // "3600".
                    int offsetsecs = (int)tz.BaseUtcOffset.TotalSeconds;
                    string offset = offsetsecs.ToString();
                    return offset;



            }


            return base.TranslateFieldValue(fieldName, fromControl, value);

        }

        protected override void ModifyControls()
        {

            // Same condition as the radio translation, so the visibility matches the radio value
            // shown.
            if (InteractionDialogRequest.activeController.Equals("coverage", StringComparison.InvariantCultureIgnoreCase) || !isStart)
            {
                string hoursCoveredRadio = GetValueFromUpdatedFieldCollection("hours_covered_radio");
                // Any radio value other than the three known ones leaves the visibility unchanged.
                switch (hoursCoveredRadio)
                {
                    case "input_coverage":
                        setInputCoverageControlsVisible(true);
                        break;

                    case "no_coverage":
                    case "total_coverage":
                        setInputCoverageControlsVisible(false);
                        break;

                    default:
                        break;
                        
                }
               
            }
            else
            {
                // On the first pass the stored begin and end decide the visibility, using the same
                // empty and midnight rules as the radio.
                var coveredDataRow = GetDataRow(hermes, "SDHoursDtl", "kasadmin.vbo_SDHoursCovered_Detail",
                                        "vbo_SDHoursCovered_Detail");
                var beghour = coveredDataRow["org_serv_desk_beg_hour"];
                var endhour = coveredDataRow["org_serv_desk_end_hour"];
                string begString = beghour.ToString();
                string endString = endhour.ToString();

                //no coverage
                if (String.IsNullOrEmpty(begString) || String.IsNullOrEmpty(endString))
                    setInputCoverageControlsVisible(false);
                else
                {

                    DateTime begTime = (DateTime)beghour;
                    DateTime endTime = (DateTime)endhour;

                    double begDouble = begTime.TimeOfDay.TotalSeconds;
                    double endDouble = endTime.TimeOfDay.TotalSeconds;
                    //0:00 - 0:00 total coverage
                    if (begDouble.Equals(0.0) && endTime.TimeOfDay.TotalSeconds.Equals(0.0))
                        setInputCoverageControlsVisible(false);
                    else  //coverage
                        setInputCoverageControlsVisible(true);
                }
            }

          


        }

    }

}

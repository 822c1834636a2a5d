/*
 * Runs the dialog that edits a holiday while keeping the holiday's existing ref, even when its
 * date or description changes. Validate requires a date that parses. It then rejects the date if
 * another holiday already uses it, leaving out the holiday being edited, whose list Name equals
 * the current row's REF. The description is not checked for uniqueness here.
 */
using System;
using Hermes;
using Pridavex.Application;
using Pridavex.AppFoundation;
using Pridavex.Model.CoreModels;
using Pridavex.Model.Interaction;

namespace MaintServDesk
{
    public class rChgHoursCoveredHolidaysNew : HoursCoveredBase
    {
        public rChgHoursCoveredHolidaysNew()
            : base("rChgHoursCoveredHolidays.xml") 
        {

        }


        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            if (fieldName == "holiday_ref")
            {
                var dr = GetDataRow(hermes, "SDHoursDtl", "kasadmin.vbo_SDHoursCovered_Holiday",
                                   "vbo_SDHoursCovered_Holiday");


                // The ref is taken from the stored row and never rebuilt from the edited fields.
                string result = (string)dr["REF"];

                return result;

            }

            return base.TranslateFieldValue(fieldName, fromControl, value);
        }

        protected override bool Validate()
        {
            string holidayDate = GetValueFromUpdatedFieldCollection("date");
            if (String.IsNullOrEmpty(holidayDate))
            {
                this.AddValidationError("date", GetMessage("emptyDate"));
                return false;
            }
            DateTime myDate;
            // An unparsable date gets the same "emptyDate" message as a missing one.
            if (!DateTime.TryParse(holidayDate, out myDate))
            {
                this.AddValidationError("date", GetMessage("emptyDate"));
                return false;
            }
            // List values are compared as text, so a match needs the same string form that
            // DateTime.ToString() gives here.
            string dateString = myDate.ToString();


            LIST listHolidayDateList = new LIST();
            listHolidayDateList = Hermes.ReadDataLists.ReadDataListHolidayDateList(hermes,hermes.HermesHeader.PartitionId);

            var dr = GetDataRow(hermes, "SDHoursDtl", "kasadmin.vbo_SDHoursCovered_Holiday",
                                       "vbo_SDHoursCovered_Holiday");
            // The current holiday's REF is used to leave its own entry out of the duplicate check.
            string holidayRef = (string)dr["REF"];


            foreach (Item itemDate in listHolidayDateList)
            {

                // Leaving out the holiday's own entry lets it be saved again with its date
                // unchanged.
                if (! itemDate.Name.Equals(holidayRef) && dateString.Equals(itemDate.Value))
                {
                    this.AddValidationError("date", GetMessage("uniqueDate"));
                    return false;
                }
            }

            return base.Validate();



        }
 


    }

}

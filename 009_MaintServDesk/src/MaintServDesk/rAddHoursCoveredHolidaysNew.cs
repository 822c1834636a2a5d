/*
 * Runs the dialog that adds a holiday. A holiday's ref is its year followed by its sanitized
 * description. Validate requires a date that parses, then rejects a ref that already exists among
 * the holiday list names and a date already present among the list values, before running base
 * validation. TranslateFieldValue builds the ref the same way, so the saved ref is the one that
 * was checked.
 */
using System;
using Hermes;
using Pridavex.Application;
using Pridavex.AppFoundation;
using Pridavex.Model.CoreModels;
using Pridavex.Model.Interaction;

namespace MaintServDesk
{
    public class rAddHoursCoveredHolidaysNew : HoursCoveredBase
    {
        public rAddHoursCoveredHolidaysNew()
            : base("rAddHoursCoveredHolidays.xml")
        {

        }



        protected override object TranslateFieldValue(string fieldName, bool fromControl, object value)
        {
            if (fieldName == "holiday_ref")
            {
                // Reads the date and description the user entered.
                string holidayDate = GetValueFromUpdatedFieldCollection("date");
                string holidayDesc = GetValueFromUpdatedFieldCollection("desc");

                // Throws on an unparsable date; Validate rejects an empty or unparsable date.
                DateTime myDate = DateTime.Parse(holidayDate);

                // The year's digits come first and the sanitized description follows directly,
                // with no separator.
                string hdr = (myDate.Year).ToString();
                hdr += ApplicationBase.SanitizeRef(holidayDesc);
                return hdr;

            }

            return base.TranslateFieldValue(fieldName, fromControl, value);
        }

        protected override bool Validate()
            {
                LIST listHolidayDateList = new LIST();
                // In this list each item's Name is compared with refs and its Value with date
                // strings.
                listHolidayDateList = Hermes.ReadDataLists.ReadDataListHolidayDateList(hermes,hermes.HermesHeader.PartitionId);

                string holidayDate = GetValueFromUpdatedFieldCollection("date");
                if (String.IsNullOrEmpty(holidayDate))
                {
                    this.AddValidationError("date", GetMessage("emptyDate"));
                    return false;
                }
                string holidayDesc = GetValueFromUpdatedFieldCollection("desc");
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

                string hdr = (myDate.Year).ToString();
                hdr += ApplicationBase.SanitizeRef(holidayDesc);

                foreach (Item itemDate in listHolidayDateList)
                {

                    // A ref that already exists blocks the save and puts the error on the
                    // description field.
                    if (hdr.Equals(itemDate.Name))
                    {
                        this.AddValidationError("desc", GetMessage("uniqueHoliday"));
                        return false;
                    }
                }

                foreach (Item itemDate in listHolidayDateList)
                {

                    // Two holidays may not share a date. This check only runs once the ref is
                    // known to be unique.
                    if (dateString.Equals(itemDate.Value))
                    {
                        this.AddValidationError("date", GetMessage("uniqueDate"));
                        return false;
                    }
                }

                return base.Validate();



            }
	

    }

}

/*
 * Supplies the shared logic for the hours-covered dialogs. The constructor builds one list of 96
 * quarter-hour times, from 12:00 AM to 11:45 PM. One helper shows or hides the start, end and time
 * zone inputs together. Another turns the chosen coverage option and an entered "h:mm AM/PM" time
 * into seconds since midnight.
 */
using System;
using Pridavex.Model.Interaction;
using Pridavex.Application;

// additional namespaces from omega.xml; do not remove
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;

namespace MaintServDesk
{
    public class HoursCoveredBase : ApplicationBase
    {
        /// <summary>
        /// Filled once by the constructor. Each instance gets its own list, in time order.
        /// </summary>
        public LIST HoursOfDay;

        /// <summary>
        /// Subclasses pass the name of their dialog XML file, which goes straight to
        /// ApplicationBase.
        /// </summary>
        protected HoursCoveredBase(string dialogFileName): base(dialogFileName)
        {
            // Create time selection lists
            LIST hoursList = new LIST();
            
            // The label and the value of each Item are the same text. The value is in the format
            // GetSecondsFromEnteredTime parses.
            hoursList.Add(new Item("12:00 AM", "12:00 AM"));
            hoursList.Add(new Item("12:15 AM", "12:15 AM"));
            hoursList.Add(new Item("12:30 AM", "12:30 AM"));
            hoursList.Add(new Item("12:45 AM", "12:45 AM"));
            hoursList.Add(new Item("1:00 AM", "1:00 AM"));
            hoursList.Add(new Item("1:15 AM", "1:15 AM"));
            hoursList.Add(new Item("1:30 AM", "1:30 AM"));
            hoursList.Add(new Item("1:45 AM", "1:45 AM"));
            
            hoursList.Add(new Item("2:00 AM", "2:00 AM"));
            hoursList.Add(new Item("2:15 AM", "2:15 AM"));
            hoursList.Add(new Item("2:30 AM", "2:30 AM"));
            hoursList.Add(new Item("2:45 AM", "2:45 AM"));
            hoursList.Add(new Item("3:00 AM", "3:00 AM"));
            hoursList.Add(new Item("3:15 AM", "3:15 AM"));
            hoursList.Add(new Item("3:30 AM", "3:30 AM"));
            hoursList.Add(new Item("3:45 AM", "3:45 AM"));

            hoursList.Add(new Item("4:00 AM", "4:00 AM"));
            hoursList.Add(new Item("4:15 AM", "4:15 AM"));
            hoursList.Add(new Item("4:30 AM", "4:30 AM"));
            hoursList.Add(new Item("4:45 AM", "4:45 AM"));
            hoursList.Add(new Item("5:00 AM", "5:00 AM"));
            hoursList.Add(new Item("5:15 AM", "5:15 AM"));
            hoursList.Add(new Item("5:30 AM", "5:30 AM"));
            hoursList.Add(new Item("5:45 AM", "5:45 AM"));

            hoursList.Add(new Item("6:00 AM", "6:00 AM"));
            hoursList.Add(new Item("6:15 AM", "6:15 AM"));
            hoursList.Add(new Item("6:30 AM", "6:30 AM"));
            hoursList.Add(new Item("6:45 AM", "6:45 AM"));
            hoursList.Add(new Item("7:00 AM", "7:00 AM"));
            hoursList.Add(new Item("7:15 AM", "7:15 AM"));
            hoursList.Add(new Item("7:30 AM", "7:30 AM"));
            hoursList.Add(new Item("7:45 AM", "7:45 AM"));

            hoursList.Add(new Item("8:00 AM", "8:00 AM"));
            hoursList.Add(new Item("8:15 AM", "8:15 AM"));
            hoursList.Add(new Item("8:30 AM", "8:30 AM"));
            hoursList.Add(new Item("8:45 AM", "8:45 AM"));
            hoursList.Add(new Item("9:00 AM", "9:00 AM"));
            hoursList.Add(new Item("9:15 AM", "9:15 AM"));
            hoursList.Add(new Item("9:30 AM", "9:30 AM"));
            hoursList.Add(new Item("9:45 AM", "9:45 AM"));


            hoursList.Add(new Item("10:00 AM", "10:00 AM"));
            hoursList.Add(new Item("10:15 AM", "10:15 AM"));
            hoursList.Add(new Item("10:30 AM", "10:30 AM"));
            hoursList.Add(new Item("10:45 AM", "10:45 AM"));
            hoursList.Add(new Item("11:00 AM", "11:00 AM"));
            hoursList.Add(new Item("11:15 AM", "11:15 AM"));
            hoursList.Add(new Item("11:30 AM", "11:30 AM"));
            hoursList.Add(new Item("11:45 AM", "11:45 AM"));

            // Noon is written as 12 PM. GetSecondsFromEnteredTime keeps hour 12 for it rather than
            // adding 12.
            hoursList.Add(new Item("12:00 PM", "12:00 PM"));
            hoursList.Add(new Item("12:15 PM", "12:15 PM"));
            hoursList.Add(new Item("12:30 PM", "12:30 PM"));
            hoursList.Add(new Item("12:45 PM", "12:45 PM"));
            hoursList.Add(new Item("1:00 PM", "1:00 PM"));
            hoursList.Add(new Item("1:15 PM", "1:15 PM"));
            hoursList.Add(new Item("1:30 PM", "1:30 PM"));
            hoursList.Add(new Item("1:45 PM", "1:45 PM"));

            hoursList.Add(new Item("2:00 PM", "2:00 PM"));
            hoursList.Add(new Item("2:15 PM", "2:15 PM"));
            hoursList.Add(new Item("2:30 PM", "2:30 PM"));
            hoursList.Add(new Item("2:45 PM", "2:45 PM"));
            hoursList.Add(new Item("3:00 PM", "3:00 PM"));
            hoursList.Add(new Item("3:15 PM", "3:15 PM"));
            hoursList.Add(new Item("3:30 PM", "3:30 PM"));
            hoursList.Add(new Item("3:45 PM", "3:45 PM"));

            hoursList.Add(new Item("4:00 PM", "4:00 PM"));
            hoursList.Add(new Item("4:15 PM", "4:15 PM"));
            hoursList.Add(new Item("4:30 PM", "4:30 PM"));
            hoursList.Add(new Item("4:45 PM", "4:45 PM"));
            hoursList.Add(new Item("5:00 PM", "5:00 PM"));
            hoursList.Add(new Item("5:15 PM", "5:15 PM"));
            hoursList.Add(new Item("5:30 PM", "5:30 PM"));
            hoursList.Add(new Item("5:45 PM", "5:45 PM"));

            hoursList.Add(new Item("6:00 PM", "6:00 PM"));
            hoursList.Add(new Item("6:15 PM", "6:15 PM"));
            hoursList.Add(new Item("6:30 PM", "6:30 PM"));
            hoursList.Add(new Item("6:45 PM", "6:45 PM"));
            hoursList.Add(new Item("7:00 PM", "7:00 PM"));
            hoursList.Add(new Item("7:15 PM", "7:15 PM"));
            hoursList.Add(new Item("7:30 PM", "7:30 PM"));
            hoursList.Add(new Item("7:45 PM", "7:45 PM"));

            hoursList.Add(new Item("8:00 PM", "8:00 PM"));
            hoursList.Add(new Item("8:15 PM", "8:15 PM"));
            hoursList.Add(new Item("8:30 PM", "8:30 PM"));
            hoursList.Add(new Item("8:45 PM", "8:45 PM"));
            hoursList.Add(new Item("9:00 PM", "9:00 PM"));
            hoursList.Add(new Item("9:15 PM", "9:15 PM"));
            hoursList.Add(new Item("9:30 PM", "9:30 PM"));
            hoursList.Add(new Item("9:45 PM", "9:45 PM"));

            hoursList.Add(new Item("10:00 PM", "10:00 PM"));
            hoursList.Add(new Item("10:15 PM", "10:15 PM"));
            hoursList.Add(new Item("10:30 PM", "10:30 PM"));
            hoursList.Add(new Item("10:45 PM", "10:45 PM"));
            hoursList.Add(new Item("11:00 PM", "11:00 PM"));
            hoursList.Add(new Item("11:15 PM", "11:15 PM"));
            hoursList.Add(new Item("11:30 PM", "11:30 PM"));
            hoursList.Add(new Item("11:45 PM", "11:45 PM"));

            // The field is assigned only after all 96 entries are added.
            HoursOfDay = hoursList;
        }

        /// <summary>
        /// Begin hour, end hour and time zone are always toggled together, so the three inputs
        /// never show on their own.
        /// </summary>
        protected void setInputCoverageControlsVisible(bool isVisible)
        {   
             // Get the view fields for the hours covered start and end
            Field beginHourField = FindMetaField("sdBegHourFormatted");

            // Make it Visible
            beginHourField.visible = isVisible;

            //Get the view fields for the hours covered start and end
            Field endHourField = FindMetaField("sdEndHourFormatted");

            // Make it Visible
            endHourField.visible = isVisible;

            //Get the view fields for the hours covered start and end
            Field timeZoneField = FindMetaField("time_zone");

            // Make it Visible
            timeZoneField.visible = isVisible;
            // Only the time zone also becomes required. It must be filled in while visible and
            // stops being required when hidden.
            timeZoneField.required = isVisible;
 
        }

        //hourFieldFromDialog: either from the Start hours or From End hours
        //returns the exact seconds from the midnight for that entered hour

        protected object getInputedHourToSaveInSeconds(string hourFieldFromDialog)
        {
            // First determine the coverage radio button
            String lotSizeRadio = GetValueFromUpdatedFieldCollection("hours_covered_radio");
            
            // "no_coverage" returns the Hermes XML null value instead of a string, which is why
            // the return type is object.
            if (lotSizeRadio.Equals("no_coverage"))
                return Hermes.Util.XmlNullValue;
              
            // "total_coverage" stores "0". Any radio value not matched below also falls through to
            // "0".
            if (lotSizeRadio.Equals("total_coverage"))
                return "0";

            // Only "input_coverage" reads the entered time. For example, "1:30 PM" is saved as
            // "48600".
            if (lotSizeRadio.Equals("input_coverage"))
                return GetSecondsFromEnteredTime(hourFieldFromDialog).ToString();

            //Default
            return "0";
        }

        // Get the integer seconds value based on the Hour and minutes comboBoxes text values
        protected int GetSecondsFromEnteredTime(string hourFieldFromDialog)
        {
            // Get the editText value 
            String dayNumText = GetValueFromUpdatedFieldCollection(hourFieldFromDialog);

            // Everything before the colon is the hour and everything after it the minutes. In
            // "1:30 PM" the colon is at index 1.
            int indexOfColon = dayNumText.IndexOf(":");

            int hour = 0;

            // If the hour text fails to parse, TryParse leaves hour at 0.
            Int32.TryParse(dayNumText.Substring(0, indexOfColon), out hour);
            
            // Converts to a 24-hour clock: "1:30 PM" gives 13 and "12:45 PM" stays 12. "12:15 AM"
            // becomes 0 in the branch below.
            if (dayNumText.ToUpper().Contains("PM") && hour != 12)
                hour = hour + 12;
            else if (hour == 12 && dayNumText.ToUpper().Contains("AM"))
                hour = 0;

            // Get the Minutes
            int minuteNum = 0;
            // The length is the text length minus the index of the space, which is 3 for an " AM"
            // or " PM" suffix. For "1:30 PM" (length 7, space at 4) this takes "30 ".
            // Int32.TryParse accepts the trailing space, so it yields 30.
            Int32.TryParse(dayNumText.Substring(indexOfColon+1, dayNumText.Length - dayNumText.IndexOf(" ", indexOfColon)), out minuteNum);
          
            // Calculate the time since midnight in seconds
            int maintLoopNumSeconds = hour * 3600 + minuteNum * 60;

            // For values from the list, the result runs from 0 (12:00 AM) to 85500 (11:45 PM =
            // 23*3600 + 45*60).
            return maintLoopNumSeconds;
        }
    }
}

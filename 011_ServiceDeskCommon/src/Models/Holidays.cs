/*
 * Data holder for a holiday entry; numbers default to 0, strings to empty, and the date to
 * creation time.
 */
using System;

namespace ServiceDesk.Common.Models
{
    public class Holidays
    {
        public decimal partitionID = 0;
        public decimal tranID = 0;
        public decimal effID = 0;
        public decimal id = 0;
        public string chosenRef = "";
        public string chosenDescription = "";
        public DateTime chosenHolidayDate = DateTime.Now;
    }
}

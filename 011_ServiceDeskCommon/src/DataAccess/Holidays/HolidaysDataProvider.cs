/*
 * Wraps the holiday commands: each method builds one command from the caller's values and runs it
 * through DataHelper under CommonStrings.ApplicationName. Writes go through ExecuteNonQuery,
 * single reads through ExecuteDataRecord, and the partition list through ExecuteDataObject under
 * the name "Holidays". The three IsDuplicate checks only read, and nothing here runs them before
 * AddHoliday or EditHoliday, so the caller decides whether to call them first. Every member except
 * SelectHoliday(string, decimal) is virtual.
 */
using System;

using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.Holidays.Commands;

namespace ServiceDesk.Common.DataAccess.Holidays
{
    public class HolidaysDataProvider
    {
        public virtual void EditHoliday(string holidayRef, decimal partitionID, DateTime holidayDate)
        {
            DataHelper.ExecuteNonQuery(new EditHoliday(holidayRef, partitionID, holidayDate), CommonStrings.ApplicationName);
        }

        public DataRecord SelectHoliday(string holidayRef, decimal partitionID)
        {
            return DataHelper.ExecuteDataRecord(new SelectHoliday(holidayRef, partitionID), CommonStrings.ApplicationName);
        }

        public virtual void DeleteHoliday(string holidayRef, decimal partitionID)
        {
            DataHelper.ExecuteNonQuery(new DeleteHoliday(holidayRef, partitionID), CommonStrings.ApplicationName);
        }

        public virtual void AddHoliday(decimal id,string holidayRef, decimal partitionID, string rowDesc, DateTime holidayDate, decimal tranID, decimal effID)
        {
            DataHelper.ExecuteNonQuery(new AddHoliday(id, holidayRef, partitionID, rowDesc, holidayDate, tranID, effID), CommonStrings.ApplicationName);
        }

        public virtual DataObject SelectHoliday(decimal partitionID)
        {
            return DataHelper.ExecuteDataObject(new SelectHoliday(partitionID), "Holidays", CommonStrings.ApplicationName);
        }

        public virtual bool IsDuplicateHolidayAdd(string rowDesc, DateTime holidayDate, decimal partitionID)
        {
            DataRecord result = DataHelper.ExecuteDataRecord(new SelectHoliday(rowDesc, holidayDate, partitionID), CommonStrings.ApplicationName);
            // A duplicate is reported only when a record exists and holds at least one item; a
            // null record or an empty one both give false.
            if (result != null && result.Items.Count > 0)
            {
                return true;
            }

            return false;
        }

        public virtual bool IsDuplicateHolidayEdit(string holidayRef, decimal partitionID, string rowDesc, DateTime holidayDate)
        {
            // Relies on the overload that excludes holidayRef, so the holiday under edit is never
            // counted against itself.
            DataRecord result = DataHelper.ExecuteDataRecord(new SelectHoliday(holidayRef, partitionID, rowDesc, holidayDate), CommonStrings.ApplicationName);
            if (result != null && result.Items.Count > 0)
            {
                return true;
            }

            return false;
        }

        public virtual bool IsDuplicateHolidayRef(string holidayRef, decimal partitionID)
        {
            // Reuses the by-reference select, so true means the reference is already taken in this
            // partition, whatever that holiday's date or description.
            DataRecord result = DataHelper.ExecuteDataRecord(new SelectHoliday(holidayRef, partitionID), CommonStrings.ApplicationName);
            if (result != null && result.Items.Count > 0)
            {
                return true;
            }

            return false;
        }
    }
}

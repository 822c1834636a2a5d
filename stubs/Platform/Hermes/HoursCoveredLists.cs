// Stand-in for the platform's day lists of covered hours, as 009's hours covered detail dialogs read them
// (Hermes.ReadDataLists, Hermes.DomainData): the day sets a detail row covers (kasadmin.SDHoursDtl.SDDaysCovered,
// the codes 004's coverage reads), those of covered hours not yet given a row, the platform's holidays
// (dbo.Holiday) not yet given one, and a holiday's id by its ref.
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Pridavex.Model.Interaction;

namespace Hermes
{
    public static partial class DomainData
    {
        /// <summary>The day sets of a covered hours' detail row: (code, name).</summary>
        private static readonly KeyValuePair<string, string>[] DaysCovered =
        {
            new KeyValuePair<string, string>("1", "Monday - Friday"), new KeyValuePair<string, string>("2", "Weekend"),
            new KeyValuePair<string, string>("4", "Holidays"), new KeyValuePair<string, string>("5", "Specific Holiday"),
            new KeyValuePair<string, string>("11", "Monday"), new KeyValuePair<string, string>("12", "Tuesday"),
            new KeyValuePair<string, string>("13", "Wednesday"), new KeyValuePair<string, string>("14", "Thursday"),
            new KeyValuePair<string, string>("15", "Friday"), new KeyValuePair<string, string>("16", "Saturday"),
            new KeyValuePair<string, string>("17", "Sunday"),
        };

        /// <summary>The name of a day set by its code; the code itself when it names none.</summary>
        public static string GetDaysCoveredString(hermesHeader header, string daysCovered)
        {
            foreach (KeyValuePair<string, string> day in DaysCovered)
                if (day.Key == daysCovered)
                    return day.Value;
            return daysCovered;
        }

        internal static IEnumerable<KeyValuePair<string, string>> DaysCoveredList { get { return DaysCovered; } }
    }

    public static partial class ReadDataLists
    {
        private const string CoveredRows = "SELECT d.SDDaysCovered, d.SDHoursHolidayFK FROM kasadmin.SDHoursDtl d JOIN kasadmin.SDHours h ON h.id = d.SDHoursFK WHERE h.ref = @ref AND h.partitionId = @PartitionID";

        /// <summary>The day sets the covered hours of that ref have no detail row for (the current one kept): (name, code).</summary>
        public static LIST DaysUncoveredRegularList(hermes message, string partitionId, string hoursRef, string currentValue)
        {
            LIST covered = Read(message, CoveredRows, m => HoursRef(m, partitionId, hoursRef));
            var list = new LIST();
            foreach (KeyValuePair<string, string> day in DomainData.DaysCoveredList)
            {
                bool used = false;
                foreach (Item row in covered)
                    used |= row.Name == day.Key;
                if (!used || day.Key == currentValue)
                    list.AddItem(day.Value, day.Key);
            }
            return list;
        }

        /// <summary>The platform's holidays the covered hours of that ref have no detail row for (the current one kept): (name, ref).</summary>
        public static LIST DaysUncoveredHolidayList(hermes message, string partitionId, string hoursRef, string currentValue)
        {
            return Read(message, "SELECT ISNULL(rowDesc, ref), ref FROM dbo.Holiday WHERE partitionId = @PartitionID AND (ref = @current OR id NOT IN (SELECT d.SDHoursHolidayFK FROM kasadmin.SDHoursDtl d JOIN kasadmin.SDHours h ON h.id = d.SDHoursFK WHERE h.ref = @ref AND h.partitionId = @PartitionID AND d.SDHoursHolidayFK IS NOT NULL)) ORDER BY holidayDate",
                m =>
                {
                    HoursRef(m, partitionId, hoursRef);
                    m.AddParameter("@current", SqlDbType.NVarChar, ParameterDirection.Input, 100, (object)currentValue ?? System.DBNull.Value);
                });
        }

        /// <summary>The id of the platform's holiday of that ref (empty when there is none).</summary>
        public static string ReadDataListHoursHolidayRefID(hermes message, string partitionId, string holidayRef)
        {
            var manager = new DataManager(message.HermesHeader.ConnString);
            Partition(manager, partitionId);
            manager.AddParameter("@ref", SqlDbType.NVarChar, ParameterDirection.Input, 100, holidayRef);
            object id = manager.ExecuteScalar("SELECT id FROM dbo.Holiday WHERE ref = @ref AND partitionId = @PartitionID", CommandType.Text);
            manager.CloseConnection();
            return id == null || id is System.DBNull ? string.Empty : System.Convert.ToString(id, CultureInfo.InvariantCulture);
        }

        private static void HoursRef(DataManager manager, string partitionId, string hoursRef)
        {
            Partition(manager, partitionId);
            manager.AddParameter("@ref", SqlDbType.NVarChar, ParameterDirection.Input, 100, hoursRef);
        }
    }
}

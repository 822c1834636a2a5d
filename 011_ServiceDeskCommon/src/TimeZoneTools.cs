using System;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using Hermes;

namespace ServiceDesk.Common
{
    /// <summary>
    /// Time zones of the service desk: a zone by its name, and a date shown in a desk's zone (its
    /// timeZone setting; the server's own zone when the desk names none or one this system lacks).
    /// </summary>
    public static class TimeZoneTools
    {
        /// <summary>The zone of that name (a system zone id); the server's zone when the name is empty or unknown.</summary>
        public static TimeZoneInfo GetTimeZoneInfo(decimal partitionId, string timeZoneName)
        {
            if (string.IsNullOrEmpty(timeZoneName))
                return TimeZoneInfo.Local;
            try
            {
                return TimeZoneInfo.FindSystemTimeZoneById(timeZoneName);
            }
            catch (Exception ex) when (ex is TimeZoneNotFoundException || ex is InvalidTimeZoneException)
            {
                CommonFunctions.LogDebug(partitionId, "Unknown time zone '{0}', the server's zone is used", timeZoneName);
                return TimeZoneInfo.Local;
            }
        }

        /// <summary>A date value (as text) moved from the server's zone into the desk's; any other text is left as it is.</summary>
        public static string ApplySDOffset(decimal partitionId, string value, decimal deskId, string fieldName)
        {
            DateTime date;
            if (string.IsNullOrEmpty(value) || !DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
                return value;
            string zone;
            using (var connection = new SqlConnection(PlatformSettings.ConnectionString))
            using (var command = new SqlCommand("SELECT timeZone FROM kasadmin.orgServDeskDefn WHERE id = @id AND partitionId = @partitionId", connection))
            {
                command.Parameters.AddWithValue("@id", deskId);
                command.Parameters.AddWithValue("@partitionId", partitionId);
                connection.Open();
                zone = command.ExecuteScalar() as string;
            }
            if (string.IsNullOrEmpty(zone))
                return value;
            return TimeZoneInfo.ConvertTime(date, TimeZoneInfo.Local, GetTimeZoneInfo(partitionId, zone)).ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>The system's time zones: (display name, id).</summary>
        public static Pridavex.Model.Interaction.LIST GetSystemTimeZoneList()
        {
            var list = new Pridavex.Model.Interaction.LIST();
            foreach (TimeZoneInfo zone in TimeZoneInfo.GetSystemTimeZones())
                list.AddItem(zone.DisplayName, zone.Id);
            return list;
        }

        /// <summary>The system's time zones as a user picks one: (display name, id), in the order of their offsets.</summary>
        public static Pridavex.Model.Interaction.LIST GetSystemTimeZoneListDisplay()
        {
            var list = new Pridavex.Model.Interaction.LIST();
            foreach (TimeZoneInfo zone in TimeZoneInfo.GetSystemTimeZones().OrderBy(z => z.BaseUtcOffset))
                list.AddItem(zone.DisplayName, zone.Id);
            return list;
        }
    }

    public static class StringExtensions
    {
        /// <summary>Whether the text is a number.</summary>
        public static bool IsNumber(this string text)
        {
            decimal number;
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out number);
        }
    }
}

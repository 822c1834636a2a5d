// Stand-in for the platform's EventScheduler plug-in (message target EventScheduler/EventScheduler/
// AddSchedulerEvent): registers a calendar schedule and the Hermes event that runs it. The request data is a
// schedule DataObject (serialised) whose one record carries the schedule's fields (the columns of
// dbo.orgCalendarSchedule, any case; "!NULL!" for none) and the registration fields: eventEndpoint and data
// (what the event sends, and to whom), relatedObjectFK (the scheduled object), submittedByFK, rowDesc, and
// reschedule=true to change the schedule already registered for that related object instead of adding one.
// The schedule row is written, then the event through hermes.AddUpdateEvent: its interval from the
// recurrence type (ONCE, MINUTES, HOURLY, DAILY, WEEKLY, MONTHLY, YEARLY) and recurring*Interval, its next
// run at the start date and time, its expiry the range's end date (rangeOfRecurrenceType 3) or else the one
// it had, its description the one it had or else the schedule's rowDesc. The response data is the
// schedule's id.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using Hermes;
using Pridavex.Model.Interaction;

namespace EventScheduler
{
    public class AddSchedulerEvent : TransactionGenericBase
    {
        private DataRecord schedule;

        public override bool Initialize()
        {
            var data = (DataObject)Util.DeSerializeObject(MTTransaction.Request.Data, typeof(DataObject));
            if (data.DataRecord.Count == 0)
                throw new ArgumentException("The schedule has no record.");
            schedule = data.DataRecord[0];
            return true;
        }

        public override bool Process()
        {
            using (var connection = new SqlConnection(PlatformSettings.ConnectionString))
            {
                connection.Open();
                decimal relatedObject = schedule.FindValue<decimal>("relatedObjectFK", 0);
                bool reschedule = schedule.FindValue<bool>("reschedule", false);
                decimal partitionId = HermesHeader.PartitionId.ToDecimalOr(1);

                object existing = null;
                if (reschedule)
                    existing = Scalar(connection, "SELECT id FROM dbo.orgCalendarSchedule WHERE relatedObjectFK = @related", "@related", relatedObject);
                decimal scheduleId = existing == null || existing is DBNull ? Util.GetKID() : Convert.ToDecimal(existing, CultureInfo.InvariantCulture);
                WriteSchedule(connection, scheduleId, partitionId, existing != null && !(existing is DBNull));
                WriteEvent(connection, scheduleId, partitionId);
                MTTransaction.Response.Data = scheduleId.ToString(CultureInfo.InvariantCulture);
            }
            return true;
        }

        private static object Scalar(SqlConnection connection, string sql, string name, object value)
        {
            using (var command = new SqlCommand(sql, connection))
            {
                command.Parameters.AddWithValue(name, value);
                return command.ExecuteScalar();
            }
        }

        /// <summary>The columns of the schedule table with their types, as the database has them.</summary>
        private static List<KeyValuePair<string, Type>> ScheduleColumns(SqlConnection connection)
        {
            using (var command = new SqlCommand("SELECT * FROM dbo.orgCalendarSchedule WHERE 1 = 0", connection))
            using (SqlDataReader reader = command.ExecuteReader())
                return Enumerable.Range(0, reader.FieldCount).Select(i => new KeyValuePair<string, Type>(reader.GetName(i), reader.GetFieldType(i))).ToList();
        }

        /// <summary>The record's text for a column of that type: null for none, "!NULL!" or a blank non-text value.</summary>
        private static object ColumnValue(string text, Type type)
        {
            if (text == null || text == Util.XmlNullValue || (text.Trim().Length == 0 && type != typeof(string)))
                return DBNull.Value;
            if (type == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(decimal) || type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte))
                return Convert.ChangeType(decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            if (type == typeof(bool))
                return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase) || text.Equals("Y", StringComparison.OrdinalIgnoreCase);
            return text;
        }

        private void WriteSchedule(SqlConnection connection, decimal scheduleId, decimal partitionId, bool exists)
        {
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, Type> column in ScheduleColumns(connection))
            {
                DataField field = schedule.Find(column.Key);
                if (field != null && !column.Key.Equals("id", StringComparison.OrdinalIgnoreCase) && !column.Key.Equals("partitionId", StringComparison.OrdinalIgnoreCase))
                    values[column.Key] = ColumnValue(field.Value, column.Value);
            }
            values["ref"] = schedule["ref"] ?? scheduleId.ToString(CultureInfo.InvariantCulture);
            using (var command = new SqlCommand { Connection = connection })
            {
                List<string> names = values.Keys.ToList();
                for (int i = 0; i < names.Count; i++)
                    command.Parameters.AddWithValue("@p" + i.ToString(CultureInfo.InvariantCulture), values[names[i]]);
                command.Parameters.AddWithValue("@id", scheduleId);
                command.Parameters.AddWithValue("@partitionId", partitionId);
                if (exists)
                    command.CommandText = "UPDATE dbo.orgCalendarSchedule SET "
                        + string.Join(", ", names.Select((n, i) => "[" + n + "] = @p" + i.ToString(CultureInfo.InvariantCulture))) + " WHERE id = @id";
                else
                    command.CommandText = "INSERT INTO dbo.orgCalendarSchedule (id, partitionId, " + string.Join(", ", names.Select(n => "[" + n + "]"))
                        + ") VALUES (@id, @partitionId, " + string.Join(", ", names.Select((n, i) => "@p" + i.ToString(CultureInfo.InvariantCulture))) + ")";
                command.ExecuteNonQuery();
            }
        }

        /// <summary>The event interval type (hermes.EventIntervalType) and increment of the recurrence.</summary>
        private void Interval(out int intervalType, out int increment)
        {
            string recurrence = (schedule["recurrenceType"] ?? "ONCE").Trim().ToUpperInvariant();
            switch (recurrence)
            {
                case "MINUTES": intervalType = 20; increment = schedule.FindValue("recurringMinutesInterval", 1); break;
                case "HOURLY": intervalType = 21; increment = schedule.FindValue("recurringHoursInterval", 1); break;
                case "DAILY": intervalType = 22; increment = schedule.FindValue("recurringDaysInterval", 1); break;
                case "WEEKLY": intervalType = 23; increment = schedule.FindValue("recurringWeeksInterval", 1); break;
                case "MONTHLY": intervalType = 24; increment = schedule.FindValue("recurringMonthsInterval", 1); break;
                case "YEARLY": intervalType = 25; increment = schedule.FindValue("recurringYearsInterval", 1); break;
                default: intervalType = 28; increment = 0; break;
            }
        }

        private DateTime? Date(string name)
        {
            object value = ColumnValue(schedule[name], typeof(DateTime));
            return value is DateTime ? (DateTime?)value : null;
        }

        private void WriteEvent(SqlConnection connection, decimal scheduleId, decimal partitionId)
        {
            int eventId = 0;
            object expiration = DBNull.Value;
            string description = schedule["rowDesc"];
            using (var find = new SqlCommand("SELECT EventID, expirationDate, eventDesc FROM hermes.Event WHERE orgCalendarScheduleId = @schedule", connection))
            {
                find.Parameters.AddWithValue("@schedule", scheduleId);
                using (SqlDataReader reader = find.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        eventId = Convert.ToInt32(reader.GetValue(0), CultureInfo.InvariantCulture);
                        expiration = reader.GetValue(1);
                        if (!reader.IsDBNull(2))
                            description = reader.GetString(2);
                    }
                }
            }
            if (schedule["rangeOfRecurrenceType"] == "3" && Date("rangeOfRecurrenceEndDateTime").HasValue)
                expiration = Date("rangeOfRecurrenceEndDateTime").Value;

            DateTime start = (Date("startDateFrom") ?? DateTime.Today).Date + (Date("startTimeFrom") ?? DateTime.Today).TimeOfDay;
            int intervalType, increment;
            Interval(out intervalType, out increment);
            using (var command = new SqlCommand("hermes.AddUpdateEvent", connection) { CommandType = CommandType.StoredProcedure })
            {
                command.Parameters.AddWithValue("@EventID", eventId);
                command.Parameters.AddWithValue("@EventDesc", (object)description ?? "");
                command.Parameters.AddWithValue("@EventEndpoint", (object)schedule["eventEndpoint"] ?? "");
                command.Parameters.AddWithValue("@Data", (object)schedule["data"] ?? DBNull.Value);
                command.Parameters.AddWithValue("@EventIntervalTypeId", intervalType);
                command.Parameters.AddWithValue("@EffectiveDate", start);
                command.Parameters.AddWithValue("@ExpirationDate", expiration);
                command.Parameters.AddWithValue("@IntervalIncrement", increment);
                command.Parameters.AddWithValue("@OwnerUserName", (object)HermesHeader.UserName ?? "");
                command.Parameters.AddWithValue("@UpdatedBy", (object)HermesHeader.UserName ?? "");
                command.Parameters.AddWithValue("@OrgCalendarScheduleId", scheduleId);
                command.Parameters.AddWithValue("@PartitionId", partitionId);
                command.ExecuteNonQuery();
            }
        }
    }

    internal static class Text
    {
        public static decimal ToDecimalOr(this string text, decimal fallback)
        {
            decimal value;
            return decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }
    }
}

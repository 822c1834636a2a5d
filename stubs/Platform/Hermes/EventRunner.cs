// Stand-in for the platform's Hermes event service: runs the scheduled events that are due. An event
// (hermes.Event, written through hermes.AddUpdateEvent) waits as a pending run in hermes.EventInstance;
// a run whose scheduled date has come is sent as a message to the event's endpoint
// ("App.Namespace-or-assembly.Class") with the event's data, under the signed-in header of the settings
// with the event's partition, and is then closed through hermes.CompleteEventInstance, which writes
// hermes.EventInstanceHistory and schedules the next run as the event's interval type says (none for a
// one-off event, none past its expiry). A pending run already past its expiry is dropped unrun
// (history status 4).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;

namespace Hermes
{
    public static class EventRunner
    {
        /// <summary>What became of one pending run.</summary>
        public class EventRun
        {
            public int EventInstanceId { get; set; }
            public int EventId { get; set; }
            public string Endpoint { get; set; }
            public bool Expired { get; set; }
            public bool Succeeded { get; set; }
            public string Message { get; set; }
        }

        /// <summary>Drops the expired pending runs, then runs every due one in order of its scheduled date.</summary>
        public static List<EventRun> RunDueEvents()
        {
            var runs = new List<EventRun>();
            DateTime now = DateTime.Now;
            using (var connection = new SqlConnection(PlatformSettings.ConnectionString))
            {
                connection.Open();
                foreach (EventRun expired in Pending(connection, now, true))
                {
                    Exec(connection,
                        @"INSERT INTO hermes.EventInstanceHistory
                              (EventInstanceID, EventID, partitionId, scheduledDate, startedDate, completedDate, statusId, message, orgCalendarScheduleId)
                          SELECT ei.EventInstanceID, ei.EventID, ei.partitionId, ei.scheduledDate, NULL, @now, 4, @message, ei.orgCalendarScheduleId
                          FROM hermes.EventInstance ei WHERE ei.EventInstanceID = @id AND ei.statusId = 0;
                          DELETE FROM hermes.EventInstance WHERE EventInstanceID = @id AND statusId = 0",
                        "@now", now, "@message", "Expired before it ran", "@id", expired.EventInstanceId);
                    expired.Message = "Expired before it ran";
                    runs.Add(expired);
                }

                foreach (EventRun due in Pending(connection, now, false))
                {
                    // Claim the run, so that an overlapping runner does not start it twice.
                    if (Exec(connection, "UPDATE hermes.EventInstance SET statusId = 1, startedDate = @now WHERE EventInstanceID = @id AND statusId = 0",
                             "@now", DateTime.Now, "@id", due.EventInstanceId) != 1)
                        continue;
                    Send(due);
                    Exec(connection, "EXEC hermes.CompleteEventInstance @EventInstanceId = @id, @Succeeded = @ok, @Message = @message",
                         "@id", due.EventInstanceId, "@ok", due.Succeeded, "@message", due.Message);
                    runs.Add(due);
                }
            }
            return runs;
        }

        private class PendingRun : EventRun
        {
            public string PartitionId { get; set; }
            public string Data { get; set; }
        }

        /// <summary>The pending runs of active events that are expired (expired = true), or due and not expired.</summary>
        private static List<EventRun> Pending(SqlConnection connection, DateTime now, bool expired)
        {
            string sql = @"SELECT ei.EventInstanceID, ei.EventID, e.eventEndpoint, e.data, ei.partitionId
                           FROM hermes.EventInstance ei
                           JOIN hermes.Event e ON e.EventID = ei.EventID
                           WHERE ei.statusId = 0 AND e.active = 1 AND "
                         + (expired ? "ei.expirationDate IS NOT NULL AND ei.expirationDate < @now"
                                    : "ei.scheduledDate <= @now AND (ei.expirationDate IS NULL OR ei.expirationDate >= @now)")
                         + " ORDER BY ei.scheduledDate, ei.EventInstanceID";
            var list = new List<EventRun>();
            using (var command = Command(connection, sql, "@now", now))
            using (SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    list.Add(new PendingRun
                    {
                        EventInstanceId = Convert.ToInt32(reader.GetValue(0), CultureInfo.InvariantCulture),
                        EventId = Convert.ToInt32(reader.GetValue(1), CultureInfo.InvariantCulture),
                        Endpoint = reader.IsDBNull(2) ? "" : reader.GetString(2),
                        Data = reader.IsDBNull(3) ? "" : Convert.ToString(reader.GetValue(3), CultureInfo.InvariantCulture),
                        PartitionId = reader.IsDBNull(4) ? "1" : Convert.ToDecimal(reader.GetValue(4), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture),
                        Expired = expired,
                    });
                }
            }
            return list;
        }

        /// <summary>Sends the run's data to its endpoint: "App.Namespace.Class" is split at its first and last dot.</summary>
        private static void Send(EventRun run)
        {
            var pending = (PendingRun)run;
            string endpoint = run.Endpoint ?? "";
            int first = endpoint.IndexOf('.'), last = endpoint.LastIndexOf('.');
            if (first <= 0 || last <= first)
            {
                run.Succeeded = false;
                run.Message = "Endpoint is not App.Namespace.Class: " + endpoint;
                return;
            }
            hermesHeader header = hermesHeader.FromSettings();
            header.PartitionId = pending.PartitionId;
            hermes result = MessageBus.Send(MessageBus.Create(header, pending.Data, endpoint.Substring(0, first),
                                                              endpoint.Substring(first + 1, last - first - 1), endpoint.Substring(last + 1)));
            response response = result.MTTransaction.Response;
            SysError error = response != null && response.errors != null ? response.errors.SysError : null;
            run.Succeeded = error == null;
            run.Message = error == null ? (response != null ? response.Result : null) : error.Message + " (" + error.Location + ")";
        }

        private static SqlCommand Command(SqlConnection connection, string sql, params object[] args)
        {
            var command = new SqlCommand(sql, connection) { CommandType = CommandType.Text };
            for (int i = 0; i < args.Length; i += 2)
                command.Parameters.AddWithValue((string)args[i], args[i + 1] ?? DBNull.Value);
            return command;
        }

        private static int Exec(SqlConnection connection, string sql, params object[] args)
        {
            using (SqlCommand command = Command(connection, sql, args))
                return command.ExecuteNonQuery();
        }
    }
}

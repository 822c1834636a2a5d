// Stand-in for the platform's logging data access (Pridavex.AppFoundation.DAL.LoggingProvider): reads the
// application log events that AppLog.LogEvent writes (rows of logging.SysLog under a log name) for one
// partition and module, one page of them with the request's sort and filters (newest first by default).
// The messages are stored as written, so the language the caller passes changes nothing here.
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;

namespace Pridavex.AppFoundation.DAL
{
    public class LoggingProvider
    {
        private static readonly LoggingProvider instance = new LoggingProvider();

        public static LoggingProvider Instance { get { return instance; } }

        private LoggingProvider() { }

        /// <summary>The events of the log for the partition and module (eventId -1: every event), named after the log.</summary>
        public DataObject SelectAppLogEvents(DataRequest request, string logName, decimal partitionId, int moduleId, int eventId, int languageId)
        {
            return DataHelper.ExecuteDataObject(new SelectAppLogEventsCommand(request, logName, partitionId, moduleId, eventId), logName);
        }

        private class SelectAppLogEventsCommand : PagedSelectCommand
        {
            public SelectAppLogEventsCommand(DataRequest request, string logName, decimal partitionId, int moduleId, int eventId) : base(request)
            {
                BaseSqlStatement = "SELECT id, dateCreated, eventId, level, source, userName, message FROM logging.SysLog";
                BaseWhereSqlStatement = "logName = @logName AND partition = @partitionId AND appId = @moduleId AND (@eventId = -1 OR eventId = @eventId)";
                DefaultOrderBySqlStatement = "dateCreated DESC, id DESC";
                baseCommand.Parameters.AddWithValue("@logName", logName);
                baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
                baseCommand.Parameters.AddWithValue("@moduleId", moduleId);
                baseCommand.Parameters.AddWithValue("@eventId", eventId);
            }
        }
    }
}

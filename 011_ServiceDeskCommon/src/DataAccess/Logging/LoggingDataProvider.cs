/*
 * Runs the syslog paged query for one partition and log name through DataHelper and returns the
 * rows as a DataObject named "Logs".
 */
using Pridavex.Model.Interaction;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Logging
{
    public class LoggingDataProvider
    {
        public static DataObject GetCurrentSysLogMessages(DataRequest request, decimal partitionID, string logName)
        {
            return DataHelper.ExecuteDataObject(new Commands.GetCurrentSysLogMessages(request, partitionID, logName), "Logs", CommonStrings.ApplicationName);
        }
    
    }
}

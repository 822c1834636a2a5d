/*
 * Static wrappers that run report-center commands through DataHelper. GetDataSetInfo returns the
 * data set and its column rows as a DataObject named DataSetInfo. SaveTicketDataSet sends one data
 * set save command and one command per column to ExecuteNonQuerys together.
 */
using System.Collections.Generic;
using Pridavex.Model.Interaction;
using Pridavex.AppFoundation.Data;
using ServiceDesk.Common.DataAccess.ReportCenter.Commands;


namespace ServiceDesk.Common.DataAccess.ReportCenter
{
    public class ReportCenterDataProvider
    {
        public static DataObject GetDataSetInfo(decimal partitionId, string filePath)
        {
            return DataHelper.ExecuteDataObject(new GetDataSetInfo(partitionId, filePath), "DataSetInfo", ServiceDesk.Common.CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Registers (or re-registers) a ticket data set with its columns, given as
        /// { registrationId, fullyQualifiedName, caption }, in one transaction.
        /// </summary>
        public static void SaveTicketDataSet(decimal partitionId, string filePath, string name, string registrationId, IEnumerable<string[]> columns)
        {
            // The queue keeps order: the data set command runs first, then the columns in
            // enumeration order. An empty column list queues only the data set command.
            var commands = new Queue<NonQueryCommand>();
            // Each command receives its own new id from Hermes.Util.GetKID.
            commands.Enqueue(new SaveTicketDataSet(Hermes.Util.GetKID(), partitionId, filePath, name, registrationId));
            // Each array must hold at least three elements (registration id, fully qualified name,
            // caption), or indexing throws IndexOutOfRangeException.
            foreach (string[] column in columns)
                commands.Enqueue(new AddTicketDataSetColumn(Hermes.Util.GetKID(), partitionId, filePath, column[0], column[1], column[2]));
            DataHelper.ExecuteNonQuerys(commands, ServiceDesk.Common.CommonStrings.ApplicationName);
        }
    }
}

/*
 * Paged select over logging.syslog for one log name and partition, numbering rows as RowNumber by
 * DateCreated ascending; both filter values are bound as SQL parameters rather than joined into
 * the text.
 */
using Pridavex.Model.Interaction;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Logging.Commands
{
    public class GetCurrentSysLogMessages : PagedSelectCommand
    {
        public GetCurrentSysLogMessages(DataRequest request, decimal partitionID, string logName) : base(request)
        {
            this.baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            this.baseCommand.Parameters.AddWithValue("@logName", logName);

            this.BaseSqlStatement = "select ROW_NUMBER() OVER (ORDER BY DateCreated asc) as RowNumber, * from logging.syslog";
            this.BaseWhereSqlStatement = "LogName = @logName and Partition = @partitionID";
        }
    }
}

/*
 * Finds attachment files named 'ticket:' plus an id whose queue row already has an incident, has
 * ticRequestDeleteFlag 'N' and is older than the given number of days.
 */
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetTicRequestAttachmentsToDelete : SelectCommand
    {
        public GetTicRequestAttachmentsToDelete(decimal partitionId, decimal days)
        {

           
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
            baseCommand.Parameters.AddWithValue("@days", days);
            // SUBSTRING from position 8 skips the seven-character 'ticket:' prefix, so
            // 'ticket:4711' compares '4711' with ticRequestTicFK; getdate() - @days subtracts
            // whole days.
            BaseSqlStatement = @"SELECT ATTACH.* FROM kasadmin.sdEmailIncident SEI inner join (select * from kasadmin.sdAttachmentFile where filename like 'ticket:%') ATTACH on SEI.ticRequestTicFK=CAST(SUBSTRING(ATTACH.Filename, 8, 20) AS VARCHAR)
                          WHERE SEI.sdIncidentFK>0  and  SEI.partitionID=@partitionId and SEI.ticRequestDeleteFlag='N'
                          and SEI.dtStamp < getdate() - @days";

           
        }
    }
}

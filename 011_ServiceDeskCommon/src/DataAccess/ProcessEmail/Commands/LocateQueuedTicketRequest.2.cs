/*
 * Reads queue rows with status below 2 whose sdIncidentFK is less than the given id, each joined
 * to the subject and sender of one matching ticRequest row in the partition.
 */
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class LocateQueuedTicketRequest : SelectCommand
    {
        /// <summary>
        /// There is no TOP limit here, and id 0 selects every queue row with a negative
        /// sdIncidentFK, the same set GetTicRequests draws from.
        /// </summary>
        public LocateQueuedTicketRequest(decimal id, string PartitionId)
        {


            baseCommand.Parameters.AddWithValue("@PartitionId", PartitionId);
            baseCommand.Parameters.AddWithValue("@decVal", id);

            BaseSqlStatement = @"
                SELECT *
                FROM (select * from sdEmailIncident with (nolock) where status<2) a
                CROSS APPLY
                (
                SELECT top 1 subject,
                fromAddress from ticREquest TRQ
                where TRQ.partitionId = @PartitionId
                and a.partitionID = TRQ.partitionId
                and a.ticRequestTicFK = TRQ.ticId
                and a.ticRequestFK = TRQ.Id
                and trq.ticId>0
                ) b
                WHERE a.sdIncidentFK < @decVal";


        }
    }
}

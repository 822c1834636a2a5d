/*
 * Reads pending ticket requests of one partition, each joined to the subject and sender of its
 * ticRequest row.
 */
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetTicRequests : SelectCommand
    {
        public GetTicRequests(decimal PartitionId, int MaxTicRequests)
        {
            // The CROSS APPLY takes at most one ticRequest row per queue row, matched on
            // partition, ticId and request id with ticId above 0, and drops queue rows with no
            // match; only rows with status below 2 and a negative sdIncidentFK qualify.
            baseCommand.Parameters.AddWithValue("@MaxTicRequests", MaxTicRequests);
            baseCommand.Parameters.AddWithValue("@PartitionId", PartitionId);
            // The outer TOP restricts the result to MaxTicRequests rows.
            BaseSqlStatement = @"
                    SELECT TOP(@MaxTicRequests) * 
                    FROM 
                        (select * from SDEmailIncident with (nolock) where status < 2) a
                    CROSS APPLY                             
                        (        
                        SELECT TOP 1                        
                        subject,                        
                        fromAddress from ticREquest TRQ                        
                        where TRQ.partitionId = @PartitionId                         
                        and a.partitionID = TRQ.partitionId                         
                        and a.ticRequestTicFK = TRQ.ticId                         
                        and a.ticRequestFK = TRQ.Id                         
                        and trq.ticId>0) b                      
                        WHERE a.sdIncidentFK < 0";


        }
    }
}

/*
 * Marks closed tickets of one desk as archived by setting sdArchieveFlag to 'Y'. It applies to
 * tickets in the partition that are not yet archived and were closed at or before the given time.
 */
using System;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Tickets.Commands
{
    public class AutoArchiveTickets : NonQueryCommand
    {
        /// <summary>
        /// orgservdeskdefnFK = ? and sdarchieveflag <> 'Y' and partitionId = ? and incidentClosedFlag = 'Y' AND closedDateTime <= ?
        /// </summary>
        public AutoArchiveTickets(decimal deskId, decimal partitionId, DateTime deleteWhen)
        {
            baseCommand.Parameters.AddWithValue("@deskId", deskId);
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
            baseCommand.Parameters.AddWithValue("@dateWhen", deleteWhen);
           
            // The subquery takes at most 1000 ids per execution, so a backlog of 2500 eligible
            // tickets needs three runs. Rows already set to 'Y' drop out of the filter, so each
            // repeated run moves on to rows not yet archived.
            BaseSqlStatement = @"UPDATE kasadmin.sdincident set sdArchieveFlag='Y'
                                    WHERE id in 
                                    (select top 1000 id from kasadmin.sdincident with (NOLOCK) 
                                    WHERE orgservdeskdefnFK=@deskId and sdarchieveflag<>'Y' and partitionId = @partitionId and incidentClosedFlag = 'Y' AND closedDateTime <= @dateWhen
                                    )";
        }
    }
}

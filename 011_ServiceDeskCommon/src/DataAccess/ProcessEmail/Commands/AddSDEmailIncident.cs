/*
 * Records that an inbound email, identified by its message id, belongs to a ticket. The caller
 * supplies the new row's id and time stamp.
 */
using System;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class AddSDEmailIncident : NonQueryCommand
    {
        public AddSDEmailIncident(decimal id, decimal partitionid, decimal IncidentIdFK, string MessageId, DateTime DTStamp)
        {
            // The parameter names match the placeholders here one to one, so any column added to
            // the insert needs a matching AddWithValue call.
            BaseSqlStatement = @"INSERT INTO kasadmin.SDEmailIncident (id, partitionid, IncidentIdFK, MessageId, DTStamp) 
                                VALUES (@id, @partitionid, @IncidentIdFK, @MessageId, @DTStamp)";

            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@partitionid", partitionid);
            baseCommand.Parameters.AddWithValue("@IncidentIdFK", IncidentIdFK);
            baseCommand.Parameters.AddWithValue("@MessageId", MessageId);
            baseCommand.Parameters.AddWithValue("@DTStamp", DTStamp);
        }
    }
}

/*
 * Inserts a kasadmin.sdEmailIncident row that ties an email message id to an incident key, with
 * caller-supplied id, partition and timestamp; only these five columns are written, so every other
 * column of the row takes the table's default or null.
 */
using System;

using System.Data;
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class AddSDEmailIncident : NonQueryCommand
    {
        public AddSDEmailIncident(decimal id, decimal partitionid, decimal IncidentIdFK, string MessageId, DateTime DTStamp)
        {
            CommandType = CommandType.Text;

            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@partitionid", partitionid);
            baseCommand.Parameters.AddWithValue("@MessageId", MessageId);
            baseCommand.Parameters.AddWithValue("@IncidentIdFK", IncidentIdFK);
            baseCommand.Parameters.AddWithValue("@dtStamp", DTStamp);
            BaseSqlStatement = "INSERT INTO [kasadmin].[sdEmailIncident] (id,partitionid,messageId,sdIncidentFK,dtStamp) VALUES(@id,@partitionid,@MessageId,@IncidentIdFK,@dtStamp)";
        }
    }
}

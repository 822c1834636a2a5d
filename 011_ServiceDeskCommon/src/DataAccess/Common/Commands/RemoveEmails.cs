/*
 * Deletes the unsent emails tagged with a ticket ref in a partition, keeping only those created
 * within the last two minutes by the server clock.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{
    public class RemoveEmails : NonQueryCommand
    {
        public RemoveEmails(string ticketRef, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@ticketRef", ticketRef);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            BaseSqlStatement = "DELETE dbo.Email WHERE uniqueTag=@ticketRef AND partitionID=@partitionID and sendStatus=0 and created >= dateadd(MINUTE,-2, getdate())";
        }
    }
}

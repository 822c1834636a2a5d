using System;


namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    /// <summary>
    /// Reads the outcome of a queued request: the resulting ticket ref and FK, or the error text.
    /// </summary>
    public class LocateQueuedTicketRequest : Pridavex.AppFoundation.Data.SelectCommand
    {
        /// <summary>
        /// The partition id arrives as a string and is bound as such, so SQL Server converts it for
        /// the comparison.
        /// </summary>
        public LocateQueuedTicketRequest(decimal id, String PartitionId)
            : base()
        {
            // add parameters to the data command
            baseCommand.Parameters.AddWithValue("@PartitionID", PartitionId);
            baseCommand.Parameters.AddWithValue("@id", id);

            // complete the SQL Statement
            BaseSqlStatement = "SELECT sdIncidentRef, sdIncidentFK, errormsg FROM jaldetro.QueuedTicketRequest WITH(NOLOCK)";

            // the BaseWhereSqlStatement is freeform, so you can use any conditions desired
            BaseWhereSqlStatement = "id = @id and partitionId = @PartitionID";
        }
    }
}

/*
 * Links a ticRequest to a ticket id by inserting one dbo.ticRequestTicket row. IF NOT EXISTS
 * leaves a ticRequest that already has a row unchanged, so a repeat call inserts nothing.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{    
    public class InsertTicRequestTicket : NonQueryCommand 
    {
        public InsertTicRequestTicket(decimal PartitionId, decimal Id, string ticId, string fk)
        {
            baseCommand.Parameters.AddWithValue("@partitionId", PartitionId);
            baseCommand.Parameters.AddWithValue("@ID", Id);
            baseCommand.Parameters.AddWithValue("@ticID", ticId);
            baseCommand.Parameters.AddWithValue("@ticRequestFk", fk);

            // funcListId is written as the fixed value 18010, and the new row's ID comes from the
            // caller rather than from the database.
            BaseSqlStatement = "IF NOT EXISTS (SELECT TOP 1 1 FROM [dbo].[ticRequestTicket] WHERE ticRequestFK=@ticRequestFk) INSERT INTO [dbo].[ticRequestTicket] (ID, ticRequestFK, ticId, PartitionId, funcListId) VALUES (@ID, @ticRequestFk, @ticID, @partitionId, 18010)";         
        }
    }
}

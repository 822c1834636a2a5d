/*
 * Records a ticket's read flag as a single insert-or-update statement. If the partition has no
 * SDIncidentRead row for the ticket, one is inserted. Otherwise the readFlag of the existing row
 * is overwritten.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Tickets.Commands
{
    public class AddEditSDIncidentRead : NonQueryCommand
    {
        protected override void Initialize()
        {
            // The SQL is set here before base.Initialize runs, while the constructor only adds
            // parameters. On insert, one generated id fills both id and ref, status is 1 and
            // hasUserData is 'N'. sysId and sesId feed only the transaction id. partnerUserId is
            // written only on insert, and the update matches on partition and ticket alone.
            BaseSqlStatement = @"IF NOT EXISTS (SELECT TOP 1 1 FROM kasadmin.SDIncidentRead WHERE partitionId = @partitionID AND sdIncidentFK = @ticketId) 
	            BEGIN 
                    DECLARE @IDVAL [numeric] (26,0)
                    SET @IDVAL = dbo.fn_GenerateKid()
                    INSERT INTO kasadmin.SDIncidentRead (id,ref,partitionId,tranId,effId, status, hasUserData, sdIncidentFK, partnerUserFK, readFlag) 
	                VALUES(@IDVAL, @IDVAL, @partitionID, dbo.fn_GenerateKTranid(@sysId, @sesId), dbo.fn_GenerateKeffid(), 1, 'N', @ticketId, @partnerUserId, @readFlag) 
	            END
	            ELSE
	            BEGIN
	                Update kasadmin.SDIncidentRead
	                SET readFlag = @readFlag 
                    WHERE partitionId = @partitionID AND sdIncidentFK = @ticketId
	            END";
            base.Initialize();
        }

        public AddEditSDIncidentRead(decimal partitionID, string ticketId, string partnerUserId, string readFlag, string sysId, string sesId)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@ticketId", ticketId);
            baseCommand.Parameters.AddWithValue("@readFlag", readFlag);
            baseCommand.Parameters.AddWithValue("@partnerUserId", partnerUserId);
            baseCommand.Parameters.AddWithValue("@sysId", sysId);
            baseCommand.Parameters.AddWithValue("@sesId", sesId);
        }
    }
}

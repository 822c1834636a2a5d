/*
 * Saves the partition's IgnoreSubject value as an upsert: the SQL inserts a row, with its id from
 * dbo.fn_GenerateKid(), when the partition has none, and otherwise overwrites value and stamps
 * lastUpdatedDateTime. Initialize supplies the statement and @lastModified before calling the
 * base, and the constructor binds @partitionID and @value.
 */
using System;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.IgnoreSubject.Commands
{
    public class SaveIgnoreSubject : NonQueryCommand
    {
        protected override void Initialize()
        {
            BaseSqlStatement = @"IF NOT EXISTS (SELECT TOP 1 1 FROM JALDETRO.IgnoreSubject WHERE partitionId = @partitionID) 
	                            BEGIN 
                                    INSERT INTO JALDETRO.IgnoreSubject (id,partitionId,value) 
	                                VALUES(dbo.fn_GenerateKid(), @partitionID, @value) 
	                            END
	                            ELSE
	                            BEGIN
	                                Update JALDETRO.IgnoreSubject 
	                                SET value = @value, lastUpdatedDateTime = @lastModified
                                    WHERE partitionId = @partitionID
	                            END";

            // DateTime.Now is the server's local time and is used only by the update branch, so a
            // newly inserted row gets no lastUpdatedDateTime from this command.
            baseCommand.Parameters.AddWithValue("@lastModified", DateTime.Now);

            base.Initialize();
        }

        public SaveIgnoreSubject(decimal partitionID, string value)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@value", value);
        }
    }
}

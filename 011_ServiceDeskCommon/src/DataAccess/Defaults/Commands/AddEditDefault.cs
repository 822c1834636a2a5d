/*
 * Upserts a row of JALDETRO.defaults keyed by partition and related object. Initialize sets a
 * statement that inserts a row with an id from dbo.fn_GenerateKid when none exists and otherwise
 * updates its value. The constructors only bind parameters, taking the related object either as an
 * int or as a defaults value. The insertOnly constructor can replace the statement with the insert
 * branch alone.
 */
using Pridavex.AppFoundation.Data;
using ServiceDesk.Common.enums;

namespace ServiceDesk.Common.DataAccess.Defaults.Commands
{
    public class AddEditDefault : NonQueryCommand
    {
        protected override void Initialize()
        {
            // The update branch changes only value. A note passed on a later call is stored only
            // when the row is first inserted.
            BaseSqlStatement = @"IF NOT EXISTS (SELECT TOP 1 1 FROM JALDETRO.defaults WHERE partitionId = @partitionID AND relatedobjectid = @relatedObjectID) 
	            BEGIN 
                    INSERT INTO JALDETRO.defaults (id,partitionId,value,relatedobjectid, note) 
	                VALUES(dbo.fn_GenerateKid(), @partitionID, @value, @relatedObjectID, @note) 
	            END
	            ELSE
	            BEGIN
	                Update JALDETRO.defaults 
	                SET value = @value 
                    WHERE partitionId = @partitionID AND relatedobjectid = @relatedObjectID
	            END"; 

            base.Initialize();
        }
        public AddEditDefault(decimal partitionID, string value, int relatedObjectID, string note="")
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@relatedObjectID", relatedObjectID);
            baseCommand.Parameters.AddWithValue("@value", value);
            baseCommand.Parameters.AddWithValue("@note", note);
        }

        public AddEditDefault(decimal partitionID, string value, defaults relatedObjectID, string note="")
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@relatedObjectID", relatedObjectID);
            baseCommand.Parameters.AddWithValue("@value", value);
            baseCommand.Parameters.AddWithValue("@note", note);
        }
        public AddEditDefault(decimal partitionID, string value, defaults relatedObjectID, bool insertOnly, string note="")
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@relatedObjectID", relatedObjectID);
            baseCommand.Parameters.AddWithValue("@value", value);
            baseCommand.Parameters.AddWithValue("@note", note);

            // With insertOnly true, an existing row is left as it is and no update happens. With
            // false, this constructor does not touch the statement.
            if (insertOnly)
            {
                BaseSqlStatement = @"IF NOT EXISTS (SELECT TOP 1 1 FROM JALDETRO.defaults WHERE partitionId = @partitionID AND relatedobjectid = @relatedObjectID) 
	            BEGIN 
                    INSERT INTO JALDETRO.defaults (id,partitionId,value,relatedobjectid, note) 
	                VALUES(dbo.fn_GenerateKid(), @partitionID, @value, @relatedObjectID, @note) 
	            END"; 
            }
        }

       
        
    }

}

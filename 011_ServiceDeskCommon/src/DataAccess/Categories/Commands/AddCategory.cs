/*
 * Inserts one category row, resolving the parent's ref to its numeric id in the same batch so the
 * caller passes only the parent's ref.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Categories.Commands
{
    public class AddCategory : NonQueryCommand
    {        
        public AddCategory(decimal id, string refName, decimal partitionID, 
                        decimal tranID, decimal effID,
                        string codeRef, string rowDesc, decimal orgServDeskDefnFK, string parentCategoryRef)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@refName", refName);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@tranID", tranID);
            baseCommand.Parameters.AddWithValue("@effID", effID);
            baseCommand.Parameters.AddWithValue("@codeRef", codeRef);
            baseCommand.Parameters.AddWithValue("@rowDesc", rowDesc);
            baseCommand.Parameters.AddWithValue("@orgServDeskDefnFK", orgServDeskDefnFK);
            baseCommand.Parameters.AddWithValue("@parentCategoryRef", parentCategoryRef);

            // Every new category starts with status 1 and hasUserData N; these are fixed here, not
            // taken from the caller.
            baseCommand.Parameters.AddWithValue("@status", 1);
            baseCommand.Parameters.AddWithValue("@hasUserData", "N");
            

            // @PCRef takes the parent's id within the partition; when no category there has that
            // ref it stays NULL, so the row is stored with no sdCategoryFK and sits at the top
            // level. More than one matching row would make the SET fail.
            BaseSqlStatement = @"
                DECLARE @PCRef [numeric] (26,0)
                SET @PCRef = (select id from kasadmin.SDCategory where ref = @parentCategoryRef and partitionId = @partitionID);
                INSERT INTO kasadmin.SDCategory (id, ref, partitionid, tranId, effId, status, hasUserData, codeRef, rowDesc, orgServDeskDefnFK, sdCategoryFK) 
                                    VALUES (@id, @refName, @partitionID, @tranID, @effID, @status, @hasUserData, @codeRef, @rowDesc, @orgServDeskDefnFK, @PCRef)";
            
        }
    }
}

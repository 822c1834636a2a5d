/*
 * Overwrites codeRef and rowDesc of the category whose ref matches in one partition; ref itself is
 * untouched, so it still identifies the row afterwards.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Categories.Commands
{
    public class UpdateCategory : NonQueryCommand
    {
        public UpdateCategory(string refName, decimal partitionID, string codeRef, string rowDesc)
        {
            baseCommand.Parameters.AddWithValue("@refName", refName);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@codeRef", codeRef);
            baseCommand.Parameters.AddWithValue("@rowDesc", rowDesc);

            // An unknown ref changes zero rows without raising an error.
            BaseSqlStatement = @"Update kasadmin.SDCategory 
                                    set codeRef = @codeRef, rowDesc = @rowDesc
                                    where ref = @refName and partitionID = @partitionID";
        }
    }
}

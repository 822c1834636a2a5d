/*
 * Reads path rows for every category of one desk from fnGetCategoryFullPathForDeskWithPipes;
 * refName is the desk's ref, as the provider passes deskRef.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Categories.Commands
{
    public class GetCategoryFullPathWithPipes : SelectCommand
    {
        public GetCategoryFullPathWithPipes(string refName, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@refName", refName);
            BaseSqlStatement = @"select * from kasadmin.fnGetCategoryFullPathForDeskWithPipes(@refName, @partitionID)";
        }
    }
}

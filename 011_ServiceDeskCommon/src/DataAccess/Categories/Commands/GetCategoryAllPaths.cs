/*
 * Reads full category paths from a database function, either for one category by id or for every
 * category of a desk by its ref. The MarkedObject overloads pass the object to the base command,
 * add a constant _badgeId_ column of 0, and name ID as the column that ties rows to category
 * marks.
 */
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.DataAccess.Categories.Commands
{
    public class GetCategoryAllPaths : SelectCommand
    {
        public GetCategoryAllPaths(decimal catID, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@catID", catID);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);            
            BaseSqlStatement = @"select * from [kasadmin].[fnGetCategoryFullPath] (@catID, @partitionID)";
        }

        public GetCategoryAllPaths(string deskRef, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@deskRef", deskRef);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            BaseSqlStatement = @"select * from [kasadmin].[fnGetCategoryFullPathForDesk] (@deskRef, @partitionID)";
        }

        public GetCategoryAllPaths(MarkedObject mo, decimal catID, decimal partitionID)
            : base(mo)
        {
            baseCommand.Parameters.AddWithValue("@catID", catID);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            // Same query as the first constructor, but every row also carries a badge id of 0.
            BaseSqlStatement = @"select *, 0 as _badgeId_ from [kasadmin].[fnGetCategoryFullPath] (@catID, @partitionID)";
            // Rows are matched to marks by their ID value, read as category ids.
            MarkedObjectColumnName = "ID";
            MarkedObjectType = MarkedObjectType.Category;
        }

        public GetCategoryAllPaths(MarkedObject mo, string deskRef, decimal partitionID)
            : base(mo)
        {
            baseCommand.Parameters.AddWithValue("@deskRef", deskRef);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            BaseSqlStatement = @"select *, 0 as _badgeId_ from [kasadmin].[fnGetCategoryFullPathForDesk] (@deskRef, @partitionID)";
            MarkedObjectColumnName = "ID";
            MarkedObjectType = MarkedObjectType.Category;
        }

        
    }
}

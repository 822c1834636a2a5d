using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Categories.Commands
{
    /// <summary>
    /// A child of the given parent with an exact codeRef, used for duplicate checks.
    /// </summary>
    public class GetSubCategory : SelectCommand
    {
        public GetSubCategory(string parentCategoryRef, string codeRef, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@parentCategoryRef", parentCategoryRef);
            baseCommand.Parameters.AddWithValue("@codeRef", codeRef);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);            
            BaseSqlStatement = @"select * from kasadmin.SDCategory";
            // The parent lookup is limited to the partition, so a ref that exists in several
            // partitions still yields a single id here.
            BaseWhereSqlStatement = @"sdCategoryFK = (select id from kasadmin.SDCategory where ref = @parentCategoryRef and partitionid = @partitionID) and codeRef = @codeRef and partitionid = @partitionID";
        }
    }
}

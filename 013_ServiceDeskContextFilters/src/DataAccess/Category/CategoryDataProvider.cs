/*
 * Resolves a category code reference to its id within a partition, then fetches that category's
 * children. The two commands run in this order because the second needs the id that the first
 * returns.
 */
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using ServiceDesk.ContextFilters.DataAccess.Category.Commands;



namespace ServiceDesk.ContextFilters.DataAccess.Category
{
    public class CategoryDataProvider
    {
        #region Member Variables
        private const string APPLICATION_NAME = "ServiceDesk.ContextFilters";
        #endregion

        #region Methods

        public static DataObject getChildren(string codeRef, decimal partitionID)
        {
            DataObject dO = DataHelper.ExecuteDataObject(new GetCategoryIDByCodeRef(partitionID, codeRef), "CodeRef", APPLICATION_NAME);
            DataObject children = new DataObject();

            // If no category matches, or its id is missing (read as 0) or not positive, the empty
            // DataObject created above is returned instead of null.
            if (dO.DataRecord != null)
            {
                decimal id = dO.DataRecord[0].FindValue<decimal>("id", 0);
                if (id > 0)
                {
                    children = DataHelper.ExecuteDataObject(new GetCategoryChildren(id, partitionID), "Child", APPLICATION_NAME);
                }
            }

            return children;
        }

        #endregion


    }
}

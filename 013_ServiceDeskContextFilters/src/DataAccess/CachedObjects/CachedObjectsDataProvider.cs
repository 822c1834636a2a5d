/*
 * Exposes one static lookup that runs the assignee-and-pool query for a partition, scope and desk
 * reference. It returns the rows as a field valid value collection, tagged with this application's
 * name.
 */
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using ServiceDesk.ContextFilters.DataAccess.CachedObjects.Commands;


namespace ServiceDesk.ContextFilters.DataAccess.CachedObjects
{
    public class CachedObjectsDataProvider
    {
        #region Member Variables
        private const string APPLICATION_NAME = "ServiceDesk.ContextFilters";
        #endregion
        #region Methods
        public static FieldValidValueCollection getAssigneesWithPools(decimal partitionId, decimal scopeId, string deskRef)
        {
            return DataHelper.ExecuteFieldValidValues(new GetAssigneesWithPools(partitionId, scopeId, deskRef), APPLICATION_NAME);
        }
        #endregion
    }
}

/*
 * Static wrappers for user lookups. GetAssignees returns the partition's assignees as a DataObject
 * named Assignees. GetPartnerUserIdFromName returns one partner id for an admin name.
 */
using Pridavex.Model.Interaction;
using Pridavex.AppFoundation.Data;
using ServiceDesk.Common.DataAccess.Users.Commands;

namespace ServiceDesk.Common.DataAccess.Users
{
    public static class UsersDataProvider
    {
        public static DataObject GetAssignees(decimal partitionID)
        {
            return DataHelper.ExecuteDataObject(new GetAssignees(partitionID), "Assignees", ServiceDesk.Common.CommonStrings.ApplicationName);
        }        

        /// <summary>
        /// Get the userId for the specified userName
        /// </summary>
        public static decimal GetPartnerUserIdFromName(decimal partitionID, string adminName)
        {
            // Stays 0 when no record comes back, so 0 means not found to callers.
            decimal partnerUserID = 0;
            // The query takes TOP 1 with no ORDER BY, so if several assignees share the name,
            // which id is returned is not fixed.
            DataRecord dr = DataHelper.ExecuteDataRecord(new GetPartnerUserIdFromName(partitionID, adminName), ServiceDesk.Common.CommonStrings.ApplicationName);
            if (dr != null)
            {
                // 0 is passed to FindValue as the fallback value for partnerId.
                partnerUserID = dr.FindValue<decimal>("partnerId", 0);
            }
            return partnerUserID;
        }
    }
}

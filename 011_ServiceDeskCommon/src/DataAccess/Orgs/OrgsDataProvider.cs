using Pridavex.AppFoundation.Data;
using ServiceDesk.Common.DataAccess.Orgs.Commands;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.DataAccess.Orgs
{
    /// <summary>
    /// Handles the Org objects.
    /// </summary>
    public static class OrgsDataProvider
    {
       /// <summary>
       /// Updates the root org.
       /// </summary>
       public static void UpdateRootOrg()
       {
          UpdateRootOrg command = new UpdateRootOrg();
          DataHelper.ExecuteNonQuery(command, CommonStrings.ApplicationName);
       }

       public static DataObject SelectSecureData(decimal orgId)
       {
         DataObject result;
         SelectOrgSecureData command = new SelectOrgSecureData(orgId);
         // The returned object is named "SecureData".
         result = DataHelper.ExecuteDataObject(command, "SecureData", CommonStrings.ApplicationName);
         return result;
       }

    /// <summary>
    /// Selects the org staff list by Group Name.
    /// </summary>
    /// <param name="groupName">The groupname of the ticket role</param>
    /// <param name="partitionID">The partition ID.</param>
    /// <returns></returns>
    public static DataRecord GetOrgStaffByGroupName(string groupName, decimal partitionID)
    {
        // Returns only the first matching row, even when the group has several orgs.
        SelectCommand c = new GetOrgStaffByGroupName(groupName, partitionID);
        return DataHelper.ExecuteDataRecord(c, CommonStrings.ApplicationName);
    }
        
    /// <summary>
    /// Selects the orgs filtered by org name.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <param name="orgNameFilter">The org name filter, if not empty.</param>
    /// <param name="partitionID">The partition ID.</param>
    /// <param name="scopeID">The scope ID.</param>
    /// <returns></returns>
    public static DataObject SelectOrgs(DataRequest request, string orgNameFilter, decimal partitionID, decimal scopeID)
    {
      return DataHelper.ExecuteDataObject(new SelectOrgs(request, orgNameFilter, partitionID, scopeID), "Orgs", CommonStrings.ApplicationName);
       
    }

    /// <summary>
    /// Selects the orgs.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <param name="orgFilter">The org filter, if not empty.</param>
    /// <param name="staffFilter">The staff filter, if not empty.</param>
    /// <param name="partitionID">The partition ID.</param>
    /// <param name="scopeID">The scope ID.</param>
    /// <param name="useOrgRootForStaff">if set to <c>true</c>, only get staff, not orgs.</param>
    /// <returns></returns>
    public static DataObject SelectOrgs(DataRequest request, string orgFilter, string staffFilter, decimal partitionID, decimal scopeID, bool useOrgRootForStaff)
    {
       return DataHelper.ExecuteDataObject(new SelectOrgs(request,orgFilter, staffFilter, partitionID, scopeID, useOrgRootForStaff), "Orgs", CommonStrings.ApplicationName);

    }

    

      /// <summary>
      /// Gets the org based upon the keyField (contactId)
      /// </summary>
      /// <param name="keyField">The key field.</param>
      /// <returns></returns>
      public static DataRecord SelectOrgByID(string keyField, decimal partitionID)
      {
         return DataHelper.ExecuteDataRecord(new SelectOrgByID(keyField, partitionID), CommonStrings.ApplicationName);
      }

      /// <summary>
      /// Selects the root org name by org name.
      /// </summary>      
      /// <returns></returns>
      public static string SelectRootOrgRefByOrgRef(string orgName, decimal partitionID)
      {
         string orgRef = string.Empty;
         // The three-argument overload selects the root org, not the contact lookup.
         DataRecord dr = DataHelper.ExecuteDataRecord(new SelectOrgByID(orgName, partitionID, true), CommonStrings.ApplicationName);
         if (dr != null)
         {
            // Returns the root org's name, not its ref, despite the method name; an empty string
            // means no match.
            orgRef = dr.FindValue<string>("orgName", "");
         }
         return orgRef;
      }
    }

}

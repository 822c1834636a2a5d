using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Orgs.Commands
{
    /// <summary>
    /// Returns the contact ID, Org ID, Org Name, Org OrgRef, DomainId and StaffFullName of contacts by keyfield
    /// </summary>
    public class SelectOrgByID : SelectCommand
    {
      /// <summary>
      /// Looks up a contact by keyfield within one partition; the two-argument overload means
      /// contact lookup, the three-argument one means root org.
      /// </summary>
      public SelectOrgByID(string keyField, decimal partitionID)
      {
         baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
         baseCommand.Parameters.AddWithValue("@keyField", keyField);
         BaseSqlStatement = @"SELECT orgstaffid, stafffullname, ref, orgname, orgref, OrganizationID, phonenumber, emailaddress, streetline, city, usstate, zipcode, country, customerregion, OrgID
                                     FROM kasadmin.vbo_Contact_List";

         BaseWhereSqlStatement = "PartitionId=@partitionID AND keyfield = @keyField";
      }


      /// <summary>
      /// Selects the root org of the org with the given name
      /// </summary>
      /// <param name="orgName"></param>
      /// <param name="partitionID"></param>
      /// <param name="getOrgRoot"></param>
      public SelectOrgByID(string orgName, decimal partitionID, bool getOrgRoot)
      {
         baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
         baseCommand.Parameters.AddWithValue("@orgName", orgName);

         // Self-join on orgRootFK returns every column of the root org of the named org; a root
         // org links to itself only if its orgRootFK points at its own id.
         BaseSqlStatement = @"SELECT o2.*
                                    FROM kasadmin.org o1 WITH (NOLOCK)
                                    JOIN kasadmin.org o2 WITH (NOLOCK) on o1.orgRootFK=o2.id";


         // The partition is checked on o1 only; o2 is reached through the root link.
         BaseWhereSqlStatement = "o1.PartitionId=@partitionID AND o1.orgName=@orgName";
      }


    }
}

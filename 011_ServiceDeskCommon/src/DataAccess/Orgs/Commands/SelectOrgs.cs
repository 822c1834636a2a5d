/*
 * Defines two query commands over organizations and contacts. The paged one finds the contacts an
 * admin scope can see in three ways and joins them with UNION. Those ways are: every contact when
 * the scope row has internalCode 1, contacts of orgs mapped to the scope, and staff whose
 * department is mapped to it. It then limits the result to one partition. Its constructors bind
 * parameters and append AND clauses to the where text that Initialize assigns. The second command
 * reads the credential columns of one org by id.
 */
using System;
using System.Data;
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.DataAccess.Orgs.Commands
{
    /// <summary>
    /// Returns a list of Orgs
    /// </summary>
    public class SelectOrgs : PagedSelectCommand
    {
       protected override void Initialize()
       {
          // UNION rather than UNION ALL removes duplicates, so a contact reachable through both an
          // org map and a department map appears once.
          BaseSqlStatement = @"SELECT theSelect.* FROM 
                                (SELECT contacts.keyField, contacts.contactType, contacts.OrgRef, contacts.ORGNAME, contacts.StaffFullName, contacts.phoneNumber, contacts.EmailAddress, contacts.StaffTitle, contacts.staffFunction, contacts.userName, contacts.supervisor, contacts.department, contacts.partitionId, contacts.orgRootFK
                                FROM kasadmin.vbo_Contact_List contacts
                                JOIN dbo.AdminScope adminScope WITH (NOLOCK) ON adminScope.id=@scopeID and adminScope.internalCode=1
                            UNION
                                SELECT contacts.keyField, contacts.contactType, contacts.OrgRef, contacts.ORGNAME, contacts.StaffFullName, contacts.phoneNumber, contacts.EmailAddress, contacts.StaffTitle, contacts.staffFunction, contacts.userName, contacts.supervisor, contacts.department, contacts.partitionId, contacts.orgRootFK
                                FROM kasadmin.vbo_Contact_List contacts
                                JOIN kasadmin.orgIdMap map WITH (NOLOCK) ON contacts.OrgId = map.OrgFK AND  map.adminScopeFK=@scopeID
                            UNION
                                SELECT contacts.keyField, contacts.contactType, contacts.OrgRef, contacts.ORGNAME, contacts.StaffFullName, contacts.phoneNumber, contacts.EmailAddress, contacts.StaffTitle, contacts.staffFunction, contacts.userName, contacts.supervisor, contacts.department, contacts.partitionId, contacts.orgRootFK
                                FROM kasadmin.vbo_Contact_List contacts
                                JOIN kasadmin.orgStaff staff WITH (NOLOCK) ON contacts.OrgStaffID = staff.id
	                            JOIN kasadmin.deptIdMap map WITH (NOLOCK) on map.adminScopeFK=@scopeId AND staff.orgDepartmentFK = map.orgDepartmentFK) AS theSelect";

          // This assigns rather than appends, so it must run before a constructor adds its AND
          // clauses, or those clauses would be lost.
          BaseWhereSqlStatement = "theSelect.PartitionId=@partitionID";
          base.Initialize();
       }

      /// <summary>
      /// Initializes a new instance of the <see cref="SelectOrgs"/> class.
      /// </summary>
      /// <param name="request">The request.</param>
      /// <param name="orgNameFilter">The org name filter, if not empty.</param>
      /// <param name="partitionID">The partition ID.</param>
      /// <param name="scopeID">The scope ID.</param>
        public SelectOrgs(DataRequest request, string orgNameFilter, decimal partitionID, decimal scopeID)
            : base(request)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            // @scopeID is read by all three union branches.
            baseCommand.Parameters.AddWithValue("@scopeID", scopeID);

            // A null or empty filter leaves the result limited only by partition and scope.
            if (!String.IsNullOrEmpty(orgNameFilter))
            {
                baseCommand.Parameters.AddWithValue("@orgNameFilter", orgNameFilter);
                // This is a substring match: filter "Acme" matches "West Acme Ltd". A % or _
                // inside the filter also acts as a wildcard.
                BaseWhereSqlStatement += " AND theSelect.orgName like '%' + @orgNameFilter + '%'";
            }

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectOrgs"/> class.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="orgFilter">The org filter, if not empty.</param>
        /// <param name="staffFilter">The staff filter, if not empty.</param>
        /// <param name="partitionID">The partition ID.</param>
        /// <param name="scopeID">The scope ID.</param>
      public SelectOrgs(DataRequest request, string orgFilter, string staffFilter, decimal partitionID, decimal scopeID, bool useOrgRootForStaff)
         : base(request)
      {
         baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
         baseCommand.Parameters.AddWithValue("@scopeID", scopeID);
         baseCommand.Parameters.AddWithValue("@orgFilter", orgFilter);
         // Both filters are bound even when empty, and the clauses below reference them only when
         // their filter is set.
         baseCommand.Parameters.AddWithValue("@staffFilter", staffFilter);

         // Without root mode at most one filter applies. A staff filter wins and the org filter is
         // ignored; an org filter alone needs an exact name match.
         if (!useOrgRootForStaff)
         {
            if (!String.IsNullOrEmpty(staffFilter))
               BaseWhereSqlStatement += " AND theSelect.StaffFullName LIKE '%' + @staffFilter + '%'";
            else if (!String.IsNullOrEmpty(orgFilter))
               BaseWhereSqlStatement += " AND theSelect.ORGNAME = @orgFilter and partitionID = @partitionID";
         }
         else
         {
            // Root mode keeps rows whose orgRootFK is the id of an org with exactly that name in
            // the partition. TOP 1 keeps the subquery to a single value.
            if (!String.IsNullOrEmpty(orgFilter))
               BaseWhereSqlStatement += " AND theSelect.orgRootFK = (SELECT TOP 1 id FROM kasadmin.org o WITH (NOLOCK) WHERE orgName = @orgFilter and partitionID = @partitionID)";
            // In root mode both filters combine. With orgFilter "Acme" and no staff filter, only
            // staff rows under Acme's root are returned, and rows with no staff name are dropped.
            if (!String.IsNullOrEmpty(staffFilter))
               BaseWhereSqlStatement += " AND theSelect.StaffFullName LIKE '%' + @staffFilter + '%'";
            else //return staff only, not orgs
               BaseWhereSqlStatement += " AND theSelect.StaffFullName IS NOT NULL";
         }
      }
   }

   /// <summary>
   /// Reads id, ref and orgCred for one org id, with no partition condition.
   /// </summary>
   internal class SelectOrgSecureData : SelectCommand
   {
     protected override void Initialize()
     {
         // The text is set here, and the constructor only binds @orgId.
         this.CommandType = CommandType.Text;
         this.BaseSqlStatement = "Select id, ref, orgCred from kasadmin.org";
         this.BaseWhereSqlStatement = "id = @orgId";
     }

      public SelectOrgSecureData(decimal orgId)
      {
        baseCommand.Parameters.AddWithValue("@orgId", orgId);
      }
   }
}

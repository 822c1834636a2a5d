/*
 * Builds a select over a database function that returns assignees together with pools. It binds
 * the partition, scope and desk reference, sending zero or empty inputs as SQL NULL.
 */
using System;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.ContextFilters.DataAccess.CachedObjects.Commands
{
    public class GetAssigneesWithPools : SelectCommand
    {
        public GetAssigneesWithPools(decimal partitionID, decimal scopeID, string deskRef)
        {
            // A zero ID counts as absent and is passed as NULL rather than 0. The same rule
            // applies to scope, and to a null or empty desk reference.
            if (partitionID == 0)
            {
                baseCommand.Parameters.AddWithValue("@partitionID", DBNull.Value);
            }
            else
            {
                baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            }
            if (scopeID == 0)
            {
                baseCommand.Parameters.AddWithValue("@scopeID", DBNull.Value);
            }
            else
            {
                baseCommand.Parameters.AddWithValue("@scopeID", scopeID);
            }
            if ( String.IsNullOrEmpty(deskRef))
            {
                baseCommand.Parameters.AddWithValue("@deskRef", DBNull.Value);
            }
            else
            {
                baseCommand.Parameters.AddWithValue("@deskRef", deskRef);
            }
            BaseSqlStatement = "SELECT * FROM kasadmin.fnGetAssigneesWithPools(@partitionID, @scopeID, @deskRef, NULL, '{0} (Pool)')";
            // Both the shown text and the stored value come from adminText.
            DisplayColumnName = "adminText";
            ValueColumnName = "adminText";
        }
    }
}

/*
 * Selects the assignees of a desk from a table function, scoped by partition and scope id, as a
 * list whose label and value are both adminText.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Desks.Commands
{
    public class GetAssigneesByDesk : SelectCommand
    {
        public GetAssigneesByDesk(decimal partitionID, decimal scopeID, string deskRef)
        {
            this.baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            this.baseCommand.Parameters.AddWithValue("@deskRef", deskRef);
            this.baseCommand.Parameters.AddWithValue("@scopeID", scopeID);
            // The '{0} (Pool)' text reaches SQL as a literal argument; nothing in C# formats it.
            this.BaseSqlStatement = "SELECT * FROM kasadmin.fnGetAssigneesWithPools(@partitionID, @scopeID, @deskRef, NULL, '{0} (Pool)')";
            this.DisplayColumnName = "adminText";
            this.ValueColumnName = "adminText";
        }
    }
}

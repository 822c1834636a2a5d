/*
 * Looks up the ID of the kasadmin.OrgServDeskDefn row whose REF equals the given name within the
 * given partition. The partition id comes in as a string and is bound unchanged.
 */
using Pridavex.AppFoundation.Data;
namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetServiceDeskByName : SelectCommand
    {
        public GetServiceDeskByName(string PartitionId, string name)
        {
            baseCommand.Parameters.AddWithValue("@PartitionID", PartitionId);
            baseCommand.Parameters.AddWithValue("@name", name);

            BaseSqlStatement = "select ID from [kasadmin].[OrgServDeskDefn] WITH(NOLOCK) ";
            BaseWhereSqlStatement = "REF = @name  AND PARTITIONID = @partitionID";
        }
    }
}

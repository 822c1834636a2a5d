/*
 * Returns the ID of the orgServDeskDefn row with a given REF in a partition; the partition arrives
 * as a string and is bound as a string parameter.
 */
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetServiceDeskByName : SelectCommand
    {
        public GetServiceDeskByName(string PartitionId, string name)
        {
           baseCommand.Parameters.AddWithValue("@PartitionId", PartitionId);
           baseCommand.Parameters.AddWithValue("@name", name);
            
            BaseSqlStatement = @"SELECT ID FROM orgServDeskDefn  WITH(NOLOCK) WHERE REF=@name AND PartitionID=@PartitionID";
        }
    }
}

/*
 * Reads the defaults row for one partition and related object, the same key AddEditDefault upserts
 * on. It uses WITH(NOLOCK) like GetAllDefaults and binds the enum value directly as the parameter.
 */
using Pridavex.AppFoundation.Data;
using ServiceDesk.Common.enums;

namespace ServiceDesk.Common.DataAccess.Defaults.Commands
{
    public class GetDefault : SelectCommand
    {
        public GetDefault(decimal partitionID, defaults relatedObjectID)
        {
            baseCommand.Parameters.AddWithValue("@relatedObjectID", relatedObjectID);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            BaseSqlStatement = "select * from JALDETRO.defaults WITH(NOLOCK)";
            BaseWhereSqlStatement = "partitionID = @partitionID and relatedObjectID = @relatedObjectID";
        }                      
    }
}

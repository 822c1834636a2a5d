/*
 * Selects a fixed list of custom field columns in one partition, either for every desk or narrowed
 * to one desk.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.CustomFields.Commands
{
    public class GetCustomFieldsByOrgServDesk : SelectCommand 
    {
        public GetCustomFieldsByOrgServDesk(decimal partitionID, string deskId)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            BaseWhereSqlStatement = "partitionID = @partitionID";
            // A null or empty deskId returns the fields of every desk, sorted by fieldOrder alone.
            // Otherwise the @DeskId parameter is added, and with it the desk filter and the
            // deskID-first sort order.
            if (!string.IsNullOrEmpty(deskId))
            {
                baseCommand.Parameters.AddWithValue("@DeskId", deskId);
                BaseWhereSqlStatement = BaseWhereSqlStatement + " and deskID = @DeskId";
                DefaultOrderBySqlStatement = "deskID, fieldOrder asc";
            }
            else
            {
                DefaultOrderBySqlStatement = "fieldOrder asc";
            }

            BaseSqlStatement = @"select id, ref, partitionId, fieldNameRef, fieldFormat, caption, defaultValue, fieldOrder, deskID, cfvStringPos, cfvBlobPos, cfvBoolPos, cfvIntPos, cfvNumericPos, cfvDatePos, cfvRef, title
                                FROM JALDETRO.CustomFields";
        }
    }
}

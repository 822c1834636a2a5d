/*
 * Selects the ref and fieldOrder of each custom field on one desk in one partition, ascending by
 * fieldOrder. CustomFieldsDataProvider.GetCustomFieldsOrdered turns the rows into ref/order pairs.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.CustomFields.Commands
{
    public class GetCustomFieldsOrdered : SelectCommand
    {
        public GetCustomFieldsOrdered(decimal partitionId, decimal deskId)
        {
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
            baseCommand.Parameters.AddWithValue("@deskId", deskId);
            
            BaseSqlStatement = "SELECT ref, fieldOrder FROM JALDETRO.CustomFields";
            BaseWhereSqlStatement = "partitionid = @partitionId AND deskID = @deskId";

            DefaultOrderBySqlStatement = "fieldOrder ASC";
        }
    }
}

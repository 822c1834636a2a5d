/*
 * Selects the fieldNameRef and fieldOrder of every custom field on one desk in one partition,
 * ascending by fieldOrder. CustomFieldsDataProvider.GetCustomFieldsNameRefOrdered reads these rows
 * into name/order pairs.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.CustomFields.Commands
{
    public class GetCustomFieldsNameRefOrdered : SelectCommand
    {
        public GetCustomFieldsNameRefOrdered(decimal partitionId, decimal deskId)
        {
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
            baseCommand.Parameters.AddWithValue("@deskId", deskId);
            
            BaseSqlStatement = "SELECT fieldNameRef, fieldOrder FROM JALDETRO.CustomFields";
            BaseWhereSqlStatement = "partitionid = @partitionId AND deskID = @deskId";

            DefaultOrderBySqlStatement = "fieldOrder ASC";
        }
    }
}

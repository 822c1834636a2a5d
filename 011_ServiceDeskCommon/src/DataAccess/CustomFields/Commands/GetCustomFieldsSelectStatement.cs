/*
 * Reads the customFieldList column of one desk definition, aliased SelectStatement so that
 * CustomFieldsDataProvider.GetCustomFieldsSelect can find it by that name. top 1 caps the result
 * at one row.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.CustomFields.Commands
{
    public class GetCustomFieldsSelectStatement : SelectCommand 
    {
        public GetCustomFieldsSelectStatement(decimal deskId)
        {
            baseCommand.Parameters.AddWithValue("@deskId", deskId);

            BaseSqlStatement = "SELECT top 1 customFieldList as SelectStatement FROM kasadmin.orgservdeskdefn";
            BaseWhereSqlStatement = "id = @deskId";
        }
    }
}

/*
 * Selects the id, customFields text and desk key of each kasadmin.SDIncident row on one desk. An
 * incident is included only if no row in JALDETRO.CustomFieldsValues or
 * JALDETRO.CustomFieldsValuesBlob has its id as EntityId.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.CustomFields.Commands
{
    public class GetAllCustomFieldsForMigration : SelectCommand 
    {
        public GetAllCustomFieldsForMigration(string DeskId)
        {
            baseCommand.Parameters.AddWithValue("@DeskId", DeskId);

            BaseSqlStatement = @"select id, customFields, orgServDeskDefnFK from kasadmin.SDIncident";
            BaseWhereSqlStatement = @"orgServDeskDefnFK = @DeskId and
                not exists ( select * from JALDETRO.CustomFieldsValues where EntityId = kasadmin.SDIncident.id) AND
                not exists ( select * from JALDETRO.CustomFieldsValuesBlob where EntityId = kasadmin.SDIncident.id)";
         }
        
        
    }
}

/*
 * Reads a service desk's custom field setup in two forms: the cfvRef-to-fieldNameRef mapping rows,
 * and the desk's stored customFieldList text as a single value. Both classes bind the desk id in
 * the constructor and set their SQL in Initialize before calling the base.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{
    public class GetCustomFieldsForMapping : SelectCommand
    {
        public GetCustomFieldsForMapping(decimal deskId)
        {
            baseCommand.Parameters.AddWithValue("@deskId", deskId);  
        }

        protected override void Initialize()
        {
            BaseSqlStatement = @"SELECT cfvRef, fieldNameRef from JALDETRO.CustomFields";
            BaseWhereSqlStatement = @"deskID=@deskId";

            base.Initialize();
        }
        
    }

    public class GetCustomFieldsSelect : NonQueryCommand
    {
        public GetCustomFieldsSelect(decimal deskId)
        {
            baseCommand.Parameters.AddWithValue("@deskId", deskId);
        }

        protected override void Initialize()
        {
            // If no desk has that id, the variable stays NULL, so one NULL row comes back.
            BaseSqlStatement = @"DECLARE @selectStatement NVARCHAR(max)
		            SELECT @selectStatement = customFieldList FROM kasadmin.orgservdeskdefn WITH (NOLOCK)
                    WHERE id = @deskId
			        
                    SELECT @selectStatement";

            base.Initialize();
        }
    }
}

/*
 * Adds a GetDate() default named DF_CDate to kasadmin.sdincidentactivity.creationdatetime, but
 * only when no default constraint with that name already exists on that user table, so repeated
 * runs change nothing.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{
    public class UpdateNoteCreationDateDefaultValue : NonQueryCommand
    {
        public UpdateNoteCreationDateDefaultValue()
        {
            BaseSqlStatement = @"IF NOT EXISTS (SELECT * FROM sys.default_constraints where parent_object_id = (
	                            select id from sysobjects where id = object_id('kasadmin.SDIncidentActivity') and OBJECTPROPERTY(id, 'IsUserTable') = 1) AND name = N'DF_CDate')
		                            alter table kasadmin.sdincidentactivity add constraint DF_CDate DEFAULT(GetDate()) for [creationdatetime]";
        }
    }
}

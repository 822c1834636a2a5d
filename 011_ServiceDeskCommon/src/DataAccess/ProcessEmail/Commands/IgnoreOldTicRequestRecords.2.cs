/*
 * Runs a T-SQL cursor batch over up to twenty sdEmailIncident rows with sdIncidentFK -1,
 * ticRequestTicFK above 0 and ticRequestFK not below 0, setting ticrequestProcFK to -1 on each.
 */
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class IgnoreOldTicRequestRecords : NonQueryCommand
    {
        /// <summary>
        /// The cursor takes rows oldest dtStamp first and cuts each ref from character 5 for up to
        /// 15 characters, so 'ABCDService' yields 'Service'.
        /// </summary>
        public IgnoreOldTicRequestRecords()
        {
                // Both branches run the same update, each on the row the cursor is on.
                BaseSqlStatement = @"declare @tempVal int,@tempVal1 int , @ref varchar(50), @id numeric(26,0)
    declare cur cursor local for
 select top(20)  id, substring(ref,5, 15),partitionID FROM  kasadmin.sdEmailIncident where sdIncidentFK=-1 and ticRequestTicFK>0 and ticRequestFK>-1 order by dtStamp

open cur
fetch cur into @id, @ref, @tempVal
while @@fetch_status=0
begin

if exists(select * from kasadmin.orgServDeskDefn where ref=@ref and partitionId=@tempVal)
begin
update  kasadmin.sdEmailIncident set ticrequestProcFK=-1 where id=@id
end
else
begin
update  kasadmin.sdEmailIncident set ticrequestProcFK=-1 where id=@id
end

fetch cur into @id, @ref, @tempVal
end
close cur
deallocate cur";

        }
    }
}

/*
 * Sets the sdTimeZone column of one kasadmin.SDHoursDtl row, chosen by id, to the given time zone
 * name. Like GetSDHoursDtl, it overrides Initialize with an empty body and uses CommandType.Text.
 */
using Pridavex.AppFoundation.Data;
using System.Data;

namespace ServiceDesk.Common.DataAccess.SDHours.Commands
{
    internal class UpdateSDHoursDtl : NonQueryCommand
    {
        protected override void Initialize()
        {

        }

        public UpdateSDHoursDtl(decimal sdHoursDtlId, string TZStandardName)
        {
            baseCommand.Parameters.AddWithValue("@sdHoursDtlId", sdHoursDtlId);
            baseCommand.Parameters.AddWithValue("@TZStandardName", TZStandardName);
            CommandType = CommandType.Text;

            BaseSqlStatement = @"UPDATE kasadmin.SDHoursDtl 
                SET     [sdTimeZone] = @TZStandardName";

            BaseWhereSqlStatement = "id = @sdHoursDtlId";
        }
    }
}

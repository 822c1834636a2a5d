/*
 * Builds a select for one time zone name of a policy, with the same joins and filters as
 * GetCoverageOffsetPerPolicy plus a rule that sdTimeZone is not null.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Coverage.Commands
{
    public class GetTimeZoneOffsetNamePerPolicy : SelectCommand
    {
        public GetTimeZoneOffsetNamePerPolicy(decimal policyFK)
        {
            baseCommand.Parameters.AddWithValue("@policyFK", policyFK);

            BaseSqlStatement = @"    SELECT TOP 1 sdTimezone
                    FROM [kasadmin].SDHoursDtl INNER JOIN [kasadmin].[SDPolicy] ON SDHoursDtl.SDHoursFK=SDPolicy.SDHoursFK LEFT JOIN [dbo].Holiday on Holiday.ID=SDHoursDtl.SDHoursHolidayFK";
            BaseWhereSqlStatement = @"SDHoursDtl.SDDaysCovered <> '4' AND ABS(SDHoursDtl.sdTimeZoneOffset)>0 AND SDPolicy.ID=@policyFK and sdTimeZone is not null";
        }
        
    }
}

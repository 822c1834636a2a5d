/*
 * Builds a select for one time zone offset of a policy: it joins the policy to its hours detail
 * rows, keeps rows with a nonzero offset and reads sdTimeZoneOffset, with 0 in place of null.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Coverage.Commands
{
    public class GetCoverageOffsetPerPolicy : SelectCommand
    {
        public GetCoverageOffsetPerPolicy(decimal policyFK)
        {
            baseCommand.Parameters.AddWithValue("@policyFK", policyFK);

            BaseSqlStatement = @"    SELECT TOP 1 ISNULL(sdTimeZoneOffset, 0) as sdTimeZoneOffset
                    FROM [kasadmin].SDHoursDtl INNER JOIN [kasadmin].[SDPolicy] ON SDHoursDtl.SDHoursFK=SDPolicy.SDHoursFK LEFT JOIN [dbo].Holiday on Holiday.ID=SDHoursDtl.SDHoursHolidayFK";
            BaseWhereSqlStatement = @"SDHoursDtl.SDDaysCovered <> '4' AND ABS(SDHoursDtl.sdTimeZoneOffset)>0 AND SDPolicy.ID=@policyFK";
        }
        
    }
}

/*
 * Returns the time zone name stored for a policy's hours; when the query finds no row or the
 * column is null, the standard name of TimeZoneInfo.Local is used instead.
 */
using System;
using ServiceDesk.Common.DataAccess.Coverage.Commands;
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;

namespace ServiceDesk.Common.DataAccess.Coverage 
{
    public class CoverageDataProvider
    {
        public static string GetTimeZoneOffsetNamePerPolicy(decimal policyFK) {
            string timezoneOffsetName = TimeZoneInfo.Local.StandardName;
            DataRecord dataRec = DataHelper.ExecuteDataRecord(new GetTimeZoneOffsetNamePerPolicy(policyFK), CommonStrings.ApplicationName);

            if (dataRec != null)
            {
                timezoneOffsetName = dataRec.FindValue<string>("sdTimezone", TimeZoneInfo.Local.StandardName);

            }
            return timezoneOffsetName;
        }
    }
}

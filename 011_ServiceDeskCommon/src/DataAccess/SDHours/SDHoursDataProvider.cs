/*
 * Provides static entry points for the SDHours commands and runs them under
 * CommonStrings.ApplicationName.
 */
using Pridavex.Model.Interaction;
using Pridavex.AppFoundation.Data;
using ServiceDesk.Common.DataAccess.SDHours.Commands;
using System;

namespace ServiceDesk.Common.DataAccess.SDHours
{
    public static class SDHoursDataProvider
    {
        public static DataObject GetSDHoursDtl(decimal partitionId)
        {
            return DataHelper.ExecuteDataObject(new GetSDHoursDtl(partitionId), "sdHoursDtl", CommonStrings.ApplicationName);
        }

        public static void UpdateSDHoursDtl(decimal partitionId, decimal sdHoursDtlId, string TZStandardName)
        {
            // partitionId is used only for logging here. The update itself selects the row by
            // sdHoursDtlId alone.
            CommonFunctions.LogDebug(partitionId, "UpdateSDHoursDtl({0}, {1})", sdHoursDtlId, TZStandardName);
            
            try
            {
                DataHelper.ExecuteNonQuery( new UpdateSDHoursDtl( sdHoursDtlId, TZStandardName), CommonStrings.ApplicationName);
            }
            catch(Exception ex)
            {
                // Any failure is logged and not rethrown. The caller gets no exception and cannot
                // tell that the time zone was not saved.
                CommonFunctions.LogException(partitionId, ex, "UpdateSDHoursDtl({0}, {1})", sdHoursDtlId, TZStandardName);
            }
        }
    }
}

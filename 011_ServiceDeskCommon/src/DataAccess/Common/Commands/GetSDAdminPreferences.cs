/*
 * Fetches one row of service desk display preferences from kasadmin.fn_SDPreferences for a
 * partition, admin and admin group. The incident calculation columns are renamed to threshold and
 * method names.
 */
using System;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{
    public class GetSDAdminPreferences : SelectCommand
    {
        public GetSDAdminPreferences(decimal partitionId, int adminID, string adminGroup)
        {
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
            baseCommand.Parameters.AddWithValue("@adminID", adminID);
            // Null and empty groups are both sent as SQL NULL, so the function sees a single value
            // meaning "no group".
            if(string.IsNullOrEmpty(adminGroup))
            {
                baseCommand.Parameters.AddWithValue("@adminGroup", DBNull.Value);
            }
            else
            {
                baseCommand.Parameters.AddWithValue("@adminGroup", adminGroup);
            }
        }

        protected override void Initialize()
        {
            BaseSqlStatement = @"SELECT TOP 1 PartitionId, Color1, Color2, Color3, IncCalcParam1 AS HighThresholdDays, IncCalcParam2 AS MedThresholdDays, IncCalcMethod AS CalcMethod
		            FROM kasadmin.fn_SDPreferences(@partitionId, @adminID, @adminGroup)";

            base.Initialize();
        }
    }
}

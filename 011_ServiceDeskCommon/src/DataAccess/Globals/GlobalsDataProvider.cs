/*
 * Reads single per-partition settings and lookups for the service desk. Each static method builds
 * one command from the Globals.Commands namespace and runs it with DataHelper.ExecuteDataRecord
 * under CommonStrings.ApplicationName. It then reads one named column from the returned record.
 * When no record comes back, each method falls back to a fixed default (0 for ids, an empty
 * string, "N", or the caller's DefaultValue), except GetServiceBillingActive, which hands back the
 * record as returned. No state is kept, so the methods can be called in any order.
 */
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.Globals.Commands;

namespace ServiceDesk.Common.DataAccess.Globals
{
    public class GlobalsDataProvider
    {
        public static decimal GetWorkOrderId(string workOrderNumber, decimal partitionId)
        {
            // Zero is the result when no work order matches the number in the partition, so
            // callers test for 0 rather than null.
            decimal ret = 0;

            DataRecord record = DataHelper.ExecuteDataRecord(new GetWorkOrderId(workOrderNumber, partitionId),
                                             CommonStrings.ApplicationName);

            if (record != null)
            {
                ret = record.FindValue<decimal>("ID", 0);
            }

            return ret;
        }

        public static decimal GetCustomerId(string orgRef, decimal partitionId)
        {
            decimal ret = 0;

            DataRecord record = DataHelper.ExecuteDataRecord(new GetCustomerId(orgRef, partitionId),
                                             CommonStrings.ApplicationName);

            if (record != null)
            {
                ret = record.FindValue<decimal>("customerID", 0);
            }

            return ret;
        }

        public static string SelectAttachmentUrl(decimal partitionId)
        {
            string attachmentURL = string.Empty;

            DataRecord record = DataHelper.ExecuteDataRecord(new GetAttachmentUrl(partitionId),
                                             CommonStrings.ApplicationName);

            if (record != null)
            {
                attachmentURL = record.FindValue<string>("paramValue", "");
            }

            return attachmentURL;
        }

        /// <summary>
        /// No default is applied here, so the result can be null when no record comes back, and
        /// callers must check it.
        /// </summary>
        public static DataRecord GetServiceBillingActive(decimal partitionId)
        {
            return DataHelper.ExecuteDataRecord(new GetServiceBillingActive(partitionId), CommonStrings.ApplicationName);
        }
        
        public static string GetServiceDeskActive(decimal partitionId)
        {
            // Starts at "N" so that a partition without a matching row reads as not activated.
            string activatedFlag = "N";

            DataRecord record = DataHelper.ExecuteDataRecord(new GetServiceDeskActive(partitionId), CommonStrings.ApplicationName);

            if (record != null)
            {
                activatedFlag = record.FindValue<string>("activatedFlag", "N");
            }

            return activatedFlag;
        }

        public static string SelectGlobalValue(decimal partitionId, string Value, string DefaultValue)
        {
            // DefaultValue is the result when no record is found and is also handed to FindValue
            // for the paramValue column; Value names the setting passed to GetGlobalValue.
            string paramValue = DefaultValue;

            DataRecord record = DataHelper.ExecuteDataRecord(new GetGlobalValue(partitionId, Value), CommonStrings.ApplicationName);
            if (record != null)
            {
                paramValue = record.FindValue<string>("paramValue", DefaultValue);
            }

            return paramValue;
        }
    }
}

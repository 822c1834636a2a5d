/*
 * Transaction that sets up a partition after a license install. Initialize parses the partition ID
 * from the request data, and Process runs setup steps chosen by that ID, catching any failure and
 * still returning true.
 */
using System;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Common;
using ServiceDesk.Common.enums;
using Hermes;

namespace ServiceDesk.Common.Licensing
{
    public class InstallLicense : TransactionGenericBase
    {
        private decimal _partitionId;

        public override bool Initialize()
        {
            _partitionId = decimal.Parse(hermes.MTTransaction.Request.Data);
            return base.Initialize();
        }

        public override bool Process()
        {
            try
            {
                // Partition 1, the single-tenant case, gets the archiver schedule, using the
                // admin, language, transaction and effective IDs from the header.
                if (_partitionId == 1)
                { //single tenany
                    //add the archiver
                    CommonDataProvider.AddArchiverSchedule(_partitionId, hermes.HermesHeader.AdminID, hermes.HermesHeader.langId, hermes.HermesHeader.TranID, hermes.HermesHeader.EffectiveID);
                }
                if (_partitionId > 1)
                { //multi-tennany
                    try
                    {
                        // Builds the partition ID and plan name joined by a pipe, e.g. "5|Service
                        // Desk Customer_SD_Basic". A send failure is logged and does not stop the
                        // RTE default step below.
                        string agentMessage = string.Format("{0}|{1}", _partitionId, "Service Desk Customer_SD_Basic");
                        this.SendMessage(agentMessage, "ServiceDesk", "MaintServDesk", "CreateDeskEndpoint");
                    }
                    catch(Exception ex)
                    {
                        CommonFunctions.LogException(_partitionId, ex, "Licensing.Install");
                    }
                }
                // Runs for every positive partition, both single and multi tenant.
                if (_partitionId > 0)
                {
                    // Add Default for RTE Length Allowed
                    DataAccess.Defaults.DefaultsDataProvider.AddEditDefault(_partitionId, CommonStrings.RTEMaxLengthAllowed, (ServiceDesk.Common.enums.defaults.RTELengthAllowed), true, "Add RTE Length for validation purposes");
                }
            }
            catch (Exception ex)
            {
                // Errors are recorded on the transaction instead of being rethrown, so Process
                // reports true either way.
                this.AddSystemError(ex.Message, this.GetType().Name);
            }
            return true;
        }
    }
}

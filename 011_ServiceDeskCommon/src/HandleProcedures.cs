using System;
using Hermes;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.Defaults;
using ServiceDesk.Common.DataAccess.Desks;
using ServiceDesk.Common.enums;

namespace ServiceDesk.Common
{
    /// <summary>
    /// Upgrade job of the service desk procedures, sent by the upgrade sequence for partition 1 only
    /// (any other partition does nothing): every partition with desks whose procedures are not yet
    /// brought to the block form (the HandleProcedureUpdates default is missing or 1) gets a
    /// HandleProcedureConversion, which sets that default to 0 when done.
    /// </summary>
    public class HandleProcedures : TransactionGenericBase
    {
        private decimal PartitionId;

        public override bool Initialize()
        {
            // The request data must be a partition id.
            PartitionId = decimal.Parse(hermes.MTTransaction.Request.Data);
            return base.Initialize();
        }

        public override bool Process()
        {
            if (PartitionId != 1)
                return true;
            try
            {
                DataObject partitions = DesksDataProvider.GetPartitionsWithDesks();
                if (partitions == null)
                    return true;
                foreach (DataRecord partition in partitions.DataRecord)
                {
                    decimal partitionId = partition.FindValue<decimal>("partitionId", -1);
                    if (partitionId == -1)
                        continue;
                    DataRecord updates = DefaultsDataProvider.GetDefault(partitionId, defaults.HandleProcedureUpdates);
                    if (updates != null && updates.FindValue<int>("value", 1) != 1)
                        continue;
                    // Waits for each conversion, so the partitions are converted one after the other.
                    SendMessage(partitionId.ToString(), "ServiceDesk", "ServiceDesk.Common", "HandleProcedureConversion");
                }
            }
            catch (Exception ex)
            {
                CommonFunctions.LogException(PartitionId, ex, "Error handling the procedures");
            }
            return true;
        }
    }
}

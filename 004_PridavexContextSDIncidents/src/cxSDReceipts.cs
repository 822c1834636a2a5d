namespace Pridavex.Context.SDIncidents
{
    using System.Data;
    using Pridavex.Context;

    /// <summary>
    /// The email receipts (SDReceipt) as one save unit: the context of the receipt transaction
    /// (ServiceDesk\tAddReceipt.xml) the email readers write before a receipt becomes a ticket.
    /// </summary>
    public class cxSDReceipts : KContextDetailSet
    {
        public cxSDReceipts(decimal dEffectiveId, decimal dPartitionId, decimal dTransactionId)
            : base(new dsSDIncidents(), dEffectiveId, dPartitionId, dTransactionId)
        {
        }

        protected override DataTable[] GetDataTables(DataSet ds)
        {
            return new DataTable[] { ((dsSDIncidents)ds).SDReceipt };
        }
    }
}

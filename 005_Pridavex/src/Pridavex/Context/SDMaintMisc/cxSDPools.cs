// The context of a desk's pools (dsSDPool, whose generated DataSet is not in the repo; its table adapters are, in
// dsSDPoolTableAdapters): the desk, its pools and their members (partner users), as the pool dialogs of desk
// maintenance (009: rAddSDPool, rChgSDPool, rDelSDPool) write them.
namespace Pridavex.Context.SDMaintMisc
{
    using System.Data;
    using Pridavex.Context;

    public class cxSDPools : KContextDetailSet, IContextDetailSet
    {
        public cxSDPools() : base(new dsSDPool()) { }

        public cxSDPools(DataSet dsContext) : base(dsContext) { }

        public cxSDPools(DataSet dsContext, decimal dEffectiveId, decimal dPartitionId, decimal dTransactionId)
            : base(dsContext, dEffectiveId, dPartitionId, dTransactionId) { }

        public cxSDPools(decimal dEffectiveId, decimal dPartitionId, decimal dTransactionId)
            : base(new dsSDPool(), dEffectiveId, dPartitionId, dTransactionId) { }
    }

    public partial class dsSDPool : DataSet
    {
        public dsSDPool()
        {
            DataSetName = "dsSDPool";
            Tables.Add(new SDMaintMiscTable("SDPool", SDMaintMiscTable.Base + "poolRef rowDesc orgServDeskDefnFK:d"));
            Tables.Add(new SDMaintMiscTable("SDPoolUser", SDMaintMiscTable.Base + "sdPoolFK:d partnerUserFK:d"));
            Tables.Add(new SDMaintMiscTable("partnerUser", SDMaintMiscTable.Base + "adminId:i"));
            Relations.Add(new DataRelation("PoolUsers", Tables["SDPool"].Columns["id"], Tables["SDPoolUser"].Columns["sdPoolFK"], false));
            Relations.Add(new DataRelation("PartnerUserPools", Tables["partnerUser"].Columns["id"], Tables["SDPoolUser"].Columns["partnerUserFK"], false));
        }
    }
}

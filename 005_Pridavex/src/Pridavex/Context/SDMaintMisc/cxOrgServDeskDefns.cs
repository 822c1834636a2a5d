/*
 * Pairs the typed dataset dsOrgServDeskDefns with the KContextDetailSet base. The constructors
 * either build a fresh empty instance or take a caller's DataSet, optionally with effective,
 * partition and transaction ids, and ContextContents hands the base contents back as the typed
 * class.
 */
using System.Data;
using Pridavex.Context;

namespace Pridavex.Context.SDMaintMisc
{
    public class cxOrgServDeskDefns :
        KContextDetailSet,
        IContextDetailSet
    {

        public cxOrgServDeskDefns()
            : base(new SDMaintMisc.dsOrgServDeskDefns())
        {
            // default constructor
        }


        public cxOrgServDeskDefns(DataSet dsContext)
            : base(dsContext)
        {
            // constructor
        }


        /// <summary>
        /// The three ids go to the base unchanged.
        /// </summary>
        public cxOrgServDeskDefns(DataSet dsContext, decimal dEffectiveId, decimal dPartitionId, decimal dTransactionId)
            : base(dsContext, dEffectiveId, dPartitionId, dTransactionId)
        {
            // constructor
        }

        public cxOrgServDeskDefns(decimal dEffectiveId, decimal dPartitionId, decimal dTransactionId)
            : base(new SDMaintMisc.dsOrgServDeskDefns(), dEffectiveId, dPartitionId, dTransactionId)
        {
            // constructor
        }

        public SDMaintMisc.dsOrgServDeskDefns ContextContents
        {
            // The explicit cast throws InvalidCastException if the base contents are a DataSet of
            // some other type.
            get { return (dsOrgServDeskDefns)base.ContextContents; }
        }


    }
}

/*
 * Transaction that parses a partition ID from the request data in Initialize, where decimal.Parse
 * throws on non-numeric text; Process returns true for any ID.
 */
using Hermes;
using ServiceDesk.Common;

namespace ServiceDesk.Common.Licensing
{
    public class DeactivateLicense : TransactionGenericBase
    {
        private decimal _partitionId;

        public override bool Initialize()
        {
            _partitionId = decimal.Parse(hermes.MTTransaction.Request.Data);
            return base.Initialize();
        }

        public override bool Process()
        {
            if (_partitionId > 0)
            {
            }
            return true;
        }

    }
}

// Stand-in for the platform's id helpers (Pridavex.KID): a new id, the value of a foreign key that points nowhere,
// and a partition id read from its text.
using System.Globalization;

namespace Pridavex.KID
{
    public class PridavexID
    {
        /// <summary>A new id.</summary>
        public decimal dID { get; } = Hermes.Util.GetKID();

        /// <summary>A foreign key that points at no row.</summary>
        public const decimal NILL_FKEY = -1m;
    }

    public class KPartitionID
    {
        public KPartitionID(string partitionId)
        {
            PartitionId = decimal.Parse(partitionId, CultureInfo.InvariantCulture);
        }

        public decimal PartitionId { get; private set; }
    }
}

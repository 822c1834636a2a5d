/*
 * Holds one partition's ticket-request settings: optional map and duplicate procedure ids, which
 * stay null when unset, plus the alarm and default service desk names. They are filled from a data
 * record or set field by field.
 */
using System;

namespace ServiceDesk.ProcessEmail
{
	[Serializable]
	public class PartitionDefaults
	{
		public decimal PartitionID;
		public decimal? AlarmDupProc;
		public decimal? AlarmMapProc;
		public string AlarmServiceDesk;
		public string DefaultServiceDesk;

		public PartitionDefaults()
		{
			AlarmDupProc = null;
			AlarmMapProc = null;
		}

		public PartitionDefaults(decimal partitionID)
		{
			this.PartitionID = partitionID;
			AlarmDupProc = null;
			AlarmMapProc = null;
		}

		public PartitionDefaults(Pridavex.Model.Interaction.DataRecord dr)
		{
			PartitionID = dr.FindValue("partitionID", 1m);

			// A missing ticRequestMapProcFK comes back as -1 and leaves AlarmMapProc null; a value
			// of 5 sets AlarmMapProc to 5.
			decimal i = dr.FindValue("ticRequestMapProcFK", -1m);
			if (i != -1)
				AlarmMapProc = i;

			i = dr.FindValue("ticRequestDupProcFK", -1m);
			if (i != -1)
				AlarmDupProc = i;

			AlarmServiceDesk = dr.FindValue("AlarmSD", "");
			DefaultServiceDesk = dr.FindValue("DefaultSD", "");
		}

		public void UpdateDefaultServiceDesk(Pridavex.Model.Interaction.DataRecord dr)
		{
			DefaultServiceDesk = dr.FindValue("DefaultSD", "");
		}
	}


}

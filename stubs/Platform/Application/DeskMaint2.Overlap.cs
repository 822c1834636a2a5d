// Stand-in for the platform (continued): the members of issue 13's first half (desks, categories, ...) that the
// second half's plug-ins also call. The other half's stand-ins (ApplicationBase.DeskMaint1.cs,
// ReadDataLists.DeskMaint1.cs) declare them too: when both halves are merged, this file goes.
using System.Data;
using System.Linq;
using Pridavex.Model.Interaction;

namespace Pridavex.Application
{
    public partial class ApplicationBase
    {
        /// <summary>The ref of a thing within two others: "outer||middle||inner".</summary>
        public static string CompoundRef(string outer, string middle, string inner)
        {
            return CompoundRef(CompoundRef(outer, middle), inner);
        }
    }

    public partial class FormManager
    {
        /// <summary>The data object (a list) of that name of the form's record, added when the record lacks it.</summary>
        public DataObject FindDataObject(string name)
        {
            if (RootDataObject.DataRecord.Count == 0)
                RootDataObject.DataRecord.Add(new DataRecord());
            DataRecord record = RootDataObject.DataRecord[0];
            DataObject found = record.DataObjects.FirstOrDefault(o => o.name == name);
            if (found == null)
                record.Add(found = new DataObject(name));
            return found;
        }
    }
}

namespace Hermes
{
    public static partial class ReadDataLists
    {
        /// <summary>The partition's procedures a desk may notify with: (name, id).</summary>
        public static Pridavex.Model.Interaction.LIST ReadDataListNotification(hermes message, string partitionId)
        {
            return Read(message, "SELECT ref, id FROM kasadmin.KProc WHERE partitionId = @PartitionID ORDER BY ref", m => Partition(m, partitionId));
        }

        /// <summary>The partition's procedures a goal may run: (name, id).</summary>
        public static Pridavex.Model.Interaction.LIST ReadDataListGoalKProc(hermes message, string partitionId)
        {
            return Read(message, "SELECT ref, id FROM kasadmin.KProc WHERE partitionId = @PartitionID ORDER BY ref", m => Partition(m, partitionId));
        }

        /// <summary>The rows of a table of the partition: (ref, id).</summary>
        public static Pridavex.Model.Interaction.LIST ReadDataList(hermes message, string partitionId, string table)
        {
            return Read(message, "SELECT ref, id FROM " + table + " WHERE partitionId = @PartitionID ORDER BY ref", m => Partition(m, partitionId));
        }

        /// <summary>The rows of a table of the partition: (ref, id).</summary>
        public static Pridavex.Model.Interaction.LIST ReadDataListRefID(hermes message, string partitionId, string table)
        {
            return ReadDataList(message, partitionId, table);
        }
    }
}

// Stand-in for the platform's value-list readers (Hermes.ReadDataLists) that the desk plug-ins call: the rows
// of a desk's lookup tables as (text, value) lists.
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using Hermes;
using Pridavex.Model.Interaction;

namespace Hermes
{
    public static partial class ReadDataLists
    {
        private static LIST Read(hermes message, string sql, Action<DataManager> parameters)
        {
            var list = new LIST();
            var manager = new DataManager(message.HermesHeader.ConnString);
            parameters(manager);
            using (SqlDataReader reader = manager.ExecuteDataReader(sql, CommandType.Text))
                while (reader.Read())
                    list.AddItem(Convert.ToString(reader.GetValue(0), CultureInfo.InvariantCulture), Convert.ToString(reader.GetValue(1), CultureInfo.InvariantCulture));
            manager.CloseConnection();
            return list;
        }

        private static void Partition(DataManager manager, string partitionId)
        {
            manager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, decimal.Parse(partitionId, CultureInfo.InvariantCulture));
        }

        /// <summary>The desks of the partition: (ref, ref).</summary>
        public static LIST ReadDataListServDeskDefn(hermes message, string partitionId)
        {
            return Read(message, "SELECT ref, ref FROM kasadmin.orgServDeskDefn WHERE partitionId = @PartitionID ORDER BY ref", m => Partition(m, partitionId));
        }

        /// <summary>The ticket prefixes of the partition's desks: (desk, prefix).</summary>
        public static LIST ReadDataListServDeskDefnPrefix(hermes message, string partitionId)
        {
            return Read(message, "SELECT ref, sdPrefix FROM kasadmin.orgServDeskDefn WHERE partitionId = @PartitionID ORDER BY ref", m => Partition(m, partitionId));
        }

        /// <summary>The rows of a desk's lookup table (SDStatus, SDPriority, ...) of the desk with that id: (code, ref).</summary>
        public static LIST ReadDataListServDeskField(hermes message, string partitionId, string table, string serviceDeskId)
        {
            decimal desk;
            if (!decimal.TryParse(serviceDeskId, NumberStyles.Number, CultureInfo.InvariantCulture, out desk))
                return new LIST();
            return Read(message, "SELECT codeRef, ref FROM kasadmin." + SafeTable(table) + " WHERE partitionId = @PartitionID AND orgServDeskDefnFK = @desk ORDER BY codeRef",
                m => { Partition(m, partitionId); m.AddParameter("@desk", SqlDbType.Decimal, ParameterDirection.Input, 26, desk); });
        }

        /// <summary>The rows of a status table of a desk (the condition given): (ref, id).</summary>
        public static LIST ReadDataListRefIDStatusByServDesk(hermes message, string partitionId, string table, string condition)
        {
            return Read(message, "SELECT ref, id FROM " + table + " WHERE partitionId = @PartitionID " + condition, m => Partition(m, partitionId));
        }

        /// <summary>The code of the resolution with that id (empty when none).</summary>
        public static string ReadDataListResolutionIDtoCodeRef(hermes message, string partitionId, string resolutionId)
        {
            decimal id;
            if (!decimal.TryParse(resolutionId, NumberStyles.Number, CultureInfo.InvariantCulture, out id))
                return string.Empty;
            var manager = new DataManager(message.HermesHeader.ConnString);
            Partition(manager, partitionId);
            manager.AddParameter("@id", SqlDbType.Decimal, ParameterDirection.Input, 26, id);
            object code = manager.ExecuteScalar("SELECT codeRef FROM kasadmin.SDSolutionType WHERE partitionId = @PartitionID AND id = @id", CommandType.Text);
            manager.CloseConnection();
            return code == null || code is DBNull ? string.Empty : Convert.ToString(code, CultureInfo.InvariantCulture);
        }

        /// <summary>A table name as it may be written into SQL: letters, digits and underscores only.</summary>
        private static string SafeTable(string table)
        {
            foreach (char c in table)
                if (!char.IsLetterOrDigit(c) && c != '_')
                    throw new ArgumentException("Not a table name: " + table);
            return table;
        }
    }
}

// Stand-in for the platform's value-list reader (Hermes.ReadDataLists) as the desk definition importer calls it:
// the ticket prefixes of the partition's desks, as a list of (text, value) choices.
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using Pridavex.Model.Interaction;

namespace Pridavex.Model.Interaction
{
    /// <summary>One choice of a list: the text shown (Name) and the value kept (Value).</summary>
    public class Item
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    public class LIST : List<Item> { }
}

namespace Hermes
{
    public static class ReadDataLists
    {
        /// <summary>The ticket prefixes of the partition's desks: (desk, prefix).</summary>
        public static LIST ReadDataListServDeskDefnPrefix(hermes message, string partitionId)
        {
            var list = new LIST();
            var manager = new DataManager(message.HermesHeader.ConnString);
            manager.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, decimal.Parse(partitionId, CultureInfo.InvariantCulture));
            using (SqlDataReader reader = manager.ExecuteDataReader("SELECT ref, sdPrefix FROM kasadmin.orgServDeskDefn WHERE partitionId = @PartitionID ORDER BY ref", CommandType.Text))
                while (reader.Read())
                    list.Add(new Item { Name = reader.GetString(0), Value = reader.IsDBNull(1) ? "" : reader.GetString(1) });
            manager.CloseConnection();
            return list;
        }
    }
}

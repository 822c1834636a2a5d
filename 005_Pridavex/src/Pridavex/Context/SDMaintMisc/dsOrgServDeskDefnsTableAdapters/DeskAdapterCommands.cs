using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Pridavex.Context.SDMaintMisc
{
    /// <summary>
    /// The commands of the OrgServDeskDefn adapters (dsOrgServDeskDefns, dsSDPool): the INSERT of the columns their
    /// Insert takes and the UPDATE by id their full Update fills (the new values, then the original id as the key).
    /// </summary>
    internal static class DeskAdapterCommands
    {
        public static SqlDataAdapter Create(string insertColumns, string updateColumns, int updateParameters, SqlConnection connection)
        {
            string[] insert = insertColumns.Split(','), update = updateColumns.Split(',');
            var adapter = new SqlDataAdapter();
            adapter.InsertCommand = new SqlCommand("INSERT INTO kasadmin.orgServDeskDefn (" + string.Join(", ", insert.Select(c => "[" + c + "]")) + ") VALUES ("
                                                   + string.Join(", ", insert.Select((c, i) => "@p" + i)) + ")", connection);
            for (int i = 0; i < insert.Length; i++)
                adapter.InsertCommand.Parameters.Add(new SqlParameter("@p" + i, null));
            adapter.UpdateCommand = new SqlCommand("UPDATE kasadmin.orgServDeskDefn SET " + string.Join(", ", update.Select((c, i) => "[" + c + "] = @p" + i))
                                                   + " WHERE id = @p" + update.Length, connection);
            for (int i = 0; i < updateParameters; i++)
                adapter.UpdateCommand.Parameters.Add(new SqlParameter("@p" + i, null));
            return adapter;
        }

        /// <summary>Runs the update with the values in parameter order (null as a database null); returns the rows written.</summary>
        public static int Update(SqlCommand command, object[] values)
        {
            for (int i = 0; i < values.Length; i++)
                command.Parameters[i].Value = values[i] ?? System.DBNull.Value;
            bool wasClosed = command.Connection.State != ConnectionState.Open;
            if (wasClosed)
                command.Connection.Open();
            try { return command.ExecuteNonQuery(); }
            finally { if (wasClosed) command.Connection.Close(); }
        }
    }
}

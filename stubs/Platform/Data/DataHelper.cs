// Stand-in for the platform's DataHelper (Pridavex.AppFoundation.Data): runs data commands on a
// SqlConnection opened from the platform's connection-string setting and turns the rows into
// DataObject/DataRecord. Errors from SQL propagate to the caller as SqlException.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Hermes;
using Pridavex.Model.Interaction;

namespace Pridavex.AppFoundation.Data
{
    public static class DataHelper
    {
        /// <summary>The application name the callers pass only labels their work; every application shares the platform database.</summary>
        private static T Run<T>(DataCommand command, Func<SqlCommand, T> work)
        {
            using (var connection = new SqlConnection(PlatformSettings.ConnectionString))
            {
                connection.Open();
                SqlCommand sql = command.BuildCommand();
                sql.Connection = connection;
                try
                {
                    return work(sql);
                }
                finally
                {
                    sql.Connection = null;
                }
            }
        }

        internal static DataRecord ReadRecord(IDataRecord reader)
        {
            var record = new DataRecord();
            for (int i = 0; i < reader.FieldCount; i++)
                record.Items.Add(new DataField(reader.GetName(i), reader.IsDBNull(i) ? null : reader.GetValue(i)));
            return record;
        }

        public static DataObject ExecuteDataObject(SelectCommand command, string name)
        {
            return ExecuteDataObject(command, name, null);
        }

        /// <summary>Every row the command selects; a paged command also counts all matching rows into totalRecords.</summary>
        public static DataObject ExecuteDataObject(SelectCommand command, string name, string applicationName)
        {
            return Run(command, sql =>
            {
                var result = new DataObject(name);
                using (SqlDataReader reader = sql.ExecuteReader())
                {
                    while (reader.Read())
                        result.DataRecord.Add(ReadRecord(reader));
                }
                result.totalRecords = result.DataRecord.Count;
                var paged = command as PagedSelectCommand;
                if (paged != null && paged.Paging != null && paged.Paging.MaxRows > 0)
                {
                    SqlCommand count = paged.BuildCountCommand();
                    count.Connection = sql.Connection;
                    result.totalRecords = Convert.ToInt32(count.ExecuteScalar());
                }
                return result;
            });
        }

        /// <summary>The first row the command selects, or null when it selects none.</summary>
        public static DataRecord ExecuteDataRecord(DataCommand command, string applicationName = null)
        {
            return Run(command, sql =>
            {
                using (SqlDataReader reader = sql.ExecuteReader())
                    return reader.Read() ? ReadRecord(reader) : null;
            });
        }

        /// <summary>The number of rows the command affected.</summary>
        public static int ExecuteNonQuery(DataCommand command, string applicationName = null)
        {
            return Run(command, sql => sql.ExecuteNonQuery());
        }

        /// <summary>Runs the commands in order in one transaction: all of them take effect, or none.</summary>
        public static void ExecuteNonQuerys(Queue<NonQueryCommand> commands, string applicationName = null)
        {
            using (var connection = new SqlConnection(PlatformSettings.ConnectionString))
            {
                connection.Open();
                using (SqlTransaction transaction = connection.BeginTransaction())
                {
                    foreach (NonQueryCommand command in commands)
                    {
                        SqlCommand sql = command.BuildCommand();
                        sql.Connection = connection;
                        sql.Transaction = transaction;
                        sql.ExecuteNonQuery();
                        sql.Connection = null;
                    }
                    transaction.Commit();
                }
            }
        }

        /// <summary>The first column of the first row converted to T; default(T) when there is none.</summary>
        public static T ExecuteScalar<T>(DataCommand command, string applicationName = null)
        {
            object value = Run(command, sql => sql.ExecuteScalar());
            if (value == null || value is DBNull)
                return default(T);
            if (value is T)
                return (T)value;
            object converted;
            return DataRecord.TryConvert(DataRecord.ToText(value), typeof(T), out converted) ? (T)converted : default(T);
        }

        /// <summary>The rows as choices: text from DisplayColumnName, value from ValueColumnName (first and second column when unnamed).</summary>
        public static FieldValidValueCollection ExecuteFieldValidValues(SelectCommand command, string applicationName = null)
        {
            return Run(command, sql =>
            {
                var values = new FieldValidValueCollection();
                using (SqlDataReader reader = sql.ExecuteReader())
                {
                    int display = -1, value = -1;
                    while (reader.Read())
                    {
                        if (display < 0)
                        {
                            display = string.IsNullOrEmpty(command.DisplayColumnName) ? 0 : reader.GetOrdinal(command.DisplayColumnName);
                            value = !string.IsNullOrEmpty(command.ValueColumnName) ? reader.GetOrdinal(command.ValueColumnName)
                                : reader.FieldCount > 1 && string.IsNullOrEmpty(command.DisplayColumnName) ? 1 : display;
                        }
                        values.Add(new FieldValidValue(DataRecord.ToText(reader.GetValue(display)), DataRecord.ToText(reader.GetValue(value))));
                    }
                }
                return values;
            });
        }
    }
}

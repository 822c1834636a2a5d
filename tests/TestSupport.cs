// Helpers of the tests: raw SQL against the platform database (the SQL Server replacement that run.sh
// starts) to put data in place and read results back.
using System;
using System.Data.SqlClient;
using Hermes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ServiceDesk.Tests
{
    public static class Db
    {
        private static SqlCommand Command(SqlConnection connection, string sql, object[] args)
        {
            var command = new SqlCommand(sql, connection);
            for (int i = 0; i < args.Length; i += 2)
                command.Parameters.AddWithValue((string)args[i], args[i + 1] ?? DBNull.Value);
            return command;
        }

        /// <summary>Runs SQL with parameters given as name, value pairs; returns the rows affected.</summary>
        public static int Exec(string sql, params object[] args)
        {
            using (var connection = new SqlConnection(PlatformSettings.ConnectionString))
            {
                connection.Open();
                return Command(connection, sql, args).ExecuteNonQuery();
            }
        }

        public static T Scalar<T>(string sql, params object[] args)
        {
            using (var connection = new SqlConnection(PlatformSettings.ConnectionString))
            {
                connection.Open();
                object value = Command(connection, sql, args).ExecuteScalar();
                return value == null || value is DBNull ? default(T) : (T)Convert.ChangeType(value, typeof(T));
            }
        }

        /// <summary>A new unique id, as the platform makes them.</summary>
        public static decimal NewId() { return Util.GetKID(); }
    }
}

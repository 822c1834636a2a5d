// The host's sql verb: puts rows in the platform database the way an administrator would with a SQL
// client (sign-in is not rebuilt, so an example inserts its session row, dbo.appSession, this way).
using System;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;
using Hermes;

namespace Host
{
    public static partial class Program
    {
        /// <summary>Runs each batch of the file (split on lines holding only GO) and prints the rows of its results.</summary>
        public static int Sql(string file)
        {
            using (var connection = new SqlConnection(PlatformSettings.ConnectionString))
            {
                connection.Open();
                foreach (string batch in Regex.Split(File.ReadAllText(file), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    if (batch.Trim().Length == 0)
                        continue;
                    using (var command = new SqlCommand(batch, connection))
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        do
                        {
                            while (reader.Read())
                            {
                                var values = new object[reader.FieldCount];
                                reader.GetValues(values);
                                Console.WriteLine(string.Join("\t", values));
                            }
                        } while (reader.NextResult());
                    }
                }
            }
            return 0;
        }
    }
}

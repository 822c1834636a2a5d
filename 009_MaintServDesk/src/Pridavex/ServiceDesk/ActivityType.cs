/*
 * Loads the labor activity types available to a session, one read-only object per row returned by
 * a database table function.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

using Hermes;

namespace Pridavex.ServiceDesk
{
    public class ActivityType
    {
        decimal id;
        string name;
        string description;
        bool isDefault;

        public static ActivityType[] GetActivityTypes(DataManager dm, decimal sessionID)
        {
            List<ActivityType> list = new List<ActivityType>();
            // Clearing the cache keeps parameters from an earlier command on this DataManager out
            // of the query.
            dm.ClearParameterCache();
            dm.AddParameter("@sessionID", SqlDbType.Decimal, ParameterDirection.Input, 26,
                sessionID);

            // The column order matches the ordinal reads in the constructor: 0 id, 1 ref (stored
            // as name), 2 description, 3 isDefault.
            string sql = "SELECT id, ref, description, isDefault FROM ksb.fn_GetLaborActivityTypes(@sessionID)";
            using (SqlDataReader reader = dm.ExecuteDataReader(sql, CommandType.Text))
            {
                while (reader.Read())
                {
                    list.Add(new ActivityType(reader));
                }
                reader.Close();
            }

            return list.ToArray();
        }

        ActivityType(SqlDataReader reader)
        {
            // id and ref are read without null checks, so a NULL in either column makes the read
            // throw.
            this.id = reader.GetDecimal(0);
            this.name = reader.GetString(1);
            // A NULL description stays null, and a NULL isDefault leaves the field false.
            if (!reader.IsDBNull(2))
                this.description = reader.GetString(2);
            if (!reader.IsDBNull(3))
                this.isDefault = reader.GetBoolean(3);
        }

        public decimal ID
        {
            get { return this.id; }
        }

        public string Name
        {
            get { return this.name; }
        }

        public string Description
        {
            get { return this.description; }
        }

        public bool IsDefault
        {
            get { return this.isDefault; }
        }
    }
}

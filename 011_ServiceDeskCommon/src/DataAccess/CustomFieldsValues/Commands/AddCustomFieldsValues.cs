/*
 * Builds one upsert of a ticket's custom field values: an UPDATE of the row for the desk and
 * entity, then an INSERT when no row was updated. Each list entry becomes a bracketed column bound
 * to a numbered @cfv parameter, and the column name's prefix decides how its text value is
 * converted.
 */
using System;
using System.Collections.Generic;

using Pridavex.AppFoundation.Data;
using System.Data.SqlTypes;

namespace ServiceDesk.Common.DataAccess.CustomFieldsValues.Commands
{
    public class AddCustomFieldsValues : NonQueryCommand
    {
        public AddCustomFieldsValues(decimal id, decimal partitionID, string deskID, decimal ticketID, List<KeyValuePair<string, string>> listValues)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@deskID", deskID);
            baseCommand.Parameters.AddWithValue("@ticketID", ticketID);

            // The {0}, {1} and {2} slots are filled at the end with the SET list, the extra insert
            // columns and the insert values; @@ROWCOUNT is 0 only when the UPDATE matched no row.
            BaseSqlStatement = @"UPDATE JALDETRO.CustomFieldsValues 
                                SET {0} where @deskID = deskID and @ticketId = entityId
                                IF @@ROWCOUNT = 0 
                                    Insert into JALDETRO.CustomFieldsValues (id, partitionid, deskid, entityid {1}) Values({2})";

            string values = "@id, @partitionID, @deskID, @ticketID";
            string updateStr = string.Empty;
            string valuesName = string.Empty;

            int index = 0;

            foreach (var item in listValues)
            {
                // Closing brackets in the key are doubled so each name stays one identifier. For
                // keys numericA and stringB the SET list becomes [numericA] = @cfv0, [stringB] =
                // @cfv1, and the insert values end with @cfv0, @cfv1.
                string columnName = "[" + item.Key.Replace("]", "]]") + "]";
                string paramName = "@cfv" + index;
                index++;

                valuesName += ", " + columnName;
                updateStr += ", " + columnName + " = " + paramName;
                values += ", " + paramName;
                string lower = item.Key.ToLower();

                // The prefix is compared in lower case: date values that don't parse become NULL,
                // empty numeric values become NULL, empty string values become an empty string,
                // and any other empty value becomes NULL.
                if (lower.StartsWith("date"))
                {
                    DateTime outDateTime;

                    if (DateTime.TryParse(item.Value, out outDateTime))
                    {
                        SqlDateTime date = new SqlDateTime(outDateTime);
                        baseCommand.Parameters.AddWithValue(paramName, date);
                    }
                    else
                    {
                        baseCommand.Parameters.AddWithValue(paramName, DBNull.Value);
                    }

                }
                else if (lower.StartsWith("numeric"))
                {
                    if (string.IsNullOrEmpty(item.Value))
                    {
                        baseCommand.Parameters.AddWithValue(paramName, DBNull.Value);
                    }
                    else
                    {
                        // A comma decimal separator becomes a dot, so 3,5 is sent as 3.5; the
                        // value stays text for the database to convert.
                        var str = item.Value.Replace(",", ".");
                        baseCommand.Parameters.AddWithValue(paramName, str);
                    }
                }
                else if (lower.StartsWith("string"))
                {
                    if (!string.IsNullOrEmpty(item.Value))
                    {
                        baseCommand.Parameters.AddWithValue(paramName, item.Value);
                    }
                    else
                    {
                        baseCommand.Parameters.AddWithValue(paramName, "");
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(item.Value))
                    {
                        baseCommand.Parameters.AddWithValue(paramName, DBNull.Value);
                    }
                    else
                    {
                        baseCommand.Parameters.AddWithValue(paramName, item.Value);
                    }
                }
            }

            // Drops the leading comma and space; listValues needs at least one entry, because on
            // an empty list Substring(2) throws.
            updateStr = updateStr.Substring(2);

            BaseSqlStatement = string.Format(BaseSqlStatement, updateStr, valuesName, values);
        }
    }
}

/*
 * Builds the same kind of upsert as AddCustomFieldsValues against CustomFieldsValuesBlob: UPDATE
 * the desk and entity row, then INSERT when nothing was updated, with each entry as a bracketed
 * column bound to a numbered @cfv parameter.
 */
using System.Collections.Generic;

using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.CustomFieldsValues.Commands
{
    public class AddCustomFieldsValuesBlob : NonQueryCommand
    {
        public AddCustomFieldsValuesBlob(decimal id, decimal partitionID, string deskID, decimal ticketID, List<KeyValuePair<string, string>> listValues)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@deskID", deskID);
            baseCommand.Parameters.AddWithValue("@ticketID", ticketID);

            BaseSqlStatement = @"UPDATE JALDETRO.CustomFieldsValuesBlob 
                                SET {0} where @deskID = deskID and @ticketId = entityId
                                IF @@ROWCOUNT = 0 
                                    Insert into JALDETRO.CustomFieldsValuesBlob (id, partitionid, deskid, entityid {1}) Values({2})";

            string values = "@id, @partitionID, @deskID, @ticketID";
            string updateStr = string.Empty;
            string valuesName = string.Empty;

            int index = 0;

            foreach (var item in listValues)
            {
                string columnName = "[" + item.Key.Replace("]", "]]") + "]";
                string paramName = "@cfv" + index;
                index++;

                valuesName += ", " + columnName;
                updateStr += ", " + columnName + " = " + paramName;
                values += ", " + paramName;

                // Every value is sent as text with no type conversion; a null or empty value is
                // stored as an empty string, never NULL.
                if (!string.IsNullOrEmpty(item.Value))
                {
                    baseCommand.Parameters.AddWithValue(paramName, item.Value);
                }
                else
                {
                    baseCommand.Parameters.AddWithValue(paramName, "");
                }
            }

            // Removes the leading comma and space; an empty listValues makes Substring(2) throw,
            // so at least one entry is required.
            updateStr = updateStr.Substring(2);

            BaseSqlStatement = string.Format(BaseSqlStatement, updateStr, valuesName, values);
        }
    }
}

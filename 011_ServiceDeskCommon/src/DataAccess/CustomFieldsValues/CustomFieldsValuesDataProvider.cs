using System.Collections.Generic;
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.CustomFieldsValues.Commands;

namespace ServiceDesk.Common.DataAccess.CustomFieldsValues
{
    /// <summary>
    /// This is the class that access the CustomFieldsValues table to add and delete records
    /// </summary>
    public class CustomFieldsValuesDataProvider
    {
        /// <summary>
        /// Adds to the CustomFieldsValues value set
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="partitionID">The partition ID.</param>
        /// <param name="deskID">The desk ID.</param>
        /// <param name="ticketID">The ticket id.</param>
        /// <param name="listValues">The list values.</param>
        public static void AddCustomFieldsValues(decimal id, decimal partitionID, string deskID, decimal ticketID, List<KeyValuePair<string, string>> listValues)
        {
            DataHelper.ExecuteNonQuery(new AddCustomFieldsValues(id, partitionID, deskID, ticketID, listValues), CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Changes the entity id on custom field values.
        /// </summary>
        /// <param name="partitionID">The partition ID.</param>
        /// <param name="deskID">The desk ID.</param>
        /// <param name="ticketID">The ticket ID.</param>
        /// <param name="newTicketId">The new ticket id.</param>
        public static void ChangeEntityIdOnCustomFieldValues(decimal partitionID, decimal deskID, decimal ticketID, decimal newTicketId)
        {
            DataHelper.ExecuteNonQuery(new ChangeEntityIdOnCustomFieldValues(partitionID,  deskID,  ticketID,  newTicketId), CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Changes the entity id on custom field values blob.
        /// </summary>
        /// <param name="partitionID">The partition ID.</param>
        /// <param name="deskID">The desk ID.</param>
        /// <param name="ticketID">The ticket ID.</param>
        /// <param name="newTicketId">The new ticket id.</param>
        public static void ChangeEntityIdOnCustomFieldValuesBlob(decimal partitionID, decimal deskID, decimal ticketID, decimal newTicketId)
        {
            DataHelper.ExecuteNonQuery(new ChangeEntityIdOnCustomFieldValuesBlob(partitionID, deskID, ticketID, newTicketId), CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Adds to the CustomFieldsValues value set
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="partitionID">The partition ID.</param>
        /// <param name="deskID">The desk ID.</param>
        /// <param name="ticketID">The ticket id.</param>
        /// <param name="listValues">The list values.</param>
        public static void AddCustomFieldsValuesBlob(decimal id, decimal partitionID, string deskID, decimal ticketID, List<KeyValuePair<string, string>> listValues)
        {
            DataHelper.ExecuteNonQuery(new AddCustomFieldsValuesBlob(id, partitionID, deskID, ticketID, listValues), CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Deletes to the CustomFieldsValues value set
        /// </summary>
        /// <param name="id">The id.</param>
        public static void DeleteCustomFieldsValues(decimal id)
        {
            DataHelper.ExecuteNonQuery(new DeleteCustomFieldsValues(id),CommonStrings.ApplicationName);
        }

        #region AddingColumn
        /// <summary>
        /// Adds the string column.
        /// </summary>
        /// <param name="ColumnName">Name of the column.</param>
        /// <returns></returns>
        public static NonQueryCommand AddStringColumn(string ColumnName)
        {
            return new AddColumn(ColumnName, "[nvarchar](200) NULL");
        }

        /// <summary>
        /// Adds the numeric column.
        /// </summary>
        /// <param name="ColumnName">Name of the column.</param>
        /// <returns></returns>
        public static NonQueryCommand AddNumericColumn(string ColumnName)
        {
            return new AddColumn(ColumnName, "[numeric](30,4) NULL");
        }

        /// <summary>
        /// Adds the date column.
        /// </summary>
        /// <param name="ColumnName">Name of the column.</param>
        /// <returns></returns>
        public static NonQueryCommand AddDateColumn(string ColumnName)
        {
            return new AddColumn(ColumnName, "[datetime] NULL");
        }

        /// <summary>
        /// Adds the int column.
        /// </summary>
        /// <param name="ColumnName">Name of the column.</param>
        /// <returns></returns>
        public static NonQueryCommand AddIntColumn(string ColumnName)
        {
            return new AddColumn(ColumnName, "[int] NULL");
        }

        /// <summary>
        /// Adds the bool column.
        /// </summary>
        /// <param name="ColumnName">Name of the column.</param>
        /// <returns></returns>
        public static NonQueryCommand AddBoolColumn(string ColumnName)
        {
            return new AddColumn(ColumnName, "[bit] NULL");
        } 

        /// <summary>
        /// Adds the blob column.
        /// </summary>
        /// <param name="ColumnName">Name of the column.</param>
        /// <returns></returns>
        public static NonQueryCommand AddBlobColumn(string ColumnName)
        {
            return new AddBlobColumn(ColumnName, "[nvarchar](max) NULL");
        }

        /// <summary>
        /// Adds the index.
        /// </summary>
        /// <param name="ColumnName">Name of the column.</param>
        /// <returns></returns>
        public static NonQueryCommand AddIndex(string ColumnName)
        {
            return new AddIndex(ColumnName);
        }

        /// <summary>
        /// Drops the index.
        /// </summary>
        /// <param name="ColumnName">Name of the column.</param>
        /// <returns></returns>
        public static NonQueryCommand DropIndex(string ColumnName)
        {
            return new DropIndex(ColumnName);
        }

        /// <summary>
        /// Drops the column.
        /// </summary>
        /// <param name="ColumnName">Name of the column.</param>
        /// <returns></returns>
        public static NonQueryCommand DropColumn(string ColumnName)
        {
            return new DropColumn(ColumnName);
        }
        #endregion

        /// <summary>
        /// Gets the custom fields values.
        /// </summary>
        /// <param name="ticketId">The ticket id.</param>
        /// <param name="command">The command.</param>
        /// <returns></returns>
        public static DataRecord GetCustomFieldsValues(decimal ticketId, string command)
        {
            return DataHelper.ExecuteDataRecord(new GetCustomFieldsValues(ticketId, command), CommonStrings.ApplicationName);
        }

        /// <summary>
        /// Runs the command that clears out the duplicate custom fields values.
        /// </summary>
        internal static void fixDuplicateCustomFieldsValues()
        {
            DataHelper.ExecuteNonQuery(new FixDupicateCustomFieldsValues(), CommonStrings.ApplicationName);
        }
    }
}

/*
 * Sets a named boolean custom-field column to 0 wherever it is null, limited to one partition and
 * one desk.
 */
using System.Data;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.CustomFields.Commands
{
    public class UpdateCustomFieldNullBooleanValues : NonQueryCommand
    {
        public UpdateCustomFieldNullBooleanValues(string boolColumnName, decimal partitionID, decimal deskID)
        {
            baseCommand.Parameters.Add("@PartitionID", SqlDbType.Decimal, 26).Value = partitionID;
            baseCommand.Parameters.Add("@DeskID", SqlDbType.Decimal, 26).Value = deskID;

            // A column name cannot be passed as a SQL parameter, so boolColumnName is written into
            // the statement text. It must be a valid column of CustomFieldsValues.
            BaseSqlStatement = string.Format("UPDATE [JALDETRO].[CustomFieldsValues] SET {0} = 0", boolColumnName);
            BaseWhereSqlStatement = string.Format("{0} IS NULL AND PartitionId = @PartitionID AND DeskId = @DeskID", boolColumnName);
        }
    }
}

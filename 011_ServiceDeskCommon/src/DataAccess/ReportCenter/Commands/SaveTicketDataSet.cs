using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ReportCenter.Commands
{
    /// <summary>
    /// Registers a desk's ticket data set in Report Center (category 6 = service desk), found again by
    /// partition and file path: adds the DataSet and DB_DataSet rows the first time, renames them
    /// afterwards, and clears its columns so AddTicketDataSetColumn can write the current ones.
    /// </summary>
    public class SaveTicketDataSet : NonQueryCommand
    {
        public SaveTicketDataSet(decimal newDataSetId, decimal partitionId, string filePath, string name, string registrationId)
        {
            baseCommand.Parameters.AddWithValue("@newDataSetId", newDataSetId);
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
            baseCommand.Parameters.AddWithValue("@filePath", filePath);
            baseCommand.Parameters.AddWithValue("@name", name);
            baseCommand.Parameters.AddWithValue("@registrationId", registrationId);

            BaseSqlStatement = @"
                DECLARE @dataSetId numeric(26,0)
                SELECT @dataSetId = dataSetId FROM reportCenter.DataSet
                WHERE partitionId = @partitionId AND categoryId = 6 AND filePath = @filePath
                IF @dataSetId IS NULL
                BEGIN
                    SET @dataSetId = @newDataSetId
                    INSERT INTO reportCenter.DataSet (dataSetId, name, registrationId, filePath, partitionId, categoryId)
                    VALUES (@dataSetId, @name, @registrationId, @filePath, @partitionId, 6)
                    INSERT INTO reportCenter.DB_DataSet (dataSetId, name, partitionId)
                    VALUES (@dataSetId, @name, @partitionId)
                END
                ELSE
                BEGIN
                    UPDATE reportCenter.DataSet SET name = @name, registrationId = @registrationId WHERE dataSetId = @dataSetId
                    UPDATE reportCenter.DB_DataSet SET name = @name WHERE dataSetId = @dataSetId
                END
                DELETE FROM reportCenter.DB_DataSetColumns WHERE dataSetId = @dataSetId";
        }
    }
}


namespace ServiceDesk.Common.DataAccess.ReportCenter.Commands
{
    public class GetDataSetInfo : Pridavex.AppFoundation.Data.SelectCommand
    {
        /// <summary>
        /// Lists dataset columns for one file path in a partition, limited to category 6.
        /// </summary>
        public GetDataSetInfo(decimal partitionId, string filePath)
            : base()
        {
            // add parameters to the data command
            baseCommand.Parameters.AddWithValue("@partitionid", partitionId);
            baseCommand.Parameters.AddWithValue("@filePath", filePath);

            // the BaseWhereSqlStatement is freeform, so you can use any conditions desired
            BaseWhereSqlStatement = "CategoryId=6 and ds.PartitionId=@partitionId and ds.FilePath=@filePath";

            // complete the SQL Statement
            BaseSqlStatement = @"select ds.name, ds.RegistrationId, dsc.RegistrationId columnId, ds.FilePath, ds.PartitionId, dsc.FullyQualifiedName, dsc.Caption
                        from ReportCenter.DataSet ds
                        join ReportCenter.DB_DataSetColumns dsc ON ds.DataSetId=dsc.DataSetId
                        join reportcenter.DB_DataSet dbds on dbds.DataSetId=ds.DataSetId
                      ";
        }
    }
}

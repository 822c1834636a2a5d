using Pridavex.Model.Interaction;
using Pridavex.AppFoundation.Data;
using ServiceDesk.Common.DataAccess.ReportCenter.Commands;


namespace ServiceDesk.Common.DataAccess.ReportCenter
{
    public class ReportCenterDataProvider
    {
        /// <summary>
        /// Runs GetDataSetInfo and wraps the result as "DataSetInfo".
        /// </summary>
        public static DataObject GetDataSetInfo(decimal partitionId, string filePath)
        {
            return DataHelper.ExecuteDataObject(new GetDataSetInfo(partitionId, filePath), "DataSetInfo", ServiceDesk.Common.CommonStrings.ApplicationName);
        }
    }
}

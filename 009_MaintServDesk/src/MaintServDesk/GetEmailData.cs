/*
 * Serves data for the email status screen. Process sends the status view through the base GetData
 * and clears the response field, so OnGetResponse keeps the base result. OnGetResponse then
 * removes the configuration sub-object when no configuration exists. Every other view is answered
 * with current system log messages of the email parser category, named "vbo_SDMailLog_List". That
 * prebuilt object is kept in the response field and swapped in by OnGetResponse.
 */
using System;
using System.Data.SqlClient;

using Pridavex.Application;
using Pridavex.AppFoundation.Common;
using Pridavex.Model.Interaction;
using ServiceDesk.Common;
using ServiceDesk.Common.DataAccess.Logging;

namespace MaintServDesk
{
    /// <summary>
    /// Override to provide GetEmailData functionality
    /// </summary>
    public class GetEmailData : GetData
    {
        DataObject response; 
        #region Protected Overrides
        protected override Pridavex.Model.Interaction.DataObject OnGetResponse(Pridavex.Model.Interaction.DataObject response)
        {
            if (this.response != null)
            {
                response = this.response; 
            }
            if (response.name == "vbo_SDMailStatus_General")
            {
                DataObject config = response.DataRecord[0].Find<DataObject>("vbo_sdmailconfigure_list");
                // One record with an empty ref means no email configuration exists, so the
                // sub-object is removed from the response.
                if (config.DataRecord.Count == 1 && String.IsNullOrEmpty(config.DataRecord[0].GetStringField("ref")))
                {
                    response.DataRecord[0].Remove("vbo_sdmailconfigure_list"); 
                }
            }
            return response; 
        }

        public override Boolean Process()
        {
            bool retVal; 
            DataRequest request = (DataRequest) this.Request ;
            if(request.viewName == "vbo_SDMailStatus_General")
            {
                response = null; 
                retVal =base.Process();
            }
            else
            {
                response = new DataObject();
                response.name = "vbo_SDMailLog_List";
                DataObject dataObject = LoggingDataProvider.GetCurrentSysLogMessages(request, base.PartitionID, "ServiceDeskLogs.EmailParser");
                response.DataRecord = dataObject.DataRecord;
                retVal = true; 
            }

            return retVal; 
        }
        #endregion
    }
}

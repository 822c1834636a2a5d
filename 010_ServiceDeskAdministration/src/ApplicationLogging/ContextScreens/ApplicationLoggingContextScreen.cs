namespace ServiceDesk.Administration.ApplicationLogging.ContextScreens
{
    using Pridavex.AppFoundation.Data;
    using Pridavex.AppFoundation.DAL;
    using Pridavex.AppFoundation.Presentation;
    using Pridavex.Model.Interaction;

    /// <summary>
    /// This class is the data controller for the Application Logging Context Screen.
    /// </summary>
    public class ApplicationLoggingContextScreen : ContextPage
    {
        /// <summary>
        /// This method is the SELECT data controller handler for the Application Log Context Screen.
        /// This method will look for the DataRequestType.Select in the Request and handle the Select operations.
        /// The DataObject that is to be returned to the Client is returned from this Handler.
        /// </summary>
        /// <param name="request">DataRequest object containing incoming request details.</param>
        /// <returns>DataObject object containing the response details.
        /// </returns>
        [DataRequestHandler("ApplicationLog", DataRequestType.Select)]
        private DataObject ApplicationLogDataHandler(DataRequest request)
        {
            // Returns the application log events for this screen's partition, in the language from
            // the request header. The numeric arguments are passed to the provider as they stand,
            // and the incoming request goes through unchanged so the provider can read its own
            // paging or filter details.
            return LoggingProvider.Instance.SelectAppLogEvents(
                request,
                "ApplicationLog",
                this.PartitionId,
                18,
                -1,
                this.hermes.HermesHeader.langId);
        }

        /// <summary>
        /// This method is the SELECT Item data controller handler for the Application Log Context Screen.
        /// This method will look for the DataRequestType.SelectItem in the Request and handle the Select Item operations.
        /// The DataObject that is to be returned to the Client is returned from this Handler.
        /// </summary>
        /// <param name="request">DataRequest object containing incoming request details.</param>
        /// <returns>DataObject object containing the response details.
        /// </returns>
        [DataRequestHandler("ApplicationLog", DataRequestType.SelectItem)]
        private DataObject ApplicationLogItemDataHandler(DataRequest request)
        {
            // Item selection has nothing of its own to show, so an empty DataObject is always
            // returned, whatever the request holds.
            return new DataObject();
        }
    }
}

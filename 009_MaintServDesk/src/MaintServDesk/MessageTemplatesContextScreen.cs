/*
 * Serves two data requests for message templates on a context screen: the paged list and the
 * details of the marked template. Both handlers call MessageTemplatesDataProvider with the page's
 * partition id. Each wraps the result in a DataObject whose name is set here, "MessageTemplates"
 * for the list and "MessageTemplate" for the details.
 */
using System.Data.SqlClient;
using Hermes;
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;
using Pridavex.Model.CoreModels.Messaging;
using Pridavex.Model.Interaction;
using Pridavex.Model.ViewDefinition;
using MaintServDesk;

using Pridavex.AppFoundation.DocumentEngine;

namespace MaintServDesk
{
    public class MessageTemplatesContextScreen : ContextPage
    {

        /// <summary>
        /// Get all Message Templates
        /// </summary>
        [DataRequestHandler("MessageTemplates", DataRequestType.Retrieve)]
        DataObject MessageTemplatesDataHandler(DataRequest value)
        {
            DataObject dao = new DataObject();
            dao = ServiceDesk.Common.DataAccess.Templates.MessageTemplates.MessageTemplatesDataProvider.GetMessageTemplatesPaged(value,base.PartitionId);
            // The name is assigned after the provider call, so it replaces any name the provider
            // set and matches the handler's "MessageTemplates" key.
            dao.name = "MessageTemplates";
            return dao;
        }

        /// <summary>
        /// Get Message Template Details
        /// </summary>
        [DataRequestHandler("MessageTemplates", DataRequestType.Marked)]
        DataObject MessageTemplateataHandler(DataRequest value)
        {

            MarkedObject markedMessageTemplate = value.MarkedObjects.Find("MessageTemplates");
            // The template id is taken from the string form of the "MessageTemplates" marked
            // object, so this handler relies on a row of that list being marked.
            var templateId = ServiceDesk.Common.CommonFunctions.GetIdFromMarkedObjectString(markedMessageTemplate);
            var dataObject = new DataObject {name = "MessageTemplate"};
            var data = ServiceDesk.Common.DataAccess.Templates.MessageTemplates.MessageTemplatesDataProvider.GetMessageTemplate
                                                  (templateId,base.PartitionId);
            // The details go in as the only record, so the screen reads them from the first record
            // of the "MessageTemplate" object.
            dataObject.DataRecord.Add(data);
            return dataObject;
        }

    }
}

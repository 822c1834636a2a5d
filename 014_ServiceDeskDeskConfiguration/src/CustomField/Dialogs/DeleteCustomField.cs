/*
 * Deletes the marked custom field and then schedules background work to rebuild what depends on
 * the desk's fields. The field's desk is read before the delete, because the record is gone
 * afterwards. The delete runs as a transaction. If it fails, the error is logged and rethrown to
 * the outer handler, and no events are queued. After a successful delete, five events are added:
 * custom field, template file, context screen and data set rebuilds for that desk, plus a report
 * registration refresh.
 */
using System;
using System.Collections.Generic;

using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;
using Pridavex.Model.Interaction;

using ServiceDesk.Common;
using Pridavex.AppFoundation;
using ServiceDesk.Common.DataAccess.CustomFields;
using Pridavex.AppFoundation.Data;
using ServiceDesk.Common.DataAccess.Common;

namespace ServiceDesk.DeskConfiguration.CustomField.Dialogs
{
    public class DeleteCustomField : WindowlessControllerDialog
    {
        #region InteractionControllerHandlerAttribute Handlers

        [InteractionControllerHandler("rDelCustomField", KS_REQUEST_ACTION_CMD_TYPES.REQUEST)]
        void HandleDelete()
        {
            try
            {
                // Get custom field information
                MarkedObject cfMarkedObject = MarkedObjects.Find("vbo_OrgServDeskDefns_DefnCustomFields");
                string custFieldId = CommonFunctions.GetIdFromMarkedObjectString(cfMarkedObject);
                DataRecord cfInstanceData = CustomFieldsDataProvider.GetCustomFieldByRef(PartitionId, custFieldId);
                // Desk ID defaults to empty if the record lacks it; it is needed afterwards to
                // target the rebuild events.
                string deskID = cfInstanceData.FindValue<string>("deskID", "");
                string fieldName = cfInstanceData.FindValue<string>("fieldNameRef", "");

                // Hold all SQL updates
                Queue<NonQueryCommand> commands = new Queue<NonQueryCommand>();

                // Delete Custom Field
                commands.Enqueue(CustomFieldsDataProvider.DeleteCustomField(custFieldId, HermesHeader.PartitionId));

                if (commands.Count > 0)
                    try
                    {
                        CommonFunctions.ProcessSqlCommandsInTransaction(commands);
                    }
                    catch (Exception ex)
                    {
                        // The failure is logged with the partition before rethrowing, so the outer
                        // catch still reports it and the events below are skipped.
                        CommonFunctions.LogError(PartitionId, "Error processing commands {0}", ex.ToString());
                        throw ex;
                    }

                // Event payload in the form "partition|desk"; for partition 5 and desk "12" it is
                // "5|12".
                string msgParam = String.Format("{0}|{1}", PartitionId, deskID);

                // Update Custom Fields
                CommonDataProvider.AddHermesEvent("Create/Update Service Desk Custom Fields after Delete Custom Field",
                                                              "ServiceDesk.ServiceDesk.Common.HandleCustomFields", msgParam, 0, 1);
                // Update Template Files for this desk
                CommonDataProvider.AddHermesEvent("Create/Update Service Desk Template Files after Delete Custom Field",
                                                              "ServiceDesk.ServiceDesk.Common.HandleTemplateFiles", msgParam, 0, 1);
                // Also update Context screens to include new desk
                CommonDataProvider.AddHermesEvent("Create/Update Service Desk Context Screens after Delete Custom Field",
                                                        "ServiceDesk.ServiceDesk.Common.HandleContextScreens", msgParam, 1, 1);
                // Update data set registration
                CommonDataProvider.AddHermesEvent("Create/Update Service Desk Data Set Registrations after Delete Custom Field", 
                                                        "ServiceDesk.ServiceDesk.Common.HandleTicketDataSetDefinition", msgParam, 1, 1);
                // Report Center registration of custom fields
                CommonDataProvider.AddHermesEvent("Report Center Registration - After Delete Custom Field", 
                                                        "ReportRegistration.Pridavex.Reporting.ReportRegistration.ReportRegistrationEndpoint", "1", 2, 1);
                

                // Reached only when the delete and all five event inserts succeeded; any exception
                // goes to AddSystemError instead.
                base.SetInteractionResponse(KS_RESPONSE_CODES.OK, true, true);
            }
            catch (Exception ex)
            {
                AddSystemError(ex);
            }
        }

        #endregion
    }
}

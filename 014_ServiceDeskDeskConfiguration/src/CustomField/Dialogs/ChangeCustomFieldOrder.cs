using System;
using System.Collections.Generic;
using System.Linq;

using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Presentation;
using Pridavex.Model.Interaction;

using ServiceDesk.Common;
using Pridavex.AppFoundation;
using ServiceDesk.Common.DataAccess.CustomFields;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.DeskConfiguration.CustomField.Dialogs
{
    /// <summary>
    /// Moves one desk custom field up or down by one place and renumbers the others to 1..n in the
    /// order returned.
    /// </summary>
    public class ChangeCustomFieldOrder : WindowlessControllerDialog
    {
        #region InteractionControllerHandlerAttribute Handlers

        [InteractionControllerHandler("rChgCustomFieldMoveUp", KS_REQUEST_ACTION_CMD_TYPES.REQUEST)]
        void HandleMoveUp()
        {
            try
            {
                // Get custom field information
                MarkedObject cfMarkedObject = MarkedObjects.Find("vbo_OrgServDeskDefns_DefnCustomFields");
                string custFieldId = CommonFunctions.GetIdFromMarkedObjectString(cfMarkedObject);
                DataRecord cfInstanceData = CustomFieldsDataProvider.GetCustomFieldByRef(PartitionId, custFieldId);

                // Get order and desk for field selected
                int fieldOrder = cfInstanceData.FindValue<int>("fieldOrder", 0);

                // Ignore move up request if it is currently in the first position
                if (fieldOrder == 1)
                {
                    base.SetInteractionResponse(KS_RESPONSE_CODES.OK, false, false);
                    return;
                }

                string deskID = cfInstanceData.FindValue<string>("deskID", "");

                // Get an order listing of all category internal ID and number
                // This call will send not only the custom fields in the selected desk but also the custom
                // fields created for the general category
                List<KeyValuePair<string, int>> orderedFields = CustomFieldsDataProvider.GetCustomFieldsOrdered(HermesHeader.PartitionId, deskID);

                // Hold all SQL updates
                Queue<NonQueryCommand> commands = new Queue<NonQueryCommand>();
                // Target numbers run from 1, so fields with gaps or duplicate numbers are closed
                // up while the list is walked.
                int fieldNumber = 1;
                // Go through the list and first find selected element
                for (int i = 0; i < orderedFields.Count; i++)
                {
                    KeyValuePair<string, int> val = orderedFields[i];
                    // If this is the Selected element then create and update SQL for selected field
                    // and the element above (if its not in first position)
                    if (String.Compare(val.Key, custFieldId, true) == 0)
                    {
                        // If it is in first position make sure it already has the number one assigned to it
                        if (i == 0)
                        {
                            // If number 1 is already correct then skip it (should not happen)
                            if (val.Value == fieldNumber)
                                continue;

                            // Assign number one as order and update
                            commands.Enqueue(CustomFieldsDataProvider.UpdateFieldOrder(val.Key, HermesHeader.PartitionId, fieldNumber));
                        }
                        else
                        {
                            // Swap selected field with field above it
                            commands.Enqueue(CustomFieldsDataProvider.UpdateFieldOrder(val.Key, HermesHeader.PartitionId, fieldNumber - 1));
                            commands.Enqueue(CustomFieldsDataProvider.UpdateFieldOrder(orderedFields[i - 1].Key, HermesHeader.PartitionId, fieldNumber));
                            // The entry just after the moved field is renumbered here, as the
                            // loop skips it.
                            i++;
                            fieldNumber++;
                            if (i < orderedFields.Count && orderedFields[i].Value != fieldNumber)
                                commands.Enqueue(CustomFieldsDataProvider.UpdateFieldOrder(orderedFields[i].Key, HermesHeader.PartitionId, fieldNumber));
                        }
                    }
                    else
                    {
                        // Update elemention only if it not in the correct position
                        if(val.Value != fieldNumber)
                            commands.Enqueue(CustomFieldsDataProvider.UpdateFieldOrder(val.Key, HermesHeader.PartitionId, fieldNumber));
                    }
                    fieldNumber++;
                }

                // Only send the SQL commands if there is at least one
                if (commands.Count > 0)
                    CommonFunctions.ProcessSqlCommandsInTransaction(commands);

                string msgParam = string.Format("{0}|{1}", PartitionId, deskID);

                // Update Template Files for this desk
                SendMessageOneWay(msgParam, "ServiceDesk", "ServiceDesk.Common", "HandleTemplateFiles");

                base.SetInteractionResponse(KS_RESPONSE_CODES.OK, true, true);
            }
            catch (Exception ex)
            {
                AddSystemError(ex);
            }
        }


        [InteractionControllerHandler("rChgCustomFieldMoveDown", KS_REQUEST_ACTION_CMD_TYPES.REQUEST)]
        void HandleMoveDown()
        {
            try
            {
                // Get custom field information
                MarkedObject cfMarkedObject = MarkedObjects.Find("vbo_OrgServDeskDefns_DefnCustomFields");
                string custFieldId = CommonFunctions.GetIdFromMarkedObjectString(cfMarkedObject);
                DataRecord cfInstanceData = CustomFieldsDataProvider.GetCustomFieldByRef(PartitionId, custFieldId);

                // Get order and desk for field selected
                int fieldOrder = cfInstanceData.FindValue<int>("fieldOrder", 0);
                string deskID = cfInstanceData.FindValue<string>("deskID", "");

                // Get an order listing of all category internal ID and number
                // This call will send not only the custom fields in the selected desk but also the custom
                // fields created for the general category
                List<KeyValuePair<string, int>> orderedFields = CustomFieldsDataProvider.GetCustomFieldsOrdered(HermesHeader.PartitionId, deskID);

                // Ignore move down request if it is currently in the last position
                if (fieldOrder == orderedFields.Count)
                {
                    base.SetInteractionResponse(KS_RESPONSE_CODES.OK, false, false);
                    return;
                }

                // Hold all SQL updates
                Queue<NonQueryCommand> commands = new Queue<NonQueryCommand>();
                int fieldNumber = 1;
                // Go through the list and first find selected element
                for (int i = 0; i < orderedFields.Count - 1; i++)
                {
                    KeyValuePair<string, int> val = orderedFields[i];
                    // If this is the Selected element then create and update SQL for selected field
                    // and the element below (should be in correct possition)
                    if (String.Compare(val.Key, custFieldId, true) == 0)
                    {
                        // Swap selected field with field below it
                        commands.Enqueue(CustomFieldsDataProvider.UpdateFieldOrder(val.Key, HermesHeader.PartitionId, fieldNumber + 1));
                        commands.Enqueue(CustomFieldsDataProvider.UpdateFieldOrder(orderedFields[i + 1].Key, HermesHeader.PartitionId, fieldNumber));

                        // As swapped two elements, skip the one below
                        i++;
                        fieldNumber++;
                    }
                    else
                    {
                        // Update elemention only if it not in the correct position
                        if (val.Value != fieldNumber)
                            commands.Enqueue(CustomFieldsDataProvider.UpdateFieldOrder(val.Key, HermesHeader.PartitionId, fieldNumber));
                    }
                    fieldNumber++;
                }

                // Only send the SQL commands if there is at least one
                if (commands.Count > 0)
                    CommonFunctions.ProcessSqlCommandsInTransaction(commands);

                // Update Template Files for this desk
                SendMessageOneWay(string.Format("{0}|{1}", PartitionId, deskID), "ServiceDesk", "ServiceDesk.Common", "HandleTemplateFiles");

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

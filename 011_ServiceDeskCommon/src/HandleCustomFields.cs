/*
 * Reads one desk's custom fields and gives each field without a slot a free numbered column slot
 * for its data type, such as String3. It queues field-order fixes, slot saves, the desk's
 * select-column list and a column add for every slot number up to each type's highest. The queued
 * commands run in one transaction. When new slots were given, or the desk has no custom fields, it
 * then sends a one-way HandleTemplateFiles message with the same "partition|desk" data. Initialize
 * must run before Process because Process reads the two ids that Initialize parses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hermes;
using System.Data;
using Pridavex.AppFoundation;
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.Models;
using ServiceDesk.Common.DataAccess.CustomFields;
using ServiceDesk.Common.enums;
using ServiceDesk.Common.DataAccess.CustomFieldsValues;
using ServiceDesk.Common.DataAccess.Desks;
using ServiceDesk.Common.DataAccess;


namespace ServiceDesk.Common
{
    public class HandleCustomFields : TransactionGenericBase
    {

        /// <summary>
        /// Set by Initialize from the first and second '|' parts of the request data; Process uses
        /// both for its lookups and for the outgoing message.
        /// </summary>
        decimal PartitionId;
        decimal DeskId;
        

        #region HandleCustomFields
        /// <summary>
        /// Expects request data such as "5|12"; decimal.Parse throws if either part is missing or
        /// not numeric.
        /// </summary>
        public override bool Initialize()
        {
            string[] data = this.hermes.MTTransaction.Request.Data.Split('|');
            this.PartitionId = decimal.Parse(data[0]);
            this.DeskId = decimal.Parse(data[1]);
            
            return base.Initialize();
        }

        public override bool Process()
        {
            int maxIntCfvPosition = 0;
            int maxStringCfvPosition = 0;
            int maxBlobCfvPosition = 0;
            int maxDateCfvPosition = 0;
            int maxNumericCfvPosition = 0;
            int maxBoolCfvPosition = 0;
            var anyChanges = false;
            var commandQueue = new Queue<NonQueryCommand>();

            var desksCustomFields = CustomFieldsDataProvider.GetCustomFieldsByOrgServDesk(this.PartitionId, this.DeskId.ToString());
            // The loop below reads and changes these objects in list order, and that order also
            // becomes each field's FieldOrder.
            var cfList = JALDETROCustomField.BuildCustomFieldList(desksCustomFields);
            string customFieldsList = string.Empty;

            // Each pass adds one ", alias" entry to customFieldsList and raises the highest slot
            // seen for the field's type.
            for (int i = 0; i < cfList.Count; i++)
            {
                int position = 1;

                // Field orders become 1, 2, 3… in list order, so a list stored as 1, 3, 4 queues
                // updates for its second and third fields.
                if (cfList[i].FieldOrder != i + 1)
                {
                    // Update the field order to make sure that it is in the correct location.
                    commandQueue.Enqueue(CustomFieldsDataProvider.UpdateFieldOrder(cfList[i].Id, cfList[i].PartitionId, (i + 1)));
                }

                if (cfList[i].cfvPosition != 0) // The Custom Field already has a position associated.
                {
                    // The enum name minus its first four characters plus the slot gives the column
                    // name, so typeString at slot 3 gives "String3".
                    string fieldName = cfList[i].DataType.ToString().Substring(4) + cfList[i].cfvPosition;
                    
                    if (cfList[i].DataType == CustomFieldTypes.typeBlob)
                    {
                        // Blob columns are selected through the cfvb alias and all other types
                        // through cfv; the quoted alias is the field's reference name.
                        customFieldsList += string.Format(", cfvb.[{0}] as '{1}'", fieldName, EscapeAlias(cfList[i].FieldNameRef));    
                    }
                    else
                    {
                        customFieldsList += string.Format(", cfv.[{0}] as '{1}'", fieldName, EscapeAlias(cfList[i].FieldNameRef));
                    }
                    
                    switch (cfList[i].DataType)
                    {
                        case CustomFieldTypes.typeBlob:
                            maxBlobCfvPosition = Math.Max(maxBlobCfvPosition, cfList[i].cfvPosition);
                            break;
                        case CustomFieldTypes.typeBool:
                            maxBoolCfvPosition = Math.Max(maxBoolCfvPosition, cfList[i].cfvPosition);
                            break;
                        case CustomFieldTypes.typeDate:
                            maxDateCfvPosition = Math.Max(maxDateCfvPosition, cfList[i].cfvPosition);
                            break;
                        case CustomFieldTypes.typeInt:
                            maxIntCfvPosition = Math.Max(maxIntCfvPosition, cfList[i].cfvPosition);
                            break;
                        case CustomFieldTypes.typeNumeric:
                            maxNumericCfvPosition = Math.Max(maxNumericCfvPosition, cfList[i].cfvPosition);
                            break;
                        case CustomFieldTypes.typeString:
                            maxStringCfvPosition = Math.Max(maxStringCfvPosition, cfList[i].cfvPosition);
                            break;
                    }

                    // Fields that already have a slot queue no save and do not set anyChanges.
                    continue;
                }

                var sameTypeCustomFields = cfList.Where(cx => cx.DataType == cfList[i].DataType && cx.cfvPosition != 0).ToList().OrderBy(cx => cx.cfvPosition).ToList();

                // find an available cfvPosition
                // go through all used positions and find the gap
                if (sameTypeCustomFields.Count > 0) // one or more custom fields already exist
                {
                    // Finds the lowest free slot: with used slots 1, 2, 4 the loop passes 1 and 2
                    // and breaks at 4, leaving position 3; with 1, 2, 3 it ends at 4.
                    foreach (JALDETROCustomField cf in sameTypeCustomFields)
                    {
                        //For each position, is it equal to the cfvPosition, If so, move to the next position
                        if (cf.cfvPosition != position) break; // Wait, we found a gap, jump out of the loop
                        position++; // No gap, continue to the next position
                    }
                }
                cfList[i].cfvPosition = position;
                switch (cfList[i].DataType)
                {
                    case CustomFieldTypes.typeBlob:
                        maxBlobCfvPosition = Math.Max(maxBlobCfvPosition, position);
                        break;
                    case CustomFieldTypes.typeBool:
                        maxBoolCfvPosition = Math.Max(maxBoolCfvPosition, position);
                        break;
                    case CustomFieldTypes.typeDate:
                        maxDateCfvPosition = Math.Max(maxDateCfvPosition, position);
                        break;
                    case CustomFieldTypes.typeInt:
                        maxIntCfvPosition = Math.Max(maxIntCfvPosition, position);
                        break;
                    case CustomFieldTypes.typeNumeric:
                        maxNumericCfvPosition = Math.Max(maxNumericCfvPosition, position);
                        break;
                    case CustomFieldTypes.typeString:
                        maxStringCfvPosition = Math.Max(maxStringCfvPosition, position);
                        break;
                }

                // The slot and column name are saved for the field, and its select entry is added
                // just as for fields that already had a slot.
                string fieldNameToBeUsed = cfList[i].DataType.ToString().Substring(4) + position;

                // Save to KCSDCustomFieldValues
                commandQueue.Enqueue(CustomFieldsDataProvider.UpdateCFVValues(cfList[i].Id, cfList[i].PartitionId, position, fieldNameToBeUsed, cfList[i].DataType));
                if(cfList[i].DataType == CustomFieldTypes.typeBlob)
                {
                    customFieldsList += string.Format(", cfvb.[{0}] as '{1}'", fieldNameToBeUsed, EscapeAlias(cfList[i].FieldNameRef));    
                }
                else
                {
                    customFieldsList += string.Format(", cfv.[{0}] as '{1}'", fieldNameToBeUsed, EscapeAlias(cfList[i].FieldNameRef));
                }
                
                
                // Only newly given slots set anyChanges.
                if (!anyChanges)
                {
                    anyChanges = true;
                }
                
            }

            // A desk with no custom fields still triggers the template message.
            if (cfList.Count == 0)
            {
                anyChanges = true;
            }

            // Each entry starts with ", ", so the first two characters are removed; if no entry
            // was added, the desk's field list is not updated.
            if (customFieldsList.Length > 2)
            {
                customFieldsList = customFieldsList.Substring(2);
                commandQueue.Enqueue(DesksDataProvider.UpdateCustomFieldList(this.DeskId.ToString(), this.PartitionId.ToString(), customFieldsList));
            }
            
            #region Add blank columns that are needed.
            // One column add is queued for every number from 1 to the highest slot, not only for
            // slots given in this run.
            for (int i = 1; i <= maxStringCfvPosition; i++)
            {
                commandQueue.Enqueue(CustomFieldsValuesDataProvider.AddStringColumn("String" + i.ToString()));
            }

            for (int i = 1; i <= maxBlobCfvPosition; i++)
            {
                commandQueue.Enqueue(CustomFieldsValuesDataProvider.AddBlobColumn("Blob" + i.ToString()));
            }

            for (int i = 1; i <= maxNumericCfvPosition; i++)
            {
                commandQueue.Enqueue(CustomFieldsValuesDataProvider.AddNumericColumn("Numeric" + i.ToString()));
            }

            for (int i = 1; i <= maxIntCfvPosition; i++)
            {
                commandQueue.Enqueue(CustomFieldsValuesDataProvider.AddIntColumn("Int" + i.ToString()));
            }

            for (int i = 1; i <= maxDateCfvPosition; i++)
            {
                commandQueue.Enqueue(CustomFieldsValuesDataProvider.AddDateColumn("Date" + i.ToString()));
            }

            for (int i = 1; i <= maxBoolCfvPosition; i++)
            {
                commandQueue.Enqueue(CustomFieldsValuesDataProvider.AddBoolColumn("Bool" + i.ToString()));
            }

            if (commandQueue.Count > 0)
            {
                try
                {
                    // A failure is only logged: Process still returns true and still sends the
                    // template message when anyChanges is set.
                    CommonFunctions.ProcessSqlCommandsInTransaction(commandQueue);
                }
                catch (Exception ex)
                {
                    CommonFunctions.LogError(this.PartitionId, "Error processing commands {0}", new object[] { ex.ToString() });
                }
            }
            #endregion

            if (anyChanges) // save the desk template again
            {
                // Call handle template files if any changes found, once the new slots and
                // columns are saved.
                string savePath = this.PartitionId + @"|" + this.DeskId;
                // Sent after the commands have run, so the template step sees the new slots and
                // columns.
                this.SendMessageOneWay(savePath, "ServiceDesk", "ServiceDesk.Common", "HandleTemplateFiles");
            }
            return true;
        }

        /// <summary>
        /// The alias sits inside single quotes in the select list, so each ' becomes ''; a null
        /// name stays null.
        /// </summary>
        private static string EscapeAlias(string alias)
        {
            return alias == null ? null : alias.Replace("'", "''");
        }
        #endregion
    }
}

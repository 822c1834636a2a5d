/*
 * Moves each ticket's custom field values out of a serialized XML blob and into rows of the custom
 * fields values store, for one partition or for every partition with desks. Initialize sets bAll
 * or parses PartitionId. Process then runs HandleCustomFieldMigration once per partition and
 * overwrites the PartitionId field each time, because the migration reads its partition from that
 * field, not from a parameter. The migration first sends a HandleCustomFields message for each
 * desk. It then matches every field in each ticket's blob to the desk's field metadata and writes
 * plain values and blob values through two separate inserts that share one new id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Hermes;
using Pridavex.AppFoundation.Common;
using Pridavex.AppFoundation.Data;
using Pridavex.Model.Interaction;
using Pridavex.Model.ServiceDesk;
using ServiceDesk.Common.DataAccess.Common;
using ServiceDesk.Common.DataAccess.CustomFields;
using ServiceDesk.Common.DataAccess.CustomFieldsValues;
using ServiceDesk.Common.DataAccess.Desks;
using ServiceDesk.Common.Managers;

namespace ServiceDesk.Common
{
	public class HandleTicketCustomFieldMigration : TransactionGenericBase
	{
		private bool bAll = false;
		private decimal PartitionId;

		public override bool Initialize()
		{
			if (this.hermes.MTTransaction.Request.Data.Equals("All"))
			{
				this.bAll = true;
			}
			else
			{
				// Any data other than "All" must parse as a decimal partition id, or Initialize
				// throws.
				PartitionId = Decimal.Parse(this.hermes.MTTransaction.Request.Data);
			}

			return base.Initialize();
		}

        public override bool Process()
        {
            // One try covers all partitions, so an exception that escapes one partition's
            // migration stops the remaining partitions. It is logged under whichever PartitionId
            // was current at the time, and Process still returns true.
            try
            {
                if (this.bAll)
                {
                    DataObject partitions = DesksDataProvider.GetPartitionsWithDesks();
                    if (partitions == null)
                    {
                        return true;
                    }
                    
                    foreach (DataRecord partition in partitions.DataRecord)
                    {
                        // A record without partitionId sets PartitionId to -1, and the migration
                        // still runs with that value.
                        PartitionId = partition.FindValue<decimal>("partitionId", -1);
                        HandleCustomFieldMigration();
                    }
                }
                else
                {
                    HandleCustomFieldMigration();
                }
            }
            catch (Exception e)
            {
                CommonFunctions.LogException(PartitionId, e, "Error HandleTicketCustomFieldMigration");
            }
            return true;
        }

		protected void HandleCustomFieldMigration()
		{
			DataObject desks = DesksDataProvider.GetDesks(PartitionId);
			// A null result or an empty desk list leaves nothing to send or migrate for this
			// partition.
			if (desks == null || desks._DataRecord.Count() == 0)
			{
				return;
			}

			foreach (DataRecord desk in desks.DataRecord)
			{
				 // Desks whose id is missing are skipped. For the others the message data is
				 // "partition|desk": partition 3 and desk 12 give "3|12".
				 string tdmRef = desk.FindValue<string>("id", string.Empty);

                 if (!String.IsNullOrEmpty(tdmRef))
                 {
                     string data = String.Format("{0}|{1}", PartitionId, tdmRef);

                     base.SendMessage(data, "ServiceDesk", "ServiceDesk.Common", "HandleCustomFields");
                 }
				
			}

			// This second pass over the same desks does the migration itself. A desk with no field
			// metadata is skipped, since no field in its tickets could be matched to a target
			// column.
			foreach (DataRecord desk in desks.DataRecord)
			{
				string id = desk.FindValue<string>("id", string.Empty);

				if (String.IsNullOrEmpty(id))
					continue;

				DataObject fieldMetaDatas = CustomFieldsDataProvider.GetCustomFieldsByOrgServDesk(PartitionId,id);

				if (fieldMetaDatas == null)
					continue;

				DataObject serviceDeskTickets = CustomFieldsDataProvider.GetAllCustomFieldsForMigration(id);
				if (serviceDeskTickets != null)
				{
					foreach (DataRecord serviceDeskTicket in serviceDeskTickets.DataRecord)
					{
                        // A ticket with an empty blob has nothing to migrate. A missing ticket id
                        // gives ticketDataMapId 0.
                        string customFieldValue = serviceDeskTicket.FindValue<string>("customFields", String.Empty);

                        if (!String.IsNullOrEmpty(customFieldValue))
                        {
                            decimal ticketDataMapId = serviceDeskTicket.FindValue<decimal>("id", 0);

                            // The stored blob is deserialized as a CustomFieldValueCollection.
                            // Malformed XML is logged and the ticket is skipped, so the
                            // remaining tickets are still migrated.
                            var serializer = Pridavex.AppFoundation.Common.SerializationExtensions.GetXmlSerializer(typeof(CustomFieldValueCollection));

                            using (StringReader reader = new StringReader(customFieldValue))
                            {
                                CustomFieldValueCollection rc;
                                try
                                {
                                    rc = (CustomFieldValueCollection)serializer.Deserialize(reader);
                                }
                                catch (Exception ex)
                                {
                                    CommonFunctions.LogException(PartitionId, ex, "Error in custom fields for ticketid {0} DeskId {1}", ticketDataMapId, id);
                                    // The continue leaves the using block, which disposes the
                                    // reader, and moves on to the next ticket.
                                    continue;
                                }
                                // A collection with no Field list writes nothing for this ticket.
                                if (rc.Field != null)
                                {
                                    List<KeyValuePair<string, string>> customFieldsBlobs = new List<KeyValuePair<string, string>>();

                                    List<KeyValuePair<string, string>> customFields = new List<KeyValuePair<string, string>>();

                                    foreach (CustomField customField in rc.Field)
                                    {
                                        try
                                        {
                                            // Fields with an empty name or an empty value are
                                            // dropped, as are names that have no metadata record
                                            // on this desk.
                                            if (!String.IsNullOrEmpty(customField.fieldName) && !String.IsNullOrEmpty(customField.Value))
                                            {
                                                //Find the metadata for the custom field name
                                                DataRecord metaDataRecord = fieldMetaDatas.FindDataRecord("fieldNameRef", customField.fieldName);
                                                if (metaDataRecord != null)
                                                {
                                                    string cfvRef = metaDataRecord.FindValue<string>("cfvRef", string.Empty);

                                                    string fieldFormat = metaDataRecord.FindValue<string>("fieldFormat", string.Empty);

                                                    // The prefix of cfvRef picks the handling. A String
                                                    // value is cut to its first 200 characters, so a
                                                    // 250-character value keeps 200 and a 50-character
                                                    // value stays whole. Blob values go to the blob list
                                                    // untruncated, and anything else goes to the regular
                                                    // list.
                                                    string customFieldValueStr = cfvRef.StartsWith("String") ? customField.Value.Substring(0, Math.Min(customField.Value.Length, 200)) : customField.Value;

                                                    if (cfvRef.StartsWith("Blob"))
                                                    {
                                                        customFieldsBlobs.Add(new KeyValuePair<string, string>(cfvRef, customFieldValueStr));
                                                    }
                                                    else
                                                    {
                                                        if (fieldFormat.StartsWith("Date"))
                                                        {
                                                            // The value is parsed with the current culture and
                                                            // marked as UTC without shifting its clock time. It
                                                            // is then rewritten as yyyy-MM-ddTHH:mm:ss with no
                                                            // zone suffix. A value that does not parse throws
                                                            // into the catch below, and only this field is lost.
                                                            DateTime dateTime = DateTime.Parse(customFieldValueStr);
                                                            dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
                                                            customFieldValueStr = dateTime.ToString("yyyy-MM-ddTHH:mm:ss");
                                                        }

                                                        customFields.Add(new KeyValuePair<string, string>(cfvRef, customFieldValueStr));
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            // A per-field failure is logged, and the loop
                                            // continues with the next field of the same ticket.
                                            CommonFunctions.LogException(PartitionId, e, "Error in custom fields for ticketid {0} DeskId {1}", ticketDataMapId, id);
                                        }
                                    }

                                    // One id is drawn per ticket, even when both lists are empty.
                                    // The same id keys both the regular insert and the blob
                                    // insert.
                                    decimal customFieldsValuesId = GetKID();

                                    // The two inserts have separate handlers, so a failed regular
                                    // insert still lets the blob insert run, and the other way
                                    // round.
                                    try
                                    {
                                        if (customFields.Count > 0)
                                        {
                                            CustomFieldsValuesDataProvider.AddCustomFieldsValues(customFieldsValuesId, PartitionId, id, ticketDataMapId, customFields);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        CommonFunctions.LogException(PartitionId, e, "Error migrating custom fields for ticketid {0} DeskId {1}", ticketDataMapId, id);
                                    }

                                    try
                                    {
                                        if (customFieldsBlobs.Count > 0)
                                        {
                                            CustomFieldsValuesDataProvider.AddCustomFieldsValuesBlob(customFieldsValuesId, PartitionId, id, ticketDataMapId, customFieldsBlobs);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        CommonFunctions.LogException(PartitionId, e, "Error migrating blobs for ticketid {0} DeskId {1}", ticketDataMapId, id);
                                    }
                                }
                            }
                        }
					}

				}
			}
		}
	}
}

using System;
using System.Collections.Generic;
using Hermes;
using Pridavex.Model.Interaction;
using ServiceDesk.Common.DataAccess.CustomFields;
using ServiceDesk.Common.DataAccess.Desks;
using ServiceDesk.Common.DataAccess.ReportCenter;

namespace ServiceDesk.Common
{
    /// <summary>
    /// Job that (re)registers one desk's ticket data set in Report Center, the columns reports on the
    /// desk's tickets can use: the ticket's own columns and every custom field of the desk that has a
    /// storage column. Sent as an event ("partitionId|deskId") after custom fields change and by the
    /// upgrade sequence for every desk; the Report Center registration event that follows picks it up.
    /// </summary>
    public class HandleTicketDataSetDefinition : TransactionGenericBase
    {
        /// <summary>
        /// File path the data set is registered (and found again) under; {0} desk ref.
        /// </summary>
        public const string DataSetFilePath = @"ServiceDesk\Tickets\{0}";

        /// <summary>
        /// The ticket columns every desk's data set starts with: registration id, column, caption.
        /// </summary>
        private static readonly string[][] TicketColumns =
        {
            new[] { "ref", "kasadmin.SDIncident.ref", "Ticket" },
            new[] { "sdSummary", "kasadmin.SDIncident.sdSummary", "Summary" },
            new[] { "creationDateTime", "kasadmin.SDIncident.creationDateTime", "Created" },
            new[] { "incidentClosedFlag", "kasadmin.SDIncident.incidentClosedFlag", "Closed" },
            new[] { "closedDateTime", "kasadmin.SDIncident.closedDateTime", "Closed Date" },
            new[] { "categoryFullText", "kasadmin.SDIncident.categoryFullText", "Category" },
        };

        private decimal PartitionId;
        private decimal DeskId;

        public override bool Initialize()
        {
            // Data is "partitionId|deskId"; anything else throws here.
            string[] data = hermes.MTTransaction.Request.Data.Split('|');
            PartitionId = decimal.Parse(data[0]);
            DeskId = decimal.Parse(data[1]);
            return base.Initialize();
        }

        public override bool Process()
        {
            try
            {
                DataRecord desk = DesksDataProvider.GetDesk(PartitionId, DeskId);
                if (desk == null)
                {
                    CommonFunctions.LogWarn(PartitionId, "HandleTicketDataSetDefinition: no desk {0}", new object[] { DeskId });
                    return true;
                }
                string deskRef = desk.FindValue("ref", string.Empty);

                var columns = new List<string[]>(TicketColumns);
                DataObject customFields = CustomFieldsDataProvider.GetCustomFieldsByOrgServDesk(PartitionId, DeskId.ToString());
                if (customFields != null)
                {
                    foreach (DataRecord field in customFields.DataRecord)
                    {
                        // A field without a storage column (HandleCustomFields has not run yet) has
                        // nothing to report on.
                        string cfvRef = field.FindValue("cfvRef", string.Empty);
                        if (string.IsNullOrEmpty(cfvRef))
                            continue;
                        string fieldName = field.FindValue("fieldNameRef", string.Empty);
                        string caption = field.FindValue("caption", string.Empty);
                        string table = cfvRef.StartsWith("Blob") ? "JALDETRO.CustomFieldsValuesBlob" : "JALDETRO.CustomFieldsValues";
                        columns.Add(new[] { "cf" + fieldName, table + "." + cfvRef, string.IsNullOrEmpty(caption) ? fieldName : caption });
                    }
                }

                ReportCenterDataProvider.SaveTicketDataSet(PartitionId, string.Format(DataSetFilePath, deskRef),
                    "Service Desk Tickets - " + deskRef, "ServiceDesk.Tickets." + deskRef, columns);
            }
            catch (Exception ex)
            {
                CommonFunctions.LogException(PartitionId, ex, "Error registering the ticket data set of DeskId {0}", DeskId);
            }
            return true;
        }
    }
}

/*
 * Fetches an incident's general row, with its category, priority, severity and status, by
 * partition and incident reference using a parameterized text query. The constructor stores both
 * inputs as command parameters through the properties, which add a parameter on first set and
 * update it after that. The left outer join keeps the incident row even when no joined row exists,
 * and leaves those four columns null.
 */
using System;
using System.Linq;

using Pridavex.AppFoundation.Data;
using System.Data;
using Pridavex.AppFoundation.Common;

using Pridavex.Model.Interaction;

namespace Pridavex.Reporting.ServiceDesk
{
    internal class SelectIncidentGeneralRowByRef : SelectCommand
    {
        protected override void Initialize()
        {
            // Unlike the lookup commands, no label or value columns are named here; the query
            // returns whole rows matching both partition and reference.
            CommandType = CommandType.Text;
            // Both filters are bound from @PartitionID and @IncidentRef, so the reference is never
            // spliced into the SQL text.
            BaseSqlStatement = "SELECT i.ID, i.REF, i.PartitionId, i.Description, i.Summary, ij.Category, ij.Priority, ij.Severity, ij.Status\r\n" +
                                            "             FROM kasadmin.vbo_SDIncidents_General AS i\r\n" +
                                            "             LEFT OUTER JOIN kasadmin.SDIncidentJoined as ij ON i.ID=ij.ID\r\n" +
                                            "             WHERE i.PartitionId = @PartitionID AND i.Ref = @IncidentRef";
        }

        public SelectIncidentGeneralRowByRef(decimal partitionId, string incidentRef)
        {
            // The setters below create both parameters during construction.
            PartitionID = partitionId;
            IncidentRef = incidentRef;
        }

        public decimal PartitionID
        {
            get
            {
                if (baseCommand.Parameters.Contains("@PartitionID"))
                {
                    return Convert.ToDecimal(baseCommand.Parameters["@PartitionID"].Value);
                }
                // An unset partition reads as 0.
                return 0;
            }

            set
            {
                if (baseCommand.Parameters.Contains("@PartitionID"))
                {
                    baseCommand.Parameters["@PartitionID"].Value = value;
                }
                else
                {
                    baseCommand.Parameters.Add("@PartitionID", SqlDbType.Decimal, 26).Value = value;
                }
            }
        }

        public string IncidentRef
        {
            get
            {
                if (baseCommand.Parameters.Contains("@IncidentRef"))
                {
                    // Casts the stored value straight to string; null is returned only when the
                    // parameter was never added.
                    return (string)baseCommand.Parameters["@IncidentRef"].Value;
                }
                return null;
            }

            set
            {
                if (baseCommand.Parameters.Contains("@IncidentRef"))
                {
                    baseCommand.Parameters["@IncidentRef"].Value = value;
                }
                else
                {
                    // Added as NVarChar with no explicit size on first set.
                    baseCommand.Parameters.Add("@IncidentRef", SqlDbType.NVarChar).Value = value;
                }
            }
        }

    };
}

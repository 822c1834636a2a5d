/*
 * Lists incident assignees by calling a stored procedure that returns label and value rows, given
 * a partition, service desk, admin, language and scope. The constructor writes all five values
 * into parameters on baseCommand through the properties. Those properties add each parameter on
 * its first set and overwrite it on later sets. Getters fall back to 0 when a parameter is
 * missing. Only the service desk id has special handling: 0 goes to the database as DBNull and
 * comes back as 0, while the other ids pass 0 through unchanged.
 */
using System;
using System.Linq;

using Pridavex.AppFoundation.Data;
using System.Data;
using Pridavex.AppFoundation.Common;

using Pridavex.Model.Interaction;

namespace Pridavex.Reporting.ServiceDesk
{
    internal class SelectIncidentAssignees : SelectCommand
    {
        /// <summary>
        /// Runs the named procedure as a stored procedure; Label and Value are the result columns
        /// for each entry's text and key.
        /// </summary>
        protected override void Initialize()
        {
            CommandType = CommandType.StoredProcedure;
            BaseSqlStatement = "kasadmin.sp_Lookup_PoolsInScopeAndUsersWithinAdminGroup";
            DisplayColumnName = "Label";
            ValueColumnName = "Value";
        }

        /// <summary>
        /// Each assignment goes through a setter below, which creates the matching @ parameter on
        /// baseCommand the first time.
        /// </summary>
        public SelectIncidentAssignees(decimal partitionId, decimal serviceDeskId, int adminId, int langId, decimal scopeId)
        {
            PartitionID = partitionId;
            AdminId = adminId;
            LangId = langId;
            ScopeId = scopeId;
            ServiceDeskId = serviceDeskId;
        }

        public decimal PartitionID
        {
            get
            {
                // A missing parameter reads as 0 rather than throwing.
                if (baseCommand.Parameters.Contains("@PartitionID"))
                {
                    return Convert.ToDecimal(baseCommand.Parameters["@PartitionID"].Value);
                }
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
                    // Added with an explicit size of 26, which the other decimal parameters in
                    // this class do not get.
                    baseCommand.Parameters.Add("@PartitionID", SqlDbType.Decimal, 26).Value = value;
                }
            }
        }

        public int AdminId
        {
            get
            {
                // AdminId reads as 0 when unset, the same as the other integer parameters.
                if (baseCommand.Parameters.Contains("@AdminId"))
                {
                    return Convert.ToInt32(baseCommand.Parameters["@AdminId"].Value);
                }
                return 0;
            }

            set
            {
                if (baseCommand.Parameters.Contains("@AdminId"))
                {
                    baseCommand.Parameters["@AdminId"].Value = value;
                }
                else
                {
                    // Created only once; later sets overwrite the value in place.
                    baseCommand.Parameters.Add("@AdminId", SqlDbType.Int).Value = value;
                }
            }
        }

        public int LangId
        {
            get
            {
                if (baseCommand.Parameters.Contains("@LangId"))
                {
                    // Language id follows the same add-or-update pattern, typed as Int.
                    return Convert.ToInt32(baseCommand.Parameters["@LangId"].Value);
                }
                return 0;
            }

            set
            {
                if (baseCommand.Parameters.Contains("@LangId"))
                {
                    baseCommand.Parameters["@LangId"].Value = value;
                }
                else
                {
                    baseCommand.Parameters.Add("@LangId", SqlDbType.Int).Value = value;
                }
            }
        }

        public decimal ScopeId
        {
            get
            {
                // ScopeId passes 0 through as a real value; only ServiceDeskId maps 0 to DBNull.
                if (baseCommand.Parameters.Contains("@ScopeId"))
                {
                    return Convert.ToDecimal(baseCommand.Parameters["@ScopeId"].Value);
                }
                return 0;
            }

            set
            {
                if (baseCommand.Parameters.Contains("@ScopeId"))
                {
                    baseCommand.Parameters["@ScopeId"].Value = value;
                }
                else
                {
                    baseCommand.Parameters.Add("@ScopeId", SqlDbType.Decimal).Value = value;
                }
            }
        }

        public decimal ServiceDeskId
        {
            get
            {
                // Checks for DBNull so a desk id stored as null reads back as 0 instead of making
                // Convert.ToDecimal throw.
                if (baseCommand.Parameters.Contains("@ServiceDeskId") && baseCommand.Parameters["@ServiceDeskId"].Value != DBNull.Value)
                {
                    return Convert.ToDecimal(baseCommand.Parameters["@ServiceDeskId"].Value);
                }
                return 0;
            }

            set
            {
                object val;
                // Example: serviceDeskId 0 is sent as DBNull, and serviceDeskId 5 is sent as 5.
                if (value == 0)
                {
                    val = DBNull.Value;
                }
                else
                {
                    val = value;
                }
                // Reuses an existing parameter, so repeated sets never add a duplicate
                // @ServiceDeskId.
                if (baseCommand.Parameters.Contains("@ServiceDeskId"))
                {
                    baseCommand.Parameters["@ServiceDeskId"].Value = val;
                }
                else
                {
                    baseCommand.Parameters.Add("@ServiceDeskId", SqlDbType.Decimal).Value = val;
                }
            }
        }

    };
}

/*
 * Looks up service desk category choices by running a stored procedure whose rows give a label and
 * a value for each entry. The constructor fills four parameters through the properties below. Each
 * property keeps its value only as a parameter on baseCommand: it adds the parameter on first set
 * and overwrites it after that, so there is no separate field. Getters return 0 when the parameter
 * has not been added. A service desk definition id of 0 is sent to the database as DBNull and read
 * back as 0.
 */
using System;
using System.Linq;

using Pridavex.AppFoundation.Data;
using System.Data;
using Pridavex.AppFoundation.Common;

using Pridavex.Model.Interaction;

namespace Pridavex.Reporting.ServiceDesk
{
    internal class SelectCategoryFilters : SelectCommand
    {
        /// <summary>
        /// Sets the command type, the procedure to call, and the result columns that hold each
        /// entry's label and value.
        /// </summary>
        protected override void Initialize()
        {
            CommandType = CommandType.StoredProcedure;
            BaseSqlStatement = "kasadmin.sp_Lookup_SDCategory";
            DisplayColumnName = "Label";
            ValueColumnName = "Value";
        }

        /// <summary>
        /// Assigning through the properties is what creates the command parameters, one per
        /// property.
        /// </summary>
        public SelectCategoryFilters(decimal partitionId, decimal orgServDeskDefnId, decimal scopeId, int langId )
        {
            PartitionID = partitionId;
            OrgServDeskDefnId = orgServDeskDefnId;
            ScopeId = scopeId;
            LangId = langId;
        }

        public decimal PartitionID
        {
            get
            {
                // Reading before any set returns 0 instead of failing on a missing parameter.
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
                    // Declared as Decimal with a size of 26; the other decimal parameters in this
                    // class are added without a size.
                    baseCommand.Parameters.Add("@PartitionID", SqlDbType.Decimal, 26).Value = value;
                }
            }
        }

        public decimal OrgServDeskDefnId
        {
            get
            {
                // The DBNull check makes the getter undo the setter, so a stored DBNull reads back
                // as 0 rather than reaching Convert.ToDecimal.
                if (baseCommand.Parameters.Contains("@OrgServDeskDefnId") && baseCommand.Parameters["@OrgServDeskDefnId"].Value != DBNull.Value)
                {
                    return Convert.ToDecimal(baseCommand.Parameters["@OrgServDeskDefnId"].Value);
                }
                return 0;
            }

            set
            {
                object val;
                // Zero stands for no service desk. Example: setting 0 stores DBNull, and setting
                // 12 stores 12.
                if (value == 0)
                {
                    val = DBNull.Value;
                }
                else
                {
                    val = value;
                }
                if (baseCommand.Parameters.Contains("@OrgServDeskDefnId"))
                {
                    baseCommand.Parameters["@OrgServDeskDefnId"].Value = val;
                }
                else
                {
                    // Added only on first set; later sets reuse this parameter, so it is never
                    // duplicated.
                    baseCommand.Parameters.Add("@OrgServDeskDefnId", SqlDbType.Decimal).Value = val;
                }
            }
        }

        public decimal ScopeId
        {
            get
            {
                // Unlike OrgServDeskDefnId, a 0 here is sent as a real 0, not DBNull.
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

        public int LangId
        {
            get
            {
                // Same add-or-update pattern as the other parameters, typed as Int; unset reads as
                // 0.
                if (baseCommand.Parameters.Contains("@LangId"))
                {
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
    };
}

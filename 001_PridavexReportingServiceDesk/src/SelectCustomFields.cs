/*
 * Lists a service desk's custom fields in FieldOrder order. It uses a text query whose rows give a
 * Caption to show and an id as the value. Both constructor arguments are stored as command
 * parameters through the properties, which add the parameter on first set and update it after
 * that. A service desk id of 0 is stored as DBNull and read back as 0.
 */
using System;
using System.Linq;

using Pridavex.AppFoundation.Data;
using System.Data;
using Pridavex.AppFoundation.Common;

using Pridavex.Model.Interaction;

namespace Pridavex.Reporting.ServiceDesk
{
    internal class SelectCustomFields : SelectCommand
    {
        /// <summary>
        /// A text command runs the statement as written, with its @ placeholders bound from the
        /// parameters on baseCommand.
        /// </summary>
        protected override void Initialize()
        {
            CommandType = CommandType.Text;
            BaseSqlStatement = "SELECT * FROM JALDETRO.CustomFields WHERE deskID=@serviceDeskID ORDER BY FieldOrder";
            DisplayColumnName = "Caption";
            ValueColumnName = "id";
        }

        public SelectCustomFields(decimal serviceDeskId, int roleId)
        {
            // These assignments go through the setters, so both parameters exist once construction
            // finishes.
            ServiceDeskId = serviceDeskId;
            RoleId = roleId;
        }

        public decimal ServiceDeskId
        {
            get
            {
                // The DBNull check lets a desk id stored as null read back as 0 instead of
                // reaching Convert.ToDecimal.
                if (baseCommand.Parameters.Contains("@ServiceDeskId") && baseCommand.Parameters["@ServiceDeskId"].Value != DBNull.Value)
                {
                    return Convert.ToDecimal(baseCommand.Parameters["@ServiceDeskId"].Value);
                }
                return 0;
            }

            set
            {
                object val;
                // Example: 0 is stored as DBNull and the getter returns 0 for it, while 7 is
                // stored and read back as 7.
                if (value == 0)
                {
                    val = DBNull.Value;
                }
                else
                {
                    val = value;
                }
                // Reuses an existing parameter, so repeated sets never add a second one.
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

        public int RoleId
        {
            get
            {
                // Returns 0 when RoleId has never been set.
                if (baseCommand.Parameters.Contains("@RoleId"))
                {
                    return Convert.ToInt32(baseCommand.Parameters["@RoleId"].Value);
                }
                return 0;
            }

            set
            {
                if (baseCommand.Parameters.Contains("@RoleId"))
                {
                    baseCommand.Parameters["@RoleId"].Value = value;
                }
                else
                {
                    // Typed as Int and passed through as is, with 0 sent as 0.
                    baseCommand.Parameters.Add("@RoleId", SqlDbType.Int).Value = value;
                }
            }
        }
    };
}

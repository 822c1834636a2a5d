/*
 * Lists the service desk definitions a scope may access, showing each desk's ref and using its id
 * as the value. The text query calls dbo.fn_ScopeCanAccessSD for each row, passing the session and
 * scope ids plus the row's own ref and partition, and keeps rows where it returns 1. Both ids are
 * stored as command parameters through the properties, which add them on first set and overwrite
 * them after that.
 */
using System;
using System.Linq;

using Pridavex.AppFoundation.Data;
using System.Data;
using Pridavex.AppFoundation.Common;

using Pridavex.Model.Interaction;

namespace Pridavex.Reporting.ServiceDesk
{
    internal class SelectServiceDesk : SelectCommand
    {
        protected override void Initialize()
        {
            CommandType = CommandType.Text;
            // The access check runs inside the query, so which rows come back depends on the
            // session and scope passed in.
            BaseSqlStatement = "SELECT * FROM kasadmin.orgServDeskDefn WHERE dbo.fn_ScopeCanAccessSD(@sessionID, @scopeID, ref, partitionId)=1";
            DisplayColumnName = "ref";
            ValueColumnName = "id";
        }

        /// <summary>
        /// The argument order is scope first, then session.
        /// </summary>
        public SelectServiceDesk(decimal scopeID, decimal sessionID)
        {
            ScopeId = scopeID;
            SessionID = sessionID;
        }

        public decimal SessionID
        {
            get
            {
                // Returns 0 until SessionID has been set.
                if (baseCommand.Parameters.Contains("@SessionID"))
                {
                    return Convert.ToDecimal(baseCommand.Parameters["@SessionID"].Value);
                }
                return 0;
            }

            set
            {
                if (baseCommand.Parameters.Contains("@SessionID"))
                {
                    baseCommand.Parameters["@SessionID"].Value = value;
                }
                else
                {
                    // Added with a size of 26 on first set.
                    baseCommand.Parameters.Add("@SessionID", SqlDbType.Decimal, 26).Value = value;
                }
            }
        }


        public decimal ScopeId
        {
            get
            {
                if (baseCommand.Parameters.Contains("@ScopeId"))
                {
                    return Convert.ToDecimal(baseCommand.Parameters["@ScopeId"].Value);
                }
                return 0;
            }

            set
            {
                // Unlike SessionID, ScopeId is added without a size.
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

    };
}

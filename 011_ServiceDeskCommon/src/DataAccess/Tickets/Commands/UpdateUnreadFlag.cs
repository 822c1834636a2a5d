using System;
using System.Collections.Generic;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Tickets.Commands
{
    /// <summary>
    /// Marks tickets unread ('N') or read ('Y') for every user who has a read flag on them. The
    /// tickets are given by their refs, comma separated.
    /// </summary>
    public class UpdateUnreadFlag : NonQueryCommand
    {
        public UpdateUnreadFlag(string allRefsToUpdate, bool unread, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            baseCommand.Parameters.AddWithValue("@readFlag", unread ? "N" : "Y");

            // Each ref gets its own parameter, e.g. "T1, T2" gives @ref0='T1' and @ref1='T2'.
            List<string> refParams = new List<string>();
            if (allRefsToUpdate != null)
            {
                foreach (string incidentRef in allRefsToUpdate.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (incidentRef.Trim().Length == 0)
                        continue;
                    string paramName = "@ref" + refParams.Count;
                    baseCommand.Parameters.AddWithValue(paramName, incidentRef.Trim());
                    refParams.Add(paramName);
                }
            }

            BaseSqlStatement = "UPDATE kasadmin.SDIncidentRead SET readFlag = @readFlag";

            // No refs match no ticket.
            BaseWhereSqlStatement = refParams.Count == 0
                ? "1 = 0"
                : "partitionId = @partitionID AND sdIncidentFK IN (SELECT id FROM kasadmin.SDIncident WHERE partitionId = @partitionID AND ref IN (" + string.Join(", ", refParams) + "))";
        }
    }
}

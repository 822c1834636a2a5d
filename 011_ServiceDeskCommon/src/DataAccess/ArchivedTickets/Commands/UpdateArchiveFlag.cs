/*
 * Sets or clears the archive flag on a comma-separated list of incidents within one partition,
 * binding each ID as its own parameter rather than placing it in the SQL text.
 */
using System;
using System.Collections.Generic;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ArchivedTickets.Commands
{
    public class UpdateArchiveFlag : NonQueryCommand
    {
        public UpdateArchiveFlag(decimal partitionID, string ids, bool archive)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);
            if (archive)
            {
                baseCommand.Parameters.AddWithValue("@archive", "Y");
            }
            else
            {
                baseCommand.Parameters.AddWithValue("@archive", "N");
            }

            const string SQLStatement = "update kasadmin.sdincident " +
                                        "                                    set sdArchieveFlag = @archive";

            //each id of the list gets its own parameter
            List<string> idParams = new List<string>();
            if (ids != null)
            {
                // Empty entries are dropped and each ID is trimmed: "12, 15,,20" gives @id0='12',
                // @id1='15', @id2='20' and the clause id in (@id0,@id1,@id2). With null or empty
                // ids the list stays empty and the clause reads id in ().
                foreach (string id in ids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string paramName = "@id" + idParams.Count;
                    baseCommand.Parameters.AddWithValue(paramName, id.Trim());
                    idParams.Add(paramName);
                }
            }
            string whereClause = "id in (" + string.Join(",", idParams) + ") and partitionid = @partitionid";

            BaseSqlStatement = SQLStatement;
            BaseWhereSqlStatement = whereClause;

        }

    }
}

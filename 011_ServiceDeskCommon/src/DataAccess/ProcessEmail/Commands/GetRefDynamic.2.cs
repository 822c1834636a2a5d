/*
 * Looks up a value in a caller-named table and column for one service desk definition, returning
 * that column where it equals value.
 */
using System;

using System.Data.SqlClient;
using System.Text.RegularExpressions;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetRefDynamic : SelectCommand
    {
        public GetRefDynamic(string table, string column, string value, decimal orgServiceDesk)
        {
            baseCommand.Parameters.AddWithValue("@value", value);
            baseCommand.Parameters.AddWithValue("@defn", orgServiceDesk);

            string safeTable = SafeIdentifier(table);
            string safeColumn = SafeIdentifier(column);

            BaseSqlStatement = "SELECT " + safeColumn + " FROM " + safeTable;
            BaseWhereSqlStatement = safeColumn + " =@value  AND orgServDeskDefnFK=@defn";

        }

        private static string SafeIdentifier(string name)
        {
            // Every character other than word characters and dots is removed, so 'core.org Loc-1'
            // becomes 'core.orgLoc1' and a null name becomes empty.
            return Regex.Replace(name ?? string.Empty, @"[^\w\.]", string.Empty);
        }

    }
}

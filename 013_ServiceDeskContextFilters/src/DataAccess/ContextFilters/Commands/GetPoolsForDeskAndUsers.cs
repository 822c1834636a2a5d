/*
 * Finds the distinct pool references on a desk that include any of a list of users, all within one
 * partition. SplitUserList turns the list string into values, and each value is bound as its own
 * numbered @userRef parameter in the IN clause.
 */
using System.Collections.Generic;
using System.Text;
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.ContextFilters.DataAccess.ContextFilters.Commands
{
    public class GetPoolsForDeskAndUsers : SelectCommand
    {
        public GetPoolsForDeskAndUsers(decimal partitionId, string userlist, decimal deskId)
        {
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
            baseCommand.Parameters.AddWithValue("@deskId", deskId);
            List<string> userRefs = SplitUserList(userlist);
            List<string> userParams = new List<string>();
            for (int i = 0; i < userRefs.Count; i++)
            {
                userParams.Add("@userRef" + i);
                baseCommand.Parameters.AddWithValue("@userRef" + i, userRefs[i]);
            }
            // With no users the clause becomes in(NULL), which matches no partner user, so the
            // query returns no pools.
            string userParamList = userParams.Count > 0 ? string.Join(",", userParams.ToArray()) : "NULL";
            BaseSqlStatement = @"
                select distinct sdp.poolref from kasadmin.sdpooluser sdpu
	            inner join kasadmin.SDPool sdp on sdpu.sdPoolFK = sdp.id
	            where sdpu.partnerUserFK in (select id from dbo.partneruser paUser where paUser.ref in("+ userParamList + ") and paUser.partitionid = @partitionId )" +
@"
	            and sdp.orgServDeskDefnFK = @deskId and sdpu.partitionid = @partitionId";
            
	  }

        /// <summary>
        /// Splits a comma-separated list whose items may be single-quoted, optionally with an N
        /// prefix. For example, N'a b', c becomes [a b, c]. Null or empty input gives an empty
        /// list.
        /// </summary>
        private static List<string> SplitUserList(string userlist)
        {
            List<string> values = new List<string>();
            if (string.IsNullOrEmpty(userlist))
            {
                return values;
            }
            StringBuilder current = new StringBuilder();
            bool inQuotes = false;
            bool hasValue = false;
            for (int i = 0; i < userlist.Length; i++)
            {
                char c = userlist[i];
                if (c == '\'')
                {
                    // Inside quotes, a doubled quote stands for one literal quote, and the second
                    // one is skipped by advancing i.
                    if (inQuotes && i + 1 < userlist.Length && userlist[i + 1] == '\'')
                    {
                        current.Append(c);
                        i++;
                    }
                    else
                    {
                        inQuotes = !inQuotes;
                        // Opening a quote marks a value, so '' on its own yields an empty-string
                        // item.
                        hasValue = true;
                    }
                }
                else if (inQuotes)
                {
                    current.Append(c);
                }
                else if (c == ',')
                {
                    // Empty items, as in a,,b, are dropped.
                    if (hasValue)
                    {
                        values.Add(current.ToString());
                    }
                    current.Length = 0;
                    hasValue = false;
                }
                else if (!char.IsWhiteSpace(c) && !((c == 'N' || c == 'n') && i + 1 < userlist.Length && userlist[i + 1] == '\''))
                {
                    current.Append(c);
                    hasValue = true;
                }
            }
            if (hasValue)
            {
                values.Add(current.ToString());
            }
            return values;
        }

    }
}

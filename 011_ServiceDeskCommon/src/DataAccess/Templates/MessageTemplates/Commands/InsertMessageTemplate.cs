/*
 * Inserts one row into kasadmin.SDTemplate from twelve caller-supplied values, including id,
 * tranId and effId. No value is generated inside the statement.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Templates.MessageTemplates.Commands
{
    public class InsertMessageTemplate : NonQueryCommand
    {
        public InsertMessageTemplate(decimal id, string REF, decimal partitionid, decimal tranId, decimal effId, int status, char hasUserData, string rowDesc, string sdTo, string sdFrom, string sdSubj, string sdBody)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@ref", REF);
            baseCommand.Parameters.AddWithValue("@partitionid", partitionid);
            baseCommand.Parameters.AddWithValue("@tranId", tranId);
            baseCommand.Parameters.AddWithValue("@effId", effId);
            baseCommand.Parameters.AddWithValue("@status", status);
            baseCommand.Parameters.AddWithValue("@hasUserData", hasUserData);
            baseCommand.Parameters.AddWithValue("@rowDesc", rowDesc);
            baseCommand.Parameters.AddWithValue("@sdTo", sdTo);
            baseCommand.Parameters.AddWithValue("@sdFrom", sdFrom);
            baseCommand.Parameters.AddWithValue("@sdSubj", sdSubj);
            baseCommand.Parameters.AddWithValue("@sdBody", sdBody);

            // The column list and the values list follow the same order, with one named parameter
            // per column. Adding a column means extending both lists and adding a matching
            // parameter above.
            BaseSqlStatement = @"insert into kasadmin.SDTemplate (id, ref, partitionid, tranId, effId, status, hasUserData, rowDesc, sdTo, sdFrom, sdSubj, sdBody)
                                    values (@id, @ref, @partitionid, @tranId, @effId, @status, @hasUserData, @rowDesc, @sdTo, @sdFrom, @sdSubj, @sdBody)";
        }
    }
}

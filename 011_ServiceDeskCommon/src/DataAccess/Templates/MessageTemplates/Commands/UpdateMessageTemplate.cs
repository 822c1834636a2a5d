/*
 * Updates kasadmin.SDTemplate rows chosen by id alone. One constructor rewrites every column
 * except id from the caller's values. The other changes only ref and leaves the template's content
 * as it is.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Templates.MessageTemplates.Commands
{
    public class UpdateMessageTemplate : NonQueryCommand
    {
        public UpdateMessageTemplate(decimal id, string REF, decimal partitionid, decimal tranId, decimal effId, int status, char hasUserData, string rowDesc, string sdTo, string sdFrom, string sdSubj, string sdBody)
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

            // id only selects the row and is never in the SET list. partitionid is overwritten
            // like any other column, so the caller must pass the row's current partition to keep
            // the row in that partition.
            BaseSqlStatement = @"Update kasadmin.SDTemplate Set 
                                    ref=@ref, 
                                    partitionid=@partitionid, 
                                    tranId=@tranId, 
                                    effId=@effId, 
                                    status=@status, 
                                    hasUserData=@hasUserData, 
                                    rowDesc=@rowDesc, 
                                    sdTo=@sdTo, 
                                    sdFrom=@sdFrom, 
                                    sdSubj=@sdSubj, 
                                    sdBody=@sdBody
                                where id = @id";
        }

        /// <summary>
        /// Sets only ref and leaves all other columns as they were, including tranId and effId. The
        /// row is found by id with no partition condition.
        /// </summary>
        public UpdateMessageTemplate(decimal id, string REF)
        {
            baseCommand.Parameters.AddWithValue("@id", id);
            baseCommand.Parameters.AddWithValue("@ref", REF);

            BaseSqlStatement = @"Update kasadmin.SDTemplate Set 
                                    ref=@ref
                                where id = @id";
        }
    }
}

/*
 * Deletes the message-template rows whose ref matches within one partition. Both conditions are
 * required, so the same ref in another partition is left alone.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Templates.MessageTemplates.Commands
{
    public class DeleteMessageTemplate : NonQueryCommand
    {
        public DeleteMessageTemplate(string REF, decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@ref", REF);
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            BaseSqlStatement = "delete from kasadmin.SDTemplate";

            BaseWhereSqlStatement = "partitionID = @partitionID and ref = @ref";
        }
    }
}

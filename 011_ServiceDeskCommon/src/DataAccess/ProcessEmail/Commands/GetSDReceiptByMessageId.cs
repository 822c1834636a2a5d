/*
 * Finds a kasadmin.SDReceipt row by its REF, given as the message id, and returns its ID with the
 * linked SDINCIDENTREF and SDINCIDENTFK; the filter is kept apart in BaseWhereSqlStatement.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetSDReceiptByMessageId : SelectCommand
    {
        public GetSDReceiptByMessageId(string msgId)
        {
            BaseSqlStatement = "SELECT ID, SDINCIDENTREF, SDINCIDENTFK FROM kasadmin.SDReceipt WITH(NOLOCK) ";
            baseCommand.Parameters.AddWithValue("@MessageId", msgId);
            
            BaseWhereSqlStatement = "REF=@MessageId";
        }
    }
}

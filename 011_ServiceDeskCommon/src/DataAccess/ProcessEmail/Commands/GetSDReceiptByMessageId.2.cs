/*
 * Reads all columns of the kasadmin.sdReceipts rows carrying one message id;
 * ProcessEmailDataProvider.DuplicateMessageId reads SDINCIDENTFK, SDINCIDENTREF and ID from the
 * result.
 */
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;


namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetSDReceiptByMessageId : Pridavex.AppFoundation.Data.SelectCommand
    {
 
        public GetSDReceiptByMessageId(string msgId)
        {
           
            baseCommand.Parameters.AddWithValue("@msgId", msgId);
            
            BaseSqlStatement = @"SELECT * FROM kasadmin.sdReceipts WITH(NOLOCK)  WHERE messageId = @msgId";
        }


    }
}

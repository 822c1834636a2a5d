/*
 * Deletes rows from kasadmin.sdReceipts, with one constructor removing the receipts of a single
 * message id and the other purging by age.
 */
using System;

using System.Data;
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;


namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class DelSDReceipt : NonQueryCommand
    {
 
        public DelSDReceipt(string MessageId)
        {
            
            CommandType = CommandType.Text;

            baseCommand.Parameters.AddWithValue("@MessageId", MessageId);
            BaseSqlStatement = @"DELETE FROM kasadmin.sdReceipts WHERE messageId=@MessageId";
        }


        public DelSDReceipt(DateTime when)
        {

            baseCommand.Parameters.AddWithValue("@removeDate", when);

            // The comparison is strict, so a receipt stamped exactly at when is kept.
            BaseSqlStatement = "DELETE FROM kasadmin.sdReceipts Where dtstamp < @removeDate";
           
        }
       

    }
}

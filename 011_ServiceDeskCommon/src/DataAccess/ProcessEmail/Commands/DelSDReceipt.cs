/*
 * Deletes rows from kasadmin.sdReceipt, either by the message id stored in REF or by age.
 */
using Pridavex.AppFoundation.Data;
namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    internal class DelSDReceipt : NonQueryCommand
    {
        public DelSDReceipt(string MessageId)
        {
            BaseSqlStatement = "DELETE FROM kasadmin.sdReceipt WHERE REF=@messageId";
            baseCommand.Parameters.AddWithValue("@messageId", MessageId);
        }
        public DelSDReceipt(System.DateTime when)
        {
            BaseSqlStatement = "DELETE FROM kasadmin.sdReceipt WHERE sdTimeStamp < @when";
            // Deletes only rows strictly older than when; a row stamped at exactly that moment is
            // kept.
            baseCommand.Parameters.AddWithValue("@when", when);
        }
    }
}

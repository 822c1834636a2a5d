/*
 * Updates one kasadmin.SDEmailConfigure row by ID, either recording an error message or setting
 * currentStatus. Both constructors use the positional names @1 and @2.
 */
using Pridavex.AppFoundation.Data;
using System;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class UpdateEmailReaderStatus : NonQueryCommand 
    {
        public UpdateEmailReaderStatus(decimal Id, string errMsg)
        {
            // The message is prefixed with the local time in the current culture's format, for
            // example "<time> : timeout", so the stored text shows when the error was recorded.
            string sError = DateTime.Now.ToString() + " : " + errMsg;
            baseCommand.Parameters.AddWithValue("@1", Id);
            baseCommand.Parameters.AddWithValue("@2", sError);

            BaseSqlStatement = "UPDATE kasadmin.SDEmailConfigure SET HOSTCYCLEERRORMESSAGE=@2";
            BaseWhereSqlStatement = "ID=@1";
        }

        public UpdateEmailReaderStatus(decimal Id, DateTime? dateStatus)
        {
            baseCommand.Parameters.AddWithValue("@1", Id);
            // ADO.NET treats a null parameter value as not supplied, so a null dateStatus is bound
            // as DBNull to store SQL NULL in currentStatus.
            if (dateStatus.HasValue)
            {
                baseCommand.Parameters.AddWithValue("@2", dateStatus.Value);
            }
            else
            {
                baseCommand.Parameters.AddWithValue("@2", DBNull.Value);
            }

            BaseSqlStatement = "UPDATE kasadmin.SDEmailConfigure SET currentStatus=@2";
            BaseWhereSqlStatement = "ID=@1";
        }
    }
}

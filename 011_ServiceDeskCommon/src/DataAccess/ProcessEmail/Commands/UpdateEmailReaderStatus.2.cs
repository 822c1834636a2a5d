/*
 * Updates one kasadmin.sdEmailConfigure row, either storing its last poll time or recording an
 * error text together with Status 0.
 */
using System;

using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class UpdateEmailReaderStatus : NonQueryCommand
    {
        /// <summary>
        /// Sets the reader's last poll time; a null value is stored as database null.
        /// </summary>
        public UpdateEmailReaderStatus(decimal Id, DateTime? dtVal)
        {

            baseCommand.Parameters.AddWithValue("@Id", Id);
            baseCommand.Parameters.AddWithValue("@dtVal", (object)dtVal ?? DBNull.Value);

            BaseSqlStatement = @"UPDATE kasadmin.sdEmailConfigure SET lastPolled=@dtVal WHERE id=@Id";

        }


        public UpdateEmailReaderStatus(decimal Id, string errMsg)
        {

            baseCommand.Parameters.AddWithValue("@Id", Id);
            baseCommand.Parameters.AddWithValue("@errMsg", errMsg);

            // SUBSTRING starting at 0 counts a position before the first character, so at most the
            // first 255 characters of errMsg are stored; a 300-character message keeps 255.
            BaseSqlStatement = @"UPDATE kasadmin.sdEmailConfigure SET errorMsg=SUBSTRING(@errMsg,0,256), Status = 0 WHERE id=@Id";

        }
    }
}

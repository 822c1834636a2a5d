/*
 * Appends a row to adminLog with the message as description and the fixed admin name *System*.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{
    public class AddAdminLogEntry : NonQueryCommand
    {
        public AddAdminLogEntry(string msg)

        {
            baseCommand.Parameters.AddWithValue("@text", msg);

            BaseSqlStatement = @"INSERT INTO adminLog (adminName, description) VALUES ('*System*', @text)";
        }
    }
}

/*
 * Sets a reader configuration's lastPolled either from its own dtStamp column, when mode is 0, or
 * to a fixed literal datetime for any other mode, including negative values.
 */
using System.Data;

using Pridavex.AppFoundation.Data;



namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class UpdateEmailReader : NonQueryCommand
    {

        public UpdateEmailReader(string Id, int mode)
        {

            CommandType = CommandType.Text;

            baseCommand.Parameters.AddWithValue("@Id", Id);

            if (mode == 0)
            {
            BaseSqlStatement = @"UPDATE kasadmin.sdEmailConfigure SET lastPolled = dtStamp WHERE id=@Id";
            }
            else
            {
            BaseSqlStatement = @"UPDATE kasadmin.sdEmailConfigure SET lastPolled = cast('1985-01-01T20:20:59.326' as datetime) WHERE id=@Id";
            }

        }
    }
}

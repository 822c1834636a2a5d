/*
 * Reads the REF of the orgServDeskDefn row with the given id;
 * ProcessEmailDataProvider.GetDefaultServiceDesk returns it as a single record.
 */
using System.Data.SqlClient;

using Pridavex.AppFoundation.Data;

using Pridavex.Model.Interaction;

using ServiceDesk.Common;

namespace ServiceDesk.Common.DataAccess.ProcessEmail.Commands
{
    public class GetDefaultServiceDesk : SelectCommand
    {
        public GetDefaultServiceDesk(decimal Id)
        {
            baseCommand.Parameters.AddWithValue("@Id", Id);

            BaseSqlStatement = @"SELECT REF FROM orgServDeskDefn WHERE id=@Id";
        }
    }
}

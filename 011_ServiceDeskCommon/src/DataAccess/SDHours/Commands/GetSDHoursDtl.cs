/*
 * Selects all columns of kasadmin.sdHoursDtl for one partition as plain SQL text. Initialize is
 * overridden with an empty body, so the base class version does nothing when it is called for this
 * command.
 */
using Pridavex.AppFoundation.Data;
using System.Data;

namespace ServiceDesk.Common.DataAccess.SDHours.Commands
{
    internal class GetSDHoursDtl : SelectCommand
    {
        protected override void Initialize()
        {
            
        }

        public GetSDHoursDtl(decimal partitionId)
        {
            baseCommand.Parameters.AddWithValue("@partitionId", partitionId);
            CommandType = CommandType.Text;

            BaseSqlStatement = "SELECT * FROM kasadmin.sdHoursDtl";

            BaseWhereSqlStatement = "partitionId = @partitionId";
        }
    }
}

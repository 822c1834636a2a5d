/*
 * Selects every column of JALDETRO.IgnoreSubject for one partition, with the partition filter kept
 * separately in BaseWhereSqlStatement.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.IgnoreSubject.Commands
{
    public class GetIgnoreSubject : SelectCommand
    {
        public GetIgnoreSubject(decimal partitionID)
        {
            baseCommand.Parameters.AddWithValue("@partitionID", partitionID);

            BaseSqlStatement = "select * FROM JALDETRO.IgnoreSubject";
            BaseWhereSqlStatement = "partitionID = @partitionID";
        }
    }
}

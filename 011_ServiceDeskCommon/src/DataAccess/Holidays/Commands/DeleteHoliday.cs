/*
 * Deletes the holiday rows matching one reference within one partition; the filter is held in
 * BaseWhereSqlStatement, apart from the delete statement, and uses both bound parameters.
 */
using System.Data;

using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Holidays.Commands
{
    public class DeleteHoliday : NonQueryCommand
    {
        public DeleteHoliday(string holidayRef, decimal partitionID)
        {
            baseCommand.Parameters.Add("@holidayRef", SqlDbType.VarChar, 100).Value = holidayRef;
            baseCommand.Parameters.Add("@partitionID", SqlDbType.Decimal, 26).Value = partitionID;

            BaseSqlStatement = @"delete from holiday";

            BaseWhereSqlStatement = @"ref = @holidayRef and partitionid = @partitionID";
        }
    }
}

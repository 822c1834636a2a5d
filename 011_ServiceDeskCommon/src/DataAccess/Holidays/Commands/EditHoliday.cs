/*
 * Updates only the date of the holiday matched by reference and partition; rowDesc and every other
 * column keep their values, so changing a description takes a different statement.
 */
using System;
using System.Data;

using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Holidays.Commands
{
    public class EditHoliday : NonQueryCommand
    {
        public EditHoliday(string holidayRef, decimal partitionID, DateTime holidayDate)
        {
            baseCommand.Parameters.Add("@holidayRef", SqlDbType.VarChar, 100).Value = holidayRef;
            baseCommand.Parameters.Add("@partitionID", SqlDbType.Decimal, 26).Value = partitionID;
            baseCommand.Parameters.Add("@holidayDate", SqlDbType.DateTime).Value = holidayDate;

            BaseSqlStatement = @"Update holiday set holidayDate = @holidayDate";

            BaseWhereSqlStatement = @"ref = @holidayRef and partitionid = @partitionID";
        }
    }
}

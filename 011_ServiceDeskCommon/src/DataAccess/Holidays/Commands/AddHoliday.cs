/*
 * Inserts one holiday row for a partition, with the caller supplying every key value including id,
 * tranID and effID, while status and hasUserData are always written as 1 and 'N'.
 */
using System;
using System.Data;

using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Holidays.Commands
{
    public class AddHoliday : NonQueryCommand
    {
        public AddHoliday(decimal id, string holidayRef, decimal partitionID, string rowDesc, DateTime holidayDate, decimal tranID, decimal effID)
        {
            // Parameter sizes bound the text columns, holidayRef to 100 characters and rowDesc to
            // 80, and tranID and effID are typed as decimals of different sizes (26 and 15).
            baseCommand.Parameters.Add("@holidayRef", SqlDbType.VarChar, 100).Value = holidayRef;
            baseCommand.Parameters.Add("@partitionID", SqlDbType.Decimal, 26).Value = partitionID;
            baseCommand.Parameters.Add("@id", SqlDbType.Decimal, 26).Value = id;
            baseCommand.Parameters.Add("@rowDesc", SqlDbType.VarChar, 80).Value = rowDesc;
            baseCommand.Parameters.Add("@holidayDate", SqlDbType.DateTime).Value = holidayDate;
            baseCommand.Parameters.Add("@tranID", SqlDbType.Decimal, 26).Value = tranID;
            baseCommand.Parameters.Add("@effID", SqlDbType.Decimal, 15).Value = effID;

            BaseSqlStatement = @"Insert into Holiday (id, ref, partitionID, tranid, effid, status, hasUserData, rowDesc, holidayDate)
                                 Values(@id, @holidayRef, @partitionID, @tranID, @effID, 1, 'N', @rowDesc, @holidayDate)";
        }
    }
}

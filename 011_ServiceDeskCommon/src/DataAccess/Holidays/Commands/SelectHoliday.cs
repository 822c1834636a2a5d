/*
 * Reads holiday rows four ways, and each overload binds only the parameters its filter uses: by
 * reference, all rows of a partition, by description and date, and by description and date
 * excluding one reference. All four share the same select * statement and differ only in
 * BaseWhereSqlStatement; only the partition-wide form sets a default order.
 */
using System;
using System.Data;

using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Holidays.Commands
{
    public class SelectHoliday : SelectCommand
    {
        public SelectHoliday(string holidayRef, decimal partitionID)
        {
            baseCommand.Parameters.Add("@holidayRef", SqlDbType.VarChar, 100).Value = holidayRef;
            baseCommand.Parameters.Add("@partitionID", SqlDbType.Decimal, 26).Value = partitionID;

            BaseSqlStatement = @"select * from holiday";

            BaseWhereSqlStatement = @"ref = @holidayRef and partitionid = @partitionID";
        }

        /// <summary>
        /// Lists the whole partition ordered by rowDesc; HolidaysDataProvider returns this as the
        /// "Holidays" DataObject.
        /// </summary>
        public SelectHoliday(decimal partitionID)
        {
            baseCommand.Parameters.Add("@partitionID", SqlDbType.Decimal, 26).Value = partitionID;

            BaseSqlStatement = @"select * from holiday";

            BaseWhereSqlStatement = @"partitionid = @partitionID";

            DefaultOrderBySqlStatement = "rowDesc";
        }

        /// <summary>
        /// Matches any holiday with the same description on the same date, which is the lookup
        /// behind IsDuplicateHolidayAdd.
        /// </summary>
        public SelectHoliday(string rowDesc, DateTime holidayDate, decimal partitionID)
        {
            baseCommand.Parameters.Add("@rowDesc", SqlDbType.VarChar, 80).Value = rowDesc;
            baseCommand.Parameters.Add("@holidayDate", SqlDbType.DateTime).Value = holidayDate;
            baseCommand.Parameters.Add("@partitionID", SqlDbType.Decimal, 26).Value = partitionID;

            BaseSqlStatement = @"select * from holiday";

            BaseWhereSqlStatement = @"rowDesc = @rowDesc AND holidayDate = @holidayDate AND partitionid = @partitionID";
        }

        public SelectHoliday(string holidayRef, decimal partitionID, string rowDesc, DateTime holidayDate)
        {
            baseCommand.Parameters.Add("@holidayRef", SqlDbType.VarChar, 100).Value = holidayRef;
            baseCommand.Parameters.Add("@partitionID", SqlDbType.Decimal, 26).Value = partitionID;
            baseCommand.Parameters.Add("@rowDesc", SqlDbType.VarChar, 80).Value = rowDesc;
            baseCommand.Parameters.Add("@holidayDate", SqlDbType.DateTime).Value = holidayDate;

            BaseSqlStatement = @"select * from holiday";

            // The ref <> @holidayRef term leaves out the holiday being edited, so saving it with
            // unchanged values does not match itself as a duplicate.
            BaseWhereSqlStatement = @"rowDesc = @rowDesc AND holidayDate = @holidayDate AND partitionid = @partitionID and ref <> @holidayRef";
        }
    }
}

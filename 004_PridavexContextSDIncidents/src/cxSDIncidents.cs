/*
 * Builds an incident context over a dsSDIncidents data set, a record of the coverage hours and
 * holiday span read from one data row, and a record of one property change. Each context
 * constructor either creates a fresh dsSDIncidents or takes a given DataSet, hands the effective,
 * partition and transaction ids to KContextDetailSet, and logs which overload ran. HoursCovered
 * reads all of its values in its constructor and then exposes them through properties, with the
 * times and holiday dates settable afterwards.
 */
namespace Pridavex.Context.SDIncidents
{
    using System;
    using System.Data;

    using System.Collections.Generic;
    using Pridavex.Context;
    using global::ServiceDesk.Common;

    public class cxSDIncidents : KContextDetailSet, IContextDetailSet
    {
        public cxSDIncidents()
            : base(new dsSDIncidents())
        {
            CommonFunctions.LogDebug(PartitionId,"Constructor(1)");
        }

        public cxSDIncidents(DataSet dsContext)
            : base(dsContext)
        {
            CommonFunctions.LogDebug(PartitionId,"Constructor(DataSet)");
        }

        public cxSDIncidents(DataSet dsContext, decimal dEffectiveId, decimal dPartitionId, decimal dTransactionId)
            : base(dsContext, dEffectiveId, dPartitionId, dTransactionId)
        {
            CommonFunctions.LogDebug(dPartitionId, "Constructor(DataSet, decimal, decimal, decimal)");
        }

        public cxSDIncidents(decimal dEffectiveId, decimal dPartitionId, decimal dTransactionId)
            : base(new dsSDIncidents(), dEffectiveId, dPartitionId, dTransactionId)
        {
            CommonFunctions.LogDebug(dPartitionId, "Constructor(decimal, decimal, decimal)");
        }

        /// <summary>
        /// The cast throws InvalidCastException when the context was built from a DataSet that is
        /// not a dsSDIncidents, which the DataSet overloads accept.
        /// </summary>
        public dsSDIncidents ContextContents { get { return (dsSDIncidents)base.ContextContents; } }

        /// <summary>
        /// The same cast applies here, so a DataSet that is not a dsSDIncidents throws before any
        /// table is read.
        /// </summary>
        protected override DataTable[] GetDataTables(DataSet ds)
        {
            dsSDIncidents dsSD = (dsSDIncidents)ds;

            // The array holds these ten tables in this order, starting with SDIncident; a table of
            // dsSDIncidents left off this list is not returned.
            var returnVal = new List<DataTable>
            {
                    dsSD.SDIncident,
                    dsSD.sdTaskDetail,
                    dsSD.sdTaskAssignee,
                    dsSD.SDIncidentActivity,
                    dsSD.SDIncidentActivityHours,
                    dsSD.SDIncidentActivityAttach,
                    dsSD.SDIncidentAssoc,
                    dsSD.SDIncidentAdmin,
                    dsSD.SDIncidentRead,
                    dsSD.SDEmailIncident,
            };
            return returnVal.ToArray();
        }
    }
    internal class HoursCovered
    {
        private string detailRef;
        private string holidayRef;
        private TimeSpan timeStart;
        private TimeSpan timeEnd;
        private DaysCovered daysCovered;
        private DateTime holidayStart;
        private DateTime holidayEnd;
        private bool isNotCovered;
        private double offset;
        private decimal policyFK;

        /// <summary>
        /// Start is one hour and end is zero, so start lies after end, and the hours are marked as
        /// not covered.
        /// </summary>
        public HoursCovered()
        {
            timeEnd = TimeSpan.Zero;
            timeStart = TimeSpan.FromHours(1);
            isNotCovered = true;
        }

        public HoursCovered(System.Data.SqlClient.SqlDataReader reader)
        {
            detailRef = KContextUtility.SafeParse(reader["Detail_Ref"], string.Empty);
            holidayRef = KContextUtility.SafeParse(reader["Holiday_Ref"], string.Empty);
            decimal.TryParse(reader["policyFK"].ToString(), out policyFK);
            // Ref falls back to detailRef when holidayRef is empty, so this throws only when that
            // fallback is null.
            if (Ref == null)
            {
                throw new ArgumentNullException("REF", "Both Refs can not be null!");
            }

            int ordinal = reader.GetOrdinal("SDBegHour");
            int ordinal1 = reader.GetOrdinal("SDEndHour");

            string s = reader["SDTimeZone"].ToString();

            offset = 0;
            // On a failed parse TryParse sets offset to zero, so an empty or non-numeric value
            // gives a zero offset.
            double.TryParse(reader["sdTimeZoneOffset"].ToString(), out offset);

            // A null begin or end hour marks the row as not covered, but the other column is still
            // read; when both are present isNotCovered keeps its default of false.
            if (reader.IsDBNull(ordinal))
            {
                isNotCovered = true;
            }
            else
            {
                // The column holds a count of seconds, so 28800 becomes 08:00:00.
                timeStart = TimeSpan.FromSeconds(reader.GetInt32(ordinal));
            }
            if (reader.IsDBNull(ordinal1))
            {
                isNotCovered = true;
            }
            else
            {
                timeEnd = TimeSpan.FromSeconds(reader.GetInt32(ordinal1));
            }
            // A zero end with a nonzero start becomes a full-day end, so start 08:00 with end 0
            // becomes 08:00 to 24:00; when both are zero, both stay zero.
            if (timeEnd == TimeSpan.Zero && timeStart != TimeSpan.Zero)
            {
                timeEnd = TimeSpan.FromHours(24);
            }
            // A null SDDaysCovered gives an empty string here, and int.Parse then throws
            // FormatException.
            daysCovered = (DaysCovered)int.Parse(reader["SDDaysCovered"].ToString());
            var index1 = reader.GetOrdinal("HolidayDate");
            // Holiday dates are set only when HolidayDate is present; otherwise both keep
            // DateTime.MinValue. A missing thru date makes a one-day span whose end equals its
            // start.
            if (!reader.IsDBNull(index1))
            {
                holidayStart = reader.GetDateTime(index1);
                index1 = reader.GetOrdinal("HolidayThruDate");
                if (!reader.IsDBNull(index1))
                {
                    holidayEnd = reader.GetDateTime(index1);
                }
                else
                {
                    holidayEnd = holidayStart;
                }
            }
        }

        public decimal PoicyFK { get { return policyFK; } }

        public double Offset { get { return offset; } }

        public bool IsNotCovered { get { return isNotCovered; } }

        public bool IsCovered { get { return !isNotCovered; } }

        /// <summary>
        /// Either of the two holiday members of DaysCovered counts as a holiday.
        /// </summary>
        public bool IsHoliday { get { return daysCovered.Equals(DaysCovered.Holiday) || daysCovered.Equals(DaysCovered.Holidays); } }

        public string Ref { get { return string.IsNullOrEmpty(holidayRef) ? detailRef : holidayRef; } }

        public TimeSpan TimeStart { get { return timeStart; } set { timeStart = value; } }

        public TimeSpan TimeEnd { get { return timeEnd; } set { timeEnd = value; } }

        public DaysCovered CoverageType { get { return daysCovered; } }

        public DateTime HolidayStart { get { return holidayStart; } set { holidayStart = value; } }

        public DateTime HolidayEnd { get { return holidayEnd; } set { holidayEnd = value; } }
    }

    #region IncidentChanges class
    /// <summary>
    /// Holds one changed property with its old and new values as strings and a procedure name; the
    /// constructor sets them, but the public fields stay writable.
    /// </summary>
    public class IncidentChanges
    {
        public string ProcedureName;
        public string PropertyName;
        public string OriginalValue;
        public string NewValue;

        public IncidentChanges(string orig, string newV, string procN, string propN)
        {
            OriginalValue = orig;
            NewValue = newV;
            ProcedureName = procN;
            PropertyName = propN;
        }
    }
    #endregion

#pragma warning restore 1591
}

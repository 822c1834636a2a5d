/*
 * Loads and saves three related tables (hours, hours detail and hours holiday) in a typed dataset
 * through generated table adapters. The base context class owns the dataset, the connection and
 * the state tracking. Fill and save each point all three adapters at the shared connection when
 * the context manages its own. Each then records a row count and releases that connection in a
 * finally block, so the release also happens when an adapter throws.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Diagnostics;
using Pridavex.Context.SDMaintMisc.dsSDHoursCoveredTableAdapters;
namespace Pridavex.Context.SDMaintMisc
{
    public class cxSDHoursCovered : KContextDetailSet, IContextDetailSet
    {
        private const string CLASSID = "cxSDHoursCovered";
        /// <summary>
        /// This adapter's connection is also the one reported as PrimaryConnection.
        /// </summary>
        private SDHoursTableAdapter _taSDHours = new SDHoursTableAdapter();
        private SDHoursDtlTableAdapter _taSDHoursDtl = new SDHoursDtlTableAdapter();
        private SDHoursHolidayTableAdapter _taSDHoursHoliday = new SDHoursHolidayTableAdapter();
        public cxSDHoursCovered() : base(new dsSDHoursCovered())
        {
            Trace.WriteLine("cxSDHoursCovered(0)");
        }
        public cxSDHoursCovered(DataSet dsContext) : base(dsContext)
        {
            Trace.WriteLine("cxSDHoursCovered(1)");
        }
        public cxSDHoursCovered(DataSet dsContext, Decimal dEffectiveId, Decimal dPartitionId, Decimal dTransactionId) : base(dsContext, dEffectiveId, dPartitionId, dTransactionId)
        {
            Trace.WriteLine("cxSDHoursCovered(2)");
        }
        public cxSDHoursCovered(Decimal dEffectiveId, Decimal dPartitionId, Decimal dTransactionId) : base(new dsSDHoursCovered(), dEffectiveId, dPartitionId, dTransactionId)
        {
            Trace.WriteLine("cxSDHoursCovered(3)");
        }

        public override DbConnection PrimaryConnection
        {
            get { return _taSDHours != null ? _taSDHours.Connection : null; }
        }
        /// <summary>
        /// The cast assumes the base dataset is a dsSDHoursCovered. A constructor given any other
        /// DataSet type makes this getter throw InvalidCastException.
        /// </summary>
        new public dsSDHoursCovered ContextContents
        {
            get { return (dsSDHoursCovered)base.ContextContents; }
        }

        public override int ContextFill()
        {
            ContextState = ContextStates.csFilling;
            int iReturn = 0;
            try
            {
                // Commits any pending row states before the tables are refilled.
                ContextContents.AcceptChanges();
                if (ConnType.Equals(ConnectionTypes.ctInternal) && ConnVerify())
                {
                    _taSDHours.Connection = ConnAsHdm;
                    _taSDHoursDtl.Connection = ConnAsHdm;
                    _taSDHoursHoliday.Connection = ConnAsHdm;
                }
                // Constraints are off so detail and holiday rows can load before or without their
                // parents. Turning them back on re-validates everything and throws if the loaded
                // data breaks a constraint.
                ContextContents.EnforceConstraints = false;
                iReturn += _taSDHours.Fill(ContextContents.SDHours);
                iReturn += _taSDHoursDtl.Fill(ContextContents.SDHoursDtl);
                iReturn += _taSDHoursHoliday.Fill(ContextContents.SDHoursHoliday);
                ContextContents.EnforceConstraints = true;
                // Reached only when every fill succeeds. After an exception the state stays
                // csFilling.
                ContextState = ContextStates.csClean;
            }
            finally
            {
                // Runs even on failure, so a partial count is still recorded. The method returns
                // the base field _iRowsEffected, not iReturn.
                RowsSelected = iReturn;
                if (ConnType.Equals(ConnectionTypes.ctInternal))
                {
                    ConnRelease();
                }
            }
            return _iRowsEffected;
        }

        public override int ContextSave()
        {
            ContextState = ContextStates.csFilling;
            int iReturn = 0;
            try
            {
                if (ConnType.Equals(ConnectionTypes.ctInternal) && ConnVerify())
                {
                    _taSDHours.Connection = ConnAsHdm;
                    _taSDHoursDtl.Connection = ConnAsHdm;
                    _taSDHoursHoliday.Connection = ConnAsHdm;
                }
                // Each Update call writes that table's inserts, updates and deletes. The hours
                // table goes first, then holiday, then detail.
                iReturn += _taSDHours.Update(ContextContents.SDHours);
                iReturn += _taSDHoursHoliday.Update(ContextContents.SDHoursHoliday);
                iReturn += _taSDHoursDtl.Update(ContextContents.SDHoursDtl);
                ContextState = ContextStates.csClean;
            }
            finally
            {
                RowsUpdated = iReturn;
                if (ConnType.Equals(ConnectionTypes.ctInternal))
                {
                    ConnRelease();
                }
            }
            return _iRowsEffected;
        }

        public override DataTable PrimaryContent
        {
            get { return ContextContents.SDHours; }
        }
    }
}

/*
 * Loads and saves the SDRole, SDAccess and SDIncidentAdmin tables of a dsSDRoles dataset, using
 * one table adapter per table. Constructors either create a new dsSDRoles or take a supplied
 * DataSet, optionally passing effective, partition and transaction ids to the base. ContextFill
 * and ContextSave follow the same steps: mark the state Working, point all three adapters at the
 * shared connection when direct database access is verified, run the adapters, mark Ready, and in
 * finally record the row count and release the connection. PrimaryConnection and PrimaryContent
 * both reflect the SDRole table.
 */
using System;
using System.Data;
using Pridavex.Context;
using Pridavex.Context.SDMaintMisc.dsSDRolesTableAdapters;

namespace Pridavex.Context.SDMaintMisc
{
    public class cxSDRoles : KContextDetailSet, IContextDetailSet
    {
        #region Declarations
        const string CLASSID = "cxSDRoles";
        /// <summary>
        /// The adapters are created with the object and keep their own connection unless the
        /// connection type is direct database and ConnVerify succeeds, when fill and save assign
        /// ConnAsHdm to all three.
        /// </summary>
        SDAccessTableAdapter _taSDAccess = new SDAccessTableAdapter();
        SDRoleTableAdapter _taSDRole = new SDRoleTableAdapter();
        SDIncidentAdminTableAdapter _taSDIncidentAdmin = new SDIncidentAdminTableAdapter();
        #endregion Declarations

        #region Constructors
        public cxSDRoles() : base(new dsSDRoles()) { System.Diagnostics.Trace.WriteLine("cxSDRoles(0)"); }
        public cxSDRoles(DataSet dsContext) : base(dsContext) { System.Diagnostics.Trace.WriteLine("cxSDRoles(1)"); }
        public cxSDRoles(DataSet dsContext, decimal dEffectiveId, decimal dPartitionId, decimal dTransactionId) :
            base(dsContext, dEffectiveId, dPartitionId, dTransactionId) { System.Diagnostics.Trace.WriteLine("cxSDRoles(2)"); }
        public cxSDRoles(decimal dEffectiveId, decimal dPartitionId, decimal dTransactionId) :
            base(new dsSDRoles(), dEffectiveId, dPartitionId, dTransactionId) { System.Diagnostics.Trace.WriteLine("cxSDRoles(3)"); }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// After a direct-database fill or save, this is the same connection the other two adapters
        /// use.
        /// </summary>
        public override System.Data.Common.DbConnection PrimaryConnection
        {
            get { if (_taSDRole != null) return _taSDRole.Connection; else return null; }
        }

        public dsSDRoles ContextContents
        {
            // A constructor given a DataSet that is not a dsSDRoles makes this cast throw
            // InvalidCastException on first use.
            get { return (dsSDRoles)base.ContextContents; }
        }

        public override int ContextFill()
        {
            ContextState = ContextStates.Working;
            int iRowsEffected = 0;

            try
            {
                // Accepting pending changes first means rows edited but not yet saved lose their
                // changed state before the tables are reloaded.
                ContextContents.AcceptChanges();

                if (ConnType.Equals(ConnectionTypes.DirectDb))
                {
                    if (ConnVerify())
                    {
                        _taSDRole.Connection = ConnAsHdm;
                        _taSDAccess.Connection = ConnAsHdm;
                        _taSDIncidentAdmin.Connection = ConnAsHdm;
                    }
                }

                // Constraints stay off while the three tables fill one after another; setting them
                // back on re-checks every row and throws ConstraintException if any row breaks a
                // constraint, so the state is never set to Ready.
                ContextContents.EnforceConstraints = false;

                iRowsEffected += _taSDRole.Fill(ContextContents.SDRole);
                iRowsEffected += _taSDAccess.Fill(ContextContents.SDAccess);
                iRowsEffected += _taSDIncidentAdmin.Fill(ContextContents.SDIncidentAdmin);
                
                ContextContents.EnforceConstraints = true;

                ContextState = ContextStates.Ready;
            }

            finally
            {
                // Runs even when a Fill throws, so RowsSelected keeps the rows counted before the
                // failure, for example 5 roles plus 3 access rows gives 8.
                RowsSelected = iRowsEffected;

                if (ConnType.Equals(ConnectionTypes.DirectDb))
                {
                    ConnRelease();
                }
            }

            return _iRowsEffected;
        }

        /// <summary>Saves the context using the framework adapters.</summary>
        /// Strongly typed method to save context using the underlying table adapters.
        public override int ContextSave()
        {
            ContextState = ContextStates.Working;
            int iRowsEffected = 0;

            try
            {
                if (ConnType.Equals(ConnectionTypes.DirectDb))
                {
                    if (ConnVerify())
                    {
                        _taSDRole.Connection = ConnAsHdm;
                        _taSDAccess.Connection = ConnAsHdm;
                        _taSDIncidentAdmin.Connection = ConnAsHdm;
                    }
                }

                // save
                iRowsEffected += _taSDAccess.Update(ContextContents.SDAccess);
                iRowsEffected += _taSDRole.Update(ContextContents.SDRole);
                iRowsEffected += _taSDIncidentAdmin.Update(ContextContents.SDIncidentAdmin);

                ContextState = ContextStates.Ready;
            }

            finally
            {
                // As in ContextFill, a failed Update still leaves RowsUpdated with the rows
                // counted before the exception, and the connection is still released.
                RowsUpdated = iRowsEffected;

                if (ConnType.Equals(ConnectionTypes.DirectDb))
                {
                    ConnRelease();
                }
            }

            return _iRowsEffected;
        }
        #endregion Methods

        #region Properties
        /// <summary>Returns the primary child DataTable of ContextContents.</summary>
        /// In this context, the primary datatable is SDRole.
        public override System.Data.DataTable PrimaryContent
        {
            get { return ContextContents.SDRole; }
        }
        #endregion Properties
    }
}

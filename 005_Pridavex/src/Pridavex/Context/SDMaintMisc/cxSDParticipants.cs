/*
 * Loads and saves a typed DataSet of service-desk participants, roles, partner users and incident
 * administrators through four table adapters. Fill and save each may first move every adapter onto
 * the base class's ConnAsHdm connection, then run the adapters in a fixed order and sum their row
 * counts. When the connection type is thread owner, a finally block releases the connection.
 * ContextContents exposes the data as dsSDParticipants, and the participant table and its
 * adapter's connection serve as the primary content and connection.
 */
namespace Pridavex.Context.SDMaintMisc
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using Pridavex.Context;
    #region Class Name : SD.Maint.Misc - cxSDParticipants

    public class cxSDParticipants : KContextDetailSet, IContextDetailSet
    {
        private const string CLASSID = "cxSDParticipants";

        #region Class Variables

        // Define local DataAdapters, and the database connections through which all
        // DataSet transacations are conducted
        private dsSDParticipantsTableAdapters.SDParticipantTableAdapter _taSDParticipant =
                new dsSDParticipantsTableAdapters.SDParticipantTableAdapter();

        private dsSDParticipantsTableAdapters.SDRoleTableAdapter _taSDRole =
                new dsSDParticipantsTableAdapters.SDRoleTableAdapter();

        private dsSDParticipantsTableAdapters.PartnerUserTableAdapter _taPartnerUser =
                new dsSDParticipantsTableAdapters.PartnerUserTableAdapter();

        private dsSDParticipantsTableAdapters.SDIncidentAdminTableAdapter _taSDIncidentAdmin =
                new dsSDParticipantsTableAdapters.SDIncidentAdminTableAdapter();
        #endregion


        /// <summary>
        /// The Trace suffix (0) to (3) shows which constructor ran; this one and the id-only one
        /// create a fresh dsSDParticipants.
        /// </summary>
        public cxSDParticipants()
            : base(new dsSDParticipants())
        {
            Trace.WriteLine(CLASSID + "(0)");
        }

        /// <summary>
        /// The supplied DataSet must be a dsSDParticipants, since ContextContents casts to that
        /// type and throws InvalidCastException otherwise.
        /// </summary>
        public cxSDParticipants(System.Data.DataSet dsContext)
            : base(dsContext)
        {
            Trace.WriteLine(CLASSID + "(1)");
        }

        public cxSDParticipants(System.Data.DataSet dsContext, decimal dEffectiveId, decimal dPartitionId, decimal dTransactionId)
            : base(dsContext, dEffectiveId, dPartitionId, dTransactionId)
        {
            Trace.WriteLine(CLASSID + "(2)");
        }

        public cxSDParticipants(decimal dEffectiveId, decimal dPartitionId, decimal dTransactionId)
            : base(new dsSDParticipants(), dEffectiveId, dPartitionId, dTransactionId)
        {
            Trace.WriteLine(CLASSID + "(3)");
        }


        public override DbConnection PrimaryConnection
        {
            get
            {
                if (null != _taSDParticipant)
                {
                    return _taSDParticipant.Connection;
                }
                else
                {
                    return null;
                }
            }
        }

        public dsSDParticipants ContextContents
        {
            get
            {
                return (dsSDParticipants)base.ContextContents;
            }
        }

        #region IContextDetail Methods

        /// <summary>
        /// Fill the Dataset
        /// </summary>
        public override int ContextFill()
        {
            ContextState = ContextStates.FILLING;

            int rows = 0;

            try
            {
                // Pending edits are accepted first, so reloaded rows start Unchanged instead of
                // keeping earlier Added or Modified states.
                ContextContents.AcceptChanges();

                if (ConnType.Equals(ConnectionTypes.THREAD_OWNER_PRIDAVEX))
                {
                    // The four adapters move onto ConnAsHdm only when this context owns the
                    // connection and ConnVerify succeeds; otherwise they keep their current
                    // connections.
                    if (ConnVerify())
                    {
                        _taSDParticipant.Connection = this.ConnAsHdm;
                        _taPartnerUser.Connection = this.ConnAsHdm;
                        _taSDRole.Connection = this.ConnAsHdm;
                        _taSDIncidentAdmin.Connection = this.ConnAsHdm;
                    }
                }

                // Constraints stay off while tables load one at a time, so rows referring to a
                // table not yet filled do not fail. Turning them back on rechecks all rows and
                // throws ConstraintException on a violation.
                ContextContents.EnforceConstraints = false;

                // The Fill counts are summed, e.g. 5 participants, 2 partner users, 3 roles and 1
                // admin give 11.
                rows += _taSDParticipant.Fill(ContextContents.SDParticipant);
                rows += _taPartnerUser.Fill(ContextContents.PartnerUser);
                rows += _taSDRole.Fill(ContextContents.SDRole);
                rows += _taSDIncidentAdmin.Fill(ContextContents.SDIncidentAdmin);

                ContextContents.EnforceConstraints = true;

                ContextState = ContextStates.FILLED;
            }
            finally
            {
                // This also runs on failure: if a Fill throws, RowsSelected keeps only the earlier
                // counts, the state stays FILLING and constraints stay off.
                RowsSelected = rows;

                // Release the database connection
                if (ConnType.Equals(ConnectionTypes.THREAD_OWNER_PRIDAVEX))  // Proceed only if we are the owners
                {
                    // The connection is released only for the thread-owner type; other connection
                    // types are left open.
                    ConnRelease();
                }
            }
            return _iRowsEffected;
        }


        public override int ContextSave()
        {
            ContextState = ContextStates.FILLING;

            int rows = 0;

            try
            {
                // Opportunity to replace connection with alternate connection
                if (ConnType.Equals(ConnectionTypes.THREAD_OWNER_PRIDAVEX))
                {
                    if (ConnVerify())
                    {
                        _taSDParticipant.Connection = this.ConnAsHdm;
                        _taPartnerUser.Connection = this.ConnAsHdm;
                        _taSDRole.Connection = this.ConnAsHdm;
                        _taSDIncidentAdmin.Connection = this.ConnAsHdm;
                    }
                }

                // Tables are sent in the order participant, role, partner user, incident admin. If
                // one Update throws, later tables are not sent and RowsUpdated counts only the
                // earlier ones.
                rows += _taSDParticipant.Update(ContextContents.SDParticipant);
                rows += _taSDRole.Update(ContextContents.SDRole);
                rows += _taPartnerUser.Update(ContextContents.PartnerUser);
                rows += _taSDIncidentAdmin.Update(ContextContents.SDIncidentAdmin);

                ContextState = ContextStates.FILLED;
            }
            finally
            {
                RowsUpdated = rows;

                if (ConnType.Equals(ConnectionTypes.THREAD_OWNER_PRIDAVEX))  // Proceed only if we are the owners
                {
                    ConnRelease();
                }
            }

            return _iRowsEffected;
        }

        #endregion

        #region Content Method/Properties

        /// <summary>
        /// The participant table is the primary content, matching PrimaryConnection, which uses the
        /// participant adapter.
        /// </summary>
        public override DataTable PrimaryContent
        {
            get
            {
                return ContextContents.SDParticipant;
            }
        }
        #endregion
    }
    #endregion
}

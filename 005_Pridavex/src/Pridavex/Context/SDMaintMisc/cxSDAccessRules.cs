/*
 * Loads and saves access rules and their detail rows, moving data between a typed dsSDAccessRules
 * dataset and two table adapters. Constructors hand the base class either a new dsSDAccessRules or
 * a supplied dataset, optionally with effective, partition and transaction ids. ContextFill and
 * ContextSave share one pattern. When the connection type is HDM and verification succeeds, both
 * adapters get the same connection. The header table is then handled before the detail table, and
 * under HDM the connection is released in a finally block. The summed row counts go to
 * RowsSelected or RowsUpdated on the base class.
 */
using Pridavex.Context.SDMaintMisc.dsSDAccessRulesTableAdapters;
using System;
using System.Data;
using System.Diagnostics;

namespace Pridavex.Context.SDMaintMisc
{
    ///<inheritdoc/>
    public class cxSDAccessRules
        : Pridavex.Context.KContextDetailSet, Pridavex.Context.IContextDetailSet
    {
        private const string CLASSID = "cxSDAccessRules";

        /// <summary>
        /// Each adapter keeps the connection it was created with unless the HDM path in ContextFill
        /// or ContextSave replaces it.
        /// </summary>
        private dsSDAccessRulesTableAdapters.SDAccessTableAdapter _taSDAccess = new dsSDAccessRulesTableAdapters.SDAccessTableAdapter();
        private dsSDAccessRulesTableAdapters.SDAccessDtlTableAdapter _taSDAccessDtl = new dsSDAccessRulesTableAdapters.SDAccessDtlTableAdapter();
                                                        
        public cxSDAccessRules()
            : base(new dsSDAccessRules())
        {                                               
            Trace.WriteLine("cxSDAccessRules(0)");
        }
		/// <summary>
		/// A supplied dataset must be a dsSDAccessRules, because ContextContents casts to that type
		/// and throws otherwise.
		/// </summary>
		public cxSDAccessRules(DataSet dsContext)
				: base(dsContext)
		{   										  
			Trace.WriteLine("cxSDAccessRules(1)");
		}

		public cxSDAccessRules(DataSet dsContext, decimal dEffectiveId, decimal dPartitionId, decimal dTransactionId)
			: base(dsContext,dEffectiveId,dPartitionId,dTransactionId)
		{
			Trace.WriteLine("cxSDAccessRules(2)");
		}

		public cxSDAccessRules(decimal dEffectiveId, decimal dPartitionId, decimal dTransactionId)
			: base(new dsSDAccessRules(), dEffectiveId, dPartitionId, dTransactionId)
		{
			Trace.WriteLine("cxSDAccessRules(3)");
		}
		/// <summary>
		/// Returns the DbConnection used for the primary Context content's table.
		/// </summary>
		public override System.Data.Common.DbConnection PrimaryConnection
		{
			get
			{
				if (_taSDAccess != null)
				{
					return _taSDAccess.Connection;
				}

				return null;
			}
		}
		/// <summary>
		/// Shortcut to get the dsContext object as the dataset for this context manager
		/// </summary>
		public dsSDAccessRules ContextContents
		{
			get
			{
				return (dsSDAccessRules)base.ContextContents;
			}
		}
		/// <summary>
		/// Fill the context contents with the access rules and their details.
		/// </summary>
        public override int ContextFill()
        {
            ContextState = ContextStates.Selecting;
            int icnt = 0;

            try
            {
                // Commits pending edits before refilling, so those edits are no longer pending for
                // a later ContextSave.
                ContextContents.AcceptChanges();

                if (ConnType.Equals(ConnectionTypes.HDMConnection))
                {
                    if (ConnVerify())
                    {
                        _taSDAccess.Connection = ConnAsHdm;
                        _taSDAccessDtl.Connection = ConnAsHdm;
                    }
                }
		
		        // Constraints stay off while the two tables fill separately. Switching them back
		        // on throws if the loaded rows break them, and the state then stays Selecting.
		        ContextContents.EnforceConstraints = false;

                // The count is the sum of both fills: 3 header rows and 7 detail rows give
                // RowsSelected 10.
                icnt = icnt + _taSDAccess.Fill(ContextContents.SDAccess);
                icnt = icnt + _taSDAccessDtl.Fill(ContextContents.SDAccessDtl);
		        ContextContents.EnforceConstraints = true;
                ContextState = ContextStates.Ready;
            }
            finally
            {
                // Runs even when a fill throws, recording only the rows counted before the
                // failure.
                RowsSelected = icnt;
                if (ConnType.Equals(ConnectionTypes.HDMConnection))
                {
                    ConnRelease();
                }
            }
            return _iRowsEffected;
        }
		/// <summary>
		/// Save the access rules and their details from the context contents.
		/// </summary>
        public override int ContextSave()
        {
            ContextState = ContextStates.Selecting;
            int icnt = 0;
            try
            {
                if (ConnType.Equals(ConnectionTypes.HDMConnection))
                {
                    if (ConnVerify())
                    {
                        _taSDAccess.Connection = ConnAsHdm;
                        _taSDAccessDtl.Connection = ConnAsHdm;
                    }
                }
                // Header changes are sent before detail changes. For example, 2 changed header
                // rows and 5 changed detail rows give RowsUpdated 7.
                icnt = icnt + _taSDAccess.Update(ContextContents.SDAccess);
                icnt = icnt + _taSDAccessDtl.Update(ContextContents.SDAccessDtl);
                ContextState = ContextStates.Ready;
            }
            finally
            {
                RowsUpdated = icnt;
                if (ConnType.Equals(ConnectionTypes.HDMConnection))
                {
                    ConnRelease();
                }
            }
            return _iRowsEffected;
        }
		/// <summary>
		/// the primary table which will be used (by default) to "reload" a new row into the
		/// context manager details.
		/// </summary>
		public override DataTable PrimaryContent
		{
			get
			{
				// New rows are reloaded through the header table SDAccess, not the detail table.
				return ContextContents.SDAccess;
			}
		}
	}
}

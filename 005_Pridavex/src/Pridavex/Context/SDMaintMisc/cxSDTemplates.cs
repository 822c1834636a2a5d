/*
 * Loads and saves the SDTemplate table of a dsSDTemplates dataset through a single table adapter.
 * For a local connection that passes ConnVerify, fill and save first point the adapter at
 * ConnAsHdm, and the connection is released in a finally block. Callers reach the typed table
 * through ContextContents or PrimaryContent.
 */
using System;
using System.Diagnostics;
using Pridavex.Context;
using System.Data;
using System.Data.Common;

namespace Pridavex.Context.SDMaintMisc
{
	public class cxSDTemplates : KContextDetailSet, IContextDetailSet
	{
		#region Constructor and Declarations
		private const string CLASSID = "cxSDTemplates";

		/// <summary>
		/// This instance owns the adapter; its connection is replaced on each local fill or save.
		/// </summary>
		private dsSDTemplatesTableAdapters.SDTemplateTableAdapter _taSDTemplate =
		new dsSDTemplatesTableAdapters.SDTemplateTableAdapter();

		public cxSDTemplates()
			: base (new dsSDTemplates())
		{
			Trace.WriteLine(CLASSID + "(0)");
		}

		public cxSDTemplates(DataSet dsContext) : base(dsContext)
		{
			Trace.WriteLine(CLASSID + "(1)");
		}

		public cxSDTemplates(DataSet dsContext,
			decimal dEffectiveId,
			decimal dPartitionId,
			decimal dTransactionId)
			: base(dsContext, dEffectiveId, dPartitionId, dTransactionId)
		{
			Trace.WriteLine(CLASSID + "(2)");
		}

		public cxSDTemplates(decimal dEffectiveId,
			decimal dPartitionId,
			decimal dTransactionId)
			: base(new dsSDTemplates(), dEffectiveId, dPartitionId, dTransactionId)
		{
			Trace.WriteLine(CLASSID + "(3)"); 
		}

		#endregion

		#region Automatic Code


		public override DbConnection PrimaryConnection
		{
			get
			{
				if (_taSDTemplate != null)
				{
					return _taSDTemplate.Connection;
				}
				return null;
			}
		}

		public dsSDTemplates ContextContents
		{
			get
			{
				return (dsSDTemplates) base.ContextContents;
			}
		}

		public override Int32 ContextFill()
		{
			ContextState = ContextStates.Fill;
			Int32 iRowCount = 0;
			try
			{
				// Marks any pending edits as unchanged before the reload.
				ContextContents.AcceptChanges();
				if (ConnType.Equals(ConnectionTypes.Local) && ConnVerify())
				{
					_taSDTemplate.Connection = ConnAsHdm;
			}

				// Constraints are off while rows stream in, and turning them back on checks the
				// whole table, which throws if the loaded data violates a constraint.
				ContextContents.EnforceConstraints = false;
				iRowCount += _taSDTemplate.Fill((ContextContents.SDTemplate));
				ContextContents.EnforceConstraints = true;
				ContextState = ContextStates.Idle;
			}
			finally
			{
				// Runs in finally, so RowsSelected is 0 when Fill throws before returning a count.
				RowsSelected = iRowCount;
				if (ConnType.Equals(ConnectionTypes.Local))
				{
					ConnRelease();
				}
			}
            return _iRowsEffected;
		}

		public override Int32 ContextSave()
		{
			ContextState = ContextStates.Fill;
			Int32 iRowCount = 0;
			try
			{
				if (ConnType.Equals(ConnectionTypes.Local) && ConnVerify())
				{
					_taSDTemplate.Connection = ConnAsHdm;
			}

				// Update writes each inserted, modified or deleted row according to its row state.
				iRowCount += _taSDTemplate.Update((ContextContents.SDTemplate));
				ContextState = ContextStates.Idle;
			}
			finally
			{
				// RowsUpdated is 0 if Update throws.
				RowsUpdated = iRowCount;
				if (ConnType.Equals(ConnectionTypes.Local))
				{
					ConnRelease();
				}
			}
            return _iRowsEffected;
		}


		public override DataTable PrimaryContent
		{
			get
			{
				return (ContextContents.SDTemplate);
			}
		}
		#endregion	
	}
}

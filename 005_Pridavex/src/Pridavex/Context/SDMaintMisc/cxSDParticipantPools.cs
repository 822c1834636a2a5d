/*
 * Loads participants, participant pools and pool assignments from three table adapters into one
 * typed DataSet, and writes pending changes back through the same adapters. When the context
 * manages its own connection, ContextFill and ContextSave first verify it and hand it to all three
 * adapters, then release it in a finally block even if a call throws. Each method records how many
 * rows it processed in RowsSelected or RowsUpdated.
 */
namespace Pridavex.Context.SDMaintMisc
{
	using System;
	using System.Diagnostics;

	using System.Data;
	using System.Data.Common;
	using Pridavex.Context;

	/// <summary>
	/// Participant pools maintenance context
	/// </summary>
	public class cxSDParticipantPools : KContextDetailSet, IContextDetailSet
	{
		#region Class Constants

		private const String CLASSID = "cxSDParticipantPools";

		#endregion

		/// <summary>
		/// Each of the three adapters is used by both ContextFill and ContextSave. In self-managed
		/// mode all three get the same connection before any of them runs.
		/// </summary>
		private dsSDParticipantPoolsTableAdapters.SDAssignPartPoolTableAdapter _taSDAssignPartPool = new dsSDParticipantPoolsTableAdapters.SDAssignPartPoolTableAdapter();
		private dsSDParticipantPoolsTableAdapters.SDParticipantTableAdapter _taSDParticipant = new dsSDParticipantPoolsTableAdapters.SDParticipantTableAdapter();
		private dsSDParticipantPoolsTableAdapters.SDParticipantPoolTableAdapter _taSDParticipantPool = new dsSDParticipantPoolsTableAdapters.SDParticipantPoolTableAdapter();
		
		/// <summary>
		/// Construct an instance of the Participant Pools context.
		/// </summary>
		public cxSDParticipantPools()
			: base(new dsSDParticipantPools())
		{
			Trace.WriteLine("cxSDParticipantPools(0)");
		}//


		/// <summary>
		/// Construct an instance of the Participant Pools context.
		/// </summary>
		public cxSDParticipantPools( DataSet dsContext)
			: base( dsContext)
		{
			Trace.WriteLine("cxSDParticipantPools(1)");
		}//

		public cxSDParticipantPools(DataSet dsContext, Decimal dEffectiveId, Decimal dPartitionId, Decimal dTransactionId)
			: 
			base(dsContext, dEffectiveId, dPartitionId, dTransactionId)
		{
			Trace.WriteLine("cxSDParticipantPools(2)");
		}//

		/// <summary>
		/// Overloaded constructor to allow creation with standard semantics
		/// </summary>
		/// <param name="dEffectiveId"></param>
		/// <param name="dPartitionId"></param>
		/// <param name="dTransactionId"></param>
		public cxSDParticipantPools(Decimal dEffectiveId, Decimal dPartitionId, Decimal dTransactionId)
			: 
			base(new dsSDParticipantPools(), dEffectiveId, dPartitionId, dTransactionId)
		{
			Trace.WriteLine("cxSDParticipantPools(3)");
		}//

		#region Required context element overrides

		/// <summary>
		/// Return the connection associated with the primary content area.
		/// </summary>
		public override DbConnection PrimaryConnection
		{
			get
			{
				if (_taSDParticipantPool != null)
				{
					return _taSDParticipantPool.Connection;
				}
				return null;
			}
		}//

		/// <summary>
		/// Expose the associated DataSet in a type-specific manner.
		/// </summary>
		public dsSDParticipantPools ContextContents
		{
			// The explicit cast throws InvalidCastException if this context was built through a
			// DataSet overload with a DataSet of another type.
			get { return (dsSDParticipantPools)base.ContextContents; }//EndGet
		}//

		public override Int32 ContextFill()
		{
			// Only the success path moves the state to ContextPopulated, so a failed fill leaves
			// it at ContextFilling.
			this.ContextState = ContextStates.ContextFilling;

			Int32 iRows = 0;

			try
			{
				// Pending edits are marked unchanged here, so a later ContextSave will not send
				// them.
				ContextContents.AcceptChanges();

				if (this.ConnType.Equals(KContext.ConnectionTypes.Self_Managed))
				{
					// If ConnVerify returns false, the adapters keep their previous connections
					// and the fills still run.
					if (this.ConnVerify())
					{
						_taSDParticipant.Connection = this.ConnAsHdm;
						_taSDParticipantPool.Connection = this.ConnAsHdm;
						_taSDAssignPartPool.Connection = this.ConnAsHdm;
					}
				}

				// Constraints are off while the three tables load one after another. Re-enabling
				// them checks every loaded row and throws ConstraintException on a violation.
				this.ContextContents.EnforceConstraints = false;

				// The counts add up across tables. For example, 10 participants, 3 pools and 12
				// assignments give 25.
				iRows += _taSDParticipant.Fill(ContextContents.SDParticipant);
				iRows += _taSDParticipantPool.Fill(this.ContextContents.SDParticipantPool);
				iRows += _taSDAssignPartPool.Fill(ContextContents.SDAssignPartPool);

				this.ContextContents.EnforceConstraints = true;
				this.ContextState = ContextStates.ContextPopulated;
			}
			finally
			{
				// This runs in finally, so the rows from fills that completed are recorded even
				// when a later fill throws.
				this.RowsSelected = iRows;
				if (this.ConnType.Equals(KContext.ConnectionTypes.Self_Managed))
				{
					this.ConnRelease();
				}
			}//Finally

			return this._iRowsEffected;
		}//ContextFill()

		public override Int32 ContextSave()
		{
			this.ContextState = ContextStates.ContextFilling;

			Int32 iRows = 0;

			try
			{
				if (this.ConnType.Equals(KContext.ConnectionTypes.Self_Managed))
				{
					if (this.ConnVerify())
					{
						_taSDParticipant.Connection = this.ConnAsHdm;
						_taSDParticipantPool.Connection = this.ConnAsHdm;
						_taSDAssignPartPool.Connection = this.ConnAsHdm;
					}
				}

				// Each Update sends only added, modified or deleted rows. The assignment table is
				// written after both of the others.
				iRows += _taSDParticipantPool.Update(this.ContextContents.SDParticipantPool);
				iRows += _taSDParticipant.Update(ContextContents.SDParticipant);
				iRows += _taSDAssignPartPool.Update(ContextContents.SDAssignPartPool);

				this.ContextState = ContextStates.ContextPopulated;
			}
			finally
			{
				// Like in ContextFill, a partial total is kept if one of the updates throws.
				this.RowsUpdated = iRows;
				if (this.ConnType.Equals(KContext.ConnectionTypes.Self_Managed))
				{
					this.ConnRelease();
				}

			}//Finally

			return this._iRowsEffected;
		}//ContextSave()

		public override System.Data.DataTable PrimaryContent
		{
			// This is the pool table, the same one whose adapter supplies PrimaryConnection.
			get { return ContextContents.SDParticipantPool;	}//EndGet
		}

		#endregion
	}//EndContext
}

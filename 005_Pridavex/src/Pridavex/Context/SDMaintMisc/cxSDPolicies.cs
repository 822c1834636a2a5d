using System;
using System.Data;
using System.Diagnostics;
using System.Linq;

using Pridavex.AppFoundation;

namespace Pridavex.Context.SDMaintMisc
{
	public class cxSDPolicies : KContextDetailSet, IContextDetailSet
	{
		//--------------
		// Host info
		//--------------
		# region Host info

		private const string CLASSID = "cxSDPolicies";
		
		# endregion //Host Info

		//--------------
		// Local Members
		//--------------
		# region Local Members
		
		//Declare tableadapters
		private dsSDPoliciesTableAdapters.SDHoursTableAdapter _taSDHours = new dsSDPoliciesTableAdapters.SDHoursTableAdapter();
		private dsSDPoliciesTableAdapters.SDPolicyTableAdapter _taSDPolicy = new dsSDPoliciesTableAdapters.SDPolicyTableAdapter();
		private dsSDPoliciesTableAdapters.SDPolicyKVarAssocTableAdapter _taSDPolicyKVarAssoc = new dsSDPoliciesTableAdapters.SDPolicyKVarAssocTableAdapter();
		private dsSDPoliciesTableAdapters.KProcVarTableAdapter _taKProcVar = new dsSDPoliciesTableAdapters.KProcVarTableAdapter();

		# endregion //Local Members

		//--------------
		// constructors
		//--------------
		# region Constructors

		/// <summary>
		/// Instantiate a blank context.
		///	</summary>
		public cxSDPolicies()
			: base(new dsSDPolicies())
		{
			Trace.WriteLine("cxSDPolicies(0)");
		}

		/// <summary>
		/// Instantiate and wrap a context around a data set.
		///	</summary>
		public cxSDPolicies(System.Data.DataSet dsContext)
			: base(dsContext)
		{
			Trace.WriteLine("cxSDPolicies(1)");
		}

		/// <summary>
		/// Wrap a context around a set.
		/// </summary>
		public cxSDPolicies(System.Data.DataSet dsContext, decimal dEffectiveId, decimal dPartitionId, decimal dTransactionId)
			: base(dsContext, dEffectiveId, dPartitionId, dTransactionId)
		{
			Trace.WriteLine("cxSDPolicies(2)");
		}

		/// <summary>
		/// Instantiate a dataset + context
		/// </summary>
		public cxSDPolicies(decimal dEffectiveId, decimal dPartitionId, decimal dTransactionId)
			: base(new dsSDPolicies(), dEffectiveId, dPartitionId, dTransactionId)
		{
			Trace.WriteLine("cxSDPolicies(3)");
		}

		# endregion //Constructors

		//--------------
		// Connections
		//--------------
		# region Connections
		
		/// <summary>
		/// Get the connection for the stuff that you are reading. Since we can ready from multiple tables and must set the connection for 
		/// all table adapters, we cannot use their connections.
		/// </summary>
		public override System.Data.Common.DbConnection PrimaryConnection
		{
			// This is the policy adapter's connection, which fill and save set to the shared one
			// for internal connections.
			get
			{
				if (_taSDPolicy != null)
				{
					return _taSDPolicy.Connection;
				}
				else
				{
					return null;
				}
			}
		}
		
		# endregion //Connections

		//--------------
		// Context Members
		//--------------
		# region Context Members

		/// <summary>
		/// Strongly typed accessor to the dataset.
		/// </summary>
		 public dsSDPolicies ContextContents //Redefinition of the member in the parent
		{
			get
			{
				// A context built from a DataSet that is not a dsSDPolicies makes this cast throw
				// InvalidCastException.
				return (dsSDPolicies) base.ContextContents;
			}
		}

		# endregion //Context Members

		//---------------
		// Load and save
		//---------------
		# region Load and Save

		/// <summary>
		/// Fill the contents from the database. Override needed to handle complex child elements.
		/// </summary>
		/// <returns>Return the number of rows effected.</returns>
		public override int ContextFill()
		{
			ContextState = ContextStates.Loading;

			int iRows = 0;
			try
			{
				// Pending edits are accepted first, so they will not be sent by a later save.
				ContextContents.AcceptChanges();

				// Adapters get the shared connection only for internal connections that verify.
				// Otherwise each keeps whatever connection it already had.
				if (ConnType.Equals(KContext.ConnectionTypes.Internal))
				{
					if (ConnVerify())
					{//If we had a good connection.
						_taSDHours.Connection = ConnAsHdm;
						_taSDPolicy.Connection = ConnAsHdm;
					    _taSDPolicyKVarAssoc.Connection = ConnAsHdm;
						_taKProcVar.Connection = ConnAsHdm;
					}
				}

				// Constraints are off while the four tables fill, so child rows may arrive before
				// their parents. Turning them back on checks every loaded row at once and throws
				// ConstraintException if any row breaks a dataset constraint.
				this.ContextContents.EnforceConstraints = false;
                iRows += _taSDHours.Fill(ContextContents.SDHours);
                iRows += _taSDPolicy.Fill(ContextContents.SDPolicy);
                iRows += _taSDPolicyKVarAssoc.Fill(ContextContents.SDPolicyKVarAssoc);
                iRows += _taKProcVar.Fill(ContextContents.KProcVar);
				this.ContextContents.EnforceConstraints = true;

				// Reached only when every fill succeeds. After an exception the state stays
				// Loading.
				ContextState = ContextStates.Active;
			}
			finally
			{
				// Runs even after a failure, so the count may cover only the tables filled before
				// it.
				RowsSelected = iRows;
				if (ConnType.Equals(KContext.ConnectionTypes.Internal))
				{
					// Only an internal connection is released here. Other connection types are
					// left as they are.
					ConnRelease();
				}
			}

			return _iRowsEffected;
		}

		/// <summary>
		/// Save something. Overridden to handle complex child elements.
		/// </summary>
		/// <returns>Returns the number of rows effected.</returns>
		public override int ContextSave()
		{
			// The state reads Loading for the whole save as well.
			ContextState = ContextStates.Loading;
			int iRows = 0;
			try
			{
				if (ConnType.Equals(KContext.ConnectionTypes.Internal))
				{
					if (ConnVerify())
					{//If we had a good connection.
						_taSDHours.Connection = ConnAsHdm;
						_taSDPolicy.Connection = ConnAsHdm;
					    _taSDPolicyKVarAssoc.Connection = ConnAsHdm;
						_taKProcVar.Connection = ConnAsHdm;
					}
				}

				iRows += _taSDHours.Update(ContextContents.SDHours);
				iRows += _taSDPolicy.Update(ContextContents.SDPolicy);
				iRows += _taKProcVar.Update(ContextContents.KProcVar);//KProcVar before assoc
				iRows += _taSDPolicyKVarAssoc.Update(ContextContents.SDPolicyKVarAssoc);

				ContextState = ContextStates.Active;//We are still loaded here for associated windows.
			}
			finally
			{
				// On failure this records only the rows changed before the exception.
				RowsUpdated = iRows;
				if (ConnType.Equals(KContext.ConnectionTypes.Internal))
				{
					ConnRelease();
				}
			}

			return _iRowsEffected;
		}

		# endregion //Load and Save
		
		//-------------
		// Overridables
		//-------------
		# region Overridables
		
		/// <summary>
		/// For this context the policy table is the primary table.
		/// </summary>
		public override System.Data.DataTable PrimaryContent
		{
			get
			{
				return ContextContents.SDPolicy;
			}
		}
		
		# endregion //Overridables
	}
}

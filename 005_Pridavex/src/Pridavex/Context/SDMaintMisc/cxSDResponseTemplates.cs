/*
 * Loads and saves the note (response) templates through one table adapter, into a
 * dsSDResponseTemplates that holds a single table. ContextFill reloads that table and ContextSave
 * writes it back. On a local context, both first point the adapter at ConnAsHdm and release the
 * connection in a finally block, so the release also happens when the adapter throws.
 * ContextContents and PrimaryContent give the base context the typed DataSet and its table.
 */
using System;
using System.Diagnostics;
using Pridavex.Context;
using System.Data;
using System.Data.Common;

namespace Pridavex.Context.SDMaintMisc
{
	/// <summary>
	/// Context of the note (response) templates: kasadmin.SDResponseTemplate, as the response template dialogs of
	/// desk maintenance add, change, rename and delete them.
	/// </summary>
	public class cxSDResponseTemplates : KContextDetailSet, IContextDetailSet
	{
		private const string CLASSID = "cxSDResponseTemplates";
		/// <summary>
		/// One adapter serves every fill and save of this context; PrimaryConnection reports its
		/// connection, which ContextFill and ContextSave replace with ConnAsHdm on a local context.
		/// </summary>
		private dsSDResponseTemplatesTableAdapters.SDResponseTemplateTableAdapter _taSDResponseTemplate =
			new dsSDResponseTemplatesTableAdapters.SDResponseTemplateTableAdapter();

		public cxSDResponseTemplates()
			: base(new dsSDResponseTemplates())
		{
			Trace.WriteLine(CLASSID + "(0)");
		}

		public cxSDResponseTemplates(DataSet dsContext) : base(dsContext)
		{
			Trace.WriteLine(CLASSID + "(1)");
		}

		public cxSDResponseTemplates(DataSet dsContext, decimal dEffectiveId, decimal dPartitionId, decimal dTransactionId)
			: base(dsContext, dEffectiveId, dPartitionId, dTransactionId)
		{
			Trace.WriteLine(CLASSID + "(2)");
		}

		public cxSDResponseTemplates(decimal dEffectiveId, decimal dPartitionId, decimal dTransactionId)
			: base(new dsSDResponseTemplates(), dEffectiveId, dPartitionId, dTransactionId)
		{
			Trace.WriteLine(CLASSID + "(3)");
		}

		public override DbConnection PrimaryConnection
		{
			get { return _taSDResponseTemplate != null ? _taSDResponseTemplate.Connection : null; }
		}

		public dsSDResponseTemplates ContextContents
		{
			// Casts the base's DataSet; a context built from a DataSet of another type, through a
			// constructor that takes one, throws InvalidCastException here on first use.
			get { return (dsSDResponseTemplates)base.ContextContents; }
		}

		public override Int32 ContextFill()
		{
			ContextState = ContextStates.Fill;
			Int32 iRowCount = 0;
			try
			{
				// AcceptChanges clears the change marks of every row before the reload, so edits
				// not yet saved are no longer picked up by a later ContextSave.
				ContextContents.AcceptChanges();
				if (ConnType.Equals(ConnectionTypes.Local) && ConnVerify())
				{
					_taSDResponseTemplate.Connection = ConnAsHdm;
				}
				// Constraints stay off while the adapter adds rows; setting them on again checks
				// all rows at once and throws ConstraintException if the loaded data breaks one.
				ContextContents.EnforceConstraints = false;
				iRowCount += _taSDResponseTemplate.Fill(ContextContents.SDResponseTemplate);
				ContextContents.EnforceConstraints = true;
				ContextState = ContextStates.Idle;
			}
			finally
			{
				// Runs on success and failure alike: if Fill throws, RowsSelected gets 0 and
				// ContextState stays Fill.
				RowsSelected = iRowCount;
				if (ConnType.Equals(ConnectionTypes.Local))
				{
					ConnRelease();
				}
			}
			// The result is the base field _iRowsEffected, read after the finally block has set
			// RowsSelected, not iRowCount itself.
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
					_taSDResponseTemplate.Connection = ConnAsHdm;
				}
				// The count Update returns goes to RowsUpdated in the finally block; if Update
				// throws, RowsUpdated gets 0.
				iRowCount += _taSDResponseTemplate.Update(ContextContents.SDResponseTemplate);
				ContextState = ContextStates.Idle;
			}
			finally
			{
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
			get { return ContextContents.SDResponseTemplate; }
		}
	}

	/// <summary>The note (response) templates.</summary>
	public partial class dsSDResponseTemplates : DataSet
	{
		public dsSDResponseTemplates()
		{
			DataSetName = "dsSDResponseTemplates";
			Tables.Add(SDResponseTemplate = new SDResponseTemplateDataTable());
		}

		public SDResponseTemplateDataTable SDResponseTemplate { get; private set; }

		/// <summary>
		/// The table's columns are the shared Base columns plus rowDesc, subject and body, given as
		/// one spec string to SDMaintMiscTable.
		/// </summary>
		public class SDResponseTemplateDataTable : SDMaintMiscTable { public SDResponseTemplateDataTable() : base("SDResponseTemplate", Base + "rowDesc subject body") { } }
	}
}

namespace Pridavex.Context.SDMaintMisc.dsSDResponseTemplatesTableAdapters
{
	public class SDResponseTemplateTableAdapter : SDMaintMiscTableAdapter { public SDResponseTemplateTableAdapter() : base("SDResponseTemplate") { } }
}

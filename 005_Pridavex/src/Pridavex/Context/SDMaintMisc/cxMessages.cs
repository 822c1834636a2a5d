using System.Data;
using System.Diagnostics;

using Pridavex.AppFoundation;

namespace Pridavex.Context.SDMaintMisc
{
	/// <summary>
	/// Holds the contents of the Message Administration related entities (un-filtered).
	/// </summary>
	/// <remarks>
	/// ContextSave() updates Attachments first in the event the update originated
	/// from a Remote.  When this happens, and the Message is updated, the Foreign Key
	/// to the attachments can become null.
	/// </remarks>

	public class cxMessages : KContextDetailSet, IContextDetailSet
	{
		private const string CLASSID = "cxMessages";

		private dsMessagesTableAdapters.MESSAGESTableAdapter _taMessage = new dsMessagesTableAdapters.MESSAGESTableAdapter();
		private dsMessagesTableAdapters.MESSAGEATTACHMENTSTableAdapter _taMessageAttachment = new dsMessagesTableAdapters.MESSAGEATTACHMENTSTableAdapter();

		/// <summary>
		/// Default constructor.  Creates a null context (does not fill)
		/// </summary>
		public cxMessages() : base(new dsMessages())
		{
			Trace.WriteLine("cxMessages(0)");
			// none
		}

		/// <summary>
		/// Contextual Constructor for new EDS usage.
		/// </summary>
		/// <param name="dsContext">The dataset that will house the Contentx</param>
		public cxMessages(DataSet dsContext) : base(dsContext)
		{
			Trace.WriteLine("cxMessages(1)");
			// none
		}

		/// <summary>
		/// Contextual constructor that fills the context with records filtered by the
		/// effective dates, partition, and transaction ID
		/// </summary>
		/// <param name="dsContext">The Data Set to house the tables in the context</param>
		/// <param name="dEffectiveId">Effective Date key, or 0.00 if all results are desired</param>
		/// <param name="dPartitionId">The PRTN_ID for the records affected</param>
		/// <param name="dTransactionId">The TRANS_ID of the records affected, 0.00 for all</param>
		public cxMessages(DataSet dsContext, decimal dEffectiveId, decimal dPartitionId, decimal dTransactionId) : base(dsContext, dEffectiveId, dPartitionId, dTransactionId)
		{
			Trace.WriteLine("cxMessages(2)");
			// none
		}

		/// <summary>
		/// Expandable Context Constructor
		/// </summary>
		/// <param name="dEffectiveId">Effective Date key, or 0.00 if all results are desired</param>
		/// <param name="dPartitionId">The PRTN_ID for the records affected</param>
		/// <param name="dTransactionId">The TRANS_ID of the records affected, 0.00 for all</param>
		public cxMessages(decimal dEffectiveId, decimal dPartitionId, decimal dTransactionId) : base(new dsMessages(), dEffectiveId, dPartitionId, dTransactionId)
		{
			Trace.WriteLine("cxMessages(3)");
			// none
		}

		/// <summary>
		/// Exposes the primary connection for the interfce
		/// </summary>
		public override System.Data.Common.DbConnection PrimaryConnection
		{
			get
			{
				// This is null only if the message adapter is missing. It is created with the
				// instance, so normally the adapter's connection is returned.
				if (_taMessage != null)
				{
					return _taMessage.Connection;
				}

				return null;
			}
		}

		/// <summary>
		/// The context contents, accessible as the actual database record set
		/// </summary>
		public dsMessages ContextContents
		{ 
			get
			{ 
				// This cast throws if the DataSet given to a constructor is not a dsMessages.
				return (dsMessages)base.ContextContents;
			} 
		}

		/// <summary>
		/// Fills the context with the messages and their attachments
		/// </summary>
		/// <returns>The number of rows selected</returns>
		public override int ContextFill()
		{
			// temporary holder of rows selected
			int iRowsTemp = 0;

			// set context state
			this.ContextState = ContextStates.Fill;

			// try this
			try
			{
				// update the cache
				this.ContextContents.AcceptChanges();

				// make sure we are allowed to connect
				if (base.ConnType == ConnectionTypes.Basic && base.ConnVerify())
				{
					// The adapters get the shared connection only for a Basic connection that
					// verifies. Otherwise they keep whatever connection they already hold.
					this._taMessage.Connection = base.ConnAsHdm;
					this._taMessageAttachment.Connection = base.ConnAsHdm;
				}

				// try this fill action
				this.ContextContents.EnforceConstraints = false;
				// Constraints stay off while the two tables load separately, so attachments need
				// not arrive after their messages. Turning them back on validates both tables
				// together and throws if the loaded rows break a key or relation.
				iRowsTemp = iRowsTemp + this._taMessage.Fill(this.ContextContents.MESSAGES);
				iRowsTemp = iRowsTemp + this._taMessageAttachment.Fill(this.ContextContents.MESSAGEATTACHMENTS);
				this.ContextContents.EnforceConstraints = true;

				// set context state
				this.ContextState = ContextStates.None;
			}
			finally
			{
				// set the effect rows
				base.RowsSelected = iRowsTemp;

				// release the connection if no other holders are active
				if (base.ConnType == ConnectionTypes.Basic)
				{
					// This runs even when the fill throws, so a Basic connection is always handed
					// back. Other connection types are released elsewhere.
					base.ConnRelease();
				}
			}

			// return number of rows effected
			return _iRowsEffected;
		}

		/// <summary>
		/// Saves the contents of this context
		/// </summary>
		/// <returns>The rows effected by the save</returns>
		public override int ContextSave()
		{
			// temporary holder of rows selected
			int iRowsTemp = 0;

			// set context state
			this.ContextState = ContextStates.Fill;

			// try this
			try
			{
				// make sure we are allowed to connect
				if (base.ConnType == ConnectionTypes.Basic && base.ConnVerify())
				{
					// Both adapters must share the same connection so the two updates run against
					// one database.
					this._taMessage.Connection = base.ConnAsHdm;
					this._taMessageAttachment.Connection = base.ConnAsHdm; 
				}

				// Performs the updates, attachments first
				iRowsTemp = iRowsTemp + this._taMessageAttachment.Update(this.ContextContents.MESSAGEATTACHMENTS); 
				// Messages are written only after attachments. When the change came from a remote,
				// updating the message first can leave its foreign key to the attachments null.
				iRowsTemp = iRowsTemp + this._taMessage.Update(this.ContextContents.MESSAGES);

				// set context state
				this.ContextState = ContextStates.None;
			}
			finally
			{
				// set the effect rows
				base.RowsUpdated = iRowsTemp;

				// release the connection if no other holders are active
				if (base.ConnType == ConnectionTypes.Basic)
				{
					base.ConnRelease();
				}
			}

			// return number of rows effected
			return _iRowsEffected;
		}

		/// <summary>
		/// A normalized export of the primary context entity table
		/// </summary>
		public override System.Data.DataTable PrimaryContent
		{
			get
			{
				// Messages are the primary entity. Attachments are reached only through
				// ContextContents.
				return this.ContextContents.MESSAGES;
			}
		}

		/// <summary>
		/// A normalized export of the name string for the primary table
		/// </summary>
		public override string PrimaryTableName
		{
			get { return "Message"; }		// MESSAGES
		}
	}
}

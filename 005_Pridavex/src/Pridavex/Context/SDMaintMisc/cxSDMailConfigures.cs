 using Pridavex.Context.SDMaintMisc.dsSDMailConfiguresTableAdapters;

namespace Pridavex.Context.SDMaintMisc
{
  public class cxSDMailConfigures : KContextDetailSet, IContextDetailSet
  {
    #region Class identity
    private const string CLASSID = "cxSDMailConfigures";
    #endregion
    private SDEMailConfigureTableAdapter _taSDEMailConfigure;
    private SDEmailStatusTableAdapter _taSDEmailStatus;
    private TreePresNodeTableAdapter _taTreePresNode;
    
    #region Constructors
    /// <summary>
    /// Constructs a context object that does not participate in a transaction.
    /// </summary>
    public cxSDMailConfigures()
      : base(new dsSDMailConfigures())
    {
      System.Diagnostics.Trace.WriteLine("cxSDMailConfigures(0)");
      _taSDEMailConfigure = new SDEMailConfigureTableAdapter();
      _taSDEmailStatus = new SDEmailStatusTableAdapter();
      _taTreePresNode = new TreePresNodeTableAdapter();
    }

    /// <summary>
    /// Constructs a context object that does not participate in a transaction and fills itself with data from the context parameter
    /// </summary>
    public cxSDMailConfigures(System.Data.DataSet dsContext)
      : base(dsContext)
    {
      System.Diagnostics.Trace.WriteLine("cxSDMailConfigures(1)");
      _taSDEMailConfigure = new SDEMailConfigureTableAdapter();
      _taSDEmailStatus = new SDEmailStatusTableAdapter();
      _taTreePresNode = new TreePresNodeTableAdapter();
    }

    /// <summary>
    /// Constructs a context object that participates in a transaction.
    /// </summary>
    /// <param name="dEffectiveId">The effectively scoped organization that user id resizes in.</param>
    /// <param name="dPartitionId">The partition id that the context objust will operate on.</param>
    /// <param name="dTransactionId">The transaction id that the context object can participate in.</param>
    public cxSDMailConfigures(System.Data.DataSet dsContext, decimal dEffectiveId, decimal dPartitionId, decimal dTransactionId)
      : base(dsContext, dEffectiveId, dPartitionId, dTransactionId)
    {
      System.Diagnostics.Trace.WriteLine("cxSDMailConfigures(2)");
      _taSDEMailConfigure = new SDEMailConfigureTableAdapter();
      _taSDEmailStatus = new SDEmailStatusTableAdapter();
      _taTreePresNode = new TreePresNodeTableAdapter();
    }
    #region Alternative ContextFill
    /// <summary>
    /// Constructs a context object that participates in a transaction.
    /// </summary>
    /// <param name="dEffectiveId">The effectively scoped organization that user id resizes in.</param>
    /// <param name="dPartitionId">The partition id that the context objust will operate on.</param>
    /// <param name="dTransactionId">The transaction id that the context object can participate in.</param>
    public cxSDMailConfigures(decimal dEffectiveId, decimal dPartitionId, decimal dTransactionId)
      : base(new dsSDMailConfigures(), dEffectiveId, dPartitionId, dTransactionId)
    {
      System.Diagnostics.Trace.WriteLine("cxSDMailConfigures(3)");
      _taSDEMailConfigure = new SDEMailConfigureTableAdapter();
      _taSDEmailStatus = new SDEmailStatusTableAdapter();
      _taTreePresNode = new TreePresNodeTableAdapter();
    }
    #endregion Alternative ContextFill
    #endregion Constructors
    #region Overridden members
    /// <summary>
    /// The primary db connection of this context.
    /// </summary>
    public override System.Data.Common.DbConnection PrimaryConnection
    {
      get
      {
        // The configuration adapter's connection stands for the whole context. Null is returned
        // only when that adapter does not exist.
        if (_taSDEMailConfigure != null)
          return _taSDEMailConfigure.Connection;
        return null;
      }
    }

    /// <summary>
    /// The Context Contents represented as the strongly type dataset associated with this context class
    /// </summary>
    public dsSDMailConfigures ContextContents
    {
      get
      {
        // This cast holds when the base contents are a dsSDMailConfigures. The constructors that
        // take a DataSet accept any DataSet.
        return (dsSDMailConfigures)base.ContextContents;
      }
    }

    /// <summary>
    /// Retrieves data into the corresponding Context Contents
    /// </summary>
    /// <see cref="Pridavex.Context.KContext.ContextFill"/>
    public override int ContextFill()
    {
      ContextState = ContextStates.Busy;

      int iRowsEffected = 0;
      try
      {
        // Any pending row changes are accepted before reloading, so rows already in memory count
        // as unchanged rather than as edits still waiting to be saved.
        ContextContents.AcceptChanges();
        // With a dedicated connection, both adapters are pointed at the context's own connection
        // before use. Otherwise they keep whatever connection they already hold.
        if (this.ConnType.Equals(ConnectionTypes.Dedicated))
        {
          // If verification fails, the adapters are left on their previous connections and the
          // fill still goes ahead.
          if (ConnVerify())
          {
            _taSDEMailConfigure.Connection = ConnAsHdm;
            _taSDEmailStatus.Connection = ConnAsHdm;
          }
        }
        // Constraints are switched off while both tables load, so rows can arrive in any order
        // without the typed DataSet rejecting them part way through. They are switched back on
        // once both tables are filled.
        ContextContents.EnforceConstraints = false;
        // The returned row counts add up across tables. For example, 3 configuration rows and 5
        // status rows give 8.
        iRowsEffected += _taSDEMailConfigure.Fill(ContextContents.SDEMailConfigure);
        iRowsEffected += _taSDEmailStatus.Fill(ContextContents.SDEmailStatus);

        ContextContents.EnforceConstraints = true;
        // Idle is set only after every step succeeds. If an exception escapes, the context stays
        // Busy.
        ContextState = ContextStates.Idle;
      }
      finally
      {
        // This runs even when a fill throws, so RowsSelected always records the rows counted up to
        // that point. It is zero if the first fill fails.
        RowsSelected = iRowsEffected;
        // A dedicated connection is released on both success and failure, so it is never held open
        // between calls.
        if (ConnType.Equals(ConnectionTypes.Dedicated))
          ConnRelease();
      }

      return _iRowsEffected;
    }
    /// <summary>
    /// Saves the contens of this context instance.
    /// </summary>
    /// <returns>the number of rows that were saved</returns>
    public override int ContextSave()
    {
      ContextState = ContextStates.Busy;

      int iRowsEffected = 0;
      try
      {
        if (this.ConnType.Equals(ConnectionTypes.Dedicated))
        {
          if (ConnVerify())
          {
            _taSDEMailConfigure.Connection = ConnAsHdm;
            _taSDEmailStatus.Connection = ConnAsHdm;
          }
        }
        // Configuration rows are written before status rows. Both use the connection chosen above.
        iRowsEffected += _taSDEMailConfigure.Update(this.ContextContents.SDEMailConfigure);
        iRowsEffected += _taSDEmailStatus.Update(this.ContextContents.SDEmailStatus);
        ContextState = ContextStates.Idle;
      }
      finally
      {
        // This records the rows written even if the second update throws. In that case only the
        // configuration rows are counted.
        RowsUpdated = iRowsEffected;
        if (ConnType.Equals(ConnectionTypes.Dedicated))
          ConnRelease();
      }
      return _iRowsEffected;
    }

    /// <summary>
    /// The Context Contents represented primary data table.
    /// </summary>
    public override System.Data.DataTable PrimaryContent
    {
      get
      {
        // SDEMailConfigure is treated as the primary table. SDEmailStatus is secondary.
        return ContextContents.SDEMailConfigure;
      }
    }
    #endregion
  }
}

using Hermes;

namespace Pridavex.Context.SDMaintMisc

{
    /// <summary>
    /// Transaction component for changing Service Desk category operations.
    /// </summary>
    public class txChgServDeskCategories : txChgServDeskDefns
	{
		#region "Constructors"

		/// <summary>
		/// Reuses every phase of the desk change transaction unchanged; only the constructors are
		/// declared here.
		/// </summary>
		public txChgServDeskCategories() {}

		public txChgServDeskCategories(decimal idEffective, decimal idPartition, decimal idTransaction) : base(idEffective, idPartition, idTransaction) { }
		#endregion

	}
	
}

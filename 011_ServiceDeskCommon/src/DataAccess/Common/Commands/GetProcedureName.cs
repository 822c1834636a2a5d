
/*
 * Reads the REF and treeFullPath of the treePresNode with the given id; the query is set in
 * Initialize, and the base initialization runs after it.
 */
using Pridavex.AppFoundation.Data;

namespace ServiceDesk.Common.DataAccess.Common.Commands
{							   
	public class GetProcedureName : SelectCommand
	{
		#region Constructors

		public GetProcedureName(decimal Id) : base()
		{
		    baseCommand.Parameters.AddWithValue("@ID", Id);
		}

		#endregion

		#region Overrides -----------------------------------------------------------------------------------

		/// <summary>
		/// SQL statement initialization.
		/// </summary>
		protected override void Initialize()
		{
		    BaseSqlStatement = "select REF, treeFullPath from treePresNode where id = @ID";
		    base.Initialize();
		}

		#endregion
	}
}

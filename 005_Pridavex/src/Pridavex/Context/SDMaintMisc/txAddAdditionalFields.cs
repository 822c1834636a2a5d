/*
 * Runs the base transaction engine on the target context and then saves that context. Before that
 * it checks that the connection type is HDM and that DataManager and the connection are set. It
 * then takes the first input node as a table, looks up REF in it with FindItem and calls
 * VerifySingleNode for SDFieldFormat and Amt.
 */
using System;

using System.Data.SqlClient;
using System.Data.SqlTypes;


using Pridavex.Context;
using Hermes;
using Pridavex.Model;
using Pridavex.Model.Interaction;

using ServiceDesk.Common;


namespace Pridavex.Context.SDMaintMisc {
	// <summary>
	/// Transaction object to add additional fields to a service desk table
	/// </summary>
	public class txAddAdditionalFields : KTransactionEngine {

		public txAddAdditionalFields() {}
		public txAddAdditionalFields(decimal idEffective, decimal idPartition, decimal idTransaction) : base(idEffective, idPartition, idTransaction) {}


		public override int Execute(KTransactionBase txCustom, KContextDetailSet cxTarget) {

			if (ConnType != ConnectionTypes.HDM) {
				throw new ArgumentException("Only ConnectionTypes.HDM supported!", ConnType.ToString());
			} else if (DataManager == null || ConnAsHdm == null) {
				throw new ArgumentException("Missing Hermes DataManager and/or Connection!");
			}

			TransactionTable _tbl = (TransactionTable)(txCustom.InputElementNodes[0]);

			TransactionColumn nodeKey = (TransactionColumn)(FindItem(_tbl, "REF"));

			VerifySingleNode(_tbl, "SDFieldFormat", "Amt");

			// Runs only after every check above; ContextSave is reached only when base.Execute
			// returns without throwing, and the base result is passed back unchanged.
			int ret = base.Execute(txCustom, cxTarget);

			cxTarget.ContextSave();

			return ret;
		}

	}
}

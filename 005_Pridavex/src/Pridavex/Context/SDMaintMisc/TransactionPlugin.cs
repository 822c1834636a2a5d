/*
 * Declares an empty plugin type deriving from KContextPluginBase, with only a parameterless
 * constructor.
 */
using System.Data.SqlClient;
using System.Data.SqlTypes;


using Pridavex.Context;
using Hermes;
using Pridavex.Model;
using Pridavex.Model.Interaction;

namespace Pridavex.Context.SDMaintMisc {
	public class TransactionPlugin : KContextPluginBase {

		public TransactionPlugin(){}
	}
}

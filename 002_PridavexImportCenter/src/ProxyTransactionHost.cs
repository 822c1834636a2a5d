/*
 * Wraps the session State as a plugin host: the constructor gives it a new DataManager, a hermes
 * object carrying the session header and the shared Hermes root path, and Process does nothing and
 * returns true.
 */
using System.Data.SqlClient;
using Hermes;
using Pridavex.Application;
using Pridavex.Model.Interaction;

namespace Pridavex.ImportCenter
{
    public class ProxyTransactionHost : GenericPluginBase
    {
        private State _state = null; 

        public ProxyTransactionHost(State state)
        {
            _state = state;
            this.ADODataManager = new Hermes.DataManager();
            this.hermes = new Hermes.hermes();
            this.hermes.HermesHeader = _state.GetHeader();
            Util.devHermesPath = Util.GetPathHermesRoot();
        }

        public override bool Process()
        {
            return true;
        }
    }
}

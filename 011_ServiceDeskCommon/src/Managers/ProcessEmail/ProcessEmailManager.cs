/*
 * Thin wrapper over ProcessEmailDataProvider. The parameterless constructor creates its own
 * provider, the other takes one from the caller, and HandleIgnoreOldTicRequestRecords forwards to
 * IgnoreOldTicRequestRecords.
 */
using Pridavex.AppFoundation.Data;
using ServiceDesk.Common.DataAccess.ProcessEmail;

namespace ServiceDesk.Common.Managers.ProcessEmail
{
    public class ProcessEmailManager
    {
        private ProcessEmailDataProvider _processEmailDP;
  
        public ProcessEmailManager()
        {
            this._processEmailDP = new ProcessEmailDataProvider();
        }
       
        public ProcessEmailManager(ProcessEmailDataProvider processEmailDP)
        {
            this._processEmailDP = processEmailDP;
        }

        public void HandleIgnoreOldTicRequestRecords()
        {
            this._processEmailDP.IgnoreOldTicRequestRecords();
        }
    }
}

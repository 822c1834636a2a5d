/*
 * Exposes the time formatting of CommonPluginBase to the web pages. The constructor sets up a data
 * manager and a hermes transaction built from the given header. FormatDateTime forwards to the
 * base FormatTime, and FormatRelativeTime forwards to the base method of the same name. Process is
 * not supported and always throws.
 */
using System;
using Pridavex.Application;

namespace Pridavex.ServiceDesk.Web
{
    /// <summary>
    /// Stub plugin providing date and time formatting.
    /// </summary>
    public class PluginProxy : CommonPluginBase
    {
        public PluginProxy( Hermes.hermesHeader hermesHeader )
        {
            ADODataManager = new Hermes.DataManager();
            hermes = new Hermes.hermes();
            hermes.HermesHeader = hermesHeader;
            hermes.MTTransaction = new Hermes.mTTransaction();
            // Plugin, conduit and class are fixed values, the same for every instance.
            hermes.MTTransaction.Plugin = "MaintServDesk";
            hermes.MTTransaction.Conduit = "MaintServDesk";
            hermes.MTTransaction.Class = "rIncidentEdit";
        }

        public string FormatRelativeTime(DateTime when )
        {
            return base.FormatRelativeTime(when);
        }

        public string FormatDateTime(DateTime when )
        {
            return base.FormatTime(when);
        }

        public override bool Process()
        {
            throw new NotSupportedException();
        }
    }
}

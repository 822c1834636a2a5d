// 005's settings, continued: the connection string the table adapters start with is the platform's (the
// platform settings' ConnectionString: the database on this machine), not the address compiled in.
using System.Configuration;

namespace Pridavex.Context.SDMaintMisc.Properties
{
    internal sealed partial class Settings
    {
        protected override void OnSettingsLoaded(object sender, SettingsLoadedEventArgs e)
        {
            base.OnSettingsLoaded(sender, e);
            this["ksubscribersConnectionString"] = Hermes.PlatformSettings.ConnectionString;
        }
    }
}

using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;

namespace Pridavex.Context.SDMaintMisc.Properties
{
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());

        public Settings()
        {
        }

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [SpecialSetting(SpecialSetting.ConnectionString)]
        [DefaultSettingValue("Dsn=Pridavex;description=Pridavex;uid=appadmin;app=Microsoft® Visual Studio® 2005;wsid=DEV-WORKSTATION;database=ksubscribers;network=DBMSLPCN;trusted_connection=Yes")]
        public string ksubscribersConnectionStringODBC
        {
            get { return (string)this["ksubscribersConnectionStringODBC"]; }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [SpecialSetting(SpecialSetting.ConnectionString)]
        [DefaultSettingValue("Data Source=DEV-WORKSTATION;Initial Catalog=ksubscribers;Integrated Security=True")]
        public string ksubscribersConnectionStringSQL
        {
            get { return (string)this["ksubscribersConnectionStringSQL"]; }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [SpecialSetting(SpecialSetting.ConnectionString)]
        [DefaultSettingValue("Data Source=.;Initial Catalog=ksubscribers;Integrated Security=True")]
        public string ksubscribersConnectionString
        {
            get { return (string)this["ksubscribersConnectionString"]; }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [SpecialSetting(SpecialSetting.ConnectionString)]
        [DefaultSettingValue("Data Source=.\\SQLEXPRESS;Initial Catalog=ksubscribers;Integrated Security=True")]
        public string ksubscribersConnectionString1
        {
            get { return (string)this["ksubscribersConnectionString1"]; }
        }
    }
}

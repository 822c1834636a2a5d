/*
 * Gives incident preference dialogs a shared base. It holds two reference prefixes and one lookup
 * that passes the dialog, an optional admin key and an admin group name to
 * IncidentPreferences.GetIncidentPreferences.
 */
using System.Data;
using Pridavex.AppFoundation.Common;
using Pridavex.Application;
using Pridavex.ServiceDesk;

namespace MaintServDesk
{
    /// <summary>
    /// Base Class for Incident Preferences
    /// </summary>
    public class IncidentPreferencesBase : ApplicationBase
    {
        /// <summary>
        /// These prefixes are joined with a context name through ApplicationBase.CompoundRef to
        /// form PreferenceRef values in the derived rules.
        /// </summary>
        public static string PREFIX_ADMINGROUP = "AdminGroup";
        public static string PREFIX_PARTNERUSER = "User";

        protected IncidentPreferencesBase(string sName) : base(sName) { }

        public DataTable GetIncidentPreferences(int? iAdminFK, string sAdminGroup)
        {
            return IncidentPreferences.GetIncidentPreferences(this, iAdminFK, sAdminGroup);


        }



    }
}
